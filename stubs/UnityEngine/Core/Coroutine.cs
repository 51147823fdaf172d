// Stand-in for UnityEngine's coroutine types: Coroutine, YieldInstruction and the yield instructions
// (WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile,
// CustomYieldInstruction).
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Coroutine carries its own scheduling state here (owner, enumerator, CoroutineWait kind,
	/// frame, resume time or awaited target), unlike Unity's opaque handle; the
	/// CustomYieldInstruction types answer keepWaiting as Unity's do.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal CoroutineWait wait;
		internal int readyFrame;
		internal double resumeTime;
		internal object waitTarget;

		internal Coroutine()
		{
		}
	}

	internal enum CoroutineWait
	{
		NextFrame,
		Seconds,
		FixedUpdate,
		EndOfFrame,
		Custom,
		Coroutine,
		Async
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float waitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f)
				{
					waitUntil = Time.realtimeSinceStartup + waitTime;
				}
				bool waiting = Time.realtimeSinceStartup < waitUntil;
				if (!waiting)
				{
					waitUntil = -1f;
				}
				return waiting;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return predicate(); }
		}
	}
}
