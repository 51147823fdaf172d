/*
 * Flags whether this object's trigger overlaps a collider on an edgeMask layer, and keeps the last
 * such object.
 */
using UnityEngine;

public class JumpOutOfWaterChecker : MonoBehaviour
{
    public bool isCloseToEdge = false;
    public LayerMask edgeMask;
    public GameObject edge;

    void OnTriggerStay(Collider other) 
    {   
        // Tests the collider's layer bit against the mask; Stay sets the flag again on each
        // physics step while an edge still overlaps.
        if (((1 << other.transform.gameObject.layer) & edgeMask) != 0) 
        { 
            isCloseToEdge = true;
            edge = other.gameObject; 
        }
    }

    void OnTriggerExit(Collider other) 
    {  
        if (((1 << other.transform.gameObject.layer) & edgeMask) != 0) 
        { 
            isCloseToEdge = false;
            edge = null; 
        } 
    }
}
