/*
 * A state subclass adding only a private movement vector field.
 */
using UnityEngine;

public class AI_State_ChargeToPoint : AI_State
{
    private Vector3 deltaMovement = Vector3.zero;


    protected override void Start()
    {
        base.Start();
    }
}
