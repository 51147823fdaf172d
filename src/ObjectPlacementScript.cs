/*
 * Component holding the state of an object placement tool: the chosen placement asset, raycast
 * mask, parent transforms, a ghost preview, and rotate and scale sensitivities, mostly hidden from
 * the Inspector.
 */
using UnityEngine;

public class ObjectPlacementScript : MonoBehaviour
{
	[HideInInspector]
	public LayerMask raycastMask;

	public SO_ObjectPlacement selectedAsset;

	[HideInInspector]
	public Transform root;

	[HideInInspector]
	public bool customMode;

	[HideInInspector]
	public Transform ghostParent;

	[HideInInspector]
	public string assetPath;

	[HideInInspector]
	public PlacementGhost ghost = new PlacementGhost();

	[HideInInspector]
	public float scaleSensitivity = 1f;

	[HideInInspector]
	public float rotateSensitivity = 2f;
}
