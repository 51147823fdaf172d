/*
 * Turns its own GameObject on or off depending on whether the player camera is fully underwater,
 * using events from PersonController. It subscribes when a game is joined and unsubscribes on quit
 * to menu or when destroyed. Each submersion change, and each time the object is enabled, the last
 * known state is applied again; reverse flips the result.
 */
using UnityEngine;

public class ActivateUnderWater : MonoBehaviour, SceneEventInterface
{
    public bool activeScript = true;

    public bool reverse;

    /// <summary>
    /// Keeps the last reported state so OnEnable can apply it again without a new event.
    /// </summary>
    private UltimateWater.SubmersionState submersionState;

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.JoinGame)
        {
            PersonController.CameraSubmersionAction += PersonController_CameraSubmersionStateEvent;
        }
        else if (sceneEvent == SceneEvent.QuitToMainMenu)
        {
            PersonController.CameraSubmersionAction -= PersonController_CameraSubmersionStateEvent;
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing here as well stops the static event from calling back into a destroyed
        // object.
        PersonController.CameraSubmersionAction -= PersonController_CameraSubmersionStateEvent;
    }
    private void OnEnable()
    {
        SetActiveState();
    }

    private void PersonController_CameraSubmersionStateEvent(UltimateWater.SubmersionState state)
    {
        this.submersionState = state;
        SetActiveState();
    }

    private void SetActiveState()
    {
        // In Unity, "this == null" is true for a destroyed component, which guards against late
        // event calls.
        if (this == null || this.gameObject == null || !activeScript) 
        {
            return;
        }

        // Only full submersion counts. For example, a partial state gives act = false, or true
        // when reverse is set.
        bool act = submersionState == UltimateWater.SubmersionState.Full;

        if(reverse) 
        {
            act = !act; 
        }

        gameObject.SetActiveSafe(act);
    }
}
