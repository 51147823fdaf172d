/*
 * Records which player sits in which snowmobile seat, storing the player's 64-bit Steam ID and the
 * seat index, and saves and loads both as "SteamID" and "Seat".
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 649

[Serializable]
public class RGD_SnowmobileSeat : SerializableBehaviour
{
    public ulong steamID;
    public int seatIndex;

    public RGD_SnowmobileSeat(Network_Player player, int seatIndex)
    {
        this.seatIndex = seatIndex;
        // Reads the raw ulong from the player's Steam ID struct, so player must not be null.
        steamID = player.steamID.m_SteamID;
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("SteamID", steamID);
        info.AddValue("Seat", seatIndex);
    }

    public RGD_SnowmobileSeat(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "SteamID":
                    steamID = e.Value.ObjToValue<ulong>();
                    break;
                case "Seat":
                    seatIndex = e.Value.ObjToValue<int>();
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Defaults are Steam ID 0 and seat -1.
        steamID = 0;
        seatIndex = -1;
    }
    #endregion
}
