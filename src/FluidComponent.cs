/*
 * Raises and lowers a fluid mesh by easing it toward a target height each frame. SetStep shows the
 * fluid and sets the height for a step. HideFluid either turns the fluid off at once or sends it
 * back to the start height, where Update turns it off.
 */
using UnityEngine;

public class FluidComponent : MonoBehaviour
{
    [SerializeField]
    private Transform fluidTransform;

    [SerializeField]
    private float yPosStartLocal;

    [SerializeField]
    private float stepInterval;

    private float targetY;

    protected virtual void Start()
    {
        HideFluid(instantly: true);
    }

    private void Update()
    {
        if (fluidTransform.gameObject.activeInHierarchy)
        {
            Vector3 localPosition = fluidTransform.localPosition;
            if (localPosition.y != targetY)
            {
                localPosition.y = Mathf.Lerp(localPosition.y, targetY, Time.deltaTime * 2f);
                fluidTransform.localPosition = localPosition;
                // Turned off once back within 0.01 of the start height, since the easing never
                // lands there exactly.
                if (targetY == yPosStartLocal && Mathf.Abs(localPosition.y - targetY) < 0.01f)
                {
                    fluidTransform.gameObject.SetActive(value: false);
                }
            }
        }
    }

    public void SetStep(int stepNumber)
    {
        if (!fluidTransform.gameObject.activeInHierarchy)
        {
            ShowFluid();
        }

        // For yPosStartLocal 0.1, stepInterval 0.05 and step 3, targetY is 0.25.
        targetY = yPosStartLocal + stepInterval * (float)stepNumber;
    }

    public void HideFluid(bool instantly = false)
    {
        if (instantly)
        {
            fluidTransform.gameObject.SetActive(value: false);
        }
        else
        {
            targetY = yPosStartLocal;
        }
    }

    protected void ShowFluid()
    {
        fluidTransform.gameObject.SetActive(value: true);
    }
}
