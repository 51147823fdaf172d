/*
 * How an item is used from the hotbar: whether it can be held and used, the input button that
 * uses it, the cooldown between uses, the animation set when it is selected and its break sound.
 */
using System;

[Serializable]
public class ItemInstance_Usable
{
	public bool isUsable;
	public string useButtonName = "LMB";
	public float UseButtonCooldown;
	public PlayerAnimation AnimationOnSelect = PlayerAnimation.None;
	public string EventRef_Break;

	public bool IsUsable()
	{
		return isUsable;
	}

	public string GetUseButtonName()
	{
		return useButtonName;
	}

	public ItemInstance_Usable Clone()
	{
		return (ItemInstance_Usable)MemberwiseClone();
	}
}
