using System;

/// <summary>
/// A wet brick event (Brick_Pickup, Brick_Complete) for the PlayerNetworkManager, naming the
/// brick by its object index.
/// </summary>
[Serializable]
public class Message_Brick : Message_NetworkBehaviour
{
	public uint brickObjectIndex;

	public Message_Brick(Messages type, MonoBehaviour_Network behaviour, Brick_Wet brick) : base(type, behaviour)
	{
		brickObjectIndex = brick.ObjectIndex;
	}
}
