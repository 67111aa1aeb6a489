// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;

		// For scripts: OnEnable/OnDisable when the change takes effect (active object, after Awake).
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b == null || !b.m_Awoken || m_Destroyed || m_GameObject.m_Asset || !m_GameObject.activeInHierarchy)
					return;
				if (value)
					Engine.Enable(b);
				else
					Engine.Disable(b);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;       // Awake ran
		internal bool m_OnEnabled;    // OnEnable ran and no OnDisable since
		internal bool m_Started;      // Start ran
		internal bool m_StartQueued;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = Engine.Call(this, methodName, value, value != null);
			IEnumerator e = r as IEnumerator;
			if (e == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, e, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Method == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.m_Owner == this); }

		public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.InvokeTimer { Owner = this, Method = methodName, Due = Time.time + time, Rate = -1f }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invokes.Add(new Engine.InvokeTimer { Owner = this, Method = methodName, Due = Time.time + time, Rate = repeatRate }); }
		public void CancelInvoke() { Engine.Invokes.RemoveAll(i => i.Owner == this); }
		public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
		public bool IsInvoking() { return Engine.Invokes.Exists(i => i.Owner == this); }
		public bool IsInvoking(string methodName) { return Engine.Invokes.Exists(i => i.Owner == this && i.Method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	// A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.
	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Method;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_YieldFrame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// Yielded as an enumerator: the coroutine waits while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// Counts unscaled time from the first time it is asked.
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_Until = -1f;
		public float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0f)
					m_Until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_Until)
					return true;
				m_Until = -1f;
				return false;
			}
		}
	}

	// A scene load in progress; yield it to wait until it is done.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		// Loading takes no time here: 0.9 means ready and waiting for activation (as in the engine).
		public float progress { get { return isDone ? 1f : 0.9f; } }
		public bool allowSceneActivation = true;
		public int priority;
		public event Action<AsyncOperation> completed;
		internal void Complete() { isDone = true; completed?.Invoke(this); }
	}
}
