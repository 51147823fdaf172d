/*
 * Marker dot whose setters are called from outside to set its label, position and stored distance,
 * while SetTargetedByReciever picks one of three sprites from the targeting flag and the chunk
 * point's rule.
 */
using UnityEngine;
using UnityEngine.UI;

public class Reciever_Dot : MonoBehaviour {
    [SerializeField] Text dotNumberText;
    [SerializeField] Image dotImage;
    [SerializeField] Sprite dotSprite;
    [SerializeField] Sprite targetedDotSprite;
    [SerializeField] Sprite notTargetedDotSprite;

    public float LengthToPoint { get { return lengthToPoint; } }

    [HideInInspector]
    public bool targetedByReciever;
    public ChunkPoint chunkPoint;

    float lengthToPoint;

    RectTransform rect;

    /// <summary>
    /// Caches the RectTransform, so SetLocalPosition needs Awake to have run first.
    /// </summary>
    void Awake() {
        rect = GetComponent<RectTransform>();
    }

    public void SetText(string text) {
        dotNumberText.text = text;
    }

    public void SetLocalPosition(Vector3 localPos) {
        rect.localPosition = localPos;
    }

    public void SetLengthToPoint(float length) {
        lengthToPoint = length;
    }

    public void SetTargetedByReciever(bool targeted) {
        targetedByReciever = targeted;
        if(targetedByReciever) {
            // Assigns only on change, so repeated calls with the same state leave the image
            // untouched.
            if(dotImage.sprite != targetedDotSprite) {
                dotImage.sprite = targetedDotSprite;
            }
        } else {
            // A null chunkPoint or rule falls back to the plain dotSprite instead of throwing.
            if(chunkPoint != null && chunkPoint.rule != null && chunkPoint.rule.isFrequencyPoint) {
                if(dotImage.sprite != notTargetedDotSprite) {
                    dotImage.sprite = notTargetedDotSprite;
                }
            } else {
                if(dotImage.sprite != dotSprite) {
                    dotImage.sprite = dotSprite;
                }
            }
        }
    }

}
