/// <summary>
/// Chunk point kinds: None (0) followed by fourteen Landmark_ values, from Landmark_Small (1)
/// through Landmark_Utopia (14).
/// </summary>
public enum ChunkPointType
{
	None,
	Landmark_Small,
	Landmark_Big,
	Landmark_Pilot,
	Landmark_RadioTower,
	Landmark_FloatingRaft,
	Landmark_Boat,
	Landmark_Test,
	Landmark_Vasagatan,
	Landmark_Balboa,
	Landmark_CaravanIsland,
	Landmark_Tangaroa,
	Landmark_VarunaPoint,
	Landmark_Temperance,
	Landmark_Utopia
}
