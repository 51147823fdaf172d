/// <summary>
/// Byte-backed marker for a packet: Single or Multiple.
/// </summary>
public enum PacketType : byte
{
	Single,
	Multiple
}
