/*
 * Weather asset bundling a weather type, a duration range, and water and sky profiles with their
 * transition times.
 */
using UltimateWater;
using UnityEngine;
using UnityEngine.AzureSky;

[CreateAssetMenu(fileName = "Weather", menuName = "Raft/Miscellaneous/Weather")]
public class SO_Weather : ScriptableObject
{
	public float GetRandomDuration
	{
		get
		{
			// The drawn value is multiplied by 60, so 5 becomes 300.
			return this.weatherDuration.GetRandomValue() * 60f;
		}
	}

	public float GreatestTransitionTime
	{
		get
		{
			// Takes the longer transition, so sky 10 and water 4 give 10.
			return Mathf.Max(this.skyTransitionDuration, this.waterTransitionDuration);
		}
	}

	public UniqueWeatherType uniqueWeatherType;

	[SerializeField]
	private Interval_Float weatherDuration;

	public WaterProfile waterProfile;

	public float waterTransitionDuration;

	public AzureSkyProfile skyProfile;

	public float skyTransitionDuration;
}
