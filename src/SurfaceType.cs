/// <summary>
/// Side of a build quad, relative to the quad's own transform.
/// </summary>
public enum SurfaceType
{
	None,
	All,
	Front,
	Back,
	Left,
	Right,
	Top,
	Bottom
}
