/*
 * Adds animation, sound and feather effects for a stone bird on top of the animal state machine.
 * On start it subscribes to the landing state's finished event on every peer, and to its start
 * event only on the host; non-host peers turn off the lean movement component. Each state-machine
 * update eases the animator's "FlySpeed" float toward a random target that is re-rolled every 7.5
 * to 15 seconds. Damage always plays feathers, but it only reaches the base damage handling while
 * the bird is neither dead nor decaying.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;

public class AI_StateMachine_StoneBird : AI_StateMachine_Animal
{
    public AI_State_StoneBird_DropStone dropStoneState;

    public ParticleSystem featherParticles;

    [SerializeField]
    [EventRef]
    private string eventref_land = string.Empty;

    [SerializeField]
    [EventRef]
    private string eventref_wingFlap = string.Empty;

    [SerializeField]
    [EventRef]
    public string eventRef_attack = string.Empty;

    public Network_Player target;

    /// <summary>
    /// The timer counts seconds since the last target roll, and flySpeed eases toward
    /// targetAnimflySpeed, which is always in the range 0 to 1.
    /// </summary>
    private float changeAnimFlySpeedDelay, changeAnimFlySpeedTimer, targetAnimflySpeed, flySpeed;

    public override void Start()
    {
        base.Start();
        GetComponentInChildren<AI_State_AirLand_AwayFromPlayer>().OnFinishedLanding += OnFinishedLanding;

        if (Raft_Network.IsHost)
        {
            GetComponentInChildren<AI_State_AirLand_AwayFromPlayer>().OnStartLanding += OnStartLanding;
            // On the host the first target is rolled after 15 seconds. On other peers the delay
            // stays 0, so the first update rolls a target at once.
            this.changeAnimFlySpeedDelay = 15f;
        }
        else
        {
            GetComponent<AI_Movement_Lean>().enabled = false;
        }
    }

    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();
        this.SetAnimFlySpeed();
    }

    private void OnStartLanding()
    {
        this.animController.SetTrigger("Break");
        this.animController.SetFloat("FlySpeed", 1f);
        // Restarting the timer with a 15 second delay holds back the next random target for that
        // long after landing begins.
        this.changeAnimFlySpeedTimer = 0f;
        this.changeAnimFlySpeedDelay = 15f;
    }

    private void OnFinishedLanding()
    {
        this.animController.SetBool("Flying", false);
        RuntimeManager.PlayOneShot(this.eventref_land, this.transform.position);
        ParticleManager.PlaySystem("Vulture_Land", base.transform.position, Quaternion.Euler(Vector3.up), true);
    }

    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // Feathers play before the state check, so hits on a dead or decaying bird still show
        // them.
        this.SpawnFeathers();
        if (this.currentState != this.deadState && this.currentState != this.decayState)
        {
            base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
        }
    }

    public void SpawnFeathers()
    {
        if (this.featherParticles != null)
        {
            this.featherParticles.Play();
        }
    }

    public void Animation_WingFlap()
    {
        RuntimeManager.PlayOneShot(this.eventref_wingFlap, this.transform.position);
    }

    private void SetAnimFlySpeed()
    {
        this.changeAnimFlySpeedTimer += Time.deltaTime;
        if (this.changeAnimFlySpeedTimer >= this.changeAnimFlySpeedDelay)
        {
            // The next interval is random, so targets change at uneven times between 7.5 and 15
            // seconds.
            this.changeAnimFlySpeedDelay = UnityEngine.Random.Range(7.5f, 15f);
            this.changeAnimFlySpeedTimer = 0f;
            this.targetAnimflySpeed = UnityEngine.Random.value;
        }
        if (this.flySpeed != this.targetAnimflySpeed)
        {
            // MoveTowards with Time.deltaTime limits the change to 1 unit per second. Going from
            // 0.2 to 0.9, for example, takes about 0.7 seconds.
            this.flySpeed = Mathf.MoveTowards(this.flySpeed, this.targetAnimflySpeed, Time.deltaTime);
            this.animController.SetFloat("FlySpeed", this.flySpeed);
        }
    }
}
