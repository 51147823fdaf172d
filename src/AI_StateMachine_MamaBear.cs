/*
 * Extends the bear state machine with lure and cave references and quest hooks. On the host, Start
 * subscribes to the lure-placed quest so that its completion sends the bear to its move-to-point
 * state, and death finishes the kill quest. The lure and cave transforms are filled only when
 * FindObjectOfInterests is called, and PlayMunchBerryParticle needs lureTransform set because it
 * finds and caches the particle system under the lure.
 */
using UnityEngine;

public class AI_StateMachine_MamaBear : AI_StateMachine_Bear
{
	[HideInInspector]
	public Transform lureTransform;
	[HideInInspector]
	public Transform caveTransform;

	[SerializeField]
	private AI_State_MoveToPoint moveToPointState;

	private ParticleSystem berryParticleSystem;

	public override void Start()
	{
		base.Start();
		if (Raft_Network.IsHost)
		{
			Quest quest = QuestProgressTracker.GetQuestByType(QuestType.MamaBearLurePlaced);
			if (quest != null)
			{
				quest.OnQuestComplete += OnLureQuestComplete;
			}
		}
	}

	protected override void OnDeath(EntityType damageType)
	{
		base.OnDeath(damageType);
		QuestProgressTracker.FinishQuestRPC(QuestType.MamaBearKilled);
	}

	public void FindObjectOfInterests()
	{
		lureTransform = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.MamaBear_Lure);
		caveTransform = ObjectManager.GetObjectOfInterest(ObjectOfInterestType.MamaBear_Cave);
	}

	private void OnLureQuestComplete()
	{
		// Skips the change when the bear is already in the move-to-point state, so that state is
		// not entered again.
		if(Raft_Network.IsHost && currentState != moveToPointState)
		{
			ChangeState(moveToPointState);
		}
	}

	public void PlayMunchBerryParticle()
	{
		if(berryParticleSystem == null)
		{
			berryParticleSystem = lureTransform.GetComponentInChildren<ParticleSystem>();
		}
		berryParticleSystem.Play();
	}
}
