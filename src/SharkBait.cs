/*
 * A thrown bait block that, on hitting water, registers itself in the sharks' bait list, detaches
 * from the raft and floats at the surface. It then polls its distance to the raft until it drifts
 * away. World shifts are applied to it by hand because it has no parent to carry it.
 */
using System;
using System.Collections;
using UnityEngine;

public class SharkBait : Block
{
    /// <summary>
    /// Unsubscribes only if OnHitWater subscribed. Shark children are unparented first so that they
    /// are not destroyed together with the bait.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        bool flag = this.initialized;
        if (flag)
        {
            WorldShiftManager.OnWorldShift -= this.OnWorldShift;
        }
        base.transform.UnparentChildrenOfComponentType<AI_StateMachine_Shark>();
        bool flag2 = AI_StateMachine_Shark.sharkBaitsInWorld != null && AI_StateMachine_Shark.sharkBaitsInWorld.Contains(this);
        if (flag2)
        {
            AI_StateMachine_Shark.sharkBaitsInWorld.Remove(this);
        }
    }

    /// <summary>
    /// Registration in the bait list happens on every call without duplicates, but setup runs only
    /// once because of initialized.
    /// </summary>
    public void OnHitWater()
    {
        bool flag = !AI_StateMachine_Shark.sharkBaitsInWorld.Contains(this);
        if (flag)
        {
            AI_StateMachine_Shark.sharkBaitsInWorld.Add(this);
        }
        bool flag2 = this.initialized;
        if (!flag2)
        {
            this.initialized = true;
            base.transform.eulerAngles = new Vector3(0f, base.transform.eulerAngles.y, 0f);
            base.transform.SetParent(null);
            base.gameObject.SetLayerRecursivly(LayerMasks.MASK_Default.value);
            // Health is scaled by the game mode multiplier and truncated to an int; for example,
            // 100 × 1.5 gives 150 and 100 × 0.33 gives 33.
            this.MaxHealth = (int)((float)this.MaxHealth * GameModeValueManager.GetCurrentGameModeValue().itemSpecificVariables.sharkBaitHealthMultiplier);
            this.SetHealth(this.MaxHealth);
            // Without its Rigidbody the bait stops falling, and WaterFloatOxygenBounds with
            // setToSurface takes over keeping it at the surface.
            UnityEngine.Object.Destroy(base.GetComponent<Rigidbody>());
            base.GetComponent<WaterFloatOxygenBounds>().setToSurface = true;
            base.StartCoroutine(this.CheckForRemove());
            WorldShiftManager.OnWorldShift += this.OnWorldShift;
        }
    }

    /// <summary>
    /// The bait is unparented, so it is moved opposite to the shift to keep its place relative to
    /// the shifted world.
    /// </summary>
    private void OnWorldShift(Vector3 shift)
    {
        base.transform.position -= shift;
    }

    /// <summary>
    /// Checks every 3 seconds and removes the bait once it is 500 units or more from the raft.
    /// While the bait is attacked or no raft is found, distance keeps its last value, so no removal
    /// can start then.
    /// </summary>
    private IEnumerator CheckForRemove()
    {
        float distance = 0f;
        do
        {
            yield return new WaitForSeconds(3f);
            bool flag = SharkBait.raftTransform == null;
            if (flag)
            {
                Raft raft = ComponentManager<Raft>.Value;
                bool flag2 = raft != null;
                if (flag2)
                {
                    SharkBait.raftTransform = raft.transform;
                }
            }
            bool flag3 = !(SharkBait.raftTransform == null) && !this.isAttacked;
            if (flag3)
            {
                distance = Vector3.Distance(base.transform.position, SharkBait.raftTransform.position);
            }
        }
        while (distance < 500f);
        base.transform.UnparentChildrenOfComponentType<AI_StateMachine_Shark>();
        UnityEngine.Object.Destroy(base.gameObject);
        yield break;
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Sharkbait(RGDType.Block_Sharkbait, this);
    }

    public bool isAttacked;

    /// <summary>
    /// Shared by all baits and looked up once, the first time a check finds it unset.
    /// </summary>
    private static Transform raftTransform;

    private const float checkTimerMin = 0.05f;

    private bool initialized;
}
