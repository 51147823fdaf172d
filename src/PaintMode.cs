/*
 * How the paint brush picks the side of a block to paint: from the camera position or from the
 * block's local normal.
 */
public enum PaintMode
{
	CameraPosition,
	LocalNormal
}
