// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass (Unity engine): instead of Java, a call goes to the C# type
// whose full name is the Java class name (the plug-in stand-ins in stubs/Plugins), by reflection. A class with no
// such type is logged and answers default values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Static = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		readonly string _className;
		readonly Type _type;
		internal readonly object instance;

		internal AndroidJavaObject(object instance)
		{
			this.instance = instance;
			_type = instance.GetType();
			_className = _type.FullName;
		}

		protected AndroidJavaObject(string className, bool isClass)
		{
			_className = className;
			lock (types)
				if (!types.TryGetValue(className, out _type))
					types[className] = _type = AppDomain.CurrentDomain.GetAssemblies()
						.Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
			if (_type == null)
				Debug.LogWarning("AndroidJavaClass: no stand-in for Java class " + className);
		}

		public T GetStatic<T>(string fieldName)
		{
			MemberInfo member = _type?.GetMember(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).FirstOrDefault();
			object value = member is FieldInfo f ? f.GetValue(null) : member is PropertyInfo p ? p.GetValue(null) : Missing(fieldName);
			return Convert<T>(value);
		}

		public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(Invoke(methodName, args));
		public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);

		public void Dispose() { }

		object Invoke(string name, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo method = _type?.GetMethods(Static).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
			if (method == null)
				return Missing(name);
			ParameterInfo[] ps = method.GetParameters();
			object[] values = args.Select((a, i) => a is AndroidJavaObject j && !typeof(AndroidJavaObject).IsAssignableFrom(ps[i].ParameterType) ? j.instance : a).ToArray();
			return method.Invoke(null, values);
		}

		object Missing(string member)
		{
			if (_type != null)
				Debug.LogWarning("AndroidJavaClass: " + _className + " has no static member " + member);
			return null;
		}

		static T Convert<T>(object value)
		{
			if (value == null)
				return default(T);
			if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(value);
			return value is T t ? t : (T)System.Convert.ChangeType(value, typeof(T));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
