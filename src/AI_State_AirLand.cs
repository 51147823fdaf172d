/*
 * Flies the AI to landPosition, sets it down there, then hands over to nextState. On the host,
 * UpdateState flies an obstruction-aware path at an eased speed until within startLandDistance. It
 * then moves straight to the point while turning level, snapping onto it within 0.1 units.
 * SetRandomLandPosition can pick that point by random downward raycasts, and landing and
 * fullyLanded, reset on each entry, report progress.
 */
using UnityEngine;

public class AI_State_AirLand : AI_State
{
    [HideInInspector]
    public Vector3 landPosition = Vector3.zero;

    [SerializeField]
    private AI_State nextState;

    [SerializeField]
    [Tooltip("Distance away from landpos to initiate landing")]
    private float startLandDistance = 3f;

    [SerializeField]
    private AI_Movement movement;

    [SerializeField]
    [Tooltip("Slow down when reaching land distance")]
    private bool breakWhenLanding;

    [SerializeField]
    private float breakSpeed = 3f;

    [SerializeField]
    private Interval_Float landPosDistance;

    [SerializeField]
    [Tooltip("1f is ground up and 0f is straight of a wall")]
    private float minValidAngle = 0.5f;

    [SerializeField]
    [Tooltip("How fast to rotate to horizon direction when landing")]
    private float landRotationSpeed = 3f;

    [SerializeField]
    private float landMovementSpeed = 25f;

    public System.Action OnStartLanding;
    public System.Action OnFinishedLanding;

    public bool landing;
    public bool fullyLanded;


    private void OnDrawGizmos()
    {
        if (active)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(landPosition, 0.5f);
            Gizmos.DrawLine(stateMachine.transform.position, landPosition);
        }
    }


    public override void EnterState()
    {
        base.EnterState();
        landing = false;
        fullyLanded = false;
    }


    public override void UpdateState()
    {
        base.UpdateState();
        if (!Raft_Network.IsHost)
        {
            return;
        }
        float distance = Vector3.Distance(stateMachine.transform.position, landPosition);
        bool flag = distance <= this.startLandDistance;
        // OnStartLanding fires only on the frame landing turns from false to true; since landing
        // is recomputed each frame, drifting back out and in again fires it again.
        if (flag && !landing && this.OnStartLanding != null)
        {
            this.OnStartLanding();
        }
        this.landing = flag;
        if (this.landing)
        {

            Vector3 vector = landPosition - stateMachine.transform.position;
            vector.y = 0f;
            this.movement.Move_Translate(stateMachine.transform, this.landPosition, this.movement.MovementSpeed);
            this.movement.LookDirection(stateMachine.transform, vector, this.landRotationSpeed);
            if (distance <= 0.1f)
            {
                this.fullyLanded = true;
                movement.SetMovementSpeed(0f, true);
                // Snaps the last gap; OnFinishedLanding is raised only after ChangeState has been
                // called.
                stateMachine.transform.position = this.landPosition;
                this.stateMachine.ChangeState(this.nextState);
                if (this.OnFinishedLanding != null)
                {
                    this.OnFinishedLanding();
                }
            }
            else
            {
                if (this.breakWhenLanding)
                {
                    // Eases speed toward 0.2 rather than 0, so the approach keeps moving until it
                    // is within 0.1 units.
                    this.movement.ChangeMovementSpeedTowards(0.2f, this.breakSpeed);
                }
            }
        }
        else
        {
            this.movement.ChangeMovementSpeedTowards(this.landMovementSpeed, 10f);
            this.movement.MoveLookObstruction_Translate(base.stateMachine.transform, this.landPosition, this.movement.MovementSpeed, this.movement.RotationSpeed);
        }
    }


    public virtual bool SetRandomLandPosition()
    {
        int i = 0;
        while (i < 200)
        {
            i++;

            // Only the horizontal part of the random offset is kept, so the drop point can end up
            // nearer than landPosDistance.minValue, which is why the hit is checked again below.
            // Example: radius 8 with unit vector (0.3, 0.9, 0.1) gives a horizontal offset of
            // about 2.5, which is rejected when minValue is 5.
            Vector3 sphere = stateMachine.transform.position + UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(this.landPosDistance.minValue + 1f, this.landPosDistance.maxValue);
            Vector3 vector = new Vector3(sphere.x, base.stateMachine.transform.position.y, sphere.z);

            RaycastHit raycastHit;
            if (Physics.Raycast(vector, Vector3.down, out raycastHit, 1000f, 
                this.movement.obstructionLayer, QueryTriggerInteraction.Ignore))
            {
                Debug.DrawRay(vector, Vector3.down * 1000f, Color.magenta, 5f);
                float num = Vector3.Distance(new Vector3(raycastHit.point.x, stateMachine.transform.position.y, raycastHit.point.z), 
                    stateMachine.transform.position);
                // Accepts hits higher than 1 in world space, more than minValue away horizontally,
                // and with normal.y at least minValidAngle, the cosine of the slope, so 0.5 allows
                // slopes up to 60 degrees.
                if (raycastHit.point.y > 1f && num > this.landPosDistance.minValue && raycastHit.normal.y >= this.minValidAngle)
                {
                    Vector3 direction = raycastHit.point - stateMachine.transform.position;
                    // The line-of-sight ray stops at 80% of the distance, so the surface holding
                    // the point is not hit at the end of the ray.
                    if (!Physics.Raycast(stateMachine.transform.position, direction.normalized, direction.magnitude * 0.8f,
                        this.movement.obstructionLayer))
                    {
                        Debug.DrawRay(stateMachine.transform.position, direction * 0.8f, Color.green, 5f);
                        this.landPosition = raycastHit.point;
                        return true;
                    }

                    Debug.DrawRay(stateMachine.transform.position, direction * 0.8f, Color.red, 5f);
                }
            }
        }

        // After 200 failed tries landPosition keeps its previous value.
        return false;
    }
}
