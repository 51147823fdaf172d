/*
 * Wraps an FMOD emitter so that Stop first calls TriggerQue and hard-stops only after
 * sustainStopDelay seconds, using the shared coroutine manager. Play cancels any pending delayed
 * stop and, if the emitter is still sustaining, stops it before playing again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

[Serializable]
public class StudioEventEmitterSustain
{
	public FMODUnity.StudioEventEmitter eventEmitter;
	public float sustainStopDelay = 3f;

	[HideInInspector]
	public bool sustaining;

	private Coroutine stopDelayedCoroutine;

	public void Play()
	{
		if (stopDelayedCoroutine != null)
		{
			CoroutineManager.Singleton.StopCoroutine(stopDelayedCoroutine);
			stopDelayedCoroutine = null;
		}

		if (sustaining)
		{
			sustaining = false;
			eventEmitter.Stop();
		}

		eventEmitter.PlaySafe();
	}

	public void PlaySafe()
	{
		if (eventEmitter.IsPlaying())
			return;
		Play();
	}

	public void Stop()
	{
		if (!sustaining)
		{
			sustaining = true;
			eventEmitter.TriggerQue();

			// With a delay of zero or less, or no coroutine manager, the emitter stays sustaining
			// until Play is called or StopHard stops it.
			if (sustainStopDelay > 0f && CoroutineManager.Singleton != null)
				stopDelayedCoroutine = CoroutineManager.Singleton.AddCoroutine(StopDelayed());
		}
	}

	public void StopHard()
	{
		eventEmitter.Stop();
	}

	private IEnumerator StopDelayed()
	{
		yield return new WaitForSeconds(sustainStopDelay);
		eventEmitter.Stop();
		stopDelayedCoroutine = null;
	}
}

[Serializable]
public class StudioEventEmitterSustain_Ambient : StudioEventEmitterSustain
{
	public SubregionComponent_SoundType soundType;
}
