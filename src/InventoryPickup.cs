/*
 * The pop-up list of items just picked up: each ShowItem adds a line made from linePrefab (an
 * icon Image and a Text below it) showing the item and the amount; another pick-up of the same
 * item while its line shows adds to it. A line disappears showTime seconds after its last change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPickup : MonoBehaviour
{
	public GameObject linePrefab;
	public Transform lineParent;
	public float showTime = 3f;

	private class Line
	{
		public Item_Base item;
		public int amount;
		public float timeLeft;
		public GameObject gameObject;
	}

	private readonly List<Line> lines = new List<Line>();

	public void ShowItem(string uniqueItemName, int amount)
	{
		Item_Base item = ItemManager.GetItemByName(uniqueItemName);
		if (item == null || amount <= 0 || linePrefab == null)
		{
			return;
		}
		Line line = lines.Find(l => l.item == item);
		if (line == null)
		{
			line = new Line { item = item, gameObject = Instantiate(linePrefab, lineParent != null ? lineParent : transform) };
			lines.Add(line);
		}
		line.amount += amount;
		line.timeLeft = showTime;
		line.gameObject.transform.SetAsFirstSibling();
		Image image = line.gameObject.GetComponentInChildren<Image>();
		if (image != null)
		{
			image.sprite = item.settings_Inventory.Sprite;
		}
		Text text = line.gameObject.GetComponentInChildren<Text>();
		if (text != null)
		{
			text.text = item.settings_Inventory.DisplayName + " x" + line.amount;
		}
	}

	private void Update()
	{
		for (int i = lines.Count - 1; i >= 0; i--)
		{
			Line line = lines[i];
			line.timeLeft -= Time.deltaTime;
			if (line.timeLeft <= 0f || line.gameObject == null)
			{
				lines.RemoveAt(i);
				if (line.gameObject != null)
				{
					Destroy(line.gameObject);
				}
			}
		}
	}
}
