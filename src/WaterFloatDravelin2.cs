/*
 * Keeps an object floating on a water surface by sampling the water each LateUpdate and lerping
 * the transform toward the sampled point. Start finds the shared static water reference and begins
 * a WaterSample at the spawn point. LateUpdate restarts sampling after jumps of more than 5 units
 * and then calls SetToSurface, which records the sampled point in previousPosition. Update
 * separately smooths previousPosition.y into smoothedYPosition, which PrevYPos exposes. OnEnable
 * can mark the object as spawned inside or below an oxygen subregion, which stops the surface lerp
 * when floatTowardsSurfaceInOxygenRegion is off.
 */
using UnityEngine;
using UltimateWater;
using System;

public class WaterFloatDravelin2 : MonoBehaviour
{
    public enum DisplacementMode { Height, Displacement }

    [SerializeField]
    protected DisplacementMode _DisplacementMode = DisplacementMode.Height;

    [SerializeField, Range(0.04f, 1.0f)]
    protected float waterPrecision = 0.2f;

    public float lerpSpeed = 10;
    [SerializeField] private bool floatTowardsSurfaceInOxygenRegion = true;

    public float surfaceOffset = 0.0f;

    public bool setToSurface = true;
    private bool spawnedInOrUnderOxygenRegion;

    /// <summary>
    /// Rate factor for Update's smoothing: each frame the smoothed height moves deltaTime*3 of the
    /// way toward previousPosition.y, e.g. 0.05 of the gap at 60 fps.
    /// </summary>
    private float waterInterpolationDelta = 3.0f;

    /// <summary>
    /// Static, so once found, one water reference is shared by every floater.
    /// </summary>
    protected static Water water;
    protected Vector3 initialPosition;
    protected Vector3 previousPosition;
    /// <summary>
    ///  The reported prev position from the last LateUpdate call. Use this value not to fluctuate height during Update calls
    /// </summary>
    public float PrevYPos {
        get {
            if (Cheat.UseOldWater)
                return previousPosition.y;
            // Before the first Update there is no smoothed value, so one surface sample and one
            // smoothing step are forced here to give a usable height.
            if (smoothedYPosition == null) {
                SetToSurface();
                Update();
            }
            return (float)smoothedYPosition;
        }
    }

    /// <summary>
    ///  This is the position of the floater. Reported position may fluctuate
    /// </summary>
    public float UnSmoothedPrevYPos => previousPosition.y;

    protected UltimateWater.WaterSample sample;

    /// <summary>
    /// Both stay null until the first Update; lastYPosition carries the smoothed value from one
    /// frame to the next.
    /// </summary>
    private float? lastYPosition = null, smoothedYPosition = null;
    private bool hitWaterLast = false;

    protected virtual void Awake() { }
    /// <summary>
    /// Sets up references to the water and starts sampling it
    /// </summary>
    protected virtual void Start() {
        // The menu scene searches the scene for the water; otherwise, or if that finds nothing,
        // the game manager's water is used when a game manager exists.
        if (Raft_Network.InMenuScene) {
            water = FindObjectOfType<Water>();
        }
        if (water == null && SingletonGeneric<GameManager>.Singleton != null) {
            water = SingletonGeneric<GameManager>.Singleton.water;
        }
        if (water == null) {
            Debug.Log($"{gameObject.name} has no water reference at Start");
            // With no water, no sample is created here; LateUpdate later creates one from whatever
            // water reference is set by then.
            return;
        }

        initialPosition = transform.position;
        previousPosition = initialPosition;

        // The local DisplacementMode is cast to the water sample's mode by value, so the two enums
        // must keep matching underlying values.
        sample = new WaterSample(water, (WaterSample.DisplacementMode)_DisplacementMode, waterPrecision);
        sample.Start(transform.position);
    }

    /// <summary>
    /// Stops sampling while disabled; OnEnable restarts it at the current position.
    /// </summary>
    void OnDisable() {
        if (sample != null)
            sample.Stop();
    }

