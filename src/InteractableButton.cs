/*
 * Turns an object into a button the local player presses by looking at it and pressing a keybind.
 * While the object is rayed, HandleOnIsRayed shows a localized prompt; on key down, ButtonPressed
 * checks CanButtonBePressed, invokes OnButtonPressed and hides the prompt. The networked subclass
 * then sends a press message holding success and buttonIndex. On the receiving side, the forwarder
 * finds the button with that index and plays its animation and its click or fail sound. Subclasses
 * change the rule, the prompt or the message by overriding the virtual members.
 */
using I2.Loc;
using UnityEngine;
using FMODUnity;
using Sirenix.OdinInspector;

[RequireComponent(typeof(RaycastInteractable))]
public class InteractableButton : MonoBehaviour, IRaycastable
{
    [SerializeField] private string keybindName = string.Empty;

    [LocalizationTermPopup]
    [SerializeField] public string localizationTerm = string.Empty;

    [SerializeField] private string triggerParameter = string.Empty;

    /// <summary> Play on the frame the button was pressed </summary>
    [EventRef]
    [SerializeField] private string eventRef_Click = string.Empty;
    /// <summary> Play on the frame the button was pressed and button was unsuccessfully pressed </summary>
    [EventRef]
    [SerializeField] private string eventRef_FailClick = string.Empty;

    [SerializeField] private Animator animator = null;

    /// <summary>
    /// Invoked through CallSafe on every successful press.
    /// </summary>
    public System.Action OnButtonPressed;


    /// <summary>
    /// Static, so all buttons share one text manager and one local player, filled in by whichever
    /// instance looks them up first.
    /// </summary>
    protected static DisplayTextManager displayTextManager = null;
    protected static Network_Player localPlayer;


    protected virtual void Start()
    {
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        if (displayTextManager == null)
            displayTextManager = ComponentManager<DisplayTextManager>.Value;
    }

    void IRaycastable.OnIsRayed() => HandleOnIsRayed();
    void IRaycastable.OnRayEnter()
    {
        if (displayTextManager == null)
            displayTextManager = ComponentManager<DisplayTextManager>.Value;
    }
    void IRaycastable.OnRayExit()
    {
        if (displayTextManager != null)
            displayTextManager.HideDisplayTexts();
    }

    #region Validate / Editor

    /// <summary>
    /// Rejects empty and whitespace-only names.
    /// </summary>
    private bool HasValidKeybindName()
    {
        if (keybindName == string.Empty)
            return false;

        if (string.IsNullOrWhiteSpace(keybindName))
            return false;

        return true;
    }

    private void OnInspectorGUILocalizationTerm()
    {
        GUILayout.Label($"Term: {Helper.GetTerm(localizationTerm, false)}");
    }
    #endregion

    /// <summary> Handle local or network logic on what happens when button is pressed locally </summary>
    /// <returns> True if button was pressed, False if button can't be pressed </returns>
    protected virtual bool ButtonPressed()
    {
        if (CanButtonBePressed())
        {
            OnButtonPressed?.CallSafe();

            // The prompt is hidden only for buttons that show one, meaning those with a term.
            if (displayTextManager != null && !string.IsNullOrEmpty(localizationTerm))
                displayTextManager.HideDisplayTexts();

            return true;
        }
        return false;
    }

    protected virtual void HandleOnIsRayed()
    {
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        // A button with no term shows no prompt, but its key still works.
        if (displayTextManager != null && !localizationTerm.IsNullOrEmpty())
        {
            ShowOnHoverText(localizationTerm, keybindName);
        }

        if (MyInput.GetButtonDown(keybindName))
        {
            ButtonPressed();
        }
    }

    protected virtual void ShowOnHoverText(string p_localizationTerm, string p_keybindName)
    {
        string _localizedText = Helper.GetTerm(p_localizationTerm, false);
        // A term with no translation is shown as the raw term text.
        if (_localizedText.IsNullOrEmpty())
            _localizedText = p_localizationTerm;

        // Without a keybind, the text is shown with no key hint.
        if (p_keybindName.IsNullOrEmpty())
        {
            displayTextManager.ShowText(_localizedText);
        }
        else
            displayTextManager.ShowText(_localizedText, MyInput.Keybinds[p_keybindName].MainKey);
    }

