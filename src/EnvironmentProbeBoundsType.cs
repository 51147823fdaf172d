/// <summary>
/// Five probe bounds shapes, from Sphere (0) through Hemisphere (4).
/// </summary>
public enum EnvironmentProbeBoundsType
{
	Sphere,
	Cylinder,
	Box,
	Collider,
	Hemisphere
}
