/*
 * Hat with a light that follows the view mode: in first person the light sits under the local
 * model, otherwise under the remote model's first child. Initialize finds the light and that
 * parent, and Equip runs Initialize if it hasn't run yet, then switches the light on. Opening the
 * notebook hides the light, and each second the light is active costs durabilityLostPerSecond slot
 * uses.
 */
using UnityEngine;

public class Equipment_HeadLight : Equipment_Hat
{
	Transform lightParentRemote;
	Light lightSourceLight;

	float timer = 0;

	[SerializeField]
	uint durabilityLostPerSecond = 1;

	protected override void Start()
	{
		base.Start();

		if(playerNetwork.NoteBookUI != null)
		{
			playerNetwork.NoteBookUI.OnBookActiveChanged += OnNoteBookToggle;
		}
	}

	void OnNoteBookToggle(bool active)
	{
		if(lightSourceLight != null)
		{
			lightSourceLight.gameObject.SetActiveSafe(!active);

		}
	}

	/// <summary>
	/// Set before base.Initialize runs, so Equip doesn't initialize a second time.
	/// </summary>
	bool initialized = false;

	public override void Initialize(Network_Player playerNetwork)
	{
		initialized = true;

		base.Initialize(playerNetwork);

		if (localModel != null)
		{
			lightSourceLight = localModel.GetComponentInChildren<Light>(true);
		}

		if (remoteModel != null)
		{
			// GetChild(0) requires the remote model to have at least one child.
			lightParentRemote = remoteModel.GetChild(0);

			if (lightSourceLight == null)
				lightSourceLight = remoteModel.GetComponentInChildren<Light>(true);
		}

		if (playerNetwork.IsLocalPlayer && lightSourceLight != null)
		{
			lightSourceLight.shadows = LightShadows.None;
		}
	}

	public override void Equip(Slot_Equip equippedSlot)
	{
		if(initialized == false && playerNetwork != null)
		{
			Initialize(playerNetwork);
		}

		base.Equip(equippedSlot);

		if(lightSourceLight != null)
		{
			lightSourceLight.gameObject.SetActiveSafe(true);
		}
	}

	public override void SetModelState(bool state)
	{
		base.SetModelState(state);

		Transform currentTarget = localModel;

		if(playerNetwork.IsLocalPlayer == false || playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel == true)
		{
			currentTarget = lightParentRemote;
		}

		// The light's local position and rotation are zeroed under its new parent only when
		// SetParentSafe returns true.
		if (lightSourceLight != null && lightSourceLight.transform.SetParentSafe(currentTarget))
		{
			lightSourceLight.transform.localPosition = lightSourceLight.transform.localEulerAngles = Vector3.zero;
		}
	}

	public override void UpdateEquipment()
	{
		base.UpdateEquipment();

		if (lightSourceLight != null && lightSourceLight.gameObject != null && lightSourceLight.gameObject.activeInHierarchy == true)
		{
			timer += Time.deltaTime;
			if (timer >= 1f)
			{
				timer = 0;

				if(equippedSlot != null)
				{
					// The uint is cast to int and negated, so the default of 1 removes one use per
					// second.
					equippedSlot.IncrementUses(-(int)durabilityLostPerSecond, true);
				}
			}
		}
	}
}
