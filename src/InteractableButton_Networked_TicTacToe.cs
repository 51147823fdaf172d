/*
 * A networked tic-tac-toe cell. A cell whose renderer is on offers the PickUp prompt. An empty
 * cell offers to place the next mark, 'X' or 'O' as the board decides. While the board is full of
 * placed bricks, an empty cell hides its prompt and ignores input.
 */
using UnityEngine;

public class InteractableButton_Networked_TicTacToe : InteractableButton_Networked
{
    [SerializeField] private Block_TicTacToe blockTicTacToe;
    public MeshRenderer renderer;
    public MeshFilter filter;

    protected override void HandleOnIsRayed()
    {
        if (blockTicTacToe == null)
            return; // early out

        if (renderer.enabled || !blockTicTacToe.IsFullOfPlacedBricks())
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
        if (renderer.enabled)
        {
            base.ShowOnHoverText("PickUp", p_keybindName);
        }
        else
        {
            LocalizationParameters.itemX = blockTicTacToe.ShouldPlaceXNext() ? "'X'" : "'O'";
            displayTextManager.ShowText(
            Helper.GetTerm("Game/PlaceItemX"),
            MyInput.Keybinds[p_keybindName].MainKey);
        }
    }
}
