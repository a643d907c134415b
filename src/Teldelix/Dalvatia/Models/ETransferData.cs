namespace Teldelix.Dalvatia.Models
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The log of what moved in one action: money or passport stamps, from sender to receiver
	/// (Guid.Empty is the bank).
	/// </summary>
	public class ETransferData
	{
		public enum TransferType
		{
			MONEY,
			PassportStamp
		}

		public class Entry
		{
			public Guid sender;
			public Guid receiver;
			public TransferType transferType;
			/// <summary>
			/// An amount of money or a passport id.
			/// </summary>
			public int value;
		}

		private const string SENDERS = "s";
		private const string RECEIVERS = "r";
		private const string TYPES = "t";
		private const string VALUES = "v";

		private readonly List<Entry> _entries = new List<Entry>();

		public ETransferData()
		{
		}

		public ETransferData(IDictionary<string, object> source)
		{
			var data = new GameData(source);
			var senders = GameData.ToGuids(data.GetData<string[]>(SENDERS));
			var receivers = GameData.ToGuids(data.GetData<string[]>(RECEIVERS));
			var types = data.GetData<int[]>(TYPES);
			var values = data.GetData<int[]>(VALUES);
			for (int i = 0; i < senders.Count; i++)
			{
				AddTransaction(new Entry { sender = senders[i], receiver = receivers[i], transferType = (TransferType)types[i], value = values[i] });
			}
		}

		public int Count
		{
			get { return _entries.Count; }
		}

		public Entry this[int index]
		{
			get { return _entries[index]; }
		}

		public void AddTransaction(Entry entry)
		{
			_entries.Add(entry);
		}

		public object Serialize()
		{
			return new Dictionary<string, object>
			{
				{ SENDERS, GameData.ToStrings(_entries.ConvertAll(e => e.sender)) },
				{ RECEIVERS, GameData.ToStrings(_entries.ConvertAll(e => e.receiver)) },
				{ TYPES, _entries.ConvertAll(e => (int)e.transferType).ToArray() },
				{ VALUES, _entries.ConvertAll(e => e.value).ToArray() }
			};
		}
	}
}
