/*
 * Hat whose model carries a light. Initialize finds the light in the local model, falling back to
 * the remote one, and turns off its shadows for the local player; Start hides the light while the
 * notebook is open.
 */
using UnityEngine;

public class Equipment_AnglerfishHead : Equipment_Hat
{
	Light lightSourceLight;

	protected override void Start()
	{
		base.Start();

		if (playerNetwork.NoteBookUI != null)
		{
			playerNetwork.NoteBookUI.OnBookActiveChanged += OnNoteBookToggle;
		}
	}

	void OnNoteBookToggle(bool active)
	{
		if (lightSourceLight != null)
		{
			lightSourceLight.gameObject.SetActiveSafe(!active);
		}
	}

	public override void Initialize(Network_Player playerNetwork)
	{
		base.Initialize(playerNetwork);

		if (localModel != null)
		{
			lightSourceLight = localModel.GetComponentInChildren<Light>(true);
		}

		if (remoteModel != null)
		{
			if (lightSourceLight == null)
				lightSourceLight = remoteModel.GetComponentInChildren<Light>(true);
		}

		if (playerNetwork.IsLocalPlayer && lightSourceLight != null)
		{
			lightSourceLight.shadows = LightShadows.None;
		}
	}
}
