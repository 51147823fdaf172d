using UnityEngine;

/*
 * Keeps an object (a player's name tag) turned towards a target, normally the local camera.
 */
public class BillboardObject : MonoBehaviour
{
	private Transform target;

	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
	}

	private void LateUpdate()
	{
		if (target != null && target.position != transform.position)
		{
			transform.rotation = Quaternion.LookRotation(transform.position - target.position);
		}
	}
}
