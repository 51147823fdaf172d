/*
 * Drives the shark's turn animation from its measured rotation. Each LateUpdate it moves the
 * left-right and up-down animator floats toward the y and x parts of the normalized rotation
 * delta, by at most lerpAnimatorSpeed per second, so sudden turns blend in gradually.
 */
using UnityEngine;

public class SharkAnimationFromRotationDelta : MonoBehaviour
{
    [SerializeField] private string parameterUpDown = "TurnUpDown";
    [SerializeField] private string parameterLeftRight = "TurnRightLeft";

    [SerializeField] private MeasureRotationDelta rotationDeltaScript;
    [SerializeField] private AnimatorController animatorController;
    [SerializeField] private float lerpAnimatorSpeed;

    private void OnValidate()
    {
        // In the editor, fills the field from the same object when it is empty.
        if (rotationDeltaScript == null)
            rotationDeltaScript = GetComponent<MeasureRotationDelta>();
    }

    private void LateUpdate()
    {
        float leftRight = animatorController.GetFloat(parameterLeftRight);
        float upDown = animatorController.GetFloat(parameterUpDown);

        // E.g. current 0, target 1 and speed 2 at 60 fps: each frame moves about 0.033, so the
        // value reaches 1 after half a second.
        leftRight = Mathf.MoveTowards(leftRight, rotationDeltaScript.NormalizedRotationDelta.y, Time.deltaTime * lerpAnimatorSpeed);
        upDown = Mathf.MoveTowards(upDown, rotationDeltaScript.NormalizedRotationDelta.x, Time.deltaTime * lerpAnimatorSpeed);

        animatorController.SetFloat(parameterLeftRight, leftRight);
        animatorController.SetFloat(parameterUpDown, upDown);
    }
}
