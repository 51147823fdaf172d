using Steamworks;

/*
 * Network behaviour for the stone bird. Saves the bird's target (RGD_Stonebird) and puts it back on
 * restore, and drops the stone where the host's bird dropped it (StoneBird_DropStone).
 */
public class AI_NetworkBehaviour_StoneBird : AI_NetworkBehaviour_Animal
{
	public AI_StateMachine_StoneBird stateMachineStoneBird;

	protected override void Awake()
	{
		base.Awake();
		if (stateMachineStoneBird == null)
		{
			stateMachineStoneBird = stateMachineAnimal as AI_StateMachine_StoneBird;
		}
	}

	public override RGD_AI_NetworkBehaviour Create_SaveData()
	{
		if (ConnectedToSpawner && !networkEntity.IsDead)
		{
			return new RGD_Stonebird(this);
		}
		return null;
	}

	public override void OnRestoreFinished(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
	{
		base.OnRestoreFinished(rgdNetworkBehaviour);
		RGD_Stonebird birdSave = rgdNetworkBehaviour as RGD_Stonebird;
		if (birdSave != null)
		{
			birdSave.RestoreBird(this);
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.StoneBird_DropStone)
		{
			Message_NetworkBehaviour_ID_Vector3 dropMsg = msg as Message_NetworkBehaviour_ID_Vector3;
			stateMachineStoneBird.dropStoneState.DropStone(dropMsg.Vector);
			return false;
		}
		return base.Deserialize(msg, remoteID);
	}
}
