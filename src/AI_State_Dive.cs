/*
 * Picks a dive point on entry, then moves toward it on the host. After diveTime it switches to
 * timerReachedState, and once within reachPointDistance it switches to reachDivePointState; the
 * timer wins if both apply. Default mode casts down first, then toward a local offset.
 * RayAngleCheck scans directions around a downward-tilted circle for the first one that is clear.
 */
#nullable disable
using UnityEngine;

public class AI_State_Dive : AI_State
{
    [SerializeField] MovementType movementType;
    [SerializeField] EscapeMode escapeMode;
    [SerializeField] LayerMask obstructionMask;
    [SerializeField] Transform rayStart;
    /// <summary>
    /// When left at infinity, RayAngleCheck uses localDiveOffset.magnitude as the distance to
    /// travel.
    /// </summary>
    [SerializeField] float rayDistance = Mathf.Infinity;
    /// <summary>
    /// The step is 360 / numberOfChecks. With 0, float division gives infinity, the loop is skipped
    /// and the fallback point is used.
    /// </summary>
    [SerializeField] private int numberOfChecks = 1; // How many radial checks to perform.
    //Default Escape mode Values
    [SerializeField] Vector3 localDiveOffset;

    //Ray angle check values
    [Range(0f, 1f)]
    [SerializeField] float downwardAngle = 0.3f; // 0 = horizontal, higher values point further down

    [SerializeField] AI_State timerReachedState;
    [SerializeField] float diveTime;

    [SerializeField] AI_State reachDivePointState;
    [SerializeField] float reachPointDistance = 1;

    Vector3 targetPoint;
    float diveTimer;

    enum EscapeMode
    {
        Default,
        RayAngleCheck,
    }


    public override void EnterState()
    {
        base.EnterState();

        diveTimer = 0;
        //Create dive Point
        CalculateNewDivePoint();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if(Raft_Network.IsHost)
        {
            //Dive towards point
            switch (movementType)
            {
                case MovementType.GoldenRule:
                    stateMachine.movement.GoldenRuleMovement(targetPoint, stateMachine.rigid, stateMachine.movement.MovementSpeed);
                    break;
                case MovementType.Translate_Simple:
                    stateMachine.movement.MoveLook_Translate(stateMachine.transform, targetPoint, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
                    break;
                default:
                    break;
            }

            //Change State Based on timer
            if (timerReachedState != null)
            {
                diveTimer += Time.deltaTime;
                if (diveTimer >= diveTime)
                {
                    stateMachine.ChangeState(timerReachedState);
                    // Returning here keeps a second ChangeState from running in the same frame.
                    return;
                }
            }

            //Change State if point is reached
            if(reachDivePointState != null)
            {
                float distanceToPoint = Vector3.Distance(stateMachine.transform.position, targetPoint);
                if (distanceToPoint < reachPointDistance)
                {
                    stateMachine.ChangeState(reachDivePointState);
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Drawn only in play mode while the state is active, when targetPoint is meaningful.
        if(active && Application.isPlaying)
        {
            //Draws the ray and a sphere at the position the dive point is.
            Gizmos.DrawLine(transform.position, targetPoint);
            Gizmos.DrawSphere(targetPoint, 0.2f);
        }
    }

    public override void OnWorldShift(Vector3 shift)
    {      
        base.OnWorldShift(shift);
        targetPoint -= shift;
    }

    bool IsDefault()
    {
        return escapeMode == EscapeMode.Default;
    }

    bool IsRayAngle()
    {
        return escapeMode == EscapeMode.RayAngleCheck;
    }

    void CalculateNewDivePoint()
    {
        if (rayStart == null)
        {
            // Falls back to the state machine's transform when no ray origin is assigned.
            rayStart = stateMachine.transform;
        }

        RaycastHit hit;
        Vector3 forward = rayStart.forward;
        Vector3 right = rayStart.right;

        //Setup Hit direction
        forward.y = 0f;
        right.y = 0f;


        //Handle Different modes
        switch (escapeMode)
        {
            case EscapeMode.Default:
                //Default has 3 cases.

                //First case, have the shark look down.
                if (Physics.Raycast(rayStart.position, Vector3.down, out hit, rayDistance, obstructionMask))
                {
                    targetPoint = hit.point;
                    Debug.DrawLine(rayStart.position, hit.point, Color.yellow, 5);
                }
                else
                {
                    //If case 1 does not return a hit point try over here.

                    //Second Case,
                    targetPoint = rayStart.position +
                                 forward * localDiveOffset.z +
                                 right * localDiveOffset.x +
                                 Vector3.up * localDiveOffset.y;
                    // An obstacle on the way to the offset point moves the target onto the hit
                    // surface. With no hit, the offset point itself is used.
                    if (Physics.Raycast(rayStart.position, targetPoint - rayStart.position, out hit, rayDistance, obstructionMask))
                    {
                        targetPoint = hit.point;
                        Debug.DrawLine(rayStart.position, targetPoint, Color.red, 5);
                    }
                    else
                    {
                        //Third Case
                        Debug.DrawLine(rayStart.position, targetPoint, Color.green, 5);
                    }
                }
                break;

            case EscapeMode.RayAngleCheck:
                //RayAngleCheck gives a more accurat value of where the shark can move to. I would recomend using this.
                float angleStep = 360f / numberOfChecks;
                RaycastHit safeHit;
                float travelDistance = float.IsInfinity(rayDistance) ? localDiveOffset.magnitude : rayDistance;

                for (int i = 0; i < numberOfChecks; i++)
                {
                    float angle = i * angleStep;
                    Vector3 dir = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), -downwardAngle, Mathf.Sin(angle * Mathf.Deg2Rad));
                    if (!Physics.Raycast(rayStart.position, dir.normalized, out safeHit, rayDistance, obstructionMask))
                    {
                        targetPoint = rayStart.position + dir.normalized * travelDistance;
                        Debug.DrawRay(rayStart.position, dir.normalized * travelDistance, Color.green, 5f);
                        return;
                    }
                    else
                    {
                        Debug.DrawLine(rayStart.position, safeHit.point, Color.red, 5f);
                    }
                }

                // All rays were blocked, so the shark dives along flattened forward and down, each
                // scaled by travelDistance.
                targetPoint = rayStart.position + forward * travelDistance + new Vector3(0f, -downwardAngle, 0f) * travelDistance;
                Debug.DrawLine(rayStart.position, targetPoint, Color.yellow, 5f);
                break;
        }


    }


}
