/*
 * Handles a dropped item until it is destroyed despawnTime seconds after Awake. It is solid on the
 * DropItem layer until it hits water, then becomes a trigger on the Item layer. Touching a block
 * while unparented parents it to the locked pivot. A world shift moves only unparented items,
 * since parented ones follow their parent. OnDestroy unsubscribes from the shift event and removes
 * the networked pickup's ID.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{
    [SerializeField] private float despawnTime = 20;
    [SerializeField] private new Collider collider;

    private void Awake()
    {
        if (GetComponent<WaterFloatDravelin_Rigidbody>() != null)
        {
            GetComponent<WaterFloatDravelin_Rigidbody>().OnHitWater += OnHitWater;
        }
        WorldShiftManager.OnWorldShift += OnWorldShift;
        
        Destroy(gameObject, despawnTime);
    }

    private void OnEnable()
    {
        if (collider != null)
        {
            collider.isTrigger = false;
        }
        
        if (gameObject != null)
        {
            gameObject.layer = LayerMask.NameToLayer("DropItem");
        }
    }

    private void OnDestroy()
    {
        NetworkIDManager.RemoveNetworkID(GetComponent<PickupItem_Networked>());
        WorldShiftManager.OnWorldShift -= OnWorldShift;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (transform != null && transform.parent == null && Helper.ObjectIsOnLayer(collision.gameObject, LayerMasks.MASK_Block))
        {
            transform.SetParent(GameManager.Singleton.lockedPivot);
        }
    }

    private void OnWorldShift(Vector3 shift)
    {
        // Loose items are moved by the opposite of the shift.
        if (gameObject != null && gameObject.activeInHierarchy && transform != null && transform.parent == null)
        {
            transform.position -= shift;
        }
    }

    private void OnHitWater()
    {
        if (collider != null)
        {
            collider.isTrigger = true;
        }

        if (gameObject != null)
        {
            gameObject.layer = LayerMask.NameToLayer("Item");
        }
    }
}
