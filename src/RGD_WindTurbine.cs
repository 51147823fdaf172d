/*
 * Records a wind turbine's object index and up to four battery slots, each slot as an RGD_Battery,
 * and Restore later writes that state back onto a live turbine. An empty slot is saved as null.
 * Restore skips null fields, so a saved empty slot leaves whatever battery the live turbine has in
 * that slot. GetObjectData writes the five fields under fixed keys, and the info constructor reads
 * them back by those keys.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_WindTurbine : SerializableBehaviour
{
	public RGD_WindTurbine(WindTurbine windTurbine)
	{
		this.objectIndex = windTurbine.ObjectIndex;
		// The switch picks the field by each battery's BatteryIndex, and indexes outside 0–3 are
		// ignored. With fewer than four batteries, the remaining fields are never assigned here.
		foreach (Battery battery in windTurbine.batteries)
		{
			switch (battery.BatteryIndex)
			{
			case 0:
				this.battery1 = (windTurbine.batteries[0].BatterySlotIsEmpty ? null : new RGD_Battery(windTurbine.batteries[0]));
				break;
			case 1:
				this.battery2 = (windTurbine.batteries[1].BatterySlotIsEmpty ? null : new RGD_Battery(windTurbine.batteries[1]));
				break;
			case 2:
				this.battery3 = (windTurbine.batteries[2].BatterySlotIsEmpty ? null : new RGD_Battery(windTurbine.batteries[2]));
				break;
			case 3:
				this.battery4 = (windTurbine.batteries[3].BatterySlotIsEmpty ? null : new RGD_Battery(windTurbine.batteries[3]));
				break;
			}
		}
	}

	/// <summary>
	/// A null turbine is ignored. Each non-null saved slot indexes batteries[0..3] directly, so the
	/// live turbine needs at least that many batteries.
	/// </summary>
	public void Restore(WindTurbine windTurbine)
	{
		if (windTurbine == null)
		{
			return;
		}
		windTurbine.ObjectIndex = this.objectIndex;
		if (this.battery1 != null)
		{
			this.battery1.RestoreBattery(windTurbine.batteries[0]);
		}
		if (this.battery2 != null)
		{
			this.battery2.RestoreBattery(windTurbine.batteries[1]);
		}
		if (this.battery3 != null)
		{
			this.battery3.RestoreBattery(windTurbine.batteries[2]);
		}
		if (this.battery4 != null)
		{
			this.battery4.RestoreBattery(windTurbine.batteries[3]);
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Battery1", this.battery1);
		info.AddValue("Battery2", this.battery2);
		info.AddValue("Battery3", this.battery3);
		info.AddValue("Battery4", this.battery4);
		info.AddValue("ObjectIndex", this.objectIndex);
	}

	/// <summary>
	/// ObjectIndex is converted through Helper.ObjToValue&lt;uint&gt;. Battery entries are cast
	/// straight to RGD_Battery, and a null entry stays null.
	/// </summary>
	public RGD_WindTurbine(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SerializationEntry current = enumerator.Current;
			string name = current.Name;
			if (name != null)
			{
				if (!(name == "Battery1"))
				{
					if (!(name == "Battery2"))
					{
						if (!(name == "Battery3"))
						{
							if (!(name == "Battery4"))
							{
								if (name == "ObjectIndex")
								{
									this.objectIndex = Helper.ObjToValue<uint>(current.Value);
								}
							}
							else
							{
								this.battery4 = (RGD_Battery)current.Value;
							}
						}
						else
						{
							this.battery3 = (RGD_Battery)current.Value;
						}
					}
					else
					{
						this.battery2 = (RGD_Battery)current.Value;
					}
				}
				else
				{
					this.battery1 = (RGD_Battery)current.Value;
				}
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc = default(StreamingContext))
	{
		base.SetDefaults(sc);
		this.battery1 = (this.battery2 = (this.battery3 = null));
		this.battery4 = null;
		this.objectIndex = 0U;
	}

	public RGD_Battery battery1;

	public RGD_Battery battery2;

	public RGD_Battery battery3;

	public RGD_Battery battery4;

	public uint objectIndex;
}
