/*
 * Opens the configured URL through Application.OpenURL when the UI element is clicked; an empty
 * string turns this off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenURL : MonoBehaviour, IPointerClickHandler
{
    public string url = string.Empty;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }
}
