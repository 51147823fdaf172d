/*
 * Shows either the local Steam persona name or the static STEAMKEY string in a text label. When
 * that text is non-empty, it keeps moving the label between preset anchor positions at a fixed
 * interval. With empty text, the whole object is switched off instead.
 */
using Steamworks;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SteamKeyJumper : MonoBehaviour
{
	public static string STEAMKEY;

	public bool useSteamName;

	public Text textComponent;

	public RectTransform rect;

	public float jumpInterval;

	public RectTransform[] jumpPositions;

	private void Start()
	{
		if (useSteamName)
		{
			textComponent.text = SteamFriends.GetPersonaName();
		}
		else
		{
			textComponent.text = STEAMKEY;
		}
		if (!string.IsNullOrEmpty(textComponent.text))
		{
			StartCoroutine(Jump());
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}

	private IEnumerator Jump()
	{
		while (true)
		{
			// Random.Range with int bounds excludes the upper bound, so every entry can be picked,
			// and the same spot may come up twice in a row.
			rect.position = jumpPositions[UnityEngine.Random.Range(0, jumpPositions.Length)].position;
			yield return new WaitForSeconds(jumpInterval);
		}
	}
}
