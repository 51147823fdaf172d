/*
 * A networked radio button that acts only when the radio already has a cassette or the player's
 * selected hotbar item is a cassette; otherwise the prompt is hidden and input is ignored. The
 * prompt offers to take the cassette out when one is loaded, and otherwise to insert the held one.
 */
using I2.Loc;
using UnityEngine;

public class InteractableButton_Networked_RadioCassette : InteractableButton_Networked
{
    [LocalizationTermPopup]
    [SerializeField] private string takeCassetteLocalizationTerm = string.Empty;

    [SerializeField] private RadioPlayer radio;

    protected override void HandleOnIsRayed()
    {
        if (radio.HasCassette || IsHoldingACassette())
        {
            base.HandleOnIsRayed();
        }
        else
        {
            displayTextManager.HideDisplayTexts();
        }
    }

    protected override void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
    {
        // A loaded cassette takes precedence, so the take prompt shows even while the player holds
        // another cassette.
        if (radio.HasCassette)
            base.ShowOnHoverText(takeCassetteLocalizationTerm, p_keybindName);
        else if (IsHoldingACassette())
            base.ShowOnHoverText(p_localizationTerm, p_keybindName);
    }

    protected override Message_InteractableButtonPress CreateInteractMessage()
    {
        // 0 is sent when nothing is selected or the held item has no cassette connection on this
        // radio.
        int _sendCassetteIndex = 0;
        ItemInstance _item = localPlayer.Inventory.GetSelectedHotbarItem();
        if (_item != null && _item.baseItem != null)
        {
            var _connection = radio.GetCassetConnectionIndexFromItem(_item.baseItem);
            if (_connection != null)
                _sendCassetteIndex = _connection.cassetteIndex;
        }

        return new Message_InteractableButtonPress_Integer(
            localPlayer.Network.NetworkIDManager,
            messageReciever.ObjectIndex,
            buttonIndex,
            localPlayer,
            _sendCassetteIndex);
    }
    private bool IsHoldingACassette()
    {
        ItemInstance _item = localPlayer.Inventory.GetSelectedHotbarItem();
        return _item != null && radio.IsItemACassette(_item.baseItem);
    }
}
