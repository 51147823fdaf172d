/// <summary>
/// Pairs a weather pool type with the randomizer that holds its weathers.
/// </summary>
[System.Serializable]
public class WeatherPool
{
    public WeatherPoolType poolType;
    public Randomizer randomizer;
}
