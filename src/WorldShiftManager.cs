/*
 * Keeps the raft near the origin by shifting the world. Each frame the host checks the raft
 * position, and once |x| or |z| reaches ChunkManager.ChunkSize it sends the offset and the next
 * shift count to the other peers, then applies the shift locally. Applying a shift raises
 * OnWorldShift with y zeroed, and subscribers do the actual moving. Only the host increments
 * shiftCounter.
 */
using UnityEngine;
using System;

public class WorldShiftManager : MonoBehaviour, SceneEventInterface
{
	public static Action<Vector3> OnWorldShift = null;

	private Transform _raftTransform;
	public Transform RaftTransform
	{
		get
		{
			// Fetched lazily from GameManager and fetched again whenever the cached transform
			// reads as null, including after it has been destroyed.
			if (_raftTransform == null)
			{
				_raftTransform = GameManager.Singleton.raftTransform;
			}

			return _raftTransform;
		}
	}

	[SerializeField]
	private Color gizmoColor;
	public int shiftCounter;
	public int recievedShiftCount;

	private Raft_Network network;

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.QuitToMainMenu)
		{
			OnWorldShift = null;
		}
	}

	private void Update()
	{
		HandleWorldShift();
	}

	private void HandleWorldShift()
	{
		if (Raft_Network.IsHost)
		{
			Vector3 raftPosition = RaftTransform.position;
			raftPosition.y = 0f;

			float x = RaftTransform.position.x;
			float z = RaftTransform.position.z;

			// Only one axis shifts per frame, and x is checked first. If ChunkSize were 100 and
			// the raft were at (120, 0, 130), only the x offset 120 would go out; z is checked
			// again on a later frame.
			if (Mathf.Abs(x) >= ChunkManager.ChunkSize)
			{
				Vector3 worldOffset = new Vector3(RaftTransform.position.x, 0f, 0f);
				// The message goes out before the local shift and carries shiftCounter + 1, which
				// is the value shiftCounter takes when ResetToCenter increments it on the host.
				network.RPC(new Message_WorldShiftManager_WorldShift(Messages.WorldManager_ResetWorldToCenter, network.hostNetwork, worldOffset, shiftCounter + 1), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				ResetToCenter(worldOffset);
			}
			else if (Mathf.Abs(z) >= ChunkManager.ChunkSize)
			{
				Vector3 worldOffset = new Vector3(0f, 0f, RaftTransform.position.z);
				network.RPC(new Message_WorldShiftManager_WorldShift(Messages.WorldManager_ResetWorldToCenter, network.hostNetwork, worldOffset, shiftCounter + 1), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				ResetToCenter(worldOffset);
			}
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = gizmoColor;
		// Draws the square the raft may stay within, ChunkSize on each side of the origin.
		Gizmos.DrawWireCube(Vector3.zero, new Vector3(ChunkManager.ChunkSize * 2, 0.25f, ChunkManager.ChunkSize * 2));
	}

	public void ResetToCenter(float xOffset, float zOffset)
	{
		ResetToCenter(new Vector3(xOffset, 0f, zOffset));
	}

	public void ResetToCenter(Vector3 shift)
	{
		shift.y = 0;

		if (Raft_Network.IsHost)
		{
			shiftCounter++;
		}

		OnWorldShift?.Invoke(shift);
	}

	/// <summary>
	/// Shifts by the raft's full position and sends it to peers, with y ignored both locally and in
	/// the message.
	/// </summary>
	public void ResetToCenter()
	{
		network.RPC(new Message_WorldShiftManager_WorldShift(Messages.WorldManager_ResetWorldToCenter, network.hostNetwork, RaftTransform.position, shiftCounter + 1), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		ResetToCenter(RaftTransform.position);
	}
}
