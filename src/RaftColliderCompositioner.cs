/*
 * Rebuilds a 2D outline of the raft on demand. Pressing L replaces a set of 1.5 by 1.5 boxes, one
 * per block position projected onto X and Z, and has the composite collider merge them into shared
 * geometry. Create3DColliderFrom2D reads the first path of that composite into an array.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaftColliderCompositioner : MonoBehaviour
{
    private RaftCollisionManager collMang;
    public GameObject external2DTransform;
    public GameObject external3DTransform;

    private CompositeCollider2D composite;

    private List<BoxCollider2D> latestShapeColliders = new List<BoxCollider2D>();

    public Vector2[] newPatherino;

    void Start()
    {
        collMang = ComponentManager<RaftCollisionManager>.Value;
        composite = GetComponent<CompositeCollider2D>();  
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.L))
        {
            Create2DCollider();
            UpdateColliderShape();
        }
    }

    private void UpdateColliderShape()
    {
        composite.GenerateGeometry();
    }

    private void RemoveOldColliders()
    {
        // Removes the boxes from the previous build so repeated rebuilds do not stack them.
        for (int i = 0; i < latestShapeColliders.Count; i++)
        {
            Destroy(latestShapeColliders[i]);
        }

        latestShapeColliders.Clear();
    }

    private void Create2DCollider()
    {
        RemoveOldColliders();


        List<Vector3> blocks = collMang.GetBlockPositions();

        for (int i = 0; i < blocks.Count; i++)
        {
            Vector2 square = new Vector2(blocks[i].x, blocks[i].z);
            BoxCollider2D added = external2DTransform.AddComponent<BoxCollider2D>();

            // Block X and Z become the box offset, so all boxes live on one object and the
            // composite can merge them.
            added.size = new Vector2(1.5f, 1.5f);
            added.offset = square;
            added.usedByComposite = true;

            latestShapeColliders.Add(added);


        }


    }

    private void Create3DColliderFrom2D()
    {
        composite.GetPath(0, newPatherino);
    }

}
