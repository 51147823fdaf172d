/*
 * Registers itself in ComponentManager, and copies the text stored on a held item into the text
 * writer of a block the local player places. It also keeps a static map with one transform per
 * ObjectOfInterestType, cleared when the manager is destroyed. Object_Chicken spawns networked egg
 * pickups attached to the raft's locked pivot.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
    public enum ItemInfo
    {
        LetterContent
    }

    /// <summary>
    /// Static and shared; the first transform registered for a type stays until it is removed.
    /// </summary>
    private static Dictionary<ObjectOfInterestType, Transform> ObjectsOfInterest = new Dictionary<ObjectOfInterestType, Transform>();

    public Object_Chicken Object_Chicken;

    private void Awake()
    {
        ComponentManager<ObjectManager>.Value = this;
    }

    private void Start()
    {
        BlockCreator.PlaceBlockCallStack += OnPlaceBlock;
    }

    private void OnDestroy()
    {
        BlockCreator.PlaceBlockCallStack -= OnPlaceBlock;
        ObjectsOfInterest.Clear();
    }

    public void OnPlaceBlock(Block block, Network_Player player, bool replicating, int hotslotIndex)
    {
        // Acts only on the local player's own placements, not replicated ones, and only with a
        // valid hotslot index.
        if (!replicating && player != null && player.IsLocalPlayer && hotslotIndex >= 0)
        {
            Slot slot = player.Inventory.GetSlot(hotslotIndex);
            // The held item must have unique index 257 and a non-empty exclusiveString for its
            // text to be copied.
            if (slot != null && !slot.IsEmpty && slot.itemInstance.UniqueIndex == 257 && !slot.itemInstance.exclusiveString.IsNullOrEmpty())
            {
                TextWriterObject textWriterObject = block.GetComponentInChildren<TextWriterObject>();
                if (textWriterObject != null)
                {
                    textWriterObject.SetTextNetworked(slot.itemInstance.exclusiveString);
                }
            }
        }
    }

    public static void AddObjectOfInterest(ObjectOfInterestType type, Transform transformOfInterest)
    {
        if (type == ObjectOfInterestType.None)
            return;
        if (!ObjectsOfInterest.ContainsKey(type))
        {
            ObjectsOfInterest.Add(type, transformOfInterest);
        }
    }

    public static void RemoveObjectOfInterest(ObjectOfInterestType type)
    {
        if (type == ObjectOfInterestType.None)
            return;
        if (ObjectsOfInterest.ContainsKey(type))
            ObjectsOfInterest.Remove(type);
    }

    public static Transform GetObjectOfInterest(ObjectOfInterestType type)
    {
        if (ObjectsOfInterest.ContainsKey(type))
        {
            return ObjectsOfInterest[type];
        }
        return null;
    }
}

[System.Serializable]
public class Object_Chicken
{
    [SerializeField] private PickupItem_Networked chickenEgg;

    /// <summary>
    /// Parenting before setting localPosition makes the given position relative to lockedPivot, and
    /// ObjectIndex is set before the egg is registered with NetworkIDManager.
    /// </summary>
    public PickupItem_Networked LayEgg(Vector3 localRaftPosition, uint eggObjectIndex)
    {
        Component chickenEggSpawn = Object.Instantiate(chickenEgg);
        chickenEggSpawn.transform.SetParentSafe(GameManager.Singleton.lockedPivot);
        chickenEggSpawn.transform.localPosition = localRaftPosition;
        PickupItem_Networked com = chickenEggSpawn.GetComponent<PickupItem_Networked>();
        com.ObjectIndex = eggObjectIndex;
        NetworkIDManager.AddNetworkID(com, NetworkIDTag.ChickenEgg);

        return com;
     }
}
