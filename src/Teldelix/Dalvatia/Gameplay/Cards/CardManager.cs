/*
 * Builds and runs two decks, Chance and Dalvatia, each a CardCollection keyed by card type.
 * Initialize must run first and only once, because adding the same key twice throws. Before that,
 * lookups and draws find no collection and return null, zero, false or empty results. Ids are
 * routed to a deck by action value, with values below 100 going to Chance. Serialize and
 * Deserialize wrap each deck's pile data under its card type number.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Card = Teldelix.Dalvatia.Gameplay.Cards.Card;

namespace Teldelix.Dalvatia.Gameplay.Cards
{
	public sealed class CardManager : IDisposable
	{
		private bool _disposed = false;
		
		private readonly IDictionary<Card.eCardType, CardCollection> _cardCollections = new Dictionary<Card.eCardType, CardCollection>();
		
		public CardManager()
		{
			
		}
		
		public void Initialize(CardData cardData)
		{
			// Disabled cards are dropped here; cardData and its cards list must not be null, or
			// this line throws.
			List<Card> chanceCards = cardData.cards.FindAll(c => (c.CardType == Card.eCardType.Chance && c.Enable));
			List<Card> dalvatiaCards = cardData.cards.FindAll(c => (c.CardType == Card.eCardType.Dalvatia && c.Enable));
			
			List<Card> generatedChanceCards = new List<Card>();
			foreach(Card card in chanceCards)
			{
				// Every copy is the same Card reference, so a card with CountInGame 3 puts its id
				// into the deck's pile three times.
				for(int ctr = 0; ctr < card.CountInGame; ctr++)
				{
					generatedChanceCards.Add(card);
				}
			}
			
			List<Card> generatedDalvatiaCards = new List<Card>();
			foreach(Card card in dalvatiaCards)
			{
				for(int ctr = 0; ctr < card.CountInGame; ctr++)
				{
					generatedDalvatiaCards.Add(card);
				}
			}
			
			_cardCollections.Add(Card.eCardType.Chance, new CardCollection(generatedChanceCards));
			_cardCollections.Add(Card.eCardType.Dalvatia, new CardCollection(generatedDalvatiaCards));
		}
		
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			
			// After the clear, later calls find no decks and behave as they did before Initialize.
			foreach (CardCollection value in _cardCollections.Values)
			{
				value.Dispose();
			}
			
			_cardCollections.Clear();
			_disposed = true;
		}
		
		public IDictionary<string, object> Serialize()
		{
			Dictionary<string, object> contents = new Dictionary<string, object>();
			
			foreach(KeyValuePair<Card.eCardType, CardCollection> pair in _cardCollections)
			{
				IDictionary<string, object> collectionData = pair.Value.Serialize();
				
				// The key is the card type's number as a string, for example "0" for Chance and
				// "1" for Dalvatia.
				contents.Add(((int)pair.Key).ToString(), collectionData);
			}
			
			return contents;
		}
		
		/// <summary>
		/// Keeps the ids whose card has a condition equal to the given one, in input order. Unknown
		/// ids are skipped and duplicates are kept, e.g. {5, 5, 999} can give {5, 5}.
		/// </summary>
		public int[] FilterCardIds(int[] cardIds, CardCondition condition)
		{
			if(cardIds == null || cardIds.Length == 0)
			{
				return new int[0];
			}
			
			List<int> ids = new List<int>();
			foreach(int cardId in cardIds)
			{
				Card card = GetCardByID(cardId);
				if(card == null)
				{
					continue;
				}
				
				if(card.Condition == condition)
				{
					ids.Add(card.id);
				}
			}
			
			return ids.ToArray();
		}
		
		/// <summary>
		/// Gets the card by identifier.
		/// </summary>
		/// <returns>The card by identifier.</returns>
		/// <param name="id">Identifier.</param>
		public Card GetCardByID(int id)
		{
			Card card = null;
			// Mirrors Card.CardType: id 8 looks in Chance and 104 in Dalvatia, while -1 goes to
			// Chance.
			Card.eCardType cardType = id < (int)Card.eActionType.M_StopActionAgainstYou ? Card.eCardType.Chance : Card.eCardType.Dalvatia;
			
			if(_cardCollections.ContainsKey(cardType))
			{
				card = _cardCollections[cardType].GetCardByID(id);
			}
			
			return card;
		}
		
		/// <summary>
		/// Gets the card by identifier.
		/// </summary>
		/// <returns>The card by identifier.</returns>
		/// <param name="actionType">Action type.</param>
		public Card GetCardByID(Card.eActionType actionType)
		{
			return GetCardByID((int)actionType);
		}
		
		public bool Deserialize(IDictionary<string, object> content)
		{
			if(content == null || content.Count == 0)
			{
				return false;
			}
			
			foreach(KeyValuePair<string, object> pair in content)
			{
				int key;
				// Keys must be numbers, as Serialize writes them. Any bad entry returns false at
				// once, but decks restored earlier in the loop keep their new piles.
				if(!Int32.TryParse(pair.Key, out key))
				{
					return false;
				}
				
				// Any integer casts to the enum, so an unknown number is caught by the ContainsKey
				// check below.
				Card.eCardType cardType = (Card.eCardType)key;
				
				IDictionary<string, object> data = pair.Value as IDictionary<string, object>;
				if(data == null)
				{
					return false;
				}
				
				if(!_cardCollections.ContainsKey(cardType))
				{
					return false;
				}
				
				if(!_cardCollections[cardType].Deserialize(data))
				{
					return false;
				}
			}
			
			return true;
		}
		
		public int GetActivePileSize(Card.eCardType cardType)
		{
			int result = 0;
			if(_cardCollections.ContainsKey(cardType))
			{
				result = _cardCollections[cardType].ActivePileSize;
			}
			
			return result;
		}
		
		public int GetDiscardPileSize(Card.eCardType cardType)
		{
			int result = 0;
			if(_cardCollections.ContainsKey(cardType))
			{
				result = _cardCollections[cardType].DiscardPileSize;
			}
			
			return result;
		}
		
		public Card Draw(Card.eCardType cardType)
		{
			// Draw(type, 1) returns an empty array for an exhausted deck and null for a missing
			// type; both become null here.
			Card[] cards = Draw(cardType, 1);
			return cards != null && cards.Length > 0 ? cards[0] : null;
		}
		
		public Card[] Draw(Card.eCardType cardType, int count)
		{
			Card[] cards = null;
			if(_cardCollections.ContainsKey(cardType))
			{
				cards = _cardCollections[cardType].Draw(count);
			}
			
			return cards;
		}
		
		public void Discard(Card card)
		{
			if(card == null)
			{
				return;
			}
			
			if(_cardCollections.ContainsKey(card.CardType))
			{
				_cardCollections[card.CardType].Discard(card);
			}
		}
		
		/// <summary>
		/// Unknown ids are ignored; a known id goes to the deck of its card's type.
		/// </summary>
		public void Discard(int cardId)
		{
			Card card = GetCardByID(cardId);

			if(card != null)
			{
				Discard(card);
			}
		}
		
		public void Discard(Card[] cards)
		{
			if(cards == null || cards.Length == 0)
			{
				return;
			}
			
			foreach(Card card in cards)
			{
				Discard(card);
			}
		}
		/// <summary>
		/// Scans every definition in both decks, so a card with CountInGame 2 adds its id twice.
		/// </summary>
		public List<int> GetPlayableCards(CardCondition condition)
		{
			List<int> cardIDs = new List<int>();
			
			foreach (KeyValuePair<Card.eCardType, CardCollection> pair in _cardCollections)
			{
				foreach(Card card in pair.Value.Cards)
				{
					if(card.Condition == condition)
					{
						cardIDs.Add(card.id);
					}
				}
			}
			
			return cardIDs;
		}
		
		/// <summary>
		/// Gathers PlayableCards from definitions whose id matches. Each generated copy adds the
		/// same list again, e.g. two copies listing {100} give {100, 100}.
		/// </summary>
		public List<int> GetPlayableCards(int cardId)
		{
			List<int> cardIDs = new List<int>();
			
			foreach (KeyValuePair<Card.eCardType, CardCollection> pair in _cardCollections)
			{
				foreach(Card card in pair.Value.Cards)
				{
					if(card.id == cardId && card.PlayableCards != null && card.PlayableCards.Length > 0)
					{
						foreach(Card.eActionType actionType in card.PlayableCards)
						{
							cardIDs.Add((int)actionType);
						}
					}
				}
			}
			
			return cardIDs;
		}
		
		/// <summary>
		/// Returns one id per generated copy, so the result reflects CountInGame rather than
		/// distinct cards; a missing type gives an empty list.
		/// </summary>
		public List<int> GetAllCardsInCollection(Card.eCardType cardType)
		{
			List<int> cardIDs = new List<int>();
			
			if(_cardCollections.ContainsKey(cardType))
			{
				foreach(Card card in _cardCollections[cardType].Cards)
				{
					cardIDs.Add(card.id);
				}
			}
			
			return cardIDs;
		}
	}
}
