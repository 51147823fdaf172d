/*
 * Drives a light's intensity from an animation curve while an affector plays, then restores the
 * light or fades it out. PlayAffector snapshots the light's original range, intensity and enabled
 * state into LightData, enables the light and selects the curve data, which Update then applies
 * each frame. StopAffectors restores the snapshot at once, while the soft variants run LightData
 * coroutines and first cancel any restore or fade already running, so two coroutines never adjust
 * the light together. Each stop clears currentPlaying first so that Update stops overwriting the
 * intensity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentLightAffector : MonoBehaviour
{
	[System.Serializable]
	public class LightAffectorData
	{
		public AnimationCurve lightingCurve;
		public AffectorID ID;
	}

	public enum AffectorID
	{
		ElectricityWater
	}

	public Light targetLight;

	public List<LightAffectorData> affectorData = new List<LightAffectorData>();
	[SerializeField]
	private float intensityAmplitude = 5f;
	
	[SerializeField]
	MeshRenderer lightCone;

	[SerializeField]
	private bool playAtStart;

	[SerializeField]
	private bool playOnEnable;

	/// <summary>
	/// Null while idle; Update only animates while this is set.
	/// </summary>
	private LightAffectorData currentPlaying;

	private Network_Player localPlayer;

	/// <summary>
	/// LightData that represents original light values
	/// </summary>
	LightData originLightData;
	/// <summary>
	/// The snapshot is taken on first access if Start or PlayAffector haven't already captured it.
	/// </summary>
	LightData OriginLightData
	{
		get
		{
			if (originLightData == null)
			{
				originLightData = new LightData(targetLight);
			}
			return originLightData;
		}
		set => originLightData = value;
	}

	private Coroutine softLightRestore = null;
	private Coroutine softTurnOff = null;

	public void Start()
	{
		localPlayer = ComponentManager<Network_Player>.Value;

		if (targetLight == null)
		{
			Debug.LogError("light is not assigned in environmentlightaffector, this is not currently valid.");
			return;
	    }

		if (originLightData == null)
			OriginLightData = new LightData(targetLight);
		if (playAtStart)
		{
			PlayAffector(AffectorID.ElectricityWater);
		}
    }

	public void Update()
	{
		if (currentPlaying != null)
		{
			HandleAffector(currentPlaying);
		}
    } 

	void OnEnable()
	{
		if (playOnEnable)
		{
			PlayAffector(AffectorID.ElectricityWater);

			// With playOnEnable the effect plays for one second, after which InvokeStop restores
			// the snapshot.
			Invoke("InvokeStop", 1f);
		}
	}

	void InvokeStop()
	{
        StopAffectors();
    }

	/// <summary>
	/// PingPong makes the curve time run from 0 to 1 and back, one second each way. At Time.time
	/// 1.25 the curve is read at 0.75, and a curve value of 0.4 gives an intensity of 0.4 × 5 = 2.
	/// The cone renderer is hidden whenever the intensity is 0.
	/// </summary>
	public void HandleAffector(LightAffectorData current)
	{
		//modify intensity
	    float evaluationTime = Mathf.PingPong(Time.time, 1);
		float evaluation = current.lightingCurve.Evaluate(evaluationTime);
        targetLight.intensity = evaluation * intensityAmplitude;  
		if(lightCone != null)
		  lightCone.enabled = targetLight.intensity > 0;
    }

	public void PlayAffector(AffectorID id)
	{
		if (originLightData == null && targetLight != null)
			OriginLightData = new LightData(targetLight);
		// If no entry matches id, currentPlaying becomes null and the light stays enabled but
		// isn't animated.
		targetLight.SetEnabledSafe(true);
		currentPlaying = GetAffectorData(id);
	}

	public void StopAffectors()
	{
		currentPlaying = null;
		OriginLightData.RestoreLight(targetLight);
    }

	public void StopAffectorsSoft(float time)
	{
		currentPlaying = null;
		if (softLightRestore != null)
		{
			StopCoroutine(softLightRestore);
		}
		if (softTurnOff != null)
		{
			StopCoroutine(softTurnOff);
			softTurnOff = null;
		}
		softLightRestore = StartCoroutine(OriginLightData.RestoreLightSoft(targetLight, time));
    }

	public void TurnOffAffectorsSoft(float time)
	{
		currentPlaying = null;
		if (softTurnOff != null)
		{
			StopCoroutine(softTurnOff);
		}
		if (softLightRestore != null)
		{
			StopCoroutine(softLightRestore);
			softLightRestore = null;
		}


		//NON SOFT SHUTDOWN
		if (!gameObject.activeInHierarchy)
		{
			OriginLightData.TurnOffLightHard(targetLight, time);
			return;
		}
		
		softTurnOff = StartCoroutine(OriginLightData.TurnOffLightSoft(targetLight, time));
    }

	public LightAffectorData GetAffectorData(AffectorID id)
	{
		foreach (LightAffectorData data in affectorData)
		{
			// The first non-null entry with a matching ID wins; null is returned if there is none.
			if(data != null && data.ID == id)
            {
				return data;
            }
        }

		return null;
	}

	/// <summary>
	/// Holds light data that represents the original light's values.
	/// </summary>
	class LightData
	{
		protected float range;
		protected float intensity;
		protected bool enabled;

		protected internal LightData(Light light)
		{
			range = light.range;
			intensity = light.intensity;
			enabled = light.enabled;
		}

		public void RestoreLight(Light light)
		{
			if (light == null)
				return;

			light.range = range;
			light.intensity = intensity;
			light.enabled = enabled;
		}

		public IEnumerator RestoreLightSoft(Light light, float time)
		{
			// Applies the original enabled state up front, then lerps range and intensity from
			// their current values over time seconds.
			light.enabled = enabled;
			float startRange = light.range;
			float startIntensity = light.intensity;
			float elapsed = 0f;
			// The loop ends early once both values have reached the originals, and a time of 0
			// skips it; in every case the values are then snapped to the originals.
			while(elapsed < time && (light.range < range || light.intensity < intensity))
			{
				elapsed += Time.deltaTime;
				float t = Mathf.Clamp01(elapsed / time);
				light.range = Mathf.Lerp(startRange, range, t);
				light.intensity = Mathf.Lerp(startIntensity, intensity, t);
				yield return new WaitForEndOfFrame();
			}

			light.range = range;
			light.intensity = intensity;
		}

		public IEnumerator TurnOffLightSoft(Light light, float time)
		{
			float startRange = light.range;
			float startIntensity = light.intensity;
			float elapsed = 0f;
			// With time 2 and a start intensity of 4, the intensity is about 2 after one second;
			// afterwards the light is zeroed and disabled.
			while(elapsed < time && (light.range > 0 || light.intensity > 0))
			{
				elapsed += Time.deltaTime;
				float t = Mathf.Clamp01(elapsed / time);
				light.range = Mathf.Lerp(startRange, 0, t);
				light.intensity = Mathf.Lerp(startIntensity, 0, t);
				yield return new WaitForEndOfFrame();
		    }
			
			light.range = 0f;
			light.intensity = 0f;
			light.enabled = false;
		}

		public void TurnOffLightHard(Light light, float time)
		{
			// Reaches the same end state as TurnOffLightSoft, without a fade.
			light.range = 0f;
			light.intensity = 0f;
			light.enabled = false;
		}
	}
}
