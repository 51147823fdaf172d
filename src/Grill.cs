/*
 * Responds to the mouse entering and leaving the object by checking for an assigned animator and
 * cooking stand, with no further action.
 */
using UnityEngine;

public class Grill : MonoBehaviour
{
    [SerializeField] private Animator anim = null;
    [SerializeField] private Block_CookingStand cookingStand = null;

    private void OnMouseEnter()
    {
        if (anim != null)
        {
            if (cookingStand != null)
            {
            }
        }
    }

    private void OnMouseExit()
    {
        if (anim != null)
        {
            if (cookingStand != null)
            {
            }
        }
    }
}
