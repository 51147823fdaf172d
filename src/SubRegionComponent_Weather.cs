using UnityEngine;

// The weather pool WeatherManager draws from while the player is in this subregion.
public class SubRegionComponent_Weather : MonoBehaviour
{
	public WeatherPoolType weatherPoolType;
}
