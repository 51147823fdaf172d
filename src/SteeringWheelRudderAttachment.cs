/*
 * Builds the pipe column from a placed steering wheel down to a rudder. It places full pipes every
 * 2.42 units of height and a half pipe when the height's fraction exceeds 0.45, then places the
 * rudder below them. It also stretches the wheel's rudder pipe collider to cover the column and
 * hands the rudder's rotator back to the wheel so the wheel's Update can turn it.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SteeringWheel))]
public class SteeringWheelRudderAttachment : MonoBehaviour
{
	private void OnValidate()
	{
		if (this.steeringWheel == null)
		{
			this.steeringWheel = base.GetComponent<SteeringWheel>();
		}
	}

	private void Start()
	{
		if (this.steeringWheel == null)
		{
			this.steeringWheel = base.GetComponent<SteeringWheel>();
		}
	}

	public void BuildRudderPipesAttachment(SteeringWheel steeringWheel)
	{
		// Height in pipe units; for example y 6.0 gives 2.479, rounded to 2, fraction 0.479, so a
		// half pipe goes at -1.21 and full pipes at -3.63 and -6.05.
		float num = steeringWheel.transform.localPosition.y / 2.42f;
		int num2 = Mathf.RoundToInt(num);
		float num3 = num - num2;
		Vector3 vector = Vector3.zero;
		Vector3 a = Vector3.zero;
		// The fraction is above 0.45 only when rounding went down, so the half pipe fills the part
		// left over above the full pipes.
		if (num3 > 0.45f)
		{
			a = new Vector3(0f, -1.21f, 0f);
			this.BuildHalfRudderPipe(a + vector);
		}
		for (int i = 1; i < num2 + 1; i++)
		{
			vector = a + new Vector3(0f, -i * 2.42f, 0f);
			this.BuildRudderPipe(vector);
		}
		// With no full pipes, the end position becomes the half-pipe offset, -1.21 or 0.
		if (num2 == 0)
		{
			vector += a;
		}
		this.ExtendSteeringWheelColliderToPosition(steeringWheel, vector);
		// The rudder sits buildRudderHeightOffset below the last pipe position.
		this.BuildRudder(new Vector3(0f, vector.y - this.buildRudderHeightOffset, 0f));
	}

	private void BuildRudderPipe(Vector3 position)
	{
		UnityEngine.Object.Instantiate<GameObject>(this.rudderPipePrefab, this.rudderAttachmentPipeParent).transform.localPosition = position;
	}

	private void BuildHalfRudderPipe(Vector3 position)
	{
		UnityEngine.Object.Instantiate<GameObject>(this.rudderHalfPipePrefab, this.rudderAttachmentPipeParent).transform.localPosition = position;
	}

	private void BuildRudder(Vector3 position)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.rudderPrefab, this.rudderAttachmentPipeParent);
		gameObject.transform.localPosition = position;
		// Wires the rotator back to the wheel.
		this.steeringWheel.rudderRotator = gameObject.GetComponent<SteeringWheelRudderRotator>();
	}

	private void ExtendSteeringWheelColliderToPosition(SteeringWheel steeringWheel, Vector3 position)
	{
		// The new center y is the position y minus the old center y, halved, and the height grows
		// by the absolute position y; for example, center 0 and position -6.05 give center -3.025
		// and 6.05 more height.
		steeringWheel.rudderPipeCollider.center = new Vector3(steeringWheel.rudderPipeCollider.center.x, (position.y - steeringWheel.rudderPipeCollider.center.y) / 2f, steeringWheel.rudderPipeCollider.center.z);
		steeringWheel.rudderPipeCollider.size = steeringWheel.rudderPipeCollider.size + new Vector3(0f, Mathf.Abs(position.y), 0f);
	}

	[SerializeField]
	private SteeringWheel steeringWheel;

	public Transform rudderAttachmentPipeParent;

	public GameObject rudderPipePrefab;

	public GameObject rudderHalfPipePrefab;

	public GameObject rudderPrefab;

	public float buildRudderHeightOffset = 0.1f;
}
