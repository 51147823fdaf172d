/*
 * Tracks the wet bricks that are drying and keeps them in step across the multiplayer session. All
 * instances share one static brick list, which a scene-start event clears. A create message copies
 * that list when it is built and restores each brick on the receiving side by its ObjectIndex.
 * Pickup and drying-complete messages look a brick up by the same index and then run the matching
 * local action. A pickup plays the grab animation, gives the item only to the local player,
 * removes the brick from the list and destroys its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using System;

public class PlayerNetworkManager : MonoBehaviour_Network, SceneEventInterface
{
    public bool IsAttached;

    Network_Player playerNetwork;

    void Start()
    {
        // PickupWetBrick repeats this lookup when the field is still null, so a pickup handled
        // before Start has run still finds the player.
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.Start_Initialize:
                // allBricks is static and outlives a scene, so entries left from the previous
                // session are dropped here before new bricks register.
                allBricks.Clear();
                break;
        }
    }

    public void PickupWetBrick(Brick_Wet brick)
    {
        if(brick == null)
        {
            return;
        }

        if(playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        // This runs for every player's pickup, remote ones included, so every peer sees the grab.
        playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);

        //Only add inventory item for local player
        if(playerNetwork.IsLocalPlayer)
        {
            // Each client runs this method for pickups by any player, so without the check a
            // remote player's pickup would also fill this client's inventory.
            playerNetwork.Inventory.AddItem(brick.pickup.item.UniqueName, brick.pickup.amount);
        }
        

        //Remove wet brick from the networked pool if it's still there.
        if(allBricks != null)
        {
            allBricks.Remove(brick);
        }

        // The GameObject is destroyed on every peer that handles the pickup, so the brick vanishes
        // everywhere.
        Destroy(brick.gameObject);
    }

    public Brick_Wet GetBrickByObjectIndex(uint objectIndex)
    {
        // List.Find returns the first brick whose ObjectIndex matches, or null when none does, and
        // callers check for that null.
        return allBricks.Find(b => b.ObjectIndex == objectIndex);
    }

    /// <summary>
    /// Static and shared by all instances; Message_PlayerNetworkManager_Create reads it directly to
    /// build its snapshot.
    /// </summary>
    public static List<Brick_Wet> allBricks = new List<Brick_Wet>();

#region Serialization
    public override void Serialize_Create()
    {
        // The message constructor copies allBricks at this moment, so bricks added later are not
        // part of this message.
        AddMessage(new Message_PlayerNetworkManager_Create(Messages.PlayerNetworkManager_Create, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.PlayerNetworkManager_Create:
                Message_PlayerNetworkManager_Create msgCreate = msg as Message_PlayerNetworkManager_Create;
                msgCreate.Restore(this, msgCreate);
                return false;
            case Messages.Brick_Pickup:
                Message_Brick msgPickupBrick = msg as Message_Brick;
                Brick_Wet brickPickup = GetBrickByObjectIndex(msgPickupBrick.brickObjectIndex);

                // Returns true only when the brick exists here and was handled; an unknown index
                // does nothing and returns false.
                if(brickPickup != null)
                {
                    PickupWetBrick(brickPickup);
                    return true;
                }
                return false;
            case Messages.Brick_Complete:
                Message_Brick msg_Brick = msg as Message_Brick;
                Brick_Wet brickComplete = GetBrickByObjectIndex(msg_Brick.brickObjectIndex);

                if (brickComplete != null)
                {
                    // Drying completion arrives by message and is applied to the local copy of the
                    // brick with the same ObjectIndex.
                    brickComplete.OnFinishedDrying();
                    return true;
                }
                return false;
            default:
                return false;
        }
    }
#endregion
}

[Serializable]
public class Message_PlayerNetworkManager_Create : Message_NetworkBehaviour
{
    public RGD_Brick[] rgdBricks;

    public Message_PlayerNetworkManager_Create(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
    {
        // Building the message fills rgdBricks at once, one RGD_Brick per entry in allBricks, in
        // list order.
        AddBricks();
    }

    public void Restore(PlayerNetworkManager manager, Message_PlayerNetworkManager_Create msgCreate)
    {
        RestoreBricks(manager, msgCreate);
    }

    public void AddBricks()
    {
        rgdBricks = new RGD_Brick[PlayerNetworkManager.allBricks.Count];

        for (int i = 0; i < PlayerNetworkManager.allBricks.Count; i++)
        {
            rgdBricks[i] = new RGD_Brick(RGDType.Block_Brick, PlayerNetworkManager.allBricks[i]);
        }
    }

    public void RestoreBricks(PlayerNetworkManager manager, Message_PlayerNetworkManager_Create msg)
    {
        foreach (RGD_Brick rgdBrick in rgdBricks)
        {
            // Restoring depends on a brick with the same ObjectIndex already being registered in
            // allBricks on the receiving side.
            rgdBrick.RestoreBrick(manager.GetBrickByObjectIndex(rgdBrick.brickObjectIndex));
        }
    }
}
