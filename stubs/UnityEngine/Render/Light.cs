// Stand-in for UnityEngine.Light, Projector, ReflectionProbe and LODGroup/LOD: they hold their settings
// and light, project or render nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum LightType
	{
		Spot,
		Directional,
		Point,
		Area
	}

	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public float bounceIntensity { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
	}

	public class Projector : Behaviour
	{
		public Material material { get; set; }
	}

	public class ReflectionProbe : Behaviour
	{
		int nextRenderId = 1;

		public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public int resolution { get; set; } = 128;

		// Nothing renders, so each render is finished as soon as it is asked for; ids count up from 1.
		public int RenderProbe()
		{
			return RenderProbe(null);
		}

		public int RenderProbe(RenderTexture targetTexture)
		{
			return nextRenderId++;
		}

		public bool IsFinishedRendering(int renderId)
		{
			return true;
		}

		public static bool BlendCubemap(Texture src, Texture dst, float blend, RenderTexture target)
		{
			// Blends nothing and always returns true; Unity writes the blended cubemap into
			// target.
			return true;
		}
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public float fadeTransitionWidth;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
			fadeTransitionWidth = 0f;
		}
	}

	public class LODGroup : Component
	{
		LOD[] lods = new LOD[0];

		public bool enabled { get; set; } = true;

		public int lodCount
		{
			get { return lods.Length; }
		}

		public void SetLODs(LOD[] newLods)
		{
			lods = (LOD[])newLods.Clone();
		}
	}
}
