/*
 * Starts the Animator's current layer-0 state at a random normalized time so copies of the same
 * animation play out of step.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationOffset : MonoBehaviour
{
    Animator anim;
    void Start()
    {
        anim = GetComponent<Animator>();
        AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);

        anim.Play(state.fullPathHash, -1, Random.Range(0f, 1f));
    }
}
