/*
 * Ends a game by spending one play coin, recording when the next coin is due and scheduling a
 * reminder, then shows the final standings. OnViewAwake does the coin bookkeeping. The owner then
 * calls SetUpWinScreen with player ids in finishing order. That method forwards the ids to the
 * cast view, then shows only the local player's result when someone is casting and the full podium
 * layout otherwise. The menu and settings buttons only raise OkClick and ShowSettings, and the
 * menu path first shows a loading screen. OnViewDestroy removes the separately instantiated win
 * background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Combustion.Utilities;
using System.Collections;
using Teldelix.Combustion.Managers;
using Teldelix.Dalvatia.Defines;

namespace Teldelix.Dalvatia.UI.Views
{
    /// <summary>
    /// View that shows the final placement of the players at the end of a game.
    /// </summary>
    /// <example>How to create a new <see cref="GameEndView"/>.
    /// <code>
    /// View viewInstance;
    /// gameController.ViewManager.CreateViewAsync<GameEndView>(viewPrefab, layer, delegate(View view){
    ///     viewInstance = view;
    /// });
    /// </code>
    /// </example>

    public class GameEndView : CastableView
    {
        #region Unity Inspector Fields

        [SerializeField]
        private Button _menuButton;

        [SerializeField]
        private Button _settingsButton;

        [SerializeField]
        private GameObject _winBanner;

        [SerializeField]
        private List<GameObject> _podiums;

        [SerializeField]
        private List<GameObject> _tokenContainers;

        [SerializeField]
        private List<GameObject> _ribons;

        [SerializeField]
        private RectTransform _podiumRect;

        [SerializeField]
        private RectTransform _ribonsRect;

        [SerializeField]
        private RectTransform _menuRect;

        [SerializeField]
        private GameObject _backgroundImage;

        [SerializeField]
        private GameObject _isCastingFirstPodium;

        [SerializeField]
        private GameObject _isCastingOtherPodium;

        [SerializeField]
        private Text _isCastingPlacementText;

        [SerializeField]
        private GameObject _rays;

        #endregion

        private float[] _podiumContainerPositions = { 282, 710, -271, -643 };

        #region Public Events

        public event System.Action OkClick;
        public event System.Action ShowSettings;

        #endregion

        private List<Player> _sortedPlayers;

        private GameObject _background;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _gameController = SingletonMonoBehaviour<GameController>.Instance;

            _menuButton.onClick.AddListener(OnConfirmButtonPressed);
            _settingsButton.onClick.AddListener(OnSettingsButtonPressed);

            LocalyticsManager.TagScreen("Win Screen");

            // The next coin time is now plus COIN_RECHARGE_DELAY hours. It is stored as text and
            // reused for the notification.
            DateTime time = DateTime.Now.AddHours(GameDefines.Game.COIN_RECHARGE_DELAY);

            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetString(GameDefines.UserData.COIN_TIMESTAMP, time.ToString());

            // The count is read with 2 passed as the default, then lowered by one only when it is
            // positive: 2 becomes 1, and 0 stays 0.
            int coinCount = -1;
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out coinCount, 2);

            if (coinCount > 0)
            {
                coinCount--;
            }

            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_COUNT, coinCount);

            RegisterCoinLocalNotifications(time);
        }

        /// <summary>
        /// A reminder is scheduled only for players without PREMIUM and only while no notification
        /// id is stored, where -1 means none. Saving the returned id stops later game ends from
        /// scheduling another while that id stays stored.
        /// </summary>
        public void RegisterCoinLocalNotifications(DateTime time)
        {
            bool premium;
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out premium);

            int notifyId;
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_NOTIFICATION_INDEX, out notifyId, -1);

            if (!premium && notifyId == -1)
            {
                notifyId = LocalNotificationManager.ScheduleLocalNotification("DALVATIA HERE & NOW", "Great News! You've earned another coin. Play Dalvatia N", string.Empty, time);
                SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_NOTIFICATION_INDEX, notifyId);
            }

        }


        /// <summary>
        /// sets up the win screen to show the top players. will show no more than 4 (1st - 4th)
        /// </summary>
        /// <param name="playerOrder"> list of player ids sorted to show what place they came in (1st - 4th)</param>
        public void SetUpWinScreen(string[] playerOrder)
        {
            (CastView as GameEndCastView).SetUpWinScreen(playerOrder);
            // Each id is parsed as a Guid and looked up in the player manager, so the order of
            // _sortedPlayers matches finishing order. A malformed id makes the Guid constructor
            // throw.
            _sortedPlayers = new List<Player>();


            for (int i = 0; i < playerOrder.Length; i++)
            {
                _sortedPlayers.Add(Game.inst.playerManager[new System.Guid(playerOrder[i])]);
            }


            // When someone is casting, the banner, podiums and ribbons are hidden, the menu moves
            // to y -623, and only the local player's own result is shown.
            if (Game.inst.StateData.IsSomeoneCasting)
            {
                _rays.SetActive(true);
                _menuRect.anchoredPosition = new Vector2(0, -623.0f);
                _winBanner.SetActive(false);
                _podiumRect.gameObject.SetActive(false);
                _ribonsRect.gameObject.SetActive(false);

                for (int i = 0; i < _sortedPlayers.Count; ++i)
                {

                    // Finds the local player in the standings; the loop index is their place minus
                    // one.
                    if (Game.inst.player.id == _sortedPlayers[i].id)
                    {
                        if (i > 0)
                        {
                            // At index 2, for example, this shows "3" on the other-place podium
                            // and puts the token in container 5. First place uses container 4
                            // instead.
                            int place = i + 1;

                            _isCastingOtherPodium.SetActive(true);
                            _isCastingPlacementText.text = place.ToString();
                            TokenControl player = GameObject.Instantiate(SingletonMonoBehaviour<GameController>.Instance.GetPlayerToken(_sortedPlayers[i].tokenIndex)) as TokenControl;
                            // AI players get a badge on their token.
                            if (_sortedPlayers[i].isAI)
                            {
                                player.EnableAIBadge(true);
                            }
                            player.transform.SetParent(_tokenContainers[5].transform, false);

                        }
                        else
                        {
                            _isCastingFirstPodium.SetActive(true);
                            TokenControl player = GameObject.Instantiate(SingletonMonoBehaviour<GameController>.Instance.GetPlayerToken(_sortedPlayers[i].tokenIndex)) as TokenControl;
                            if (_sortedPlayers[i].isAI)
                            {
                                player.EnableAIBadge(true);
                            }
                            player.transform.SetParent(_tokenContainers[4].transform, false);
                        }

                    }

                }

            }
            else
            {
                _backgroundImage.SetActive(false);

                // The win background is instantiated without a parent, so OnViewDestroy destroys
                // it explicitly.
                GameObject background = SingletonMonoBehaviour<GameController>.Instance.GetAsset<GameObject>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.WIN_BACKGROUND);

                _background = GameObject.Instantiate(background) as GameObject;
                //disable podiums/ribbons active

                switch (_sortedPlayers.Count)
                {
                    // Podium ids are 1-based finishing places. Two or three players shift both
                    // rects horizontally (388 for two, 215 for three). Four players use all
                    // podiums at their layout position. Any other count, such as one, shows only
                    // the winner's podium and shifts by 240.
                    case 2:
                        DisablePodium(3);
                        DisablePodium(4);
                        ActivatePodium(1);
                        ActivatePodium(2);
                        MoveCenter(388.0f);
                        break;
                    case 3:
                        ActivatePodium(1);
                        ActivatePodium(2);
                        ActivatePodium(3);
                        DisablePodium(4);
                        MoveCenter(215.0f);
                        break;
                    case 4:
                        ActivatePodium(1);
                        ActivatePodium(2);
                        ActivatePodium(3);
                        ActivatePodium(4);
                        break;
                    default:
                        ActivatePodium(1);
                        DisablePodium(2);
                        DisablePodium(3);
                        DisablePodium(4);
                        MoveCenter(240);
                        break;
                }

                // Starts the banner at zero scale and bounces it to full size over 0.85 seconds.
                _winBanner.transform.localScale = Vector3.zero;
                LeanTween.scale(_winBanner, new Vector3(1, 1, 1), .85f).setEase(LeanTweenType.easeOutBounce);
            }
        }

        /// <summary>
        /// Takes a 1-based place and hides the podium and ribbon at index place minus one. Only the
        /// upper bound is checked, against _podiums.Count, and the same index is used for _ribons.
        /// </summary>
        private void DisablePodium(int id)
        {
            //all ids will be referenced to the array index.
            --id;


            if (id < _podiums.Count)
            {
                _podiums[id].SetActive(false);
                _ribons[id].SetActive(false);
            }
        }

        /// <summary>
        /// Place n shows the token of _sortedPlayers[n - 1] in _tokenContainers[n - 1]. The bound
        /// checked is _podiums.Count, so callers pass only places that exist in _sortedPlayers, as
        /// the switch above does.
        /// </summary>
        private void ActivatePodium(int id)
        {
            --id;

            if (id < _podiums.Count)
            {
                TokenControl player = GameObject.Instantiate(SingletonMonoBehaviour<GameController>.Instance.GetPlayerToken(_sortedPlayers[id].tokenIndex)) as TokenControl;
                if (_sortedPlayers[id].isAI)
                {
                    player.EnableAIBadge(true);
                }
                player.transform.SetParent(_tokenContainers[id].transform, false);
            }
        }

        /// <summary>
        /// Gives both rects the same horizontal offset so the podiums and ribbons stay aligned.
        /// </summary>
        private void MoveCenter(float shift)
        {
            _podiumRect.anchoredPosition = new Vector2(shift, 0);
            _ribonsRect.anchoredPosition = new Vector2(shift, 0);
        }

        protected override void OnEnableInput(bool enable)
        {
            _menuButton.interactable = enable;
            _settingsButton.interactable = enable;
        }

        /// <summary>
        /// Input is turned on at start, and the win sound plays on the gameplay effects channel.
        /// </summary>
        protected override void OnViewStart()
        {
            OnEnableInput(true);
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.WinPage_AnimateIn, GameDefines.Audio.Channels.GameplaySfxChannel, false);
        }

        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();

            _menuButton.onClick.RemoveListener(OnConfirmButtonPressed);
            // The background lives outside this view's hierarchy, so it is destroyed here along
            // with the view.
            Destroy(_background);
            _background = null;
        }

         private void OnConfirmButtonPressed()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel, false);

            // Shows the loading view first; OkClick is raised a frame later in DelayLoading.
            SingletonMonoBehaviour<GameController>.Instance.LoadingTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading", true);
            StartCoroutine(DelayLoading());
        }

        IEnumerator DelayLoading()
        {
            // WaitForEndOfFrame lets the loading view be drawn for this frame before OkClick
            // listeners move on to the next step.
            yield return new WaitForEndOfFrame();
            if (OkClick != null)
            {
                OkClick();
            }
         
        }

        /// <summary>
        /// Plays the grey-button click sound and leaves opening the settings to ShowSettings
        /// listeners.
        /// </summary>
        private void OnSettingsButtonPressed()
        {
            _gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel, false);

            if (ShowSettings != null)
            {
                ShowSettings();
            }
        }
    }
}
