/*
 * Flickers a plain Light the way LightFlickering does, and also fades it with distance from the
 * local player's camera. The light is full strength up to fullIntensityDistance and zero at
 * zeroIntensityDistance. The camera transform is a static field shared by every instance; it is
 * cleared on menu navigation and looked up again afterwards, and Update does nothing until a
 * camera is found.
 */
using UnityEngine;

public class LightFlickeringNonSingularity : MonoBehaviour, SceneEventInterface
{
	[SerializeField]
	private float maxReduction;

	[SerializeField]
	private float maxIncrease;

	[SerializeField]
	private Interval_Float rateDamping;

	[SerializeField]
	private float strength;

	[SerializeField]
	private float overallMultiplier = 1f;

	[SerializeField]
	private int fullIntensityDistance = 15;

	[SerializeField]
	private int zeroIntensityDistance = 30;

	private static Transform mainCameraTransform;

	private Light m_light;

	private float baseIntensity;

	private float waitTimer;

	private float intensity;

	public void Start()
	{
		m_light = GetComponent<Light>();
		baseIntensity = m_light.intensity;
		waitTimer = rateDamping.GetRandomValue();
		intensity = Random.Range(baseIntensity - maxReduction, baseIntensity + maxIncrease);
		FindCamera();
	}

	private void Update()
	{
		if (!FindCamera())
		{
			return;
		}
		float num = Vector3.Distance(base.transform.position, mainCameraTransform.position);
		float num2 = 1f;
		if (num > (float)fullIntensityDistance)
		{
			// Linear fade example: with distances 15 and 30, a camera 20 away gives (20-15)/15 =
			// 0.33, so num2 is 0.67. At 30 or more, num2 is 0.
			float num3 = (num - (float)fullIntensityDistance) / (float)(zeroIntensityDistance - fullIntensityDistance);
			num2 = Mathf.Clamp(1f - num3, 0f, 1f);
		}
		float num4 = intensity * overallMultiplier * num2;
		m_light.intensity = Mathf.Lerp(m_light.intensity, num4, strength * Time.deltaTime);
		// Intensity is always written here, and the light is disabled once it falls to 0.01 or
		// lower.
		m_light.SetEnabledSafe(m_light.intensity > 0.01f);
		waitTimer -= Time.deltaTime;
		if (waitTimer <= 0f)
		{
			intensity = Random.Range(baseIntensity - maxReduction, baseIntensity + maxIncrease);
			waitTimer = rateDamping.GetRandomValue();
		}
	}

	public void OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.NavigatingMenus)
		{
			mainCameraTransform = null;
		}
	}

	private bool FindCamera()
	{
		if (mainCameraTransform != null)
		{
			return true;
		}
		Network_Player value = ComponentManager<Network_Player>.Value;
		if (value == null || value.CameraTransform == null)
		{
			return false;
		}
		mainCameraTransform = value.CameraTransform;
		return true;
	}
}
