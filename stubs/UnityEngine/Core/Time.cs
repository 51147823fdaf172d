// Stand-in for UnityEngine.Time: simulated clock that advances by a fixed step per frame of the player loop.
namespace UnityEngine
{
	public static class Time
	{
		internal static double timeValue;
		internal static double unscaledTimeValue;
		internal static double fixedTimeValue;
		internal static double levelLoadTime;
		internal static int frameCountValue;
		internal static bool inFixedStep;
		// Real seconds that one frame stands for (Host.FrameSeconds).
		internal static float frameStep = 0.02f;
		static float timeScaleValue = 1f;

		public static float time
		{
			get { return (float)(inFixedStep ? fixedTimeValue : timeValue); }
		}

		public static double timeAsDouble
		{
			get { return inFixedStep ? fixedTimeValue : timeValue; }
		}

		public static float deltaTime
		{
			// A fixed step times timeScale, not the measured time of the last frame that Unity
			// gives.
			get { return inFixedStep ? fixedDeltaTime : frameStep * timeScaleValue; }
		}

		public static float unscaledDeltaTime
		{
			get { return frameStep; }
		}

		public static float smoothDeltaTime
		{
			// The same as deltaTime here; Unity smooths it over recent frames.
			get { return deltaTime; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float fixedUnscaledDeltaTime
		{
			get { return fixedDeltaTime; }
		}

		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		public static float timeScale
		{
			get { return timeScaleValue; }
			set { timeScaleValue = value < 0f ? 0f : value; }
		}

		public static float unscaledTime
		{
			get { return (float)unscaledTimeValue; }
		}

		public static float realtimeSinceStartup
		{
			// Simulated: it grows by one frame step on each BeginFrame, not with wall-clock time
			// as in Unity.
			get { return (float)unscaledTimeValue; }
		}

		public static float fixedTime
		{
			get { return (float)fixedTimeValue; }
		}

		public static int frameCount
		{
			get { return frameCountValue; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(timeValue - levelLoadTime); }
		}

		internal static void BeginFrame()
		{
			frameCountValue++;
			timeValue += frameStep * timeScaleValue;
			unscaledTimeValue += frameStep;
		}

		internal static void Reset()
		{
			timeValue = 0;
			unscaledTimeValue = 0;
			fixedTimeValue = 0;
			levelLoadTime = 0;
			frameCountValue = 0;
			inFixedStep = false;
			timeScaleValue = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
