/*
 * Network message that carries a weather change as the integer value of its unique weather type,
 * together with whether the change should skip its transitions.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking.Types;

[System.Serializable]
public class Message_WeatherManager_SetWeather : Message_NetworkBehaviour
{
    public int weatherIndex;
    public bool instant;
    public Message_WeatherManager_SetWeather(Messages type, MonoBehaviour_Network behaviour, Weather weather, bool instant) : base(type, behaviour)
    {
        this.weatherIndex = (int)weather.so_weather.uniqueWeatherType;
        this.instant = instant;
    }
}
