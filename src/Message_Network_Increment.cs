using System;

/// <summary>
/// Adds an amount to a networked counter (FillCounter) on the object with the given object index.
/// </summary>
[Serializable]
public class Message_Network_Increment : Message_NetworkBehaviour_ID
{
	public float increment;

	public Message_Network_Increment(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, float increment) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.increment = increment;
	}
}
