/*
 * Per-language data assets are loaded and kept in a static map keyed by lower-cased language code.
 * One asset is selected as current, and text, image-path and audio-path lookups read from it. Each
 * asset holds three LocaleStringMap instances. Each LocaleStringMap keeps a dictionary with
 * lower-cased keys and mirrors it into a list so that Unity can serialize it. Whether an asset was
 * built in code or loaded from Resources decides whether unloading destroys it or unloads it.
 * Lookups throw until a language has been made current, either by ChangeCurrentLanguage or by a
 * load called with makeCurrent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Environment = System.Environment;

namespace Teldelix.Combustion.Localization
{

    public sealed class LocaleDataObject : ScriptableObject
    {

        // Serialized localization mappings...
        [SerializeField] private LocaleStringMap _stringsMap;
        [SerializeField] private LocaleStringMap _imagesMap;
        [SerializeField] private LocaleStringMap _audioMap;

        // Non-serialized state...
        [NonSerialized] private bool _manuallyCreated = true;

        // Public...
        public bool ManuallyCreated
        {
            // The initializer value true remains for instances made in code. Resource loads set it
            // to false, and Shutdown and UnloadLanguageData use it to choose Destroy or
            // Resources.UnloadAsset.
            get { return _manuallyCreated; }
            set { _manuallyCreated = value; }
        }

        public LocaleStringMap Strings
        {
            get { return _stringsMap; }
            set { _stringsMap = value; }
        }

        public LocaleStringMap Images
        {
            get { return _imagesMap; }
            set { _imagesMap = value; }
        }

        public LocaleStringMap Audio
        {
            get { return _audioMap; }
            set { _audioMap = value; }
        }

    }

    public static class LocalizationService
    {

        /// Internal state...
        private static string _currentLanguage;
        /// <summary>
        /// Set and cleared together with _currentLanguage, which keeps the caller's casing while
        /// the map keys are lower-cased.
        /// </summary>
        private static LocaleDataObject _currentLanguageAsset;
        private static readonly Dictionary<string, LocaleDataObject> _languageAssetMap;

        // Static constructor...
        static LocalizationService()
        {
            _languageAssetMap = new Dictionary<string, LocaleDataObject>();
        }

        // Public properties...
        public static string CurrentLanguage
        {
            get { return _currentLanguage; }
        }

        /// <summary>
        /// Returns a new array of the lower-cased codes, so changing it does not affect the
        /// registry.
        /// </summary>
        public static string[] AvailableLanguageCodes
        {
            get
            {
                if (_languageAssetMap.Count == 0)
                {
                    return (new string[0]);
                }

                string[] result = new string[_languageAssetMap.Count];
                _languageAssetMap.Keys.CopyTo(result, 0);

                return result;
            }
        }

        /// <summary>
        /// Each asset is released according to its ManuallyCreated flag before the map is emptied,
        /// and no language stays current afterwards.
        /// </summary>
        public static void Shutdown()
        {
            _currentLanguage = null;
            _currentLanguageAsset = null;

            foreach (var kvp in _languageAssetMap)
            {
                if (kvp.Value.ManuallyCreated)
                {
                    UnityEngine.Object.Destroy(kvp.Value);
                }
                else
                {
                    Resources.UnloadAsset(kvp.Value);
                }
            }

            _languageAssetMap.Clear();
        }

        // Public API...

        public static bool ChangeCurrentLanguage(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                throw new ArgumentNullException("value", "You cannot make a null or empty string the current language");
            }

            // The lookup ignores case, so "EN" selects the asset registered as "en", while
            // CurrentLanguage then reads "EN".
            string validatedCode = languageCode.ToLowerInvariant();
            if (!_languageAssetMap.ContainsKey(validatedCode))
            {
                return (false);
            }

            _currentLanguage = languageCode;
            _currentLanguageAsset = _languageAssetMap[validatedCode];

            return (true);
        }

        public static bool LoadLanguageData(string languageCode, bool makeCurrent = false)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                throw new ArgumentNullException("languageCode");
            }

            string validatedCode = languageCode.ToLowerInvariant();
            // A code already registered under any casing is refused and is not reloaded.
            if (_languageAssetMap.ContainsKey(validatedCode))
            {
                return (false);
            }

            // The resource path keeps the caller's casing while the map key is lower-cased: "EN"
            // loads "Locales/EN/data" and is stored under "en".
            string path = "Locales/" + languageCode + "/data";
            LocaleDataObject languageAsset = Resources.Load<LocaleDataObject>(path);
            if (languageAsset == null)
            {
                return (false);
            }

            // Marks the asset as resource-loaded, so later unloading uses Resources.UnloadAsset.
            languageAsset.ManuallyCreated = false;

            if (makeCurrent)
            {
                _currentLanguage = languageCode;
                _currentLanguageAsset = languageAsset;
            }

            _languageAssetMap.Add(validatedCode, languageAsset);

            return (true);
        }

        public static bool LoadLanguageData(string[] languageCodes)
        {
            // Codes already loaded are skipped. Individual failures are not reported, and the
            // method returns true once the loop finishes.
            for (int i = 0, len = languageCodes.Length; i < len; ++i)
            {
                string languageCode = languageCodes[i];
                string validatedCode = languageCode.ToLowerInvariant();
                if (_languageAssetMap.ContainsKey(validatedCode))
                {
                    continue;
                }

                LoadLanguageData(languageCode, false);
            }

            return true;
        }

        public static bool LoadLanguageData(string languageCode, LocaleDataObject data, bool makeCurrent = false)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                throw new ArgumentNullException("languageCode");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The supplied asset is registered as given, and its ManuallyCreated flag is not
            // changed here.
            string validatedCode = languageCode.ToLowerInvariant();
            if (_languageAssetMap.ContainsKey(validatedCode))
            {
                return (false);
            }

            if (makeCurrent)
            {
                _currentLanguage = languageCode;
                _currentLanguageAsset = data;
            }

            _languageAssetMap.Add(validatedCode, data);

            return (true);
        }

        public static bool UnloadLanguageData(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                throw new ArgumentNullException("languageCode");
            }

            string validatedCode = languageCode.ToLowerInvariant();

            LocaleDataObject data = null;
            if (!_languageAssetMap.TryGetValue(validatedCode, out data))
            {
                return (false);
            }

            // Unloading the current language leaves no language current, so lookups throw until
            // another is chosen.
            if (_currentLanguageAsset == data)
            {
                _currentLanguage = null;
                _currentLanguageAsset = null;
            }

            if (data.ManuallyCreated)
            {
                UnityEngine.Object.Destroy(data);
            }
            else
            {
                Resources.UnloadAsset(data);
            }

            _languageAssetMap.Remove(validatedCode);

            return (true);
        }

        public static string GetText(string key, params Token[] tokens)
        {
            // The guard tests the code, not the asset; both are always assigned together.
            if (_currentLanguage == null)
            {
                throw new InvalidOperationException(
                    "No language has been set as the current language. You must call ChangeCurrentLanguage before attempting to translate any text."
                );
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            LocaleStringMap stringsMap = _currentLanguageAsset.Strings;
            if (stringsMap == null)
            {
                // A missing string map or key returns the key wrapped in dollar signs: key "title"
                // gives "$title$".
                return ("$" + key + "$");
            }

            // Get lower-cases the key, so the lookup ignores case.
            string text = stringsMap.Get(key);
            if (text == null)
            {
                return ("$" + key + "$");
            }

            // Fix up any newline strings that may be in the localized string...
            text = text.Replace("\\n", Environment.NewLine);

            // Now that the text has been expanded, we should do token substitution...
            if (tokens == null || tokens.Length == 0)
            {
                return (text);
            }

            // Tokens are applied in order, and each replaces every "%name%" occurrence: "Buy
            // %count% items" with Token("count", "3") gives "Buy 3 items". A later token also sees
            // text inserted by earlier ones.
            string result = text;
            for (int i = 0; i < tokens.Length; ++i)
            {
                Token token = tokens[i];
                result = result.Replace(string.Format("%{0}%", token.token), token.value);
            }

            return result;
        }

        public static string GetImageAssetPath(string key)
        {
            if (_currentLanguage == null)
            {
                throw new InvalidOperationException(
                    "No language has been set as the current language. You must call ChangeCurrentLanguage before attempting to retrieve an image path."
                );
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // Unlike GetText, a missing map or key returns null here instead of a placeholder.
            LocaleStringMap imagesMap = _currentLanguageAsset.Images;
            if (imagesMap == null)
            {
                return null;
            }

            return (imagesMap.Get(key));
        }

        public static string GetAudioAssetPath(string key)
        {
            if (_currentLanguage == null)
            {
                throw new InvalidOperationException(
                    "No language has been set as the current language. You must call ChangeCurrentLanguage before attempting to retrieve an audio path."
                );
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            LocaleStringMap audioMap = _currentLanguageAsset.Audio;
            if (audioMap == null)
            {
                return null;
            }

            return (audioMap.Get(key));
        }

    }

    /// <summary>
    /// Unity does not serialize Dictionary, so the entries are stored in a serialized list and
    /// rebuilt into the dictionary through the serialization callbacks.
    /// </summary>
    [Serializable]
    public sealed class LocaleStringMap
        : System.Collections.IEnumerable,
          System.Collections.Generic.IEnumerable<KeyValuePair<string, string>>,
          ISerializationCallbackReceiver
    {

        [Serializable]
        public sealed class LocaleDataEntry
        {

            public string key;
            public string value;

            public LocaleDataEntry(string key, string value)
            {
                this.key = key;
                this.value = value;
            }

        }

        /// <summary>
        /// Every key in this dictionary is lower-cased by Set or OnAfterDeserialize, which makes
        /// all lookups ignore case.
        /// </summary>
        private readonly Dictionary<string, string> _map = new Dictionary<string, string>();

        /// <summary>
        /// This list is kept in step with the dictionary only when Unity serializes or
        /// deserializes; it is not updated between those calls.
        /// </summary>
        [SerializeField] private List<LocaleDataEntry> _list = new List<LocaleDataEntry>();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (GetEnumerator());
        }

        // NOTE: because of how Unity serializes data, we need to break our dictionary down into a serializable
        // component (which is the list) and back again (from the list to the dictionary, after the list has been
        // properly serialized)...
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // The list is rebuilt from scratch from the dictionary, so entries removed from the
            // dictionary disappear from saved data.
            _list.Clear();
            foreach (var kvp in _map)
            {
                _list.Add(new LocaleDataEntry(kvp.Key, kvp.Value));
            }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            _map.Clear();
            foreach (LocaleDataEntry entry in _list)
            {
                // A list holding duplicate keys (ignoring case) throws here; keys are lower-cased
                // as they are added.
                _map.Add(entry.key.ToLowerInvariant(), entry.value);
            }
        }

        /// <summary>
        /// Returns a lower-cased copy of the keys, not the original casing that was passed to Set.
        /// </summary>
        public string[] Keys { get { return (_map.Keys.ToArray()); } }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return (_map.GetEnumerator());
        }

        public bool Contains(string key)
        {
            return (_map.ContainsKey(key.ToLowerInvariant()));
        }

        public void SetRange(LocaleDataEntry[] entries)
        {
            foreach (LocaleDataEntry entry in entries)
            {
                Set(entry.key, entry.value);
            }
        }

        /// <summary>
        /// Overwrites an existing value: Set("Title", "a") then Set("TITLE", "b") leaves one entry
        /// "title" holding "b". In SetRange a later duplicate therefore wins.
        /// </summary>
        public void Set(string key, string value)
        {
            if (_map.ContainsKey(key.ToLowerInvariant()))
            {
                _map[key.ToLowerInvariant()] = value;
            }
            else
            {
                _map.Add(key.ToLowerInvariant(), value);
            }
        }

        /// <summary>
        /// Returns null for a missing key.
        /// </summary>
        public string Get(string key)
        {
            string value = null;
            _map.TryGetValue(key.ToLowerInvariant(), out value);

            return (value);
        }

        public bool Remove(string key)
        {
            return (_map.Remove(key.ToLowerInvariant()));
        }

        public void Clear()
        {
            _map.Clear();
        }

    }

    /// <summary>
    /// The token name is given without percent signs; GetText adds them around it when it searches
    /// the text.
    /// </summary>
    public struct Token
    {

        public string token;
        public string value;

        public Token(string token, string value)
        {
            this.token = token;
            this.value = value;
        }

    }

    
} // end namespace
