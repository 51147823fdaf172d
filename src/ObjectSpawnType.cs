// How an ObjectSpawner brings a spawnable into the world, and so how its pickup is removed again.
public enum ObjectSpawnType
{
	Prefab,
	Pool,
	GameObject,
	NetworkBehaviour,
	AssetBundleScene,
	Addressable
}
