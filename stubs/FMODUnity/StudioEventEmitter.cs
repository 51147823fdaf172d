// Stand-in for FMOD for Unity's StudioEventEmitter component (namespace FMODUnity), with its
// EmitterGameEvent and ParamRef. No sound is made: Play makes and starts an instance attached to
// the emitter's transform, Stop stops and releases it, and parameter values are kept and applied
// to each new instance.
using System;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	public enum EmitterGameEvent
	{
		None,
		ObjectStart,
		ObjectDestroy,
		ObjectEnable,
		ObjectDisable
	}

	[Serializable]
	public class ParamRef
	{
		public string Name;
		public float Value;
	}

	public class StudioEventEmitter : MonoBehaviour
	{
		[EventRef]
		public string Event = "";
		public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
		public EmitterGameEvent StopEvent = EmitterGameEvent.None;
		public bool AllowFadeout = true;
		public bool TriggerOnce = false;
		public ParamRef[] Params = new ParamRef[0];

		// FMOD keeps this protected; src/ reads it directly.
		public EventInstance instance;

		private bool hasTriggered;

		public EventInstance EventInstance
		{
			get { return instance; }
		}

		protected virtual void Start()
		{
			HandleGameEvent(EmitterGameEvent.ObjectStart);
		}

		protected virtual void OnEnable()
		{
			HandleGameEvent(EmitterGameEvent.ObjectEnable);
		}

		protected virtual void OnDisable()
		{
			HandleGameEvent(EmitterGameEvent.ObjectDisable);
		}

		protected virtual void OnDestroy()
		{
			HandleGameEvent(EmitterGameEvent.ObjectDestroy);
			if (instance.isValid())
			{
				RuntimeManager.DetachInstanceFromGameObject(instance);
				instance.stop(STOP_MODE.IMMEDIATE);
				instance.release();
				instance.clearHandle();
			}
		}

		protected void HandleGameEvent(EmitterGameEvent gameEvent)
		{
			if (PlayEvent == gameEvent)
			{
				Play();
			}
			if (StopEvent == gameEvent)
			{
				Stop();
			}
		}

		public void Play()
		{
			if (TriggerOnce && hasTriggered)
			{
				return;
			}
			if (string.IsNullOrEmpty(Event))
			{
				return;
			}
			if (!instance.isValid())
			{
				instance = RuntimeManager.CreateInstance(Event);
			}
			foreach (ParamRef param in Params)
			{
				instance.setParameterByName(param.Name, param.Value);
			}
			// The stub attaches on every Play, whatever the event, because it has no event
			// description to read; the FMOD for Unity emitter attaches only a newly made instance,
			// and only when its event is 3D.
			RuntimeManager.AttachInstanceToGameObject(instance, transform);
			instance.start();
			hasTriggered = true;
		}

		public void Stop()
		{
			if (instance.isValid())
			{
				RuntimeManager.DetachInstanceFromGameObject(instance);
				instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
				instance.release();
				instance.clearHandle();
			}
		}

		public void SetParameter(string name, float value, bool ignoreseekspeed = false)
		{
			ParamRef cached = Array.Find(Params, p => p.Name == name);
			if (cached == null)
			{
				cached = new ParamRef { Name = name };
				Array.Resize(ref Params, Params.Length + 1);
				Params[Params.Length - 1] = cached;
			}
			cached.Value = value;
			if (instance.isValid())
			{
				instance.setParameterByName(name, value, ignoreseekspeed);
			}
		}

		public bool IsPlaying()
		{
			if (instance.isValid())
			{
				PLAYBACK_STATE playbackState;
				instance.getPlaybackState(out playbackState);
				return playbackState != PLAYBACK_STATE.STOPPED;
			}
			return false;
		}
	}
}
