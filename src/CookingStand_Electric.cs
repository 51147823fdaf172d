/*
 * Cooking stand that also handles battery insert, take and update messages. It passes them to the
 * electric block's battery when the message's batteryIndex matches that battery. Other messages,
 * and battery messages for another index, go to CookingStand.Deserialize.
 */
using System;
using UnityEngine;
using Steamworks;

public class CookingStand_Electric : CookingStand
{
    #region Hide Fields
    [HideInInspector]
    public Block_CookingStand_Electric electricCookingStand;

    #endregion

    protected override void Start()
    {
        base.Start();
        // The cast gives null when the block is not a Block_CookingStand_Electric.
        electricCookingStand = blockCookingStand as Block_CookingStand_Electric;
    }

    #region Monobehaviours

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Battery_Insert:
            case Messages.Battery_Take:
            case Messages.Battery_Update:
                Message_Battery Battery_msg = msg as Message_Battery;
                if(msg != null && Battery_msg.batteryIndex == electricCookingStand.battery.BatteryIndex)
                return electricCookingStand.battery.OnBatteryMessage(msg);
                // A battery message with a different index is not returned here and falls through
                // to the base handling.
                break;
        }
        return base.Deserialize(msg, remoteID);
    }

    
    #endregion
}
