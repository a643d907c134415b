// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value settings kept in playerprefs.json under
// Application.persistentDataPath, read on first use and written on every change.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static JObject _prefs;
		static string _file;

		static JObject Prefs
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (_prefs == null || file != _file)
				{
					_file = file;
					_prefs = File.Exists(file) ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new JObject();
				}
				return _prefs;
			}
		}

		static void Set(string key, JToken value)
		{
			Prefs[key] = value;
			Save();
		}

		static T Get<T>(string key, T defaultValue, JTokenType type)
		{
			JToken token = Prefs[key];
			return token != null && token.Type == type ? token.Value<T>() : defaultValue;
		}

		public static void SetInt(string key, int value) => Set(key, new JValue(value));
		public static void SetFloat(string key, float value) => Set(key, new JValue((double)value));
		public static void SetString(string key, string value) => Set(key, new JValue(value));

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue, JTokenType.Float);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);

		public static bool HasKey(string key) => Prefs[key] != null;

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Prefs.RemoveAll();
			Save();
		}

		public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "playerprefs.json"), Prefs.ToString(Formatting.Indented));
	}
}
