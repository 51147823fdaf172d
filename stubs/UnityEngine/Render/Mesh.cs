// Stand-in for UnityEngine.Mesh and MeshFilter: a mesh holds its vertex data and computes its bounds
// and normals from it; MeshFilter holds the mesh of its object.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] verticesField = new Vector3[0];
		Vector3[] normalsField = new Vector3[0];
		Color[] colorsField = new Color[0];
		readonly Vector2[][] uvChannels = new Vector2[8][];
		List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Mesh()
		{
			for (int i = 0; i < uvChannels.Length; i++)
			{
				uvChannels[i] = new Vector2[0];
			}
		}

		public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
		public Bounds bounds { get; set; }
		public int vertexCount
		{
			get { return verticesField.Length; }
		}

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set
			{
				int count = Mathf.Max(0, value);
				while (subMeshes.Count < count)
				{
					subMeshes.Add(new int[0]);
				}
				if (subMeshes.Count > count)
				{
					subMeshes.RemoveRange(count, subMeshes.Count - count);
				}
			}
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])verticesField.Clone(); }
			set { verticesField = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normalsField.Clone(); }
			set { normalsField = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])colorsField.Clone(); }
			set { colorsField = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Vector2[] uv
		{
			get { return GetUVChannel(0); }
			set { SetUVChannel(0, value); }
		}

		// All sub-meshes' triangles in one list, as Unity gives them.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] subMesh in subMeshes)
				{
					all.AddRange(subMesh);
				}
				return all.ToArray();
			}
			set
			{
				subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
				RecalculateBounds();
			}
		}

		Vector2[] GetUVChannel(int channel)
		{
			return (Vector2[])uvChannels[channel].Clone();
		}

		void SetUVChannel(int channel, Vector2[] value)
		{
			uvChannels[channel] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			verticesField = new Vector3[0];
			normalsField = new Vector3[0];
			colorsField = new Color[0];
			for (int i = 0; i < uvChannels.Length; i++)
			{
				uvChannels[i] = new Vector2[0];
			}
			subMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			verticesField = inVertices.ToArray();
		}

		public void SetColors(List<Color> inColors)
		{
			colorsField = inColors.ToArray();
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			uvChannels[channel] = uvs.ToArray();
		}

		public void SetUVs(int channel, List<Vector3> uvs)
		{
			// Each coordinate's z is dropped here, so the channel keeps only two components; Unity
			// keeps all three when given Vector3 UVs.
			uvChannels[channel] = uvs.ConvertAll(uv => (Vector2)uv).ToArray();
		}

		public void SetTriangles(int[] inTriangles, int subMesh)
		{
			SetTriangles(inTriangles, subMesh, true);
		}

		public void SetTriangles(int[] inTriangles, int subMesh, bool calculateBounds)
		{
			// A sub-mesh index past the end grows subMeshCount here, while Unity logs an error and
			// sets nothing unless subMeshCount was raised first. Unlike Unity, the stub never
			// checks that the index count is a multiple of three or that each index is below
			// vertexCount.
			if (subMesh >= subMeshes.Count)
			{
				subMeshCount = subMesh + 1;
			}
			subMeshes[subMesh] = (int[])inTriangles.Clone();
			if (calculateBounds)
			{
				RecalculateBounds();
			}
		}

		public void SetTriangles(List<int> inTriangles, int subMesh)
		{
			SetTriangles(inTriangles.ToArray(), subMesh, true);
		}

		public void SetTriangles(List<int> inTriangles, int subMesh, bool calculateBounds)
		{
			SetTriangles(inTriangles.ToArray(), subMesh, calculateBounds);
		}

		public void RecalculateBounds()
		{
			if (verticesField.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = verticesField[0];
			Vector3 max = verticesField[0];
			foreach (Vector3 v in verticesField)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			Bounds result = new Bounds();
			result.SetMinMax(min, max);
			bounds = result;
		}

		// Smooth normals: each vertex gets the normalized sum of the area-weighted normals of its triangles.
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[verticesField.Length];
			foreach (int[] subMesh in subMeshes)
			{
				for (int i = 0; i + 2 < subMesh.Length; i += 3)
				{
					int a = subMesh[i];
					int b = subMesh[i + 1];
					int c = subMesh[i + 2];
					Vector3 faceNormal = Vector3.Cross(verticesField[b] - verticesField[a], verticesField[c] - verticesField[a]);
					sums[a] += faceNormal;
					sums[b] += faceNormal;
					sums[c] += faceNormal;
				}
			}
			for (int i = 0; i < sums.Length; i++)
			{
				sums[i] = sums[i].normalized;
			}
			normalsField = sums;
		}

		internal void CopyFrom(Mesh source)
		{
			verticesField = (Vector3[])source.verticesField.Clone();
			normalsField = (Vector3[])source.normalsField.Clone();
			colorsField = (Color[])source.colorsField.Clone();
			for (int i = 0; i < uvChannels.Length; i++)
			{
				uvChannels[i] = (Vector2[])source.uvChannels[i].Clone();
			}
			subMeshes = new List<int[]>();
			foreach (int[] subMesh in source.subMeshes)
			{
				subMeshes.Add((int[])subMesh.Clone());
			}
			indexFormat = source.indexFormat;
			bounds = source.bounds;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && !ReferenceEquals(sharedMesh, ownMesh))
				{
					Mesh copy = new Mesh();
					copy.CopyFrom(sharedMesh);
					copy.name = sharedMesh.name + " Instance";
					ownMesh = copy;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}

		Mesh ownMesh;
	}
}
