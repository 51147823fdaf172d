/*
 * Sets the animator's Show flag, then calls Hide by name after timeOnScreen seconds, which clears
 * active so the manager moves on.
 */
using UnityEngine;

public class Notification_Animated : Notification
{
    [SerializeField] private float timeOnScreen = 1f;
    [SerializeField] Animator animator;

    public override void Show()
    {
        base.Show();
        animator.SetBool("Show", true);
        Invoke("Hide", timeOnScreen);
    }

    public override void Hide()
    {
        base.Hide();
        animator.SetBool("Show", false);
    }
}
