/*
 * Animated message tray for the cast screen that callers fill before it starts. InitializeContent
 * shows one of three text layouts and can add a stamp, and InitializeMrMoneyBags and
 * InitializeBadge can switch on extra images. On start the tray slides up by tweening its local y,
 * and an active money-bag image or badge fades in through a shared CanvasGroup. Animating out runs
 * both moves in reverse, and in each direction only one tween reports completion to the base view.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.UI.Views
{
    public sealed class GameplayMessageCastTray : AnimatedView
    {
        #region Layouts
        [SerializeField] GameObject _messageTray;

        [SerializeField] GameObject _simpleTextLayout = null;
        [SerializeField] Text _simpleTextLayout_Text = null;

        [SerializeField] GameObject _twoLevelTextLayout = null;
        [SerializeField] Text _twoLevelTextLayout_TopText = null;
        [SerializeField] Text _twoLevelTextLayout_BottomText = null;

        [SerializeField] GameObject _playerAndMoneyLayout = null;
        [SerializeField] Image _playerAndMoneyLayout_PlayerTokenImage = null;
        [SerializeField] Text _playerAndMoneyLayout_MoneyText = null;
        #endregion

        /// <summary>
        /// The money-bag fade and the badge fade both write this one alpha through
        /// UpdateFadeAnimation.
        /// </summary>
        [SerializeField] CanvasGroup _fadeAnimationContainer = null;
        [SerializeField] List<Image> _mrMoneyBagsImages = new List<Image>();
        [SerializeField] Image _badgeImage = null;
        [SerializeField] Text _badgeText = null;
        [SerializeField] GameObject _visitorFeeStars = null;
        [SerializeField] GameObject _winnerStars = null;
        [SerializeField] GameObject _topBidStars = null;

        // Moving Values
        [SerializeField] float _trayHiddenY = -1076;
        /// <summary>
        /// With the default values the tray rises from y -1076 to -768, a 308-unit move lasting 0.5
        /// seconds.
        /// </summary>
        [SerializeField] float _trayShownY = -768;
        [SerializeField] float _trayAnimateTime = 0.5f;
        [SerializeField] float _mrDalvatiaFadeInTime = 0.3f;
        [SerializeField] float _mrDalvatiaFadeInDelay = 0.35f;
        [SerializeField] float _mrDalvatiaFadeOutTime = 0.3f;
        [SerializeField] float _trayAnimateOutDelay = 0.25f;
        [SerializeField] LeanTweenType _trayAnimateInType = LeanTweenType.easeOutBack;
        [SerializeField] LeanTweenType _trayAnimateOutType = LeanTweenType.easeInBack;

        /// <summary>
        /// UNDEFINED until InitializeMrMoneyBags sets it. InitializeContent hides the images but
        /// leaves this value as it is, so every reader also checks that the image is active.
        /// </summary>
        GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex _moneyBagsIndex;

        [SerializeField] GameObject _rays;
        [SerializeField] GameObject _stampContainer;
        [SerializeField] List<StampBehaviour> _stamps = new List<StampBehaviour>();
        /// <summary>
        /// Holds the most recent stamp clone created by InitializeContent.
        /// </summary>
        StampBehaviour _stamp;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

			_moneyBagsIndex = GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED;
            // The tray starts at the hidden y with alpha 0, which are the same values the entry
            // tweens begin from.
            UpdateTrayAnimation(_trayHiddenY);
            UpdateFadeAnimation(0f);

            _rays.SetActive(false);
            _stampContainer.SetActive(false);
        }

        protected override void OnEnableInput(bool enable)
        {
			
        }

		/// <summary>
		/// Only one tween calls OnAnimateInCompleted: the money-bag fade if that image is active,
		/// otherwise the badge fade if the badge is active, otherwise the tray slide. With default
		/// values and a money bag shown, the fade starts after 0.35 s and ends at 0.65 s, after the
		/// 0.5 s slide has finished, so completion waits for the fade.
		/// </summary>
		protected override void OnViewStart()
		{
			base.OnViewStart();

            // if the money bags image is active
            // animate it and wait to animate in the actual tray

            bool animatedIn = false;

            // mr money bag popping out
            if (_moneyBagsIndex != GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED
                && _mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject.activeSelf)
            {
                LeanTween.value(_mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject, UpdateFadeAnimation, 0f, 1f, _mrDalvatiaFadeInTime)
                         .setDelay(_mrDalvatiaFadeInDelay)
                         .setOnComplete(OnAnimateInCompleted);

                animatedIn = true;
            }

            // badget popping out
            if (_badgeImage.gameObject.activeSelf)
            {
                // The money-bag tween already owns the completion callback, so this fade drives
                // the same alpha with the same timing and reports nothing.
                if (animatedIn)
                {
                    LeanTween.value(_badgeImage.gameObject, UpdateFadeAnimation, 0f, 1f, _mrDalvatiaFadeInTime)
                             .setDelay(_mrDalvatiaFadeInDelay);
                }
                else
                {
                    LeanTween.value(_badgeImage.gameObject, UpdateFadeAnimation, 0f, 1f, _mrDalvatiaFadeInTime)
                             .setDelay(_mrDalvatiaFadeInDelay)
                             .setOnComplete(OnAnimateInCompleted);

                    animatedIn = true;
                }
            }

            // animate tray
            if (!animatedIn)
            {
                // Reached only when no fade image is active, so the slide itself marks the end of
                // the entry.
                LeanTween.value(_messageTray, UpdateTrayAnimation, _trayHiddenY, _trayShownY, _trayAnimateTime)
                         .setOnComplete(OnAnimateInCompleted)
                         .setEase(_trayAnimateInType);
            }
            else
            {
                LeanTween.value(_messageTray, UpdateTrayAnimation, _trayHiddenY, _trayShownY, _trayAnimateTime)
                         .setEase(_trayAnimateInType);
            }
		}

        /// <summary>
        /// The fades to alpha 0 start at once. With default values the tray waits 0.25 s and then
        /// slides for 0.5 s, so OnAnimateOutCompleted fires about 0.75 s after this call.
        /// </summary>
        protected override void OnAnimateOut()
        {
            base.OnAnimateOut();

            if (_moneyBagsIndex != GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED
               && _mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject.activeSelf)
            {
                LeanTween.value(_mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject, UpdateFadeAnimation, 1f, 0f, _mrDalvatiaFadeInTime);
            }

            if (_badgeImage.gameObject.activeSelf)
            {
                LeanTween.value(_badgeImage.gameObject, UpdateFadeAnimation, 1f, 0f, _mrDalvatiaFadeInTime);
            }

            LeanTween.value(_messageTray, UpdateTrayAnimation, _trayShownY, _trayHiddenY, _trayAnimateTime)
                     .setOnComplete(OnAnimateOutCompleted)
                     .setEase(_trayAnimateOutType)
                     .setDelay(_trayAnimateOutDelay);
        }

        /// <summary>
        /// Call this before InitializeMrMoneyBags and InitializeBadge, because it hides the images
        /// those methods switch on. All three must run before OnViewStart, which reads the active
        /// states.
        /// </summary>
        public void InitializeContent(GameplayMessageTray.GameplayMessageTray_Layout layout, string text1, string text2 = null, int tokenIndex = -1, int stampId = -1)
        {
            // reset
            _simpleTextLayout.SetActive(false);
            _twoLevelTextLayout.SetActive(false);
            _playerAndMoneyLayout.SetActive(false);

            foreach (Image image in _mrMoneyBagsImages)
                image.gameObject.SetActive(false);

            _badgeImage.gameObject.SetActive(false);

            // Setup
            switch (layout)
            {
                // A layout value outside these three cases leaves every layout hidden.
                case GameplayMessageTray.GameplayMessageTray_Layout.SIMPLE_TEXT:
                    _simpleTextLayout.SetActive(true);
                    _simpleTextLayout_Text.text = text1;
                    break;

                case GameplayMessageTray.GameplayMessageTray_Layout.TWO_LEVEL_TEXT:
                    _twoLevelTextLayout.SetActive(true);
                    _twoLevelTextLayout_TopText.text = text1;
                    _twoLevelTextLayout_BottomText.text = text2;
                    break;

                case GameplayMessageTray.GameplayMessageTray_Layout.PLAYER_AND_MONEY:
                    _playerAndMoneyLayout.SetActive(true);
                    _playerAndMoneyLayout_MoneyText.text = text1;
					// tokenIndex is passed on exactly as given, including its -1 default when the
					// caller leaves it out.
					Sprite playerSprite = GameController.Instance.GetPlayerTokenImage(tokenIndex);
					_playerAndMoneyLayout_PlayerTokenImage.sprite = playerSprite;
                    break;
            }

			// A negative stampId, which is the default, skips both the stamp and the animator call
			// below.
			if (stampId >= 0)
            {
				StampBehaviour stamp = GetStamp(stampId);

				if (stamp != null)
				{
					// The prefab found in _stamps is cloned and parented under _stampContainer,
					// and the clone, not the prefab, is kept in _stamp.
					StampBehaviour stampInstance = Object.Instantiate(stamp);
					stampInstance.transform.SetParent(_stampContainer.transform);
					(stampInstance.transform as RectTransform).anchoredPosition = new Vector2(0.5f, 0.5f);
					stampInstance.transform.localScale = new Vector3(2,2,1);
					stampInstance.transform.localPosition = new Vector3(0,0,0);
					stampInstance.transform.localRotation = Quaternion.identity;
					_stamp = stampInstance;
				}

				// Runs for any non-negative stampId, whether or not GetStamp found a match.
				_animator.Play("AnimateOut");
            }
        }

        // MR MONEY BAGS
        public void InitializeMrMoneyBags(GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex index)
        {
            // reset
            foreach (Image image in _mrMoneyBagsImages)
                image.gameObject.SetActive(false);


            // Only the chosen image stays active. The index is cast to int and must lie within
            // _mrMoneyBagsImages, or the list lookup throws.
            _moneyBagsIndex = index;
            _mrMoneyBagsImages[(int)index].gameObject.SetActive(true);
        }

        /// <summary>
        /// Switches the badge on and shows exactly one star group for each of the three known
        /// indices; any other index hides all three groups. The badge stays on until
        /// InitializeContent hides it.
        /// </summary>
        public void InitializeBadge(string badgeText, GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex index)
        {
            _badgeImage.gameObject.SetActive(true);
            _badgeText.text = badgeText;

            switch (index)
            {
                case GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.VISITOR_FEE_STARS:
                    _visitorFeeStars.gameObject.SetActive(true);
                    _winnerStars.gameObject.SetActive(false);
                    _topBidStars.gameObject.SetActive(false);
                    break;

                case GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.WINNER_STARS:
                    _visitorFeeStars.gameObject.SetActive(false);
                    _winnerStars.gameObject.SetActive(true);
                    _topBidStars.gameObject.SetActive(false);
                    break;

                case GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.TOP_BID_STARS:
                    _visitorFeeStars.gameObject.SetActive(false);
                    _winnerStars.gameObject.SetActive(false);
                    _topBidStars.gameObject.SetActive(true);
                    break;

                default:
                    _winnerStars.gameObject.SetActive(false);
                    _visitorFeeStars.gameObject.SetActive(false);
                    _topBidStars.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Linear search that returns the first stamp whose id matches, or null when nothing
        /// matches or the list is empty.
        /// </summary>
        private StampBehaviour GetStamp(int id)
        {
			foreach (StampBehaviour value in _stamps)
            {
				if (value.id == id)
					return value;
            }

            return null;
        }

        private void UpdateTrayAnimation(float value)
        {
            // Only y is rewritten, so the tray keeps its layout x and z positions.
            _messageTray.transform.localPosition = new Vector3(_messageTray.transform.localPosition.x, value, _messageTray.transform.localPosition.z);
        }

        private void UpdateFadeAnimation(float value)
        {
            // Alpha 0 hides everything in the container and 1 shows it fully; the fade tweens pass
            // every value in between.
            _fadeAnimationContainer.alpha = value;
        }
    }
}
