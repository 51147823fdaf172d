/*
 * A single row in the join list. It shows a hosting friend's name, lock icon and avatar. On click
 * it reports itself to JoinGameBox and becomes the one highlighted row.
 */
using Steamworks;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class JoinGame_Selection : MonoBehaviour
{
	[HideInInspector]
	public CSteamID steamID;

	[SerializeField]
	private Text text_GameName;
	[SerializeField]
	private Image image_Avatar;
	[SerializeField]
	private Image image_passwordLock;
	public GameObject image_selection;
	public bool passwordProtected;

	private static JoinGame_Selection selectedSelection;
	/// <summary>
	/// Both statics are shared by every row, so only one row is highlighted at a time, and all rows
	/// talk to the box found by the last row to wake.
	/// </summary>
	private static JoinGameBox joinGameBox;

	private void Awake()
	{
		joinGameBox = GetComponentInParent<JoinGameBox>();
	}

	public void OnSelected()
	{
		joinGameBox.Button_SelectGame(this);

		if (selectedSelection != null)
		{
			selectedSelection.image_selection.SetActive(false);
		}
		
		selectedSelection = this;
		image_selection.SetActive(true);
	}

	public void Set(CSteamID steamID, bool passwordProtected)
	{
		this.steamID = steamID;
		this.passwordProtected = passwordProtected;
		text_GameName.text = SteamFriends.GetFriendPersonaName(steamID);
		image_passwordLock.gameObject.SetActive(passwordProtected);
		StartCoroutine(SetAvatar(image_Avatar, steamID));
	}

	private IEnumerator SetAvatar(Image target, CSteamID steamid)
	{
		int FriendAvatar = SteamFriends.GetMediumFriendAvatar(steamid);

		// Steam returns -1 while the avatar is still loading, so this polls once per frame until a
		// handle or 0 (no avatar) arrives.
		while (FriendAvatar == -1)
		{
			yield return null;
			FriendAvatar = SteamFriends.GetMediumFriendAvatar(steamid);
		}

		if (FriendAvatar > 0)
		{
			uint ImageWidth, ImageHeight;
			if (SteamUtils.GetImageSize(FriendAvatar, out ImageWidth, out ImageHeight))
			{
				if (ImageWidth > 0 && ImageHeight > 0)
				{
					// RGBA uses four bytes per pixel, so a 64 by 64 avatar needs 16384 bytes.
					byte[] Image = new byte[ImageWidth * ImageHeight * 4];
					SteamUtils.GetImageRGBA(FriendAvatar, Image, (int)(ImageWidth * ImageHeight * 4));

					Texture2D texture = new Texture2D((int)ImageWidth, (int)ImageHeight, TextureFormat.RGBA32, false, true);
					texture.LoadRawTextureData(Image);
					texture.Apply();

					target.sprite = Sprite.Create(texture, new Rect(0, 0, ImageWidth, ImageHeight), new Vector2(0.5f, 0.5f));
				}
			}
		}
	}
}
