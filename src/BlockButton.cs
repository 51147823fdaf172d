/*
 * Button that ignores being rayed until its block-placed interface method has been called at least
 * once.
 */
using UnityEngine;

public class BlockButton : InteractableButton, IBlockPlaced
{
    private bool hasBlockBeenPlaced;

    void IBlockPlaced.OnBlockPlacedInterface()
    {
        hasBlockBeenPlaced = true;
    }

    protected override void HandleOnIsRayed()
    {
        if (!hasBlockBeenPlaced)
            return;

        base.HandleOnIsRayed();
    }
}
