// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the [Serializable] and [NonSerialized] flags are what the engine serialises by

namespace UnityEngine
{
	// The runtime behind the stand-in: registries, script messages, lifecycle, coroutines, timers,
	// deferred destruction and Instantiate's deep copy. EngineHost drives it frame by frame.
	internal static class Engine
	{
		// In creation order. Destroyed entries are skipped and dropped by Compact().
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		// Kept apart for Camera.main and Physics2D queries.
		internal static readonly List<Component> Cameras = new List<Component>();
		internal static readonly List<Component> Colliders = new List<Component>();
		// Other engine objects (sprites, clips, ...) for Resources.FindObjectsOfTypeAll.
		internal static ConditionalWeakTable<Object, object> OtherObjects = new ConditionalWeakTable<Object, object>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<InvokeTimer> Invokes = new List<InvokeTimer>();
		static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();
		static readonly List<Object> PendingDestroys = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> TimedDestroys = new List<KeyValuePair<Object, float>>();
		static List<MonoBehaviour> Deferred = new List<MonoBehaviour>();
		internal static int LoadingDepth;
		internal static bool InFrame;

		internal class InvokeTimer
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Rate;
		}

		// ---- registries and queries ----

		internal static void Compact()
		{
			Objects.RemoveAll(o => o.m_Destroyed);
			Components.RemoveAll(c => c.m_Destroyed);
			Cameras.RemoveAll(c => c.m_Destroyed);
			Colliders.RemoveAll(c => c.m_Destroyed);
		}

		static bool Live(Component c) { return !c.m_Destroyed && !c.m_GameObject.m_Asset; }

		internal static IEnumerable<T> LiveComponents<T>(List<Component> from) where T : Component
		{
			foreach (Component c in from.ToArray())
				if (c is T && Live(c) && c.m_GameObject.activeInHierarchy)
					yield return (T)c;
		}

