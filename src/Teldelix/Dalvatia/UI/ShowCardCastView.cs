/*
 * Shows a single card on the cast screen. OnViewAwake creates one hidden card instance from a
 * prefab under the container, Initialize picks its face, applies owner info and card data and
 * makes it visible, and HideCard hides it again so it can be reused.
 */
using System;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using UnityEngine;

namespace Teldelix.Dalvatia.UI
{
    public class ShowCardCastView : AnimatedView
    {
        [SerializeField]
        private Transform _cardContainer;
        [SerializeField]
        private CardControl _cardPrefab;

        /// <summary>
        /// Created once in OnViewAwake and reused by every later Initialize and HideCard call.
        /// </summary>
        private CardControl _card = null;

        public ShowCardCastView()
        {

        }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();
            _card = Instantiate(_cardPrefab);
            _card.transform.SetParent(_cardContainer);
            _card.transform.localPosition = Vector3.zero;
            _card.transform.localScale = Vector3.one;
            _card.gameObject.SetActive(false);
        }

        public void Initialize(Card card, Guid playerId, bool front)
        {
            bool myPlayer = Game.inst.player.id == playerId;

            Player player = Game.inst.playerManager[playerId];

            // With no card instance, nothing is shown and the call returns silently.
            if(_card == null)
            {
                return;
            }

            // Card types other than Chance and Dalvatia keep whatever face was shown before.
            switch (card.CardType)
            {
                case Card.eCardType.Chance:
                    // The front flag picks the side; for example, a Chance card with front false
                    // shows BACK_CHANCE.
                    if(front)
                    {
                        _card.ShowCard(CardView.FRONT_CHANCE);
                    }
                    else
                    {
                        _card.ShowCard(CardView.BACK_CHANCE);
                    }
                    break;
                case Card.eCardType.Dalvatia:
                    if (front)
                    {
                        _card.ShowCard(CardView.FRONT_DALVATIA);
                    }
                    else
                    {
                        _card.ShowCard(CardView.BACK_DALVATIA);
                    }
                    break;
            }

            // Owner info and card data go onto whichever face is now set, and the card is made
            // visible only after that.
            _card.ShowPlayerInfo(card, player);
            _card.InitializeData(card);
            _card.gameObject.SetActive(true);
        }

        public void HideCard()
        {
            // Requires OnViewAwake to have created _card, because unlike Initialize this method
            // has no null guard.
            _card.gameObject.SetActive(false);
        }

        protected override void OnEnableInput(bool enable)
        {
            
        }
    }
}
