/*
 * Drives a two-platform balance. Weights placed in slots raise weight1, an active cogwheelStack
 * adds one to weight2, and each frame Update moves the platforms toward heights set by the
 * difference. Button presses arrive as network messages: Deserialize lets the button forwarder
 * handle them, then ButtonPress either flies a new weight into the first empty slot or, for
 * indices of 100 and up, flies a slot's weight away. AddWeight changes weight1 only when it
 * finishes, but RemoveWeight changes it at once. GetRGDSave and RestoreRGDSave store and rebuild
 * the slot weights.
 */
using Steamworks;
using System;
using System.Collections;
using UnityEngine;

public class JusticeScale : MonoBehaviour_ID_Network
{
	public bool CanAddWeight
	{
		get
		{
			// Adding is blocked while the platforms move or while a weight is still flying into
			// its slot.
			return !this.isMoving && !this.changingWeight;
		}
	}

	private void Awake()
	{
		// Wraps every networked button below this object, inactive ones included, so
		// GetButtonFromIndex can look them up.
		this.buttonForwarder = new InteractableButton_Network_Forwarder(base.GetComponentsInChildren<InteractableButton_Networked>(true));
	}

	private void Update()
	{
		bool flag = this.isMoving;
		// UpdatePlatformPosition returns true on arrival, so isMoving stays true while either
		// platform is still travelling; the animator is frozen while the platforms rest.
		this.isMoving = !this.UpdatePlatformPosition(false);
		if (this.animator != null)
		{
			this.animator.speed = (this.isMoving ? 1f : 0f);
		}
		// The lift sounds restart on the frame motion begins and get TriggerQue once it stops.
		if (!flag && this.isMoving)
		{
			if (this.emitter_lift1 != null)
			{
				this.emitter_lift1.Stop();
				this.emitter_lift1.PlaySafe();
			}
			if (this.emitter_lift2 != null)
			{
				this.emitter_lift2.Stop();
				this.emitter_lift2.PlaySafe();
				return;
			}
		}
		else if (!this.isMoving)
		{
			if (this.emitter_lift1 != null && this.emitter_lift1.IsPlaying())
			{
				this.emitter_lift1.TriggerQue();
			}
			if (this.emitter_lift2 != null && this.emitter_lift2.IsPlaying())
			{
				this.emitter_lift2.TriggerQue();
			}
        }
	}

	private void UpdateButtonMeshes()
	{
		// Runs only outside play mode, as an editor helper.
		if (Application.isPlaying)
		{
			return;
		}
		this.buttonForwarder = new InteractableButton_Network_Forwarder(base.GetComponentsInChildren<InteractableButton_Networked>(true));
		this.buttonForwarder.buttons = base.GetComponentsInChildren<InteractableButton_Networked>(true);
		int num = 0;
		foreach (InteractableButton_Networked interactableButton_Networked in this.buttonForwarder.buttons)
		{
			InteractableButton_Networked_JusticeScale interactableButton_Networked_JusticeScale = interactableButton_Networked as InteractableButton_Networked_JusticeScale;
			if (!(interactableButton_Networked_JusticeScale == null))
			{
				// JusticeScale buttons get consecutive indices in the order
				// GetComponentsInChildren returns them, and GetButtonFromIndex matches against
				// these indices.
				interactableButton_Networked_JusticeScale.buttonIndex = num++;
				MeshFilter componentInChildren = interactableButton_Networked_JusticeScale.GetComponentInChildren<MeshFilter>(true);
				if (componentInChildren != null)
				{
					// Meshes are indexed by weight minus one, so a weight-1 button shows
					// weightMeshes[0]; weights must stay within 1..weightMeshes.Length.
					this.SetWeightMeshOnFilter(componentInChildren, interactableButton_Networked_JusticeScale.weight - 1);
					this.ReApplyBoxCollider(componentInChildren.transform);
				}
				interactableButton_Networked_JusticeScale.transform.name = string.Concat(new object[]
				{
					"ButtonIndex = ",
					interactableButton_Networked_JusticeScale.buttonIndex,
					", Weight = ",
					interactableButton_Networked_JusticeScale.weight
				});
			}
		}
		Debug.Log("Updated button meshes");
	}

