#region

using System;
using System.Collections;
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Teldelix.Dalvatia.UI
{
    /// <summary>
    /// Top-bar HUD showing the local player's money, a settings button and a header message line;
    /// messages queue and each shows for at least MESSAGE_DELAY_TIME unless one jumps the queue.
    /// </summary>
    public class GameplayHud : AnimatedView
    {
        [SerializeField] private Image _background;

        /// <summary>
        /// Overlay image that slides down over _background in the new message colour; once it
        /// lands, _background takes that colour and the overlay hides again.
        /// </summary>
        [SerializeField] private Image _animBackground;

        [SerializeField] private Button _settingsButton;

        [SerializeField] private Text _moneyText;

        [SerializeField] private Text _messageText;
        [SerializeField] private GameObject _playerTokenContainer;

        [SerializeField] private ScrollRect _messageScroller;

        [SerializeField] private Color _defaultColor = Color.blue;

        [SerializeField] private Color _positiveColor = Color.green;

        [SerializeField] private Color _negativeColor = Color.red;

        /// <summary>
        /// Last shown money value, used as the start of the count tween and to skip updates where
        /// the amount has not changed.
        /// </summary>
        private int _moneyValue;

        /* Queue to store any messages to be displayed when the current message has finished scrolling */
        private readonly Queue<HeaderMessageData> _headerMessageQueue = new Queue<HeaderMessageData>();
        private MessageScrollData _messageScrollData;

        /* Each message needs to display for atleast this time (so even if there are messages in the queue they wont be displayed instantly) */
        private const float MESSAGE_DELAY_TIME = 3.0f;

        /* Keep track of when a message is shown */
        private bool _isShowingMessage;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private float _messageDisplayDelay;

        /// <summary>
        /// Units per second used to turn the scroll distance into a duration; a higher value
        /// scrolls faster.
        /// </summary>
        private const float TEXT_SCROLL_SPEED = 800f;

        public event Action ShowSettings;

        public bool Visible
        {
            get { return gameObject.activeSelf; }

            set { gameObject.SetActive(value); }
        }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            // Seed the tween start value so the first PlayerUpdated animates from the current
            // balance rather than from zero.
            _moneyValue = Game.inst.player.money;
            _moneyText.text = LocalizationService.GetText(Localization.Generated.LocaleStringNames.MISC_PRICETAG,
                new Token("price", Game.inst.player.money.ToString()));
            _settingsButton.onClick.AddListener(OnSettingsButtonPressed);
            // Unsubscribed in OnViewDestroy; the two must stay paired or a destroyed view keeps
            // receiving updates.
            Game.inst.playerManager.PlayerUpdated += OnPlayerUpdated;

            /* Init player token */
            var token = GameObject.Instantiate(GameController.Instance.GetPlayerToken(Game.inst.player.tokenIndex));
            token.transform.SetParent(_playerTokenContainer.transform, false);
        }

        protected override void OnViewStart()
        {
            base.OnViewStart();

            ResetMessageScroller();
        }

        #region UnityMethods

        protected override void OnViewDestroy()
        {
            Game.inst.playerManager.PlayerUpdated -= OnPlayerUpdated;
            _settingsButton.onClick.RemoveListener(OnSettingsButtonPressed);
        }

        #endregion

        /// <summary>
        /// Only the local player's money changes animate; other players' updates and unchanged
        /// amounts are ignored.
        /// </summary>
        private void OnPlayerUpdated(Player player)
        {
            if (player != null && Game.inst.player.id == player.id && _moneyValue != player.money)
            {
                GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.HUD_Money_Change,
                    GameDefines.Audio.Channels.SfxChannel, false, 1.0f);

                // Counts from the displayed value to the new one over one second; OnUpdateMoney
                // truncates each step to int, so 100 to 250 passes through whole numbers such as
                // 175.
                LeanTween.value(gameObject, OnUpdateMoney, _moneyValue, player.money, 1.0f);
            }
        }

        /// <summary>
        /// Tween callback; it sets the text directly with the ¢ prefix instead of the localized
        /// price tag used on wake.
        /// </summary>
        public void OnUpdateMoney(float value)
        {
            _moneyValue = (int) value;
            _moneyText.text = "¢" + _moneyValue.ToString();
        }

        /// <summary>
        /// Shows the message now when nothing is queued or showing; jumpQueue replaces the current
        /// message and drops every pending one; otherwise it waits its turn.
        /// </summary>
        public void QueueMessage(string message, HudColour_Flag flag, bool jumpQueue)
        {
            /* Only display the message if theres no other messages to be displayed unless this moves to the 'jumpQueue'*/
            if (_headerMessageQueue.Count == 0 && !_isShowingMessage)
            {
                SetMessage(message, flag);
            }
            /* If the message has to 'jumpQueue' then it will be intsantly displayed and remove all other messages in the queue */
            else if (jumpQueue)
            {
                SetMessage(message, flag);
                // Cleared after SetMessage, so the new message itself is never in the queue.
                _headerMessageQueue.Clear();
            }
            /* Add the message to the queue to be displayed when all its turn comes */
            else
            {
                var queueMessage = new HeaderMessageData();
                queueMessage.text = message;
                queueMessage.colourFlag = flag;

                _headerMessageQueue.Enqueue(queueMessage);
            }
        }

        /// <summary>
        /// Runs after each message; every MESSAGE_DELAY_TIME it shows the next queued message, or
        /// clears _isShowingMessage and ends when the queue is empty.
        /// </summary>
        private IEnumerator CheckForNewMessage()
        {
            var keepChecking = true;
            while (keepChecking)
            {
                // Guarantees every message stays on screen at least this long before the next one
                // replaces it.
                yield return new WaitForSeconds(MESSAGE_DELAY_TIME);

                if (_headerMessageQueue.Count > 0)
                {
                    var data = _headerMessageQueue.Dequeue();
                    SetMessage(data.text, data.colourFlag);
                }
                else
                {
                    _isShowingMessage = false;
                    keepChecking = false;
                }
            }
        }

        /// <summary>
        /// Shows a message: plays the sound, resets the scroller, starts the scroll check, restarts
        /// the minimum display timer and recolours the backing.
        /// </summary>
        private void SetMessage(string message, HudColour_Flag flag)
        {
            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.TopText,
                GameDefines.Audio.Channels.SfxChannel, false, 1.0f);

            /* reset scroller position and stop coroutine */
            _messageText.text = message;
            _isShowingMessage = true;
            ResetMessageScroller();
            // Started by name so ResetMessageScroller and InitScrollMessage can stop these
            // coroutines by name; renaming the methods breaks the string calls.
            StartCoroutine("InitScrollMessage");

            Color messageColour;
            switch (flag)
            {
                case HudColour_Flag.POSITIVE_COLOUR:
                    messageColour = _positiveColor;
                    break;

                case HudColour_Flag.NEGATIVE_COLOUR:
                    messageColour = _negativeColor;
                    break;

                default:
                    messageColour = _defaultColor;
                    break;
            }

            // Restarted so the delay counts from this message, not from an earlier one.
            StopCoroutine("CheckForNewMessage");
            StartCoroutine("CheckForNewMessage");

            AnimateBacking(messageColour);
        }

        private struct HeaderMessageData
        {
            public string text;
            public HudColour_Flag colourFlag;
        }

        public enum HudColour_Flag
        {
            DEFAULT_COLOUR,
            POSITIVE_COLOUR,
            NEGATIVE_COLOUR
        }

        private void AnimateBacking(Color c)
        {
            // Cancels a slide still running from the previous message so two tweens never fight
            // over the overlay position.
            LeanTween.cancel(_animBackground.gameObject);
            _animBackground.gameObject.SetActive(true);
            _animBackground.color = c;

            // Slides from one height above (y = sizeDelta.y) down to 0 in 0.25 s.
            LeanTween.value(_animBackground.gameObject, UpdateBackingPos, _animBackground.rectTransform.sizeDelta.y, 0,
                0.25f)
                .setEase(LeanTweenType.easeOutSine).setOnComplete(CompleteBackingAnim);
        }

        private void UpdateBackingPos(float y)
        {
            _animBackground.rectTransform.anchoredPosition = new Vector2(0, y);
        }

        private void CompleteBackingAnim()
        {
            _background.color = _animBackground.color;
            // Parks the overlay above the bar, ready for the next slide.
            _animBackground.rectTransform.anchoredPosition = new Vector2(0, _animBackground.rectTransform.sizeDelta.y);
            _animBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// Decides whether the text overflows the scroll area and, if so, sets up and starts the
        /// scroll.
        /// </summary>
        private IEnumerator InitScrollMessage()
        {
            // Waits so the layout has sized the new text before its width is measured.
            yield return new WaitForEndOfFrame();

            /* Check first to see if the text needs scrolling or not */
            var messageWidth = _messageText.rectTransform.rect.width;
            var scrollWidth = (_messageScroller.gameObject.transform as RectTransform).rect.width;

            var needsScrolling = messageWidth > scrollWidth;

            if (needsScrolling)
            {
                /* The diff between the message and scroll width */
                var diff = messageWidth - scrollWidth;

                /* The ratio between those two sizes */
                var ratio = (messageWidth / diff);

                _messageScrollData.from = -ratio + 1;
                _messageScrollData.to = ratio;

                /* The total amount of time to scroll would be the length of the total amout to scroll 
                Divided by the TEXT_SCROLL_SPEED to give it a realistic speed */
                _messageScrollData.duration = (messageWidth + scrollWidth) / TEXT_SCROLL_SPEED;

                StartCoroutine("ScrollMessage");
                // For a scrolling message the timed check is stopped; ScrollMessage shows the next
                // queued message once it reaches the end instead.
                StopCoroutine("CheckForNewMessage");
            }
            else
            {
                // Short text is centred and not scrolled.
                _messageScroller.horizontalNormalizedPosition = 0.5f;
            }
        }

        /// <summary>
        /// Moves the scroller in fixed steps from 'from' to 'to'; on reaching the end it shows the
        /// next queued message or marks the line idle.
        /// </summary>
        private IEnumerator ScrollMessage()
        {
            _messageScroller.horizontalNormalizedPosition = _messageScrollData.from;

            /* A number to control how many iterations will be done per second */
            var iterationTime = 0.01f;

            var steps = _messageScrollData.duration / iterationTime;

            /* The inverval that the scroller will move, calulate the total distance it has to travel and divides it by 
             * the number of time it will repeat the action based on the iteration time */
            var interval = (System.Math.Abs(_messageScrollData.from) + _messageScrollData.to) / steps;

            yield return new WaitForSeconds(iterationTime);

            var keepScrolling = true;

            while (keepScrolling)
            {
                _messageScroller.horizontalNormalizedPosition += interval;

                if (_messageScroller.horizontalNormalizedPosition >= _messageScrollData.to)
                {
                    if (_headerMessageQueue.Count > 0)
                    {
                        var data = _headerMessageQueue.Dequeue();
                        SetMessage(data.text, data.colourFlag);
                    }
                    else
                        _isShowingMessage = false;

                    keepScrolling = false;
                }

                yield return new WaitForSeconds(iterationTime);
            }
        }

        /// <summary>
        /// Centres the view and stops any running scroll so a new message never inherits the
        /// previous message's scroll state.
        /// </summary>
        private void ResetMessageScroller()
        {
            _messageScroller.horizontalNormalizedPosition = 0.5f;

            StopCoroutine("ScrollMessage");
            _messageScrollData.from = 0.0f;
            _messageScrollData.to = 0.0f;
            _messageScrollData.duration = 0.0f;
        }

        private struct MessageScrollData
        {
            public float from;
            public float to;
            public float duration;
        }

        private void OnSettingsButtonPressed()
        {
            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick,
                GameDefines.Audio.Channels.SfxChannel, false, 1.0f);

            if (ShowSettings != null)
                ShowSettings();
        }

        /// <summary>
        /// Sets the text without tweening and without changing _moneyValue, so the next update
        /// still animates from the old value.
        /// </summary>
        public void SetMoney(string amount)
        {
            _moneyText.text = "¢" + amount;
        }
    }
}
