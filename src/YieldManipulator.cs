/*
 * Maps a crave value through an animation curve to a yield factor, with GetValue clamping both the
 * input and the curve's output to 0..1.
 */
using System;
using UnityEngine;

[Serializable]
public class YieldManipulator
{
	public float baseYield;

	[SerializeField]
	private AnimationCurve curve;

	[Range(0f, 1f)]
	[Tooltip("How hungry/thirsty are you?, 0 = Could eat a horse, 1 = I'm full")]
	public float cravePercent;

	[Space(20f)]
	public float finalYield;

	public float GetValue(float craveNormal)
	{
		craveNormal = Mathf.Clamp(craveNormal, 0f, 1f);
		float curveRes = curve.Evaluate(craveNormal);
		float result = Mathf.Clamp(curveRes, 0f, 1f);
		return result;
	}
}
