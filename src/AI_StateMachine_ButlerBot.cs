/*
 * Butler robot that scrolls its track texture with the animator speed, plays a track sound while
 * moving, and shows one face screen at a time. Damage, death and state machine messages pick the
 * face, and a damaged face reverts to normal after half a second unless the stunned face is
 * showing.
 */
using UnityEngine;

public class AI_StateMachine_ButlerBot : AI_StateMachine_Animal
{
    [SerializeField]
    private GameObject  screen_Help,
                        screen_Damaged,
                        screen_Normal,
                        screen_Stunned;

    [SerializeField]
    private Renderer tracksRenderer;
    [SerializeField]
    private float trackSpeedModifier = 2;
    [SerializeField]
    private FMODUnity.StudioEventEmitter emitter_Tracks = null;

    MaterialPropertyBlock materialPropBlock;
    float trackOffset = 0;
    public override void Awake()
    {
        base.Awake();
    }
    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();
        if (materialPropBlock == null)
            materialPropBlock = new MaterialPropertyBlock();

        // Speed is read as an int here; the offset grows by speed times modifier per second, so
        // Speed 1 with the default modifier 2 advances it by 0.04 over a 0.02 second frame.
        float anim_speed = animController.GetInt("Speed");

        trackOffset += anim_speed * trackSpeedModifier * Time.deltaTime;

        // The block is read from and written to material slot 1 only, leaving the other materials
        // untouched.
        tracksRenderer.GetPropertyBlock(materialPropBlock, 1);
        materialPropBlock.SetFloat("_Offset", trackOffset);
        tracksRenderer.SetPropertyBlock(materialPropBlock, 1);

        if (emitter_Tracks != null)
        {
            if (anim_speed != 0)
            {
                emitter_Tracks.PlaySafe();
            }
            else
            {
                emitter_Tracks.StopSafe();
            }
        }
    }
    /// <summary>
    /// Left empty so the host does not announce a picked-up butler bot as dead.
    /// </summary>
    protected override void OnPickedUp()
    {

    }
    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        if(currentState != deadState && currentState != decayState)
        {
            ShowFace("Screen_Damaged");
            base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
        }
    }
    protected override void OnDeath(EntityType damageType)
    {
        base.OnDeath(damageType);
        ShowFace("Screen_Stunned");
    }

    public override void OnStateMachineMessage(AIStateEvent eventType, string message)
    {
        base.OnStateMachineMessage(eventType, message);
        // The message string is used directly as a face name; a name that matches no case leaves
        // every screen hidden.
        ShowFace(message);
    }
    protected override void Animation_Damage(float damage)
    {
        if(networkBehaviour.networkEntity.stat_health.Value > 0)
        base.Animation_Damage(damage);
    }
    void ShowFace(string faceName)
    {
        // The stunned face outranks the damaged one, so a hit after stunning does not hide it.
        if (faceName == "Screen_Damaged" && screen_Stunned.gameObject.activeSelf)
            return;
        screen_Normal.SetActiveSafe(false);
        screen_Stunned.SetActiveSafe(false);
        screen_Help.SetActiveSafe(false);
        screen_Damaged.SetActiveSafe(false);
        // Cancelling the pending reset stops an earlier damaged face from switching a newer face
        // back to normal.
        CancelInvoke("ResetDamagedFace");
        switch (faceName)
        {
            case "Screen_Normal":
                screen_Normal.SetActiveSafe(true);
                break;
            case "Screen_Stunned":
                screen_Stunned.SetActiveSafe(true);
                break;
            case "Screen_Help":
                screen_Help.SetActiveSafe(true);
                break;
            case "Screen_Damaged":
                if(!screen_Stunned.gameObject.activeSelf)
                {
                    screen_Damaged.SetActiveSafe(true);
                    Invoke("ResetDamagedFace", 0.5f);
                }
                break;
        }
    }
    void ResetDamagedFace()
    {
        ShowFace("Screen_Normal");
    }

}
