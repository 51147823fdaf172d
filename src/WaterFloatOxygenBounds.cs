using UnityEngine;

/// <summary>
/// A water floater that knows when it is inside an air pocket (OxygenRegion): there it floats up
/// to the pocket's surface instead of the sea's.
/// </summary>
public class WaterFloatOxygenBounds : WaterFloatDravelin2
{
	[HideInInspector]
	public OxygenRegion oxygenRegionComponent;

	public bool HasOxygenRegion => oxygenRegionComponent != null;

	protected override void LateUpdate()
	{
		oxygenRegionComponent = OxygenRegion.GetRegionAtPoint(transform.position);
		base.LateUpdate();
	}

	protected override void SetToSurface()
	{
		if (!HasOxygenRegion)
		{
			base.SetToSurface();
			return;
		}
		Vector3 surface = transform.position;
		surface.y = oxygenRegionComponent.SurfacePointY + surfaceOffset;
		if (setToSurface)
		{
			transform.position = Vector3.Lerp(transform.position, surface, Time.deltaTime * lerpSpeed);
		}
		initialPosition = transform.position;
		previousPosition = surface;
	}
}
