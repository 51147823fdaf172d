// Stand-in for small UnityEngine types: SendMessageOptions, HideFlags, and the namespaces
// UnityEngine.Profiling, UnityEngine.Assertions, UnityEngine.Analytics, UnityEngine.Networking(.Types)
// and UnityEngine.SocialPlatforms.Impl that src/ imports (one plain type each).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Enums and near-empty classes that let game code compile.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}
}

namespace UnityEngine.Profiling
{
	/// <summary>
	/// Unity's Profiler has sampling methods; this stub has none.
	/// </summary>
	public static class Profiler
	{
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition)
			{
				Debug.LogError(message ?? "Assertion failure. Value was False");
			}
		}
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool enabled { get; set; }
	}
}

namespace UnityEngine.Networking
{
	public enum NetworkError
	{
		Ok
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkAccessLevel : ulong
	{
		Invalid = 0
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser
	{
		public bool authenticated { get; set; }
	}
}
