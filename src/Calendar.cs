/*
 * Shows the world's day count on a text mesh: it is set once in Start, then updated through
 * WorldManager.DayCounterChange after OnBlockPlaced subscribes, until OnDestroy unsubscribes.
 */
using TMPro;
using UnityEngine;

public class Calendar : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro textMesh;
    /// <summary>
    /// True only after OnBlockPlaced, so OnDestroy unsubscribes only a handler that was actually
    /// added.
    /// </summary>
    private bool placed;

    private void Start()
    {
        if (textMesh.text != null)
        {
            textMesh.text = WorldManager.DayCounter.ToString();
        }
    }

    public void OnBlockPlaced() 
    {
        placed = true;
        WorldManager.DayCounterChange += this.OnDayChange;
    }

    void OnDestroy() 
    {
        if (placed)
        {
            WorldManager.DayCounterChange -= this.OnDayChange;
        }
    }

    public void OnDayChange(int dayCount)
    {
        if (textMesh != null)
        {
            textMesh.text = dayCount.ToString();
        }
    }
}
