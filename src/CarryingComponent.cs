/*
 * Holds the object being carried and raises events when carrying starts or stops.
 */
using System;
using UnityEngine;

public class CarryingComponent : MonoBehaviour
{
    public Action<Carry> OnStartCarry;

    public Action<Carry> OnStopCarry;

    [SerializeField]
    private Carry carriedObject;

    public bool CanJumpWithCarriedItem => !IsCarrying || CarriedObject.canJumpWhenCarried;

    public bool IsCarrying => carriedObject != null;

    public Carry CarriedObject
    {
        get
        {
            return carriedObject;
        }
        // Only a change between none and something is applied, so replacing one carried object
        // with another is ignored. OnStopCarry fires before clearing and OnStartCarry after
        // setting, so both handlers receive the object.
        set
        {
            if (carriedObject != null && value == null)
            {
                OnStopCarry?.Invoke(carriedObject);
                carriedObject = value;
            }
            else if (carriedObject == null && value != null)
            {
                carriedObject = value;
                OnStartCarry?.Invoke(carriedObject);
            }
        }
    }
}
