/*
 * Builds a tube-like mesh by placing copies of a cross-section shape at evenly spaced rings along
 * a path and joining neighbouring rings with quads. The path comes from GetOrientedPoint, which
 * maps t from 0 to 1 to a position and rotation. The base version is a straight segment along
 * transform.forward, and subclasses override it together with SetPathLength. Generate runs
 * SetPathLength, then GenerateMesh, then notifies every OnGenerateMesh implementer. ClearMesh
 * empties the mesh and notifies them the same way, and one Mesh instance is reused across runs.
 */
using System.Collections.Generic;
using UnityEngine;

using static UnityEngine.Mathf;

public class ExtrudeMesh : MonoBehaviour
{
    // script that takes a SO_ExtrudeMeshShape and extrudes the shape along the script's transform.forward
    #region Variables
    [SerializeField] SO_ExtrudeMeshShape shape;
    [SerializeField] MeshFilter meshFilter;

    [SerializeField] float ringCountPerMeter = 1;
    public float shapeScale = 1;

    [SerializeField] protected float pathLength = 2;
    [SerializeField] int ringCount = 2; // calculated

    [SerializeField] bool autoGenerate;
    [SerializeField] bool drawGizmos;

    private Mesh mesh;
    #endregion

    public float PathLength { get { return pathLength; } }

    private bool CanGenerate()
    {
        //No need to check at this time if mesh is null -> mesh handles it internally if the instance of the script is new
        return shape != null && meshFilter != null;
    }

    public virtual OrientedPoint GetOrientedPoint(float t)
    {
        OrientedPoint op = new OrientedPoint
        {
            pos = Vector3.Lerp(transform.position, transform.position + transform.forward * 4f, t),
            rot = Quaternion.LookRotation(transform.forward, transform.up)//default up forward
        };

        return op;
    }

    protected virtual void SetPathLength()
    {
        // Takes the straight distance between the t = 0 and t = 1 points; for the base path that
        // is 4, since transform.forward has unit length.
        pathLength = (GetOrientedPoint(1f).pos - GetOrientedPoint(0f).pos).magnitude;
    }

    private void Generate()
    {
        // Path length must be set first because GenerateMesh derives the ring count and the V
        // texture coordinate from it, and listeners run last so they see the new mesh and
        // PathLength.
        SetPathLength();

        GenerateMesh();

        CallOnGenerateMeshInterfaces();
    }

    private void ClearMesh()
    {
        if (mesh != null)
        {
            mesh.Clear();
        }

        CallOnClearMeshInterfaces();
    }

    
    private void GenerateMesh()
    {
        if (meshFilter == null || shape == null)
        {
            return;
        }
   
        // Rounds length times density and keeps at least two rings, so both ends exist and the
        // division by ringCount - 1 below is never zero; a length of 3.6 at 1 per metre gives 4
        // rings, and a length of 1 gives 2.
        ringCount = Mathf.Clamp(Mathf.RoundToInt(pathLength * ringCountPerMeter), 2, int.MaxValue);
        //mesh needs to be null, or when generating a new path with a new distance the vertex# will not line up
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = "Test";
        }

        // Clearing drops the old triangles before the new vertices are set, so indices from a
        // longer previous mesh never point past the new vertex count.
        mesh.Clear();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> uvs = new List<Vector3>();

        //create vertices and UV's
        for (int i = 0; i < ringCount; i++)//go through Number Of Rings
        {
            float t = i / (ringCount - 1f);//time along pathCreator

            OrientedPoint op = GetOrientedPoint(t);

            for (int j = 0; j < shape.VertexCount; j++)//ex. circle shape has 24 vertices
            {
                SO_ExtrudeMeshShape.Vertex vert = shape.vertices[j];

                // Shape points go from the path's local frame to world space, then into the mesh
                // filter's space, so the mesh lines up wherever that object sits.
                vertices.Add(meshFilter.transform.InverseTransformPoint
                    (op.LocalToWorld(vert.ScaledPoint(shapeScale))));

                // V is the distance travelled in metres, so the texture repeats per metre instead
                // of stretching with path length.
                uvs.Add(new Vector2(vert.ScaledU(shapeScale), pathLength * t));
            }

        }

        //create triangles, will be the same regardless of position along pathCreator
        List<int> triangles = new List<int>();

        for (int i = 0; i < ringCount - 1; ++i)
        {
            // Each pair in lineIndices is a shape edge, joined to the same edge on the next ring
            // as a quad; with 24 vertices, edge (0, 1) on ring 1 uses 24, 25, 48 and 49.
            int offset = i * shape.VertexCount;

            for (int j = 0; j < shape.LineCount; j += 2)
            {
                int a = shape.lineIndices[j];
                int b = shape.lineIndices[j + 1];

                int c = offset + a;
                int d = offset + b;
                int cc = c + shape.VertexCount;
                int dd = d + shape.VertexCount;

                //each quad has 2 tris.
                //first = 1, 3, 2
                //second = 1, 4, 3

                triangles.Add(c);
                triangles.Add(cc);
                triangles.Add(dd);

                triangles.Add(c);
                triangles.Add(dd);
                triangles.Add(d);
            }
        }

        mesh.SetVertices(vertices);
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateNormals();
        mesh.SetUVs(0, uvs);

        //smooth out start/end faces
        if (shape.startPointSmooth)
        {
            Vector3[] normals = mesh.normals;

            int start = 0;
            // Vertices 0 and VertexCount - 1 of every ring get one shared normal, so the seam
            // where the outline closes shades smoothly; with 24 vertices, ring 2 pairs 48 with 71.
            int end = start + shape.VertexCount - 1; //-1 since it's a loop and sequential, if it was diff tris it'd be -2

            for (int i = 0; i < ringCount; ++i)
            {
                //start at index 0, skip total vertexcount indices, 2x for start and end
                int indexA = start + (i * shape.VertexCount);
                int indexB = end + (i * shape.VertexCount);

                //get normals
                Vector3 nA = normals[indexA];
                Vector3 nB = normals[indexB];

                //average = normals add and divide by 2.
                Vector3 avg = (nA + nB);

                normals[indexA] = normals[indexB] = avg.normalized;
            }

            mesh.normals = normals;
        }
        meshFilter.sharedMesh = mesh;
    }

    public struct OrientedPoint
    {
        //A point and rotation in space
        public Vector3 pos;
        public Quaternion rot;

        public Vector3 LocalToWorld(Vector3 localSpacePos)
        {
            // Rotates the offset into the path frame and adds the position; LocalToWorldVec only
            // rotates, for directions.
            return pos + rot * localSpacePos;
        }

        public Vector3 LocalToWorldVec(Vector3 localSpacePos)
        {
            return rot * localSpacePos;
        }
    }


    //(temp) interface for generating/clearing mesh
    public interface OnGenerateMesh
    {
        void OnGenerateMesh();
        void OnClearMesh();
    }

    private void CallOnGenerateMeshInterfaces()
    {
        // Unity's GetComponentsInChildren also returns components on this GameObject itself, so
        // add-ons can sit beside the extruder or on active children.
        var interfaces = GetComponentsInChildren<OnGenerateMesh>();

        foreach (OnGenerateMesh item in interfaces)
        {
            if (item != null)
            {
                item.OnGenerateMesh();
            }
        }
    }

    private void CallOnClearMeshInterfaces()
    {
        var interfaces = GetComponentsInChildren<OnGenerateMesh>();

        foreach (OnGenerateMesh item in interfaces)
        {
            if (item != null)
            {
                item.OnClearMesh();
            }
        }
    }
}
