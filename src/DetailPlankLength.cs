/*
 * Stretches a plank along its local Z axis to a given length by scaling a pivot, and swaps in the
 * mesh variant whose length interval contains that length. For that variant it also resizes the
 * box collider and sets the model's default scale. GetLength reads the pivot's Z scale back, so
 * that scale is the stored length.
 */
using UnityEngine;

public class DetailPlankLength : MonoBehaviour
{
    [System.Serializable]
    public class DetailLength
    {
        public Mesh mesh;
        public Interval_Float lengthInterval;
        public float modelDefaultScale = 1;
        public float colliderLength = 1;
    }

    [SerializeField]
    private Transform scalePivot;
    [SerializeField]
    private MeshFilter meshFilter;
    [SerializeField]
    private GizmoBox secondRequiredCollider;
    [SerializeField]
    private BoxCollider boxCollider;
    [SerializeField]
    private DetailLength[] lengths;

    public void SetLength(float length)
    {
        scalePivot.localScale = new Vector3(1, 1, length);

        if (secondRequiredCollider != null)
        {
            // The second collider sits past the plank's end by its own depth; length 2 with size.z
            // 0.5 puts it at z 2.5.
            secondRequiredCollider.transform.localPosition = new Vector3(0, 0, length + secondRequiredCollider.size.z);
        }

        for (int i = 0; i < lengths.Length; i++)
        {
            // Intervals are half-open [min, max) and the first match wins; if no entry matches,
            // the mesh and collider keep their previous values.
            if(length >= lengths[i].lengthInterval.minValue && length < lengths[i].lengthInterval.maxValue)
            {
                meshFilter.sharedMesh = lengths[i].mesh;
                meshFilter.transform.localScale = new Vector3(1, 1, lengths[i].modelDefaultScale);
                if (boxCollider != null)
                {
                    Vector3 newCenter = boxCollider.center;
                    // A negative half-length center makes the box reach from the origin toward -Z;
                    // colliderLength 3 gives center z -1.5 and size z 3.
                    newCenter.z = -lengths[i].colliderLength / 2f;
                    boxCollider.center = newCenter;

                    Vector3 newSize = boxCollider.size;
                    newSize.z = lengths[i].colliderLength;
                    boxCollider.size = newSize;
                }

                break;
            }
        }

    }

    public float GetLength()
    {
        return scalePivot.localScale.z;
    }
}
