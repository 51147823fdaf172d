/*
 * Leads a domestic animal to a fully grown plant of the item its eat state wants, then hands that
 * plant to the eat state. The host searches on entry and again every originFoodCheckCooldown
 * seconds. The search finds nearby crop plots, prefers plots with a clear line to the animal, and
 * sorts each group by distance. It takes the first matching ripe plant that is low enough to
 * reach. Each frame the animal walks straight at the food, or along its own facing when that line
 * is blocked. It falls back to the walk state when no food is found or it is no longer on raft
 * ground.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AI_State_Domestic_Hungry : AI_State
{
    [SerializeField] private float minDistanceToEat = 2f;
    [SerializeField] private float originFoodCheckCooldown = 1f;
    [SerializeField] private float foodCheckDistance = 5f;
    [SerializeField] private float reEnterStateCooldown = 6f;


    [SerializeField] private AI_State_Domestic_Eat eatState = null;
    [SerializeField] private AI_State_Domestic_Walk defaultNoFoodStrafeState;
    [SerializeField] private LayerMask foodObstructionLayer = new LayerMask();

    /// <summary>
    /// Start point of the obstruction line in MoveTowardsFood, so it must be assigned.
    /// </summary>
    public Transform lineCastTransform;

    private AI_StateMachine_Domestic stateMachine_Domestic;

    private Plant targetFood = null;
    /// <summary>
    /// Null whenever no food is targeted. Both UpdateState and IsFoodInRange check this before use.
    /// </summary>
    public Transform TargetPoint => targetFood != null ? targetFood.transform : null;


    private float foodCheckCooldown;


    protected override void Awake()
    {
        base.Awake();
        stateMachine_Domestic = this.stateMachine as AI_StateMachine_Domestic;
    }

    public override void EnterState()
    {
        base.EnterState();

        if (Raft_Network.IsHost && stateMachine_Domestic != null)
        {
            // Set before the food search, so the cooldown is recorded even when no food is found
            // and the state leaves at once.
            stateMachine_Domestic.networkBehaviourDomestic.CooldownToHungerState = reEnterStateCooldown;
            CheckForViableFood();
        }

        // Runs on every peer, not only the host, so clients share the same movement type.
        stateMachine.movement.SetMovementType(MovementType.CharacterController);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (Raft_Network.IsHost)
        {
            // Counts down to the next search. CheckForViableFood resets it, and the target may
            // switch to a closer plant on each search.
            foodCheckCooldown -= Time.deltaTime;
            if (foodCheckCooldown <= 0)
            {
                CheckForViableFood();
            }

            var target = TargetPoint;
            // Leaving raft ground ends the hunt even when food exists.
            if (target == null || stateMachine.movement.hasRaftGroundUnderneath == false)
            {
                stateMachine_Domestic.ChangeState(defaultNoFoodStrafeState);
                return;
            }

            MoveTowardsFood(target);

            // Checked after moving, so the switch to eating uses this frame's position.
            if (IsFoodInRange())
            {
                // Set before ChangeState so that the eat state already has its plant when it is
                // entered.
                eatState.plantToEat = targetFood;
                stateMachine_Domestic.ChangeState(eatState);
            }
        }
    }

    private void CheckForViableFood()
    {
        targetFood = GetNearbyGrassPlant();
        foodCheckCooldown = originFoodCheckCooldown;
    }

    private Plant GetNearbyGrassPlant()
    {
        // Trigger colliders are included, so crop plots are found even if they only have trigger
        // colliders.
        Collider[] foundColliders = Physics.OverlapSphere(stateMachine_Domestic.transform.position, foodCheckDistance, (int)LayerMasks.MASK_Item, QueryTriggerInteraction.Collide);
        if (foundColliders.Length == 0)
        {
            return null;
        }
        List<Cropplot> foundCropplotInRange = new List<Cropplot>();
        List<Cropplot> foundCropplotOutOfRange = new List<Cropplot>();
        for (int i = 0; i < foundColliders.Length; i++)
        {
            if (foundColliders[i].transform.CompareTag("Cropplot"))
            {
                Cropplot cropplot = foundColliders[i].GetComponent<Cropplot>();
                if (cropplot != null)
                {
                    // A plot whose line to the animal is blocked is kept as a fallback and
                    // searched only after every clear plot fails.
                    if (IsFoodWithinClearSight(cropplot.transform))
                    {
                        foundCropplotInRange.Add(cropplot);
                    } else 
                    {
                        foundCropplotOutOfRange.Add(cropplot);
                    }
                }
            }
        }

        foundCropplotInRange = foundCropplotInRange.OrderBy(x => Vector3.Distance(stateMachine_Domestic.transform.position, x.transform.position)).ToList();
        if (foundCropplotInRange.Count > 0)
        {
            for (int i = 0; i < foundCropplotInRange.Count; i++)
            {
                var tempPlant = FindGrassOnCropplot(foundCropplotInRange[i]);
                if (tempPlant != null)
                {
                    return tempPlant;
                }
            }
        }

        foundCropplotOutOfRange = foundCropplotOutOfRange.OrderBy(x => Vector3.Distance(stateMachine_Domestic.transform.position, x.transform.position)).ToList();
        if (foundCropplotOutOfRange.Count > 0)
        {
            for (int i = 0; i < foundCropplotOutOfRange.Count; i++)
            {
                var tempPlant = FindGrassOnCropplot(foundCropplotOutOfRange[i]);
                if (tempPlant != null)
                {
                    return tempPlant;
                }
            }
        }

        return null;
    }

    private void MoveTowardsFood(Transform target)
    {
        Vector3 lineCastDirection = (target.position - stateMachine.transform.position).normalized;
        // The line runs from half a unit above the food to lineCastTransform, testing only
        // foodObstructionLayer.
        if (Physics.Linecast(target.transform.position + (Vector3.up * 0.5f), lineCastTransform.position, foodObstructionLayer, QueryTriggerInteraction.Ignore))
        {
            Debug.DrawLine(target.transform.position + (Vector3.up * 0.5f), lineCastTransform.position, Color.red);
            // When the line is blocked, the animal moves along its model's facing with the
            // obstruction routine instead of straight at the food.
            stateMachine.movement.MoveLookObstruction_CharacterController(stateMachine.movement.model, stateMachine.movement.model.forward, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
        }
        else
        {
            Debug.DrawLine(target.transform.position + (Vector3.up * 0.5f), lineCastTransform.position, Color.green);
            stateMachine.movement.MoveDirection_CharacterController(lineCastDirection, stateMachine.movement.MovementSpeed);
        }
    }
    private Plant FindGrassOnCropplot(Cropplot cropplot)
    {
        var slots = cropplot.GetSlots();
        foreach (var slot in slots)
        {
            if (slot.plant != null)
            {
                // A plant counts as food only when its item's UniqueIndex matches the eat state's
                // itemToEat.
                if (slot.plant.item.UniqueIndex == eatState.itemToEat.UniqueIndex)
                {
                    if (slot.plant.FullyGrown())
                    {
                        if (IsFoodReachableY(slot.transform))
                        {
                            return slot.plant;
                        }
                    }
                }
            }
        }
        return null;
    }

    private bool IsFoodReachableY(Transform food)
    {
        // Food 1.21 or more units above the animal is treated as out of reach. For example, with
        // the animal at y 0, a plant at y 1.3 is rejected; plants below the animal always pass.
        if (food.transform.position.y - stateMachine_Domestic.transform.position.y >= 1.21f)
        {
            return false;
        }
        return true;
    }

    private bool IsFoodInRange()
    {
        var target = TargetPoint;
        if (target == null)
        {
            return false;
        }
        // Inclusive, so food exactly minDistanceToEat away counts as in range.
        if (Vector3.Distance(stateMachine_Domestic.transform.position, target.position) <= minDistanceToEat)
        {
            return true;
        } 
        return false;
    }
    private bool IsFoodWithinClearSight(Transform target)
    {
        if (Physics.Linecast(target.transform.position, stateMachine_Domestic.transform.position, foodObstructionLayer, QueryTriggerInteraction.Ignore))
        {
            return false;
        }
        return true;
    }
}
