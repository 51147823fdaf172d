/*
 * Attack state in which the stone bird flies to a point altitudeAbovePlayer above its target and
 * lets go of its stone once above it. On the host it runs the cooldown that gates CanDropStone and
 * retargets to the closest player each update. It falls back to the circling state when the target
 * is gone, deep in water, or no stone is carried. DropStone spawns the falling stone, hides the
 * held model, starts the cooldown and tells other peers; the death state also calls it. HasStone
 * is read from whether the held stone model is active, so that model doubles as the stone's state.
 */
using FMODUnity;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AI_State_StoneBird_DropStone : AI_State
{
    [SerializeField] public float altitudeAbovePlayer = 15f;

    [SerializeField] private AI_State_CirculateSpawn_Air_StoneBird circulateState;
    [SerializeField] private float dropDistanceFromPlayer = 0.5f;
    [SerializeField] private AI_Movement movement;
    [SerializeField] private Transform stoneModel;
    [SerializeField] private StoneDrop stoneDropPrefab;

    [SerializeField] private float dropForce = 100f;
    [SerializeField] private float dropStoneCooldown = 10f;
    /// <summary>
    /// Seconds left before another drop is allowed. It counts down in Update on the host and is
    /// clamped at 0, so CanDropStone turns true once it reaches zero.
    /// </summary>
    [SerializeField] private float dropStoneTimer;

    public bool HasStone { get { return stoneModel.gameObject.activeInHierarchy; } }
    public bool CanDropStone { get { return dropStoneTimer <= 0f; } }
    public float AltitudeAbovePlayer { get { return altitudeAbovePlayer; } }
    public float DropStoneTimer { get { return dropStoneTimer; } set { dropStoneTimer = value; } }

    private AI_StateMachine_StoneBird stateMachineStoneBird;
    private Vector3 targetPoint;

    protected override void Awake()
    {
        base.Awake();

        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    private void OnDrawGizmos()
    {
        if (active)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(targetPoint, 0.5f);
            Gizmos.DrawLine(stateMachine.transform.position, targetPoint);
        }
    }

    private void Update()
    {
        if (!Raft_Network.IsHost)
            return;

        // Runs every frame whether or not this state is current, so the cooldown expires while the
        // bird circles.
        if (dropStoneTimer > 0f)
        {
            dropStoneTimer -= Time.deltaTime;
            if (dropStoneTimer < 0f)
                dropStoneTimer = 0f;
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (!Raft_Network.IsHost)
            return;

        // Checked before retargeting, so a lost or underwater target sends the bird back to
        // circling even if another player is nearby.
        if (!HasValidTarget() || !HasStone)
        {
            stateMachine.ChangeState(circulateState);
            return;
        }


        // The closest player can differ from the target set when the attack began, so the bird
        // switches to whoever is closest each frame. A null result keeps the old target.
        Network_Player possibleTarget = Helper.ClosestPlayerToPoint(stateMachine.transform.position, false);
        
        if(possibleTarget != null && possibleTarget != stateMachineStoneBird.target)
            stateMachineStoneBird.target = possibleTarget;


        targetPoint = stateMachineStoneBird.target.transform.position;
        targetPoint.y += altitudeAbovePlayer;
        movement.ChangeMovementSpeedTowards(movement.defaultMovementSpeed, 5f);
        movement.MoveLookObstruction_Translate(stateMachine.transform, targetPoint, movement.MovementSpeed, movement.RotationSpeed);

        float distV3 = Vector3.Distance(stateMachine.transform.position, targetPoint);
        // distV2 ignores height, so the drop triggers once the bird is horizontally close even if
        // it has not reached the altitude. E.g. with the bird at (0.3,10,0), the point at (0,15,0)
        // and a 0.5 reach: distV3 is about 5 and distV2 is 0.3, so it drops.
        float distV2 = Vector3.Distance(stateMachine.transform.position, new Vector3(targetPoint.x, stateMachine.transform.position.y, targetPoint.z));
        if (distV3 <= dropDistanceFromPlayer || distV2 <= dropDistanceFromPlayer)
        {
            // The stone spawns at the held model's height, directly over the target point, not at
            // the target altitude.
            DropStone(new Vector3(targetPoint.x, stoneModel.position.y, targetPoint.z));
            stateMachine.ChangeState(circulateState);
        }
    }

    public void DropStone(Vector3 dropPosition)
    {
        RuntimeManager.PlayOneShot(stateMachineStoneBird.eventRef_attack, stateMachine.transform.position);
        StoneDrop stoneDrop = Instantiate(stoneDropPrefab, dropPosition, Quaternion.identity);
        // An impulse of dropForce straight down starts the stone falling on top of gravity.
        stoneDrop.rigidBody.AddForce(Vector3.down * dropForce, ForceMode.Impulse);

        SetStoneModelState(false);
        stateMachineStoneBird.animController.SetBool("HasStone", false);

        // The spawn and hide steps above run on any peer that calls this. Only the host starts the
        // cooldown and sends the drop position to the other peers.
        if (Raft_Network.IsHost)
        {
            dropStoneTimer = dropStoneCooldown;

            Message_NetworkBehaviour_ID_Vector3 dropStoneMessage = new Message_NetworkBehaviour_ID_Vector3(Messages.StoneBird_DropStone, stateMachineStoneBird.networkBehaviour.Network.NetworkIDManager, stateMachineStoneBird.networkBehaviour.ObjectIndex, dropPosition);
            stateMachineStoneBird.networkBehaviour.Network.RPC(dropStoneMessage, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    public void SetStoneModelState(bool state)
    {
        stoneModel.gameObject.SetActiveSafe(state);
    }

    private bool HasValidTarget()
    {
        if (stateMachineStoneBird.target == null)
            return false;

        // A target in water below y -2 counts as out of reach.
        if (stateMachineStoneBird.target.PersonController.controllerType == ControllerType.Water && stateMachineStoneBird.target.transform.position.y <= -2f)
            return false;

        return true;
    }

    public override RGD_AI_State SaveState()
    {
        return new RGD_Stonebird_DropStone(this);
    }
}
