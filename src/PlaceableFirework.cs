/*
 * Network wrapper for a placed firework block: it registers a network ID on placement, saves the
 * block's state, and routes fuse and rotation messages to the block.
 */
using Steamworks;

public class PlaceableFirework : MonoBehaviour_ID_Network, IBlockPlaced
{
	private Block_Firework fireworkBlock;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this);
	}

	void IBlockPlaced.OnBlockPlacedInterface()
	{
		fireworkBlock = GetComponent<Block_Firework>();
		NetworkIDManager.AddNetworkID(this, typeof(PlaceableFirework));
	}

	public override RGD Serialize_Save()
	{
		// The block is looked up again if saving happens before placement has set the field.
		if (fireworkBlock == null)
		{
			fireworkBlock = GetComponent<Block_Firework>();
		}
		return new RGD_Block_Firework(RGDType.Block_Firework, fireworkBlock);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		// Only the light-fuse message is handled here; other unmatched types fall through to the
		// base class.
		default:
			if (msg.Type == Messages.FireworkBlock_LightFuse)
			{
				return fireworkBlock.LightFuse();
			}
			break;
		case Messages.RotationComponentRotate:
		case Messages.RotationComponentSetRotation:
		case Messages.RotationComponentRequestRotation:
			return fireworkBlock.rotationComponent.Deserialize(msg, remoteID);
		}
		return base.Deserialize(msg, remoteID);
	}
}
