/*
 * Tracks whether an animal has been captured and whether it may still be captured, raising
 * OnIsCaptured each time IsCaptured is set to true, even when it was already true.
 */
using UnityEngine;

public class CaptureAnimal : MonoBehaviour
{

    private bool _isCaptured;

    public System.Action OnIsCaptured;

    public bool IsCapturable { get => _isCapturable && !IsCaptured; set => _isCapturable = value; }
    private bool _isCapturable = true;

    public bool IsCaptured {
        get => _isCaptured;

        set {
            _isCaptured = value;

            if (_isCaptured)
                SendOnIsCaptured();
        }
    }

    public void SendOnIsCaptured() {
        OnIsCaptured?.Invoke();
    }
}
