/// <summary>
/// Three antenna light states declared on one line: Off, Green and Red.
/// </summary>
public enum AntennaLightState { Off, Green, Red }
