using UnityEngine;

/*
 * A pool of acid the hyena boss leaves behind (AI_StateMachine_HyenaBoss.CreateAcidPool): its
 * damage area and its particles each shrink away on their own timer, and the boss removes the pool
 * when the damage area has shrunk. Saved through RGD_StateMachine_HyenaBoss.
 */
public class AcidPool : MonoBehaviour
{
	public ShrinkAndDestroy damageAreaShrink;
	public ShrinkAndDestroy particleShrink;
}
