/*
 * Turns a paddle stroke by the local player on the raft into a network message. The host relays it
 * and applies it itself, while a client only sends it. PaddlePaddle pushes the raft only on the
 * host, plays the splash and sound, and spends durability on the owner's side.
 */
using Steamworks;
using UnityEngine;

public class Paddle : UsableTool
{
	[SerializeField]
	private Transform particleTransform;
	[SerializeField]
	private float paddleForce = 5f;

	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_Paddle = string.Empty;

	private Raft raft;

	protected override void Start()
	{
		base.Start();
		raft = ComponentManager<Raft>.Value;
	}

	public void OnPaddle()
	{
		// Pitch above 100 rejects looking upward, because upward pitch reads near 360 (for example
		// 330). Looking down 60 degrees reads 60 and passes.
		if (!playerNetwork.IsLocalPlayer || !playerNetwork.PersonController.HasRaftAsParent || playerNetwork.transform.position.y > 2.5f || playerNetwork.playerPivot.localEulerAngles.x > 100f)
		{
			return;
		}
		Vector3 forward = playerNetwork.transform.forward;
		float num = paddleForce;
		Message_Paddle message_Paddle = new Message_Paddle(Messages.Paddle, playerNetwork, particleTransform.position, forward, num);
		if (Raft_Network.IsHost)
		{
			playerNetwork.Network.RPC(message_Paddle, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			PaddlePaddle(particleTransform.position, forward, num);
		}
		else
		{
			playerNetwork.SendP2P(message_Paddle, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void PaddlePaddle(Vector3 position, Vector3 direction, float force)
	{
		if (GameModeValueManager.GetCurrentGameModeValue().raftSpecificVariables.isRaftAlwaysAnchored)
		{
			return;
		}
		// Splash and sound are placed at height 0 rather than at the particle transform's height.
		position.y = 0f;
		if (Raft_Network.IsHost && raft != null && playerNetwork != null)
		{
			raft.AddForce(playerNetwork.transform.forward, paddleForce, ForceMode.Impulse, true);
		}
		if (raft != null)
		{
			GameObject gameObject = ParticleManager.PlaySystem("WaterSplash_Paddle", position, true);
			if (gameObject != null)
			{
				gameObject.transform.SetParent(raft.transform);
			}
		}
		FMODUnity.RuntimeManager.PlayOneShot(eventRef_Paddle, position);
		// Runs on each peer that handles the stroke, but only the owning player's copy loses one
		// durability point.
		if (playerNetwork != null && playerNetwork.IsLocalPlayer)
		{
			playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
		}
	}
}
