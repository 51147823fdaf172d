// Stand-in for the FMOD Studio C# wrapper (namespace FMOD.Studio): EventInstance, VCA, the
// Studio System and the enums, structs and callback src/ names. No sound is made. An EventInstance
// is a handle; its playback state, parameters, 3D attributes, volume, pause, callback, user data
// and timeline position live in a store keyed by that handle, so copies of the struct share them.
// A released instance is destroyed (DESTROYED callback, isValid false) once it is stopped.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE
	{
		PLAYING,
		SUSTAINING,
		STOPPED,
		STARTING,
		STOPPING
	}

	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE
	}

	[global::System.Flags]
	public enum EVENT_CALLBACK_TYPE : uint
	{
		CREATED = 0x00000001,
		DESTROYED = 0x00000002,
		STARTING = 0x00000004,
		STARTED = 0x00000008,
		RESTARTED = 0x00000010,
		STOPPED = 0x00000020,
		START_FAILED = 0x00000040,
		CREATE_PROGRAMMER_SOUND = 0x00000080,
		DESTROY_PROGRAMMER_SOUND = 0x00000100,
		ALL = 0xFFFFFFFF
	}

	public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, EventInstance instance, global::System.IntPtr parameters);

	[StructLayout(LayoutKind.Sequential)]
	public struct PROGRAMMER_SOUND_PROPERTIES
	{
		public global::System.IntPtr name;
		public global::System.IntPtr sound;
		public int subsoundIndex;
	}

	public struct SOUND_INFO
	{
		public string name_or_data;
		public MODE mode;
		public CREATESOUNDEXINFO exinfo;
		public int subsoundindex;
	}

	internal sealed class InstanceData
	{
		public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
		public bool released;
		public bool paused;
		public float volume = 1f;
		public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public ATTRIBUTES_3D attributes;
		public global::System.Func<ATTRIBUTES_3D?> follow;
		public EVENT_CALLBACK callback;
		public EVENT_CALLBACK_TYPE callbackMask;
		public global::System.IntPtr userData;
		public int timelineAtStart;
		public float startTime;

		public static readonly Dictionary<global::System.IntPtr, InstanceData> live = new Dictionary<global::System.IntPtr, InstanceData>();

		public static InstanceData Get(global::System.IntPtr handle)
		{
			InstanceData data;
			return live.TryGetValue(handle, out data) ? data : null;
		}

		// Milliseconds of timeline passed since start, counted while playing and not paused.
		public int Timeline()
		{
			if (state == PLAYBACK_STATE.STOPPED || paused)
			{
				return timelineAtStart;
			}
			// Time.time is scaled game time, so this timeline slows, speeds up or halts with
			// Time.timeScale, unlike FMOD's, which runs on the audio clock.
			return timelineAtStart + (int)((UnityEngine.Time.time - startTime) * 1000f);
		}
	}

	public struct EventInstance
	{
		public global::System.IntPtr handle;

		public EventInstance(global::System.IntPtr ptr)
		{
			handle = ptr;
		}

		// Used by the Studio System to make a new instance.
		internal static EventInstance Create()
		{
			EventInstance instance = new EventInstance(Handles.New());
			InstanceData.live[instance.handle] = new InstanceData();
			return instance;
		}

		public void clearHandle()
		{
			handle = global::System.IntPtr.Zero;
		}

		public bool isValid()
		{
			return InstanceData.Get(handle) != null;
		}

		private void Fire(InstanceData data, EVENT_CALLBACK_TYPE type)
		{
			if (data.callback != null && (data.callbackMask & type) != 0)
			{
				data.callback(type, this, global::System.IntPtr.Zero);
			}
		}

		private void Destroy(InstanceData data)
		{
			// DESTROYED is raised at once, before the handle stops being valid, where FMOD raises
			// it later from its update.
			Fire(data, EVENT_CALLBACK_TYPE.DESTROYED);
			InstanceData.live.Remove(handle);
		}

		public RESULT start()
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			bool restart = data.state != PLAYBACK_STATE.STOPPED;
			data.state = PLAYBACK_STATE.PLAYING;
			data.timelineAtStart = 0;
			data.startTime = UnityEngine.Time.time;
			// Both STARTING and STARTED reach the callback in one call with their flags combined,
			// at once, while FMOD raises each separately during its update; a start on an instance
			// that is not stopped gives RESTARTED instead.
			Fire(data, restart ? EVENT_CALLBACK_TYPE.RESTARTED : EVENT_CALLBACK_TYPE.STARTING | EVENT_CALLBACK_TYPE.STARTED);
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			// The mode is ignored: ALLOWFADEOUT stops at once with no STOPPING state, where FMOD
			// would let the event fade out first.
			if (data.state != PLAYBACK_STATE.STOPPED)
			{
				data.timelineAtStart = data.Timeline();
				data.state = PLAYBACK_STATE.STOPPED;
				Fire(data, EVENT_CALLBACK_TYPE.STOPPED);
			}
			if (data.released)
			{
				Destroy(data);
			}
			return RESULT.OK;
		}

		public RESULT release()
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.released = true;
			if (data.state == PLAYBACK_STATE.STOPPED)
			{
				Destroy(data);
			}
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			InstanceData data = InstanceData.Get(handle);
			state = data == null ? PLAYBACK_STATE.STOPPED : data.state;
			return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT triggerCue()
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			// No instance in this stub ever reaches SUSTAINING, so this call changes nothing.
			if (data.state == PLAYBACK_STATE.SUSTAINING)
			{
				data.state = PLAYBACK_STATE.PLAYING;
			}
			return RESULT.OK;
		}

		public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			// Any name is stored and ignoreseekspeed is ignored, whereas FMOD returns an error for
			// a parameter the event does not have.
			data.parameters[name] = value;
			return RESULT.OK;
		}

		public RESULT getParameterByName(string name, out float value)
		{
			float finalvalue;
			return getParameterByName(name, out value, out finalvalue);
		}

		public RESULT getParameterByName(string name, out float value, out float finalvalue)
		{
			InstanceData data = InstanceData.Get(handle);
			value = 0f;
			if (data == null)
			{
				finalvalue = 0f;
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.parameters.TryGetValue(name, out value);
			// The final value is simply the set value; in FMOD it also takes in automation and
			// modulation.
			finalvalue = value;
			return RESULT.OK;
		}

		// The FMOD 1.x names of the same calls.
		public RESULT setParameterValue(string name, float value)
		{
			return setParameterByName(name, value);
		}

		public RESULT getParameterValue(string name, out float value, out float finalvalue)
		{
			return getParameterByName(name, out value, out finalvalue);
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.attributes = attributes;
			return RESULT.OK;
		}

		public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				attributes = default(ATTRIBUTES_3D);
				return RESULT.ERR_INVALID_HANDLE;
			}
			if (data.follow != null)
			{
				ATTRIBUTES_3D? followed = data.follow();
				if (followed.HasValue)
				{
					data.attributes = followed.Value;
				}
				else
				{
					data.follow = null;
				}
			}
			attributes = data.attributes;
			return RESULT.OK;
		}

		// Makes the instance's 3D attributes follow an object (RuntimeManager's attachments); the
		// function returns null once the object is gone.
		internal void setFollow(global::System.Func<ATTRIBUTES_3D?> follow)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data != null)
			{
				data.follow = follow;
			}
		}

		public RESULT setVolume(float volume)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.volume = volume;
			return RESULT.OK;
		}

		public RESULT getVolume(out float volume)
		{
			float finalvolume;
			return getVolume(out volume, out finalvolume);
		}

		public RESULT getVolume(out float volume, out float finalvolume)
		{
			InstanceData data = InstanceData.Get(handle);
			volume = data == null ? 0f : data.volume;
			finalvolume = volume;
			return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT setTimelinePosition(int position)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.timelineAtStart = position;
			data.startTime = UnityEngine.Time.time;
			return RESULT.OK;
		}

		public RESULT getTimelinePosition(out int position)
		{
			InstanceData data = InstanceData.Get(handle);
			position = data == null ? 0 : data.Timeline();
			return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.callback = callback;
			data.callbackMask = callbackmask;
			return RESULT.OK;
		}

		public RESULT setUserData(global::System.IntPtr userdata)
		{
			InstanceData data = InstanceData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.userData = userdata;
			return RESULT.OK;
		}

		public RESULT getUserData(out global::System.IntPtr userdata)
		{
			InstanceData data = InstanceData.Get(handle);
			userdata = data == null ? global::System.IntPtr.Zero : data.userData;
			return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}

	// Mixer state of VCAs: their volume, keyed by handle.
	internal sealed class MixerData
	{
		public float volume = 1f;

		public static readonly Dictionary<global::System.IntPtr, MixerData> live = new Dictionary<global::System.IntPtr, MixerData>();
		public static readonly Dictionary<string, global::System.IntPtr> byPath = new Dictionary<string, global::System.IntPtr>();

		public static global::System.IntPtr ForPath(string path)
		{
			global::System.IntPtr handle;
			if (!byPath.TryGetValue(path, out handle))
			{
				handle = Handles.New();
				byPath[path] = handle;
				live[handle] = new MixerData();
			}
			return handle;
		}

		public static MixerData Get(global::System.IntPtr handle)
		{
			MixerData data;
			return live.TryGetValue(handle, out data) ? data : null;
		}
	}

	public struct VCA
	{
		public global::System.IntPtr handle;

		public VCA(global::System.IntPtr ptr)
		{
			handle = ptr;
		}

		public bool isValid()
		{
			return MixerData.Get(handle) != null;
		}

		public RESULT setVolume(float volume)
		{
			MixerData data = MixerData.Get(handle);
			if (data == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			data.volume = volume;
			return RESULT.OK;
		}
	}

	// The Studio System. No banks are loaded: every event path makes an instance, and no audio
	// table holds a sound, so getSoundInfo finds nothing. Global parameters are held.
	public struct System
	{
		private static readonly Dictionary<string, float> globalParameters = new Dictionary<string, float>();

		public global::System.IntPtr handle;

		public System(global::System.IntPtr ptr)
		{
			handle = ptr;
		}

		public RESULT createInstance(string path, out EventInstance instance)
		{
			instance = EventInstance.Create();
			return RESULT.OK;
		}

		public RESULT getSoundInfo(string key, out SOUND_INFO info)
		{
			info = default(SOUND_INFO);
			return RESULT.ERR_EVENT_NOTFOUND;
		}

		public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
		{
			globalParameters[name] = value;
			return RESULT.OK;
		}

		public RESULT getParameterByName(string name, out float value)
		{
			// An unknown name gives 0 with OK here, where FMOD returns an error.
			globalParameters.TryGetValue(name, out value);
			return RESULT.OK;
		}

		public RESULT getVCA(string path, out VCA vca)
		{
			// Every path gives a valid VCA whose volume is only stored, while FMOD returns an
			// error for a path that names no VCA in the loaded banks.
			vca = new VCA(MixerData.ForPath(path));
			return RESULT.OK;
		}
	}
}
