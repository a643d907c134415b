/*
 * Holds an ordered list of card transactions, each a player Guid and a card id. It converts the
 * list to and from a dictionary that holds a string array under "CARD_QUEUE", one "guid;id" string
 * per entry. Deserialize replaces the list and drops entries that do not parse.
 */
namespace Teldelix.Dalvatia.Gameplay.Cards
{
    using System.Collections;
    using System.Collections.Generic;
    using System;

    public sealed class CardTransactionQueue : IEnumerable<CardTransactionQueue.CardTransaction>
    {
        public struct CardTransaction
        {
            public Guid PlayerGuid;
            public int CardId;

            public CardTransaction(Guid playerGuid, int cardId)
            {
                PlayerGuid = playerGuid;
                CardId = cardId;
            }

            public string Serialize()
            {
                return string.Format("{0};{1}", PlayerGuid, CardId);
            }

            /// <summary>
            /// Splits on ';' and drops empty parts; an id that does not parse becomes -1. Fewer
            /// than two parts make data[1] throw, and a malformed first part makes the Guid
            /// constructor throw.
            /// </summary>
            public static CardTransaction Deserialize(string contents)
            {
                var data = contents.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                int cardId;
                if (!int.TryParse(data[1], out cardId))
                {
                    cardId = -1;
                }
                return new CardTransaction
                {
                    PlayerGuid = new Guid(data[0]),
                    CardId = cardId
                };
            }
        }

        readonly IList<CardTransaction> _transactions = new List<CardTransaction>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count { get { return _transactions.Count; } }

        public void AddTransaction(CardTransaction transaction)
        {
            _transactions.Add(transaction);
        }

        public void Clear()
        {
            _transactions.Clear();
        }

        public IDictionary<string, object> Serialize()
        {
            var transactions = new string[_transactions.Count];
            for (var i = 0; i < transactions.Length; i++)
            {
                transactions[i] = _transactions[i].Serialize();
            }
            var data = new Dictionary<string, object>();
            data.Add("CARD_QUEUE", transactions);
            return data;
        }

        public void Deserialize(IDictionary<string, object> data)
        {
            // Missing data, or a value that is not a string[], returns before Clear, so the
            // current queue is kept.
            if (data == null || data.Count == 0 || !data.ContainsKey("CARD_QUEUE"))
            {
                return;
            }
            var transactions = data["CARD_QUEUE"] as string[];
            if (transactions == null)
            {
                return;
            }
            _transactions.Clear();
            foreach (var rawData in transactions)
            {
                var transaction = CardTransaction.Deserialize(rawData);
                // Entries with id -1 or an empty Guid are dropped, so an entry whose id text is
                // "abc" parses to -1 and is skipped.
                if (transaction.CardId != -1 && !Guid.Empty.Equals(transaction.PlayerGuid))
                {
                    _transactions.Add(transaction);
                }
            }
        }

        public IEnumerator<CardTransaction> GetEnumerator()
        {
            return _transactions.GetEnumerator();
        }
    }
}
