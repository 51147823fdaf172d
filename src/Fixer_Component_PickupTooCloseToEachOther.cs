/*
 * Fails a landmark when any two LandmarkItems underneath, inactive included, are within 0.01 world
 * units of each other. Each close pair is logged with the first item as context, then a summary
 * count.
 */
using UnityEngine;

public class Fixer_Component_PickupTooCloseToEachOther : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        bool success = true;
        Landmark l = target.GetComponent<Landmark>();
        LandmarkItem[] items = target.GetComponentsInChildren<LandmarkItem>(true);

        ///see if two items are too close to each other ( doubleclick bug)

        for (int i = 0; i < items.Length; i++)
        {
            var one = items[i];
            // Starting j at 0 checks every ordered pair, so each close pair is logged twice, and
            // the work grows with the square of the item count.
            for (int j = 0; j < items.Length; j++)
            {
                var two = items[j];
                if (one != two)
                {
                    if (Vector3.Distance(one.transform.position, two.transform.position) <= 0.01f)
                    {
                        Debug.Log(one.name + " is too close to " + two.name, one.gameObject);
                        success = false;
                    }
                }
            }
        }

        Debug.Log("Looked at " + items.Length + " items, Success = " + success);

        return success;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }
}
