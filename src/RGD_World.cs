/*
 * Captures world-level save state from live managers and static registries: raft position and yaw,
 * world GUID, time of day, weather, day counter, the radio-tower quest flag, biome zones, mesh
 * paths and anchor state. RestoreWorld writes that state back. Both directions read and write
 * shared static state (SaveAndLoad.WorldGuid, WorldManager.DayCounter, BiomeZoneManager, MeshPath,
 * EngineControls), so they act on whatever world is currently loaded. Chunk points, spawner
 * indexes, receiver frequencies and the landmark flag are only carried through serialization here;
 * capture and restore do not touch them. GetObjectData and the info constructor must agree on
 * every key string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.AzureSky;

[Serializable]
public class RGD_World : SerializableBehaviour
{
	public RGD_World(AzureSkyController skyController, Raft raft, RaftCollisionManager raftCollisionManager, WeatherManager weatherManager)
	{
		// Only X and Z of the collision manager's position and its Y euler angle are kept.
		// RestoreWorld places the raft at height 0 with zero pitch and roll.
		this.raftXPos = raftCollisionManager.transform.position.x;
		this.raftZPos = raftCollisionManager.transform.position.z;
		this.raftYRot = raftCollisionManager.transform.eulerAngles.y;
		// Only the hour value of the sky controller's time of day is stored, and RestoreWorld
		// passes it to GotoTime.
		this.timeOfDay = skyController.timeOfDay.hour;
		this.worldGuid = SaveAndLoad.WorldGuid.ToString();
		// The weather type is stored as its integer enum value and cast back to UniqueWeatherType
		// on restore.
		this.weatherIndex = (int)weatherManager.GetCurrentWeatherType();
		this.weatherTimer = weatherManager.WeatherTimer;
		this.dayCounter = WorldManager.DayCounter;
		this.radioTowerReached = QuestProgressTracker.HasFinishedQuest(QuestType.RadioTowerReached);
		// Null zones are skipped, so the saved array can be shorter than
		// BiomeZoneManager.biomeZones.
		List<RGD_BiomeZone> list = new List<RGD_BiomeZone>();
		for (int i = 0; i < BiomeZoneManager.biomeZones.Count; i++)
		{
			BiomeZone biomeZone = BiomeZoneManager.biomeZones[i];
			if (biomeZone != null)
			{
				list.Add(new RGD_BiomeZone(biomeZone));
			}
		}
		this.rgdBiomeZones = list.ToArray();
		List<RGD_MeshPath> list2 = new List<RGD_MeshPath>();
		for (int j = 0; j < MeshPath.PathConnections.Count; j++)
		{
			MeshPathConnection meshPathConnection = MeshPath.PathConnections[j];
			// Only non-null connections that report IsValid are captured.
			if (meshPathConnection != null && meshPathConnection.IsValid())
			{
				list2.Add(new RGD_MeshPath(meshPathConnection));
			}
		}
		// When no connection qualifies, meshPaths stays unset instead of becoming an empty array.
		// RestoreWorld guards with ContainsItems, so both cases restore nothing.
		if (list2.ContainsItems<RGD_MeshPath>())
		{
			this.meshPaths = list2.ToArray();
		}
		this.engineControlsAnchorDown = EngineControls.AnchorsAreDown;
	}

	public void RestoreWorld(AzureSkyController skyController, Raft raft, RaftCollisionManager raftCollisionManager, WeatherManager weatherManager)
	{
		// The collision manager and the raft transform get the same position. For example, a saved
		// X of 12.5 and Z of -3 put both at (12.5, 0, -3).
		raftCollisionManager.transform.eulerAngles = new Vector3(0f, this.raftYRot, 0f);
		Transform transform = raftCollisionManager.transform;
		Transform transform2 = raft.transform;
		Vector3 position = new Vector3(this.raftXPos, 0f, this.raftZPos);
		transform.position = position;
		transform2.position = position;
		// worldGuid must be in a GUID string format, or the Guid constructor throws
		// FormatException and the remaining restore steps do not run.
		SaveAndLoad.WorldGuid = new Guid(this.worldGuid);
		skyController.timeOfDay.GotoTime(this.timeOfDay);
		weatherManager.SetWeather((UniqueWeatherType)this.weatherIndex, true);
		weatherManager.WeatherTimer = this.weatherTimer;
		WorldManager.DayCounter = this.dayCounter;
		// Each saved zone becomes a new BiomeZone registered through AddBiomeZone, and null
		// entries are skipped.
		if (this.rgdBiomeZones != null)
		{
			for (int i = 0; i < this.rgdBiomeZones.Length; i++)
			{
				RGD_BiomeZone rgd_BiomeZone = this.rgdBiomeZones[i];
				if (rgd_BiomeZone != null)
				{
					BiomeZoneManager.AddBiomeZone(new BiomeZone(rgd_BiomeZone.biomeZoneID, rgd_BiomeZone.worldPosition.Value, rgd_BiomeZone.radius));
				}
			}
		}
		// RGD_ZiplinePath.Restore finds its end blocks by object index, so a zipline comes back
		// only if those blocks already exist when this runs. Its false result is ignored here, so
		// an unmatched path is dropped silently.
		if (this.ziplinePaths.ContainsItems())
		{
			foreach (RGD_ZiplinePath rgd_ZiplinePath in this.ziplinePaths)
			{
				if (rgd_ZiplinePath != null)
				{
					rgd_ZiplinePath.Restore(false);
				}
			}
		}
		if (this.meshPaths.ContainsItems())
		{
			foreach (RGD_MeshPath rgd_MeshPath in this.meshPaths)
			{
				if (rgd_MeshPath != null)
				{
					rgd_MeshPath.Restore(true);
				}
			}
		}
		EngineControls.AnchorsAreDown = this.engineControlsAnchorDown;
	}

	/// <summary>
	/// Keys, including the spelling "RecieverFrequencies", must match the strings the info
	/// constructor compares against, or that value is not read back on load.
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("RaftPosX", this.raftXPos);
		info.AddValue("RaftPosZ", this.raftZPos);
		info.AddValue("RaftRotY", this.raftYRot);
		info.AddValue("WorldGuid", this.worldGuid);
		info.AddValue("TimeOfDay", this.timeOfDay);
		info.AddValue("WeatherTypeIndex", this.weatherIndex);
		info.AddValue("WeatherTimer", this.weatherTimer);
		info.AddValue("DayCounter", this.dayCounter);
		info.AddValue("FjuttLandmark", this.fjuttLandmarkRemoved);
		info.AddValue("RadioTowerReached", this.radioTowerReached);
		info.AddValue("RGDChunkPoints", this.rgdChunkPoints);
		info.AddValue("ChunkManagerSpawnerIndexes", this.chunkManagerSpawnerIndexes);
		info.AddValue("BiomeZones", this.rgdBiomeZones);
		info.AddValue("RecieverFrequencies", this.rgdRecieverFrequencies);
		info.AddValue("ZiplinePaths", this.ziplinePaths);
		info.AddValue("MeshPaths", this.meshPaths);
		info.AddValue("EngineControlsAnchorDown", this.engineControlsAnchorDown);
	}

	/// <summary>
	/// Most values are unboxed with direct casts, so an entry boxed as another type (for example
	/// DayCounter as a long) throws InvalidCastException. Receiver frequencies go through
	/// Helper.ObjToValue instead. Unknown keys are ignored.
	/// </summary>
	public RGD_World(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SerializationEntry current = enumerator.Current;
			string name = current.Name;
			if (name != null)
			{
				if (!(name == "RaftPosX"))
				{
					if (!(name == "RaftPosZ"))
					{
						if (!(name == "RaftRotY"))
						{
							if (!(name == "WorldGuid"))
							{
								if (!(name == "TimeOfDay"))
								{
									if (!(name == "WeatherTypeIndex"))
									{
										if (!(name == "WeatherTimer"))
										{
											if (!(name == "DayCounter"))
											{
												if (!(name == "FjuttLandmark"))
												{
													if (!(name == "RadioTowerReached"))
													{
														if (!(name == "RGDChunkPoints"))
														{
															if (!(name == "ChunkManagerSpawnerIndexes"))
															{
																if (!(name == "BiomeZones"))
																{
																	if (!(name == "RecieverFrequencies"))
																	{
																		if (!(name == "ZiplinePaths"))
																		{
																			if (name == "MeshPaths")
																			{
																				this.meshPaths = (RGD_MeshPath[])current.Value;
																			}
																			else if (name == "EngineControlsAnchorDown")
																			{
																				this.engineControlsAnchorDown = (bool)current.Value;
																			}
																		}
																		else
																		{
																			this.ziplinePaths = (RGD_ZiplinePath[])current.Value;
																		}
																	}
																	else
																	{
																		this.rgdRecieverFrequencies = Helper.ObjToValue<RGD_RecieverFrequencies>(current.Value);
																	}
																}
																else
																{
																	this.rgdBiomeZones = (RGD_BiomeZone[])current.Value;
																}
															}
															else
															{
																this.chunkManagerSpawnerIndexes = (int[])current.Value;
															}
														}
														else
														{
															this.rgdChunkPoints = (RGD_ChunkPoint[])current.Value;
														}
													}
													else
													{
														this.radioTowerReached = (bool)current.Value;
													}
												}
												else
												{
													this.fjuttLandmarkRemoved = (bool)current.Value;
												}
											}
											else
											{
												this.dayCounter = (int)current.Value;
											}
										}
										else
										{
											this.weatherTimer = (float)current.Value;
										}
									}
									else
									{
										this.weatherIndex = (int)current.Value;
									}
								}
								else
								{
									this.timeOfDay = (float)current.Value;
								}
							}
							else
							{
								this.worldGuid = (string)current.Value;
							}
						}
						else
						{
							this.raftYRot = (float)current.Value;
							// A NaN raft coordinate or yaw is replaced by 0. Without this, NaN
							// would reach the transforms in RestoreWorld.
							if (float.IsNaN(this.raftYRot))
							{
								this.raftYRot = 0f;
							}
						}
					}
					else
					{
						this.raftZPos = (float)current.Value;
						if (float.IsNaN(this.raftZPos))
						{
							this.raftZPos = 0f;
						}
					}
				}
				else
				{
					this.raftXPos = (float)current.Value;
					if (float.IsNaN(this.raftXPos))
					{
						this.raftXPos = 0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Every array and the receiver-frequency object reset to null. RestoreWorld null-checks biome
	/// zones, and it checks zipline and mesh paths with ContainsItems before use.
	/// </summary>
	protected override void SetDefaults(StreamingContext sc = default(StreamingContext))
	{
		base.SetDefaults(sc);
		this.raftXPos = 0f;
		this.raftZPos = 0f;
		this.raftYRot = 0f;
		this.worldGuid = "Default WorldGuid";
		this.timeOfDay = 0f;
		this.weatherIndex = 0;
		this.weatherTimer = 60f;
		this.dayCounter = 0;
		this.fjuttLandmarkRemoved = false;
		this.radioTowerReached = false;
		this.rgdChunkPoints = null;
		this.chunkManagerSpawnerIndexes = null;
		this.rgdBiomeZones = null;
		this.rgdRecieverFrequencies = null;
		this.ziplinePaths = null;
		this.meshPaths = null;
		this.engineControlsAnchorDown = false;
	}

	public float raftXPos;

	public float raftZPos;

	public float raftYRot;

	public string worldGuid;

	public float timeOfDay;

	public int weatherIndex;

	public float weatherTimer;

	public int dayCounter;

	public bool fjuttLandmarkRemoved;

	public bool radioTowerReached;

	public RGD_ChunkPoint[] rgdChunkPoints;

	public int[] chunkManagerSpawnerIndexes;

	public RGD_BiomeZone[] rgdBiomeZones;

	public RGD_RecieverFrequencies rgdRecieverFrequencies;

	public RGD_ZiplinePath[] ziplinePaths;

	public RGD_MeshPath[] meshPaths;

	public bool engineControlsAnchorDown;
}
