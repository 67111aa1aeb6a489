// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		// Components in order; [0] is always the Transform.
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_Asset;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Objects.Add(this);
			Engine.Attach(this, typeof(Transform));
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_Active)
						return false;
				return true;
			}
		}
		public bool isStatic;
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public int layer;
		public bool CompareTag(string tag) { return m_Tag == tag; }
		/// <summary>
		/// In this stub this is always the active scene, whatever scene the object was built in and
		/// even for an asset; in Unity it is the scene the object belongs to.
		/// </summary>
		public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

		public void SetActive(bool value)
		{
			if (m_Active == value)
				return;
			bool was = activeInHierarchy;
			List<MonoBehaviour> wasActive = was && !value ? Engine.Behaviours(this, false) : null;
			m_Active = value;
			if (m_Asset || was == activeInHierarchy)
				return;
			if (value)
				Engine.Activate(Engine.Behaviours(this, false));
			else
				Engine.Deactivate(wasActive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return Engine.ReplaceTransform(this, type);
			// [RequireComponent] types come first when missing.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			Component c = Engine.Attach(this, type);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !m_Asset && activeInHierarchy)
				Engine.Activate(new List<MonoBehaviour> { b });
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type type) { return m_Components.FindAll(c => type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> all = Engine.InChildren(this, type, includeInactive, true);
			return all.Count > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(Engine.InChildren(this, typeof(T), includeInactive, false).ToArray()); }

		public T GetComponentInParent<T>() { T[] all = GetComponentsInParent<T>(false); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			for (Transform t = transform; t != null; t = t.m_Parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					found.AddRange(t.gameObject.GetComponents(typeof(T)));
			return Cast<T>(found.ToArray());
		}

		static T[] Cast<T>(Component[] all) { return Array.ConvertAll(all, c => (T)(object)c); }

		// Active scene objects only; "a/b" matches an object b whose parent is a ("/a/b": a is a root).
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in Engine.Objects)
			{
				if (go.m_Destroyed || go.m_Asset || go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && parts[i].Length > 0; i--)
				{
					t = t.m_Parent;
					if (t == null || t.name != parts[i])
						break;
				}
				if (i < 0 || (parts[i].Length == 0 && (!rooted || t.m_Parent == null)))
					return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// No list of defined tags is kept here, so an unknown tag just gives an empty array (and
		/// FindWithTag gives null); Unity throws a UnityException for a tag that is not defined in
		/// the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Objects.FindAll(go => !go.m_Destroyed && !go.m_Asset && go.m_Tag == tag && go.activeInHierarchy).ToArray();
		}

		// Messages go to every script of an active object that has the method (public or not).
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.Send(new List<GameObject> { this }, methodName, value, options);
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.m_Parent)
				targets.Add(t.gameObject);
			Engine.Send(targets, methodName, value, options);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			Engine.Walk(transform, t => targets.Add(t.gameObject));
			Engine.Send(targets, methodName, parameter, options);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
