/*
 * On use, the local player's buff manager receives the assigned buff if one is set, and the
 * configured FMOD one-shot plays at this object on any instance whose event reference is valid.
 */
using FMODUnity;
using UnityEngine;

public class ApplyBuffComponent : MonoBehaviour
{
    public SO_Buff buffEffect;

    [SerializeField]
    [EventRef]
    private string eventRef_applyBuff = string.Empty;

    private Network_Player playerNetwork;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    public void OnUse()
    {
        if (playerNetwork.IsLocalPlayer && buffEffect != null)
        {
            playerNetwork.Stats.buffManager.AddBuff(buffEffect);
        }

        if (eventRef_applyBuff.IsValid())
        {
            RuntimeManager.PlayOneShot(eventRef_applyBuff, transform.position);
        }
    }
}
