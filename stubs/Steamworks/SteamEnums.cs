// Stand-in for the Steamworks.NET enums src/ names, with Steam's own values.
using System;

namespace Steamworks
{
	/// <summary>
	/// All but EP2PSend list only some of Steamworks.NET's members.
	/// </summary>
	public enum EP2PSend
	{
		k_EP2PSendUnreliable = 0,
		k_EP2PSendUnreliableNoDelay = 1,
		k_EP2PSendReliable = 2,
		k_EP2PSendReliableWithBuffering = 3
	}

	public enum EP2PSessionError
	{
		k_EP2PSessionErrorNone = 0,
		k_EP2PSessionErrorTimeout = 4
	}

	public enum EResult
	{
		k_EResultOK = 1
	}

	[Flags]
	public enum EFriendFlags
	{
		k_EFriendFlagNone = 0x00,
		k_EFriendFlagImmediate = 0x04,
		k_EFriendFlagAll = 0xFFFF
	}

	public enum EFriendRelationship
	{
		k_EFriendRelationshipNone = 0,
		k_EFriendRelationshipFriend = 3
	}
}
