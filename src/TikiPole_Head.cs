/*
 * Detects a finished tiki totem and plays its completion sequence. Placing a head block makes the
 * host scan for the pieces stacked beneath it one second later. If they match the required
 * top-to-bottom order, the host tells the other players through an RPC and starts spinning the
 * pieces locally. The spin coroutine aligns the pieces to the one below them stage by stage, then
 * runs a fast counter-rotating spin and plays particles. On the host, it then swaps the loose
 * pieces for a single completed-totem block holding a mask trophy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class TikiPole_Head : TikiPole_Piece, IBlockPlaced
{
	/// <summary>
	/// Runs only on the host. Invoke looks the method up by its string name, so renaming
	/// OnPlacementCheck silently stops the completion check.
	/// </summary>
	void IBlockPlaced.OnBlockPlacedInterface()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		this.hostPlayer = ComponentManager<Network_Player>.Value;
		base.Invoke("OnPlacementCheck", 1f);
	}

	public void StartSpinningPieces()
	{
		base.StartCoroutine(this.SpinPieces());
	}

	/// <summary>
	/// polePieces runs top to bottom, with the head at index 0. Each frame, pieces
	/// 0..completedPieces turn toward the yaw of the piece directly below them. With four pieces
	/// this gives three stages: the head matches MID2, then both match MID1, then all three match
	/// FEET. A null piece ends the sequence early and skips the fast spin, but the particles and
	/// block replacement still run.
	/// </summary>
	private IEnumerator SpinPieces()
	{
		AchievementHandler.UnlockAchievement(AchievementType.ach_tiki_completed);
		bool cancel = false;
		int completedPieces = 0;
		StudioEventEmitterSustain studioEventEmitterSustain = this.emitter_spin;
		if (studioEventEmitterSustain != null)
		{
			studioEventEmitterSustain.Play();
		}
		while (completedPieces + 1 < this.polePieces.Length)
		{
			int alignedPieces = 0;
			for (int CurrentIndex = 0; CurrentIndex < completedPieces + 1; CurrentIndex++)
			{
				// The index bound also guards polePieces[CurrentIndex + 1], so the loop never
				// reads past the bottom piece.
				if (this.polePieces[CurrentIndex] == null || CurrentIndex + 1 >= this.polePieces.Length || this.polePieces[CurrentIndex + 1] == null)
				{
					cancel = true;
					break;
				}
				Transform transform = this.polePieces[CurrentIndex].transform;
				Transform transform2 = this.polePieces[CurrentIndex + 1].transform;
				transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, Mathf.MoveTowardsAngle(transform.localEulerAngles.y, transform2.localEulerAngles.y, this.spinSpeed * Time.deltaTime), transform.localEulerAngles.z);
				if (this.emitter_spin != null)
				{
					this.emitter_spin.eventEmitter.transform.position = transform.position;
				}
				// Within 0.1 degrees the yaw is snapped exactly, so that later stages compare
				// against a precise value.
				if ((double)Mathf.Abs(transform.localEulerAngles.y - transform2.localEulerAngles.y) <= 0.1)
				{
					transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform2.localEulerAngles.y, transform.localEulerAngles.z);
					alignedPieces++;
				}
			}
			if (cancel)
			{
				break;
			}
			// A stage advances only once every moving piece is aligned in the same frame. The spin
			// sound then pauses for half a second between stages.
			if (alignedPieces == completedPieces + 1)
			{
				completedPieces++;
				StudioEventEmitterSustain studioEventEmitterSustain2 = this.emitter_spin;
				if (studioEventEmitterSustain2 != null)
				{
					studioEventEmitterSustain2.Stop();
				}
				yield return new WaitForSeconds(0.5f);
				StudioEventEmitterSustain studioEventEmitterSustain3 = this.emitter_spin;
				if (studioEventEmitterSustain3 != null)
				{
					studioEventEmitterSustain3.Play();
				}
			}
			yield return null;
		}
		if (!cancel)
		{
			if (this.emitter_finishSpin != null)
			{
				this.emitter_finishSpin.Play();
			}
			// The speed eases from spinSpeed toward ten times spinSpeed, for example from 5 to 50
			// degrees per second, closing the gap by a fraction of Time.deltaTime * 5 each frame.
			float current = this.spinSpeed;
			float target = this.spinSpeed * 10f;
			TikiPole_Piece tikiPole_Piece = this.polePieces[this.polePieces.Length - 1];
			float y = default(float);

			if (tikiPole_Piece != null) {
				 y = tikiPole_Piece.transform.localEulerAngles.y;
			}
			else {
				// float.MaxValue marks a missing bottom piece, so the final snap below is skipped.
				y = float.MaxValue;
			}

			while (current != target)
			{
				current = Mathf.Lerp(current, target, Time.deltaTime * 5f);
				// Lerp only approaches the target, so it is clamped once the gap is under 0.001 to
				// let the loop end.
				if (Mathf.Abs(current - target) < 0.001f)
				{
					current = target;
				}
				for (int i = 0; i < this.polePieces.Length; i++)
				{
					TikiPole_Piece tikiPole_Piece2 = this.polePieces[i];
					if (!(tikiPole_Piece2 == null))
					{
						if (current != target)
						{
							Vector3 localEulerAngles = tikiPole_Piece2.transform.localEulerAngles;
							// Even indices turn one way and odd indices the other, so neighbouring
							// pieces counter-rotate.
							localEulerAngles.y += Time.deltaTime * current * (float)((i % 2 == 0) ? -1 : 1);
							tikiPole_Piece2.transform.localEulerAngles = localEulerAngles;
						}
						else if (y != float.MaxValue)
						{
							Vector3 localEulerAngles2 = tikiPole_Piece2.transform.localEulerAngles;
							localEulerAngles2.y = y;
							tikiPole_Piece2.transform.localEulerAngles = localEulerAngles2;
						}
					}
				}
				yield return null;
			}
			if (this.emitter_finishSpin != null)
			{
				this.emitter_finishSpin.Stop();
			}
		}
		if (this.completeTikiParticles != null)
		{
			// The particles are moved onto the head's parent before the host removes this head's
			// block in ReplaceTotemPiecesWithCompletedPrefab.
			this.completeTikiParticles.transform.SetParentSafe(base.transform.parent);
			this.completeTikiParticles.Play();
		}
		if (Raft_Network.IsHost)
		{
			this.ReplaceTotemPiecesWithCompletedPrefab();
		}
		StudioEventEmitterSustain studioEventEmitterSustain4 = this.emitter_spin;
		if (studioEventEmitterSustain4 != null)
		{
			studioEventEmitterSustain4.StopHard();
		}
		yield break;
	}

	/// <summary>
	/// The pole counts as complete only when exactly four pieces are found, in the order HEAD,
	/// MID2, MID1, FEET. Other players receive the pieces' block indexes before the host starts its
	/// own spin.
	/// </summary>
	private void OnPlacementCheck()
	{
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (this.hostPlayer == null)
		{
			this.hostPlayer = ComponentManager<Network_Player>.Value;
			if (this.hostPlayer == null)
			{
				Debug.LogError("Host player is null, when checking for tikipole completion.");
			}
		}
		this.polePieces = this.FindTikisUnderneath(this.tikiPiecesCheckDownwardsRange, true);
		if (this.polePieces != null && base.DoesOrderMatch(this.polePieces, TikiPole_Head.targetTikiPoleStructure))
		{
			TikiPole_Head.Message_TikiPoleComplete message_TikiPoleComplete = new TikiPole_Head.Message_TikiPoleComplete(Messages.TikiPoleCompleted, this.hostPlayer.Network.NetworkIDManager, this.polePieces);
			this.hostPlayer.Network.RPC(message_TikiPoleComplete, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			this.StartSpinningPieces();
		}
	}

	private void ReplaceTotemPiecesWithCompletedPrefab()
	{
		// Every remaining piece block, including this head, is removed over the network.
		foreach (TikiPole_Piece block in this.polePieces)
		{
			if (!(block == null))
			{
				BlockCreator.RemoveBlockNetwork(block.block, null, true);
			}
		}
		TikiPole_Piece tikiPieceByTikiIndex = base.GetTikiPieceByTikiIndex(this.polePieces, TikiPole_Piece.TIKIPIECEINDEX.FEET);
		if (tikiPieceByTikiIndex == null)
		{
			Debug.LogError("Unable to find tikifeet, wont swap for tikipole :(");
		}
		// The new totem uses the feet piece's local position and rotation. If no feet piece is
		// found, it falls back to a point below the head, at a distance of the structure length
		// times 1, which is 4 units.
		Vector3 position = (tikiPieceByTikiIndex != null) ? tikiPieceByTikiIndex.transform.localPosition : (base.transform.position - base.transform.up * ((float)TikiPole_Head.targetTikiPoleStructure.Length * 1f));
		Vector3 localEulerAngles = (tikiPieceByTikiIndex != null) ? tikiPieceByTikiIndex.transform.localEulerAngles : base.transform.localEulerAngles;
		// The mask trophy is placed only if the created totem contains a TrophyHolder.
		TrophyHolder componentInChildren = this.hostPlayer.BlockCreator.CreateBlockCheat(this.completedTotem, position, localEulerAngles, DPS.Default, -1).GetComponentInChildren<TrophyHolder>();
		if (componentInChildren != null)
		{
			componentInChildren.PlaceTrophyNetworked(null, this.tikiMask);
		}
	}

	[SerializeField]
	private float tikiPiecesCheckDownwardsRange = 5f;

	[SerializeField]
	private Item_Base completedTotem;

	[SerializeField]
	private Item_Base tikiMask;

	[SerializeField]
	private ParticleSystem completeTikiParticles;

	[SerializeField]
	private float spinSpeed = 5f;

	[SerializeField]
	private StudioEventEmitterSustain emitter_spin;

	[SerializeField]
	private StudioEventEmitter emitter_finishSpin;

	/// <summary>
	/// This is listed top to bottom, because FindTikisUnderneath returns the head first and then
	/// the hits nearest to it going down.
	/// </summary>
	private static TikiPole_Piece.TIKIPIECEINDEX[] targetTikiPoleStructure = new TikiPole_Piece.TIKIPIECEINDEX[]
	{
		TikiPole_Piece.TIKIPIECEINDEX.HEAD,
		TikiPole_Piece.TIKIPIECEINDEX.MID2,
		TikiPole_Piece.TIKIPIECEINDEX.MID1,
		TikiPole_Piece.TIKIPIECEINDEX.FEET
	};

	/// <summary>
	/// This is filled on the host by OnPlacementCheck and read by the spin and the replacement.
	/// </summary>
	public TikiPole_Piece[] polePieces;

	private Network_Player hostPlayer;

	[Serializable]
	public class Message_TikiPoleComplete : Message_NetworkBehaviour
	{
		public Message_TikiPoleComplete(Messages type, MonoBehaviour_Network behaviour, TikiPole_Piece[] tikis) : base(type, behaviour)
		{
			// Null pieces and pieces without a block are skipped, so pieceBlockIndexes can be
			// shorter than tikis.
			List<uint> list = new List<uint>();
			for (int i = 0; i < tikis.Length; i++)
			{
				TikiPole_Piece tikiPole_Piece = tikis[i];
				if (!(tikiPole_Piece == null))
				{
					if (!(tikiPole_Piece.block == null))
					{
						list.Add(tikis[i].block.ObjectIndex);
					}
				}
			}
			this.pieceBlockIndexes = list.ToArray();
		}

		public uint[] pieceBlockIndexes;
	}
}
