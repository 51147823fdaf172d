// Stand-in for the FMOD low-level C# wrapper (namespace FMOD): RESULT, MODE, TIMEUNIT, VECTOR,
// ATTRIBUTES_3D, CREATESOUNDEXINFO, Sound and the core System. There is no sound device: a Sound is
// a handle on a file name, and createSound succeeds only for a file that exists.
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_BADCOMMAND,
		ERR_EVENT_NOTFOUND,
		ERR_FILE_NOTFOUND,
		ERR_INVALID_HANDLE,
		ERR_INVALID_PARAM,
		ERR_NOTREADY
	}

	[global::System.Flags]
	public enum MODE : uint
	{
		DEFAULT = 0x00000000,
		LOOP_OFF = 0x00000001,
		LOOP_NORMAL = 0x00000002,
		LOOP_BIDI = 0x00000004,
		_2D = 0x00000008,
		_3D = 0x00000010,
		CREATESTREAM = 0x00000080,
		CREATESAMPLE = 0x00000100,
		CREATECOMPRESSEDSAMPLE = 0x00000200,
		OPENUSER = 0x00000400,
		OPENMEMORY = 0x00000800,
		OPENRAW = 0x00001000,
		OPENONLY = 0x00002000,
		ACCURATETIME = 0x00004000,
		NONBLOCKING = 0x00010000,
		UNIQUE = 0x00020000
	}

	public enum TIMEUNIT : uint
	{
		MS = 0x00000001,
		PCM = 0x00000002,
		PCMBYTES = 0x00000004
	}

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR velocity;
		public VECTOR forward;
		public VECTOR up;
	}

	public struct CREATESOUNDEXINFO
	{
		public int cbsize;
		public uint length;
		public uint fileoffset;
		public int numchannels;
		public int defaultfrequency;
		public int numsubsounds;
	}

	// Handles for the stand-in objects: unique, never zero.
	internal static class Handles
	{
		private static long last;

		public static global::System.IntPtr New()
		{
			return new global::System.IntPtr(Interlocked.Increment(ref last));
		}
	}

	public struct Sound
	{
		// The file name each live sound was opened from.
		internal static readonly Dictionary<global::System.IntPtr, string> open = new Dictionary<global::System.IntPtr, string>();

		public global::System.IntPtr handle;

		public Sound(global::System.IntPtr ptr)
		{
			handle = ptr;
		}

		public void clearHandle()
		{
			handle = global::System.IntPtr.Zero;
		}

		public RESULT release()
		{
			lock (open)
			{
				return open.Remove(handle) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
			}
		}

		// Subsounds are not split out: the sound stands for each of its subsounds.
		public RESULT getSubSound(int index, out Sound subsound)
		{
			subsound = this;
			lock (open)
			{
				return open.ContainsKey(handle) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
			}
		}

		// Nothing is decoded, so the length is 0.
		public RESULT getLength(out uint length, TIMEUNIT lengthtype)
		{
			length = 0;
			lock (open)
			{
				return open.ContainsKey(handle) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
			}
		}
	}

	public struct System
	{
		public global::System.IntPtr handle;

		public System(global::System.IntPtr ptr)
		{
			handle = ptr;
		}

		public RESULT createSound(string name, MODE mode, out Sound sound)
		{
			CREATESOUNDEXINFO exinfo = default(CREATESOUNDEXINFO);
			return createSound(name, mode, ref exinfo, out sound);
		}

		public RESULT createSound(string name, MODE mode, ref CREATESOUNDEXINFO exinfo, out Sound sound)
		{
			sound = default(Sound);
			if (string.IsNullOrEmpty(name) || !File.Exists(name))
			{
				return RESULT.ERR_FILE_NOTFOUND;
			}
			sound = new Sound(Handles.New());
			lock (Sound.open)
			{
				Sound.open[sound.handle] = name;
			}
			return RESULT.OK;
		}
	}
}
