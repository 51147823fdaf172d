using System;
using System.Collections;
using Steamworks;
using UnityEngine;

// Token: 0x02000502 RID: 1282
public class CharacterUnlock : MonoBehaviour_ID_Network, IRaycastable
{
	// Token: 0x17000361 RID: 865
	// (get) Token: 0x06003568 RID: 13672 RVA: 0x00198F3F File Offset: 0x0019713F
	// (set) Token: 0x06003569 RID: 13673 RVA: 0x00198F47 File Offset: 0x00197147
	public bool Unlocked
	{
		get
		{
			return this.unlocked;
		}
		set
		{
			this.unlocked = value;
		}
	}

	// Token: 0x0600356A RID: 13674 RVA: 0x00198F50 File Offset: 0x00197150
	private void Start()
	{
		if (this.questInteractable != null)
		{
			this.questInteractable.OnInteract += this.OnQuestInteract;
		}
		if (this.headTrackingIK != null)
		{
			this.headTrackingIK.InitializeStartState();
		}
	}

	// Token: 0x0600356B RID: 13675 RVA: 0x00198F8C File Offset: 0x0019718C
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (!GameManager.IsQuittingApplication && this.coroutine != null)
		{
			CoroutineManager.Singleton.StopCoroutine(this.coroutine);
			this.coroutine = null;
		}
	}

	// Token: 0x0600356C RID: 13676 RVA: 0x00198FCA File Offset: 0x001971CA
	private void OnQuestInteract(int objectStateIndex, bool atStart, Network_Player player, bool success)
	{
		if (Raft_Network.IsHost && success && !atStart && this.questInteractable.IsAtMaxStateIndex)
		{
			if (this.questInteractDelay > 0f)
			{
				base.Invoke("LateInteract", this.questInteractDelay);
				return;
			}
			this.LateInteract();
		}
	}

	// Token: 0x0600356D RID: 13677 RVA: 0x00199007 File Offset: 0x00197207
	private void LateInteract()
	{
		this.InteractNetworked();
	}

	// Token: 0x0600356E RID: 13678 RVA: 0x00199010 File Offset: 0x00197210
	void IRaycastable.OnIsRayed()
	{
		if (this.displayTextManager == null)
		{
			this.displayTextManager = ComponentManager<CanvasHelper>.Value.displayTextManager;
		}
		if (this.coroutine != null)
		{
			return;
		}
		LocalizationParameters.itemX = ((this.dialogue.voiceActor != null) ? this.dialogue.voiceActor.displayName : string.Empty);
		this.displayTextManager.ShowText(Helper.GetTerm("Game/TalkToX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		if (MyInput.GetButtonDown("Interact"))
		{
			this.displayTextManager.HideDisplayTexts();
			this.InteractNetworked();
		}
	}

	// Token: 0x0600356F RID: 13679 RVA: 0x001990B9 File Offset: 0x001972B9
	void IRaycastable.OnRayEnter()
	{
	}

	// Token: 0x06003570 RID: 13680 RVA: 0x001990BC File Offset: 0x001972BC
	void IRaycastable.OnRayExit()
	{
		if (this.displayTextManager != null)
		{
			this.displayTextManager.HideDisplayTexts();
		}
	}

	// Token: 0x06003571 RID: 13681 RVA: 0x001990D8 File Offset: 0x001972D8
	private void InteractNetworked()
	{
		if (this.network == null)
		{
			this.network = ComponentManager<Raft_Network>.Value;
		}
		Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = new Message_NetworkBehaviour_ID_SteamID(Messages.CharacterUnlock_Interact, this.network.NetworkIDManager, this.ObjectIndex, this.network.LocalSteamID);
		bool interacted = false;
		if (Raft_Network.IsHost)
		{
			if (this.Interact(ComponentManager<Network_Player>.Value))
			{
				interacted = true;
			}
		}
		else
		{
			this.network.SendP2P(this.network.HostID, message_NetworkBehaviour_ID_SteamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		if (interacted)
		{
			this.network.RPC(message_NetworkBehaviour_ID_SteamID, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	// Token: 0x06003572 RID: 13682 RVA: 0x00199157 File Offset: 0x00197357
	private bool Interact(Network_Player interactor)
	{
		if (this.coroutine != null)
		{
			return false;
		}
		this.headTrackingIK.ResetToStartState();
		this.headTrackingIK.target = interactor.CameraTransform;
		this.coroutine = CoroutineManager.Singleton.AddCoroutine(this.Unlock(false, interactor));
		return true;
	}

	// Token: 0x06003573 RID: 13683 RVA: 0x00199193 File Offset: 0x00197393
	private IEnumerator Unlock(bool restoring, Network_Player interactor)
	{
		this.Unlocked = true;
		if (this.replaySphere.activeSelf)
		{
			yield return base.StartCoroutine(this.FadeCharacter(this.fadeSpeed, true));
		}
		if (!this.playBeforeObjectAnimationDelay && !restoring && this.emitter_unlock != null)
		{
			this.emitter_unlock.Play();
		}
		if (restoring && this.objectAnimator != null)
		{
			this.objectAnimator.SetBool("Open", true);
		}
		this.characterAnimator.SetBool("Interact", true);
		if (!restoring)
		{
			yield return new WaitForSeconds(this.startTalkingDelay);
			float voiceLineDelay = this.dialogue.voiceDatas[0].totalVoiceLineDuration;
			this.dialogue.PlayVoice(this.dialogue.voiceDatas[0], interactor, -1);
			yield return new WaitForSeconds(this.objectAnimationDelay);
			if (this.playBeforeObjectAnimationDelay && !restoring && this.emitter_unlock != null)
			{
				this.emitter_unlock.Play();
			}
			if (this.objectAnimator != null)
			{
				this.objectAnimator.SetBool("Open", true);
			}
			yield return new WaitForSeconds(voiceLineDelay - this.objectAnimationDelay);
			if (this.characterToUnlock == null)
			{
				Debug.LogError("Can't unlock character because 'characterToUnlock' reference is null");
			}
			else
			{
				CharacterManager.UnlockCharacterByIndex(this.characterToUnlock.index);
			}
		}
		this.characterAnimator.SetBool("Interact", false);
		if (!restoring)
		{
			yield return new WaitForSeconds(this.endTalkingDelay);
		}
		yield return base.StartCoroutine(this.FadeCharacter(this.fadeSpeed, false));
		this.coroutine = null;
		yield break;
	}

	// Token: 0x06003574 RID: 13684 RVA: 0x001991AC File Offset: 0x001973AC
	private void SetDissolveMaterialActive(bool active)
	{
		foreach (Renderer renderer in this.defaultRenderers)
		{
			renderer.gameObject.SetActive(!active);
		}
		foreach (Renderer renderer2 in this.dissolveRenderers)
		{
			renderer2.gameObject.SetActive(active);
		}
	}

	// Token: 0x06003575 RID: 13685 RVA: 0x0019920E File Offset: 0x0019740E
	private IEnumerator FadeCharacter(float time, bool visible)
	{
		if (this.mpb == null)
		{
			this.mpb = new MaterialPropertyBlock();
		}
		this.SetDissolveMaterialActive(true);
		float startTime = Time.time;
		float normalizedTime = 0f;
		if (visible)
		{
			this.characterModel.SetActiveSafe(true);
			this.replaySphere.gameObject.SetActiveSafe(false);
			while (normalizedTime < 1f)
			{
				normalizedTime = Mathf.Clamp01((Time.time - startTime) / time);
				foreach (Renderer renderer in this.dissolveRenderers)
				{
					for (int k = 0; k < renderer.materials.Length; k++)
					{
						renderer.GetPropertyBlock(this.mpb, k);
						this.mpb.SetFloat("_Dissolve", normalizedTime);
						renderer.SetPropertyBlock(this.mpb, k);
					}
				}
				yield return null;
			}
		}
		else
		{
			while (normalizedTime < 1f)
			{
				normalizedTime = Mathf.Clamp01((Time.time - startTime) / time);
				foreach (Renderer renderer2 in this.dissolveRenderers)
				{
					for (int j = 0; j < renderer2.materials.Length; j++)
					{
						renderer2.GetPropertyBlock(this.mpb, j);
						this.mpb.SetFloat("_Dissolve", 1f - normalizedTime);
						renderer2.SetPropertyBlock(this.mpb, j);
					}
				}
				yield return null;
			}
			this.characterModel.SetActiveSafe(false);
			this.replaySphere.gameObject.SetActiveSafe(true);
		}
		this.SetDissolveMaterialActive(false);
		yield break;
	}

	// Token: 0x06003576 RID: 13686 RVA: 0x00199224 File Offset: 0x00197424
	public void Restore(RGD_LandmarkItem_CharacterUnlock rgd)
	{
		if (!rgd.unlocked)
		{
			return;
		}
		this.Unlocked = true;
		if (this.objectAnimator != null)
		{
			this.objectAnimator.SetBool("Open", true);
		}
		if (this.characterAnimator != null)
		{
			this.characterAnimator.SetBool("Interact", false);
		}
		this.characterModel.SetActiveSafe(false);
		this.replaySphere.gameObject.SetActiveSafe(true);
	}

	// Token: 0x06003577 RID: 13687 RVA: 0x0019929C File Offset: 0x0019749C
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type != Messages.Dialogue)
		{
			if (type == Messages.CharacterUnlock_Interact)
			{
				Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = msg as Message_NetworkBehaviour_ID_SteamID;
				if (message_NetworkBehaviour_ID_SteamID != null)
				{
					if (this.network == null)
					{
						this.network = ComponentManager<Raft_Network>.Value;
					}
					return this.Interact(this.network.GetPlayerFromID(message_NetworkBehaviour_ID_SteamID.SteamID));
				}
			}
		}
		else
		{
			Message_Dialogue message_Dialogue = msg as Message_Dialogue;
			if (msg != null)
			{
				if (this.network == null)
				{
					this.network = ComponentManager<Raft_Network>.Value;
				}
				this.dialogue.PlayVoice(message_Dialogue, this.network.GetPlayerFromID(message_Dialogue.SteamID));
				return true;
			}
		}
		return base.Deserialize(msg, remoteID);
	}

	// Token: 0x04002E67 RID: 11879
	[SerializeField]
	private QuestInteractable questInteractable;

	// Token: 0x04002E68 RID: 11880
	[SerializeField]
	private float questInteractDelay;

	// Token: 0x04002E69 RID: 11881
	[SerializeField]
	private SO_Character characterToUnlock;

	// Token: 0x04002E6A RID: 11882
	[SerializeField]
	private Dialogue dialogue;

	// Token: 0x04002E6B RID: 11883
	[SerializeField]
	private GameObject replaySphere;

	// Token: 0x04002E6C RID: 11884
	[SerializeField]
	private GameObject characterModel;

	// Token: 0x04002E6D RID: 11885
	[SerializeField]
	private Animator characterAnimator;

	// Token: 0x04002E6E RID: 11886
	[SerializeField]
	private Animator objectAnimator;

	// Token: 0x04002E6F RID: 11887
	[SerializeField]
	private float objectAnimationDelay;

	// Token: 0x04002E70 RID: 11888
	[SerializeField]
	private float fadeSpeed;

	// Token: 0x04002E71 RID: 11889
	[SerializeField]
	private float startTalkingDelay;

	// Token: 0x04002E72 RID: 11890
	[SerializeField]
	private float endTalkingDelay;

	// Token: 0x04002E73 RID: 11891
	[SerializeField]
	private Renderer[] defaultRenderers;

	// Token: 0x04002E74 RID: 11892
	[SerializeField]
	private Renderer[] dissolveRenderers;

	// Token: 0x04002E75 RID: 11893
	[SerializeField]
	private HeadTrackingIK headTrackingIK;

	// Token: 0x04002E76 RID: 11894
	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_unlock;

	// Token: 0x04002E77 RID: 11895
	[SerializeField]
	private bool playBeforeObjectAnimationDelay;

	// Token: 0x04002E78 RID: 11896
	private Raft_Network network;

	// Token: 0x04002E79 RID: 11897
	private DisplayTextManager displayTextManager;

	// Token: 0x04002E7A RID: 11898
	private bool unlocked;

	// Token: 0x04002E7B RID: 11899
	private Coroutine coroutine;

	// Token: 0x04002E7C RID: 11900
	private MaterialPropertyBlock mpb;
}
