using System;
using System.Collections;
using Steamworks;
using UnityEngine;

/*
 * Olof in the hyena boss fight: the boss is leashed at his side for the intro (leashPoint, then a
 * jump to bossLandPoint after his dialogue), and in the eat phase he throws a piece of meat to it.
 * The host starts the throw once the boss faces him (StartThrowingMeat) and tells the others; on
 * every machine the meat flies to the boss's mouth and OnThrowMeat starts the eating.
 */
public class Boss_OlofPart2 : MonoBehaviour_ID_Network
{
	public Dialogue dialogue;
	public QuestEventBase questEvent_LarsIntro;
	public Transform leashPoint;
	public Transform bossLandPoint;
	public Transform meat;

	[SerializeField] private float throwDuration = 1f;
	[SerializeField] private float throwHeight = 2f;

	[HideInInspector] public AI_State_Wait_HyenaBossEat hyenaState;

	public event Action OnThrowMeat;

	private Transform meatParent;
	private Vector3 meatLocalPosition;
	private Quaternion meatLocalRotation;
	private bool hasThrown;

	private void Awake()
	{
		meatParent = meat.parent;
		meatLocalPosition = meat.localPosition;
		meatLocalRotation = meat.localRotation;
	}

	// A new piece of meat in Olof's hand, ready for the next throw.
	public void ResetThrow()
	{
		StopAllCoroutines();
		hasThrown = false;
		meat.SetParent(meatParent);
		meat.localPosition = meatLocalPosition;
		meat.localRotation = meatLocalRotation;
		meat.gameObject.SetActive(true);
	}

	public void StartThrowingMeat()
	{
		if (!Raft_Network.IsHost || hasThrown)
		{
			return;
		}
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		network.RPC(new Message_NetworkBehaviour_ID(Messages.OlofThrowMeat, network.NetworkIDManager, ObjectIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		ThrowMeat();
	}

	private void ThrowMeat()
	{
		hasThrown = true;
		StartCoroutine(MoveMeat());
	}

	private IEnumerator MoveMeat()
	{
		Vector3 start = meat.position;
		meat.SetParent(null);
		float startTime = Time.time;
		float t = 0f;
		while (t < 1f)
		{
			t = Mathf.Clamp01((Time.time - startTime) / throwDuration);
			meat.position = Helper.GetBezierCurveValue(start, hyenaState.meatTargetPoint.position, throwHeight, t);
			yield return null;
		}
		meat.SetParent(hyenaState.meatTargetPoint);
		meat.localPosition = Vector3.zero;
		OnThrowMeat?.Invoke();
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.OlofThrowMeat)
		{
			ThrowMeat();
			return false;
		}
		return base.Deserialize(msg, remoteID);
	}
}
