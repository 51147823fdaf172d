using UnityEngine;

/*
 * A laser (the laser challenge): while casting, it shoots a ray from this transform forward each
 * frame, bounces it off whatever is on the reflective layers, draws the path with the line renderer
 * and hits the LaserChallenge_Target the beam ends on. The lever switches it on (SetCastingActive).
 */
public class ReflectiveRaycast : MonoBehaviour
{
	[SerializeField] private LineRenderer lineRenderer;
	[SerializeField] private LayerMask hitMask;
	[SerializeField] private LayerMask reflectMask;
	[SerializeField] private int maxReflections = 10;
	[SerializeField] private float maxDistance = 100f;

	private bool isCasting;

	private void Awake()
	{
		if (lineRenderer != null)
		{
			lineRenderer.enabled = isCasting;
		}
	}

	public void SetCastingActive(bool active)
	{
		isCasting = active;
		if (lineRenderer != null)
		{
			lineRenderer.enabled = active;
		}
	}

	private void Update()
	{
		if (!isCasting)
		{
			return;
		}
		Vector3[] points = new Vector3[maxReflections + 2];
		int pointCount = 1;
		points[0] = transform.position;
		Ray ray = new Ray(transform.position, transform.forward);
		for (int i = 0; i <= maxReflections; i++)
		{
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit, maxDistance, hitMask | reflectMask))
			{
				points[pointCount++] = ray.origin + ray.direction * maxDistance;
				break;
			}
			points[pointCount++] = hit.point;
			if ((reflectMask.value & (1 << hit.collider.gameObject.layer)) == 0)
			{
				LaserChallenge_Target target = hit.collider.GetComponentInParent<LaserChallenge_Target>();
				if (target != null)
				{
					target.HitWithLaser();
				}
				break;
			}
			ray = new Ray(hit.point, Vector3.Reflect(ray.direction, hit.normal));
		}
		if (lineRenderer != null)
		{
			lineRenderer.positionCount = pointCount;
			for (int i = 0; i < pointCount; i++)
			{
				lineRenderer.SetPosition(i, points[i]);
			}
		}
	}
}
