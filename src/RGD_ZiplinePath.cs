/*
 * Saves a zipline as the object indexes of its two end blocks plus the rope slack. It can be built
 * from an existing MeshPathConnection or directly from two ZiplineBase ends. Restore finds both
 * blocks again through BlockCreator and creates a new mesh path between them.
 * GetZiplineBlockConnection uses the same lookup but only returns a connection that already
 * exists.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_ZiplinePath : SerializableBehaviour
{
	public RGD_ZiplinePath(MeshPathConnection ziplineConnection)
	{
		this.baseAObjectIndex = ziplineConnection.baseA.ObjectIndex;
		this.baseBObjectIndex = ziplineConnection.baseB.ObjectIndex;
		this.slack = ziplineConnection.path.currentSlack;
	}

	public RGD_ZiplinePath(ZiplineBase baseA, ZiplineBase baseB, float slack)
	{
		this.baseAObjectIndex = baseA.ObjectIndex;
		this.baseBObjectIndex = baseB.ObjectIndex;
		this.slack = slack;
	}

	public bool Restore(bool playSound)
	{
		// A zero index on either end counts as unset and returns false. False is also returned
		// when either block is not found or lacks a MeshPathBase; otherwise the result is what
		// MeshPath.CreateMeshPath returns.
		if (this.baseAObjectIndex > 0U && this.baseBObjectIndex > 0U)
		{
			Block blockByObjectIndex = BlockCreator.GetBlockByObjectIndex(this.baseAObjectIndex);
			if (blockByObjectIndex != null)
			{
				MeshPathBase component = blockByObjectIndex.GetComponent<MeshPathBase>();
				if (component != null)
				{
					Block blockByObjectIndex2 = BlockCreator.GetBlockByObjectIndex(this.baseBObjectIndex);
					if (blockByObjectIndex2 != null)
					{
						MeshPathBase component2 = blockByObjectIndex2.GetComponent<MeshPathBase>();
						if (component2 != null)
						{
							return MeshPath.CreateMeshPath(component, component2, this.slack, true);
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null when the A block, its MeshPathBase or the B block cannot be found. The B
	/// block's component is handed to MeshPath.GetConnection as found.
	/// </summary>
	public MeshPathConnection GetZiplineBlockConnection()
	{
		Block blockByObjectIndex = BlockCreator.GetBlockByObjectIndex(this.baseAObjectIndex);
		if (blockByObjectIndex != null)
		{
			MeshPathBase component = blockByObjectIndex.GetComponent<MeshPathBase>();
			if (component != null)
			{
				Block blockByObjectIndex2 = BlockCreator.GetBlockByObjectIndex(this.baseBObjectIndex);
				if (blockByObjectIndex2 != null)
				{
					return MeshPath.GetConnection(component, blockByObjectIndex2.GetComponent<MeshPathBase>());
				}
			}
		}
		return null;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("ZiplineBaseAObjectIndex", this.baseAObjectIndex);
		info.AddValue("ZiplineBaseBObjectIndex", this.baseBObjectIndex);
		info.AddValue("ZiplineSlack", this.slack);
	}

	/// <summary>
	/// All three values go through Helper.ObjToValue, and unrecognised names are skipped.
	/// </summary>
	public RGD_ZiplinePath(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SerializationEntry current = enumerator.Current;
			string name = current.Name;
			if (name != null)
			{
				if (!(name == "ZiplineBaseAObjectIndex"))
				{
					if (!(name == "ZiplineBaseBObjectIndex"))
					{
						if (name == "ZiplineSlack")
						{
							this.slack = Helper.ObjToValue<float>(current.Value);
						}
					}
					else
					{
						this.baseBObjectIndex = Helper.ObjToValue<uint>(current.Value);
					}
				}
				else
				{
					this.baseAObjectIndex = Helper.ObjToValue<uint>(current.Value);
				}
			}
		}
	}

	/// <summary>
	/// With both indexes at 0, Restore returns false until real indexes are loaded.
	/// </summary>
	protected override void SetDefaults(StreamingContext sc = default(StreamingContext))
	{
		base.SetDefaults(sc);
		this.baseAObjectIndex = (this.baseBObjectIndex = 0U);
		this.slack = -0.5f;
	}

	public uint baseAObjectIndex;

	public uint baseBObjectIndex;

	public float slack;
}
