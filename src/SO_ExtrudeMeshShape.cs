/*
 * Builds a closed 2D cross-section outline from a reference mesh so that another mesh can be
 * extruded along it. GetVerticesFromMesh keeps only the mesh triangles that have exactly two
 * vertices on the z≈0 plane, and treats each such pair as one edge of the outline. It walks from
 * edge to edge through shared vertex indices, and jumps across split vertices that share a
 * position when a chain breaks. The walk fills the vertices and lineIndices arrays. CalculateUV
 * runs after that and assigns each vertex a cumulative U along the outline, using lineIndices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "SO_ExtrudeMeshShape", menuName = "ExtrudeMeshShape")]
public class SO_ExtrudeMeshShape : ScriptableObject
{
    /// <summary>
    /// One outline point. The fields hidden from the inspector are filled by code, not by hand.
    /// </summary>
    [Serializable]
    public class Vertex
    {
        public Vector2 point;
        /// <summary>
        /// Set by CalculateUV to the normalized distance along the outline, from 0 at the start to
        /// 1 at the end.
        /// </summary>
        [HideInInspector]
        public float u;
        [HideInInspector]
        public float scale = 1;
        /// <summary>
        /// Index into meshReference.vertices. It is -1 for the point appended to close the outline.
        /// </summary>
        [HideInInspector]
        public int ogIndex = -1;

        public Vertex(Vector2 point, int ogIndex)
        {
            this.point = point;
            this.ogIndex = ogIndex;
        }

        public Vertex()
        {

        }

        public float ScaledU(float scaled)
        {
            return u * scale;
        }

        /// <summary>
        /// Multiplies point by the given factor; the factor here is the parameter, not the scale
        /// field.
        /// </summary>
        public Vector2 ScaledPoint(float scale)
        {
            return point * scale;
        }
    }

    /// <summary>
    /// One outline edge, given by two mesh vertex indices in the order the triangle listed them.
    /// </summary>
    [Serializable]
    public class TriangleInfo
    {
        public int vertA;
        public int vertB;

        public TriangleInfo(int vertA, int vertB)
        {
            this.vertA = vertA;
            this.vertB = vertB;
        }

        public override bool Equals(object obj)
        {
            if ((obj == null) || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                TriangleInfo t = (TriangleInfo)obj;
                return (vertA == t.vertA) && (vertB == t.vertB);
            }
        }

        /// <summary>
        /// Edges count as neighbours when they share at least one index. The same pair in the same
        /// order does not count, but the reversed pair (B,A) against (A,B) does.
        /// </summary>
        public bool IsNeighbour(TriangleInfo other)
        {
            if (vertA == other.vertA && vertB == other.vertB ||
                (vertA != other.vertA && vertA != other.vertB && vertB != other.vertA && vertB != other.vertB))
                return false;

            return (vertA == other.vertA || vertA == other.vertB || vertB == other.vertA || vertB == other.vertB);
        }
    }

    public Mesh meshReference;
    public bool startPointSmooth; //should this shape smooth first spair of vertices?
    public bool flipVertexDiretions;
    public Vertex[] vertices;
    public int[] lineIndices;
    public int VertexCount => vertices.Length;
    public int LineCount => lineIndices.Length;

    private void GetVerticesFromMesh()
    {
        // Each Vertex stores only x and y, because Vector3 converts implicitly to Vector2 and
        // drops z.
        Vector3[] verts = meshReference.vertices;
        int[] triangles = meshReference.triangles;

        // Counts every vertex at the same position, including the one at index itself, so 1 means
        // the position is unique.
        int GetVertCountFromPosition(int index)
        {
            Vector3 vert = verts[index];
            int count = 0;

            for (int i = 0; i < verts.Length; i++)
            {
                if (verts[i] == vert)
                    count++;
            }

            return count;
        }

        // Finds a split duplicate: another vertex index at the same position. Returns -1 if there
        // is none.
        int GetVertIndexFromPosition(int excludeIndex)
        {
            Vector3 vert = verts[excludeIndex];

            for (int i = 0; i < verts.Length; i++)
            {
                if (verts[i] == vert && i != excludeIndex)
                    return i;
            }

            return -1;
        }

        // Returns the first z≈0 edge that contains sharedIndex and does not contain excludeIndex,
        // so the walk moves forward instead of stepping back. A negative excludeIndex accepts any
        // edge.
        TriangleInfo FindNeighbourTriangle(int sharedIndex, int excludeIndex)
        {
            for (int i = 0; i < triangles.Length; i += 3)
            {
                Vector3 memberA = verts[triangles[i]];
                Vector3 memberB = verts[triangles[i + 1]];
                Vector3 memberC = verts[triangles[i + 2]];

                List<Vertex> temp = new List<Vertex>();
                // Mathf.Round(z) == 0 means z is near the cap plane. For example, z = 0.3 counts
                // and z = 0.7 does not.
                if (Mathf.Round(memberA.z) == 0)
                    temp.Add(new Vertex(memberA, triangles[i]));
                if (Mathf.Round(memberB.z) == 0)
                    temp.Add(new Vertex(memberB, triangles[i + 1]));
                if (Mathf.Round(memberC.z) == 0)
                    temp.Add(new Vertex(memberC, triangles[i + 2]));

                if (temp.Count == 2)
                {
                    TriangleInfo triangleInfo = new TriangleInfo(temp[0].ogIndex, temp[1].ogIndex);

                    if (triangleInfo.vertA == sharedIndex || triangleInfo.vertB == sharedIndex)
                    {
                        if (excludeIndex < 0) return triangleInfo;

                        if (triangleInfo.vertA != excludeIndex && triangleInfo.vertB != excludeIndex)
                            return triangleInfo;
                    }
                }
            }

            return null;
        }

        TriangleInfo firstTriangle = null;
        List<Vertex> triangleVerts = new List<Vertex>();

        // The mesh must contain at least one triangle with exactly two cap vertices. Otherwise
        // firstTriangle stays null and the lines below throw.
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector3 memberA = verts[triangles[i]];
            Vector3 memberB = verts[triangles[i + 1]];
            Vector3 memberC = verts[triangles[i + 2]];

            List<Vertex> temp = new List<Vertex>();
            if (Mathf.Round(memberA.z) == 0)
                temp.Add(new Vertex(memberA, triangles[i]));
            if (Mathf.Round(memberB.z) == 0)
                temp.Add(new Vertex(memberB, triangles[i + 1]));
            if (Mathf.Round(memberC.z) == 0)
                temp.Add(new Vertex(memberC, triangles[i + 2]));

            if (temp.Count == 2)
            {
                firstTriangle = new TriangleInfo(temp[0].ogIndex, temp[1].ogIndex);
                break;
            }
        }

        triangleVerts.Add(new Vertex(verts[firstTriangle.vertA], firstTriangle.vertA));
        triangleVerts.Add(new Vertex(verts[firstTriangle.vertB], firstTriangle.vertB));

        // nextVert holds the vertex just left, which is excluded from the next search. currentVert
        // is the end the walk extends from.
        int nextVert = firstTriangle.vertA;
        int currentVert = firstTriangle.vertB;
        // Assumes half the vertices lie on the cap. For example, an 8-vertex strip stops the walk
        // after 4 outline points.
        int expectedCount = verts.Length / 2; //expected count = if all mesh's faces constructed of 3 vertices

        while (triangleVerts.Count < expectedCount)
        {
            TriangleInfo nextTriangle = FindNeighbourTriangle(currentVert, nextVert);

            if (nextTriangle == null) //if next triangle can't be found either because it belongs to forgotten overlaping faces or the strip is curved
            {
                int i = GetVertIndexFromPosition(currentVert);
                if (i >= 0) //try to find overlaping vertex
                {
                    triangleVerts.Add(new Vertex(verts[i], i));
                    nextTriangle = FindNeighbourTriangle(i, -1);
                }
                else //smth went wrong
                {
                    Debug.LogError("Can't find correct index");
                    break;
                }
            }

            if (nextTriangle != null)
            {
                int lastVert = triangleVerts.Last().ogIndex; //id of the last vertex added into the collection
                // Takes the end of the found edge that differs from the last added point.
                int newVertID = nextTriangle.vertA == lastVert ? nextTriangle.vertB : nextTriangle.vertA;

                triangleVerts.Add(new Vertex(verts[newVertID], newVertID));

                nextVert = triangleVerts[triangleVerts.Count-2].ogIndex; 
                currentVert = newVertID;
            }
        }

        // Reversing the order reverses the direction of the line pairs and of the U values.
        if (flipVertexDiretions)
            triangleVerts.Reverse();

        //close the strip if needed
        if (triangleVerts.First().ogIndex != triangleVerts.Last().ogIndex && GetVertCountFromPosition(triangleVerts[0].ogIndex) == 1)
            triangleVerts.Add(new Vertex(triangleVerts[0].point, -1));


        vertices = triangleVerts.ToArray();

        List<int> lines = new List<int>();
        // Pairs consecutive points into lines and skips pairs at the same position. For example,
        // P0, P1, P1', P2 with P1 == P1' gives the lines (0,1) and (2,3).
        for (int i = 0; i < VertexCount - 1; i++)
        {
            Vertex a = vertices[i];
            Vertex b = vertices[i + 1];
            if (a.point != b.point)
            {
                lines.Add(i);
                lines.Add(i + 1);
            }
        }
        lineIndices = lines.ToArray();
        CalculateUV();
    }

    private void CalculateUV()
    {
        // The first pass sums the total outline length and marks every line vertex with -1,
        // meaning no U assigned yet.
        float lineLength = 0;

        for (int i = 0;i < LineCount;i +=2) 
        {
            Vertex vertA = vertices[lineIndices[i]];
            Vertex vertB = vertices[lineIndices[i + 1]];
            lineLength += Vector3.Distance(vertA.point, vertB.point);
            vertA.u = vertB.u = -1;
        }

        float lastU = 0;
        // Each line adds its share of the total length to a running U, and vertices shared with an
        // earlier line keep their U. For example, lines of length 1 and 3 give U values of 0,
        // 0.25, 0.25 and 1.
        for (int i = 0; i < LineCount; i += 2)
        {
            Vertex vertA = vertices[lineIndices[i]];
            Vertex vertB = vertices[lineIndices[i + 1]];
            float normalizedU = Mathf.Clamp01(Vector3.Distance(vertA.point, vertB.point) / lineLength);
            
            if (vertA.u == -1)
                vertA.u = lastU;
            if (vertB.u == -1)
            {
                vertB.u = lastU + normalizedU;
                lastU = vertB.u;
            }
                
        }
    }
}
