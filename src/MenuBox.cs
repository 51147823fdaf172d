/*
 * Panel visibility is just the GameObject's active flag, so Open, Close and Toggle only flip it
 * and IsOpen reads it back, while subclasses override the empty setting hooks.
 */
using UnityEngine;

public class MenuBox : MonoBehaviour {

    public virtual bool IsOpen => this.gameObject.activeInHierarchy;

    public virtual void SettingStart() { }

    public virtual void SettingsUpdate() { }

    public virtual void Update() {
        if (!KeybindInterface.AssigningKey && Input.GetKeyDown(KeyCode.Escape))
            Close();
    }

    public virtual void Open() {
        this.gameObject.SetActive(true);
    }

    public virtual void Close() {
        this.gameObject.SetActive(false);
    }

    public virtual void Toggle() {
        if (this.gameObject.activeInHierarchy) Close();
        else Open();
    }

}
