/*
 * Each fact quick-starts the game with StartGame, holds or presses keys through Host and Press,
 * and asserts on the player, the menus, the keybinds, the saved options or the chat panels.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;

// The keys, the options window and the chat of a game quick-started as the start does.
public class InputSettingsTests
{
	[Fact]
	public void HoldingTheWalkKeyMovesThePlayer()
	{
		Network_Player player = StartGame();
		Vector3 from = player.transform.position;
		Host.SetKey(KeyCode.W, true);
		Frames(30);
		Host.SetKey(KeyCode.W, false);
		// Thirty frames of W must carry the player more than half a metre.
		Assert.True(Vector3.Distance(from, player.transform.position) > 0.5f);
	}

	[Fact]
	public void KeyChosenInAKeybindRowDrivesInput()
	{
		StartGame();
		Transform jump = ComponentManager<Settings>.Value.controls.transform.Find("Jump");
		Assert.Equal(KeyCode.Space, MyInput.Keybinds["Jump"].MainKey);
		SceneFile.Click(jump.Find("MainKey").GetComponent<Button>());
		// After the click, the row waits for a key: J, held for one frame, becomes Jump's key, and
		// GetButton reads it in that same frame.
		Host.SetKey(KeyCode.J, true);
		Frames(1);
		Assert.True(MyInput.GetButton("Jump"));
		Host.SetKey(KeyCode.J, false);
		Assert.Equal(KeyCode.J, MyInput.Keybinds["Jump"].MainKey);
	}

	[Fact]
	public void InventoryKeyOpensTheInventoryAndCancelClosesIt()
	{
		StartGame();
		Press(KeyCode.Tab);
		Assert.Equal(MenuType.Inventory, CanvasHelper.ActiveMenu);
		Press(KeyCode.Escape);
		Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
	}

	[Fact]
	public void OptionsOpenFromThePauseMenuAndSaveTheGeneralBox()
	{
		Network_Player player = StartGame();
		Assert.Equal(50f, player.Camera.fieldOfView);
		Press(KeyCode.Escape);
		Settings settings = ComponentManager<Settings>.Value;
		Assert.False(settings.IsOpen);
		UnityEngine.Object.FindObjectOfType<PauseMenu>().OpenOptionMenu();
		Assert.True(settings.IsOpen);
		settings.GetComponentInChildren<GeneralSettingsBox>().transform.Find("toggle_AutoSave").GetComponent<Toggle>().isOn = true;
		Press(KeyCode.Escape);
		Assert.False(settings.IsOpen);
		// The toggle must reach both the static value and the settings loaded back from disk.
		Assert.True(GeneralSettingsBox.AutoSave && settings.Load().general.autoSave);
	}

	[Fact]
	public void ChatKeyOpensTheFieldAndSendsTheLine()
	{
		StartGame();
		Press(KeyCode.Return);
		Assert.True(ChatTextFieldController.IsChatWindowSelected);
		ComponentManager<ChatTextFieldController>.Value.chatInputField.text = "hello";
		Press(KeyCode.Return);
		Assert.False(ChatTextFieldController.IsChatWindowSelected);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ChatMessagePanel>(), panel => panel.chatText.text == "hello");
	}
}
