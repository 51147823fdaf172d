// Stands in for UnityEngine.Events (UnityEvent, UnityEvent<T..>, UnityAction<..>): listeners added in code
// are held and called in order by Invoke, after a UnityEvent's persistent (inspector) listeners, which are
// kept as target and method name so that Instantiate points a copy's at the copy's own components.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();

		protected void Add(Delegate call)
		{
			if (call != null)
			{
				listeners.Add(call);
			}
		}

		protected void Remove(Delegate call)
		{
			int index = listeners.LastIndexOf(call);
			if (index >= 0)
			{
				listeners.RemoveAt(index);
			}
		}

		// A copy, so a listener may add or remove listeners while the event runs. Listeners added in code
		// are not carried over when the owner is instantiated (their slots come back empty), as in Unity.
		protected Delegate[] Calls()
		{
			return listeners.FindAll(call => call != null).ToArray();
		}
	}

	// A listener as the inspector keeps it: its target object and the name of its method.
	[Serializable]
	internal class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		// What the inspector sets on a scene object or prefab (the editor's UnityEventTools.AddPersistentListener):
		// call is a method of a UnityEngine.Object; a listener whose target is destroyed is not called.
		public void AddPersistentListener(UnityAction call)
		{
			persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
		}

		public void Invoke()
		{
			foreach (PersistentCall call in persistentCalls.FindAll(persistent => persistent.target))
			{
				((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), call.target, call.methodName))();
			}
			foreach (Delegate call in Calls())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			Add(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate call in Calls())
			{
				((UnityAction<T0, T1>)call)(arg0, arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			Add(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate call in Calls())
			{
				((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
			}
		}
	}
}
