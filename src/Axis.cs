/// <summary>
/// The three axes, their negatives NX, NY and NZ, plus All and None.
/// </summary>
public enum Axis
{
	X,
	Y,
	Z,
	NX,
	NY,
	NZ,
	All,
	None
}
