/*
 * Turns head tracking on with each voice line the linked Dialogue plays, and off when one of its
 * voice data instances is cancelled. ManuallStart makes the link, from Start when autoStart is set
 * or from another caller. OnDestroy removes the handlers.
 */
using UnityEngine;

public class DialogueHeadtrackingIKConnection : MonoBehaviour
{
    public HeadTrackingIK headIK;
    
    public Dialogue dialogue;
    public bool autoStart = false;

    private void OnDestroy()
    {
        if (dialogue != null)
        {
            dialogue.OnVoiceLinePlayed -= StartIK;
            dialogue.OnVoiceDataCancelled -= StopIK;
        }
    }

    private void Start()
    {
        if (autoStart && dialogue != null)
        {
            ManuallStart(dialogue);
        }
    }

    public void ManuallStart(Dialogue dialogue)
    {
        if (dialogue != null)
        {
            this.dialogue = dialogue;
            dialogue.OnVoiceLinePlayed += StartIK;
            dialogue.OnVoiceDataCancelled += StopIK;
        }
    }

    private void StartIK(SO_VoiceLine vl)
    {
        if (headIK == null)
        {
            return;
        }
        
        headIK.HeadTrackingOn();
        
        // Looks at the camera of the player who started the current instance. When no starter is
        // known, it looks at the local player's camera.
        if (dialogue != null && dialogue.currentDialogueInstance != null && dialogue.currentDialogueInstance.startedPlayer != null)
        {
            headIK.target = dialogue.currentDialogueInstance.startedPlayer.CameraTransform;
        }
        else
        {
            // Fallback to local player
            Network_Player localPlayer = ComponentManager<Network_Player>.Value;
            if (localPlayer != null)
            {
                headIK.target = localPlayer.CameraTransform;
            }
        }
    }

    private void StopIK(SO_VoiceData.Instance_VoiceData vdInstance)
    {
        if (headIK == null)
        {
            return; 
        }
        
        headIK.HeadTrackingOff();
    }
}
