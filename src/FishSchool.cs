/*
 * Moves a wind zone transform toward random target points inside a sphere around this object,
 * while a particle system draws the fish. Awake picks one mesh and material pair at random for the
 * particle renderer. OnEnable waits two seconds before LateEnable places the wind zone, picks the
 * first interval and restarts the particles; until then Update does nothing. After that Update
 * picks a new target whenever the timer passes the current interval and eases the wind zone toward
 * it each frame. Disabling clears the initialized flag, so each new enable starts over.
 */
using UnityEngine;

/// <summary>
/// This component requires a wind zone that controls the flock movement. 
/// This wind zone is in charge of multiplay colliding with other boid particle systems for imitating
/// boid behaviours for flocking.
/// This script controls which direction the flocks are swimming into
/// And updates the wind zone accordingly
/// </summary>
public class FishSchool : MonoBehaviour
{
    [System.Serializable]
    public class FishCon
    {
        public Mesh mesh;
        public Material material;
    }
    [SerializeField] private float radius = 1;
    [SerializeField] private float movementSpeed = 1;
    [SerializeField] private float clampedYPos = -1f;
    [SerializeField] private Transform windzone;
    [SerializeField] private Interval_Float newPositionInterval;
    [SerializeField] private ParticleSystem particleParent;
    [SerializeField] private FishCon[] fishCons;
    [SerializeField] bool clampY;

    private float timer;
    private float currentInterval;
    private Vector3 targetPosition;

    /// <summary>
    /// Center gets the same Y cap as the targets: with clampY on, the object at y = 2 and
    /// clampedYPos at -1, Center and every target sit at y = -1 or below.
    /// </summary>
    public Vector3 Center { get { var pos = transform.position; Clamp(ref pos); return pos; } }

    private bool initialized;

    private void Awake()
    {
        if(fishCons != null && fishCons.Length > 0)
        {
            ParticleSystemRenderer renderer = particleParent.GetComponent<ParticleSystemRenderer>();

            if(renderer != null)
            {
                FishCon con = fishCons[Random.Range(0, fishCons.Length)];
                renderer.mesh = con.mesh;
                renderer.sharedMaterial = con.material;
            }
        }
    }

    private void OnEnable()
    {
        Invoke(nameof(LateEnable), 2);
       
    }

    void LateEnable()
    {
        initialized = true;

        targetPosition = GetNewPosition();

        windzone.transform.position = targetPosition;

        currentInterval = newPositionInterval.GetRandomValue();

        timer = 0;

        if (particleParent != null)
        {

            particleParent.Stop();
            particleParent.Play();
        }
    }

    private void OnDisable()
    {
        initialized = false;
    }

    void Update()
    {
        if (!initialized)
            return;

        timer += Time.deltaTime;

        if(timer >= currentInterval)
        {
            timer = 0;
            currentInterval = newPositionInterval.GetRandomValue();
            targetPosition = GetNewPosition();
        }

        // Lerp by Time.deltaTime * movementSpeed closes that fraction of the remaining gap each
        // frame, about 1.7% at 60 fps and speed 1, so the zone slows as it nears the target.
        windzone.position = Vector3.Lerp(windzone.position, targetPosition, Time.deltaTime * movementSpeed);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(Center, radius);

        if (Application.isPlaying)
        {
            
            Gizmos.DrawLine(Center, targetPosition);
        }
    }

    /// <summary>
    /// Generates a position, store this if you want to tweak like add an offset
    /// </summary>
    Vector3 GetNewPosition()
    {
        // A point in the unit sphere scaled by a random 0.1 to radius lies within radius of Center
        // and is biased toward it.
        var pos = Center + (Random.insideUnitSphere * Random.Range(0.1f, radius));

        Clamp(ref pos);

        return pos;
    }

    void Clamp(ref Vector3 pos)
    {
        // Caps Y only from above; points below clampedYPos are left as they are.
        if (clampY)
        {
            if (pos.y > clampedYPos)
                pos.y = clampedYPos;
        }

    }
}
