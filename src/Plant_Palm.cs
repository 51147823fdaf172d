/*
 * Makes a palm's tree pickable only after its grow cycle completes, and uproots the plant once a
 * harvest leaves the tree depleted. Start must run the base setup and subscribe to the tree's
 * harvest event before harvests can reach OnTreeHarvest.
 */
using UnityEngine;

public class Plant_Palm : Plant
{
    [Header("Palm settings")]
    [SerializeField] HarvestableTree tree;
    
    public Collider[] treeColliders;

    public override void Start()
    {
        base.Start();
        tree.OnTreeHarvestEvent += OnTreeHarvest;
        
    }

    public override void Complete()
    {
        base.Complete();
        tree.PickupItem.canBePickedUp = true;

        // Add the 'Tree' tag to all relevant colliders of this tree
        // This is done at the end of a full grow cycle
        // This prevents players from possibly being ontop of the tree
        // and picking it up immediately when it's ready
        foreach ( var c in treeColliders )
        {
            c.transform.gameObject.tag = "Tree";
        }

    }

    void OnTreeHarvest()
    {
        // Harvests that leave the tree with yield remaining do nothing here.
        if (tree.Depleted)
        {
            PullRoots();

            PickupObjectManager.RemovePickupItem(pickupComponent.networkID);
        }
    }
}
