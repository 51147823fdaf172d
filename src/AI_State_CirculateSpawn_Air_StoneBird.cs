/*
 * Circling state for the stone bird that, on the host, orbits and watches for players until it can
 * attack. A target is picked when a living player comes within playerDistance on the horizontal
 * plane, or when the bird takes damage. It then hands over to the drop-stone state if a stone is
 * carried, or to the landing state to fetch one. Either switch happens only once the drop cooldown
 * has run out.
 */
using UnityEngine;

public class AI_State_CirculateSpawn_Air_StoneBird : AI_State_CirculateSpawn_Air
{
    [SerializeField] private AI_State_AirLand landState;
    [SerializeField] private AI_State_StoneBird_DropStone dropStoneState;

    private AI_StateMachine_StoneBird statemachineStoneBird;

    protected override void Awake()
    {
        base.Awake();

        // Assumes the owning machine is AI_StateMachine_StoneBird; the Start subscription and
        // every check below dereference this field.
        statemachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }
    protected override void Start()
    {
        base.Start();

        statemachineStoneBird.networkBehaviour.networkEntity.OnDamageTakenEvent += OnDamageTaken;
    }

    public override void UpdateState()
    {
        if (!Raft_Network.IsHost)
            return;

        Circulate();

        if (PlayerIsWithinRange())
            SwitchToDroppingStone();
    }

    protected override bool PlayerIsWithinRange()
    {
        if(GameModeValueManager.GetCurrentGameModeValue().stonebirdVariables.isTame)
            return false;

        if (users != null)
        {
            foreach (Network_Player player in users.Values)
            {
                if (player == null)
                    continue;

                if (player.PlayerScript.IsDead)
                    continue;

                // The player's y is replaced by the bird's so only horizontal distance counts. A
                // bird 20 units above a player who is 3 units away sideways measures 3.
                Vector3 stonebirdFeet = statemachineStoneBird.transform.position;
                Vector3 playerFeet = player.transform.position;
                playerFeet.y = stonebirdFeet.y;

                if (Vector3.Distance(stonebirdFeet, playerFeet) <= playerDistance)
                {
                    // The first qualifying player in dictionary order becomes the target, not the
                    // nearest one.
                    statemachineStoneBird.target = player;
                    return true;
                }
            }
        }

        return false;
    }

    private void SwitchToDroppingStone()
    {
        // While the cooldown timer is above zero nothing changes, so the bird keeps circling.
        if (!statemachineStoneBird.dropStoneState.CanDropStone)
            return;

        if (statemachineStoneBird.dropStoneState.HasStone)
            stateMachine.ChangeState(dropStoneState);
        else //Has no stone, go towards ground
        {
            // Landing starts only when a land position was found; otherwise the bird keeps
            // circling and tries again on a later check.
            if (landState.SetRandomLandPosition())
                stateMachine.ChangeState(landState);
        }
    }

    private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        if (statemachineStoneBird.networkBehaviour.networkEntity.IsDead)
            return;

        // On each hit the target is replaced by the player closest to the bird. This can be null,
        // and a null target skips the attack.
        Network_Player newTargetToHunt = Helper.ClosestPlayerToPoint(statemachineStoneBird.transform.position, false);

        if (statemachineStoneBird.target == null || statemachineStoneBird.target != newTargetToHunt)
            statemachineStoneBird.target = newTargetToHunt;
        

        if (statemachineStoneBird.target != null)
            SwitchToDroppingStone();
    }
}
