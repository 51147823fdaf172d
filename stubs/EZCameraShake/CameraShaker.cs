// Stand-in for EZ Camera Shake's CameraShaker and CameraShakeInstance (namespace EZCameraShake;
// CameraUtilities of the same package is in src/). The shaker keeps the shakes it is given and
// fades each in and out over its times, dropping it when it has faded out; the camera is not moved.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	public class CameraShakeInstance
	{
		public float Magnitude;
		public float Roughness;
		public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
		public Vector3 RotationInfluence = new Vector3(1f, 1f, 1f);
		public bool DeleteOnInactive = true;

		private readonly float fadeInDuration;
		private readonly float fadeOutDuration;
		private float fade;
		private bool fadingIn;

		public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			Magnitude = magnitude;
			Roughness = roughness;
			fadeInDuration = fadeInTime;
			fadeOutDuration = fadeOutTime;
			fadingIn = fadeInTime > 0f;
			fade = fadingIn ? 0f : 1f;
		}

		// How far faded in, 0 to 1.
		public float NormalizedFadeTime
		{
			get { return fade; }
		}

		public bool IsActive
		{
			get { return fadingIn || fade > 0f; }
		}

		internal void Tick(float deltaTime)
		{
			if (fadingIn)
			{
				fade = Mathf.Clamp01(fade + deltaTime / fadeInDuration);
				fadingIn = fade < 1f;
			}
			else
			{
				fade = fadeOutDuration > 0f ? Mathf.Clamp01(fade - deltaTime / fadeOutDuration) : 0f;
			}
		}
	}

	public class CameraShaker : MonoBehaviour
	{
		public static CameraShaker Instance;

		private readonly List<CameraShakeInstance> cameraShakeInstances = new List<CameraShakeInstance>();

		public List<CameraShakeInstance> ShakeInstances
		{
			get { return new List<CameraShakeInstance>(cameraShakeInstances); }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void Update()
		{
			for (int i = cameraShakeInstances.Count - 1; i >= 0; i--)
			{
				CameraShakeInstance shake = cameraShakeInstances[i];
				shake.Tick(Time.deltaTime);
				if (!shake.IsActive && shake.DeleteOnInactive)
				{
					cameraShakeInstances.RemoveAt(i);
				}
			}
		}

		public CameraShakeInstance Shake(CameraShakeInstance shake)
		{
			cameraShakeInstances.Add(shake);
			return shake;
		}
	}
}
