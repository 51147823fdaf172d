/*
 * A placed block that registers its mesh path under the MeshPathBase network ID type when it is
 * placed, and unregisters it on destroy.
 */
using UnityEngine;

public class ZiplineBase : Block, IBlockPlaced
{
    [SerializeField] private MeshPathBase meshPath;

    void IBlockPlaced.OnBlockPlacedInterface()
    {
        NetworkIDManager.AddNetworkID(meshPath, typeof(MeshPathBase));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unregisters only once placed, since an unplaced block never added the ID.
        if(hasBeenPlaced)
            NetworkIDManager.RemoveNetworkID(meshPath, typeof(MeshPathBase));
    }


    public override RGD Serialize_Save()
    {
        return new RGD_Block(RGDType.Block_ZiplineBase, this);
    }
}
