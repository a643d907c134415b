/*
 * Shows each player's passport and token in slots picked by the player's turn index, marks the
 * current player with a "your turn" flag, and pops banners on request. OnViewAwake caches the flag
 * trigger hashes, builds the passports and tokens, shows the current turn and subscribes to turn
 * changes. OnViewDestroy removes that subscription. When a client is kicked, every passport and
 * token is destroyed and the set is rebuilt from the current player list. A banner scales in,
 * waits, scales out and hides through a chain of tween callbacks that all act on the one banner
 * stored in _activeBanner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI;


public class GameplayCastView : AnimatedView
{
    [SerializeField] private PassportController _passportPrefab;
    [SerializeField] private List<UnityEngine.RectTransform> _passportContainers;
    [SerializeField] private List<UnityEngine.GameObject> _tokensContainers;
    [SerializeField] private List<GameObject> _banners = new List<GameObject>();

    [SerializeField] private List<Image> _yourTurnFlags = null;
    [SerializeField] private List<Animator> _yourTurnFlagAnimators = null;
    [SerializeField] private List<Text> _yourTurnFlagTexts = null;

    /// <summary>
    /// Passports built by Initialize, kept so OnClientKicked can destroy them before rebuilding.
    /// </summary>
    private List<PassportController> _passports = new List<PassportController>();

    private GameObject _activeBanner;

    /// <summary>
    /// Animator trigger hashes for the flag animations, computed once in OnViewAwake.
    /// </summary>
    private int _flagAnimateIn;
    private int _flagAnimateOut;

    public void CueBanner(BannerType bannerId)
    {
        // The enum value is used directly as a list index, so the order of _banners must follow
        // the order of BannerType values.
        _activeBanner = _banners[(int)bannerId];
        _activeBanner.SetActive(true);

        //Pop Banner
        _activeBanner.transform.localScale = Vector3.zero;
        // Grows the banner from zero to full size over 0.85 s, then TransitionOutBanner starts the
        // exit.
        LeanTween.scale(_activeBanner, new Vector3(1, 1, 1), .85f)
           .setOnComplete(TransitionOutBanner)
           .setEase(LeanTweenType.easeInOutExpo);
    }

    public void OnClientKicked(Guid id)
    {
        //disable all tokens since they are unassigned at the time of kick
        foreach (GameObject token in _tokensContainers)
        {
            // Tokens are re-created by Initialize below, so every container is cleared and switched off first.
            foreach (TokenControl oldToken in token.GetComponentsInChildren<TokenControl>(true))
            {
                Destroy(oldToken.gameObject);
            }
            token.gameObject.SetActive(false);
        }
        //destroy all current passports;
        foreach(PassportController passport in _passports)
        {
            Destroy(passport.gameObject);
        }
        // Emptied so that Initialize adds only the new passports and the list never holds
        // destroyed objects.
        _passports.Clear();

        //re initialize the player UI
        Initialize();
        // After the rebuild a turn-index slot may belong to a different player, so the flags are
        // set again for whoever holds the turn now.
        OnPlayerTurnChanged(Game.inst.StateData.CurrentPlayersTurn);
    }

    private void TransitionOutBanner()
    {
        // Holds the banner on screen for 2 s, shrinks it to zero over 0.4 s, then HideBanner
        // deactivates it.
        LeanTween.scale(_activeBanner, Vector3.zero, .4f).setDelay(2f).setOnComplete(HideBanner).setEase(LeanTweenType.easeInBack);
    }

    private void HideBanner()
    {
        _activeBanner.SetActive(false);
    }

    protected override void OnViewAwake()
    {
        base.OnViewAwake();

        _flagAnimateIn = Animator.StringToHash("AnimateIn");
        _flagAnimateOut = Animator.StringToHash("AnimateOut");

        Initialize();

        Guid currentPlayer = Game.inst.StateData.CurrentPlayersTurn;
        // An empty id means no turn has been recorded yet, so the first player's flag is shown
        // instead.
        if (currentPlayer == Guid.Empty)
        {
            currentPlayer = Game.inst.playerManager.GetFirstPlayer().id;
        }
        OnPlayerTurnChanged(currentPlayer);

        // Subscribed after the first flag update; the matching unsubscribe is in OnViewDestroy.
        Game.inst.StateData.PlayersTurnChanged += OnPlayerTurnChanged;
    }

    private void Initialize()
    {
        foreach (Player p in Game.inst.playerManager.Players)
        {
            PassportController newPassport = Instantiate(_passportPrefab);
            // A player's turnIndex selects the passport container, the token container and the
            // flag text, so each of those lists needs at least turnIndex + 1 entries.
            newPassport.gameObject.transform.SetParent(_passportContainers[p.turnIndex].transform);
            newPassport.transform.localScale = Vector3.one;
            newPassport.transform.localPosition = Vector3.zero;
            newPassport.transform.localRotation = Quaternion.identity;
            newPassport.GetComponent<PassportController>().Initialize(p);
            _passports.Add(newPassport);

            GameObject tokenContainer = _tokensContainers[p.turnIndex];
            tokenContainer.SetActive(true);
            // The token prefab comes from the player's tokenIndex; passing false to SetParent
            // keeps the prefab's local layout under the container.
            TokenControl newToken = Instantiate(GameController.Instance.GetPlayerToken(p.tokenIndex));
            newToken.transform.SetParent(tokenContainer.transform, false);

            // AI Badge
            if(p.isAI)
            {
                newToken.EnableAIBadge(true);
            }
            
            _yourTurnFlagTexts[p.turnIndex].text = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MISC_CAST_YOURTURN);
            
        }
    }

    // Hiding the view stops the flags' coroutines (a cast game hides it until its intro ends), so the turn is shown again.
    private void OnEnable()
    {
        OnPlayerTurnChanged(Game.inst.StateData.CurrentPlayersTurn);
    }

    protected override void OnViewDestroy()
    {
        base.OnViewDestroy();

        Game.inst.StateData.PlayersTurnChanged -= OnPlayerTurnChanged;
    }

    protected override void OnEnableInput(bool enable)
    {
    }

    private void OnPlayerTurnChanged(Guid playerId)
    {
        // If the id resolves to no player, the flags are left as they are.
        Player player = Game.inst.playerManager[playerId];
        if (player != null)
        {
            // Play bounce animation
            for(int i=0; i<_yourTurnFlags.Count; i++)
            {
                // Every flag but the current player's animates out and is switched off 0.5 s later
                // by WaitForAnimation; with four flags and turnIndex 2, flags 0, 1 and 3 go out.
                if (i != player.turnIndex)
                {
                    _yourTurnFlagAnimators[i].SetTrigger(_flagAnimateOut);
                    StartCoroutine(WaitForAnimation(.5f, i));
                }
            }

             // The flag object is activated before its trigger is set so that its animator is
             // running to play AnimateIn.
             _yourTurnFlags[player.turnIndex].gameObject.SetActive(true);
            _yourTurnFlagAnimators[player.turnIndex].SetTrigger(_flagAnimateIn);
        }
    }

    /// <summary>
    /// Waits the given time so the out animation can finish, then deactivates the flag at that
    /// index.
    /// </summary>
    private IEnumerator WaitForAnimation(float length, int flag) 
    {
        yield return new WaitForSeconds(length);
        _yourTurnFlags[flag].gameObject.SetActive(false);
        
    }

}
