/*
 * Shows one timer object per BuffDisplayType under timerParent. DisplayBuff reuses the live object
 * for a type, or instantiates timerPrefab, tints it by whether the enum name ends in "_Good", and
 * hooks its OnTimerExpire to drop it from currentObjects and destroy it. Awake registers the
 * instance in ComponentManager so other code can reach it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffDisplayer : MonoBehaviour
{
	[SerializeField]
	private Transform timerParent;

	[SerializeField]
	private BuffDisplayObject timerPrefab;

	[SerializeField]
	private Color goodColor;

	[SerializeField]
	private Color badColor;

	[SerializeField]
	private List<DisplayTypeCon> spriteLibrary = new List<DisplayTypeCon>();

	private List<BuffDisplayObject> currentObjects = new List<BuffDisplayObject>();

	private void Awake()
	{
		ComponentManager<BuffDisplayer>.Value = this;
	}

	/// <summary>
	/// Forces every display to expire through its own OnTimerExpire handler.
	/// </summary>
	public void ClearAllBuffDisplays()
	{
		// There is no increment: the loop moves on only because the expire handler from
		// DisplayBuff removes the entry, or because the else branch removes null or handler-less
		// entries.
		for (int i = 0; i < currentObjects.Count;)
		{
			BuffDisplayObject buffDisplayObject = currentObjects[i];
			if (buffDisplayObject != null && buffDisplayObject.OnTimerExpire != null)
			{
				buffDisplayObject.OnTimerExpire();
			}
			else
			{
				currentObjects.RemoveAt(i);
			}
		}
	}

	public BuffDisplayObject DisplayBuff(BuffDisplayType type, float duration, float progress)
	{
		BuffDisplayObject buffDisplayObject = GetDisplayObjectFromType(type);
		// An expired object can still be listed, so this case builds a new one instead of reviving
		// it.
		if (buffDisplayObject != null && !buffDisplayObject.isExpired)
		{
			buffDisplayObject.SetNewDurationAndProgress(duration, progress);
		}
		else
		{
			// For example, a type named "Speed_Good" gets goodColor, and any other name gets
			// badColor.
			bool num = type.ToString().EndsWith("_Good");
			buffDisplayObject = Object.Instantiate(timerPrefab, timerParent);
			buffDisplayObject.StartTimer(duration, progress, type, GetSpriteFromLibrary(type), num ? goodColor : badColor);
			buffDisplayObject.OnTimerExpire += delegate
			{
				currentObjects.Remove(buffDisplayObject);
				Object.Destroy(buffDisplayObject.gameObject);
			};
			currentObjects.Add(buffDisplayObject);
		}
		return buffDisplayObject;
	}

	/// <summary>
	/// Returns the first object with that type, whether or not it has expired, or null if none is
	/// listed.
	/// </summary>
	public BuffDisplayObject GetDisplayObjectFromType(BuffDisplayType type)
	{
		foreach (BuffDisplayObject currentObject in currentObjects)
		{
			if (currentObject.type == type)
			{
				return currentObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when no library entry has the type, and the timer is then started with a null
	/// sprite.
	/// </summary>
	public Sprite GetSpriteFromLibrary(BuffDisplayType type)
	{
		foreach (DisplayTypeCon item in spriteLibrary)
		{
			if (item.type == type)
			{
				return item.sprite;
			}
		}
		return null;
	}

	[System.Serializable]
	private class DisplayTypeCon
	{
		public BuffDisplayType type;

		public Sprite sprite;
	}
}
