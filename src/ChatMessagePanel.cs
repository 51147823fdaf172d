/*
 * Displays one chat line: SetText sets the text and schedules SetHeight 0.1 seconds later to fit
 * the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessagePanel : MonoBehaviour
{
    public TextMeshProUGUI chatText;
    public Text usernameText;
    public Image uiImage;

    RectTransform chatRect;
    RectTransform usernameRect;
    RectTransform imageRect;
    RectTransform rect;

    private void Awake()
    {
        rect = this.GetComponent<RectTransform>();
        imageRect = uiImage.GetComponent<RectTransform>();
        usernameRect = usernameText.GetComponent<RectTransform>();
        chatRect = chatText.GetComponent<RectTransform>();
    }

    public void SetText(string text)
    {
        chatText.text = text;

        Invoke("SetHeight", 0.1f);
    }

    void SetHeight()
    {
        // Example: a panel 400 wide, with an image 50 wide and a username 100 wide, gives a
        // 230-wide text box. The height becomes the rendered text plus 10, but never less than the
        // image height.
        chatRect.sizeDelta = new Vector2(rect.sizeDelta.x - imageRect.sizeDelta.x - usernameRect.sizeDelta.x - 20, chatRect.sizeDelta.y);
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Clamp(chatText.renderedHeight + 10, imageRect.sizeDelta.y, float.MaxValue));
    }
}
