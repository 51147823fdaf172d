/*
 * Each frame, compares the distance from checkFrom to the local player against checkDistance and
 * requests the achievement unlock while the player is inside; the request repeats every frame the
 * player stays in range. An editor gizmo draws the check radius around checkFrom.
 */
using UnityEngine;

public class LandmarkAchievement : MonoBehaviour
{
    public float checkDistance;
    public AchievementType achievementType;

    [SerializeField] private bool drawGizmosWhenNotSelected;

    [SerializeField] private Transform checkFrom;

    Network_Player localPlayer;

    // Start is called before the first frame update
    void Start()
    {        
        // The player may not exist yet at Start; CheckIfInDistance retries the lookup every frame
        // until it succeeds.
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        if (checkFrom == null)
        {
            // Falls back to this object's own position when no check point is assigned.
            checkFrom = transform; 
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateAchivementCheck(); 
    }

    private void OnDrawGizmos()
    {
        DrawSphereGizmo();
    }

    private void DrawSphereGizmo()
    {
        Gizmos.color = Color.black;
        if (checkFrom != null)
        {
            Gizmos.DrawWireSphere(checkFrom.position, checkDistance);
        }
    }

    private void UpdateAchivementCheck()
    {
        if(CheckIfInDistance())
        {
            UnlockLandmarkAchievement(); 
        }
    }

    private bool CheckIfInDistance()
    {
        if(localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        if (localPlayer == null)        
        {
            return false;
        }

        // Strict comparison: a player exactly at checkDistance does not count as inside.
        return Vector3.Distance(checkFrom.position, localPlayer.transform.position) < checkDistance; 
    }

    private void UnlockLandmarkAchievement()
    {
        AchievementHandler.UnlockAchievement(achievementType); 
    }
}
