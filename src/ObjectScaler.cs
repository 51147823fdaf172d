using UnityEngine;

/*
 * Scales an object between two sizes by a normalized value, e.g. a gauge's fill.
 */
public class ObjectScaler : MonoBehaviour
{
	[SerializeField] private Transform target;
	[SerializeField] private Vector3 emptyScale = new Vector3(1f, 0f, 1f);
	[SerializeField] private Vector3 fullScale = Vector3.one;

	public void SetNormalizedValue(float normalizedValue)
	{
		(target != null ? target : transform).localScale = Vector3.Lerp(emptyScale, fullScale, Mathf.Clamp01(normalizedValue));
	}
}
