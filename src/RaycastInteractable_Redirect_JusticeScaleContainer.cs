/*
 * Exposes the target RaycastInteractable only when the scale can take more weight and the local
 * player is grounded and within maxPlayerYDiff of this object vertically; otherwise it returns
 * null. The player is looked up lazily and cached.
 */
using UnityEngine;

public class RaycastInteractable_Redirect_JusticeScaleContainer : RaycastInteractable_Redirect {
    public override RaycastInteractable RaycastInteractable {
        get {
            if (localPlayer == null) {
                localPlayer = ComponentManager<Network_Player>.Value;
            }

            // With the default 0.25, a player at y 10.2 beside a container at y 10.0 passes
            // (difference 0.2), and a player at y 10.3 does not.
            if (scale.CanAddWeight && localPlayer != null && localPlayer.PersonController.IsConsideredGrounded && Mathf.Abs(transform.position.y - localPlayer.transform.position.y) <= maxPlayerYDiff) {
                return raycastInteractable;
            }

            return null;
        }
    }

    [SerializeField]
    private JusticeScale scale;

    [SerializeField]
    private float maxPlayerYDiff = 0.25f;

    private Network_Player localPlayer;
}
