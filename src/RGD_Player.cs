/*
 * Captures a player's state from a live Network_Player and writes it back with RestorePlayer. The
 * saved state covers position, yaw, survival stats, hazmat timer, death, inventory, world-shift
 * count, offset from the raft and active buffs. GetObjectData and the serialization constructor
 * move each field under a fixed name. RestorePlayer applies the state in this order: parent and
 * position, rotation, stats, inventory, hazmat suit, buffs, and finally death. The defaults serve
 * as markers: -1 for a stat means "leave it unchanged", and a positive-infinity vector means "no
 * saved position".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_Player : SerializableBehaviour
{
    /// <summary>
    /// This is a local position when parentedToRaft is true and a world position otherwise.
    /// </summary>
    public SerializableVector3 Position;
    /// <summary>
    /// World-space difference between player and raft, used when the world has shifted since the
    /// save.
    /// </summary>
    public SerializableVector3 RaftOffset;
    public float rotY;
    public float hunger;
    public float bonusHunger;
    public float thirst;
    public float bonusThirst;
    public float health;
    public float bonusHealth;
    public float oxygen;
    /// <summary>
    /// This is only written when the player has a hazmat suit; otherwise it stays 0 and no suit is
    /// equipped on restore.
    /// </summary>
    public float hazmatSuitTimer;
    public bool dead;
    public RGD_PlayerInventory rgdInventory;
    public bool parentedToRaft;
    /// <summary>
    /// The world shift counter at save time, compared on restore to decide whether the world
    /// position is still valid.
    /// </summary>
    public int shiftCount;
    public RGD_Buff[] rgdBuffs;

    public RGD_Player(Network_Player player)
    {
        this.parentedToRaft = player.PersonController.HasRaftAsParent;
        if (this.parentedToRaft)
        {
            // Local position is used here so the player lands at the same spot on the raft
            // wherever the raft has moved.
            this.Position = new SerializableVector3(player.transform.localPosition);
        }
        else
        {
            this.Position = new SerializableVector3(player.transform.position);
        }

        // Only yaw is kept; restore zeroes pitch and roll.
        this.rotY = player.transform.localEulerAngles.y;

        PlayerStats stats = player.Stats;

        // Hunger and thirst each save the larger of the stat's target and current value. For
        // example, target 0.8 and current 0.6 save 0.8; target 0.3 and current 0.5 save 0.5.
        this.hunger = stats.stat_hunger.Normal.statTarget.NormalValue > stats.stat_hunger.Normal.NormalValue ? stats.stat_hunger.Normal.statTarget.NormalValue : stats.stat_hunger.Normal.NormalValue;
        this.bonusHunger = stats.stat_hunger.Bonus.statTarget.NormalValue > stats.stat_hunger.Bonus.NormalValue ? stats.stat_hunger.Bonus.statTarget.NormalValue : stats.stat_hunger.Bonus.NormalValue;

        this.thirst = stats.stat_thirst.Normal.statTarget.NormalValue > stats.stat_thirst.Normal.NormalValue ? stats.stat_thirst.Normal.statTarget.NormalValue : stats.stat_thirst.Normal.NormalValue;
        this.bonusThirst = stats.stat_thirst.Bonus.statTarget.NormalValue > stats.stat_thirst.Bonus.NormalValue ? stats.stat_thirst.Bonus.statTarget.NormalValue : stats.stat_thirst.Bonus.NormalValue;

        // Health, bonus health and oxygen are saved as their current values, with no target
        // comparison.
        this.health = stats.stat_health.NormalValue;
        this.bonusHealth = stats.stat_BonusHealth.NormalValue;

        this.oxygen = stats.stat_oxygen.NormalValue;

        if (player.HazmatSuit != null)
            this.hazmatSuitTimer = player.HazmatSuit.Timer;

        this.dead = player.PlayerScript.IsDead;

        // inventory
        if (player.Inventory != null)
        {
            this.rgdInventory = new RGD_PlayerInventory(player.Inventory);
        }

        // This needs a Network_Host with a worldShiftManager and a Raft to be registered with
        // ComponentManager at save time.
        this.shiftCount = ComponentManager<Network_Host>.Value.worldShiftManager.shiftCounter;
        this.RaftOffset = new SerializableVector3(player.transform.position - ComponentManager<Raft>.Value.transform.position);

        // The array matches the buff list in length. Null buffs leave null slots, and a null or
        // empty list leaves rgdBuffs null.
        List<Buff> buffs = player.BuffManager.buffs;
        if (buffs != null && buffs.Count > 0)
        {
            this.rgdBuffs = new RGD_Buff[buffs.Count];

            for (int i = 0; i < rgdBuffs.Length; i++)
            {
                if (buffs[i] != null)
                {
                    rgdBuffs[i] = new RGD_Buff(buffs[i]);
                }
            }
        }
    }

    public void RestorePlayer(Network_Player player)
    {
        // The respawn bed is looked up once and may be null; both fallback branches check it.
        GameObject respawnPointBed = GameObject.FindWithTag("RespawnPointBed");

        // Set player position
        if (parentedToRaft)
        {
            // The player is parented to the locked pivot before localPosition is set, so the saved
            // local coordinates are read relative to it.
            player.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);

            // Positive infinity is the default for a save without a position. The player goes to
            // the respawn bed, or else 1.5 units above the pivot origin.
            if (this.Position.Value.Equals(Vector3.positiveInfinity))
            {
                if (respawnPointBed != null)
                {
                    player.transform.position = respawnPointBed.transform.position;
                }
                else
                {
                    player.transform.localPosition = new Vector3(0f, 1.5f, 0f);
                }
            }
            else
            {
                player.transform.localPosition = Position.Value;
            }
        }
        else
        {
            player.transform.SetParent(null);

            WorldShiftManager shiftingBase = ComponentManager<Network_Host>.Value.worldShiftManager;
            // A saved count of 3 against a received count of 5 means the world has shifted, so the
            // player is placed at the raft position plus the saved offset. Equal counts reuse the
            // saved world position.
            if (shiftCount != shiftingBase.recievedShiftCount)
            {
                // The local counter is brought in line with the received count before the player
                // is placed.
                shiftingBase.shiftCounter = shiftingBase.recievedShiftCount;

                if (this.RaftOffset.Value.Equals(Vector3.positiveInfinity))
                {
                    if (respawnPointBed != null)
                    {
                        player.transform.position = respawnPointBed.transform.position;
                    }
                    else
                    {
                        // With no offset and no bed, the player is parented back to the pivot and
                        // placed just above its origin.
                        player.transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
                        player.transform.localPosition = new Vector3(0f, 1.5f, 0f);
                    }
                }
                else
                {
                    player.transform.position = ComponentManager<Raft>.Value.transform.position + RaftOffset.Value;
                }
            }
            else
            {
                player.transform.position = Position.Value;
            }
        }
        player.transform.localEulerAngles = new Vector3(0f, rotY, 0f);

        // This only runs for the local player, after the position above has been applied.
        if (player.IsLocalPlayer)
            player.SetToValidSpawnPoint();

        PlayerStats stats = player.Stats;

        // Each stat is only written when it differs from the -1 default. A save missing a stat
        // therefore leaves the player's current value in place.
        if (hunger != -1f)
        {
            player.Stats.stat_hunger.Normal.NormalValue = this.hunger;
        }

        if (bonusHunger != -1f)
        {
            player.Stats.stat_hunger.Bonus.NormalValue = this.bonusHunger;
        }

        if (thirst != -1f)
        {
            player.Stats.stat_thirst.Normal.NormalValue = this.thirst;
        }

        if (bonusThirst != -1f)
        {
            player.Stats.stat_thirst.Bonus.NormalValue = this.bonusThirst;
        }

        if (health != -1f)
        {
            player.Stats.stat_health.NormalValue = this.health;
        }

        if (bonusHealth != -1f)
        {
            player.Stats.stat_BonusHealth.NormalValue = this.bonusHealth;
        }

        if (oxygen != -1f)
        {
            player.Stats.stat_oxygen.NormalValue = this.oxygen;
        }

        if (rgdInventory != null)
        {
            // The saved inventory is written into the player's existing Inventory.
            rgdInventory.RestoreInventory(player.Inventory);
        }

        // A dead player is not given the suit, even with time left on the timer.
        if (hazmatSuitTimer > 0f && !this.dead && player.HazmatSuit != null)
        {
            player.HazmatSuit.EquipNetworked(hazmatSuitTimer);
        }

        if (rgdBuffs != null && rgdBuffs.Length > 0)
        {
            for (int i = 0; i < rgdBuffs.Length; i++)
            {
                RGD_Buff rgd_Buff = rgdBuffs[i];
                // Buffs with a negative timer or a negative index are skipped. The timer is
                // applied only when AddBuff returns a buff.
                if (rgd_Buff != null && !(rgd_Buff.NormalizedTimer < 0f))
                {
                    int buffIndex = rgd_Buff.UniqueBuffIndex;
                    if (buffIndex >= 0)
                    {
                        Buff newBuff = player.BuffManager.AddBuff(BuffManager.GetBuffFromIndex(buffIndex));

                        if (newBuff != null)
                        {
                            newBuff.SetNormalizedTimer(rgd_Buff.NormalizedTimer);
                        }
                    }
                }
            }
        }

        if (this.dead)
        {
            // Death comes last, after position, stats, inventory and buffs are applied, and runs
            // as a coroutine on the player.
            player.StartCoroutine(player.PlayerScript.KillLater(2f, true, true));
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("Position", Position);
        info.AddValue("RotY", rotY);
        info.AddValue("ParentedToRaft", parentedToRaft);
        info.AddValue("Hunger", hunger);
        info.AddValue("BonusHunger", bonusHunger);
        info.AddValue("BonusThirst", bonusThirst);
        info.AddValue("Thirst", thirst);
        info.AddValue("Health", health);
        info.AddValue("BonusHealth", bonusHealth);
        info.AddValue("Oxygen", oxygen);
        info.AddValue("Dead", dead);
        info.AddValue("Inventory", rgdInventory);
        info.AddValue("ShiftCount", shiftCount);
        info.AddValue("RaftOffset", RaftOffset);
        info.AddValue("Buffs", rgdBuffs);
    }

    /// <summary>
    /// Entries with unknown names are ignored; fields with no entry keep the value they held before
    /// the loop.
    /// </summary>
    public RGD_Player(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "Position":
                    this.Position = (SerializableVector3)entry.Value;
                    break;
                case "RotY":
                    this.rotY = (float)entry.Value;
                    break;
                case "ParentedToRaft":
                    this.parentedToRaft = (bool)entry.Value;
                    break;
                case "Hunger":
                    this.hunger = (float)entry.Value;
                    break;
                case "BonusHunger":
                    this.bonusHunger = (float)entry.Value;
                    break;
                case "Thirst":
                    this.thirst = (float)entry.Value;
                    break;
                case "BonusThirst":
                    this.bonusThirst = (float)entry.Value;
                    break;
                case "Health":
                    this.health = (float)entry.Value;
                    break;
                case "BonusHealth":
                    this.bonusHealth = (float)entry.Value;
                    break;
                case "Oxygen":
                    this.oxygen = (float)entry.Value;
                    break;
                case "Dead":
                    this.dead = (bool)entry.Value;
                    break;
                case "Inventory":
                    this.rgdInventory = (RGD_PlayerInventory)entry.Value;
                    break;
                case "ShiftCount":
                    this.shiftCount = (int)entry.Value;
                    break;
                case "RaftOffset":
                    this.RaftOffset = (SerializableVector3)entry.Value;
                    break;
                case "Buffs":
                    this.rgdBuffs = (RGD_Buff[])entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // Positive infinity marks "no saved position" for both Position and RaftOffset, and
        // RestorePlayer checks for it.
        this.Position = new SerializableVector3(Vector3.positiveInfinity);
        this.RaftOffset = new SerializableVector3(Vector3.positiveInfinity);
        this.rotY = 0f;
        this.parentedToRaft = false;
        // -1 marks each stat as unsaved so that RestorePlayer skips it.
        this.hunger = -1f;
        this.bonusHunger = -1f;
        this.thirst = -1f;
        this.bonusThirst = -1f;
        this.health = -1f;
        this.bonusHealth = -1f;
        this.oxygen = -1f;
        this.dead = false;
        this.rgdInventory = null;
        // -1 is the default shift count for a save with no count.
        this.shiftCount = -1;
        this.rgdBuffs = null;
    }
}
