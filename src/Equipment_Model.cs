/*
 * Equipment with a visible model in two forms: a local model for the owner's first-person view,
 * and a remote model shown to other players and in third person. The models are either assigned
 * directly or, with getModelByName, found by name under the character model and then under its hat
 * parent. Equip and UnEquip show or hide them through SetModelState, and the local player's
 * third-person toggle applies the shown state again while the item is equipped.
 */
using UnityEngine;

public class Equipment_Model : Equipment
{
	[SerializeField]
	protected bool getModelByName = false;

	[SerializeField]
	protected Transform localModel;
	[SerializeField]
	protected Transform remoteModel;

	[SerializeField]
	protected string localModelName;
	[SerializeField]
	protected string remoteModelName;

	protected Network_Player playerNetwork;

	protected override void Awake()
	{
		base.Awake();
	    playerNetwork = GetComponentInParent<Network_Player>();
	}

	protected override void Start()
	{
		base.Start();
		if (playerNetwork.IsLocalPlayer)
		{
			playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange += ThirdPersonStateChange;
		}
	}

    /// <summary>
    /// Only shows the model again, because unequipped items stay hidden.
    /// </summary>
    void ThirdPersonStateChange(bool newThirdPersonState)
    {
        if (Equipped == false)
            return;

        SetModelState(true);
    }

   

	public override void Initialize(Network_Player playerNetwork)
	{
		base.Initialize(playerNetwork);

		if (getModelByName == true)
		{
			// An empty name skips the search and keeps whichever model was assigned.
			if (localModelName != string.Empty)
			{
				localModel = playerNetwork.currentModel.transform.Find(localModelName);

                if (localModel == null)
                {
					localModel = playerNetwork.currentModel.hatParent.Find(localModelName);
				}

			}

			if (remoteModelName != string.Empty)
			{
				remoteModel = playerNetwork.currentModel.transform.Find(remoteModelName);

				if (remoteModel == null)
				{
					remoteModel = playerNetwork.currentModel.hatParent.Find(remoteModelName);
				}
			}
		}
	}

	public virtual void SetModelState(bool state)
	{
		if (playerNetwork == null)
			return;

		// The hazmat suit blocks showing the model, but hiding always goes ahead.
		if (playerNetwork.HazmatSuit.Equipped == true & state == true)
		{
			return;
		}

		if (playerNetwork.IsLocalPlayer == false)
		{
			if (remoteModel != null)
				remoteModel.gameObject.SetActiveSafe(state);
		}
		else
		{
			// For the local player, first person shows only the local model and third person shows
			// only the remote one.
			bool thirdPerson = playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel;

			if (localModel != null)
			{
				if (thirdPerson)
				{
					localModel.gameObject.SetActive(false);
				}
				else
				{
					localModel.gameObject.SetActive(state);
				}
			}

			if (remoteModel != null)
			{
				if (thirdPerson)
				{
					remoteModel.gameObject.SetActive(state);
				}
				else
				{
					remoteModel.gameObject.SetActive(false);
				}
			}
		}
	}

	public override void Equip(Slot_Equip equippedSlot)
	{
		base.Equip(equippedSlot);
		SetModelState(true);
	}

	public override void UnEquip()
	{
		base.UnEquip();
		SetModelState(false);
	}
}
