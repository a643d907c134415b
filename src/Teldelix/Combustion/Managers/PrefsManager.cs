/*
 * Keeps an in-memory cache of typed preference entries in front of Unity's PlayerPrefs and batches
 * disk writes. Each Set call updates both the cache and PlayerPrefs at once and marks the manager
 * dirty. Each Get call answers from the cache, or on a miss reads PlayerPrefs and caches what it
 * finds. Save(false) only queues a write, which OnUpdate performs once 30 seconds of dirty time
 * have built up. Save(true) and disposal write at once through PerformSave, which clears both
 * flags and raises SaveComplete.
 */
using System;
using System.Collections.Generic;

using Teldelix.Combustion.Attributes;
using Teldelix.Combustion.Preferences;

using UnityEngine;

namespace Teldelix.Combustion.Managers
{
	[BoilerplateDescription("API that wraps the PlayerPrefs for better access.")]
	public sealed class PrefsManager : BaseManager
		{
			//const
		private const float SAVE_DELAY = 30.0f;


			//properties
		public bool IsDirty	{ get { return _isDirty; } }

			//events
		public event Action SaveComplete;


			//fields
			private bool	_isDirty;
			/// <summary>
			/// Set only by Save(false) and cleared only by PerformSave; without it OnUpdate writes
			/// nothing, however long the manager has been dirty.
			/// </summary>
			private bool	_isQueuedToWrite;
			private float	_delayTimer;
		
		/// <summary>
		/// Cache keyed by preference name; each entry records which of the four value types it
		/// holds, so a key holds one type at a time.
		/// </summary>
		private readonly Dictionary<string, PrefsEntry> _preferences =
			new Dictionary<string, PrefsEntry>(32);


			//methods
		protected override void OnDispose()
		{
			// Flushes pending changes on teardown, so values set since the last write reach disk
			// even if the delay never elapsed.
			if(_isDirty)
			{
				PerformSave();
			}
		}

		protected override void OnUpdate(ref float deltaTime)
		{
			if(!_isDirty)
			{
				return;
			}

			// Time accumulates only while dirty. It is not reset when it passes SAVE_DELAY without
			// a queued write, so a Save() made after that point is written on the very next
			// update.
			_delayTimer += deltaTime;

			if(_delayTimer >= SAVE_DELAY)
			{
				if(!_isQueuedToWrite)
				{
					return;
				}

				PerformSave();
				_delayTimer = 0.0f;
			}
		}

		public void SetInt(string key, int value)
		{
			if(!_preferences.ContainsKey(key))
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry pref = _preferences[key];
					
				// Setting a key that currently holds another type replaces the entry, so the key
				// changes type; for example, SetInt on a key cached as a string leaves an Integer
				// entry.
				if(pref.ValueType != PrefsValueType.Integer)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					pref.IntValue = value;
					_preferences[key] = pref;
				}
			}

