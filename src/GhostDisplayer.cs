/*
 * A see-through preview mesh (the hammer's reinforcement ghost): shown or hidden in place, drawn
 * with the valid or invalid material, and removed when no longer needed.
 */
using UnityEngine;

public class GhostDisplayer : MonoBehaviour
{
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Material validMaterial;
	public Material invalidMaterial;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
