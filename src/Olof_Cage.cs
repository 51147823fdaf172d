/*
 * Sets the Caged animator flag each time the cage is enabled, if an animator controller is
 * assigned.
 */
using UnityEngine;

public class Olof_Cage : MonoBehaviour
{
    [SerializeField] private AnimatorController animatorController;
    public void OnEnable()
    {
        if (animatorController != null)
        {
            animatorController.SetBool("Caged", true);
        }
    }
}
