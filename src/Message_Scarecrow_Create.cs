/*
 * Packs scarecrows into serializable RGD_Scarecrow records for a network message, and on receipt
 * pairs each record with a live scarecrow by object index before restoring it.
 */
using System;

[Serializable]
public class Message_Scarecrow_Create : Message_NetworkBehaviour
{
	public Message_Scarecrow_Create(Messages type, MonoBehaviour_Network behaviour, Scarecrow[] scarecrows) : base(type, behaviour)
	{
		// One record per input scarecrow, in the same order; the constructor expects a non-null
		// array with non-null entries because nothing is filtered.
		this.rgd_scareCrows = new RGD_Scarecrow[scarecrows.Length];
		for (int i = 0; i < this.rgd_scareCrows.Length; i++)
		{
			this.rgd_scareCrows[i] = new RGD_Scarecrow(RGDType.Block_Scarecrow, scarecrows[i].block, scarecrows[i]);
		}
	}

	public void RestoreScareCrows(Scarecrow[] scareCrows, NetworkIDManager manager)
	{
		foreach (RGD_Scarecrow rgd_Scarecrow in this.rgd_scareCrows)
		{
			// Null records are skipped.
			if (rgd_Scarecrow != null)
			{
				// The lookup may return null when no scarecrow has that index, and that result is
				// passed on unchanged.
				Scarecrow scareCrowFromObjectIndex = this.GetScareCrowFromObjectIndex(scareCrows, rgd_Scarecrow.BlockObjectIndex);
				rgd_Scarecrow.RestoreScarecrow(scareCrowFromObjectIndex);
			}
		}
	}

	private Scarecrow GetScareCrowFromObjectIndex(Scarecrow[] scareCrows, uint objectIndex)
	{
		// Linear scan: the first match wins if indices repeat, and null is returned when none
		// match.
		for (int i = 0; i < scareCrows.Length; i++)
		{
			if (scareCrows[i].ObjectIndex == objectIndex)
			{
				return scareCrows[i];
			}
		}
		return null;
	}

	public RGD_Scarecrow[] rgd_scareCrows;
}
