/*
 * Shows a countdown for an interruptible action. A CountdownTimer obtained from AppController runs
 * the full duration and raises TimerComplete, while a LeanTween drains the filler image from 1 to
 * 0 one second sooner under a looping stopwatch sound. StartTimer can also show the played card
 * and its player, moving the timer graphic onto the card and telling the ShowCardCastView to show
 * the same card. Pausing the game pauses the timer, the tween and the loop together, and
 * OnViewDestroy stops everything and hands the timer back to AppController.
 */
using System;
using System.Collections;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Combustion;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
    public class InterruptibleActionView : CastableView
    {
        // Fields
        [SerializeField] private GameObject _cardPlayedContainer;
        [SerializeField] private RectTransform _cardContainer;
        [SerializeField] private RectTransform _timerTransform;
        [SerializeField] private RectTransform _timerCardTransform;
        [SerializeField] private Image _filler;
        [SerializeField] private Button _timerButton;
        [SerializeField] private CardControl _cardPrefab;

        private CardControl _card;
        /// <summary>
        /// Looping stopwatch sound; it is set to null whenever it is stopped, so the null checks
        /// show whether a loop is playing.
        /// </summary>
        private AudioSource _timerSoundSource;

        private Teldelix.Combustion.CountdownTimer _waitTimer;
        private float _visualDuration;
        /// <summary>
        /// Original parent and local position of the timer graphic, saved in Awake so StartTimer
        /// can put it back after moving it onto a card.
        /// </summary>
        private Transform _timerParent;
        private Vector3 _timerLocalPosition;

        public event Action TimerComplete;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _card = Instantiate(_cardPrefab) as CardControl;
            // Parented with worldPositionStays false, so the card keeps its prefab local layout
            // under the container.
            _card.transform.SetParent(_cardContainer, false);

            _timerParent = _timerTransform.parent;
            _timerLocalPosition = _timerTransform.localPosition;

            _timerButton.onClick.AddListener(OnTimerClicked);

            // Created once per view and reused by every StartTimer call.
            _waitTimer = SingletonMonoBehaviour<AppController>.Instance.CreateTimer(Teldelix.Combustion.Timer.CountdownTimer) as Teldelix.Combustion.CountdownTimer;
            _waitTimer.Completed += OnTimerCompleted;

            // Subscribe to pause
            Game.inst.Paused.Subscribe(OnPauseCalled);
        }

        void OnPauseCalled(bool paused)
        {
            if (paused)
            {
                if (_timerSoundSource != null)
                {
                    // The source is stopped rather than paused, so on resume the loop restarts
                    // from its beginning.
                    _timerSoundSource.Stop();
                }

                _waitTimer.Pause();
                LeanTween.pause(_filler.gameObject);
            }
            else
            {
                if (_timerSoundSource != null)
                {
                    _timerSoundSource.Play();
                }

                _waitTimer.Resume();
                LeanTween.resume(_filler.gameObject);
            }
        }

        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();

            Game.inst.Paused.Unsubscribe(OnPauseCalled);

            if (_timerSoundSource != null)
            {
                _timerSoundSource.Stop();
                _timerSoundSource = null;
            }

            // The timer is stopped and unhooked before AppController removes it by ID, so it
            // cannot fire into a destroyed view.
            _waitTimer.Stop();
            _waitTimer.Completed -= OnTimerCompleted;
            SingletonMonoBehaviour<AppController>.Instance.RemoveTimer(_waitTimer.ID);
            _waitTimer = null;

            LeanTween.cancel(_filler.gameObject);
            _timerButton.onClick.RemoveListener(OnTimerClicked);
        }

        public void StartTimer(float duration, Card card = null, Player player = null)
        {
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.GameplaySfx.StartStopWatch,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );

            // Any loop left from an earlier call is stopped first, so two loops never overlap.
            if (_timerSoundSource != null)
            {
                _timerSoundSource.Stop();
                _timerSoundSource = null;
            }

            // Stop, Restore and Start reset the timer to the new duration even if it was still
            // running.
            _waitTimer.Stop();
            _waitTimer.Restore(duration);
            _waitTimer.Start();
            // Example: a duration of 10 gives a 9-second tween, so the filler empties and the end
            // sound plays one second before TimerComplete fires.
            _visualDuration = duration - 1;

            // Cancelling first keeps an earlier tween from calling OnTweenComplete partway through
            // this countdown.
            LeanTween.cancel(_filler.gameObject);
            LeanTween.value(_filler.gameObject, OnTweenUpdate, 1f, 0f, _visualDuration)
                .setOnComplete(OnTweenComplete);

            _timerSoundSource = SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.GameplaySfx.LoopStopWatch,
                GameDefines.Audio.Channels.SfxChannel,
                true);

            // The card branch needs both card and player; if either is missing, the timer goes
            // back to its saved place and the cast view hides its card.
            if (card != null && player != null)
            {
                _cardPlayedContainer.SetActive(true);

                CardView cardView = ((card.CardType == Card.eCardType.Chance)
                                                 ? CardView.FRONT_CHANCE
                                                 : CardView.FRONT_DALVATIA);
                _card.ShowCard(cardView);
                _card.InitializeData(card);
                _card.ShowPlayerInfo(card, player);

                // The timer graphic moves onto the card's timer slot and is centred there.
                _timerTransform.SetParent(_timerCardTransform, false);
                _timerTransform.localPosition = Vector3.zero;

                // A card with no playable responses hides the timer graphic and stops its loop,
                // but the timer and the tween keep running, so TimerComplete and OnTweenComplete
                // still follow.
                if (card.PlayableCards.Length == 0)
                {
                    if (_timerSoundSource != null)
                    {
                        _timerSoundSource.Stop();
                        _timerSoundSource = null;
                    }
                    _timerTransform.gameObject.SetActive(false);
                }
                else
                {
                    _timerTransform.gameObject.SetActive(true);
                }

                (this.CastView as ShowCardCastView).Initialize(card, player.id, true);

                LocalyticsManager.TagScreen("Play Card");
            }
            else
            {
                _cardPlayedContainer.SetActive(false);
                _timerTransform.SetParent(_timerParent, false);
                _timerTransform.localPosition = _timerLocalPosition;
                _timerTransform.gameObject.SetActive(true);
                (this.CastView as ShowCardCastView).HideCard();
            }
        }

        /// <summary>
        /// Relays the timer's completion without arguments; with no subscriber, nothing happens.
        /// </summary>
        private void OnTimerCompleted(Teldelix.Combustion.CountdownTimer timer)
        {
            if (TimerComplete != null)
            {
                TimerComplete();
            }
        }

        IEnumerator InitializeCastView(Card card, System.Guid player, bool front)
        {
            yield return new WaitForEndOfFrame();

            (this.CastView as ShowCardCastView).Initialize(card, player, front);
        }

        IEnumerator HideCastCard()
        {
            yield return new WaitForEndOfFrame();
            
            (this.CastView as ShowCardCastView).HideCard();
        }

        public void StopTimer()
        {
            // Removes every TimerComplete subscriber, so a caller must subscribe again before the
            // next countdown.
            TimerComplete = null;

            if (_timerSoundSource != null)
            {
                _timerSoundSource.Stop();
                _timerSoundSource = null;
            }

            _waitTimer.Stop();

            LeanTween.cancel(_filler.gameObject);
            // Sets the filler to empty directly; OnTweenComplete is not called, so no end sound
            // plays and playable cards are not cleared.
            OnTweenUpdate(0);
        }

        private void OnTimerClicked()
        {

        }

        private void OnTweenUpdate(float progress)
        {
            _filler.fillAmount = progress;
        }

        /// <summary>
        /// Runs when the filler empties: ends the loop, plays the end sound and clears the local
        /// player's playable cards through the player manager.
        /// </summary>
        private void OnTweenComplete()
        {
            if (_timerSoundSource != null)
            {
                _timerSoundSource.Stop();
                _timerSoundSource = null;
            }

            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(
                GameDefines.Audio.GameplaySfx.EndStopWatch,
                GameDefines.Audio.Channels.SfxChannel,
                false,
                1.0f
               );

            Game.inst.playerManager.ClearPlayerPlayableCards(Game.inst.playerId, true);
        }

        protected override void OnEnableInput(bool enable)
        {
        }
    }
}
