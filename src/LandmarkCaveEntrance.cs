/*
 * Lets colliders pass through the landmark's terrain into a cave. When something enters the
 * trigger, collision between that collider and the terrain collider is switched off, and it is
 * switched back on when it exits. For the local player, Update also restores collision once
 * areaZone reports a normalized feet distance of zero or less. That check only starts after a 0.5
 * second delay following entry. On enable, a child NavMeshLink is toggled off and on after 5
 * seconds.
 */
using UnityEngine;
using UnityEngine.AI;

public class LandmarkCaveEntrance : MonoBehaviour
{
    [SerializeField] private TerrainCollider terrainCollider;
    private NavMeshLink navmeshLink;

    public AreaZone areaZone;

    public Collider playerCollider;
    public Network_Player localPlayer;
    

    private void OnValidate()
    {
        if (terrainCollider == null)
        {
            // Editor-time lookup: takes the first TerrainCollider, including inactive ones, under
            // the parent Landmark.
            Landmark l = GetComponentInParent<Landmark>(); 
            if(l != null)
            {
                terrainCollider = l.GetComponentInChildren<TerrainCollider>(true);
            }
        }
    }
    private void Update()
    {
        // Without an area zone, the component disables itself, which stops Update until something
        // enables it again.
        if(areaZone == null)
        {
            enabled = false;
            return; 
        }
        // The countdown restarts at 0.5 on every local-player entry, so the zone test waits half a
        // second after entering.
        if (canCheckZoneTimer > 0.0f)
        {
            canCheckZoneTimer -= Time.deltaTime;
            return;
        }

        //if player is no longer clipping with it, re-enable the collision
        if (localPlayer != null)
        {
            if (areaZone.GetNormalizedDistanceToPoint(localPlayer.FeetPosition) <= 0)
            {
                if (playerCollider != null)
                {
                    Physics.IgnoreCollision(terrainCollider, playerCollider, false);                    
                }
                // Clearing the references stops further zone checks until the local player enters
                // again.
                playerCollider = null;
                localPlayer = null;
            }
        }
    }

    private float canCheckZoneTimer = 0.5f;
    void OnTriggerEnter(Collider other)
    {
        Network_Player np = other.GetComponentInChildren<Network_Player>();
        if (np != null && np.IsLocalPlayer)
        {
            playerCollider = other;
            localPlayer = np;
            canCheckZoneTimer = 0.5f;
        }
        
        // Applied to every collider that enters, not only players.
        Physics.IgnoreCollision(terrainCollider, other, true);
    }   
    
    void OnTriggerExit(Collider other)
    {
        Physics.IgnoreCollision(terrainCollider, other, false);
    }

    private void OnEnable()
    {

        if (navmeshLink == null)
        {
            navmeshLink = GetComponentInChildren<NavMeshLink>();
        }
        if (navmeshLink != null)
        {    
            //re-enable the link after 5 seconds since it stops working after some time
            Invoke("FixLink", 5f);
        }
    }

    private void FixLink()
    {
        // Toggling the link off and then on again re-registers it with the navigation system.
        navmeshLink.enabled = false;
        navmeshLink.enabled = true;
    }

    private bool HasNoTerrainCollider()
    {
        return terrainCollider == null; 
    }
}
