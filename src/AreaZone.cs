using UnityEngine;

/*
 * A box-shaped area in the transform's space (center and size, scaled with the transform). Other
 * scripts ask how deep a point lies in it: 1 at the center, 0 on the edge, below 0 outside.
 */
public class AreaZone : MonoBehaviour
{
	[SerializeField] private Vector3 center;
	[SerializeField] private Vector3 size = new Vector3(10f, 10f, 10f);

	public float GetNormalizedDistanceToPoint(Vector3 point)
	{
		Vector3 local = transform.InverseTransformPoint(point) - center;
		float x = Mathf.Abs(local.x) / (size.x * 0.5f);
		float y = Mathf.Abs(local.y) / (size.y * 0.5f);
		float z = Mathf.Abs(local.z) / (size.z * 0.5f);
		return 1f - Mathf.Max(x, Mathf.Max(y, z));
	}

	public Vector3 GetCenterOfArea()
	{
		return transform.TransformPoint(center);
	}

	public Vector3 GetTopCenterOfArea()
	{
		return transform.TransformPoint(center + Vector3.up * size.y * 0.5f);
	}
}
