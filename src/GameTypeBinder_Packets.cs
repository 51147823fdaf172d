/*
 * The network packets' side of GameTypeBinder: a packet from another player may name only the types
 * that the game itself sends.
 */
using System;
using Sirenix.Serialization;

public class GameTypeBinder_Packets : DefaultSerializationBinder
{
	public override Type BindToType(string typeName, DebugContext debugContext = null)
	{
		return GameTypeBinder.GetAllowedType(typeName);
	}
}
