/*
 * Base of hand items that are channeled: held on a target for channelTime seconds (shovel, bucket,
 * shears). Holding the use button keeps isChanellingItem set; each ChannelItem call adds the
 * frame's time and fills the load circle, and at channelTime OnChannelFinished fires. A subclass
 * checks its target in ChannelItem and calls the base only while the target is valid; if no
 * subclass channels in its Update, LateUpdate does. Releasing the button or deselecting the item
 * resets the channel.
 */
using System;
using UnityEngine;

public class UseableItem : MonoBehaviour
{
	[SerializeField]
	protected float channelTime = 1f;
	[SerializeField]
	protected string useButtonName = "LMB";

	protected Network_Player playerNetwork;
	protected CanvasHelper canvas;
	protected bool isChanellingItem;
	protected float currentItemChannelTime;

	public event Action OnChannelFinished;

	private int lastChannelFrame = -1;

	protected virtual void Start()
	{
		playerNetwork = GetComponentInParent<Network_Player>();
		canvas = ComponentManager<CanvasHelper>.Value;
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual bool Update()
	{
		if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
		{
			return false;
		}
		bool held = MyInput.GetButton(useButtonName) && CanvasHelper.ActiveMenu == MenuType.None;
		if (held)
		{
			isChanellingItem = true;
		}
		else if (isChanellingItem)
		{
			isChanellingItem = false;
			ResetItemChannel();
		}
		return true;
	}

	private void LateUpdate()
	{
		if (isChanellingItem && lastChannelFrame != Time.frameCount && playerNetwork != null && playerNetwork.IsLocalPlayer)
		{
			ChannelItem();
		}
	}

	/// <summary>
	/// Advances the channel by one frame; returns true while channeling.
	/// </summary>
	public virtual bool ChannelItem()
	{
		lastChannelFrame = Time.frameCount;
		currentItemChannelTime += Time.deltaTime;
		if (canvas != null)
		{
			canvas.SetLoadCircle(Mathf.Clamp01(currentItemChannelTime / channelTime));
		}
		if (currentItemChannelTime >= channelTime)
		{
			ResetItemChannel();
			OnChannelFinished?.Invoke();
		}
		return true;
	}

	protected virtual void ResetItemChannel()
	{
		currentItemChannelTime = 0f;
		if (canvas != null)
		{
			canvas.SetLoadCircle(false);
		}
	}

	public void OnDeSelect()
	{
		isChanellingItem = false;
		ResetItemChannel();
		OnToolDeSelect();
	}

	protected virtual void OnToolDeSelect()
	{
	}
}
