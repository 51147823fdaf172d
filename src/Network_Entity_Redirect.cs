/*
 * Links this object to the Network_Entity found in its parents, filling it in on validation when
 * it is unset.
 */
using UnityEngine;

public class Network_Entity_Redirect : MonoBehaviour
{
    public Network_Entity entity;

    public void OnValidate()
    {
        if (entity == null)
        {
            entity = GetComponentInParent<Network_Entity>();
        }
    }
}