    /// <summary>
    /// Runs the whole press path, networking included, without reading input.
    /// </summary>
    public void ButtonPress_Fake() => ButtonPressed();

    protected virtual bool CanButtonBePressed() => true;

    /// <summary> Play animation and feedback based on success or failure of button pressed </summary>
    public void PlayButtonFeedback(bool success)
    {
        // The animation plays for failed presses as well; only the sound differs.
        PlayAnimation();

        if (success)
            RuntimeManager.PlayOneShotSafe(eventRef_Click, transform.position);
        else
            RuntimeManager.PlayOneShotSafe(eventRef_FailClick, transform.position);
    }

    protected void PlayAnimation()
    {
        if (animator != null && !string.IsNullOrEmpty(triggerParameter))
            animator.SetTrigger(triggerParameter);
    }
}

public class InteractableButton_Networked : InteractableButton
{
    [SerializeField] protected MonoBehaviour_ID_Network messageReciever;
    [SerializeField] public int buttonIndex = 0;

    [Button("Set name to match Index", ButtonSizes.Small)]
    private void Button_SetName()
    {
        // For example, index 3 names the object Button_3.
        transform.name = $"Button_{buttonIndex}";
    }

    /// <inheritdoc/>
    protected override bool ButtonPressed()
    {
        // The message is sent even when the press failed, with success set to false so receivers
        // play the fail feedback.
        bool _success = base.ButtonPressed();

        //send networked message of button pressing
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        Message_InteractableButtonPress _msg = CreateInteractMessage();
        _msg.success = _success;
        localPlayer.SendP2P(_msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

        return _success;
    }

    /// <summary>
    /// Subclasses override this to send the integer variant with extra data.
    /// </summary>
    protected virtual Message_InteractableButtonPress CreateInteractMessage()
    {
        return new Message_InteractableButtonPress(localPlayer.Network.NetworkIDManager, messageReciever.ObjectIndex, buttonIndex, localPlayer);
    }
}
[System.Serializable]
public class InteractableButton_Network_Forwarder
{
    public InteractableButton_Networked[] buttons;

    public InteractableButton_Network_Forwarder(params InteractableButton_Networked[] buttons)
    {
        this.buttons = buttons;
    }

    public void HandleMessage(Message_InteractableButtonPress msg)
    {
        if (msg == null)
            return;

        if (buttons != null && buttons.ContainsItems())
        {
            foreach (InteractableButton_Networked _button in buttons)
            {
                // Every button with a matching index gets the feedback, so buttons that share an
                // index all react.
                if (_button != null && _button.buttonIndex == msg.buttonIndex)
                {
                    _button.PlayButtonFeedback(msg.success);
                }
            }
        }
    }
}

[System.Serializable]
public class Message_InteractableButtonPress : Message_NetworkBehaviour_ID_SteamID
{
    /// <summary> If the button could be pressed upon interaction. </summary>
    public bool success;
    /// <summary> Button index on the parent (should be grouped all InteractableButtons under one parent). </summary>
    public int buttonIndex;

    public Message_InteractableButtonPress(MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int buttonIndex, Network_Player interactingPlayer)
    : base(Messages.InteractableButtonPress, behaviour, networkID_ObjectIndex, interactingPlayer == null ? 0 : interactingPlayer.steamID.m_SteamID)
    {
        this.buttonIndex = buttonIndex;
    }
}

/// <summary>
/// Adds one integer payload, such as a scale weight or a cassette index.
/// </summary>
[System.Serializable]
public class Message_InteractableButtonPress_Integer : Message_InteractableButtonPress
{
    /// <summary> Integer to pass along message </summary>
    public int integer;

    public Message_InteractableButtonPress_Integer(MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int buttonIndex, Network_Player interactingPlayer, int integer)
    : base(behaviour, networkID_ObjectIndex, buttonIndex, interactingPlayer)
    {
        this.integer = integer;
    }
}
