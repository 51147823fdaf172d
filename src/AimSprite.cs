/// <summary>
/// Crosshair sprite choices, numbered from Default (0) through Choppable (6) in declaration order.
/// </summary>
public enum AimSprite
{
	Default,
	Mineable,
	Shovelable,
	Shearable,
	Bucketable,
	Macheteable,
	Choppable
}
