using System;
using UnityEngine;

/*
 * Ambient light of a subregion for SkyManager: either custom colors over the day (gradients read
 * at the sky timeline time, 0 to 1) or the sky's colors scaled by ambientModifier, plus the
 * reflection multipliers and the particle light level inside.
 */
public class SubregionComponent_EnvironmentProbe : MonoBehaviour
{
	[Serializable]
	public class ProbeSettings
	{
		public bool customAmbientColors;
		public Gradient skyColor = new Gradient();
		public Gradient equatorColor = new Gradient();
		public Gradient groundColor = new Gradient();
		public float ambientModifier = 1f;
		public float reflectionMultiplier = 1f;
		public float reflectionMultiplierNone = 1f;
		public float particleIntensityModifier = 1f;
	}

	public ProbeSettings probeSettings = new ProbeSettings();

	public Color GetSkyColor(float time)
	{
		return probeSettings.skyColor.Evaluate(time);
	}

	public Color GetEquatorColor(float time)
	{
		return probeSettings.equatorColor.Evaluate(time);
	}

	public Color GetGroundColor(float time)
	{
		return probeSettings.groundColor.Evaluate(time);
	}
}
