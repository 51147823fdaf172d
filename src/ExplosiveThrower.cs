/*
 * Throws explosives on a timer at landing points near players. The host counts down throwTimer and
 * picks unoccupied points near remote players plus some random ones. For each point it sends a
 * Message_ThrowExplosive to the other peers and then throws locally; peers replay the same throw
 * from the point index in Deserialize. occupiedPoints is shared between selection and throwing, so
 * a point cannot be targeted again until its bomb has burned out. updateThrowTimer pauses the
 * countdown while a throw sequence runs.
 */
using FMODUnity;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveThrower : MonoBehaviour_ID_Network
{
	private void Awake()
	{
		// The first countdown uses the raw interval; later ones in ResetThrowTimer also apply the
		// game mode multiplier.
		this.throwTimer = this.startThrowInterval.GetRandomValue();
		if (this.throwAnimator != null)
		{
			this.throwAnimator.OnAnimationEvent += new Action<string>(this.OnAnimationEvent);
		}
	}

    private void Update()
	{
		// Only the host decides when and where to throw; other peers act on received messages.
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (!this.updateThrowTimer)
		{
			return;
		}
		this.throwTimer -= Time.deltaTime;
		if (this.throwTimer <= 0f)
		{
			this.ResetThrowTimer();
			CoroutineManager.Singleton.AddCoroutine(this.ThrowTowardsPlayers());
		}
	}

	private void OnAnimationEvent(string eventName)
	{
		if (eventName == "Throw")
		{
			// Releases the wait loop in ThrowFireworkToPoint, so the model leaves the hand at the
			// animation's throw moment.
			this.waitingForThrowAnimation = false;
		}
	}

	private IEnumerator ThrowFireworkToPoint(Transform point)
	{
        Transform throwableModel;
        if (this.handParent == null)
		{
			throwableModel = UnityEngine.Object.Instantiate<Transform>(this.throwablePrefab, base.transform.position, Quaternion.identity, base.transform);
		}
		else
		{
			throwableModel = UnityEngine.Object.Instantiate<Transform>(this.throwablePrefab, this.handParent.position, Quaternion.identity, this.handParent);
		}
		if (this.throwAnimator != null)
		{
			this.throwAnimator.SetTrigger("Throw");
			this.waitingForThrowAnimation = true;
			// Waits until OnAnimationEvent sees the "Throw" event; without an animator the throw
			// starts at once.
			while (this.waitingForThrowAnimation)
			{
				yield return null;
			}
		}
		if (this.handParent != null)
		{
			this.startThrowPoint.position = this.handParent.position;
		}
		throwableModel.SetParentSafe(this.startThrowPoint);
		throwableModel.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		// The flight runs as its own coroutine, so this method continues at once and the throw
		// sound plays at launch.
		CoroutineManager.Singleton.AddCoroutine(this.MoveThrowable(throwableModel, this.startThrowPoint, point, this.throwTotalTime));
		this.occupiedPoints.AddUniqueOnly(point);
		// The point stays occupied for flight, fuse and fire plus a downtime, e.g. 5 + 3 + 5 + 1.5
		// = 14.5 seconds; if the model has no Explosive, a fixed 10 seconds is used in place of
		// fuse and fire.
		float num = this.throwTotalTime + 10f + this.bombOccupationDownTime;
		Explosive componentInChildren = throwableModel.GetComponentInChildren<Explosive>();
		if (componentInChildren != null)
		{
			num = this.throwTotalTime + componentInChildren.fuseTime + componentInChildren.fireTime + this.bombOccupationDownTime;
		}
		CoroutineManager.Singleton.AddCoroutine(this.RemoveOccupation(point, num));
        RuntimeManager.PlayOneShotSafe(this.eventRef_throw, base.transform.position);
        yield break;
	}

	private IEnumerator ThrowTowardsPlayers()
	{
		if (this.network == null)
		{
			this.network = ComponentManager<Raft_Network>.Value;
		}
		List<Transform> list = new List<Transform>();
		if (this.network != null && this.network.remoteUsers != null)
		{
			foreach (Network_Player network_Player in this.network.remoteUsers.Values)
			{
				if (!(network_Player == null))
				{
					Vector3 playerPosition = network_Player.transform.position;
					foreach (Transform transform in this.validPoints)
					{
						if (!(transform == null) && !this.occupiedPoints.Contains(transform))
						{
							Vector3 position = transform.position;
							// The player must be at or above the point and less than
							// validPlayerYDiff higher: with a point at y 7 and the default 4, a
							// player at y 10 qualifies but one at y 6 does not.
							float num = playerPosition.y - position.y;
							if (num >= 0f && num < this.validPlayerYDiff)
							{
								if (playerPosition.DistanceXZ(position) <= this.validPlayerRadius)
								{
									list.AddUniqueOnly(transform);
									if (list.Count >= this.maxThrows)
									{
										// Both loops stop once maxThrows points are collected.
										break;
									}
								}
							}
						}
					}
					if (list.Count >= this.maxThrows)
					{
						break;
					}
				}
			}
		}
		// Random extra points are added only when at least one point near a player was found.
		if (list.Count <= 0)
		{
			yield break;
		}
		int randomValue = this.randomThrows.GetRandomValue();
		int i = 0;
		while (i < randomValue)
		{
			if (list.Count >= this.maxThrows)
			{
				break;
			}
			// Each attempt picks any valid point; an occupied pick or one already listed still
			// uses up an attempt, so the list can grow by fewer than randomValue.
			Transform transform2 = this.validPoints[UnityEngine.Random.Range(0, this.validPoints.Count)];
			if (this.occupiedPoints.Contains(transform2))
			{
				i++;
			}
			else
			{
				list.AddUniqueOnly(transform2);
				i++;
			}
		}
		if (this.dialogue != null)
		{
			this.dialogue.PlayNextVoice_Networked(null);
		}
		// Pauses the countdown until every point in the list has been thrown at.
		this.updateThrowTimer = false;
		// One message object is reused, with pointIndex overwritten before each send.
		ExplosiveThrower.Message_ThrowExplosive msg_throw = new ExplosiveThrower.Message_ThrowExplosive(Messages.ThrowExplosive, this.network.NetworkIDManager, this.ObjectIndex, -1);
		foreach (Transform transform3 in list)
		{
			msg_throw.pointIndex = this.GetPointIndexFromPoint(transform3);
			this.network.RPC(msg_throw, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			yield return this.ThrowFireworkToPoint(transform3);
			yield return new WaitForSeconds(this.throwIntervalInbetween.GetRandomValue());
		}
		this.updateThrowTimer = true;
		yield break;
	}

    private IEnumerator RemoveOccupation(Transform point, float delay)
	{
		// Frees the point for selection after the delay computed in ThrowFireworkToPoint.
		yield return new WaitForSeconds(delay);
		if (this.occupiedPoints != null)
		{
			this.occupiedPoints.Remove(point);
		}
		yield break;
	}

	private IEnumerator MoveThrowable(Transform throwable, Transform startPoint, Transform endPoint, float totalTime)
	{
		float startTime = Time.time;
		while (throwable != null && startPoint != null && endPoint != null)
		{
			// Normalized flight time; with totalTime 5, the model is halfway along the curve 2.5
			// seconds after the start.
			float time = Mathf.Clamp01((Time.time - startTime) / totalTime);
			throwable.position = Helper.GetBezierCurveValue(startPoint.position, endPoint.position, this.throwHeight, time);
			if (time >= 1f)
			{
				// Landing starts the Explosive's fuse. If any of the three transforms is destroyed
				// mid-flight, the loop ends without landing.
				throwable.GetComponentInChildren<Explosive>().OnLand();
                RuntimeManager.PlayOneShotSafe(this.eventRef_land, throwable.position);
				yield break;
			}
			yield return null;
		}
		yield break;
	}

    private int GetPointIndexFromPoint(Transform point)
	{
		for (int i = 0; i < this.validPoints.Count; i++)
		{
			if (this.validPoints[i] == point)
			{
				return i;
			}
		}
		return -1;
	}

	private void ResetThrowTimer()
	{
		// A rolled interval of 20 seconds with a multiplier of 0.5 gives 10 seconds.
		this.throwTimer = this.startThrowInterval.GetRandomValue() * GameModeValueManager.GetCurrentGameModeValue().landmarkVariables.explosiveThrowerIntervallMultiplier;
	}

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        if (this.network == null)
        {
            this.network = ComponentManager<Raft_Network>.Value;
        }
        Messages type = msg.Type;
        if (type != Messages.Dialogue)
        {
            if (type != Messages.ThrowExplosive)
            {
                return base.Deserialize(msg, remoteID);
            }
            ExplosiveThrower.Message_ThrowExplosive message_ThrowExplosive = msg as ExplosiveThrower.Message_ThrowExplosive;
            // Indices outside validPoints, including the -1 from GetPointIndexFromPoint, are
            // ignored and no throw happens.
            if (message_ThrowExplosive.pointIndex >= 0 && message_ThrowExplosive.pointIndex < this.validPoints.Count)
            {
                CoroutineManager.Singleton.AddCoroutine(this.ThrowFireworkToPoint(this.validPoints[message_ThrowExplosive.pointIndex]));
            }
        }
        else
        {
            Message_Dialogue message_Dialogue = msg as Message_Dialogue;
            // Plays the voice line for the player who sent the message.
            this.dialogue.PlayVoice(message_Dialogue, this.network.GetPlayerFromID(message_Dialogue.SteamID));
        }
        return true;
    }

    [SerializeField]
	private int maxThrows = 10;

	[SerializeField]
	private float validPlayerRadius = 5f;

	[SerializeField]
	private float throwTotalTime = 5f;

	[SerializeField]
	private float throwHeight = 5f;

	[SerializeField]
	private Transform throwablePrefab;

	[SerializeField]
	private Transform startThrowPoint;

	[SerializeField]
	private float validPlayerYDiff = 4f;

	[SerializeField]
	private Interval_Float startThrowInterval;

	[SerializeField]
	private Interval_Float throwIntervalInbetween;

	[SerializeField]
	private Interval_Int randomThrows;

	[SerializeField]
	private float bombOccupationDownTime = 1.5f;

	[SerializeField]
	private AnimatorController throwAnimator;

	[SerializeField]
	private List<Transform> validPoints = new List<Transform>();

	[SerializeField]
	private Transform handParent;

	[EventRef]
	[SerializeField]
	private string eventRef_throw;

	[EventRef]
	[SerializeField]
	private string eventRef_land;

	[SerializeField]
	private float gizmoRadius = 3f;

	private Raft_Network network;

	private float throwTimer;

	private bool updateThrowTimer = true;

	private bool waitingForThrowAnimation;

	/// <summary>
	/// Holds the points whose bomb has not finished; selection reads it, ThrowFireworkToPoint fills
	/// it and RemoveOccupation empties it.
	/// </summary>
	private List<Transform> occupiedPoints = new List<Transform>();

	[SerializeField]
	private Dialogue dialogue;

	[Serializable]
	public class Message_ThrowExplosive : Message_NetworkBehaviour_ID
	{
		public Message_ThrowExplosive(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int pointIndex) : base(type, behaviour, networkID_ObjectIndex)
		{
			this.pointIndex = pointIndex;
		}

		public int pointIndex;
	}
}
