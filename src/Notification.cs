/*
 * Holds a notification's identifier and an active flag that Show and Hide switch on and off.
 */
using UnityEngine;

public class Notification : MonoBehaviour
{
    public string identifier;
    public bool active = false;

    public virtual void Show()
    {
        active = true;
    }

    public virtual void Hide()
    {
        active = false;
    }
}
