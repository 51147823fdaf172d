/*
 * Runs a timed protective suit. Equipping sets a countdown, swaps the model's body and hair, hides
 * other worn equipment, and for the local player shows a buff icon and a suit image. Update counts
 * the timer down, and when it reaches zero only the local player sends the unequip message.
 * EquipNetworked applies the suit immediately on the host and relays it, while a client only sends
 * the request over P2P.
 */
using FMODUnity;
using System;
using System.Collections;
using UnityEngine;

public class HazmatSuit : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of every Equip, including refreshes of a suit already worn.
    /// </summary>
    public Action OnHazmatEquipped;

    [SerializeField]
    private Network_Player playerNetwork;

    [SerializeField, EventRef]
    private string eventRef_equip;
    [SerializeField, EventRef]
    private string eventRef_unEquip;
    /// <summary>
    /// Static cache shared by all instances, looked up the first time a local player changes the
    /// suit image.
    /// </summary>
    private static CanvasHelper canvas;

    [SerializeField]
    private float wearableTime = 5f;

    /// <summary>
    /// Equipped comes from the timer alone, so setting Timer to zero takes the suit off.
    /// </summary>
    public bool Equipped => Timer > 0f;
    public float Timer { get; set; }
    private BuffDisplayObject displayedBuff;

    void Update()
    {
        // While the player is dead, the remaining time stays frozen.
        if (playerNetwork.PlayerScript.IsDead) { return; }
        if (Timer > 0f)
        {
            Timer -= Time.deltaTime;
            if (Timer <= 0f)
            {
                Timer = 0f;
                // Only the owner reports expiry; remote copies just hold the timer at zero until
                // the unequip message reaches them.
                if (playerNetwork.IsLocalPlayer)
                {
                    UnEquipNetworked();
                }
            }
        }
    }

    /// <summary>
    /// The caller must start this with StartCoroutine; after the delay it acts like Equip.
    /// </summary>
    public IEnumerator EquipDelayed(float delay, float duration = -1f)
    {
        yield return new WaitForSeconds(delay);
        Equip(duration);
    }

    public void Equip(float duration = -1f)
    {
        // The sound plays only when putting the suit on, not when a worn suit's timer is
        // refreshed.
        if (!Equipped)
        {
            RuntimeManager.PlayOneShotSafe(eventRef_equip, transform.position);
        }

        // A negative duration means wearableTime: with wearableTime 5, Equip() gives 5 seconds and
        // Equip(2) gives 2.
        Timer = duration < 0f ? wearableTime : duration;
        playerNetwork.currentModel.UpdateArmAndBodyMesh();
        playerNetwork.PlayerEquipment.SetAllEquipmentModelVisible(false);
        playerNetwork.currentModel.ActivateHairStyle(HairStyle.Bald, false);
        if (playerNetwork.IsLocalPlayer)
        {
            // The buff is sized to wearableTime and starts with wearableTime - Timer already
            // elapsed, so Equip(2) with wearableTime 5 shows 3 of 5 seconds used.
            displayedBuff = ComponentManager<BuffDisplayer>.Value.DisplayBuff(BuffDisplayType.Hazmat_Good, wearableTime, wearableTime - Timer);
        }

        SetHazmatUIState(true);
        OnHazmatEquipped?.Invoke();
    }

    public void EquipNetworked(float duration = -1f)
    {
        Message_HazmatSuit message = new Message_HazmatSuit(Messages.HazmatSuit, playerNetwork, true, duration);

        if (Raft_Network.IsHost)
        {
            Equip(duration);
            playerNetwork.Network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            playerNetwork.SendP2P(message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public void UnEquip(bool onBuffExpired = false)
    {
        // onBuffExpired forces the sound even after the timer has reached zero and Equipped is
        // false.
        if (Equipped || onBuffExpired)
        {
            RuntimeManager.PlayOneShotSafe(eventRef_unEquip, transform.position);
        }


        Timer = 0f;
        playerNetwork.currentModel.UpdateArmAndBodyMesh();
        playerNetwork.PlayerEquipment.SetAllEquipmentModelVisible(true);
        // Restores the model's own hair style, undoing the bald style forced in Equip.
        playerNetwork.currentModel.ActivateHairStyle(playerNetwork.currentModel.CurrentHairStyle, false);
        // Expiring the buff here keeps the icon in step when the suit comes off early.
        if (playerNetwork.IsLocalPlayer && displayedBuff != null && !displayedBuff.isExpired)
        {
            displayedBuff.Expire();
        }

        SetHazmatUIState(false);
    }

    public void UnEquipNetworked()
    {
        playerNetwork.SendP2P(new Message_HazmatSuit(Messages.HazmatSuit, playerNetwork, false, -1f), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    private void SetHazmatUIState(bool state)
    {
        if (playerNetwork.IsLocalPlayer)
        {
            if (canvas == null) { canvas = ComponentManager<CanvasHelper>.Value; }

            canvas.hazmatSuitImage.SetActiveSafe(state);
        }
    }
}
