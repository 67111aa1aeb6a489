// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Assets come from what the host registered (EngineHost.RegisterResource).
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Builtin = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		// A registered prefab also answers for a component type on its root.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (!EngineHost.Resources.TryGetValue(path, out o) || o == null)
				return null;
			if (systemTypeInstance.IsInstanceOfType(o))
				return o;
			GameObject go = o as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
		}

		// The engine's built-in assets: a registered one, else a new object of the type named after the path.
		public static Object GetBuiltinResource(Type type, string path)
		{
			Object o;
			if (EngineHost.Resources.TryGetValue(path, out o) && type.IsInstanceOfType(o))
				return o;
			if (!s_Builtin.TryGetValue(path, out o) || o == null)
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = System.IO.Path.GetFileNameWithoutExtension(path);
				s_Builtin[path] = o;
			}
			return o;
		}

		// Every object of the type, assets and inactive ones included.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
				if (!go.m_Destroyed && type.IsInstanceOfType(go))
					found.Add(go);
			foreach (Component c in Engine.Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					found.Add(c);
			foreach (KeyValuePair<Object, object> kv in Engine.OtherObjects)
				if (!kv.Key.m_Destroyed && type.IsInstanceOfType(kv.Key))
					found.Add(kv.Key);
			return found.ToArray();
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o); }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
