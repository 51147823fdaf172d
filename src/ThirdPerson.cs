using System;

/*
 * A player model's third-person settings: whether the player looks from behind (state) and
 * whether the third-person model is in use. Scripts that place items, the camera or the hands
 * listen to the change events.
 */
[Serializable]
public class ThirdPerson
{
	public event Action<bool> OnThirdpersonStateChange;
	public event Action<bool> OnThirdpersonModelChange;

	private bool thirdPersonState;
	private bool thirdPersonModel;

	public bool ThirdPersonState
	{
		get { return thirdPersonState; }
		set
		{
			if (thirdPersonState != value)
			{
				ForceThirdPersonState(value);
			}
		}
	}

	public bool ThirdPersonModel
	{
		get { return thirdPersonModel; }
	}

	/// <summary>
	/// Sets the state and tells the listeners even when it does not change.
	/// </summary>
	public void ForceThirdPersonState(bool state)
	{
		thirdPersonState = state;
		OnThirdpersonStateChange?.Invoke(state);
		thirdPersonModel = state;
		OnThirdpersonModelChange?.Invoke(state);
	}
}
