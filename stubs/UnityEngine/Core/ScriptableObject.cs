// Stand-in for UnityEngine.ScriptableObject (Unity engine): data assets made by CreateInstance or loaded from Resources.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}
		public static ScriptableObject CreateInstance(string className) => CreateInstance(TypeFinder.Find(className, typeof(ScriptableObject)));
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		protected internal override Object CloneAsset() => Cloner.CopyAsset(this);
	}
}
