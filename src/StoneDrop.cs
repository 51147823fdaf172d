/*
 * Falling stone spawned by the stone bird. While it falls, its downward speed feeds the fall
 * sound's velocity parameter. Its first collision with something on collisionMask triggers one
 * impact. The impact plays a head-hit or ground sound and particles, depending on whether a player
 * was struck, then deals area damage and destroys the stone. Damage scales with the difficulty
 * multiplier for aiType, and each peer applies damage only to its own local player.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class StoneDrop : MonoBehaviour
{
    [SerializeField] private float damage = 20f;
    [SerializeField] private float aoeRange = 2f;
    [SerializeField] private float minYDistanceToDmg = 1.5f;
    [SerializeField] public Rigidbody rigidBody;
    [SerializeField] public AI_NetworkBehaviourType aiType;
    [SerializeField] private LayerMask collisionMask;
    [SerializeField] private LayerMask obstuctionMask;
    [SerializeField, EventRef] private string eventref_hitGround;
    [SerializeField, EventRef] private string eventref_hitPlayer;
    [SerializeField] private StudioEventEmitter eventEmitter_fallSound;

    private Network_Host network_Host;

    public float Damage
    {
        get 
        {
            // With base damage 20 and a multiplier of 1.5 the stone deals 30; without entity
            // variables for aiType it deals the base 20.
            EntityVariables entityVariables = GameModeValueManager.GetDifficultyEntityVariableFromAINetworkBehaviourType(aiType);

            if (entityVariables == null)
                return damage;
            else
                return damage * entityVariables.damageMultiplier;
        }
    }

    private void Start()
    {
        network_Host = ComponentManager<Network_Host>.Value;
    }

    private void Update()
    {
        if (eventEmitter_fallSound != null && rigidBody != null)
        {
            float maxFallingVelocity = 15f;
            // Only downward speed counts; any upward velocity clamps to 0 before the remap.
            float fallingVelocity = Mathf.Clamp(rigidBody.velocity.y, float.MinValue, 0f);
            fallingVelocity = fallingVelocity.Remap(-maxFallingVelocity, 0f, 0f, maxFallingVelocity);

            eventEmitter_fallSound.SetParameter("velocity", maxFallingVelocity - fallingVelocity);
        }
    }

    private bool hasProccedAoe = false;
    private void OnCollisionEnter(Collision collision)
    {
        // The flag limits the stone to one impact even if several colliders touch it before it is
        // destroyed.
        if (hasProccedAoe)
            return;

        if (Helper.ObjectIsOnLayer(collision.gameObject, collisionMask))
        {
            // Any collider under a Network_Player counts as a head hit, wherever on the player it
            // lands.
            Network_Player player = collision.gameObject.GetComponentInParent<Network_Player>();
            hasProccedAoe = true;
            OnStoneImpact(player != null);
        }
    }

    public void OnStoneImpact(bool hitPlayersHead)
    {
        if (hitPlayersHead)
        {
            RuntimeManager.PlayOneShot(eventref_hitPlayer, "velocity", 20f, transform.position);
            ParticleManager.PlaySystem("Vulture_StoneBreakHead", transform.position, true);
        }
        else
        {
            RuntimeManager.PlayOneShot(eventref_hitGround, transform.position);
            ParticleManager.PlaySystem("Vulture_StoneBreak", transform.position, true);
        }

        DamageAOE(transform.position);
        Destroy(gameObject);
    }

    private void DamageAOE(Vector3 centerPoint)
    {
        List<Network_Player> possibleTargetsWithinRange = Helper.PlayersWithinRange(transform.position, aoeRange, false, false);
        if (possibleTargetsWithinRange != null)
        {
            for (int i = 0; i < possibleTargetsWithinRange.Count; i++)
            {
                // Players within minYDistanceToDmg of the impact height are hit outright. Players
                // farther up or down are hit only with a clear line from 0.3 above the impact to
                // one unit above the player.
                if (Mathf.Abs(possibleTargetsWithinRange[i].transform.position.y - centerPoint.y) <= minYDistanceToDmg)
                {
                    DamagePlayer(possibleTargetsWithinRange[i], null);
                }
                else if (Helper.HasClearVision(centerPoint + Vector3.up * 0.3f, possibleTargetsWithinRange[i].transform.position + Vector3.up, obstuctionMask, QueryTriggerInteraction.Ignore))
                {
                    DamagePlayer(possibleTargetsWithinRange[i], null);
                }
            }
        }
    }

    private void DamagePlayer(Network_Player player, Transform hitTransform)
    {
        // Each peer damages only its own local player, so a struck player is damaged once, by
        // their own machine.
        if (player.IsLocalPlayer)
        {
            network_Host.DamageEntity(player.Stats, hitTransform, Damage, transform.position, Vector3.up, EntityType.Enemy, null);

            if (player.Stats.IsDead)
            {
                // Looks for the AI behaviour among the stone's parents; the kill is recorded with
                // the animal type only when one is found.
                AI_NetworkBehaviour AI_NetBehaviour = GetComponentInParent<AI_NetworkBehaviour>();

                if (AI_NetBehaviour != null)
                {
                    Dictionary<string, object> analyticsData = new Dictionary<string, object>() { { "AnimalType", AI_NetBehaviour.behaviourType } };
                    AnalyticsHelper.CustomEventString(AnalyticsEvent.ANIMAL_KILLPLAYER, analyticsData);
                }
            }
        }
    }
}
