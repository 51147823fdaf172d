/*
 * Lets the local player trigger a quest event by looking at it and pressing Interact. OnIsRayed
 * shows either a use prompt or a requirement prompt through the shared DisplayTextManager, and
 * sends the interaction over the network. OnRayExit hides the prompt. On Start the host replays
 * the event with atStart set and no player, so attached components can apply the loaded state.
 */
using UnityEngine;

/// <summary>
/// Similar to QuestEvent
/// but this one you can interact with by raycasting it
/// </summary>
[RequireComponent(typeof(RaycastInteractable))]
public class QuestInteractable : QuestEventBase, IRaycastable
{
    [SerializeField]
    private bool allowPlayerRaycastInteract = true;

    [HideInInspector]
    protected DisplayTextManager displayText;

    /// <summary>
    /// Subclasses can change what counts as busy; while it is true the prompt stays hidden.
    /// </summary>
    protected virtual bool IsPlayerConsideredBusy
    {
        get
        {
            return PlayerItemManager.IsBusy;
        }
    }

    protected override void Start()
    {
        base.Start();

        this.displayText = ComponentManager<DisplayTextManager>.Value;

        if (Raft_Network.IsHost)
        {
            this.SendOnInteractEvent(null, true);
        }
    }

    public virtual string GetRequirementText()
    {
        // The text starts with a space after the term, and two or more requirements begin on a new
        // line. For requirement texts A and B the result is " \nA\nB"; for A alone it is " A".
        string text = $" ";
        if (interactRequirement.Count >= 2)
        {
            text += "\n";
        }
        for (int i = 0; i < interactRequirement.Count; i++)
        {
            InteractRequirementItem interactRequirementItem = this.interactRequirement[i];
            if (interactRequirementItem != null)
            {
                text += interactRequirementItem.GetRequirementText();
                if (i + 1 < this.interactRequirement.Count)
                {
                    text += "\n";
                }
            }
        }
        return text;
    }

    public virtual void OnIsRayed()
    {
        if (!this.allowPlayerRaycastInteract)
            return;
        // A used-up event, an open menu or a busy player hides any prompt and ignores the Interact
        // button.
        if (!this.CanStillBeInteractedWith || CanvasHelper.ActiveMenu != MenuType.None || this.IsPlayerConsideredBusy)
        {
            this.displayText.HideDisplayTexts();
            return;
        }
        // The use prompt is shown when the local player meets the requirements; otherwise the
        // "requires" prompt lists them.
        if (HasInteractRequirement(Network.GetLocalPlayer()))
        {
            DisplayInteractText(Network.GetLocalPlayer());
        }
        else
        {
            DisplayRequirementText(Network.GetLocalPlayer());
        }
        if (MyInput.GetButtonDown("Interact"))
        {
            SendOnInteractNetwork(Network.GetLocalPlayer());
            if (displayText != null)
            {
                displayText.HideDisplayTexts();
            }
        }
    }

    public virtual void DisplayRequirementText(Network_Player player)
    {
        displayText.ShowText(Helper.GetTerm("Game/Requires") + GetRequirementText(), 0, true, 0);
    }

    public virtual void DisplayInteractText(Network_Player player)
    {
        displayText.ShowText(Helper.GetTerm("Game/Use") + GetRequirementText(), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
    }

    public void OnRayEnter()
    {

    }

    public void OnRayExit()
    {
        // With raycast interaction off, OnIsRayed never shows text, so exit leaves the display
        // alone.
        if (!this.allowPlayerRaycastInteract)
            return;
        if (this.displayText != null)
        {
            this.displayText.HideDisplayTexts();
        }
    }
}
