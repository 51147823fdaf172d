/*
 * Networks the snowmobile. Each tick, the simulating peer sends its body pose, and Deserialize
 * routes incoming messages by type to pose storage, seat changes or impact sounds. On the host,
 * pose updates are accepted only from the current driver, and seat requests only from the player
 * they name. Message types this part does not handle fall through to the base class. The pose
 * message stores position and Euler angles as whole hundredths.
 */
using System;
using UnityEngine;

public partial class Snowmobile : MonoBehaviour_NetworkTick {
    /// <summary>
    /// Method called every network tick
    /// </summary>
    public override void Serialize_Update() {
        base.Serialize_Update();

        // The pose comes from the rigidbody's transform.
        this.AddMessage(new Message_Snowmobile_Update(
            Messages.Snowmobile_Update,
            Network.NetworkIDManager,
            ObjectIndex, body.transform.position, body.transform.eulerAngles)
        );
    }

    /// <summary>
    /// Method called when this object receives a message from the server or a client
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID) {
        switch (msg.Type) {
            case Messages.Snowmobile_Update:
                Message_Snowmobile_Update u = msg as Message_Snowmobile_Update;
                // The host accepts a pose only from the current driver; clients take it from
                // whoever sends it.
                if (Raft_Network.IsHost) {
                    Network_Player driver = DrivingPlayer;
                    if (driver == null || driver.steamID != remoteID) {
                        return false;
                    }
                }

                // Stored here; Update lerps toward it while the body is kinematic.
                networkPosition = u.Position;
                networkEuler = u.Euler;
                return true;
            case Messages.Snowmobile_TakeSeat:
                var takeSeatMsg = msg as Message_Snowmobile_TakeSeat;
                // The host rejects requests made on behalf of another player.
                if (Raft_Network.IsHost && takeSeatMsg.SteamID != remoteID) {
                    return false;
                }

                Network_Player playerToTakeSeat = Network.GetPlayerFromID(takeSeatMsg.SteamID);
                if (playerToTakeSeat == null) {
                    return false;
                }

                // The sender gets TryTakingSeat's result, with the seat index passed by ref into
                // the message.
                return TryTakingSeat(playerToTakeSeat, ref takeSeatMsg.seatIndex);
            case Messages.Snowmobile_LeaveSeat:
                var leaveSeatMsg = msg as Message_NetworkBehaviour_ID_SteamID;
                if (Raft_Network.IsHost && leaveSeatMsg.SteamID != remoteID) {
                    return false;
                }

                this.LeaveSeat(Network.GetPlayerFromID(leaveSeatMsg.SteamID));

                // This reports success whatever LeaveSeat did.
                return true;
            case Messages.Snowmobile_Impact:
                var impactMsg = msg as Message_NetworkBehaviour_ID_Float;
                // Passing false plays the sound locally without sending it on again.
                this.PlayImpactSound(impactMsg.floatValue, false);

                return true;
        }

        return base.Deserialize(msg, remoteID);
    }
}

[Serializable]
public class Message_Snowmobile_TakeSeat : Message_NetworkBehaviour_ID_SteamID {
    /// <summary>
    /// A value of -1 means no particular seat was asked for.
    /// </summary>
    public int seatIndex = -1;

    public Message_Snowmobile_TakeSeat(
        Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, ulong steamID,
        int seatIndex = -1) : base(type, behaviour, networkID_ObjectIndex, steamID)
    {
        this.seatIndex = seatIndex;
    }
}

[Serializable]
public class Message_Snowmobile_Update : Message_NetworkBehaviour_ID {
    /// <summary>
    /// Coordinates are stored as hundredths and truncated toward zero: 12.347 becomes 1234, which
    /// reads back as 12.34. The int range limits values to about ±21 million units.
    /// </summary>
    public int x, y, z;
    public int q, w, v;

    public Vector3 Position {
        get {
            return new Vector3(x / 100f, y / 100f, z / 100f);
        }
        set {
            x = (int)(value.x * 100);
            y = (int)(value.y * 100);
            z = (int)(value.z * 100);
        }
    }

    /// <summary>
    /// Angles use the same hundredths encoding; for example, 359.99 becomes 35999.
    /// </summary>
    public Vector3 Euler {
        get {
            return new Vector3(q / 100f, w / 100f, v / 100f);
        }
        set {
            q = (int)(value.x * 100);
            w = (int)(value.y * 100);
            v = (int)(value.z * 100);
        }
    }

    public Message_Snowmobile_Update(
        Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex,
        Vector3 position, Vector3 euler) : base(type, behaviour, networkID_ObjectIndex)
    {
        this.Position = position;
        this.Euler = euler;
    }
}

[Serializable]
public class Message_Snowmobile_Spawn : Message_NetworkBehaviour_ID {
    /// <summary>
    /// These carry the object and behaviour indices, like the pair in the save record.
    /// </summary>
    public uint mobileObjectIndex, mobileBehaviourIndex;

    public Message_Snowmobile_Spawn(
        Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex,
        uint mobileObjectIndex, uint mobileBehaviourIndex) : base(type, behaviour, networkID_ObjectIndex)
    {
        this.mobileObjectIndex = mobileObjectIndex;
        this.mobileBehaviourIndex = mobileBehaviourIndex;
    }
}