	private bool UpdatePlatformPosition(bool instant)
	{
		this.weight2 = this.startWeight2 + (this.cogwheelStack.activeSelf ? 1 : 0);
		// Target offsets are in floors, opposite for the two platforms and clamped to ±maxWeight.
		// With weight1 3, weight2 2 and maxWeight 1, scale1 targets y -3 and scale2 targets y +3
		// for a floorHeight of 3.
		float num = Mathf.Clamp((float)(-(float)(this.weight1 - this.weight2)), -this.maxWeight, this.maxWeight);
		float num2 = Mathf.Clamp((float)(-(float)(this.weight2 - this.weight1)), -this.maxWeight, this.maxWeight);
		Vector3 vector = new Vector3(this.scale1.localPosition.x, num * this.floorHeight, this.scale1.localPosition.z);
		Vector3 vector2 = new Vector3(this.scale2.localPosition.x, num2 * this.floorHeight, this.scale2.localPosition.z);
		if (!instant)
		{
			// Moves at most speed units per second, so large height changes take several frames.
			this.scale1.localPosition = Vector3.MoveTowards(this.scale1.localPosition, vector, Time.deltaTime * this.speed);
			this.scale2.localPosition = Vector3.MoveTowards(this.scale2.localPosition, vector2, Time.deltaTime * this.speed);
		}
		else
		{
			this.scale1.localPosition = vector;
			this.scale2.localPosition = vector2;
		}
		// Exact equality works because MoveTowards lands exactly on the target once it is within
		// reach.
		return this.scale1.localPosition == vector && this.scale2.localPosition == vector2;
	}

	private bool ButtonPress(InteractableButton_Networked button)
	{
		// Indices of 100 and up address a slot to empty: 100 is slot 0 and 200 is slot 1.
		if (button.buttonIndex >= 100)
		{
			int num = button.buttonIndex / 100 - 1;
			if (!this.weightSlots.IsIndexWithinRange(num))
			{
				return false;
			}
			Transform transform = this.weightSlots[num];
			if (transform == null)
			{
				return false;
			}
			if (transform.childCount == 0)
			{
				return false;
			}
			ScaleWeight componentInChildren = transform.GetComponentInChildren<ScaleWeight>();
			// A weight already flying away cannot be removed twice.
			if (componentInChildren == null || this.removingWeights.Contains(componentInChildren))
			{
				return false;
			}
			this.removingWeights.Add(componentInChildren);
			CoroutineManager.Singleton.AddCoroutine(this.RemoveWeight(componentInChildren, this.weightTravelTime));
			return true;
		}
		else
		{
			InteractableButton_Networked_JusticeScale interactableButton_Networked_JusticeScale = button as InteractableButton_Networked_JusticeScale;
			if (interactableButton_Networked_JusticeScale == null || interactableButton_Networked_JusticeScale.buttonIndex < 0)
			{
				return false;
			}
			// Only the host checks CanAddWeight and that the button is near scale1's height; other
			// peers skip both checks.
			if (Raft_Network.IsHost)
			{
				if (!this.CanAddWeight)
				{
					return false;
				}
				// With floorHeight 3, the button must be less than 1.5 units above or below
				// scale1.
				if (Mathf.Abs(interactableButton_Networked_JusticeScale.transform.position.y - this.scale1.position.y) >= this.floorHeight / 2f)
				{
					return false;
				}
			}
			Transform transform2 = this.FindEmptyWeightSlot();
			if (transform2 != null)
			{
				// The weight starts at the button's position, expressed in the slot's local space.
				CoroutineManager.Singleton.AddCoroutine(this.AddWeight(transform2.InverseTransformPoint(interactableButton_Networked_JusticeScale.transform.position), transform2, this.weightTravelTime, interactableButton_Networked_JusticeScale.weight));
				return true;
			}
			return false;
		}
	}

	private InteractableButton_Networked GetButtonFromIndex(int buttonIndex)
	{
		// Linear search; returns null when no button carries the index.
		if (this.buttonForwarder != null && this.buttonForwarder.buttons != null)
		{
			for (int i = 0; i < this.buttonForwarder.buttons.Length; i++)
			{
				InteractableButton_Networked interactableButton_Networked = this.buttonForwarder.buttons[i];
				if (!(interactableButton_Networked == null) && interactableButton_Networked.buttonIndex == buttonIndex)
				{
					return interactableButton_Networked;
				}
			}
		}
		return null;
	}

