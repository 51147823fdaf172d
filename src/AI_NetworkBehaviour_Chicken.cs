/*
 * A chicken that lays eggs. On the host, a countdown runs only while the bird is domestic, fed and
 * on the raft, and neither carried nor captured. When it reaches zero it resets, fires the LayEgg
 * animation and enters the wait state. An animation event then has the host place the egg at a
 * raft-local position with a new object index and send the same position and index to the other
 * players, so every copy makes a matching egg. Saving follows the animal spawner split, using
 * chicken data.
 */
using System;
using UnityEngine;
using SoundPair = Sound_DepthSelector.SoundPair;
using FMODUnity;
using Steamworks;

public class AI_NetworkBehaviour_Chicken : AI_NetworkBehaviour_Domestic
{
    /// <summary>
    /// This is shared by all chickens and looked up on first use.
    /// </summary>
    private static ObjectManager _objectManager;
	[SerializeField] GameObject eggPrefab;
	[SerializeField] Transform dropEggPoint;
	[SerializeField] Interval_Float eggDropInterval;

	[SerializeField] AI_State_Wait layEggState;

	[SerializeField] private float _eggTimer;
	public float EggTimer { get { return _eggTimer; } set { _eggTimer = value; } }

	[SerializeField, FMODUnity.EventRef] string eventRef_layEgg;
	
	private ObjectManager ObjectManager
    {
        get
        {
            if (_objectManager == null)
            {
                _objectManager = ComponentManager<ObjectManager>.Value;
            }
            return _objectManager;
        }
    }


	protected override void Awake()
    {
        base.Awake();
		if (Raft_Network.IsHost)
        {
			// Only the host times eggs; clients get their eggs by message.
			EggTimer = eggDropInterval.GetRandomValue();
		}
	}

    protected override void UpdateHost()
    {
        base.UpdateHost();
        if (networkEntity.IsDead)
            return;
        if (IsDomestic && !IsStarving && DomesticState == DomesticStateType.Raft && !carryScript.IsBeingCarried && !captureScript.IsCaptured)
        {
			EggTimer -= Time.deltaTime;
			if(EggTimer <= 0f)
            {
				// A new random interval is drawn at once, so the next countdown starts while the
				// laying animation is still playing.
				EggTimer = eggDropInterval.GetRandomValue();
				stateMachine_Domestic.animController.SetTrigger("LayEgg");
				stateMachine_Domestic.ChangeState(layEggState);
			}
        }
    }

    public void Animation_LayEgg()
    {
		// Clients play the animation too, but they never place an egg themselves.
		if(Raft_Network.IsHost)
			LayEggNetworked();
    }

	public void Animation_LayEggFootstep()
    {	
		if(stateMachine_Domestic.eventRef_footStep != null)
        {
			stateMachine_Domestic.eventRef_footStep.SetParameter("speed", 1f);
			stateMachine_Domestic.eventRef_footStep.Play();
		}
    }

	private void LayEggNetworked()
	{
		if (!Raft_Network.IsHost)
			return;
		// The position is kept relative to the raft pivot and raised 0.25, so it stays correct
		// however the raft moves.
		Vector3 position = GetChickensLocalRaftPosition() + Vector3.up * 0.25f;
		// The index is made on the host and sent with the message, so host and clients give the
		// egg the same identity.
		uint newObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
		LayEgg(position, newObjectIndex);
		Network.RPC(new Message_Chicken_LayEgg(Messages.Chicken_LayEgg, Network.NetworkIDManager, ObjectIndex, position, newObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	private void LayEgg(Vector3 localRaftPosition, uint eggObjectIndex)
    {
		if(this.ObjectManager != null)
		{
			this.ObjectManager.Object_Chicken.LayEgg(localRaftPosition, eggObjectIndex);

			RuntimeManager.PlayOneShotSafe(eventRef_layEgg, transform.position);
		}
		else
        {
			// Without the object manager, no egg is made and no sound plays.
			Debug.LogError("ObjectManager was null in AI_NetworkBehaviour_Chicken.cs -> LayEgg()");
        }
	}

	private Vector3 GetChickensLocalRaftPosition() => lockedPivot.InverseTransformPoint(dropEggPoint.position);

	public override RGD Serialize_Save()
	{
		if(connectedSpawner == null && !networkEntity.IsDead)
			return new RGD_Domestic_Chicken(this);
		return null;
	}

	public override RGD_AI_NetworkBehaviour Create_SaveData()
	{
		if (connectedSpawner != null && !networkEntity.IsDead)
			return new RGD_Domestic_Chicken(this);
		return null;
	}

	public override void OnRestoreFinished(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
	{
		base.OnRestoreFinished(rgdNetworkBehaviour);
		RGD_Domestic_Chicken data = rgdNetworkBehaviour as RGD_Domestic_Chicken;
		if(data != null)
        {
			data.RestoreDomesticBehaviour(this);
		}	
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.Chicken_LayEgg:

				Message_Chicken_LayEgg newMsg = msg as Message_Chicken_LayEgg;
				LayEgg(newMsg.localRaftPosition.Value, newMsg.eggObjectIndex);
				return false;
				
			default:
				return base.Deserialize(msg, remoteID);
		}
	}
}
