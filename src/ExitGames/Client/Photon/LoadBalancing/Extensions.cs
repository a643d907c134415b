using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Net.Sockets;


namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>Provides extension methods for dictionaries and int arrays, to make them easier to use.</summary>
    public static class Extensions
    {
        /// <summary>Merges all keys from the addHash into target. Adds new keys and updates the values of existing keys in target.</summary>
        /// <param name="target">The IDictionary to update.</param>
        /// <param name="addHash">The IDictionary containing data to merge into target.</param>
        public static void Merge(this System.Collections.IDictionary target, System.Collections.IDictionary addHash)
        {
            // Null addHash is a no-op; merging a dictionary into itself is skipped. A null target
            // throws.
            if (addHash == null || target.Equals(addHash))
            {
                return;
            }

            foreach (object key in addHash.Keys)
            {
                target[key] = addHash[key];
            }
        }

        /// <summary>Merges all string-keys from addHash into target. Adds new keys and updates the values of existing keys in target.</summary>
        /// <remarks>
        /// This method ignores any keys that are not strings. Those would stay unchanged in target even if addHash has other values.
        /// </remarks>
        /// <param name="target">The IDictionary to update.</param>
        /// <param name="addHash">The IDictionary containing data to merge into target.</param>
        public static void MergeStringKeys(this System.Collections.IDictionary target, System.Collections.IDictionary addHash)
        {
            // Same guards as Merge: null addHash or self-merge does nothing.
            if (addHash == null || target.Equals(addHash))
            {
                return;
            }

            foreach (object key in addHash.Keys)
            {
                // only merge keys that are strings
                if (key is string)
                {
                    target[key] = addHash[key];
                }
            }
        }

        /// <summary>Returns only those entries of the original IDictionary which use string-typed keys.</summary>
        /// <remarks>
        /// This method is interesting to get all values with string-keys from a Hashtable that uses both key and object types.
        /// </remarks>
        /// <param name="original">The IDictionary to strip of non-string keys.</param>
        /// <returns>A Hashtable with only string-typed keys</returns>
        public static Hashtable StripToStringKeys(this System.Collections.IDictionary original)
        {
            // Returns a new Hashtable and leaves original unchanged; an empty original gives an
            // empty result.
            Hashtable newDict = new Hashtable();

            foreach (object key in original.Keys)
            {
                if (key is string)
                {
                    newDict[key] = original[key];
                }
            }

            return newDict;
        }

        /// <summary>Removes all keys with null-values.</summary>
        /// <remarks>
        /// In Photon, setting values to null is often used to remove them. Characteristic for this is that a key still exists, but has no value.
        /// </remarks>
        /// <param name="original">The IDictionary to strip of keys with null-values.</param>
        public static void StripKeysWithNullValues(this System.Collections.IDictionary original)
        {
            // Keys are copied first because removing entries while enumerating Keys would throw.
            object[] keys = new object[original.Count];
            original.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                object key = keys[i];
                // A key that is present with a null value is removed; absent keys are not touched.
                if (original[key] == null)
                {
                    original.Remove(key);
                }
            }
        }

        /// <summary>
        /// Checks all entries of the target array for presence of a specific value.
        /// </summary>
        /// <remarks>
        /// This is an alternative to the common IList.Contains() = IndexOf() &gt;= 0.
        /// </remarks>
        /// <param name="target">The array to check for the value.</param>
        /// <param name="nr">The value to find in the target.</param>
        /// <returns>True, if found. False if the target is null or the value wasn't found in target.</returns>
        public static bool Contains(this int[] target, int nr)
        {
            // A null array counts as not containing the value.
            if (target == null)
            {
                return false;
            }

            for (int index = 0; index < target.Length; index++)
            {
                if (target[index] == nr)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /* FriendInfo Class */
    /// <summary>
    /// This container class holds all values relevant for a friendslist entry.
    /// </summary>
    /// <remarks>
    /// After a matchmaking op is complete, we know if a listed friend is online and what room he's in.
    /// 
	/// None of the values is set by default.
	/// </remarks>
    public class FriendInfo
    {
		/// <summary>Name of the friend (used as ID in Photon).</summary>
		public string Name { get; protected internal set; }

		/// <summary>Friends might be online on their master server or in a room (on a game server).</summary>
		public bool IsOnline { get; protected internal set; }

        /// <summary>Empty, if the friend is on the master server. Room name, if the friend is on a game server. Updated on each OpFindFriends call.</summary>
        public string Room { get; protected internal set; }

        /// <summary>True if the friend is in a room.</summary>
        public bool IsInRoom { get { return !string.IsNullOrEmpty(this.Room); } }

        /// <summary>Returns a readable summary of this friend.</summary>
        public override string ToString() { return string.Format("{0}\t({1})\tin room: '{2}'", this.Name, this.IsOnline ? "on" : "off", this.Room); }
    }
}
