/*
 * On the host, while the connected state is active, sets an Animator float parameter from the
 * current speed of the movement agent.
 */
using UnityEngine;

public class AI_Component_Delta_Animation : AI_Component
{
    [SerializeField] string paramName = "Speed";
    [SerializeField] float stateMaxMovementSpeed = 8f;
    [SerializeField] AI_Movement movement;
    [SerializeField] Animator animator;
    [SerializeField] Interval_Float minMaxAnimValue;

    protected override void OnValidate()
    {
        base.OnValidate();

        if(animator == null)
        {
            animator = GetComponentInParent<Animator>();
        }

        if (animator == null)
        {
            animator = GetComponentInParent<Animator>();
        }
    }

    protected override void OnUpdateComponent()
    {
        base.OnUpdateComponent();

        if (Raft_Network.IsHost)
        {
            if (movement.agent != null)
            {
                // Speed is passed to Helper.MapValue with 0..stateMaxMovementSpeed as the input
                // range and minMaxAnimValue as the output range.
                float animSpeed = Helper.MapValue(0, stateMaxMovementSpeed, movement.agent.velocity.magnitude, minMaxAnimValue.minValue, minMaxAnimValue.maxValue);
                animator.SetFloat(paramName, animSpeed);
            }
        }
    }
}
