// Stand-in for the legacy Post Processing Stack (UnityEngine.PostProcessing): a profile asset holding
// each effect's enabled flag and the settings src/ reads and writes; nothing is drawn.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
		public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
		public AntialiasingModel antialiasing = new AntialiasingModel();
		public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
		public ColorGradingModel colorGrading = new ColorGradingModel();
		public VignetteModel vignette = new VignetteModel();
	}

	public abstract class PostProcessingModel
	{
		public bool enabled { get; set; }
	}

	/// <summary>
	/// Only the enabled flag is kept for ambient occlusion and antialiasing; the real models also
	/// carry a settings struct.
	/// </summary>
	public class AmbientOcclusionModel : PostProcessingModel
	{
	}

	public class AntialiasingModel : PostProcessingModel
	{
	}

	public class ChromaticAberrationModel : PostProcessingModel
	{
		public struct Settings
		{
			public float intensity;
		}

		public Settings settings { get; set; } = new Settings { intensity = 0.1f };
	}

	public class ColorGradingModel : PostProcessingModel
	{
		public struct BasicSettings
		{
			public float postExposure;
			public float saturation;
			public float contrast;
		}

		public struct Settings
		{
			public BasicSettings basic;
		}

		public Settings settings { get; set; } = new Settings { basic = new BasicSettings { saturation = 1f, contrast = 1f } };
	}

	public class VignetteModel : PostProcessingModel
	{
		public struct Settings
		{
			public Color color;
			public float intensity;
			public float smoothness;
		}

		public Settings settings { get; set; } = new Settings { color = new Color(0f, 0f, 0f, 1f), intensity = 0.45f, smoothness = 0.2f };
	}
}
