// Stand-in for the Unity engine's script messaging: finds message methods by reflection (private ones too)
// and runs the Awake/OnEnable/OnDisable lifecycle of components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Most derived method of that name; paramCount -1 takes 0 or 1 parameter (0 preferred).</summary>
		internal static MethodInfo Find(Type type, string name, int paramCount)
		{
			if (cache.TryGetValue((type, name, paramCount), out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (paramCount < 0 ? 0 : paramCount))
					?? (paramCount < 0 ? ms.FirstOrDefault(m => m.GetParameters().Length == 1) : null);
			}
			return cache[(type, name, paramCount)] = found;
		}

		internal static bool Call(object target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null)
				return false;
			Invoke(target, m, args);
			return true;
		}

		/// <summary>SendMessage to one component: a method taking the value (converted if it can be) or no parameter.</summary>
		internal static bool Send(Component c, string name, object value)
		{
			MethodInfo m = Find(c.GetType(), name, value == null ? 0 : 1) ?? Find(c.GetType(), name, value == null ? 1 : 0);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if (ps.Length == 1)
			{
				Type t = ps[0].ParameterType;
				try
				{
					args[0] = value == null ? (t.IsValueType ? Activator.CreateInstance(t) : null) : t.IsInstanceOfType(value) ? value
						: t.IsEnum ? (value is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, value))
						: System.Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is FormatException)
				{
					Debug.LogError("SendMessage " + name + ": cannot pass " + value + " as " + t.Name);
					return true;
				}
			}
			Invoke(c, m, args);
			return true;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb && m.Name == "Start")
					mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				EngineLoop.Report(e.InnerException);
				return null;
			}
		}
	}

	static class Lifecycle
	{
		internal static void Activate(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Call(c, "Awake");
			}
			if (!c.destroyed && !c.enabledCalled && (!(c is Behaviour b) || b.enabled) && c.go.activeInHierarchy)
				Enable(c);
		}

		internal static void Enable(Component c)
		{
			c.enabledCalled = true;
			Messages.Call(c, "OnEnable");
		}

		internal static void Disable(Component c)
		{
			c.enabledCalled = false;
			Messages.Call(c, "OnDisable");
		}

		/// <summary>The subtree of go has just become active (or inactive) in the hierarchy.</summary>
		internal static void HierarchyActivation(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (nowActive && !go.activeInHierarchy)
					return;
				if (c.destroyed)
					continue;
				if (nowActive)
					Activate(c);
				else
				{
					if (c.enabledCalled)
						Disable(c);
					Coroutines.StopAll(c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.active && !child.destroyed)
					HierarchyActivation(child.gameObject, nowActive);
		}
	}
}
