/*
 * Shows a drawn card in this view and passes it on to a cast view. Awake creates one card control
 * from the prefab under the container, with zero position and unit scale. Initialize then picks
 * the card face and adds the drawer's info for another player's face-up card. It loads the card
 * data and, at the end of the frame, sets up the ShowCardCastView with its own front flag.
 */
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;

using System;

using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
	public class ShowCardView : CastableView
	{
        public Button OkButton { get { return _okButton; } }
		
        [SerializeField] private RectTransform _cardContainer = null;
		[SerializeField] private Button _okButton = null;
        [SerializeField] private CardControl _cardPrefab = null;

        private CardControl _card;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();
            _card = Instantiate(_cardPrefab);
            _card.transform.SetParent(_cardContainer);
            _card.transform.localPosition = Vector3.zero;
            _card.transform.localScale = Vector3.one;

            LocalyticsManager.TagScreen("Pickup Card");
		}

		protected override void OnEnableInput(bool enable)
		{
			_okButton.interactable = enable;
		}

        public void Initialize(Card card, Guid playerId)
        {
            var isLocalPlayer = Game.inst.player.id == playerId;
            
            // Dalvatia cards drawn by another player are shown face down; every other case shows
            // the front.
            var showFront = card.CardType == Card.eCardType.Dalvatia && !isLocalPlayer
            ? false
            : true;

            var player = Game.inst.playerManager[playerId];

			switch (card.CardType)
			{
				case Card.eCardType.Chance:
					// Only Chance and Dalvatia choose a face; any other card type leaves the
					// control's face as it was.
					_card.ShowCard(showFront
					               ? CardView.FRONT_CHANCE
					               : CardView.BACK_CHANCE);
					break;
				case Card.eCardType.Dalvatia:
					_card.ShowCard(showFront
					               ? CardView.FRONT_DALVATIA
					               : CardView.BACK_DALVATIA);
					break;
			}

            // Example: another player draws a Chance card, so showFront is true and their info is
            // added; if they draw a Dalvatia card, the back shows and no info is added.
            if(!isLocalPlayer && showFront)
            {
                _card.ShowPlayerInfo(card, player);
            }

            _card.InitializeData(card);
            
            // The cast view shows the front for every card type except Dalvatia, whoever drew it.
            StartCoroutine(InitializeCastView(card, playerId, card.CardType == Card.eCardType.Dalvatia ? false : true));
        }

        private System.Collections.IEnumerator InitializeCastView(Card card, Guid player, bool front)
        {
            // Waiting for the end of frame puts the cast view setup after the rest of this frame's
            // work.
            yield return new WaitForEndOfFrame();
            (CastView as ShowCardCastView).Initialize(card, player, front);
        }
	}
}
