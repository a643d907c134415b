/*
 * Drives the in-game HUD. Three side buttons play a click sound and raise ShowBoard, ShowPassports
 * or ShowCards, a label mirrors CardCount, and setting HasPlayableCard makes the cards button
 * shine or go idle. CueBanner runs a three-step tween chain on one shared banner field: it bounces
 * the banner in, holds it two seconds, shrinks it and then raises BannerComplete, while passing
 * the same banner on to the GameplayCastView. Listeners and the passport icon are set up in
 * OnViewAwake, and the listeners are removed in OnViewDestroy before the base teardown.
 */
using System;
using System.Collections.Generic;
using Teldelix.Dalvatia;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Combustion.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
    public class GameplayView : CastableView
    {
        [SerializeField] private Button _boardButton;
        [SerializeField] private Button _passportButton;
        [SerializeField] private Image _nonCastBacking;
        [SerializeField] private Button _cardsButton;
        [SerializeField] private Text _boardButtonText;
        [SerializeField] private Text _passportButtonText;
        [SerializeField] private Text _cardsButtonText;
        [SerializeField] private Text _cardCountText;
        [SerializeField] private RectTransform _passportConatiner;
        [SerializeField] private PassportController _passportPrefab;
        [SerializeField] private Animator _cardsAnimator;

        private PassportController _passportController;
        private int _cardCount;
        private bool _hasPlayableCard;
        /// <summary>
        /// Animator trigger hashes, computed once in OnViewAwake and reused by the start and stop
        /// animation methods.
        /// </summary>
        private int _cardsButtonShineTrigger;
        private int _cardsButtonIdleTrigger;
        /// <summary>
        /// The banner being tweened, shared by CueBanner, TransitionOutBanner and HideBanner;
        /// cueing a second banner before the chain ends makes the pending callbacks act on the new
        /// one.
        /// </summary>
        private GameObject _activeBanner;

        // These MUST match the BannerType enum order
        [SerializeField] private List<GameObject> _banners = new List<GameObject>();

        public event Action BannerComplete;
        public event Action ShowBoard;
        public event Action ShowPassports;
        public event Action ShowCards;
        public event Action<Guid> PassportFilled;

        public PassportController PassportButtonIcon
        {
            get { return _passportController; }
        }
        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }
        public bool CastViewVisible
        {
            get { return CastView.gameObject.activeSelf; }
            set { CastView.gameObject.SetActive(value); }
        }
        public int CardCount
        {
            get { return _cardCount; }
            set
            {
                _cardCount = value;
                _cardCountText.text = value.ToString();
            }
        }
        public bool HasPlayableCard
        {
            get { return _hasPlayableCard; }
            set
            {
                // Every assignment of true replays the alert sound, the vibration and the shine
                // trigger, even if the flag was already true.
                _hasPlayableCard = value;
                if (value)
                {
                    StartCardButtonAnimation();
                }
                else
                {
                    StopCardButtonAnimation();
                }
            }
        }

        /// <summary>
        /// Passes the kicked client's id straight to the cast view, which is used here as a
        /// GameplayCastView.
        /// </summary>
        public void OnClientKicked(Guid id)
        {
            (this.CastView as GameplayCastView).OnClientKicked(id);
        }

        /// <summary>
        /// Toggles the backing for board/passports,etc
        /// </summary>
        public void ShowButtonBacking(bool show)
        {
            // The backing is optional; with none assigned the call does nothing.
            if (_nonCastBacking != null)
            {
                _nonCastBacking.gameObject.SetActive(show);
            }
        }

        public void CueBanner(BannerType bannerId)
        {
            // The enum value indexes the list directly, so a BannerType at or beyond the list's
            // count throws.
            _activeBanner = _banners[(int)bannerId];

            // While someone is casting, the banner is neither shown nor reset to zero scale here,
            // and HideBanner also leaves it alone; the tweens and the cast view cue still run.
            if (!Game.inst.StateData.IsSomeoneCasting)
            {
                _activeBanner.SetActive(true);
                _activeBanner.transform.localScale = Vector3.zero;
            }

            if (bannerId == BannerType.DOUBLES
                || bannerId == BannerType.SNEAKY_SWAPPER)
            {
                SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                    GameDefines.Audio.GameplaySfx.DiceResults_DoublesSneaky,
                    GameDefines.Audio.Channels.GameplaySfxChannel,
                    false,
                    1.0f);
            }

            // First step of the chain: scale up over 0.85 s with a bounce, then
            // TransitionOutBanner. From cue to BannerComplete takes 0.85 + 2.0 + 0.4 = 3.25 s.
            LeanTween.scale(_activeBanner, new Vector3(1f, 1f, 1f), 0.85f)
                .setOnComplete(TransitionOutBanner)
                .setEase(LeanTweenType.easeOutBounce);

            (this.CastView as GameplayCastView).CueBanner(bannerId);
        }

        /// <summary>
        /// Second step: after a 2 s hold, shrink to zero over 0.4 s, then HideBanner.
        /// </summary>
        void TransitionOutBanner()
        {
            LeanTween.scale(_activeBanner, Vector3.zero, 0.4f)
                .setDelay(2.0f)
                .setOnComplete(HideBanner)
                .setEase(LeanTweenType.easeOutCubic);
        }

        public void TriggerCastViewAnimateIn()
        {
            this.CastView.AnimateIn();
        }

        /// <summary>
        /// Last step: deactivates the banner unless someone is casting, then raises BannerComplete
        /// if anyone is subscribed.
        /// </summary>
        void HideBanner()
        {
            if (!Game.inst.StateData.IsSomeoneCasting)
            {
                _activeBanner.SetActive(false);
            }

            if (BannerComplete != null)
            {
                BannerComplete();
            }
        }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _cardsButtonShineTrigger = Animator.StringToHash("CardsAvailable");
            _cardsButtonIdleTrigger = Animator.StringToHash("Normal");

            //Button listeners
            _boardButton.onClick.AddListener(OnBoardClicked);
            _passportButton.onClick.AddListener(OnPassportsClicked);
            _cardsButton.onClick.AddListener(OnCardsClicked);

            // The instance is parented under the passport container and its local rotation, scale
            // and position are reset, so it sits at the container's origin whatever the prefab's
            // own transform.
            _passportController = Instantiate(_passportPrefab) as PassportController;
            _passportController.transform.SetParent(_passportConatiner);
            _passportController.transform.localRotation = Quaternion.identity;
            _passportController.transform.localScale = Vector3.one;
            _passportController.transform.localPosition = Vector3.zero;

            LocalyticsManager.TagScreen("Gameplay");
        }

        void OnPassportFilled(Guid playerId)
        {
            if (PassportFilled != null)
            {
                PassportFilled(playerId);
            }
        }
        protected override void OnViewDestroy()
        {
            //Button listeners
            _boardButton.onClick.RemoveListener(OnBoardClicked);
            _passportButton.onClick.RemoveListener(OnPassportsClicked);
            _cardsButton.onClick.RemoveListener(OnCardsClicked);

            base.OnViewDestroy();
        }
        public void PlayTutorialAnimation()
        {
            Boolean value;
            // The flag is read with a default of true, so the tutorial plays the first time; the
            // flag is then stored as false so it does not play again while the preference
            // persists.
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.SHOW_GAMEPLAY_TUTORIAL, out value, true);
            if (value)
            {
                _animator.SetTrigger(Animator.StringToHash("Tutorial"));
                SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetBool(GameDefines.UserData.SHOW_GAMEPLAY_TUTORIAL, false);
            }
        }
        /// <summary>
        /// Each side button plays the same click sound before raising its event; with no
        /// subscriber, only the sound plays.
        /// </summary>
        private void OnBoardClicked()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.UiSfx.UiSideMenuCLick,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );

            if (ShowBoard != null)
            {
                ShowBoard();
            }
        }
        private void OnPassportsClicked()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.UiSfx.UiSideMenuCLick,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );

            if (ShowPassports != null)
            {
                ShowPassports();
            }
        }
        private void OnCardsClicked()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.UiSfx.UiSideMenuCLick,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );

            if (ShowCards != null)
            {
                ShowCards();
            }
        }
        private void StartCardButtonAnimation()
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.UiSfx.MyCards_Alert,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );
            // Vibrates the handheld device; the shine trigger is skipped if no cards animator is
            // assigned.
            Handheld.Vibrate();

            if (_cardsAnimator != null)
            {
                _cardsAnimator.SetTrigger(_cardsButtonShineTrigger);
            }
        }
        private void StopCardButtonAnimation()
        {
            if (_cardsAnimator != null)
            {
                _cardsAnimator.SetTrigger(_cardsButtonIdleTrigger);
            }
        }
    }
}
