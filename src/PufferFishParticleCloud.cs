/*
 * Runs a poison cloud for a set lifetime. When enabled, a coroutine waits cloudLifeTime, stops the
 * particles, waits for them to fade and destroys the object. On the host, Update counts time and
 * every tickRate seconds applies a poison buff to living players within cloudRadius. On every peer
 * it sets the emitter's damage parameter from the local player's distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;

public class PufferFishParticleCloud : MonoBehaviour
{
    [SerializeField] private float cloudRadius = 1.0f;

    [SerializeField] private float cloudLifeTime = 10.0f;

    [SerializeField] private float tickRate = 1.0f;

    [SerializeField] private ParticleSystem cloudParticles;

    [SerializeField] private SO_Buff_DOT buff_poison;

    /// <summary>
    /// Counts frame time and returns to 0 when it reaches tickRate; because it is serialized, a
    /// starting value can be set.
    /// </summary>
    [SerializeField] private float tickTimer;
    
    [SerializeField] private StudioEventEmitter cloudEmitter;

    private Network_Host network_Host;
    private Network_Player localPlayer;

    private void Start()
    {
        network_Host =  ComponentManager<Network_Host>.Value;
    }

    private void OnEnable()
    {
        StartCoroutine(RemoveCloud());
    }

    private void Update()
    {
        if (Raft_Network.IsHost)
        {
            tickTimer += Time.deltaTime;
            if (tickTimer >= tickRate)
            {
                // Resetting to zero drops any overshoot: with tickRate 1, a tick fired at 1.02 s
                // starts the next count from 0.
                tickTimer = 0;
                Tick();
            }
        }
        HandlePoisonSound();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 0, 0, 0.5f);
        Gizmos.DrawSphere(transform.position, cloudRadius);
    }

    private void HandlePoisonSound()
    {
        // The local player is looked up lazily, and the frame that first looks it up only caches
        // it.
        if(localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
            return;
        }

        var distance = Vector3.Distance(transform.position, localPlayer.transform.position);

        if(distance > cloudRadius)
        {
            cloudEmitter.SetParameter("damage", 0);
        }
        else
        {
            // Inside the radius the parameter is 1 minus the mapped distance; outside it, the
            // parameter is 0.
            cloudEmitter.SetParameter("damage", 1f - Helper.MapValue(0, cloudRadius, distance, 0, 1));
        }
    }

    private IEnumerator RemoveCloud()
    {
        yield return new WaitForSeconds(cloudLifeTime);
        if (cloudParticles != null)
        {
            cloudParticles.Stop();

            // Waiting until the particles are no longer alive lets them fade before the object is
            // destroyed.
            while (cloudParticles.IsAlive())
            {
                yield return null;
            }
        }
        Destroy(gameObject);
    }

    private void Tick()
    {
        if (!Raft_Network.IsHost)
        {
            return;
        }

        List<Network_Player> playersNearby = Helper.PlayersWithinRange(transform.position, cloudRadius);
        if (playersNearby != null)
        {
            for (var i = 0; i < playersNearby.Count; i++)
            {
                var player = playersNearby[i];
                if (player == null)
                {
                    continue;
                }
                if (player.PlayerScript.IsDead)
                {
                    continue;
                }
                // Direct damage is zero; the harm comes from the poison buff passed as the last
                // argument.
                network_Host.DamageEntity(player.Stats, null, 0f, player.transform.position, Vector3.up, EntityType.Enemy, buff_poison);

                // A kill is reported to analytics when the player is dead after this tick's buff.
                if (player.Stats.IsDead)
                {
                    AnalyticsHelper.CustomEventString(AnalyticsEvent.ANIMAL_KILLPLAYER, new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "AnimalType", AI_NetworkBehaviourType.PufferFish }
                    });
                }
            }
        }
    }
}
