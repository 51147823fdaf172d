using EZCameraShake;
using UnityEngine;

/*
 * A camera shake set up as an asset; each use gets a new shake instance from it.
 */
[CreateAssetMenu(fileName = "CameraShaker", menuName = "Camera Shaker")]
public class SO_CameraShaker : ScriptableObject
{
	public float magnitude = 1f;
	public float roughness = 1f;
	public float fadeInTime = 0.1f;
	public float fadeOutTime = 0.5f;

	public CameraShakeInstance ShakerInstance
	{
		get { return new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime); }
	}
}
