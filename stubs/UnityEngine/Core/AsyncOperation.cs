// Stand-in for UnityEngine.AsyncOperation: an operation that finishes in a later frame of the player loop.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool done;

		public event Action<AsyncOperation> completed;

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return done ? 1f : allowSceneActivation ? 0f : 0.9f; }
		}

		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }

		internal void Complete()
		{
			done = true;
			completed?.Invoke(this);
		}
	}
}
