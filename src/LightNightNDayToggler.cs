/*
 * Switches a light on at night and off by day, using the Azure sky controller's hour. Intensity
 * ramps by lerpSpeed per second, stays between 0 and the starting intensity, and can be scaled by
 * distance to the player's camera. The night window, sky controller and camera are static, so they
 * are shared by all instances. The window comes from the bed manager's sleep and wake times when a
 * bed manager exists.
 */
using UnityEngine;
using UnityEngine.AzureSky;

public class LightNightNDayToggler : MonoBehaviour
{
	[SerializeField]
	private Light lightComponent;

	[SerializeField]
	private bool modifyIntesityByDistance;

	[SerializeField]
	private int fullIntensityDistance = 5;

	[SerializeField]
	private int zeroIntensityDistance = 8;

	[SerializeField]
	private float lerpSpeed = 0.25f;

	private static float nightTimeStart = 19.5f;

	private static float nightTimeEnd = 4.5f;

	private float originIntensity = 1f;

	private float distanceModifier;

	private static AzureSkyController skyController;

	private static Transform mainCameraTransform;

	public void OnValidate()
	{
		if (lightComponent == null)
		{
			lightComponent = GetComponent<Light>();
		}
	}

	public void Start()
	{
		if (skyController == null)
		{
			skyController = ComponentManager<AzureSkyController>.Value;
		}
		BedManager value = ComponentManager<BedManager>.Value;
		if ((bool)value)
		{
			// Night starts one hour before sleeping is allowed; for example, canSleepAfterTime 20
			// gives 19.
			nightTimeStart = value.canSleepAfterTime - 1f;
			nightTimeEnd = value.wakeUpTime;
		}
		originIntensity = lightComponent.intensity;
	}

	public void Update()
	{
		// Keeps polling until the sky controller exists; intensity does not change on those
		// frames.
		if (skyController == null)
		{
			skyController = ComponentManager<AzureSkyController>.Value;
			return;
		}
		if (IsValidForIllumination())
		{
			// Only raises intensity while it is below the origin value, and only lowers it while
			// it is above 0.
			if (lightComponent.intensity < originIntensity)
			{
				SetLightIntensity(originIntensity);
			}
		}
		else if (lightComponent.intensity > 0f)
		{
			SetLightIntensity(0f);
		}
	}

	private void SetLightIntensity(float targetValue)
	{
		if (mainCameraTransform == null)
		{
			// The frame that caches the camera changes no intensity.
			Network_Player value = ComponentManager<Network_Player>.Value;
			if ((bool)value)
			{
				mainCameraTransform = value.Camera.transform;
			}
		}
		else if (modifyIntesityByDistance)
		{
			float num = Vector3.Distance(base.transform.position, mainCameraTransform.position);
			if (num <= (float)fullIntensityDistance)
			{
				distanceModifier = 1f;
			}
			else
			{
				float num2 = (num - (float)fullIntensityDistance) / (float)(zeroIntensityDistance - fullIntensityDistance);
				distanceModifier = Mathf.Clamp(1f - num2, 0f, 1f);
			}
			// MoveTowards moves at most lerpSpeed per second, so 0.25 takes 4 seconds to go from 1
			// to 0. The target is scaled by distanceModifier, which works like the flicker fade
			// with distances 5 and 8.
			lightComponent.intensity = Mathf.Clamp(Mathf.MoveTowards(lightComponent.intensity, targetValue * distanceModifier, Time.deltaTime * lerpSpeed), 0f, originIntensity);
		}
		else
		{
			lightComponent.intensity = Mathf.Clamp(Mathf.MoveTowards(lightComponent.intensity, targetValue, Time.deltaTime * lerpSpeed), 0f, originIntensity);
		}
	}

	protected virtual bool IsValidForIllumination()
	{
		// The night window wraps past midnight. With 19.5 and 4.5, hours 22 and 3 count as night,
		// but 12 does not.
		if (skyController.timeOfDay.hour > nightTimeStart || skyController.timeOfDay.hour < nightTimeEnd)
		{
			return true;
		}
		return false;
	}
}
