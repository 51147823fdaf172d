using System;
using UnityEngine;

/*
 * Notices when its object (a player or a creature) has not moved for a while, and can free a
 * stuck player by putting it back on a walkable raft block. Creatures listen to
 * OnStuckValueChanged; the pause and death menus offer the player's Unstuck.
 */
public class Unstuck_Tracker : MonoBehaviour
{
	[SerializeField] private float checkInterval = 1f;
	[SerializeField] private float minimumMoveDistance = 0.1f;
	[SerializeField] private float timeUntilStuck = 10f;

	public event Action<bool, Unstuck_Tracker> OnStuckValueChanged;

	private Network_Player player;
	private Vector3 lastPosition;
	private float checkTimer;
	private float stillTime;
	private bool isConsideredStuck;

	public bool IsConsideredStuck
	{
		get { return isConsideredStuck; }
	}

	public bool IsConsideredStuckWhileDead
	{
		get { return isConsideredStuck && player != null && player.PlayerScript.IsDead; }
	}

	private void Awake()
	{
		player = GetComponent<Network_Player>();
		lastPosition = transform.position;
	}

	private void Update()
	{
		checkTimer += Time.deltaTime;
		if (checkTimer < checkInterval)
		{
			return;
		}
		float moved = Vector3.Distance(transform.position, lastPosition);
		lastPosition = transform.position;
		stillTime = moved < minimumMoveDistance ? stillTime + checkTimer : 0f;
		checkTimer = 0f;
		SetStuck(stillTime >= timeUntilStuck);
	}

	public void Unstuck()
	{
		if (player != null)
		{
			player.SetToWalkableBlockPosition();
		}
		lastPosition = transform.position;
		stillTime = 0f;
		SetStuck(false);
	}

	private void SetStuck(bool stuck)
	{
		if (stuck == isConsideredStuck)
		{
			return;
		}
		isConsideredStuck = stuck;
		OnStuckValueChanged?.Invoke(stuck, this);
	}
}
