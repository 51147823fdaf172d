/*
 * Holds an integer weight and points its raycast redirect at a target. Initialize sets both.
 */
using UnityEngine;

public class ScaleWeight : MonoBehaviour
{
    [SerializeField] RaycastInteractable_Redirect redirect;

    int weight;
    public int Weight => weight;

    public void Initialize(RaycastInteractable target, int weight)
    {
        this.weight = weight;
        redirect.SetRaycastInteractableTarget(target);
    }
}
