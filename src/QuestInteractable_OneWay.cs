/*
 * Quest interactable, such as a door, that can only be used from one side until it has been
 * opened. IsOnCorrectSide converts the player's position into this object's local space and checks
 * the sign along one axis. A player on correctAxis must meet the normal item requirements and has
 * items consumed. A player on byPassRequirementAxis may interact with neither. Once an interaction
 * reaches openDoorIndex, hasBeenOpened lifts all side and requirement checks.
 */
using UnityEngine;

public class QuestInteractable_OneWay : QuestInteractable {
    [SerializeField] public int openDoorIndex = 1;
    [SerializeField] private Axis byPassRequirementAxis = Axis.None;
    [SerializeField, Tooltip("Which local axis does the player have to be on in order to interact.")] private Axis correctAxis;
    [SerializeField] private string cantInteractTerm = default;
    [SerializeField] private string byPassInteractTerm = default;
    [HideInInspector] public bool hasBeenOpened;
    /// <summary>
    /// Static, so it is shared by all instances; it is fetched on first use in OnIsRayed.
    /// </summary>
    private static Network_Player localPlayer;

    public override void OnIsRayed() {
        if (!hasBeenOpened) {
            // Hides prompts when the base reports no further interaction; the side warning below
            // can still be shown after this.
            if (!CanStillBeInteractedWith) {
                displayText.HideDisplayTexts();
            }
            if (localPlayer == null) {
                localPlayer = Network.GetLocalPlayer();
            }

            // The warning appears only when the player is on neither the required side nor the
            // bypass side.
            if (!IsOnCorrectSide(localPlayer, correctAxis) && !IsOnCorrectSide(localPlayer, byPassRequirementAxis)) {
                displayText.ShowText(Helper.GetTerm(cantInteractTerm), 0, true);
            }
        }

        base.OnIsRayed();
    }

    public override bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false) {
        if (!hasBeenOpened) {
            // Before opening, a player must be on one of the two sides and still pass the base
            // checks.
            return (IsOnCorrectSide(player, correctAxis) || IsOnCorrectSide(player, byPassRequirementAxis)) && base.CanPlayerInteract(player, overwriteInventoryValidation);
        } else {
            return base.CanPlayerInteract(player, overwriteInventoryValidation);
        }
    }

    public override bool HasInteractRequirement(Network_Player player, bool overwriteInventoryValidation = false) {
        if (hasBeenOpened) {
            return true;
        }

        if (IsOnCorrectSide(player, correctAxis)) {
            return base.HasInteractRequirement(player, overwriteInventoryValidation);
        } else if (IsOnCorrectSide(player, byPassRequirementAxis)) {
            return true;
        } else {
            return false;
        }
    }

    public override void DisplayInteractText(Network_Player player) {
        if (hasBeenOpened) {
            // After opening, the bypass prompt is shown whichever side the player stands on.
            displayText.ShowText(Helper.GetTerm(byPassInteractTerm), MyInput.Keybinds["Interact"].MainKey);
            return;
        }

        if (IsOnCorrectSide(player, byPassRequirementAxis)) {
            displayText.ShowText(Helper.GetTerm(byPassInteractTerm), MyInput.Keybinds["Interact"].MainKey);
        } else {
            base.DisplayInteractText(player);
        }
    }

    public override void DisplayRequirementText(Network_Player player) {
        if (hasBeenOpened) {
            return;
        }

        if (!IsOnCorrectSide(player, correctAxis)) {
            displayText.ShowText(Helper.GetTerm(cantInteractTerm), 0, true);
        } else {
            base.DisplayRequirementText(player);
        }
    }

    public override void Interact(Network_Player player, bool successFull) {
        base.Interact(player, successFull);

        // Only reaching this state index marks the object opened; other state changes leave it
        // closed.
        if (currentObjectStateIndex == openDoorIndex) {
            hasBeenOpened = true;
        }
    }

    protected override void ConsumeRequiredItems(Network_Player player) {
        if (hasBeenOpened) {
            return;
        }

        if (IsOnCorrectSide(player, correctAxis)) {
            // Items are taken only from a player on the correct side; a player on the bypass side
            // keeps theirs.
            base.ConsumeRequiredItems(player);
        }

    }


    bool IsOnCorrectSide(Network_Player player, Axis axis) {
        if(player == null) {
            return false;
        }

        // Example: a player 2 units behind the object along its local Z gives side.z = -2, so
        // Axis.Z fails and Axis.NZ passes; a value of exactly 0 counts as the positive side.
        Vector3 side = transform.InverseTransformPoint(player.transform.position);

        switch (axis) {
            case Axis.X:
                if (side.x >= 0) {
                    return true;
                }
                break;
            case Axis.Y:
                if (side.y >= 0) {
                    return true;
                }
                break;
            case Axis.Z:
                if (side.z >= 0) {
                    return true;
                }
                break;
            case Axis.NX:
                if (side.x < 0) {
                    return true;
                }
                break;
            case Axis.NY:
                if (side.y < 0) {
                    return true;
                }
                break;
            case Axis.NZ:
                if (side.z < 0) {
                    return true;
                }
                break;
            // All accepts any position and None rejects any, so setting byPassRequirementAxis to
            // None turns the bypass off.
            case Axis.All:
                return true;
            case Axis.None:
                return false;
            default:
                return false;
        }


        return false;
    }
}
