using UnityEngine;

public class GizmoBoxConverter : MonoBehaviour
{
    public GameObject[] prefabsToFix;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Apply()
    {
        foreach (GameObject go in prefabsToFix)
        {
        }
    }

    public void Convert()
    {
        foreach (GameObject go in prefabsToFix)
        {
        }
    }
}
