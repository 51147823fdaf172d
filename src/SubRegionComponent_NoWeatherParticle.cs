using UnityEngine;

// Marks a subregion where weather particles are stopped (WeatherManager.IsInNoWeatherParticleRegion).
public class SubRegionComponent_NoWeatherParticle : MonoBehaviour
{
}
