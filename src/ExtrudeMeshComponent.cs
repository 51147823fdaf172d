/*
 * Base class for add-ons that react when an extruder generates or clears its mesh: the extruder
 * calls the interface methods, which forward to the overridable OnExtrudeMeshGenerate and
 * OnExtrudeMeshClear only while attachToExtrudeMeshScript is set.
 */
using UnityEngine;

public class ExtrudeMeshComponent : MonoBehaviour, ExtrudeMesh.OnGenerateMesh
{
    [SerializeField] protected ExtrudeMesh extrudeMeshScript;
    [Tooltip("Auto generate/clear when extrude script generates/clears")]
    [SerializeField] protected bool attachToExtrudeMeshScript = true;
    /// <summary>
    /// Runs in the editor and fills in an extruder from this same GameObject when none is assigned.
    /// </summary>
    private void OnValidate()
    {
        if (extrudeMeshScript == null)
        {
            extrudeMeshScript = GetComponent<ExtrudeMesh>();
        }
    } 

    #region InterfaceFunctions
    void ExtrudeMesh.OnGenerateMesh.OnGenerateMesh()
    {
        if (attachToExtrudeMeshScript)
        {
            OnExtrudeMeshGenerate();
        }
    }

    void ExtrudeMesh.OnGenerateMesh.OnClearMesh()
    {
        if (attachToExtrudeMeshScript)
        {
            OnExtrudeMeshClear();
        }
    }
    #endregion

    #region TempHideClass

    public GameObject InstantiatePrefab(GameObject prefab)
    {
        GameObject newObj = null;

        // A clone is made only in play mode or a built player; in the editor outside play mode
        // this returns null.
        if (Application.isPlaying || !Application.isEditor)
        {
            newObj = Instantiate(prefab);
        }

        return newObj;
    }
    #endregion
    #region VirtualFunctions
    protected virtual void OnExtrudeMeshGenerate()
    {

    }
    protected virtual void OnExtrudeMeshClear()
    {

    }
    #endregion
}
