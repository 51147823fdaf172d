/*
 * Adds an electrical state to a path base. Changing HasElectricity refreshes sparks, connect or
 * disconnect sounds and an emission switch on a renderer. Starting a path also requires at least
 * one item of a quest item type. After a path is created from this base, the linked
 * Electricity_Challenge is asked to refresh and the host removes one of those items.
 */
using UnityEngine;

public class MeshPathBase_Electricity : MeshPathBase
{
	public bool HasElectricity
	{
		get
		{
			return hasElectricity;
		}
		set
		{
			// Only a real change is handled; the old value is kept so RefreshElectricityVisuals
			// can tell a connect from a disconnect.
			if (hasElectricity != value)
			{
				previousHasElectricity = hasElectricity;
				hasElectricity = value;
				RefreshElectricityVisuals();
			}
		}
	}
	[SerializeField] protected bool hasElectricity;
	[SerializeField] protected Electricity_Challenge electricityChallenge;
	[SerializeField] protected QuestItemType requiredQuestItem = QuestItemType.Temperance_ElectricalCable;
	[SerializeField] protected ParticleSystem sparkParticles;
	[SerializeField] protected Renderer emissionRenderer;
	[FMODUnity.EventRef, SerializeField] private string eventRef_connect;
	[FMODUnity.EventRef, SerializeField] private string eventRef_disconnect;

	private bool previousHasElectricity;
	private MaterialPropertyBlock mpb;
	private MeshPath_Igloo pathIgloo;

	private void OnEnable()
	{
		// Matches the visuals to the serialized value; since previousHasElectricity starts false,
		// a base enabled with power also plays the connect sound.
		RefreshElectricityVisuals();
	}

	public override void OnPathSucessfullyCreated(MeshPathBase baseB, MeshPathConnection pathConnection)
	{
		base.OnPathSucessfullyCreated(baseB, pathConnection);

		// Assign electricityChallenge to path, for Raft_line_Igloo
		if (electricityChallenge != null && pathConnection.path != null && pathConnection.path is MeshPath_Igloo)
		{
			// Only a MeshPath_Igloo path receives this base's challenge.
			pathIgloo = pathConnection.path as MeshPath_Igloo;
			pathIgloo.electricityChallenge = this.electricityChallenge;
		}

		// Check electricity for both ends
		if (electricityChallenge != null)
		{
			electricityChallenge.RefreshElectricity();
		}
		else
		{
			Debug.Log("ElectictityChallenge reference is null", this);
		}

		// Take electrical cable
		if (Raft_Network.IsHost)
			ComponentManager<QuestItemManager>.Value.AddQuestItemsNetworked(false, new QuestItem(QuestItemManager.GetSOQuestItemFromType(this.requiredQuestItem), -1));
	}

	protected virtual void RefreshElectricityVisuals()
	{
		if (sparkParticles != null && this.HasElectricity)
		{
			sparkParticles.Play();
		}

		// The connect sound needs a false-to-true change and the disconnect sound a true-to-false
		// change, each with its event set.
		if (previousHasElectricity == false && HasElectricity == true && eventRef_connect != string.Empty)
		{
			FMODUnity.RuntimeManager.PlayOneShot(eventRef_connect, connectPoint.position);
		}
		else if (previousHasElectricity && HasElectricity == false && eventRef_disconnect != string.Empty)
		{
			FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_disconnect, connectPoint.position);
		}

		if (emissionRenderer != null)
		{
			if (mpb == null)
				mpb = new MaterialPropertyBlock();

			emissionRenderer.GetPropertyBlock(mpb);
			// The property block sets the switch on this renderer without creating a new material
			// instance.
			mpb.SetFloat("_EmissionSwitch", HasElectricity ? 1 : 0);
			emissionRenderer.SetPropertyBlock(mpb);
		}
	}

	/// <summary>
	/// Check if we can make a connection and if we can show a log if we don't have enough electical cable
	/// </summary>
	protected override bool CanStartCreatingPath()
	{
		// Check if we have enough electrical cables
		QuestItem electricalCable = QuestItemManager.GetQuestItemFromType(requiredQuestItem);
		// An unknown item type fails silently; the requirement text appears only when the count is
		// zero.
		if (electricalCable == null)
			return false;

		bool hasElectricalCable = electricalCable.itemCount > 0;
		if (hasElectricalCable == false)
		{
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Requires", false) + " " + electricalCable.SOQuestItem.DisplayName, 0, true, 0);
		}

		// The player must also not be busy.
		return base.CanStartCreatingPath() && hasElectricalCable;
	}
}
