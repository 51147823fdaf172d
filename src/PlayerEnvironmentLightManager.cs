/*
 * Each frame, sets the sky light's culling mask according to whether a custom environment light is
 * active, and fades a point light in or out when that state changes. Each change restarts the fade
 * from the light's current intensity, so a reversal partway through carries on smoothly.
 */
using UnityEngine;
using UnityEngine.AzureSky;
using System.Collections;

public class PlayerEnvironmentLightManager : MonoBehaviour
{
	public Light pointLight;
	[SerializeField]
	private float lerpTime = 1f;
	[SerializeField]
	private float pointLightIntensity = 1f;
	private AzureSkyController skyController;
	public LayerMask defaultSkyCullMask;
	public LayerMask environmentSkyCullMask;
	private bool lastFrameUsingCustomEnvironmentLight;

	private void Start()
	{
		skyController = ComponentManager<AzureSkyController>.Value;
	}

	private void Update()
	{
		bool usingCustomEnvironmentLight = SkyManager.UsingCustomEnvironmentLight;
		if(usingCustomEnvironmentLight)
		{
			skyController.m_lightComponent.cullingMask = environmentSkyCullMask;
		}
		else
		{
			skyController.m_lightComponent.cullingMask = defaultSkyCullMask;
		}
		// Only on the frame of a change is the old fade stopped and a new one started.
		if(lastFrameUsingCustomEnvironmentLight != usingCustomEnvironmentLight)
		{
			StopAllCoroutines();
			StartCoroutine(LerpLights(usingCustomEnvironmentLight));
		}
		lastFrameUsingCustomEnvironmentLight = usingCustomEnvironmentLight;
	}

	private IEnumerator LerpLights(bool inCustomLightZone)
	{
		float startTime = Time.time;
		float pointLightStartIntensity = pointLight.intensity;
		float pointLightEndIntensity = inCustomLightZone ? pointLightIntensity : 0f;
		float normalizedTime = 0f;
		while (normalizedTime < 1f)
		{
			// With lerpTime 1, half a second in gives the midpoint between the start and end
			// intensities.
			normalizedTime = Mathf.Clamp01((Time.time - startTime) / lerpTime);
			pointLight.intensity = Mathf.Lerp(pointLightStartIntensity, pointLightEndIntensity, normalizedTime);
			// The light is switched off once it has faded to 0.
			pointLight.SetEnabledSafe(pointLight.intensity > 0f);
			yield return null;
		}
	}
}
