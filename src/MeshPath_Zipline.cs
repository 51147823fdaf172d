/*
 * Lets the local player attach to a zipline path by holding Interact while looking at it, but only
 * with a zipline tool equipped. The attach is done locally first, and only if it succeeds is a
 * message carrying this path's connection sent to the host.
 */
using UnityEngine;
using Steamworks;

public class MeshPath_Zipline : MeshPath, IRaycastable
{
    private CanvasHelper canvas;
    private Network_Player localPlayer;


    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;
    }


    #region Interaction

    void IRaycastable.OnIsRayed()
    {
        if (localPlayer == null || PlayerItemManager.IsBusy || CanvasHelper.ActiveMenu != MenuType.None)
            return;

        // Without the tool, the prompt explains the requirement and input is ignored.
        if (!localPlayer.Inventory.HasEquipmentOfTypeEquipped(EquipSlotType.ZiplineTool))
        {
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Zipline/RequiresTool"), 0, true);
            return;
        }

        // While the player is already riding, or right after a path was created, the prompt is
        // hidden and input is ignored.
        if (localPlayer.ZiplinePlayer.IsAttachedToZipline || MeshPathBase.RecentlyCreatedMeshPath)
        {
            canvas.displayTextManager.HideDisplayTexts();
            return;
        }

        canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Zipline/Attach"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
        // GetButton rather than GetButtonDown, so holding the key tries to attach on each frame
        // the path is rayed.
        if (MyInput.GetButton("Interact"))
        {
            canvas.displayTextManager.HideDisplayTexts();
            AttachPlayerToZipline();
        }
    }
    void IRaycastable.OnRayEnter()
    {
    }

    void IRaycastable.OnRayExit()
    {
        if (canvas != null)
            canvas.displayTextManager.HideDisplayTexts();
    }

    private void AttachPlayerToZipline()
    {
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        if (localPlayer != null && localPlayer.ZiplinePlayer.AttachToZipline(this))
        {
            MeshPathConnection connection = GetBlockConnection(this);
            // Sent to the host ID only. If GetBlockConnection returns null, the message carries no
            // path data.
            localPlayer.Network.SendP2P(localPlayer.Network.HostID, new Message_Zipline_Attach(Messages.ZiplineAttach, localPlayer, connection), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }
    #endregion
}
