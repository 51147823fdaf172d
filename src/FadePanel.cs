/*
 * Fades a UI CanvasGroup's alpha toward a target at speed units per second through a coroutine, or
 * sets the alpha at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FadePanel : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public IEnumerator FadeToAlpha(float targetAlpha, float speed)
    {
        // MoveTowards never overshoots the target, so the loop ends exactly on targetAlpha when
        // speed is positive.
        while (canvasGroup.alpha != targetAlpha)
        {
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, Time.deltaTime * speed);
            yield return null;
        }
    }

    public void SetAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }
}
