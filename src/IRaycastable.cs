/// <summary>
/// OnIsRayed, OnRayEnter and OnRayExit callbacks for objects hit by rays.
/// </summary>
public interface IRaycastable
{
	void OnIsRayed();

	void OnRayEnter();

	void OnRayExit();
}
