/*
 * OnIsRayed runs while the block is aimed at and takes one of two paths: holding Rotate turns the
 * block with the mouse, otherwise it shows the prompt and, on Interact, lights or requests the
 * fuse. OnRayExit clears the prompt and gives mouse look back. LightFuse is the only place that
 * starts the timer, and fuseLit limits each block to a single launch.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// A placed firework. While aimed at it the player lights the fuse with Interact or turns it by
/// holding Rotate and moving the mouse. When the fuse has burnt down every peer launches the
/// firework (it shares the block's object index), and the host removes the block.
/// </summary>
public class Block_Firework : Block, IRaycastable
{
	public RotationComponent rotationComponent;
	[SerializeField]
	private Firework fireworkPrefab;
	[SerializeField]
	private Transform launchPoint;
	[SerializeField]
	private float fuseTime = 3f;
	[SerializeField]
	private float rotateSpeed = 3f;
	[SerializeField]
	private ParticleSystem fuseParticles;

	private bool fuseLit;
	private bool showingText;

	/// <summary> Starts the fuse; false when it already burns. </summary>
	public bool LightFuse()
	{
		if (fuseLit)
		{
			return false;
		}
		fuseLit = true;
		if (fuseParticles != null)
		{
			fuseParticles.PlaySafe();
		}
		// Launch is invoked by name, so renaming it stops the launch without an error; with the
		// default fuseTime of 3 the firework goes up three seconds after lighting.
		Invoke("Launch", fuseTime);
		return true;
	}

	private void Launch()
	{
		// With no launch point set, the rotating part is used, and the rocket points along its up
		// axis, so turning the block changes the launch direction.
		Transform from = launchPoint != null ? launchPoint : rotationComponent.rotationTransform;
		Firework firework = Object.Instantiate(fireworkPrefab, from.position, Quaternion.LookRotation(from.up));
		firework.ObjectIndex = ObjectIndex;
		firework.lifeTime = fireworkPrefab.lifeTimeInterval.GetRandomValue();
		NetworkIDManager.AddNetworkID(firework, typeof(Firework));
		if (Raft_Network.IsHost)
		{
			BlockCreator.RemoveBlockNetwork(this, null, false);
		}
	}

	void IRaycastable.OnIsRayed()
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		DisplayTextManager displayText = ComponentManager<DisplayTextManager>.Value;
		// Any of these ends the interaction for this frame and clears the prompt; a lit fuse also
		// blocks further rotation.
		if (!hasBeenPlaced || fuseLit || localPlayer == null || displayText == null || CanvasHelper.ActiveMenu != MenuType.None)
		{
			HideText();
			return;
		}
		if (MyInput.GetButton("Rotate"))
		{
			// Mouse look is off while Rotate is held so that mouse X turns the block instead of
			// the camera; the next frame without Rotate, or OnRayExit, turns it back on.
			localPlayer.PlayerScript.SetMouseLookScripts(false);
			rotationComponent.RotateNetworked(Input.GetAxis("Mouse X") * rotateSpeed);
			return;
		}
		localPlayer.PlayerScript.SetMouseLookScripts(true);
		displayText.ShowText(Helper.GetTerm("Game/LightFuse", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		showingText = true;
		if (MyInput.GetButtonDown("Interact"))
		{
			HideText();
			PlaceableFirework placeable = GetComponent<PlaceableFirework>();
			Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.FireworkBlock_LightFuse, localPlayer.Network.NetworkIDManager, placeable.ObjectIndex);
			if (Raft_Network.IsHost)
			{
				// The host sends the message to the other peers only when this call lit the fuse,
				// so pressing again sends nothing.
				if (LightFuse())
				{
					localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
			else
			{
				// A client does not light its own fuse here; it only sends the message.
				localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	void IRaycastable.OnRayEnter()
	{
	}

	void IRaycastable.OnRayExit()
	{
		HideText();
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		if (localPlayer != null)
		{
			localPlayer.PlayerScript.SetMouseLookScripts(true);
		}
	}

	private void HideText()
	{
		if (showingText && ComponentManager<DisplayTextManager>.Value != null)
		{
			ComponentManager<DisplayTextManager>.Value.HideDisplayTexts();
		}
		// showingText guards the hide above, so this block clears the shared display text only
		// when it put the prompt there.
		showingText = false;
	}
}
