/*
 * Runs the start menu. It caches every MenuBox below it, including inactive ones, and closes the
 * other boxes and the settings panel before it opens a box that is not yet visible. Each frame it
 * blocks UI clicks while a scene is loading and zeroes the Y rotation of an optional transform.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Steamworks;

public class StartMenuScreen : MonoBehaviour
{
    public JoinGameBox joinGameBox;
    [SerializeField] CharacterBox characterBox;
    [SerializeField] Text versionText;
    [SerializeField] Transform rotationTransform;
    MenuBox[] menuBoxes;
    Settings settings;
    GraphicRaycaster graphicRaycaster;

    void Start()
    {
        graphicRaycaster = GetComponent<GraphicRaycaster>();
        settings = ComponentManager<Settings>.Value;
        
        menuBoxes = GetComponentsInChildren<MenuBox>(true);
        versionText.text = Settings.VersionNumberText;

        Invoke("LateStart", 0.5f);
    }

    void LateStart()
    {
        characterBox.Open();
        characterBox.Close();
    }

    void Update()
    {
        if(graphicRaycaster != null)
        {
            // Turning off the raycaster while a scene loads stops clicks on menu buttons.
            graphicRaycaster.enabled = !LoadSceneManager.IsLoadingScene;
        }

        if(rotationTransform != null)
        {
            // Only the Y angle is reset; the X and Z rotation are kept.
            Vector3 earthRotation = rotationTransform.localEulerAngles;
            earthRotation.y = 0;
            rotationTransform.localEulerAngles = earthRotation;
        }
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public void ShowBox(MenuBox box)
    {
        // A box that is already visible is opened again without closing the others.
        if(!box.gameObject.activeInHierarchy)
        {
            HideAllBoxes();
        }

        box.Open();
    }

    public void ToggleGameObject(GameObject obj)
    {
        obj.SetActive(!obj.activeInHierarchy);
    }

    public void ToggleOptionsMenu()
    {
        HideAllBoxes();
        settings.Toggle();
    }

    void HideAllBoxes()
    {
        foreach(MenuBox box in menuBoxes)
        {
            if(box.IsOpen)
            {
                box.Close();
            }
        }

        if (settings.IsOpen)
        {
            settings.Close();
        }
    }
}
