/*
 * Keeps the list of user records for each world, with each record keyed by the world's GUID string
 * and a Steam ID. AddUser creates a record for a new world and player pair, or re-saves the
 * existing one, so there is at most one record per pair. The two GetUser overloads do linear
 * searches by world alone or by world and player. The list is serialized as a single "Users"
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#pragma warning disable 649
[Serializable]
public class RGD_Users : RGD
{
    public List<RGD_User> users = new List<RGD_User>();

    /// <summary>
    /// The type is fixed to Users and the sorting order to First.
    /// </summary>
    public RGD_Users() : base(RGDType.Users, RGDSortingOrder.First)
    {
    }

    public void AddUser(Guid worldGuid, Network_Player player)
    {
        // Rebuilds the list if it is null, which is the value SetDefaults assigns.
        if (users == null)
        {
            users = new List<RGD_User>();
        }

        // Matches on both the world and the player's Steam ID, so the same player in different
        // worlds gets separate records.
        var user = GetUser(worldGuid, player.steamID.m_SteamID);

        if (user == null)
        {
            user = new RGD_User(worldGuid.ToString(), player);
            users.Add(user);
        }
        else
        {
            user.ReSave(player);
        }
    }

    /// <summary>
    /// Returns the first record for the world, whatever the player, or null if none matches.
    /// </summary>
    public RGD_User GetUser(Guid worldGuid)
    {
        for (int i = 0; i < users.Count; i++)
        {
            RGD_User user = users[i];
            // The GUID is compared in its ToString form, the same form AddUser stores, so both
            // sides use the same format.
            if (user.worldGuid == worldGuid.ToString())
            {
                return user;
            }
        }
        return null;
    }

    public RGD_User GetUser(Guid worldGuid, ulong steamID)
    {
        for (int i = 0; i < users.Count; i++)
        {
            RGD_User user = users[i];
            if (user.worldGuid == worldGuid.ToString() && user.steamID == steamID)
            {
                return user;
            }
        }
        return null;
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Users", users);
    }

    public RGD_Users(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "Users":
                    users = (List<RGD_User>)e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        users = null;
    }

    #endregion
}
