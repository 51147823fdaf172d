/*
 * Limits UI raycast hits to the shape of a 2D collider on the same object: the screen point is
 * projected onto the RectTransform's plane and accepted only if the collider contains it.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
	private Collider2D myCollider;

	private RectTransform rectTransform;

	private void Awake()
	{
		myCollider = GetComponent<Collider2D>();
		rectTransform = GetComponent<RectTransform>();
	}

	public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
	{
		Vector3 worldPoint = Vector3.zero;
		// If the point can't be projected onto the rectangle's plane, the result is false and the
		// collider is not tested.
		bool num = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPoint);
		if (num)
		{
			num = myCollider.OverlapPoint(worldPoint);
		}
		return num;
	}
}
