// Stand-in for UnityEngine.Terrain, TerrainData and DetailPrototype: the terrain holds its data asset
// and settings; the data holds its size and detail prototypes; nothing is drawn.
namespace UnityEngine
{
	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }
		public bool drawInstanced { get; set; }
	}

	public sealed class TerrainData : Object
	{
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
		public DetailPrototype[] detailPrototypes { get; set; } = new DetailPrototype[0];
	}

	public sealed class DetailPrototype
	{
		public Texture2D prototypeTexture { get; set; }
		public GameObject prototype { get; set; }
		public bool usePrototypeMesh { get; set; }
	}
}
