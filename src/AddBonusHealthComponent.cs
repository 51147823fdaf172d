/*
 * When used, adds the configured amount to the parent player's bonus-health stat, but only on the
 * local player's own instance.
 */
using UnityEngine;

public class AddBonusHealthComponent : MonoBehaviour
{
    [SerializeField] private float amount = default(float);

    private Network_Player playerNetwork;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    public void OnUse()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            playerNetwork.Stats.stat_BonusHealth.Value += amount;
        }
    }
}