	private IEnumerator AddWeight(Vector3 localStartPosition, Transform slot, float travelTime, int weight)
	{
		this.changingWeight = true;
		ScaleWeight newWeight = UnityEngine.Object.Instantiate<ScaleWeight>(this.weightPrefab);
		// Parenting at once makes the slot count as full for FindEmptyWeightSlot before the weight
		// has arrived.
		newWeight.transform.SetParentSafe(slot);
		newWeight.transform.localPosition = localStartPosition;
		newWeight.Initialize(slot.GetComponent<RaycastInteractable>(), weight);
		this.soundPlayer.PlaySoundRetrieval(0, newWeight.transform.position);
		this.SetWeightMeshOnFilter(newWeight.GetComponent<MeshFilter>(), weight - 1);
		BoxCollider newButtonCollider = this.ReApplyBoxCollider(newWeight.transform);
		// The collider is off during flight and is enabled on arrival.
		newButtonCollider.enabled = false;
		Vector3 targetScale = Vector3.one;
		// A travelTime of 0 skips the flight; RestoreRGDSave uses this.
		if (travelTime > 0f)
		{
			float timer = 0f;
			float normalizedTime = 0f;
			while (normalizedTime < 1f)
			{
				timer += Time.deltaTime;
				normalizedTime = Mathf.Clamp01(timer / travelTime);
				newWeight.transform.localPosition = Helper.GetBezierCurveValue(localStartPosition, Vector3.zero, 2f, normalizedTime);
				// The weight grows from nothing to full size along an arc of height 2 that ends at
				// the slot origin.
				newWeight.transform.localScale = targetScale * normalizedTime;
				yield return null;
			}
		}
		newWeight.transform.localPosition = Vector3.zero;
		newWeight.transform.localScale = targetScale;
		newButtonCollider.enabled = true;
		// weight1 rises only on arrival, so the platforms start moving after the weight lands.
		this.weight1 += weight;
		this.changingWeight = false;
		this.soundPlayer.PlaySoundPlacement(weight - 1, newWeight.transform.position);
		yield break;
	}

	public IEnumerator RemoveWeight(ScaleWeight weight, float travelTime)
	{
		// The weight counts as gone at once, so the platforms move while it flies off.
		weight1 -= weight.Weight;
		soundPlayer.PlaySoundRetrieval(0, weight.transform.position);

        float timer = 0f;
		float normalizedTime = 0f;
		while (normalizedTime < 1f)
		{
			timer += Time.deltaTime;
			normalizedTime = Mathf.Clamp01(timer / travelTime);
			// Arcs from its slot to destroyWeightPoint while shrinking to zero.
			weight.transform.position = Helper.GetBezierCurveValue(weight.transform.parent.position, destroyWeightPoint.position, 2f, normalizedTime);
			weight.transform.localScale = Vector3.one * (1f - normalizedTime);
			yield return null;
		}
		this.removingWeights.Remove(weight);
		UnityEngine.Object.Destroy(weight.gameObject);
		yield break;
	}

	private void SetWeightMeshOnFilter(MeshFilter filter, int meshIndex)
	{
		if (filter != null)
		{
			filter.sharedMesh = this.weightMeshes[meshIndex];
			this.ReApplyBoxCollider(filter.transform);
		}
	}

	private BoxCollider ReApplyBoxCollider(Transform transform)
	{
		if (transform == null)
		{
			return null;
		}
		BoxCollider component = transform.GetComponent<BoxCollider>();
		if (component != null)
		{
			// Destroy cannot be used in edit mode, so components are removed immediately there.
			if (!Application.isPlaying && Application.isEditor)
			{
				UnityEngine.Object.DestroyImmediate(component);
			}
			else
			{
				UnityEngine.Object.Destroy(component);
			}
		}
		// A fresh BoxCollider is added so that its size matches the mesh now on the object.
		return transform.gameObject.AddComponent<BoxCollider>();
	}

