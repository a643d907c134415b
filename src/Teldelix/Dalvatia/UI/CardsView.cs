/*
 * Lays out the local player's cards in a horizontal scroll, enlarges the card nearest the middle
 * of _scaleReference, and raises PlayCard with the id of the card chosen there. Manager must be
 * set before OnViewStart, which builds one container per card the manager can resolve, dims
 * unplayable ones and, one frame later, centers on the first playable card or else the first card.
 * OnScroll does the per-position work: it scales cards by distance, nudges the strip toward the
 * card in range and enables only that card's select button. It also records the index that
 * SelectCard reads. Selecting or pressing close both close the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;

namespace Teldelix.Dalvatia.UI
{
    public class CardsView : BlurredAnimatedView
    {
        [SerializeField] private Button _closeButton = null;
        [SerializeField] private ScrollRect _scroller = null;
        [SerializeField] private RectTransform _cardsContainer = null;
        [SerializeField] private RectTransform _scaleReference = null;

        [SerializeField] private CardsViewCardControl _cardContainerPrefab = null;
        [SerializeField] private CardControl _cardPrefab = null;

        /// <summary>
        /// Distance from the center, in _scaleReference units, under which OnScroll stops drifting
        /// the strip.
        /// </summary>
        [SerializeField] private float _centerThreshold = 10f;
        /// <summary>
        /// Amount the strip moves toward the centered card on each OnScroll call.
        /// </summary>
        [SerializeField] private float _driftSpeed = 2f;
        /// <summary>
        /// Card scale at the edge of the scaling zone and beyond it.
        /// </summary>
        [SerializeField] private float _startScale = 1f;
        /// <summary>
        /// Card scale when a card sits exactly at the center.
        /// </summary>
        [SerializeField] private float _endScale = 1.2f;
        /// <summary>
        /// Horizontal scroll speed under which a centered card halts the scroll.
        /// </summary>
        [SerializeField] private int _stopVelocityThreshold = 500;


        private CardManager _cardManager;
        private Player _player;
        private int _numCards;
        private List<CardsViewCardControl> _cardContainers = new List<CardsViewCardControl>();
        private RectTransform _sliderRectTransform;
        private float _cardWidth;
        /// <summary>
        /// Index into _cardContainers, not a card id; it is set by OnScroll and read by SelectCard.
        /// </summary>
        private int _currentSelectionID;
        private float _scaleSpeed;

        public event Action<int> PlayCard;
        public CardManager Manager
        {
            set
            {
                _cardManager = value;
            }
        }


        protected override void OnViewAwake()
        {
            base.OnViewAwake();
            
            _closeButton.onClick.AddListener(OnClose);

            _player = Game.inst.player;
            PlayTutorialAnimation();
        }

        protected override void OnViewStart()
        {
            // Ids the manager can't resolve are skipped, so _cardContainers may be shorter than
            // the player's card list and its indices need not match it.
            _numCards = _player.cards.Count;

            for (int i = 0; i < _numCards; i++)
            {
                Card card = _cardManager.GetCardByID(_player.cards[i]);
                if (card != null)
                {
                    CardControl newCard = CreateCard(card);
                    
                    // Create Card Container
                    CardsViewCardControl newCardContainer = GameObject.Instantiate<CardsViewCardControl>(_cardContainerPrefab);
                    // Every container's button calls the same SelectCard, which picks the card by
                    // _currentSelectionID rather than by which button was pressed.
                    newCardContainer.SelectButton.onClick.AddListener(SelectCard);
                    newCardContainer.CardID = _player.cards[i];
                    newCard.transform.SetParent(newCardContainer.CardContainer);
                    newCard.transform.localPosition = Vector3.zero;
                    newCard.transform.localScale = Vector3.one;

                    // Add new card to scroll
                    newCardContainer.transform.SetParent(_cardsContainer);
                    newCardContainer.transform.localPosition = Vector3.zero;
                    newCardContainer.transform.localScale = Vector3.one;

                    _cardContainers.Add(newCardContainer);
                }
            }
            LocalyticsManager.TagScreen("Cards");

            // Marks containers playable from the player's list, which also sets their opacity.
            UpdatePlayableCards(Game.inst.player.playableCards);

            // Centering is deferred to a coroutine because it reads the containers' local
            // positions.
            StartCoroutine(RepositionCards());
        }

        private IEnumerator RepositionCards()
        {
            // Waiting until the end of the frame lets the layout place the new containers before
            // their positions are read.
            yield return new WaitForEndOfFrame();

            if (_cardContainers.Count > 0)
            {
                if (Game.inst.player.playableCards.Count > 0)
                {
                    CenterOnCard(Game.inst.player.playableCards[0]);
                }
                else
                {
                    CenterOnCard(_cardContainers[0].CardID);
                }
            }

            // Called once with a zero position so scales and button states are applied before the
            // user scrolls.
            OnScroll(Vector2.zero);
        }

        protected override void OnViewDestroy()
        {
            _closeButton.onClick.RemoveListener(OnClose);

            for (int i=0; i<_cardContainers.Count;i++)
            {
                _cardContainers[i].SelectButton.onClick.RemoveListener(SelectCard);
            }
        }

        private CardControl CreateCard(Card card)
        {
            CardControl newCard = GameObject.Instantiate<CardControl>(_cardPrefab);

            // Set Text
            newCard.CardName = LocalizationService.GetText(card.TitleKey);
            newCard.Subitle = LocalizationService.GetText(card.SubtitleKey);
            newCard.Description = LocalizationService.GetText(card.DescriptionKey);

            switch (card.CardType)
            {
                case Card.eCardType.Chance:
                    {
                        newCard.ShowCard(CardView.FRONT_CHANCE);
                    }
                    break;
                case Card.eCardType.Dalvatia:
                    {
                        newCard.ShowCard(CardView.FRONT_DALVATIA);
                    }
                    break;
            }

            return newCard;
        }

        public void PlayTutorialAnimation()
        {
            bool shouldPlayTutorial;
            GameController MyGameController = GameController.Instance;
            // A missing key reads as true, so the tutorial plays the first time and is then stored
            // as false so it doesn't play again.
            MyGameController.PrefsManager.GetBool(GameDefines.UserData.SHOW_CARD_TUTORIAL, out shouldPlayTutorial, true);
            if (shouldPlayTutorial)
            {
                _animator.SetTrigger("Tutorial");
                MyGameController.PrefsManager.SetBool(GameDefines.UserData.SHOW_CARD_TUTORIAL, false);
            }
        }

        public void UpdatePlayableCards(List<int> playableCards)
        {
            foreach(CardsViewCardControl ccc in _cardContainers)
            {
                if(playableCards.Contains(ccc.CardID))
                {
                    ccc.Playable = true;
                }
                else
                {
                    ccc.Playable = false;
                }

                // Unplayable cards are shown at 40% opacity.
                ccc.Alpha = ccc.Playable ? 1 : 0.4f;
            }
        }


        public void OnScroll(Vector2 scrollPos)
        {
            for(int i=0; i< _cardContainers.Count; i++)
            {
                // The card's position in _scaleReference's local space; its x is the horizontal
                // offset from that rect's pivot.
                Vector3 pos = _scaleReference.InverseTransformPoint(_cardContainers[i].transform.position);

                float dist = Math.Abs(pos.x);

                // Check if within scale distance
                if (dist < (_scaleReference.rect.width / 2))
                {
                    // If more than one card is in range, the last one checked becomes the
                    // selection.
                    _currentSelectionID = i;

                    // Make selectable
                    if (_cardContainers[i].Playable)
                    {
                        _cardContainers[i].SelectButton.gameObject.SetActive(true);
                        _cardContainers[i].SelectButton.interactable = true;
                    }
                    
                    // Scale based on distance from center
                    float t = Math.Abs((dist / (_scaleReference.rect.width / 2)) - 1);
                    // t is 1 at the center and 0 at the zone edge; with a 400-wide reference and
                    // dist 50, t = |50/200 − 1| = 0.75, giving 1 + 0.2 × 0.75 = 1.15 with the
                    // default scales.
                    float scale = ((_endScale - _startScale) * t) + _startScale;
                    _cardContainers[i].transform.localScale = new Vector3(scale, scale, 1);

                    // Drift to center
                    if (dist > _centerThreshold)
                    {
                        // The whole strip moves opposite to the card's offset, so a card right of
                        // center (pos.x > 0) is pulled left by 2 units per call until it is within
                        // 10 units.
                        float s = _driftSpeed;
                        if (pos.x > 0)
                        {
                            _cardsContainer.localPosition = new Vector3(_cardsContainer.localPosition.x - s, _cardsContainer.localPosition.y, _cardsContainer.localPosition.z);
                        }
                        else
                        {
                            _cardsContainer.localPosition = new Vector3(_cardsContainer.localPosition.x + s, _cardsContainer.localPosition.y, _cardsContainer.localPosition.z);
                        }
                    }
                    else
                    {
                        // Once centered, the scroll is stopped only if it is already slower than
                        // the threshold, so a fast flick can still carry past the card.
                        if (Math.Abs(_scroller.velocity.x) < _stopVelocityThreshold)
                        {                            
                            _scroller.StopMovement();
                        }
                    }
                }
                else
                {
                    // Reset Scale
                    _cardContainers[i].transform.localScale = new Vector3(_startScale, _startScale, 1);

                    // Make Unselectable
                    _cardContainers[i].SelectButton.interactable = false;
                    // Cards outside the zone return to the base scale and lose their select
                    // button, so only a card in the zone can be picked.
                    _cardContainers[i].SelectButton.gameObject.SetActive(false);
                }
            }
        }

        public void CenterOnCard(int id)
        {
            if(_cardContainers.Count == 0)
            {
                return;
            }

            // Finds the first container with this card id; if none matches, or there are no cards,
            // the strip does not move.
            int cont = -1;
            for(int i=0; i<_cardContainers.Count; i++)
            {
                if(_cardContainers[i].CardID == id)
                {
                    cont = i;
                    break;
                }
            }

            if(cont != -1)
            {
                // Get position offset
                float offset = _cardContainers[cont].transform.localPosition.x * -1;

                // Shift parents transform
                Vector3 temp = _cardsContainer.transform.localPosition;
                temp.x += offset;
                _cardsContainer.transform.localPosition = temp;
            }
		}
          

        public void SelectCard()
        {
            // Uses the index last set by OnScroll; before any scroll this is 0, the first
            // container.
            int cardID = _cardContainers[_currentSelectionID].CardID;
            if (PlayCard != null)
            {
                PlayCard(cardID);
            }
            // The view closes after a selection whether or not anything listens to PlayCard.
            OnClose();
        }
        
        private void OnClose()
        {
            Close();
        }

        protected override void OnEnableInput(bool enable)
        {
            
        }
    }
}
