/*
 * Keeps the shear tool's own animator in step with the player's ItemHit state on every client. The
 * local player copies the value from its animator each Update, and remote copies take it from the
 * network update event they subscribe to in Start. Deselecting the tool clears the value, and
 * Animation_Shear plays the use sound at the tool.
 */
using UnityEngine;

/// <summary>
/// Hitting animal and shearing requires syncing of the hammer
/// </summary>
public class ResourceCollector_Shear : ResourceCollector
{
    [SerializeField]
    private Animator shearAnimator;

    [FMODUnity.EventRef, SerializeField]
    private string eventRef_shearUse;

    protected override void Start()
    {
        base.Start();

        if (!playerNetwork.IsLocalPlayer)
        {
            playerNetwork.Animator.Action_OnDeSerializeNetworkProperties += OnNetworkProperties;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (playerNetwork != null && playerNetwork.Animator != null)
        {
            playerNetwork.Animator.Action_OnDeSerializeNetworkProperties -= OnNetworkProperties;
        }
    }

    protected override bool Update()
    {
        base.Update();

        // Copy our current animations
        if (playerNetwork.IsLocalPlayer)
        {
            shearAnimator.SetBool("ItemHit", playerNetwork.Animator.anim.GetBool("ItemHit"));
        }
        return true;
    }

    void OnNetworkProperties(Message_Player_Update msg)
    {
        // Network updates are ignored while the tool is not active in the hierarchy.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        if (playerNetwork.IsLocalPlayer == false)
        {
            shearAnimator.SetBool("ItemHit", msg.Anim_ItemHit);
        }
    }

    public void Animation_Shear()
    {
        if (eventRef_shearUse.IsValid())
        {
            FMODUnity.RuntimeManager.PlayOneShot(eventRef_shearUse, this.transform.position);
        }
    }

    protected override void OnToolDeSelect()
    {
        base.OnToolDeSelect();
        shearAnimator.SetBool("ItemHit", false);
    }
}