			// PlayerPrefs is updated immediately, so its getters see the value before any disk
			// write; the dirty flag only tracks that PlayerPrefs.Save is still owed.
			PlayerPrefs.SetInt(key, value);
			_isDirty = true;
		}

		public bool GetInt(string key, out int value)
		{
			return GetInt(key, out value, 0);
		}

		public bool GetInt(string key, out int value, int defaultValue)
		{
				//we have a value
			if(_preferences.ContainsKey(key))
			{
				PrefsEntry pref = _preferences[key];
					
				// A key cached under a different type counts as missing. The else-if below belongs
				// to the outer test and is skipped, so PlayerPrefs is not consulted and the
				// default comes back with false.
				if(pref.ValueType == PrefsValueType.Integer)
				{
					value = pref.IntValue;
					return true;
				}
			}

				//we don't have a value
			else if(PlayerPrefs.HasKey(key))
			{
				// On a cache miss the stored value is read once and cached, so later reads of this
				// key are answered from the cache.
				value = PlayerPrefs.GetInt(key, defaultValue);
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}

		public void SetString(string key, string value)
		{
				//we don't have it, add it
			if(!_preferences.ContainsKey(key))
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry pref = _preferences[key];

				if(pref.ValueType != PrefsValueType.String)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					pref.StringValue = value;
					_preferences[key] = pref;
				}
			}

			PlayerPrefs.SetString(key, value);
			_isDirty = true;
		}

		public bool GetString(string key, out string value)
		{
			return GetString(key, out value, string.Empty);
		}

		public bool GetString(string key, out string value, string defaultValue)
		{
				//we have a value
			if(_preferences.ContainsKey(key))
			{
				PrefsEntry pref = _preferences[key];
					
				if(pref.ValueType == PrefsValueType.String)
				{
					value = pref.StringValue;
					return true;
				}
			}

				//we don't have a value
			else if(PlayerPrefs.HasKey(key))
			{
				value = PlayerPrefs.GetString(key, defaultValue);
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}

		public void SetBool(string key, bool value)
		{
				//we don't have it, add it
			if(!_preferences.ContainsKey(key))
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry pref = _preferences[key];

				if(pref.ValueType != PrefsValueType.Boolean)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					pref.BoolValue = value;
					_preferences[key] = pref;
				}
			}

			// Booleans are stored as ints, 1 for true and 0 for false. GetBool treats any non-zero
			// int as true, so a stored 5 reads back as true.
			PlayerPrefs.SetInt(key, (value == true) ? 1 : 0);
			_isDirty = true;
		}

		public bool GetBool(string key, out bool value)
		{
			return GetBool(key, out value, false);
		}
		
		public bool GetBool(string key, out bool value, bool defaultValue)
		{
				//we have a value
			if(_preferences.ContainsKey(key))
			{
				PrefsEntry pref = _preferences[key];
					
				if(pref.ValueType == PrefsValueType.Boolean)
				{
					value = pref.BoolValue;
					return true;
				}
			}

				//we don't have a value
			else if(PlayerPrefs.HasKey(key))
			{
				int intVal = PlayerPrefs.GetInt(key, (defaultValue == true) ? 1 : 0);

				value = (intVal == 0) ? false : true;
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}
		
		public void SetFloat(string key, float value)
		{
				//we don't have it, add it
			if(!_preferences.ContainsKey(key))
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry pref = _preferences[key];

				if(pref.ValueType != PrefsValueType.Float)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					pref.FloatValue = value;
					_preferences[key] = pref;
				}
			}

			PlayerPrefs.SetFloat(key, value);
			_isDirty = true;
		}
		
		public bool GetFloat(string key, out float value)
		{
			return GetFloat(key, out value, 0.0f);
		}
		
		public bool GetFloat(string key, out float value, float defaultValue)
		{
				//we have a value
			if(_preferences.ContainsKey(key))
			{
				PrefsEntry pref = _preferences[key];
					
				if(pref.ValueType == PrefsValueType.Float)
				{
					value = pref.FloatValue;
					return true;
				}
			}

				//we don't have a value
			else if(PlayerPrefs.HasKey(key))
			{
				value = PlayerPrefs.GetFloat(key, defaultValue);
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}

		/// <summary>
		/// Only the cache is consulted, so a key that exists in PlayerPrefs but has not yet been
		/// read or set here reports None and false.
		/// </summary>
		public bool GetValueType(string key, out PrefsValueType value)
		{
			if(!_preferences.ContainsKey(key))
			{
				value = PrefsValueType.None;
				return false;
			}

			PrefsEntry pref = _preferences[key];
			value = pref.ValueType;

			return true;
		}

		/// <summary>
		/// Returns true when the key existed in either PlayerPrefs or the cache; only then is a
		/// disk write owed.
		/// </summary>
		public bool Remove(string key)
		{
			bool removed = false;

			if(PlayerPrefs.HasKey(key))
			{
				removed = true;
				PlayerPrefs.DeleteKey(key);
			}

			if(_preferences.ContainsKey(key))
			{
				removed = true;
				_preferences.Remove(key);
			}

			if(removed)
			{
				_isDirty = true;
			}

			return removed;
		}

		public void Clear()
		{
			_preferences.Clear();

			// DeleteAll removes every PlayerPrefs key, including ones this manager never cached.
			PlayerPrefs.DeleteAll();
			_isDirty = true;
		}

		public void Save()
		{
			Save(false);
		}

		/// <summary>
		/// Does nothing when there are no changes. Without force the write is only queued for
		/// OnUpdate, and repeat calls while a write is queued are ignored. With force the write
		/// happens now, even if one is already queued.
		/// </summary>
		public void Save(bool force)
		{
			if(!_isDirty)
			{
				return;
			}

			if(_isQueuedToWrite && !force)
			{
				return;
			}

			if(force)
			{
				PerformSave();
			}
			else
			{
				_isQueuedToWrite = true;
			}
		}

		private void PerformSave()
		{
			// The flags are cleared before SaveComplete is raised, so a Set made from a handler
			// marks the manager dirty again.
			PlayerPrefs.Save();

			_isDirty = false;
			_isQueuedToWrite = false;

			if(SaveComplete != null)
			{
				SaveComplete();
			}
		}
	}
}
