using Steamworks;

/*
 * Network behaviour for the pufferfish: explodes the fish where the host's fish exploded
 * (PufferFish_Explode).
 */
public class AI_NetworkBehaviour_PufferFish : AI_NetworkBehaviour_Animal
{
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.PufferFish_Explode)
		{
			Message_NetworkBehaviour_ID_Vector3 explodeMsg = msg as Message_NetworkBehaviour_ID_Vector3;
			((AI_StateMachine_PufferFish)stateMachineAnimal).state_explode.Explode(explodeMsg.Vector);
			return false;
		}
		return base.Deserialize(msg, remoteID);
	}
}
