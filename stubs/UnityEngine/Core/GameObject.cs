// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, lookup by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, template, keepOnLoad;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}
		internal GameObject(string name, bool isTemplate, bool rect = false)
		{
			this.name = name;
			template = isTemplate;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			components.Add(tr);
			live.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => tr;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => !destroyed && active && (tr.parent == null ? !template : tr.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == active || destroyed)
				return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Lifecycle.HierarchyActivation(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && req != type && GetComponent(req) == null && !req.IsAbstract)
						AddComponent(req);
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) ? MakeRect() : tr;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Component.live.Add(c);
			if (activeInHierarchy)
				Lifecycle.Activate(c);
			return c;
		}

		internal RectTransform MakeRect()
		{
			if (tr is RectTransform r)
				return r;
			r = new RectTransform();
			r.go = this;
			r.TakeOver(tr);
			tr = r;
			components[0] = r;
			return r;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => tr.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => tr.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => tr.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => tr.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => tr.GetComponentInParent<T>();

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in components.ToArray())
				received |= Messages.Send(c, methodName, value);
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in live)
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.tr;
				int i = parts.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == parts[i - 1])
				{
					t = t.parent;
					i--;
				}
				if (i == 0 && (!name.StartsWith("/") || t.parent == null))
					return go;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => live.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

		internal void DestroyNow()
		{
			if (destroyed)
				return;
			if (activeInHierarchy)
				Lifecycle.HierarchyActivation(this, false);
			DestroyTree();
			if (tr.parent != null)
				tr.parent.children.Remove(tr);
			tr.parentTr = null;
		}

		void DestroyTree()
		{
			foreach (Component c in components.ToArray())
				if (!(c is Transform))
					c.DestroyNow();
			foreach (Transform child in tr.children.ToArray())
				child.gameObject.DestroyTree();
			tr.destroyed = true;
			Component.live.Remove(tr);
			live.Remove(this);
			destroyed = true;
		}
	}
}
