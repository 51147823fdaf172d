/*
 * Lets the local player dig up treasure points and pick up items tagged as diggable. DigDown and
 * DigThrow play sound and dirt effects, and DigDown also advances the nearest treasure dig.
 * ChannelItem sets currentTarget while the cursor is on a diggable. When the base class raises
 * OnChannelFinished, OnShovelDone picks that target up and spends durability.
 */
using UnityEngine;

public class Shovel : UseableItem
{
	[SerializeField]
	private ParticleSystem dirtParticles;

	[SerializeField]
	private float useRange = 4f;

	public GameObject shovelHead;

	public LayerMask diggableLayer;

	public string diggableTag;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_DigDown = string.Empty;

	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_DigThrow = string.Empty;

	private PickupItem currentTarget;

	private PoolManager poolManager;

	private TreasurePointManager treasurePointManager;

	private TreasurePoint closestTreasurePoint;

	private SoundManager soundManager;

	protected override void Start()
	{
		base.Start();
		soundManager = ComponentManager<SoundManager>.Value;
		canvas = ComponentManager<CanvasHelper>.Value;
		poolManager = ComponentManager<PoolManager>.Value;
		treasurePointManager = ComponentManager<TreasurePointManager>.Value;
		// OnDestroy removes a new delegate for the same method, which matches this one because
		// delegates compare by target and method.
		OnChannelFinished += new System.Action(OnShovelDone);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		OnChannelFinished -= new System.Action(OnShovelDone);
	}

	public void DigDown()
	{
		if (!playerNetwork.IsLocalPlayer)
		{
			return;
		}
		// Searches within 5 units, but digs only when the point is closer than 3 and the cursor
		// hits an obstruction.
		closestTreasurePoint = treasurePointManager.GetClosestTreasurePointTo(playerNetwork.FeetPosition, 5f, false, false, out var distance);
		RaycastHit hitInfo;
		if (closestTreasurePoint != null && distance < 3f && Helper.HitAtCursor(out hitInfo, useRange, LayerMasks.MASK_Obstruction))
		{
			soundManager.PlayOneShotNetworked(eventRef_DigDown, shovelHead.transform.position);
			// On the first dig, the chest is moved to the hit point and normal.
			if (closestTreasurePoint.currentExcevationProgress == 0)
			{
				closestTreasurePoint.SendNetworkMoveChest(hitInfo.point, hitInfo.normal);
			}
			// Durability and the achievement are spent on the dig that completes the count. With
			// excevationCount 3, progress 2 qualifies, since 2 + 1 >= 3.
			if (closestTreasurePoint.currentExcevationProgress + 1 >= closestTreasurePoint.excevationCount)
			{
				playerNetwork.Inventory.RemoveDurabillityFromHotSlot();
				AchievementHandler.AddPlayerExcevationsTreasure();
			}
			if (closestTreasurePoint.IsBuried)
			{
				closestTreasurePoint.SendNetworkProgressExcevation();
			}
		}
		if (!(currentTarget == null) && isChanellingItem)
		{
			PlayDirtParticles(currentTarget.transform.position, Quaternion.LookRotation(currentTarget.transform.up));
			soundManager.PlayOneShotNetworked(eventRef_DigDown, shovelHead.transform.position);
		}
	}

	public void DigThrow()
	{
		if (!playerNetwork.IsLocalPlayer)
		{
			return;
		}
		// Clears the point DigDown set, so the throw sound plays once per treasure dig.
		if (closestTreasurePoint != null)
		{
			closestTreasurePoint = null;
			soundManager.PlayOneShotNetworked(eventRef_DigThrow, shovelHead.transform.position);
		}
		if (!(currentTarget == null) && isChanellingItem)
		{
			PlayDirtParticles(currentTarget.transform.position, Quaternion.LookRotation(currentTarget.transform.up));
			soundManager.PlayOneShotNetworked(eventRef_DigThrow, shovelHead.transform.position);
		}
	}

	public override bool ChannelItem()
	{
		// Missing the layer entirely resets the channel and target. Hitting the layer with the
		// wrong tag returns false without a reset.
		if (Helper.HitAtCursor(out var hitInfo, useRange, diggableLayer))
		{
			if (hitInfo.collider != null && ((Component)hitInfo.collider).CompareTag(diggableTag))
			{
				canvas.SetAimSprite(AimSprite.Default);
				playerNetwork.Animator.anim.SetBool("ItemHit", true);
				// currentTarget is null if the hit object has no PickupItem.
				PickupItem component = ((Component)hitInfo.transform).GetComponent<PickupItem>();
				currentTarget = component;
				base.ChannelItem();
				return true;
			}
		}
		else
		{
			base.ResetItemChannel();
			currentTarget = null;
		}
		return false;
	}

	public void ResetShovel()
	{
		if (playerNetwork != null)
		{
			playerNetwork.Animator.anim.SetBool("ItemHit", false);
			if (canvas != null)
			{
				canvas.SetAimSprite(AimSprite.Default);
			}
		}
	}

	public void OnShovelDone()
	{
		// Uses currentTarget from the last ChannelItem. Pickup and durability are handled only for
		// the local player.
		if (playerNetwork.IsLocalPlayer)
		{
			PlayDirtParticles(currentTarget.transform.position, Quaternion.LookRotation(currentTarget.transform.up));
			playerNetwork.PickupScript.PickupItem(currentTarget);
			playerNetwork.Inventory.RemoveDurabillityFromHotSlot();
		}
	}

	protected override void OnToolDeSelect()
	{
		base.OnToolDeSelect();
		ResetShovel();
	}

	/// <summary>
	/// Also clears the ItemHit animator flag and the aim sprite whenever the channel resets.
	/// </summary>
	protected override void ResetItemChannel()
	{
		base.ResetItemChannel();
		ResetShovel();
	}

	private void PlayDirtParticles(Vector3 position, Quaternion rotation)
	{
		if (!(dirtParticles == null))
		{
			dirtParticles.transform.position = position;
			dirtParticles.transform.rotation = rotation;
			dirtParticles.Play(withChildren: true);
		}
	}
}
