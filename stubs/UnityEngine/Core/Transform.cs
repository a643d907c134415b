// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the object hierarchy with local and world
// position, rotation and scale; RectTransform keeps anchors, pivot and size for the UI.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lpos;
		internal Quaternion lrot = Quaternion.identity;
		internal Vector3 lscale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get => lpos; set => lpos = value; }
		public Quaternion localRotation { get => lrot; set => lrot = value; }
		public Vector3 localScale { get => lscale; set => lscale = value; }
		public Vector3 localEulerAngles { get => lrot.eulerAngles; set => lrot = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => parentTr == null ? lpos : parentTr.TransformPoint(lpos);
			set => lpos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentTr == null ? lrot : parentTr.rotation * lrot;
			set => lrot = parentTr == null ? value : TMath.Inverse(parentTr.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * new Vector3(0f, 0f, 1f); set => rotation = TMath.LookRotation(value, new Vector3(0f, 1f, 0f)); }
		public Vector3 up => rotation * new Vector3(0f, 1f, 0f);
		public Vector3 right => rotation * new Vector3(1f, 0f, 0f);

		public Transform parent { get => parentTr; set => SetParent(value, true); }
		public Transform root => parentTr == null ? this : parentTr.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTr || destroyed)
				return;
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (wasActive != go.activeInHierarchy)
				Lifecycle.HierarchyActivation(go, !wasActive);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null)
					return null;
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public int GetSiblingIndex() => parentTr == null ? 0 : parentTr.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			if (parentTr == null)
				return;
			parentTr.children.Remove(this);
			parentTr.children.Insert(Mathf.Clamp(index, 0, parentTr.children.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = new Vector3(p.x * lscale.x, p.y * lscale.y, p.z * lscale.z);
			Vector3 r = lrot * s;
			Vector3 local = new Vector3(r.x + lpos.x, r.y + lpos.y, r.z + lpos.z);
			return parentTr == null ? local : parentTr.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentTr == null ? p : parentTr.InverseTransformPoint(p);
			Vector3 r = TMath.Inverse(lrot) * new Vector3(local.x - lpos.x, local.y - lpos.y, local.z - lpos.z);
			return new Vector3(Div(r.x, lscale.x), Div(r.y, lscale.y), Div(r.z, lscale.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void LookAt(Transform target) => LookAt(target.position, new Vector3(0f, 1f, 0f));
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, new Vector3(0f, 1f, 0f));
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 p = position;
			rotation = TMath.LookRotation(new Vector3(worldPosition.x - p.x, worldPosition.y - p.y, worldPosition.z - p.z), worldUp);
		}
		public void Rotate(Vector3 eulers) => lrot = lrot * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Translate(Vector3 translation)
		{
			Vector3 d = rotation * translation, p = position;
			position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
		}
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		internal IEnumerable<Transform> Subtree() => new[] { this }.Concat(children.SelectMany(c => c.Subtree()));

		internal void TakeOver(Transform old)
		{
			lpos = old.lpos;
			lrot = old.lrot;
			lscale = old.lscale;
			parentTr = old.parentTr;
			if (parentTr != null)
				parentTr.children[parentTr.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform c in children)
				c.parentTr = this;
			old.children.Clear();
			old.parentTr = null;
			old.destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchoredPosition
		{
			get => new Vector2(lpos.x, lpos.y);
			set => lpos = new Vector3(value.x, value.y, lpos.z);
		}
		public Vector2 offsetMin
		{
			get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
			set
			{
				Vector2 d = new Vector2(value.x - offsetMin.x, value.y - offsetMin.y);
				sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
				anchoredPosition = new Vector2(anchoredPosition.x + d.x * (1f - pivot.x), anchoredPosition.y + d.y * (1f - pivot.y));
			}
		}
		public Vector2 offsetMax
		{
			get => new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y));
			set
			{
				Vector2 d = new Vector2(value.x - offsetMax.x, value.y - offsetMax.y);
				sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
				anchoredPosition = new Vector2(anchoredPosition.x + d.x * pivot.x, anchoredPosition.y + d.y * pivot.y);
			}
		}
		public Rect rect
		{
			get
			{
				Rect pr = parentTr is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);
				float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
	}
}
