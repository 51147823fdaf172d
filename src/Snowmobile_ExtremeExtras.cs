/*
 * Drives the snowmobile rider's animator, the local driver's delayed jump and the airborne protect
 * pose, plus sound hooks. The footstep hook plays only while the snowmobile is grounded.
 */
using UnityEngine;
using FMODUnity;

public class Snowmobile_ExtremeExtras : MonoBehaviour
{
	public float jumpForce = 300f;

	public float stepCD = 0.2f;

	public Snowmobile snowMobile;

	public Animator animator;

	public Rigidbody rigid;

	public VelocityCalculator velocityCalculator;

	[SerializeField]
	public StudioEventEmitter eventRef_footStep;

	[SerializeField]
	public StudioEventEmitter eventRef_jump;

	[SerializeField]
	public StudioEventEmitter eventRef_protect;

	private Raft_Network network;

	private bool jumping;

	private float timeSinceGrounded;

	private bool isProtecting;

	private bool saidHello;

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
	}

	public void Update()
	{
		animator.SetFloat("Speed", velocityCalculator.velocityMagnitude);
		animator.SetFloat("VelocityModifier", velocityCalculator.NormalizedVelocity);
		// Animator speeds update for everyone, but the jump and airborne logic run only on the
		// machine of the player who is driving.
		if (!(snowMobile.DrivingPlayer != null) || !(snowMobile.DrivingPlayer == network.GetLocalPlayer()))
		{
			return;
		}
		// The jumping flag blocks a second press during the 1.1 second wind-up until Jump clears
		// it.
		if (MyInput.GetButtonDown("Jump") && !jumping && snowMobile.IsGrounded)
		{
			jumping = true;
			animator.SetTrigger("Attack_Jump");
			Invoke("Jump", 1.1f);
		}
		if (snowMobile.IsGrounded)
		{
			timeSinceGrounded = 0f;
			animator.SetBool("IsProtecting", false);
			isProtecting = false;
			return;
		}
		timeSinceGrounded += Time.deltaTime;
		// Protecting starts once after more than 0.8 seconds airborne and clears on landing.
		if (!isProtecting && timeSinceGrounded > 0.8f)
		{
			isProtecting = true;
			animator.SetBool("IsProtecting", true);
			if (eventRef_protect != null)
			{
				eventRef_protect.Play();
			}
		}
	}

	private void Jump()
	{
		jumping = false;
		// The impulse is the forward-up diagonal plus half the force straight up. With default
		// rotation and jumpForce 300 that is about (0, 362, 212).
		rigid.AddForce((base.transform.forward + base.transform.up).normalized * jumpForce + Vector3.up * jumpForce / 2f, ForceMode.Impulse);
	}

	public void Animation_IdleSound()
	{
	}

	public void AnimationString(string stuff)
	{
	}

	public void PlaySound()
	{
		eventRef_jump.PlaySafe();
	}

	public void Animation_Footstep()
	{
		if (!(eventRef_footStep != null))
		{
			return;
		}
		if (snowMobile == null || !snowMobile.IsGrounded)
		{
			return;
		}
		eventRef_footStep.SetParameter("material", 1f);
		eventRef_footStep.SetParameter("speed", 1f);
		eventRef_footStep.Play();
	}
}
