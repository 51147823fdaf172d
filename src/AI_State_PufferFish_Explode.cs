/*
 * Makes a puffer fish expand and explode when it enters this state. On the host, EnterState calls
 * Explode, which sends the position to the other peers reliably and then starts the sequence. The
 * coroutine plays the expand sound and animation, waits delayBeforeExplode, plays the explosion
 * sound and particles, and destroys the fish. Only the host damages players within explosionRadius
 * who are not behind an obstruction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;

public class AI_State_PufferFish_Explode : AI_State
{

    [SerializeField] private float delayBeforeExplode = 1.0f;

    [SerializeField] private float explosionRadius = 3.0f;

    [SerializeField] private float explosionDamage = 3.0f;

    [SerializeField] private GameObject particlePrefab;

    [EventRef]
    [SerializeField] private string eventref_expand = string.Empty;

    [SerializeField, EventRef] private string eventref_explode = string.Empty;

    private AI_StateMachine_PufferFish stateMachinePufferFish;

    protected override void Awake()
    {
        base.Awake();
        stateMachinePufferFish = stateMachine as AI_StateMachine_PufferFish;
    }

    private void OnDrawGizmosSelected()
    {
        if (active)
        {
            Gizmos.color = new Color(1, 0, 0, 0.25f);
            Gizmos.DrawSphere(transform.position, explosionRadius);
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        if (Raft_Network.IsHost)
        {
            Explode(stateMachine.transform.position);
        }
    }

    public void Explode(Vector3 position)
    {
        if (Raft_Network.IsHost)
        {
            // The message carries the fish's current position; on the host this equals the
            // argument passed from EnterState.
            Message_NetworkBehaviour_ID_Vector3 m = new Message_NetworkBehaviour_ID_Vector3(Messages.PufferFish_Explode, stateMachinePufferFish.networkBehaviour.Network.NetworkIDManager, stateMachinePufferFish.networkBehaviour.ObjectIndex, stateMachine.transform.position);
            stateMachinePufferFish.networkBehaviour.Network.RPC(m, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        StartCoroutine(ExplodeCoroutine(position));
    }

    private IEnumerator ExplodeCoroutine(Vector3 position)
    {   
        RuntimeManager.PlayOneShot(eventref_expand, position);
        stateMachinePufferFish.animController.SetBool("Explode", true);
        yield return new WaitForSeconds(delayBeforeExplode);
        RuntimeManager.PlayOneShot(eventref_explode, position);
        // Sounds use the passed position, while particles and damage use wherever the fish is
        // after the delay.
        ParticleManager.PlaySystem("PufferFish_Explode", stateMachine.transform.position, Quaternion.LookRotation(Vector3.up), true);

        if (particlePrefab != null)
        {
            var ps = Instantiate(particlePrefab, stateMachine.transform.position, Quaternion.identity);
        }

        if (Raft_Network.IsHost)
        {
            DamageNearbyPlayers();
        }

        // Destroying the whole state machine object removes the fish on each peer that runs this
        // coroutine.
        Destroy(stateMachine.gameObject);
    }

    private void DamageNearbyPlayers()
    {
        Network_Host networkHost = ComponentManager<Network_Host>.Value;
        if (networkHost != null)
        {
            List<Network_Player> playersNearby = Helper.PlayersWithinRange(stateMachine.transform.position, explosionRadius);
            if (playersNearby != null)
            {
                foreach (Network_Player player in playersNearby)
                {
                    if (player == null)
                    {
                        continue;
                    }

                    // A ray from the fish along this offset that hits an obstruction within
                    // explosionRadius protects that player.
                    Vector3 pos = (player.transform.position - stateMachine.transform.position);
                    if (Physics.Raycast(stateMachine.transform.position, pos, explosionRadius, (int)LayerMasks.MASK_Obstruction))
                    {
                        continue;
                    }
                    else
                    {
                        networkHost.DamageEntity(player.Stats, null, explosionDamage, player.transform.position, -pos, EntityType.Enemy);
                    }
                }
            }
        }
    }
}
