using Steamworks;

/*
 * Network behaviour for hyenas: when the host's hyena grabs a player in a melee attack
 * (AttachPlayerMeleeAttack), the attack states attach that player here too.
 */
public class AI_NetworkBehaviour_Hyena : AI_NetworkBehaviour_Animal
{
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.AttachPlayerMeleeAttack)
		{
			foreach (AI_State_MeleeAttackAttach attackState in stateMachineAnimal.GetComponentsInChildren<AI_State_MeleeAttackAttach>())
			{
				attackState.FakeDeserialize(msg, remoteID);
			}
			return false;
		}
		return base.Deserialize(msg, remoteID);
	}
}
