/*
 * Measures how fast a transform turns: NormalizedRotationDelta is its pitch (x) and yaw (y) change
 * per second, divided by maxDegreesPerSecond and clamped to -1..1 (used to bend the shark's swim
 * animation into its turns).
 */
using UnityEngine;

public class MeasureRotationDelta : MonoBehaviour
{
	[SerializeField]
	private Transform trackedTransform;
	[SerializeField]
	private float maxDegreesPerSecond = 90f;

	private Vector3 lastEulerAngles;

	public Vector2 NormalizedRotationDelta { get; private set; }

	private void Awake()
	{
		SetTrackedTransform(trackedTransform != null ? trackedTransform : transform);
	}

	public void SetTrackedTransform(Transform tracked)
	{
		trackedTransform = tracked;
		lastEulerAngles = tracked.eulerAngles;
		NormalizedRotationDelta = Vector2.zero;
	}

	private void Update()
	{
		if (trackedTransform == null || Time.deltaTime <= 0f)
		{
			return;
		}
		Vector3 euler = trackedTransform.eulerAngles;
		float pitch = Mathf.DeltaAngle(lastEulerAngles.x, euler.x) / Time.deltaTime;
		float yaw = Mathf.DeltaAngle(lastEulerAngles.y, euler.y) / Time.deltaTime;
		lastEulerAngles = euler;
		NormalizedRotationDelta = new Vector2(Mathf.Clamp(pitch / maxDegreesPerSecond, -1f, 1f), Mathf.Clamp(yaw / maxDegreesPerSecond, -1f, 1f));
	}
}
