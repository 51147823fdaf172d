// Stand-in for UnityEngine.Renderer and the renderers src/ uses (MeshRenderer, SkinnedMeshRenderer,
// LineRenderer, TrailRenderer): they hold their materials, property block and settings and draw nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] sharedMaterialArray = new Material[0];
		readonly MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }

		public bool isVisible
		{
			// Always false here, as nothing is drawn. Unity gives true while any camera sees the
			// renderer.
			get { return false; }
		}

		public Bounds bounds
		{
			// A zero-sized box at the object's position. Unity gives the world-space bounds of the
			// drawn geometry.
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return sharedMaterialArray.Length > 0 ? sharedMaterialArray[0] : null; }
			set
			{
				// A new array each time: a copy made by Instantiate may still share the old one.
				Material[] materials = sharedMaterialArray.Length > 0 ? (Material[])sharedMaterialArray.Clone() : new Material[1];
				materials[0] = value;
				sharedMaterialArray = materials;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])sharedMaterialArray.Clone(); }
			set { sharedMaterialArray = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// As in Unity, reading material(s) gives this renderer its own copies, which then stand as its shared ones.
		public Material material
		{
			get
			{
				if (sharedMaterialArray.Length == 0 || sharedMaterialArray[0] == null)
				{
					return null;
				}
				if (sharedMaterialArray[0].instanceOwner != this)
				{
					Material[] materials = (Material[])sharedMaterialArray.Clone();
					materials[0] = MakeInstance(materials[0]);
					sharedMaterialArray = materials;
				}
				return sharedMaterialArray[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] materials = (Material[])sharedMaterialArray.Clone();
				bool changed = false;
				for (int i = 0; i < materials.Length; i++)
				{
					if (materials[i] != null && materials[i].instanceOwner != this)
					{
						materials[i] = MakeInstance(materials[i]);
						changed = true;
					}
				}
				if (changed)
				{
					sharedMaterialArray = materials;
				}
				return (Material[])sharedMaterialArray.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material MakeInstance(Material source)
		{
			Material instance = new Material(source);
			instance.name = source.name + " (Instance)";
			instance.instanceOwner = this;
			return instance;
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			properties.store.CopyFrom(propertyBlock.store);
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			// The material index is ignored here, so every index shares one block. Unity keeps a
			// separate block per material.
			GetPropertyBlock(properties);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				propertyBlock.Clear();
				return;
			}
			propertyBlock.store.CopyFrom(properties.store);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			SetPropertyBlock(properties);
		}
	}

	public class MeshRenderer : Renderer
	{
		public Mesh additionalVertexStreams { get; set; }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public Bounds localBounds { get; set; }

		public void SetBlendShapeWeight(int index, float value)
		{
			blendShapeWeights[index] = value;
		}

		// Skinning is not rebuilt: the baked mesh is a copy of the shared mesh as it stands.
		public void BakeMesh(Mesh mesh)
		{
			mesh.Clear();
			if (sharedMesh != null)
			{
				mesh.CopyFrom(sharedMesh);
			}
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public float widthMultiplier
		{
			get { return startWidth; }
			set
			{
				startWidth = value;
				endWidth = value;
			}
		}

		public int positionCount
		{
			get { return positions.Length; }
			set
			{
				Vector3[] resized = new Vector3[Mathf.Max(0, value)];
				System.Array.Copy(positions, resized, Mathf.Min(positions.Length, resized.Length));
				positions = resized;
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}

		public void SetPositions(Vector3[] newPositions)
		{
			System.Array.Copy(newPositions, positions, Mathf.Min(newPositions.Length, positions.Length));
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;

		public void Clear()
		{
		}
	}
}
