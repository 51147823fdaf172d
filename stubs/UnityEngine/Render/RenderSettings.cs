// Stand-in for UnityEngine.RenderSettings and QualitySettings with their enums: scene lighting and
// quality values are held for src/ to read back.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public enum ShadowQuality
	{
		Disable,
		HardOnly,
		All
	}

	public enum ShadowResolution
	{
		Low,
		Medium,
		High,
		VeryHigh
	}

	public sealed class RenderSettings : Object
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
		public static float ambientIntensity { get; set; } = 1f;
		public static Material skybox { get; set; }
		public static Light sun { get; set; }
		public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
		public static float reflectionIntensity { get; set; } = 1f;
		public static Texture customReflection { get; set; }
	}

	public sealed class QualitySettings : Object
	{
		static int level = 5;

		public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int vSyncCount { get; set; } = 1;
		public static int masterTextureLimit { get; set; }
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static int shadowCascades { get; set; } = 4;
		public static float shadowDistance { get; set; } = 150f;
		public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			// Only the index is stored, and applyExpensiveChanges is ignored. vSyncCount, shadows
			// and the other values keep their own values, unlike Unity, where each quality level
			// brings its own settings.
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}
}
