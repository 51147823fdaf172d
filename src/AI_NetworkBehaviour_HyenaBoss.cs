using Steamworks;

/*
 * Network behaviour for the hyena boss: the host's jump landings, pins, charges and stone throws
 * (HyenaBoss_*) are played out by the same states here.
 */
public class AI_NetworkBehaviour_HyenaBoss : AI_NetworkBehaviour_Hyena
{
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.HyenaBoss_LandJump:
				return stateMachineAnimal.GetComponentInChildren<AI_State_BunnyJump>().FakeDeserialize(msg, remoteID);

			case Messages.HyenaBoss_StartPin:
			case Messages.HyenaBoss_StopPin:
			case Messages.HyenaBoss_StartCharge:
				return stateMachineAnimal.GetComponentInChildren<AI_State_PinDown>().FakeDeserialize(msg, remoteID);

			case Messages.HyenaBoss_SpawnStone:
			case Messages.HyenaBoss_ThrowStone:
			case Messages.HyenaBoss_DigStoneMultiplier:
				return stateMachineAnimal.GetComponentInChildren<AI_State_Throw>().FakeDeserialize(msg, remoteID);
		}
		return base.Deserialize(msg, remoteID);
	}
}
