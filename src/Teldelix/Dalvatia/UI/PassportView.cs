/*
 * Builds a modal that lays out one passport and one player token per player, ordered so the local
 * player comes first, and lets the caller make some of those passports selectable. OnViewAwake
 * creates the passport and token objects. Initialize, called afterwards, decides which passports
 * accept touches, which button labels and visibility apply, and how many passports must be picked.
 * Presses go through OnPassportPressed, which keeps a bounded first-in-first-out selection list
 * and enables the swap button only when that list is exactly full. The swap button reports the
 * selected player ids through PassportSelected, and the close button just closes the view.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI.Controls;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI
{
    /// <summary>
    /// A modal that allows you to view all of the passports during a game. It can optionally allow you to select one or more passports,
    /// and can show stamp indicators on the passports as well for custom purposes F.ex Jail passport selection.
    /// </summary>
    public class PassportView : BlurredAnimatedView
    {
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Transform _passportContainer;
        [SerializeField]
        private GameObject _passportSpacePrefab;
        [SerializeField]
        private List<GameObject> _passportSlots = new List<GameObject>();
        [SerializeField]
        private List<GameObject> _tokenSlots = new List<GameObject>();
        [SerializeField]
        private Button _swapButton;
        [SerializeField]
        private Text _swapButtonText;
        [SerializeField]
        private List<StampBehaviour> _stamps = new List<StampBehaviour>();
        [SerializeField]
        private float _stampScaleFactor = 1.8f;
        [SerializeField]
        private List<Color> _glowColours = new List<Color>();


        private List<PassportSpaceView> _passports = new List<PassportSpaceView>();
        /// <summary>
        /// Selected passports in press order, oldest first; created in Initialize with the
        /// selection limit as its capacity.
        /// </summary>
        private List<PassportSpaceView> _currentSelectedPassports;
        /// <summary>
        /// Exact count required before the swap button becomes interactable.
        /// </summary>
        private int _numberOfSelectablePassports = 1;
        private bool _showOkButtonInstead;

        public event Action<List<Guid>> PassportSelected;

        public Button CloseButton
        {
            get { return _closeButton; }
        }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _closeButton.onClick.AddListener(OnClose);
            _swapButton.onClick.AddListener(OnSwapButtonPressed);
            // Index 0 is the local player, which is why Initialize can preselect _passports[0] for
            // the current player.
            List<Player> orderedPlayers = Game.inst.playerManager.GetPlayerOrderStartingFrom(Game.inst.playerId);
            for (int i = 0; i < orderedPlayers.Count; i++)
            {
                _passportSlots[i].transform.parent.gameObject.SetActive(true);
                GameObject temp = GameObject.Instantiate<GameObject>(_passportSpacePrefab);
                temp.transform.SetParent(_passportSlots[i].transform);
                temp.transform.localPosition = new Vector3(0, 0, 0);
                PassportSpaceView view = temp.GetComponent<PassportSpaceView>();
                view.Initialize(orderedPlayers[i], _glowColours[orderedPlayers[i].tokenIndex]);
                // Passports start untouchable; Initialize enables only the ones belonging to
                // available players.
                view.TouchEnabled = false;
                _passports.Add(view);

                // Each token is a fresh copy of the controller's token for this player's
                // tokenIndex, parented without keeping its world position so it takes the slot's
                // layout.
                TokenControl token = GameObject.Instantiate<TokenControl>(SingletonMonoBehaviour<GameController>.Instance.GetPlayerToken(orderedPlayers[i].tokenIndex));
                token.transform.SetParent(_tokenSlots[i].transform, false);
                // Moving the slot to the last sibling draws it above its earlier siblings.
                _tokenSlots[i].transform.SetAsLastSibling();
                _tokenSlots[i].gameObject.SetActive(true);
                if (orderedPlayers[i].isAI)
                {
                    token.EnableAIBadge(true);
                }

                // Only the last entry in the player's passports list drives the indicator; an
                // empty list, or an id with no matching stamp, leaves the passport without one.
                if (orderedPlayers[i].passports.Count > 0)
                {
                    StampBehaviour stamp = GetStampBehaviour(orderedPlayers[i].passports[orderedPlayers[i].passports.Count - 1]);
                    if (stamp != null)
                    {
                        view.SetStampIndicator(stamp, _stampScaleFactor);
                    }
                }
                    


            }

            LocalyticsManager.TagScreen("Passports");
        }

        protected override void OnViewDestroy()
        {
            _closeButton.onClick.RemoveListener(OnClose);
            _swapButton.onClick.RemoveListener(OnSwapButtonPressed);
            // Every passport is unsubscribed, including ones Initialize never subscribed; removing
            // an absent handler from a C# event does nothing.
            for (int i = 0; i < _passports.Count; i++)
            {
                _passports[i].PassportPressed -= OnPassportPressed;
            }

            base.OnViewDestroy();
        }

        protected override void OnEnableInput(bool enable)
        {
            // Only the close button follows input state; the swap button's interactivity is driven
            // by the selection count.
            _closeButton.interactable = enable;
        }

        /// <summary>
        /// Set up the close button and add PassportSpaceView to all given availablePlayers.
        /// </summary>
        /// <param name="availablePlayers"> A list of players can that be selected. If none are passed in, none will be seclectable </param>
        /// <param name="showCloseButton"> If true it will show a close button instead of the OK button.
        /// Use this if you want to use the Passport Viewer but dont want to allow multiple passport selection. </param>
        public void Initialize(List<Guid> availablePlayers = null, bool showCloseButton = true, bool showOkButtonInstead = false, bool currentPlayerSelected = true, 
            bool allowStampIndicators = true, int numberOfSelectablePassports = 1)
        {
            _showOkButtonInstead = showOkButtonInstead;
            _numberOfSelectablePassports = numberOfSelectablePassports;
            _currentSelectedPassports = new List<PassportSpaceView>(_numberOfSelectablePassports);


            _closeButton.gameObject.SetActive(showCloseButton);
            if (showOkButtonInstead)
            {
                _swapButtonText.text = LocalizationService.GetText(LocaleStringNames.MISC_OKAY);
            }
            else
            {
                _swapButtonText.text = LocalizationService.GetText(LocaleStringNames.SNEAKYSWAPPER_SWAP);
            }


            // With no available players no passport is subscribed, so the selection list stays
            // empty and a swap press reports an empty list.
            if (availablePlayers != null && availablePlayers.Count > 0)
            {
                foreach (PassportSpaceView passport in _passports)
                {
                    if (availablePlayers.Contains(passport.PlayerId))
                    {
                        passport.TouchEnabled = true;
                        passport.ShouldShowStampIndicator = allowStampIndicators;
                        passport.PassportPressed += OnPassportPressed;
                    }
                    else
                    {
                        passport.TouchEnabled = false;
                    }
                }
                _swapButton.gameObject.SetActive(true);
                // Stays disabled until OnPassportPressed sees exactly _numberOfSelectablePassports
                // selections.
                _swapButton.interactable = false;

                if (currentPlayerSelected)
                {
                    _passports[0].DefaultToBeSelected(allowStampIndicators);
                }


            }
            else
            {
                // Without selectable players, the swap button is hidden when a close button is
                // shown. Otherwise it is shown enabled, so the user still has a button, and
                // pressing it raises PassportSelected with an empty list.
                if (showCloseButton)
                {
                    _swapButton.gameObject.SetActive(false);
                }
                else
                {
                    _swapButton.gameObject.SetActive(true);
                    _swapButton.interactable = true;
                }
            }
        }

        /// <summary>
        /// Linear search over the created passports; returns the first match's PassportControl, or
        /// null when no passport belongs to the id.
        /// </summary>
        public PassportController GetPassportByPlayerID(Guid player)
        {
            PassportController pass = null;
            foreach(PassportSpaceView psv in _passports)
            {
                if(psv.PlayerId == player)
                {
                    pass = psv.PassportControl;
                    break;
                }
            }

            return pass;
        }
        private void OnClose()
        {
            Close();
        }

        private void OnPassportPressed(PassportSpaceView passport)
        {
            // A press toggles: an unselected passport is added, a selected one is removed, and a
            // full list drops its oldest entry first. With a limit of 2, pressing A then B enables
            // the swap button. Pressing C then deselects A, leaving B and C with the button still
            // on. Pressing B again leaves only C and disables it.
            if (!_currentSelectedPassports.Contains(passport))
            {
                if (_currentSelectedPassports.Count >= _numberOfSelectablePassports)
                {
                    _currentSelectedPassports[0].SetIsSelected(false);
                    _currentSelectedPassports.RemoveAt(0);
                }

                passport.SetIsSelected(true);
                _currentSelectedPassports.Add(passport);
                // The select sound plays only when a passport is added, not on deselection.
                SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Passport_Select,
                GameDefines.Audio.Channels.SfxChannel, false);
            }
            else 
            {
                passport.SetIsSelected(false);
                _currentSelectedPassports.Remove(passport);
            }

            _swapButton.interactable = _currentSelectedPassports.Count == _numberOfSelectablePassports;
        }

        private void OnSwapButtonPressed()
        {
            if (PassportSelected != null)
            {
                // Ids are copied in selection order, oldest first; no list is built when nobody
                // listens.
                List<Guid> guidList = new List<Guid>(_numberOfSelectablePassports);
                for (int i = 0; i < _currentSelectedPassports.Count; i++)
                {
                    guidList.Add(_currentSelectedPassports[i].PlayerId);
                }
                PassportSelected(guidList);
            }
        }

        /// <summary>
        /// Returns the first stamp with a matching id, or null when none matches.
        /// </summary>
        private StampBehaviour GetStampBehaviour(int id)
        {
            foreach (StampBehaviour stamp in _stamps)
            {
                if (stamp.id == id)
                {
                    return stamp;
                }
            }

            return null;
        }
    }
}