    protected virtual void OnEnable() {
        if (sample != null) {
            sample.Start(transform.position);
            initialPosition = previousPosition = transform.position;
        }
        // The oxygen-region scan only matters when floating toward the surface in such regions is
        // switched off.
        if (floatTowardsSurfaceInOxygenRegion)
            return;
        var regions = RegionManager.GetRegionsFromPosition(transform.position);

        //Regions
        if(regions != null) {
            foreach (Region region in regions) {
                if (region == null)
                    continue;
                if (region.subregions != null) {
                    //Subregions
                    foreach (Subregion subregion in region.subregions) {

                        if (subregion == null)
                            continue;
                        var topCenterOfArea = subregion.regionArea.GetTopCenterOfArea();

                        // A subregion is skipped when the object is at or above its top center, or
                        // when the normalized distance to the point at the object's x and z and
                        // the area's center height is zero or less.
                        if (transform.position.y >= topCenterOfArea.y ||
                            subregion.regionArea.GetNormalizedDistanceToPoint(new Vector3(transform.position.x, subregion.regionArea.GetCenterOfArea().y, transform.position.z)) <= 0f) {
                            continue;
                        }
                        // The first subregion that qualifies ends both loops.
                        spawnedInOrUnderOxygenRegion = true;
                        break;
                    }
                }

                if (spawnedInOrUnderOxygenRegion)
                    break;
            }
        }
        
    }

    void Update()
    {
        // On the first frame the smoothing is seeded with the current surface height, so it starts
        // without a jump.
        if (lastYPosition == null)
            lastYPosition = previousPosition.y;
        smoothedYPosition = Mathf.Lerp((float)lastYPosition, previousPosition.y, Time.deltaTime * waterInterpolationDelta);
        lastYPosition = (float)smoothedYPosition;
    }
    protected virtual void LateUpdate()
    {
        if (sample == null) {
            sample = new WaterSample(water, (WaterSample.DisplacementMode)_DisplacementMode, waterPrecision);
        }
        // A move of more than 5 units restarts the sample at the new spot, so the surface is not
        // lerped toward from the old sampling point.
        if (Vector3.Distance(previousPosition, transform.position) > 5)
        {
            if (sample != null)
            {
                sample.Stop();
                sample.Start(transform.position);
            }
            initialPosition = previousPosition = transform.position;
        }
        SetToSurface();
    }

    protected virtual void SetToSurface()
    {
        if (sample != null)
        {
            // Shifts the sampling point by how far the transform moved since the last sample, so
            // it follows outside movement; right after a restart both positions are equal and
            // nothing shifts.
            initialPosition += transform.position - previousPosition;
            // Reads the displaced surface point at that x and z, forcing the computation to finish
            // now.
            Vector3 newPosition = sample.GetAndReset(initialPosition.x, initialPosition.z, WaterSample.ComputationsMode.ForceCompletion);
            newPosition.y += surfaceOffset;

            if (setToSurface)
            {
                Vector3 currentPos = transform.position;

                // horizontal movement
                if (_DisplacementMode == DisplacementMode.Height)
                {
                    // In Height mode only y comes from the water, and x and z stay where the
                    // transform has them.
                    newPosition.x = currentPos.x;
                    newPosition.z = currentPos.z;
                }

                // apply movement
                if (floatTowardsSurfaceInOxygenRegion || !spawnedInOrUnderOxygenRegion)
                    transform.position = Vector3.Lerp(transform.position, newPosition, Time.deltaTime * lerpSpeed);
            }

            // previousPosition is updated even when setToSurface is off or the lerp is held back,
            // so PrevYPos still tracks the water height.
            previousPosition = newPosition;
        }
    }

    /// <summary>
    /// Creates the sample if it is missing and restarts it at the current position, dropping the
    /// old sampling offset.
    /// </summary>
    protected void ResetFloating() {
        if (sample == null) {
            sample = new WaterSample(water, (WaterSample.DisplacementMode)_DisplacementMode, waterPrecision);
        }
        if (sample != null) {
            sample.Start(transform.position);
            initialPosition = previousPosition = transform.position;
        }
    }

}
