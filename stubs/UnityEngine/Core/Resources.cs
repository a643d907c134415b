// Stand-in for UnityEngine.Resources (Unity engine): assets are JSON files under Resources.RootPath (see RESOURCES.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly List<ResourceRequest> pending = new List<ResourceRequest>();

		/// <summary>The Resources folder: DALVATIA_RESOURCES, else Resources/ beside the program.</summary>
		public static string RootPath { get; set; } = Environment.GetEnvironmentVariable("DALVATIA_RESOURCES") is string env && env != ""
			? env : Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			if (!cache.TryGetValue(path, out Object asset))
			{
				string file = Locate(path);
				if (file == null)
					return null;
				cache[path] = asset = ResourceReader.Read(File.ReadAllText(file), path);
			}
			return Pick(asset, systemTypeInstance, path);
		}

		static Object Pick(Object asset, Type type, string path)
		{
			if (asset == null || type.IsInstanceOfType(asset))
				return asset;
			if (asset is GameObject go)
				return typeof(Component).IsAssignableFrom(type) || type.IsInterface ? go.GetComponent(type) : null;
			if (asset is ScriptableObject || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(type))
				return null;
			// Art placeholder asked for as another art type (a texture loaded as a Sprite, say): a blank one of that type.
			string key = path + "|" + type.FullName;
			if (!cache.TryGetValue(key, out Object other))
			{
				cache[key] = other = (Object)Activator.CreateInstance(type, true);
				other.name = asset.name;
			}
			return other;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { path = path, type = type };
			pending.Add(request);
			return request;
		}

		/// <summary>An asset from a resource file's bytes (UTF-8 JSON) held elsewhere, e.g. in an asset bundle; not cached.</summary>
		internal static Object FromFile(string name, byte[] data) => ResourceReader.Read(System.Text.Encoding.UTF8.GetString(data).TrimStart((char)0xFEFF), name);

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

		internal static void FinishPending()
		{
			foreach (ResourceRequest r in pending.ToArray())
				r.Finish();
		}

		internal static void Finish(ResourceRequest r)
		{
			pending.Remove(r);
			r.loaded = Load(r.path, r.type);
			r.isDone = true;
		}

		internal static void Clear()
		{
			cache.Clear();
			pending.Clear();
		}

		/// <summary>The file of an asset path (a case-insensitive match if the exact one is missing), or null.</summary>
		static string Locate(string path)
		{
			string exact = Path.Combine(RootPath, path + ".json");
			if (File.Exists(exact))
				return exact;
			string dir = RootPath;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length && dir != null; i++)
			{
				if (!Directory.Exists(dir))
					return null;
				string want = i == parts.Length - 1 ? parts[i] + ".json" : parts[i];
				IEnumerable<string> entries = i == parts.Length - 1 ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
				dir = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), want, StringComparison.OrdinalIgnoreCase));
			}
			return dir;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal string path;
		internal Type type;
		internal Object loaded;

		/// <summary>The loaded asset; asking before the request is done loads it at once, as Unity does.</summary>
		public Object asset
		{
			get
			{
				Finish();
				return loaded;
			}
		}

		internal void Finish()
		{
			if (!isDone)
				Resources.Finish(this);
		}
	}
}
