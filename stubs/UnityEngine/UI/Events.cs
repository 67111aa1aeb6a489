// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// A call set in the scene: a method of an object called by name, with the event's arguments or
	// with a fixed one. Instantiate copies it with its target pointing at the copy.
	[Serializable]
	class PersistentCall
	{
		public Object Target;
		public string MethodName;
		public string[] ParameterTypes;
		public bool HasArgument;
		public Object ObjectArgument;
		public string TextArgument;

		public void Invoke(object[] eventArgs)
		{
			// A destroyed target is skipped.
			if (Target == null)
				return;
			Type[] types = Array.ConvertAll(ParameterTypes, n => Type.GetType(n, true));
			MethodInfo m = Target.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
			object[] args = null;
			if (HasArgument)
				args = new object[] { typeof(Object).IsAssignableFrom(types[0]) ? ObjectArgument : Convert.ChangeType(TextArgument, types[0], System.Globalization.CultureInfo.InvariantCulture) };
			else if (types.Length > 0)
				args = eventArgs;
			try
			{
				m.Invoke(Target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	// Keeps the listeners added at run time, and the persistent calls a scene sets (the editor's
	// part: a host that builds scenes in code adds them with AddPersistentListener).
	[Serializable]
	public abstract class UnityEventBase
	{
		// Run-time listeners are not copied by Instantiate (as in the engine).
		[NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();
		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		// call must be a method of a UnityEngine.Object.
		protected void AddPersistent(Delegate call, bool hasArgument, object argument)
		{
			Object target = call.Target as Object;
			if (target == null)
				throw new ArgumentException("A persistent call needs a method of a UnityEngine.Object.");
			PersistentCall c = new PersistentCall();
			c.Target = target;
			c.MethodName = call.Method.Name;
			c.ParameterTypes = Array.ConvertAll(call.Method.GetParameters(), p => p.ParameterType.AssemblyQualifiedName);
			c.HasArgument = hasArgument;
			c.ObjectArgument = argument as Object;
			c.TextArgument = argument is Object || argument == null ? null : Convert.ToString(argument, System.Globalization.CultureInfo.InvariantCulture);
			m_PersistentCalls.Add(c);
		}

		// A method without parameters.
		public void AddPersistentListener(UnityAction call) { AddPersistent(call, false, null); }
		// A method called with a fixed argument (an Object, string, number or bool).
		public void AddPersistentListener<TArg>(UnityAction<TArg> call, TArg argument) { AddPersistent(call, true, argument); }

		// Makes the persistent calls (as in the engine, before the run-time listeners) and returns a
		// snapshot of the run-time listeners, so they may add or remove listeners while called.
		protected Delegate[] Calls(params object[] args)
		{
			foreach (PersistentCall c in m_PersistentCalls.ToArray())
				c.Invoke(args);
			return m_Calls.ToArray();
		}

		protected void Add(Delegate call)
		{
			if (call != null)
				m_Calls.Add(call);
		}

		protected void Remove(Delegate call) { m_Calls.Remove(call); }

		public void RemoveAllListeners() { m_Calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke()
		{
			foreach (Delegate d in Calls())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		// A method called with the event's argument.
		public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call, false, null); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Calls(arg0))
				((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Calls(arg0, arg1))
				((UnityAction<T0, T1>)d)(arg0, arg1);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate d in Calls(arg0, arg1, arg2))
				((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (Delegate d in Calls(arg0, arg1, arg2, arg3))
				((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
		}
	}
}
