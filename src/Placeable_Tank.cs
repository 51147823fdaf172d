using Steamworks;

/// <summary>
/// A placeable fuel tank block: the tank that is saved with the block and joined to pipes. It
/// receives the tank's network messages once the block is placed.
/// </summary>
public class Placeable_Tank : MonoBehaviour_ID_Network, IBlockPlaced
{
	public Tank tank;

	void IBlockPlaced.OnBlockPlacedInterface()
	{
		NetworkIDManager.AddNetworkID(this, typeof(Placeable_Tank));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this, typeof(Placeable_Tank));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.Tank:
				return tank.OnTankModifyMessage(msg as Message_Tank);
			case Messages.Tank_SetValue:
				tank.OnTankSetValueMessage(msg as Message_Tank);
				return false;
		}
		return base.Deserialize(msg, remoteID);
	}
}
