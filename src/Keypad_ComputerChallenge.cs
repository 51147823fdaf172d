/*
 * Keypad variant tied to a single ComputerChallenge that all instances share through a static
 * field. Each frame it shows the challenge timer. It switches its lamps and underline as the
 * entered code is completed, reset, or the whole challenge ends. Once the challenge is complete or
 * not yet assigned, it ignores incoming network messages.
 */
using UnityEngine;
using TMPro;

public class Keypad_ComputerChallenge : Keypad
{
    public bool CodeCompleted { get => codeCompleted; }

    [SerializeField] private bool codeCompleted;

    [SerializeField] private GameObject lamp_red;
    [SerializeField] private GameObject lamp_green;
    [SerializeField] private GameObject codeUnderline;
    [SerializeField] private TextMeshPro timerTextMesh;

    private static ComputerChallenge challenge;

    /// <summary>
    /// Reads the shared challenge set by AssignComputerChallengeReference. A timer of 12.345 shows
    /// as "12.3", and 0 or below blanks the text.
    /// </summary>
    private void Update()
    {
        if (!challenge.IsComplete)
        {
            if (challenge.ChallengeTimer > 0)
            {
                timerTextMesh.text = challenge.ChallengeTimer.ToString("F1");
            }
            else
            {
                timerTextMesh.text = string.Empty;
            }
        }
    }

    public void SetCodeComplete()
    {
        this.canInteractWithKeyPad = false;
        this.codeCompleted = true;
        codeUnderline.SetActiveSafe(false);
        lamp_green.SetActiveSafe(true);
        lamp_red.SetActiveSafe(false);
    }

    /// <summary>
    /// Does nothing once the whole challenge is complete, so the keypad cannot be unlocked again
    /// afterward.
    /// </summary>
    public void ResetCodeCompleted()
    {
        if (!challenge.IsComplete)
        {
            this.canInteractWithKeyPad = true;
            this.codeCompleted = false;
            this.codeTextMesh.text = string.Empty;
            codeUnderline.SetActiveSafe(true);
            lamp_green.SetActiveSafe(false);
            lamp_red.SetActiveSafe(true);
        }
    }

    /// <summary>
    /// Stops any running feedback coroutine first, so it cannot overwrite the cleared text. Then it
    /// locks input and shows the green lamp.
    /// </summary>
    public void OnCompleteChallenge()
    {
        if (displayingFeedback)
        {
            StopCoroutine(displayFeedbackRoutine);
        }
        canInteractWithKeyPad = false;
        this.codeCompleted = false;
        this.codeTextMesh.text = string.Empty;
        timerTextMesh.text = string.Empty;
        codeUnderline.SetActiveSafe(false);
        lamp_green.SetActiveSafe(true);
        lamp_red.SetActiveSafe(false);
    }

    /// <summary>
    /// Only the first assignment is kept. Since the field is static, every keypad uses that one
    /// challenge.
    /// </summary>
    public void AssignComputerChallengeReference(ComputerChallenge computerChallenge)
    {
        if (challenge == null)
        {
            challenge = computerChallenge;
        }
    }


    #region Network Messages
    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        if (challenge != null && !challenge.IsComplete)
        {
            return base.Deserialize(msg, remoteID);
        }
        return false;
    }
    #endregion
}
