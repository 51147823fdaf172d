/*
 * A dirt object that, once marked removed, destroys itself the next time it is enabled or
 * disabled, except while the game is being left.
 */
using UnityEngine;

public class TreasurePointDirt : MonoBehaviour
{
    bool isRemoved = false;
    public void MarkAsRemoved()
    {
        isRemoved = true;
    }
    private void OnDisable()
    {
        if (isRemoved && !GameManager.IsLeavingGame)
        {
            Destroy(this.gameObject);
        }
    }
    private void OnEnable()
    {
        if (isRemoved && !GameManager.IsLeavingGame)
        {
            Destroy(this.gameObject);
        }
    }
}
