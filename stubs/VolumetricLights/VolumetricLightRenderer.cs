// Stand-in for the Volumetric Lights plug-in's VolumetricLightRenderer (global namespace, as src/
// names it): the camera component that renders light shafts. Nothing is rendered; it keeps its
// resolution setting.
using UnityEngine;

public class VolumetricLightRenderer : MonoBehaviour
{
	public enum VolumtericResolution
	{
		Full,
		Half,
		Quarter
	}

	public VolumtericResolution Resolution = VolumtericResolution.Half;
}
