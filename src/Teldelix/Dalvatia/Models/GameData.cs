namespace Teldelix.Dalvatia.Models
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Typed access over an event's data. Values are stored in forms the network carries (enums as
	/// ints, Guids as strings) and converted back on reading; a missing key reads as default.
	/// </summary>
	public class GameData
	{
		private readonly Dictionary<string, object> _data;
		private Player _player;
		private bool _playerSet;

		public GameData(IDictionary<string, object> data)
		{
			_data = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>();
		}

		public IDictionary<string, object> AsDictionary
		{
			get { return _data; }
		}

		/// <summary>
		/// The event's subject player once set; until then the player the host wrote under "PLAYER".
		/// </summary>
		public Player Player
		{
			get
			{
				if (!_playerSet)
				{
					_player = GetAsPlayer("PLAYER");
					_playerSet = true;
				}
				return _player;
			}
			set
			{
				_player = value;
				_playerSet = true;
			}
		}

		public bool ContainsData(string key)
		{
			return _data.ContainsKey(key);
		}

		public T GetData<T>(string key)
		{
			object value;
			if (!_data.TryGetValue(key, out value) || value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			if (typeof(T).IsEnum)
			{
				return (T)Enum.ToObject(typeof(T), value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
			{
				return (T)Convert.ChangeType(value, typeof(T));
			}
			return default(T);
		}

		public void SetData<T>(string key, T value)
		{
			_data[key] = value is Enum ? (object)Convert.ToInt32(value) : value;
		}

		public Player GetAsPlayer(string key)
		{
			var data = GetData<IDictionary<string, object>>(key);
			return data != null ? new Player(data) : null;
		}

		public ETransferData GetAsETransferData(string key)
		{
			var data = GetData<IDictionary<string, object>>(key);
			return data != null ? new ETransferData(data) : null;
		}

		public AuctionData GetAsAuctionData(string key)
		{
			var data = GetData<IDictionary<string, object>>(key);
			return data != null ? new AuctionData(data) : null;
		}

		public InteruptableAction GetAsInteruptableAction(string key)
		{
			var data = GetData<IDictionary<string, object>>(key);
			return data != null ? new InteruptableAction(data) : null;
		}

		/// <summary>
		/// Guid.Empty when the key is missing or does not hold a Guid.
		/// </summary>
		public Guid GetAsGuid(string key)
		{
			object value = GetData<object>(key);
			Guid id;
			if (value is Guid)
			{
				return (Guid)value;
			}
			return Guid.TryParse(value as string, out id) ? id : Guid.Empty;
		}

		internal static string[] ToStrings(List<Guid> ids)
		{
			return ids.ConvertAll(id => id.ToString()).ToArray();
		}

		internal static List<Guid> ToGuids(string[] ids)
		{
			return ids != null ? new List<string>(ids).ConvertAll(id => new Guid(id)) : new List<Guid>();
		}
	}
}
