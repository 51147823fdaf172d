/*
 * Makes non-host clients ease their water simulation time toward a time received over the network,
 * so their waves line up with the host's. The host's own water time is never changed here.
 */
using UnityEngine;
using UltimateWater;

public class Network_Water : MonoBehaviour
{
	[SerializeField, Range(00f, 100f)] float lerpSpeed = 20f;
    
	Raft_Network network = null;

	Water playwayWater = null;
	float networkTime = 0f;
	public float WaterTime { get => playwayWater.Time; }

	void Awake ()
	{
		ComponentManager<Network_Water>.Value = this;
	}

	void Start()
	{
		playwayWater = GetComponent<Water>();
		network = ComponentManager<Raft_Network>.Value;
	}

	void Update()
    {
		// The network may not be registered yet when Start runs, so the lookup is retried every
		// frame until it succeeds.
		if (network == null) { network = ComponentManager<Raft_Network>.Value; }

		if (network != null && !Raft_Network.IsHost)
		{
			// The step is a fraction of the remaining gap. With deltaTime 0.016 and lerpSpeed 20
			// the factor is 0.32, so 32% of the gap is closed that frame; at 0.05 seconds or more,
			// Mathf.Lerp clamps and snaps to the target.
			this.SetWaterTime(Mathf.Lerp(playwayWater.Time, networkTime, Time.deltaTime * lerpSpeed));
		}
	}

	/// <summary>
	/// Only stores the target; Update applies it gradually on clients.
	/// </summary>
	public void SetNetworkWaterTime (float newWaterTime) { networkTime = newWaterTime; }
	public void SetWaterTime (float newTime) { playwayWater.Time = newTime; }
}
