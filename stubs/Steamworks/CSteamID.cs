// Stand-in for Steamworks.NET's CSteamID: a 64-bit Steam id (account id in the low 32 bits, then
// instance, account type and universe), compared and hashed by its value.
using System;

namespace Steamworks
{
	/// <summary>
	/// Keeps the raw id in m_SteamID; IsValid unpacks account id, instance, account type and
	/// universe and rejects out-of-range values as Steamworks.NET does, so Nil, the zero id, is
	/// invalid.
	/// </summary>
	[Serializable]
	public struct CSteamID : IEquatable<CSteamID>, IComparable<CSteamID>
	{
		public static readonly CSteamID Nil = new CSteamID();

		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID)
		{
			m_SteamID = ulSteamID;
		}

		public void Clear()
		{
			m_SteamID = 0;
		}

		public bool IsValid()
		{
			uint accountID = (uint)m_SteamID;
			uint instance = (uint)(m_SteamID >> 32) & 0xFFFFF;
			int accountType = (int)(m_SteamID >> 52) & 0xF;
			int universe = (int)(m_SteamID >> 56);
			if (accountType <= 0 || accountType >= 11 || universe <= 0 || universe >= 5)
			{
				return false;
			}
			// 1 = individual, 3 = game server, 7 = clan
			if (accountType == 1 && (accountID == 0 || instance > 4))
			{
				return false;
			}
			if (accountType == 7 && (accountID == 0 || instance != 0))
			{
				return false;
			}
			if (accountType == 3 && accountID == 0)
			{
				return false;
			}
			return true;
		}

		public static explicit operator CSteamID(ulong value)
		{
			return new CSteamID(value);
		}

		public static explicit operator ulong(CSteamID that)
		{
			return that.m_SteamID;
		}

		public static bool operator ==(CSteamID x, CSteamID y)
		{
			return x.m_SteamID == y.m_SteamID;
		}

		public static bool operator !=(CSteamID x, CSteamID y)
		{
			return x.m_SteamID != y.m_SteamID;
		}

		public override bool Equals(object other)
		{
			return other is CSteamID id && id.m_SteamID == m_SteamID;
		}

		public bool Equals(CSteamID other)
		{
			return m_SteamID == other.m_SteamID;
		}

		public int CompareTo(CSteamID other)
		{
			return m_SteamID.CompareTo(other.m_SteamID);
		}

		public override int GetHashCode()
		{
			return m_SteamID.GetHashCode();
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}
}
