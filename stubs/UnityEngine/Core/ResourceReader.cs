// Stand-in for the Unity engine's asset deserialization: builds prefabs, ScriptableObjects and placeholder art from
// the JSON resource files described in RESOURCES.md, setting fields by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	static class ResourceReader
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 3;

		sealed class Context
		{
			public string path;
			public GameObject root;
			public readonly HashSet<(object, string)> set = new HashSet<(object, string)>();
		}

		/// <summary>The asset in a resource file's JSON text; path names it in messages and gives its default name.</summary>
		internal static Object Read(string json, string path)
		{
			var ctx = new Context { path = path };
			try
			{
				JObject j = JObject.Parse(json);
				string name = path.Split('/').Last();
				if (j["components"] == null && j["children"] == null)
					return ReadAsset(j, typeof(Object), name, ctx);
				var entries = new List<(Component, JObject)>();
				ctx.root = Build(j, null, name, entries);
				foreach (var (c, e) in entries)
					Apply(c, e, ctx);
				foreach (Component c in ctx.root.transform.Subtree().SelectMany(t => t.gameObject.components).ToArray())
					Defaults(c, ctx, 0);
				foreach (ISerializationCallbackReceiver r in ctx.root.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
					r.OnAfterDeserialize();
				return ctx.root;
			}
			catch (Exception e) when (e is JsonException || e is IOException || e is FormatException || e is ArgumentException || e is InvalidCastException)
			{
				Debug.LogError("Resources: cannot read '" + path + "': " + e.Message);
				return null;
			}
		}

		static GameObject Build(JObject j, Transform parent, string defaultName, List<(Component, JObject)> entries)
		{
			JObject[] comps = (j["components"] as JArray)?.OfType<JObject>().ToArray() ?? new JObject[0];
			bool rect = comps.Any(c => (string)c["$type"] == "RectTransform" || (string)c["$type"] == "UnityEngine.RectTransform");
			var go = new GameObject((string)j["name"] ?? defaultName, parent == null, rect) { active = (bool?)j["active"] ?? true };
			if (j["tag"] != null)
				go.tag = (string)j["tag"];
			if (j["layer"] is JToken layer)
				go.layer = layer.Type == JTokenType.Integer ? (int)layer : LayerMask.NameToLayer((string)layer);
			if (parent != null)
			{
				go.transform.parentTr = parent;
				parent.children.Add(go.transform);
			}
			var claimed = new HashSet<Component>();
			foreach (JObject c in comps)
			{
				Type type = TypeFinder.Find((string)c["$type"], typeof(Component));
				if (type == null)
				{
					Debug.LogError("Resources: no component type '" + c["$type"] + "' in " + go.name);
					continue;
				}
				Component comp = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
				claimed.Add(comp);
				entries.Add((comp, c));
			}
			foreach (JObject child in (j["children"] as JArray)?.OfType<JObject>() ?? new JObject[0])
				Build(child, go.transform, "GameObject", entries);
			return go;
		}

		static Object ReadAsset(JObject j, Type fallback, string name, Context ctx)
		{
			Type type = j["$type"] != null ? TypeFinder.Find((string)j["$type"], typeof(Object)) : fallback;
			if (type == null || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				Debug.LogError("Resources: no asset type '" + (j["$type"] ?? fallback.Name) + "' in " + ctx.path);
				return null;
			}
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = (string)j["name"] ?? name;
			Apply(asset, j, ctx);
			Defaults(asset, ctx, 0);
			(asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			if (asset is ScriptableObject)
			{
				Messages.Call(asset, "Awake");
				Messages.Call(asset, "OnEnable");
			}
			return asset;
		}

		static void Apply(object target, JObject j, Context ctx)
		{
			foreach (JProperty p in j.Properties())
			{
				if (p.Name.StartsWith("$") || (target is Object && p.Name == "name" && !(target is Component)))
					continue;
				MemberInfo m = FindMember(target.GetType(), p.Name);
				if (m == null)
				{
					Debug.LogWarning("Resources: " + target.GetType().Name + " has no field '" + p.Name + "' (" + ctx.path + ")");
					continue;
				}
				object value = Convert(p.Value, m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType, ctx);
				if (m is FieldInfo field)
					field.SetValue(target, value);
				else
					((PropertyInfo)m).SetValue(target, value);
				ctx.set.Add((target, m.Name));
			}
		}

		/// <summary>A field (public, [SerializeField], or any field of an engine type) or settable property named key, _key or m_Key.</summary>
		static MemberInfo FindMember(Type type, string key)
		{
			string upper = char.ToUpperInvariant(key[0]) + key.Substring(1);
			foreach (string name in new[] { key, "_" + key, "m_" + upper, "m_" + key })
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					FieldInfo f = t.GetField(name, Declared);
					if (f != null && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == Cloner.Engine))
						return f;
					PropertyInfo p = t.GetProperty(name, Declared);
					if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
						return p;
				}
			return null;
		}

		static object Convert(JToken tok, Type t, Context ctx)
		{
			if (tok.Type == JTokenType.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (tok is JObject inline)
					return ReadAsset(inline, t, t.Name, ctx);
				string s = (string)tok;
				if (s.StartsWith("#"))
					return Resolve(s.Substring(1), t, ctx);
				Object o = Resources.Load(s, t);
				if (o == null)
					Debug.LogWarning("Resources: '" + s + "' (" + t.Name + ") not found, referenced by " + ctx.path);
				return o;
			}
			if (t == typeof(string))
				return tok.Type == JTokenType.String ? (string)tok : tok.ToString(Formatting.None);
			if (t.IsEnum)
				return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
			if (t.IsPrimitive || t == typeof(decimal))
				return tok.ToObject(t);
			Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (element != null)
			{
				object[] items = tok is JArray a ? a.Select(x => Convert(x, element, ctx)).ToArray()
					: Enumerable.Range(0, (int)tok).Select(_ => New(element, ctx, 0)).ToArray();
				Array array = Array.CreateInstance(element, items.Length);
				Array.Copy(items, array, items.Length);
				if (t.IsArray)
					return array;
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in array)
					list.Add(item);
				return list;
			}
			if (t.IsValueType && t.Assembly == Cloner.Engine && (tok is JArray || tok.Type == JTokenType.String))
				return Struct(tok, t, ctx);
			if (tok is JObject jo && (t.IsValueType || !t.IsAbstract))
			{
				object value = t.IsValueType ? Activator.CreateInstance(t) : New(t, ctx, int.MaxValue);
				Apply(value, jo, ctx);
				Defaults(value, ctx, 1);
				(value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				return value;
			}
			return tok.ToObject(t);
		}

		/// <summary>An engine struct from [x, y, z, w], [r, g, b, a], [x, y, width, height] or a colour "#RRGGBB[AA]".</summary>
		static object Struct(JToken tok, Type t, Context ctx)
		{
			object box = Activator.CreateInstance(t);
			string[] names = FindMember(t, "r") != null ? new[] { "r", "g", "b", "a" }
				: FindMember(t, "width") != null ? new[] { "x", "y", "width", "height" } : new[] { "x", "y", "z", "w" };
			JToken[] values = tok is JArray a ? a.ToArray() : Hex((string)tok);
			if (tok.Type == JTokenType.String && FindMember(t, "r") is FieldInfo rf && rf.FieldType != typeof(byte))
				values = values.Select(v => (JToken)((int)v / 255f)).ToArray();
			for (int i = 0; i < values.Length && i < names.Length; i++)
			{
				MemberInfo m = FindMember(t, names[i]);
				if (m is FieldInfo f)
					f.SetValue(box, Convert(values[i], f.FieldType, ctx));
				else if (m is PropertyInfo p)
					p.SetValue(box, Convert(values[i], p.PropertyType, ctx));
			}
			return box;
		}

		static JToken[] Hex(string s)
		{
			s = s.TrimStart('#');
			if (s.Length == 6)
				s += "FF";
			return Enumerable.Range(0, 4).Select(i => (JToken)int.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber)).ToArray();
		}

		static object Resolve(string path, Type t, Context ctx)
		{
			Transform tr = ctx.root == null ? null : path == "" ? ctx.root.transform : ctx.root.transform.Find(path);
			if (tr == null)
			{
				Debug.LogError("Resources: no object '#" + path + "' in " + ctx.path);
				return null;
			}
			if (t == typeof(GameObject) || t == typeof(Object))
				return tr.gameObject;
			Component c = tr.GetComponent(t);
			if (c == null)
				Debug.LogError("Resources: '#" + path + "' has no " + t.Name + " in " + ctx.path);
			return c;
		}

		static object New(Type t, Context ctx, int depth)
		{
			if (t.IsValueType)
				return Activator.CreateInstance(t);
			if (t == typeof(string))
				return "";
			if (t.IsAbstract || typeof(Object).IsAssignableFrom(t) || t.IsArray)
				return null;
			// A serializable class with no parameterless constructor is made as Unity's deserializer makes it.
			object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
			if (depth < int.MaxValue)
			{
				Defaults(o, ctx, depth + 1);
				(o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			}
			return o;
		}

		/// <summary>
		/// What Unity's deserializer and editor wiring leave in serialized fields the file does not set: "" strings,
		/// empty arrays and lists, new nested [Serializable] objects, and for components' reference fields a new child
		/// object named after the field carrying that type.
		/// </summary>
		static void Defaults(object target, Context ctx, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!Cloner.Serialized(f) || !Cloner.SerializableType(f.FieldType) || ctx.set.Contains((target, f.Name)))
						continue;
					object v = f.GetValue(target);
					Type ft = f.FieldType;
					if (v != null)
					{
						if (ft.IsClass && !(v is Object) && !(v is string) && !(v is IEnumerable) && depth < 7)
							Defaults(v, ctx, depth + 1);
						continue;
					}
					if (typeof(Object).IsAssignableFrom(ft))
						f.SetValue(target, target is Component c && depth < MaxDepth ? Wire(c, f.Name, ft, ctx, depth) : null);
					else if (ft.IsArray)
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (depth < 7 || ft == typeof(string) || ft.IsGenericType)
						f.SetValue(target, ft.IsGenericType ? Activator.CreateInstance(ft) : New(ft, ctx, depth));
				}
		}

		static Object Wire(Component owner, string field, Type type, Context ctx, int depth)
		{
			bool go = type == typeof(GameObject), tr = typeof(Transform).IsAssignableFrom(type);
			if (!go && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)))
				return null;
			var child = new GameObject(field, false, owner.transform is RectTransform || type == typeof(RectTransform));
			child.transform.parentTr = owner.transform;
			owner.transform.children.Add(child.transform);
			if (go)
				return child;
			if (tr)
				return child.transform;
			Component added = child.AddComponent(type);
			foreach (Component c in child.components.ToArray())
				Defaults(c, ctx, depth + 1);
			return added;
		}
	}

	static class TypeFinder
	{
		static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

		/// <summary>A type by full or simple name, derived from baseType, across the loaded assemblies (and those beside the program).</summary>
		internal static Type Find(string name, Type baseType)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string key = name + "|" + baseType.FullName;
			if (cache.TryGetValue(key, out Type found))
				return found;
			found = Search(name, baseType);
			if (found == null)
			{
				foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					try
					{
						AssemblyName an = AssemblyName.GetAssemblyName(dll);
						if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == an.Name))
							Assembly.Load(an);
					}
					catch (Exception) { }
				found = Search(name, baseType);
			}
			if (found != null)
				cache[key] = found;
			return found;
		}

		static Type Search(string name, Type baseType)
		{
			Type[] all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types)
				.Where(t => baseType.IsAssignableFrom(t) && (t.FullName == name || t.Name == name)).ToArray();
			return all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Assembly != Cloner.Engine) ?? all.FirstOrDefault();
		}

		static IEnumerable<Type> Types(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}
}
