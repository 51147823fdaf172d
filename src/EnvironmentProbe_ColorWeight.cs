/*
 * Holds a probe's sky, equator and ground colors and its two reflection modifiers, all fixed at
 * construction, and hands them out multiplied by one weight, singly or packed together as an
 * EnvironmentProbe_ColorGroup.
 */
using UnityEngine;

// One environment probe's ambient colors and reflection modifiers with the weight they blend by.
public class EnvironmentProbe_ColorWeight
{
	private Color skyColor;
	private Color equatorColor;
	private Color groundColor;
	private float reflectionModifier;
	private float reflectionModifierNone;
	private float weight;

	/// <summary>
	/// Color times float scales all four channels, alpha included: weight 0.5 turns (1, 0.8, 0.6,
	/// 1) into (0.5, 0.4, 0.3, 0.5).
	/// </summary>
	public Color SkyColorWeighted { get { return skyColor * weight; } }
	public Color EquatorColorWeighted { get { return equatorColor * weight; } }
	public Color GroundColorWeighted { get { return groundColor * weight; } }
	public float ReflectionModifierWeighted { get { return reflectionModifier * weight; } }
	public float ReflectionModifierNoneWeighted { get { return reflectionModifierNone * weight; } }

	/// <summary>
	/// A new group is built on every read from the five weighted getters.
	/// </summary>
	public EnvironmentProbe_ColorGroup ColorGroupWeighted
	{
		get { return new EnvironmentProbe_ColorGroup(SkyColorWeighted, EquatorColorWeighted, GroundColorWeighted, ReflectionModifierWeighted, ReflectionModifierNoneWeighted); }
	}

	public EnvironmentProbe_ColorWeight(Color skyColor, Color equatorColor, Color groundColor, float reflectionModifier, float reflectionModifierNone, float weight)
	{
		this.skyColor = skyColor;
		this.equatorColor = equatorColor;
		this.groundColor = groundColor;
		this.reflectionModifier = reflectionModifier;
		this.reflectionModifierNone = reflectionModifierNone;
		this.weight = weight;
	}
}
