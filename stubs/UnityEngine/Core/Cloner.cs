// Stand-in for the Unity engine's object copying (Instantiate): a deep copy of a GameObject tree whose references
// into the tree point at the copies, by reflection over the fields Unity would serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static readonly Assembly Engine = typeof(Object).Assembly;
		static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject), typeof(object) };

		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) => ReferenceEquals(a, b);
			public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Action<Transform> place)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = original.CloneAsset().Renew();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(new RefEq());
			GameObject clone = CopyTree(src, map, true);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c && !(c is Transform))
				{
					(c as ISerializationCallbackReceiver)?.OnBeforeSerialize();
					CopyFields(c, pair.Value, map);
					(pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				}
			clone.name = src.name + "(Clone)";
			Transform t = clone.transform;
			if (parent != null)
			{
				t.parentTr = parent;
				parent.children.Add(t);
			}
			if (parent == null || worldStays)
			{
				t.position = src.transform.position;
				t.rotation = src.transform.rotation;
			}
			place?.Invoke(t);
			clone.template = false;
			if (clone.activeInHierarchy)
				Lifecycle.HierarchyActivation(clone, true);
			return original is Component ? (Object)map[original] : clone;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, bool root)
		{
			var go = new GameObject(src.name, root, src.transform is RectTransform) { active = src.active, tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
			Transform s = src.transform, t = go.transform;
			map[src] = go;
			map[s] = t;
			t.lpos = s.lpos;
			t.lrot = s.lrot;
			t.lscale = s.lscale;
			if (s is RectTransform rs && t is RectTransform rt)
			{
				rt.anchorMin = rs.anchorMin;
				rt.anchorMax = rs.anchorMax;
				rt.pivot = rs.pivot;
				rt.sizeDelta = rs.sizeDelta;
			}
			foreach (Component c in src.components.Where(c => !(c is Transform)))
			{
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.go = go;
				if (c is Behaviour b)
					((Behaviour)cc).isEnabled = b.isEnabled;
				go.components.Add(cc);
				Component.live.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in s.children)
			{
				Transform ct = CopyTree(child.gameObject, map, false).transform;
				ct.parentTr = t;
				t.children.Add(ct);
			}
			return go;
		}

		internal static ScriptableObject CopyAsset(ScriptableObject so)
		{
			var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
			(so as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			CopyFields(so, copy, new Dictionary<object, object>(new RefEq()));
			(copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return copy;
		}

		/// <summary>Unity's rule for script fields: public or [SerializeField], not [NonSerialized], not static or readonly.</summary>
		internal static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

		internal static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == Engine)
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableType(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !IsSystem(t);
		}

		static bool IsSystem(Type t) => t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));

		/// <summary>The fields Instantiate copies: engine types keep all their state, scripts only what Unity serializes.</summary>
		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && !core.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (t.Assembly == Engine ? !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) : Serialized(f) && SerializableType(f.FieldType)))
						yield return f;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), map));
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null)
				return null;
			if (v is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Type || v is Delegate)
				return v is Delegate ? null : v;
			if (map.TryGetValue(v, out object done))
				return done;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = r;
				for (int i = 0; i < a.Length; i++)
					r.SetValue(Copy(a.GetValue(i), map), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				map[v] = r;
				foreach (object e in (IList)v)
					if (!(e is Delegate))
						r.Add(Copy(e, map));
				return r;
			}
			if (v is IDictionary d && IsSystem(t))
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				map[v] = r;
				foreach (DictionaryEntry e in d)
					r[Copy(e.Key, map)] = Copy(e.Value, map);
				return r;
			}
			if (IsSystem(t))
				return v;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
			map[v] = copy;
			(v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			CopyFields(v, copy, map);
			(copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return copy;
		}
	}
}
