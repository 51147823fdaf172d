/*
 * Lets the local player equip a hazmat suit by holding Interact while aiming at the locker for
 * channelTime seconds. OnIsRayed runs each frame the locker is aimed at. Holding the button
 * advances the channel, fills the load ring and opens the locker animation. Letting go resets
 * everything. Once the suit is equipped, used blocks another equip until Interact is released or
 * the aim leaves or re-enters. Animation events play the open and close one-shot sounds.
 */
using UnityEngine;

public class HazmatSuitLocker : MonoBehaviour, IRaycastable
{
    [SerializeField] private Animator lockerAnimator;
    [SerializeField] private AnimatorMessageForwarder animatorMessage;
    [FMODUnity.EventRef, SerializeField] private string eventRef_open;
    [FMODUnity.EventRef, SerializeField] private string eventRef_close;

    [SerializeField] private float channelTime = 1f;
    /// <summary>
    /// Seconds of holding gathered in the current channel; it returns to 0 on cancel or completion.
    /// </summary>
    private float currentChannelProgress = 0.0f;

    private CanvasHelper canvasHelper;
    private bool used = false;
    /// <summary>
    /// Static, so every locker shares it. Each locker's Start overwrites localPlayer with the same
    /// ComponentManager value.
    /// </summary>
    private static DisplayTextManager displayText;
    private static Network_Player localPlayer;

    private void Start()
    {
        canvasHelper = ComponentManager<CanvasHelper>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;

        if (animatorMessage != null)
        {
            animatorMessage.OnAnimatorMessage += OnAnimatorMessage;
        }
    }

    private void OnAnimatorMessage(string msg)
    {
        if (msg == "Open")
        {
            FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_open, transform.position);
        }
        else if (msg == "Close")
        {
            FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_close, transform.position);
        }
    }

    void IRaycastable.OnIsRayed()
    {
        if (!used)
        {
            if (displayText == null)
            {
                displayText = ComponentManager<DisplayTextManager>.Value;
            }
            if (localPlayer != null && !localPlayer.PlayerScript.IsDead && CanvasHelper.ActiveMenu == MenuType.None)
            {
                displayText.ShowText(Helper.GetTerm("Game/HazmatSuit"), MyInput.Keybinds["Interact"].MainKey);
                // GetButton is true on every frame the button is down, so the channel keeps
                // growing for as long as it is held.
                if (MyInput.GetButton("Interact"))
                {
                    ProgressChannel(Time.deltaTime);
                }
                else
                {
                    CancelChannel();
                }
            }

        }
        else if (localPlayer != null && !localPlayer.PlayerScript.IsDead && CanvasHelper.ActiveMenu == MenuType.None)
        {
            // After an equip, releasing Interact clears used, so a fresh hold can equip again.
            if (MyInput.GetButtonUp("Interact"))
            {
                ResetUsed();
            }
        }
    }

    void IRaycastable.OnRayEnter()
    {
        ResetUsed();
    }

    void IRaycastable.OnRayExit()
    {
        if (displayText == null)
        {
            displayText = ComponentManager<DisplayTextManager>.Value;
        }
        displayText.HideDisplayTexts();
        CancelChannel();
        ResetUsed();
    }

    /// <summary>
    /// With channelTime 1 and a frame time of 0.25, the ring fills to 0.25. After four such frames
    /// progress reaches 1, and the suit is equipped with a duration of -1.
    /// </summary>
    private void ProgressChannel(float time)
    {
        currentChannelProgress += time;
        float normalized = currentChannelProgress / channelTime;
        lockerAnimator.SetBool("Opening", true);

        if (normalized != 0)
        {
            UpdateUIChannelRing(normalized);
        }

        if (currentChannelProgress >= channelTime)
        {
            localPlayer.HazmatSuit.EquipNetworked(-1f);
            displayText.HideDisplayTexts();
            used = true;
            // Resets progress, the ring and the "Opening" animator flag right after equipping, so
            // the locker closes.
            CancelChannel();
        }
    }

    private void CancelChannel()
    {
        currentChannelProgress = 0;
        UpdateUIChannelRing(currentChannelProgress);
        if (canvasHelper != null)
        {
            canvasHelper.ResetLoadAndAimCircleAnimationPulse();
        }
        lockerAnimator.SetBool("Opening", false);
    }

    private void UpdateUIChannelRing(float normalizedFill)
    {
        if (canvasHelper != null)
        {
            canvasHelper.SetLoadCircle(normalizedFill);
        }
    }

    private void ResetUsed()
    {
        used = false;
    }
}
