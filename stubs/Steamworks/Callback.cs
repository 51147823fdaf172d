// Stand-in for Steamworks.NET's Callback<T> and its dispatcher: callbacks posted by the stand-ins
// are queued and handed to every registered Callback<T> of that type by SteamAPI.RunCallbacks,
// on the thread that calls it. An exception in a handler is logged and the others still run.
// SteamAPI.Shutdown unregisters them all and drops what is queued.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>>();

		DispatchDelegate func;

		static Callback()
		{
			CallbackDispatcher.OnShutdown(() =>
			{
				lock (registered)
				{
					registered.Clear();
				}
			});
		}

		public Callback(DispatchDelegate func)
		{
			this.func = func;
			lock (registered)
			{
				registered.Add(this);
			}
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}

		internal static void Dispatch(T param)
		{
			Callback<T>[] targets;
			lock (registered)
			{
				targets = registered.ToArray();
			}
			foreach (Callback<T> callback in targets)
			{
				try
				{
					callback.func(param);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
		}
	}

	internal static class CallbackDispatcher
	{
		static readonly Queue<Action> pending = new Queue<Action>();
		static readonly List<Action> unregisterAll = new List<Action>();

		public static void OnShutdown(Action unregister)
		{
			lock (unregisterAll)
			{
				unregisterAll.Add(unregister);
			}
		}

		public static void Shutdown()
		{
			lock (pending)
			{
				pending.Clear();
			}
			lock (unregisterAll)
			{
				unregisterAll.ForEach(unregister => unregister());
			}
		}

		public static void Post<T>(T param)
		{
			lock (pending)
			{
				pending.Enqueue(() => Callback<T>.Dispatch(param));
			}
		}

		public static void Run()
		{
			Action[] due;
			lock (pending)
			{
				due = pending.ToArray();
				pending.Clear();
			}
			foreach (Action dispatch in due)
			{
				dispatch();
			}
		}
	}
}
