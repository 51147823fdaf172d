/*
 * Keeps a player's hand-camera children on the right layer. The local player's children switch
 * between the hand-camera layer in first person and the default layer in third person, while other
 * players' children move to the default layer once. Initialize must run before any layer change
 * applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerFOVManager : MonoBehaviour
{
	private List<Transform> fovChildren = new List<Transform>();
	private Network_Player player;

	public void Initialize()
	{
		transform.FindChildrenByLayer(ref fovChildren, LayerMasks.MASK_HandCamera);
		player = GetComponent<Network_Player>();
		if (player.IsLocalPlayer)
		{
			player.currentModel.thirdPersonSettings.OnThirdpersonModelChange += OnThirdPersonModelChange;
		}
		else
		{
			SetFovChildrenLayer(LayerMasks.MASK_Default);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes only in the case where Initialize subscribed.
		if (player != null && player.IsLocalPlayer)
		{
			player.currentModel.thirdPersonSettings.OnThirdpersonModelChange -= OnThirdPersonModelChange;
		}
	}

	private void OnThirdPersonModelChange(bool thirdPerson)
	{
		if (thirdPerson)
		{
			SetFovChildrenLayer(LayerMasks.MASK_Default);
			return;
		}
		SetFovChildrenLayer(LayerMasks.MASK_HandCamera);
	}

	private void SetFovChildrenLayer(int layer)
	{
		if (fovChildren == null)
		{
			return;
		}
		for (int i = 0; i < fovChildren.Count; i++)
		{
			// Destroyed children are removed, and i is stepped back so the next entry isn't
			// skipped.
			if (fovChildren[i] == null)
			{
				fovChildren.RemoveAt(i);
				i--;
			}
			else
			{
				fovChildren[i].gameObject.layer = layer;
			}
		}
	}
}
