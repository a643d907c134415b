// Stand-in for UnityEngine.Material and UnityEngine.Renderer (Unity engine): a material keeps the shader
// properties set on it; a renderer hands out its own copies of its materials. Nothing is drawn headless.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, object> _properties = new Dictionary<string, object>();

		// The main colour, "_Color".
		public Color color
		{
			get { object c; return _properties.TryGetValue("_Color", out c) ? (Color)c : Color.white; }
			set { _properties["_Color"] = value; }
		}

		public void SetColor(string name, Color value) { _properties[name] = value; }
		public void SetFloat(string name, float value) { _properties[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { _properties[name + "_ST.offset"] = value; }
		public void SetTextureScale(string name, Vector2 value) { _properties[name + "_ST.scale"] = value; }

		protected internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy._properties = new Dictionary<string, object>(_properties);
			return copy;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] private Material[] _materials = new Material[0];
		private bool _instanced;

		// The first material; a renderer given none gets a blank one.
		public Material material
		{
			get
			{
				if (_materials.Length == 0)
				{
					_materials = new[] { new Material() };
				}
				return materials[0];
			}
		}

		// Like Unity, the first read replaces the shared materials with copies owned by this renderer.
		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					_instanced = true;
					for (int i = 0; i < _materials.Length; i++)
					{
						if (_materials[i] != null)
						{
							_materials[i] = Instantiate(_materials[i]);
						}
					}
				}
				return (Material[])_materials.Clone();
			}
		}
	}
}
