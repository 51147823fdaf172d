// Stand-in for UnityEngine.Application: paths from settings (UNITY_PERSISTENT_DATA_PATH,
// UNITY_STREAMING_ASSETS_PATH), play state, Quit (recorded for the host) and the log event.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static bool quitRequested;
		internal static bool quitDone;

		public static event Action quitting;

		public static event LogCallback logMessageReceived;

		static string Folder(string variable, string fallback)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path))
			{
				path = Path.Combine(Directory.GetCurrentDirectory(), fallback);
			}
			path = Path.GetFullPath(path);
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		public static string persistentDataPath
		{
			get { return Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); }
		}

		public static string streamingAssetsPath
		{
			get { return Folder("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); }
		}

		public static string dataPath
		{
			get { return Directory.GetCurrentDirectory().Replace('\\', '/'); }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string version { get; set; } = "1.0";

		public static RuntimePlatform platform
		{
			// This is fixed whatever the host system is, unlike Unity, which reports the platform
			// it runs on.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static void Quit()
		{
			quitRequested = true;
		}

		/// <summary>
		/// The exit code is ignored here, while Unity passes it on as the process exit code.
		/// </summary>
		public static void Quit(int exitCode)
		{
			Quit();
		}

		/// <summary>
		/// This only logs the link and opens nothing, unlike Unity, which hands it to the system's
		/// default handler.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static void Reset()
		{
			quitRequested = false;
			quitDone = false;
			quitting = null;
		}

		internal static void RaiseQuitting()
		{
			quitting?.Invoke();
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}
}
