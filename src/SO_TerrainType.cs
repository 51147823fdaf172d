/*
 * A kind of ground the player walks on (ice, snow, sand...): its footstep sound, and whether it has
 * its own friction: how much of the normal movement control is kept, how fast sliding builds up,
 * its top speed and how fast it dies down.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SO_TerrainType", menuName = "Terrain type")]
public class SO_TerrainType : ScriptableObject
{
	public string terrainTag;
	public float terrainWalkSoundID;
	public bool useCustomFriction;
	[Range(0f, 1f)]
	public float normalMovementControll = 1f;
	public float externalVelocityAcceleration = 1f;
	public float maxExternalVelocity = 5f;
	public float externalVelocityGroundedDamping = 1f;
}
