/*
 * Accumulates a charge at chargeSpeed per second for as long as Charge is called each frame, holds
 * it between zero and maxCharge, and can mirror the fraction on the canvas load circle until Reset
 * clears it.
 */
using UnityEngine;

public class ChargeMeter : MonoBehaviour
{
    [SerializeField] private float chargeSpeed = 100f;
    [SerializeField] private float maxCharge = 100f;
    [SerializeField] private bool setCanvasCircle;

    private CanvasHelper canvas;

    private float minCharge = 0f;
    private float currentCharge;

    public float ChargeNormal { get { return Mathf.Clamp(currentCharge / this.maxCharge, this.minCharge, this.maxCharge); } }

    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
    }

    public void Charge()
    {
        // With chargeSpeed 100 and maxCharge 100, half a second of calls gives 50, so ChargeNormal
        // is 0.5.
        currentCharge += chargeSpeed * Time.deltaTime;
        currentCharge = Mathf.Clamp(currentCharge, minCharge, maxCharge);

        if (setCanvasCircle && canvas != null) { canvas.SetLoadCircle(ChargeNormal); }
    }

    public void Reset()
    {
        currentCharge = 0f;

        if (setCanvasCircle && canvas != null) { canvas.SetLoadCircle(false); }
    }
}
