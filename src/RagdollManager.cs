/*
 * Switches a character between animated and ragdoll physics by toggling the kinematic state of a
 * main Rigidbody and of each RagdollPart. The main body goes dynamic only on the host. Awake
 * records each child joint's anchors, so FixAnchors can write them back whenever the network
 * behaviour reports a scale change. OnDestroy removes that handler along with the water handler
 * added by AttachWaterFloat. When the attached water float reports a water hit, the parts are
 * stopped and made lighter. The Button_ methods are helper entry points into the same logic.
 */
using UnityEngine;
public class RagdollManager : MonoBehaviour
{
	private void Start()
	{
		// Every part is put on the Ragdoll layer at start. SetGamePlayReady does this as well.
		SetCorrectLayers();
	}

    private void OnDestroy()
	{
		if (waterFloat != null)
		{
			waterFloat.OnHitWater -= OnHitWater;
		}
		if (networkBehaviour != null)
		{
			networkBehaviour.OnTransformScaleModified -= FixAnchors;
		} 
	}
	private void OnValidate()
	{
		if (networkBehaviour == null)
		{
			// Fills in networkBehaviour from this GameObject when it is unassigned, so that Awake
			// can subscribe to it.
			networkBehaviour = base.GetComponent<AI_NetworkBehaviour>();
		}
	}
	private void Awake()
	{
		if (networkBehaviour == null)
		{
			// Without a network behaviour, no anchors are cached and FixAnchors is never
			// subscribed.
			return;
		}
		networkBehaviour.OnTransformScaleModified += FixAnchors;
		children = base.transform.GetComponentsInChildren<Transform>();
		// Both arrays are indexed like children, which includes this transform itself. Entries for
		// transforms without a Joint stay zero and are skipped by FixAnchors as well.
		_connectedAnchor = new Vector3[children.Length];
		_anchor = new Vector3[children.Length];
		for (int i = 0; i < children.Length; i++)
		{
			if (children[i].GetComponent<Joint>() != null)
			{
				_connectedAnchor[i] = children[i].GetComponent<Joint>().connectedAnchor;
				_anchor[i] = children[i].GetComponent<Joint>().anchor;
			}
		}
	}

	private void OnHitWater()
	{
		// Each part's velocity is zeroed and its mass set to 0.1, while the main body's mass
		// becomes 10.
		RagdollPart[] array = parts;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].body.velocity = Vector3.zero;
			array[i].body.mass = 0.1f;
		}
		mainRigidbody.mass = 10f;
	}

	public void SetRagdollState(bool state)
	{
		// Clients always keep the main body kinematic, so it is simulated only on the host. Parts
		// follow state on every peer, with their colliders enabled only while ragdolled.
		if (mainRigidbody != null)
		{
			if (Raft_Network.IsHost)
			{
				mainRigidbody.isKinematic = !state;
			}
			else
			{
				mainRigidbody.isKinematic = true;
			}
		}
		if (parts != null)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				RagdollPart ragdollPart = parts[i];
				if (!(ragdollPart == null))
				{
					ragdollPart.SetRagdollState(state);
				}
			}
		}
	}

	public void SetRagdollState(bool state, Vector3 force)
	{
		SetRagdollState(state);
		if (mainRigidbody != null)
		{
			// The velocity change comes after the state switch. On a client the main body is
			// kinematic, so the force has no effect there.
			mainRigidbody.AddForce(force, ForceMode.VelocityChange);
		}
	}

	public void AddForceToAllParts(float force)
	{
		RagdollPart[] array = parts;
		for (int i = 0; i < array.Length; i++)
		{
			// Each part gets its own random push of at most force in magnitude. VelocityChange
			// ignores mass.
			array[i].body.AddForce(Random.insideUnitSphere * force, ForceMode.VelocityChange);
		}
	}

	/// <summary>
	/// Leaves every body kinematic with gravity on and every collider enabled.
	/// SetRagdollState(false), by contrast, disables the part colliders.
	/// </summary>
	public void SetGamePlayReady()
	{
		if (mainRigidbody != null)
		{
			mainRigidbody.isKinematic = true;
		}
		if (parts != null)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				RagdollPart ragdollPart = parts[i];
				if (!(ragdollPart == null))
				{
					if (ragdollPart.body != null)
					{
						ragdollPart.body.isKinematic = true;
						ragdollPart.body.useGravity = true;
					}
					if (ragdollPart.collider != null)
					{
						ragdollPart.collider.enabled = true;
					}
				}
			}
		}
		SetCorrectLayers();
	}

	private void SetCorrectLayers()
	{
		for (int i = 0; i < parts.Length; i++)
		{
			RagdollPart ragdollPart = parts[i];
			if (!(ragdollPart == null))
			{
				// The part and its collider's GameObject, which may be a child, both go on the
				// Ragdoll layer.
				int num = LayerMask.NameToLayer("Ragdoll");
				ragdollPart.gameObject.layer = num;
				if (ragdollPart.collider != null)
				{
					ragdollPart.collider.gameObject.layer = num;
				}
			}
		}
	}

	/// <summary>
	/// Writes back the anchors cached in Awake. It runs after the network behaviour reports that
	/// the transform's scale was modified.
	/// </summary>
	private void FixAnchors()
	{
		for (int i = 0; i < children.Length; i++)
		{
			if (children[i].GetComponent<Joint>() != null)
			{
				children[i].GetComponent<Joint>().connectedAnchor = _connectedAnchor[i];
				children[i].GetComponent<Joint>().anchor = _anchor[i];
			}
		}
	}
	public RagdollPart[] GetParts()
	{
		return parts;
	}

	public Rigidbody GetMainBody()
	{
		return mainRigidbody;
	}

	public void AttachWaterFloat(WaterFloatDravelin_Rigidbody waterFloat)
	{
		// Only the float stored last is unsubscribed in OnDestroy.
		this.waterFloat = waterFloat;
		this.waterFloat.OnHitWater += OnHitWater;
	}

	private void Button_FindParts()
	{
		// Fills parts from every RagdollPart on this object and its children.
		parts = base.GetComponentsInChildren<RagdollPart>();
	}

	private void Button_ActivateRagdoll()
	{
		if (Application.isPlaying)
		{
			SetRagdollState(true);
		}
		else
		{
			Debug.Log("Can only activate ragdoll when game is running");
		}
	}
	private void Button_DisableRagdoll()
	{
		SetRagdollState(false);
	}
	private void Button_GamePlayReady()
	{
		SetGamePlayReady();
	}

	[SerializeField]
	private RagdollPart[] parts;

	public Rigidbody mainRigidbody;

	public AI_NetworkBehaviour networkBehaviour;

	private WaterFloatDravelin_Rigidbody waterFloat;

	private Transform[] children;
	
	private Vector3[] _connectedAnchor;

	private Vector3[] _anchor;
}
