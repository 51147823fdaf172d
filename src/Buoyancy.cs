/*
 * Tilts a pivot to follow the water surface sampled under five marker points at the raft's edges
 * and centre. When the linked bounds report a change, the markers are moved in X and Z to the new
 * edges, and the rotating pivot is recentred under the raft. Each frame, pitch and roll are
 * derived from the markers' heights and eased in, while the yaw is left unchanged. A second pivot
 * is detached during recentring so it keeps its world position.
 */
using UnityEngine;

public class Buoyancy : MonoBehaviour
{
    public float surfaceOffset = 0.4f;
    [SerializeField] private RaftBounds raftBounds;
    [SerializeField] private Transform lockedPivot;
    [SerializeField] private Transform rotatePivot;

    [SerializeField] private Transform pointL;
    [SerializeField] private Transform pointR;
    [SerializeField] private Transform pointT;
    [SerializeField] private Transform pointB;
    [SerializeField] private Transform pointC;
    [SerializeField] private float lerpSpeed = 3;

    public bool active = true;

    public float CenterPointY => pointC.position.y + surfaceOffset;
    /// <summary>
    /// Pitch and roll come from the marker heights. front runs back to front and right runs left to
    /// right, and their cross product is the surface normal: flat markers give front (0,0,1), right
    /// (1,0,0) and up (0,1,0). Yaw is replaced by the pivot's own, so only tilt is applied.
    /// Coincident or parallel markers make a zero vector that LookRotation cannot use, so zero is
    /// returned instead.
    /// </summary>
    public Vector3 BuoyancyRotation
    {
        get
        {
            Vector3 front = pointT.position - pointB.position;
            Vector3 right = pointR.position - pointL.position;
            Vector3 up = Vector3.Cross(front, right);

            if (front != Vector3.zero && up != Vector3.zero)
            {
                Quaternion rotation = Quaternion.LookRotation(front, up);
                Vector3 euler = rotation.eulerAngles;
                euler.y = rotatePivot.eulerAngles.y;

                return euler;
            }

            return Vector3.zero;
        }
    }

    private void Awake()
    {
        // Without bounds the handler is never subscribed, so the markers and pivot keep their
        // scene positions.
        if (!raftBounds)
        {
            Debug.Log("There is no bounds attached to buoyancy script, buoyancy will not work correctly");
            return;
        }

        raftBounds.OnBoundsUpdate += OnBoundsUpdate;
    }
    private void OnDestroy()
    {
        if (raftBounds)
            raftBounds.OnBoundsUpdate -= OnBoundsUpdate;
    }
    private void Update()
    {
        if (!GameModeValueManager.GetCurrentGameModeValue().raftSpecificVariables.usesBuoyancy)
            return;

        if (active)
        {
            Quaternion rotation = Quaternion.Euler(BuoyancyRotation);
            // The lerp factor is per frame: at 60 frames per second with lerpSpeed 3, the pivot
            // covers 5% of the remaining angle each frame.
            rotatePivot.rotation = Quaternion.Lerp(rotatePivot.rotation, rotation, Time.deltaTime * lerpSpeed);
        }
    }
    private void RefreshChildrenToHolderPosition()
    {
        if (rotatePivot && lockedPivot)
        {
            // Detaching first means moving rotatePivot does not carry lockedPivot along; only X
            // and Z move, and Y is kept.
            lockedPivot.SetParent(null);
            Vector3 position = rotatePivot.position;
            position.x = raftBounds.Center.x;
            position.z = raftBounds.Center.z;
            rotatePivot.position = position;
            lockedPivot.SetParent(rotatePivot);
        }
    }
    private void SetBuoyancyPointPosition(Transform point, Vector3 newPos)
    {
        // Only X and Z come from the bounds; the marker's own height is kept.
        Vector3 pos = point.position;
        pos.x = newPos.x;
        pos.z = newPos.z;
        point.position = pos;
    }
    private void RefreshPointsToBounds()
    {
        SetBuoyancyPointPosition(pointL, raftBounds.Left);
        SetBuoyancyPointPosition(pointR, raftBounds.Right);
        SetBuoyancyPointPosition(pointT, raftBounds.Top);
        SetBuoyancyPointPosition(pointB, raftBounds.Bottom);
        SetBuoyancyPointPosition(pointC, raftBounds.Center);
    }

    private void OnBoundsUpdate()
    {
        RefreshPointsToBounds();
        RefreshChildrenToHolderPosition();
    }
}
