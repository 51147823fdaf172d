// Stand-in for the UnityEngine.Rendering enums that src/ names (shadow casting, mesh index format,
// reflection and ambient modes, texture dimension).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}

	public enum IndexFormat
	{
		UInt16,
		UInt32
	}

	public enum AmbientMode
	{
		Skybox = 0,
		Trilight = 1,
		Flat = 3,
		Custom = 4
	}

	public enum DefaultReflectionMode
	{
		Skybox,
		Custom
	}

	public enum ReflectionProbeMode
	{
		Baked,
		Realtime,
		Custom
	}

	public enum ReflectionProbeClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	public enum TextureDimension
	{
		Unknown = -1,
		None = 0,
		Any = 1,
		Tex2D = 2,
		Tex3D = 3,
		Cube = 4,
		Tex2DArray = 5,
		CubeArray = 6
	}
}