		// FindObjectOfType: live, non-asset objects active in hierarchy, in creation order.
		internal static IEnumerable<Object> FindLive(Type type)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in Objects.ToArray())
					if (!go.m_Destroyed && !go.m_Asset && go.activeInHierarchy)
						yield return go;
				yield break;
			}
			foreach (Component c in Components.ToArray())
				if (type.IsInstanceOfType(c) && Live(c) && c.m_GameObject.activeInHierarchy)
					yield return c;
		}

		internal static List<Transform> Roots()
		{
			List<Transform> roots = new List<Transform>();
			foreach (GameObject go in Objects)
				if (!go.m_Destroyed && !go.m_Asset && go.transform.m_Parent == null)
					roots.Add(go.transform);
			return roots;
		}

		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
				list.RemoveAt(i);
		}

		// Pre-order walk of a hierarchy, the root first.
		internal static void Walk(Transform t, Action<Transform> action)
		{
			action(t);
			for (int i = 0; i < t.m_Children.Count; i++)
				Walk(t.m_Children[i], action);
		}

		// Scripts of the hierarchy; inactive objects (and what is under them) skipped unless asked.
		internal static List<MonoBehaviour> Behaviours(GameObject root, bool includeInactive)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(root.transform, includeInactive, list);
			return list;
		}

		static void CollectBehaviours(Transform t, bool includeInactive, List<MonoBehaviour> list)
		{
			if (!includeInactive && !t.m_GameObject.m_Active)
				return;
			foreach (Component c in t.m_GameObject.m_Components)
				if (c is MonoBehaviour && !c.m_Destroyed)
					list.Add((MonoBehaviour)c);
			foreach (Transform child in t.m_Children.ToArray())
				CollectBehaviours(child, includeInactive, list);
		}

		internal static List<Component> InChildren(GameObject root, Type type, bool includeInactive, bool firstOnly)
		{
			List<Component> found = new List<Component>();
			if (includeInactive || root.activeInHierarchy)
				CollectInChildren(root.transform, type, includeInactive, firstOnly, found);
			return found;
		}

		static void CollectInChildren(Transform t, Type type, bool includeInactive, bool firstOnly, List<Component> found)
		{
			if (!includeInactive && !t.m_GameObject.m_Active)
				return;
			foreach (Component c in t.m_GameObject.m_Components)
			{
				if (firstOnly && found.Count > 0)
					return;
				if (type.IsInstanceOfType(c))
					found.Add(c);
			}
			foreach (Transform child in t.m_Children)
				CollectInChildren(child, type, includeInactive, firstOnly, found);
		}

		// ---- components ----

		// Adds a component without any message.
		internal static Component Attach(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			Components.Add(c);
			if (c is Camera)
				Cameras.Add(c);
			if (c is Collider2D)
				Colliders.Add(c);
			return c;
		}

		// A Transform subclass (RectTransform) takes the place of the object's Transform.
		internal static Component ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.transform;
			if (type.IsInstanceOfType(old))
				return old;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_GameObject = go;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			if (t.m_Parent != null)
				t.m_Parent.m_Children[t.m_Parent.m_Children.FindIndex(x => ReferenceEquals(x, old))] = t;
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = t;
				t.m_Children.Add(child);
			}
			old.m_Children.Clear();
			go.m_Components[0] = t;
			Components[Components.FindIndex(x => ReferenceEquals(x, old))] = t;
			old.m_Destroyed = true;
			return t;
		}

		// ---- messages ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>>[] s_Methods =
			{ new Dictionary<Type, Dictionary<string, MethodInfo>>(), new Dictionary<Type, Dictionary<string, MethodInfo>>() };

		// A script method by name, public or not, on the class or its bases; with one parameter preferred when an argument is given.
		internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			Dictionary<string, MethodInfo> cache;
			if (!s_Methods[hasArg ? 1 : 0].TryGetValue(type, out cache))
				s_Methods[hasArg ? 1 : 0][type] = cache = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (cache.TryGetValue(name, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					if (found == null || m.GetParameters().Length == (hasArg ? 1 : 0))
						found = m;
				}
			}
			cache[name] = found;
			return found;
		}

		// Calls a script message; an exception is logged and the frame goes on (as in the engine).
		internal static object Call(MonoBehaviour b, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(b.GetType(), name, hasArg);
			return m == null ? null : Call(b, m, arg);
		}

		static object Call(MonoBehaviour b, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException, b);
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + m.Name + " of class " + b.GetType().Name + ": " + e.Message);
			}
			return null;
		}

		internal static void Send(List<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (go.m_Destroyed || go.m_Asset || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					MethodInfo m = b == null || b.m_Destroyed ? null : FindMethod(b.GetType(), name, value != null);
					if (m == null)
						continue;
					received = true;
					Call(b, m, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// Calls a message on every running script (enabled, active, started), in creation order.
		internal static void Dispatch(string name)
		{
			foreach (Component c in Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed || !b.m_OnEnabled || !b.m_Started || b.m_GameObject.m_Asset)
					continue;
				MethodInfo m = FindMethod(b.GetType(), name, false);
				if (m != null)
					Call(b, m, null);
			}
		}

		// Sends a message to every live script (OnApplicationQuit, OnApplicationPause...).
		internal static void SendToAll(string name, object arg, bool hasArg)
		{
			foreach (Component c in Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && Live(b) && b.m_Awoken)
					Call(b, name, arg, hasArg);
			}
		}

		// ---- lifecycle ----

		// Scripts that became active: Awake (once) and OnEnable; deferred while a Loading() scope is open.
		internal static void Activate(List<MonoBehaviour> list)
		{
			if (LoadingDepth > 0)
			{
				Deferred.AddRange(list);
				return;
			}
			foreach (MonoBehaviour b in list)
			{
				Awake(b);
				if (Eligible(b) && b.m_Enabled)
					Enable(b);
			}
		}

		static bool Eligible(MonoBehaviour b) { return !b.m_Destroyed && !b.m_GameObject.m_Asset && b.m_GameObject.activeInHierarchy; }

		static void Awake(MonoBehaviour b)
		{
			if (b.m_Awoken || !Eligible(b))
				return;
			b.m_Awoken = true;
			Call(b, "Awake");
		}

		internal static void EndLoading()
		{
			if (--LoadingDepth > 0)
				return;
			List<MonoBehaviour> list = Deferred;
			Deferred = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in list)
				Awake(b);
			foreach (MonoBehaviour b in list)
				if (b.m_Awoken && b.m_Enabled && Eligible(b))
					Enable(b);
		}

		internal static void Enable(MonoBehaviour b)
		{
			if (b.m_OnEnabled)
				return;
			b.m_OnEnabled = true;
			Call(b, "OnEnable");
			if (!b.m_Started && !b.m_StartQueued)
			{
				b.m_StartQueued = true;
				PendingStarts.Add(b);
			}
		}

		internal static void Disable(MonoBehaviour b)
		{
			if (!b.m_OnEnabled)
				return;
			b.m_OnEnabled = false;
			Call(b, "OnDisable");
		}

		// Scripts whose object went inactive: their coroutines stop, OnDisable for the enabled ones.
		internal static void Deactivate(List<MonoBehaviour> list)
		{
			foreach (MonoBehaviour b in list)
			{
				StopCoroutines(c => c.m_Owner == b);
				Disable(b);
			}
		}

		// Start (once) before the first Update of each enabled script; an IEnumerator Start runs as a coroutine.
		internal static void RunStarts()
		{
			for (int guard = 0; PendingStarts.Count > 0 && guard < 100; guard++)
			{
				MonoBehaviour[] list = PendingStarts.ToArray();
				PendingStarts.Clear();
				foreach (MonoBehaviour b in list)
				{
					b.m_StartQueued = false;
					if (b.m_Started || !b.m_OnEnabled || !Eligible(b))
						continue;
					b.m_Started = true;
					IEnumerator e = Call(b, "Start") as IEnumerator;
					if (e != null)
						StartCoroutine(b, e, "Start");
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			if (!Eligible(b))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = b, m_Routine = routine, m_Method = method };
			c.m_Stack.Push(routine);
			Coroutines.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine until it yields something to wait for (a yielded enumerator runs nested).
		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					Finish(c);
					return;
				}
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, c.m_Owner);
					Finish(c);
					return;
				}
				if (c.m_Done)
					return;
				if (!more)
				{
					c.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				c.m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds)
					c.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			Coroutines.Remove(c);
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Coroutines.FindAll(match))
				Finish(c);
		}

		internal enum Phase { Fixed, Frame, EndOfFrame }

		// Resumes the coroutines whose wait is over in this part of the frame.
		internal static void TickCoroutines(Phase phase)
		{
			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c.m_Done)
					continue;
				if (!Eligible(c.m_Owner))
				{
					Finish(c);
					continue;
				}
				object w = c.m_Wait;
				bool ready;
				if (w is WaitForEndOfFrame)
					ready = phase == Phase.EndOfFrame;
				else if (w is WaitForFixedUpdate)
					ready = phase == Phase.Fixed;
				else if (phase != Phase.Frame || Time.frameCount <= c.m_YieldFrame)
					ready = false;
				else if (w is WaitForSeconds)
					ready = Time.time >= c.m_WaitUntil;
				else if (w is Coroutine)
					ready = ((Coroutine)w).m_Done;
				else if (w is AsyncOperation)
					ready = ((AsyncOperation)w).isDone;
				else
					ready = true;
				if (ready)
				{
					c.m_Wait = null;
					Advance(c);
				}
			}
		}

		internal static void TickInvokes()
		{
			foreach (InvokeTimer t in Invokes.ToArray())
			{
				if (!Invokes.Contains(t) || Time.time < t.Due)
					continue;
				if (t.Owner.m_Destroyed)
				{
					Invokes.Remove(t);
					continue;
				}
				if (t.Rate > 0f)
					t.Due += t.Rate;
				else
					Invokes.Remove(t);
				if (FindMethod(t.Owner.GetType(), t.Method, false) == null)
					Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Method + " couldn't be called.");
				else
					Call(t.Owner, t.Method);
			}
		}

		// ---- destruction ----

		internal static void DestroyLater(Object obj, float t)
		{
			if (t > 0f)
				TimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!PendingDestroys.Exists(x => ReferenceEquals(x, obj)))
				PendingDestroys.Add(obj);
		}

		// End of frame: the objects whose Destroy is due.
		internal static void ProcessDestroys()
		{
			for (int i = TimedDestroys.Count - 1; i >= 0; i--)
			{
				if (TimedDestroys[i].Value > Time.time)
					continue;
				DestroyLater(TimedDestroys[i].Key, 0f);
				TimedDestroys.RemoveAt(i);
			}
			for (int guard = 0; PendingDestroys.Count > 0 && guard < 100; guard++)
			{
				Object[] list = PendingDestroys.ToArray();
				PendingDestroys.Clear();
				foreach (Object o in list)
					DestroyNow(o);
			}
			Compact();
		}

		// OnDisable, then OnDestroy (scripts that got Awake), for the object and everything under it.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				Walk(go.transform, t => all.Add(t.m_GameObject));
				Transform parent = go.transform.m_Parent;
				List<MonoBehaviour> scripts = Behaviours(go, true);
				foreach (MonoBehaviour b in scripts)
				{
					StopCoroutines(c => c.m_Owner == b);
					Disable(b);
				}
				foreach (MonoBehaviour b in scripts)
					if (b.m_Awoken && !b.m_Destroyed)
						Call(b, "OnDestroy");
				if (parent != null)
					RemoveRef(parent.m_Children, go.transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components)
						c.m_Destroyed = true;
					g.m_Destroyed = true;
				}
				Invokes.RemoveAll(i => i.Owner.m_Destroyed);
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null)
				{
					StopCoroutines(c => c.m_Owner == b);
					Invokes.RemoveAll(i => i.Owner == b);
					Disable(b);
					if (b.m_Awoken)
						Call(b, "OnDestroy");
				}
				RemoveRef(comp.m_GameObject.m_Components, comp);
				comp.m_Destroyed = true;
			}
			else
				obj.m_Destroyed = true;
		}

		// Host Reset: everything goes, assets too.
		internal static void Clear()
		{
			foreach (GameObject go in Objects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null)
					DestroyNow(go);
			Objects.Clear();
			Components.Clear();
			Cameras.Clear();
			Colliders.Clear();
			OtherObjects = new ConditionalWeakTable<Object, object>();
			Coroutines.Clear();
			Invokes.Clear();
			PendingStarts.Clear();
			PendingDestroys.Clear();
			TimedDestroys.Clear();
			Deferred.Clear();
			LoadingDepth = 0;
			InFrame = false;
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (src == null)
			{
				Object copy = (Object)NewInstance(original.GetType());
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			root.name = src.name + "(Clone)";
			Transform rt = root.transform, st = src.transform;
			rt.m_LocalPosition = st.position;
			rt.m_LocalRotation = st.rotation;
			rt.m_LocalScale = st.m_LocalScale;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
				if (worldStays)
				{
					rt.position = st.position;
					rt.rotation = st.rotation;
				}
				else
					rt.m_LocalPosition = st.m_LocalPosition;
			}
			if (position.HasValue)
			{
				rt.position = position.Value;
				rt.rotation = rotation.Value;
			}
			if (root.activeInHierarchy)
				Activate(Behaviours(root, false));
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			if (src.transform.GetType() != typeof(Transform))
				ReplaceTransform(g, src.transform.GetType());
			g.m_Active = src.m_Active;
			g.tag = src.tag;
			g.layer = src.layer;
			g.isStatic = src.isStatic;
			map[src] = g;
			Transform t = g.transform, st = src.transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			for (int i = 1; i < src.m_Components.Count; i++)
				if (!src.m_Components[i].m_Destroyed)
					map[src.m_Components[i]] = Attach(g, src.m_Components[i].GetType());
			foreach (Transform child in st.m_Children)
			{
				GameObject cg = CloneTree(child.m_GameObject, map);
				cg.transform.m_Parent = t;
				t.m_Children.Add(cg.transform);
			}
			return g;
		}

		static object NewInstance(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static readonly HashSet<Type> s_CoreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object), typeof(ValueType) };
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		// The engine's own classes keep all their state; scripts and plain classes only their serialised fields.
		static bool IsEngine(Type t) { return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.")); }

		// Public fields and [SerializeField] non-public ones; not static, readonly or [NonSerialized].
		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (s_Fields.TryGetValue(type, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && !s_CoreTypes.Contains(t); t = t.BaseType)
			{
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (f.IsInitOnly && !engine))
						continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						list.Add(f);
				}
			}
			s_Fields[type] = list;
			return list;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour)
				((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				object v;
				if (TryCopy(f.GetValue(src), IsEngine(f.DeclaringType), map, 0, out v))
					f.SetValue(dst, v);
			}
		}

		static bool IsPlain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || (t.IsValueType && IsEngine(t)); }

		// A serialised value for the copy: references into the copied hierarchy point at the copy,
		// arrays, lists and [Serializable] classes/structs are copied deeply. False: not serialised.
		static bool TryCopy(object v, bool engine, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// A null value is kept as null, even for a field whose type is a [Serializable] class.
			// Unity's serializer has no null for such classes, so in an engine clone that field
			// holds a new default instance instead.
			if (v == null)
				return true;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map != null && map.TryGetValue(o, out mapped))
					result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (IsPlain(t))
				return true;
			if (v is Delegate || depth > 10)
				return false;
			// Several nested containers are copied as well: arrays of arrays, lists of lists and
			// multidimensional arrays, which are cloned whole just below. Unity's serializer does
			// not serialize such multilevel containers, so the engine does not carry them into the
			// clone.
			if (t.IsArray)
			{
				Array a = (Array)v;
				Type et = t.GetElementType();
				if (IsPlain(et) || a.Rank != 1)
				{
					result = a.Clone();
					return true;
				}
				Array na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopy(a.GetValue(i), engine, map, depth + 1, out e))
						na.SetValue(e, i);
				}
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e;
					if (TryCopy(item, engine, map, depth + 1, out e))
						nl.Add(e);
				}
				result = nl;
				return true;
			}
			bool system = t.Namespace != null && t.Namespace.StartsWith("System");
			if (system || (!engine && (t.Attributes & TypeAttributes.Serializable) == 0))
				return false;
			// The copy keeps the runtime type of the value, even when that type is a subclass of
			// the field's declared type. Unity's serializer, without [SerializeReference], stores
			// such a value as the declared type and drops the subclass's own fields.
			object n = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : NewInstance(t);
			foreach (FieldInfo f in SerializedFields(t))
			{
				object fv;
				if (TryCopy(f.GetValue(v), IsEngine(f.DeclaringType), map, depth + 1, out fv))
					f.SetValue(n, fv);
			}
			result = n;
			return true;
		}
	}
}
