/*
 * Each toggleKey press flips one shared flag and applies it to every listed script and object.
 */
using UnityEngine;

public class ScriptToggler : MonoBehaviour
{
    /// <summary>
    /// Starts true, so the first press switches every item off.
    /// </summary>
    public bool active = true;
    public MonoBehaviour[] scriptsToToggle; // Array of MonoBehaviours to toggle
    public GameObject[] gameObjectsToToggle; // Array of GameObjects to toggle
    public KeyCode toggleKey; // Key to press for toggling


    private void Update()
    {
        // Check for key press
        if (Input.GetKeyDown(toggleKey))
        {
            // Items receive this shared value rather than flipping individually, so mismatched
            // items become aligned.
            active = !active;
            // Toggle each script
            foreach (var script in scriptsToToggle)
            {
                script.enabled = active;
            }

            // Toggle each GameObject
            foreach (var go in gameObjectsToToggle)
            {
                go.SetActive(active);
            }
        }
    }
}
