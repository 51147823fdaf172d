/*
 * A wait state that, on the host, keeps turning the AI toward the player who started the dialogue.
 * When the voice data is cancelled while this state is active, it changes to nextState early and
 * forgets that player.
 */
using UnityEngine;

public class AI_State_Wait_Dialogue : AI_State_Wait
{
	public Dialogue dialogue;

	private Network_Player dialogueTarget;

	protected override void Start()
	{
		base.Start();

		// Subscribed in Start rather than on entry, so a dialogue start records its player even
		// while this state is inactive.
		this.dialogue.OnVoiceDataPlayed += OnDialogueStart;
        this.dialogue.OnVoiceDataCancelled += OnDialogueDone;
    }

	public override void UpdateState()
	{
		base.UpdateState();

		if (!Raft_Network.IsHost)
			return;

		if (this.dialogueTarget != null)
		{
			Vector3 direction = this.dialogueTarget.transform.position - this.transform.position;
			// Flattening the direction keeps the turn on the horizontal plane at a fixed rate of
			// 20.
			direction.y = 0;

            this.stateMachine.movement.LookDirection(direction, 20, false);
		}
	}

	private void OnDialogueStart(SO_VoiceData.Instance_VoiceData dialogueData)
	{
		this.dialogueTarget = dialogueData.startedPlayer;
	}

	private void OnDialogueDone(SO_VoiceData.Instance_VoiceData instance)
	{
        if (!active)
        {
            return;
        }

        this.stateMachine.ChangeState(this.nextState);
        this.dialogueTarget = null;
    }
}
