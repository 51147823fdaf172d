/*
 * Measures how far the local player rides a zipline and reports the distance on detach. Attaching
 * resets the count and the reference point. While attached, each time the player gets more than
 * one unit from that point, one unit is added and the point moves to the player.
 */
using UnityEngine;

public class ZiplineAchievementTracker : MonoBehaviour
{
    public Network_Player player;
    int minDistanceToTrack = 1;

    float ziplinedDistance;

    Vector3 calcPoint;

    private void Start()
    {
        if(player.IsLocalPlayer)
        {
            player.ZiplinePlayer.OnZiplineAttach += this.OnZipAttach;
            player.ZiplinePlayer.OnZiplineDeattach += this.OnZipDeattach;
        }    
    }

    private void Update()
    {
        if(player.IsLocalPlayer)
        {
            if(player.ZiplinePlayer.IsAttachedToZipline)
            {
                if(Vector3.Distance(player.transform.position, calcPoint) > minDistanceToTrack)
                {
                    ziplinedDistance += minDistanceToTrack;
                    calcPoint = player.transform.position;
                }
            }
        }
    }

    private void OnZipAttach()
    {
        ziplinedDistance = 0;
        calcPoint = player.transform.position;
    }

    private void OnZipDeattach()
    {
        if(ziplinedDistance > 0)
        {
            // The distance is counted in whole units, so a 3.7-unit ride reports 3.
            AchievementHandler.AddPlayerZiplineDistance(ziplinedDistance);
            ziplinedDistance = 0;
        }
    }
}
