// Stand-in for Azure[Sky] Dynamic Skybox (namespace UnityEngine.AzureSky): AzureSkyController with
// its time of day, sky profiles, weather profile list and AzureSkyFogScattering. Nothing is drawn:
// the controller keeps the time of day (moving it on by the day cycle, as Azure does), the day
// profile and the weather profile it is given, and reads sky colours from the profile's gradients
// at the time of day.
using System;
using System.Collections.Generic;

namespace UnityEngine.AzureSky
{
	[Serializable]
	public class AzureTimeOfDay
	{
		// Hour of the day, 0 to 24.
		public float hour = 6.5f;
		// Real minutes a whole day takes; 0 holds the time still.
		public float dayCycle = 30f;
		public float latitude;
		public float longitude;

		public void GotoTime(float hour)
		{
			this.hour = Mathf.Repeat(hour, 24f);
		}
	}

	[Serializable]
	public class AzureLightingSettings
	{
		public Gradient ambientSkyGradientColor = new Gradient();
		public int ambientSkyGradientColorIndex;
		public Gradient equatorGradientColor = new Gradient();
		public int equatorGradientColorIndex;
		public Gradient groundGradientColor = new Gradient();
		public int groundGradientColorIndex;
	}

	public class AzureSkyProfile : ScriptableObject
	{
		public AzureLightingSettings lighting = new AzureLightingSettings();
	}

	[Serializable]
	public class WeatherProfile
	{
		public AzureSkyProfile Profile;
		public float TransitionTime;
	}

	public class AzureSkyController : MonoBehaviour
	{
		public AzureTimeOfDay timeOfDay = new AzureTimeOfDay();
		public Light m_lightComponent;
		public AzureSkyProfile currentDayProfile;
		public AzureSkyProfile currentWeatherProfile;
		public float weatherTransitionTime;
		public List<WeatherProfile> weatherProfileList = new List<WeatherProfile>();
		public float reflectionIntensity = 1f;

		// Where the gradients are read: the time of day as 0 to 1.
		public float TimelineGradientTime
		{
			get { return timeOfDay.hour / 24f; }
		}

		private void Awake()
		{
			if (currentDayProfile == null)
			{
				currentDayProfile = ScriptableObject.CreateInstance<AzureSkyProfile>();
			}
		}

		private void Update()
		{
			if (timeOfDay.dayCycle > 0f)
			{
				timeOfDay.GotoTime(timeOfDay.hour + Time.deltaTime * 24f / (timeOfDay.dayCycle * 60f));
			}
		}

		// Every gradient mode (index) is read on the timeline, as no sun or moon is simulated.
		public Color GetGradientValue(Gradient gradient, int index)
		{
			return gradient.Evaluate(TimelineGradientTime);
		}

		public void SetNewWeatherProfile(AzureSkyProfile profile, float transitionTime)
		{
			currentWeatherProfile = profile;
			weatherTransitionTime = transitionTime;
		}
	}

	public class AzureSkyFogScattering : MonoBehaviour
	{
	}
}
