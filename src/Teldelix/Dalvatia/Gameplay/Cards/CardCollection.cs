/*
 * Manages one deck as a list of card definitions plus two piles of action ids: an active pile
 * drawn from its end and a discard pile. Whenever the active pile runs empty, the discard pile is
 * shuffled and moved across, so draws cycle through discarded ids. The piles hold only ids, so
 * Serialize and Deserialize exchange int arrays and cards are found again by id.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.Gameplay.Cards
{
	public sealed class CardCollection : IDisposable
	{
		private bool _disposed = false;
		
		private static readonly string ACTIVE_PILE = "__ap";
		private static readonly string DISCARD_PILE = "__dp";
		
		public List<Card> Cards
		{
			get { return _cards; }
		}
		
		private List<Card>_cards = new List<Card>();
		
		private readonly List<int> _discardPile = new List<int>();
		private readonly List<int> _activePile = new List<int>();
		
		public int ActivePileSize
		{
			get { return _activePile.Count; }
		}
		
		public int DiscardPileSize
		{
			get { return _discardPile.Count; }
		}
		
		/// <summary>
		/// With null or empty input the collection stays empty, and draws return null until
		/// something is discarded. Otherwise every card starts in the discard pile and is then
		/// shuffled into the active pile.
		/// </summary>
		public CardCollection(List<Card> cards)
		{
			if(cards == null || cards.Count == 0)
			{
				return;
			}
			
			_cards.Clear();
			
			foreach(Card card in cards)
			{
				_cards.Add(card);
				_discardPile.Add((int)card.ActionType);
			}
			
			RebuildActivePile();
		}
		
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			
			_disposed = true;
		}
		
		public IDictionary<string, object> Serialize()
		{
			Dictionary<string, object> contents = new Dictionary<string, object>();
			
			contents.Add(ACTIVE_PILE, _activePile.ToArray());
			contents.Add(DISCARD_PILE, _discardPile.ToArray());

			return contents;
		}
		
		public bool Deserialize(IDictionary<string, object> contents)
		{
			if(contents == null || contents.Count == 0 ||
				!contents.ContainsKey(ACTIVE_PILE) ||
				!contents.ContainsKey(DISCARD_PILE))
			{
				return false;
			}
			
			// A value of any other type, such as a List<int>, fails the as cast and makes the call
			// return false before either pile is touched.
			int[] activePile = contents[ACTIVE_PILE] as int[];
			int[] discardpile = contents[DISCARD_PILE] as int[];
			if(activePile == null)
			{
				return false;
			}
			
			if(discardpile == null)
			{
				return false;
			}
						
			_activePile.Clear();
			_activePile.AddRange(activePile);
			
			_discardPile.Clear();
			_discardPile.AddRange(discardpile);
			
			return true;
		}
		
		public Card GetCardByID(int id)
		{
			Card selection = null;
			selection = _cards.Find(c => ((int)c.ActionType == id));

			return selection;
		}
		
		public Card Draw()
		{
			RebuildActivePile();
			
			if(_activePile.Count == 0)
			{
				return null;
			}
			
			//Always draw from the end of the list.
			int index = _activePile.Count - 1;
			Card.eActionType cardId = (Card.eActionType)_activePile[index];
			// Several entries can share an action, so Find returns the first Card that has it.
			Card selection = _cards.Find(c => (c.ActionType == cardId));
			_activePile.RemoveAt(index);
			
			// Refilling straight after a draw leaves the active pile empty only when the discard
			// pile is empty too.
			RebuildActivePile();
			return selection;
		}
		
		public Card[] Draw(int count)
		{
			// A negative count gives an empty array, and so does zero.
			if(count < 0)
			{
				return new Card[0];
			}
			
			RebuildActivePile();
			
			List<Card> results = new List<Card>(count);
			
			//We have to build a loop instead of using AddRange so that we know whether we actually removed the cards properly.
			if(count > _activePile.Count - 1)
			{
				for(int ctr = 0; ctr < _activePile.Count; ctr++)
				{
					//This automatically removes the card from the pile.
					Card card = Draw();
					// A null from Draw ends the call early, returning only the cards gathered so
					// far.
					if(card == null)
					{
						return results.ToArray();
					}
					results.Add(card);
				}
				
				//Decrement the count to only iterate through the LTE to the remaining count.
				count -= results.Count;
				
				RebuildActivePile();
			}
			

			//We have to build a loop instead of using AddRange so that we know whether we actually removed the cards properly.
			for(int i = 0; i < count; i++)
			{
				//This automatically removes the card from the pile.
				Card card = Draw();
				if(card == null)
				{
					return results.ToArray();
				}
				results.Add(card);
			}
			
			RebuildActivePile();
			
			return results.ToArray();
		}
		
		public void Discard(Card card)
		{
			if(card == null)
			{
				return;
			}
			
			// Only the id is stored and nothing checks where the card came from, so discarding the
			// same card twice puts its id in the pile twice.
			_discardPile.Add((int)card.ActionType);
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
		
		private void RebuildActivePile()
		{
			if(_activePile.Count != 0)
			{
				return;
			}
			
			ShuffleDiscardPile();
			
			MoveDiscardPileToActivePile();
		}
		
		private void ShuffleDiscardPile()
		{
			// Seeded with the frame number, so two shuffles of equal piles in the same frame
			// produce the same order.
			System.Random random = new System.Random(Time.frameCount);
			
			int count = _discardPile.Count;
			// A Fisher–Yates pass swaps each position with a random one at or after it; the list
			// is then reversed and shuffled again with the same generator.
			for(int ctr = 0; ctr < count - 1; ctr++)
			{
				int idx = random.Next(ctr, count);
				int temp = _discardPile[idx];
				_discardPile[idx] = _discardPile[ctr];
				_discardPile[ctr] = temp;
			}
			
			_discardPile.Reverse();
			
			for(int ctr = 0; ctr < count - 1; ctr++)
			{
				int idx = random.Next(ctr, count);
				int temp = _discardPile[idx];
				_discardPile[idx] = _discardPile[ctr];
				_discardPile[ctr] = temp;
			}
		}
		
		private void MoveDiscardPileToActivePile()
		{
			// Ids keep their shuffled order, and the last one is drawn first.
			_activePile.AddRange(_discardPile);
			_discardPile.Clear();
		}
	}
}