	private Transform FindEmptyWeightSlot()
	{
		Transform result = null;
		// Returns the first slot in array order with no children, or null when every slot is
		// filled.
		foreach (Transform transform in this.weightSlots)
		{
			if (!(transform == null) && transform.childCount == 0)
			{
				result = transform;
				break;
			}
		}
		return result;
	}

	public RGD_LandmarkItem_JusticeScale GetRGDSave()
	{
		RGD_LandmarkItem_JusticeScale rgd_LandmarkItem_JusticeScale = new RGD_LandmarkItem_JusticeScale(base.GetComponent<LandmarkItem>());
		global::System.Collections.Generic.List<int> list = new global::System.Collections.Generic.List<int>();
		foreach (Transform transform in this.weightSlots)
		{
			// Saves the weight of each filled slot in slot order; an empty scale leaves
			// weightSlots unset.
			if (!(transform == null) && transform.childCount != 0)
			{
				ScaleWeight componentInChildren = transform.GetComponentInChildren<ScaleWeight>();
				if (!(componentInChildren == null))
				{
					list.Add(componentInChildren.Weight);
				}
			}
		}
		if (list.Count > 0)
		{
			rgd_LandmarkItem_JusticeScale.weightSlots = list.ToArray();
		}
		return rgd_LandmarkItem_JusticeScale;
	}

	public void RestoreRGDSave(RGD_LandmarkItem_JusticeScale rgd)
	{
		if (rgd.weightSlots == null || rgd.weightSlots.Length == 0)
		{
			return;
		}
		// Saved weights are placed with no flight into the first empty slot found on each pass;
		// they reach distinct slots only if each AddWeight has parented its weight before the next
		// search.
		for (int i = 0; i < rgd.weightSlots.Length; i++)
		{
			int num = rgd.weightSlots[i];
			Transform transform = this.FindEmptyWeightSlot();
			if (transform != null)
			{
				CoroutineManager.Singleton.AddCoroutine(this.AddWeight(Vector3.zero, transform, 0f, num));
			}
		}
	}

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        if (type != Messages.InteractableButtonPress)
        {
            return base.Deserialize(msg, remoteID);
        }
        Message_InteractableButtonPress message_InteractableButtonPress = msg as Message_InteractableButtonPress;
        // The forwarder processes the press first; if it succeeded, ButtonPress runs and its
        // result is written back into the message's success flag.
        this.buttonForwarder.HandleMessage(message_InteractableButtonPress);
        if (message_InteractableButtonPress.success)
        {
            InteractableButton_Networked buttonFromIndex = this.GetButtonFromIndex(message_InteractableButtonPress.buttonIndex);
            message_InteractableButtonPress.success = this.ButtonPress(buttonFromIndex);
        }
        return true;
    }

    [SerializeField]
	private Transform scale1;

	[SerializeField]
	private Transform scale2;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private GameObject cogwheelStack;

	[SerializeField]
	private Transform destroyWeightPoint;

	[SerializeField]
	private ScaleWeight weightPrefab;

	[SerializeField]
	private Transform[] weightSlots;

	[SerializeField]
	private Mesh[] weightMeshes;

	/// <summary>
	/// Sum of the placed weights; AddWeight and RemoveWeight change it.
	/// </summary>
	[SerializeField]
	private int weight1;

	[SerializeField]
	private int startWeight2;

	/// <summary>
	/// Recomputed every frame from startWeight2 and cogwheelStack.
	/// </summary>
	[SerializeField]
	private int weight2 = 2;

	[SerializeField]
	private float maxWeight = 1f;

	[SerializeField]
	private float speed = 3f;

	[SerializeField]
	private float floorHeight = 3f;

	[SerializeField]
	private float weightTravelTime = 0.5f;

	[SerializeField]
	private bool isMoving;

	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_lift1;

	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_lift2;

	[SerializeField]
	private SoundPlayer_IntegerConnection soundPlayer;

	private InteractableButton_Network_Forwarder buttonForwarder;

	private bool changingWeight;

	private global::System.Collections.Generic.HashSet<ScaleWeight> removingWeights = new global::System.Collections.Generic.HashSet<ScaleWeight>();
}
