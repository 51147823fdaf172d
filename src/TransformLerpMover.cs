using UnityEngine;

/*
 * Eases its object towards a target transform each frame; the shark removes it when it takes over
 * its own movement.
 */
public class TransformLerpMover : MonoBehaviour
{
	public Transform target;
	public float lerpSpeed = 5f;

	private void Update()
	{
		if (target == null)
		{
			return;
		}
		float t = Mathf.Clamp01(lerpSpeed * Time.deltaTime);
		transform.position = Vector3.Lerp(transform.position, target.position, t);
		transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, t);
	}
}
