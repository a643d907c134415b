// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest (Unity engine): a bundle is a zip archive of resource
// files in the same format as the Resources folder (entry path = asset name; entries ending in ".unity" are scene
// paths). Loads finish at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset => allAssets.FirstOrDefault();
		public Object[] allAssets { get; internal set; } = new Object[0];
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0))
						using (var data = new MemoryStream())
						{
							using (Stream s = entry.Open())
								s.CopyTo(data);
							bundle._entries[entry.FullName] = data.ToArray();
						}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("AssetBundle: the data is not an asset bundle (zip archive)");
				return null;
			}
			return bundle;
		}

		// An asset is named by its entry path, or by that path's file name with or without extension.
		string Find(string name) => _entries.Keys.FirstOrDefault(k => !k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) &&
			(k.Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileName(k).Equals(name, StringComparison.OrdinalIgnoreCase) ||
			 Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase)));

		public bool Contains(string name) => Find(name) != null;

		public string[] GetAllAssetNames() => _entries.Keys.Where(k => !k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).Select(k => k.ToLowerInvariant()).ToArray();
		public string[] GetAllScenePaths() => _entries.Keys.Where(k => k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).ToArray();

		Object Load(string key)
		{
			Object asset;
			if (!_loaded.TryGetValue(key, out asset) || !asset)
				_loaded[key] = asset = Resources.FromFile(Path.GetFileNameWithoutExtension(key), _entries[key]);
			return asset;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			string key = Find(name);
			return new AssetBundleRequest { allAssets = key == null ? new Object[0] : new[] { Load(key) }, isDone = true };
		}

		public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync<Object>();

		public AssetBundleRequest LoadAllAssetsAsync<T>() =>
			new AssetBundleRequest { allAssets = GetAllAssetNames().Select(Load).Where(a => a is T).ToArray(), isDone = true };

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in _loaded.Values)
					if (asset)
						DestroyImmediate(asset, true);
			_loaded.Clear();
			_entries.Clear();
		}
	}
}
