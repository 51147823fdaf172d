/*
 * Controls a thrown projectile. Initialize applies the launch force and a random spin, can
 * schedule self-destruction and registers a network pickup. Every frame it updates a flight sound
 * and, if enabled, handles entering and sinking in water. Collisions carry any network entity that
 * was hit on to the owning ThrowableComponent, and HandleCollision freezes the object once at the
 * hit point, enables pickup and raises OnCollision. Below the water line the object drags and
 * sinks, raises OnHitWater if it came from above, and after one second becomes kinematic.
 * OnDestroy unregisters it from the component and from the network IDs.
 */
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Throwable_Object : MonoBehaviour
{
    public System.Action<Vector3, ParentType> OnCollision;
    public System.Action OnHitWater;
    public uint throwableIndex;
    
    [SerializeField] private Rigidbody body;
    [SerializeField] private Collider physicsCollider;
    [SerializeField] bool disablePhysicsColliderOnCollision = true;
    [SerializeField] bool disableRigidBodyOnCollision = true;

    [SerializeField] bool rotateBodyWithVelocity = true;
    [SerializeField] bool moveBodyWithTranslation = true;
    public bool hasLifeTime = false;
    public float lifeTime = 1f;
    
    public bool usePickup = false;
    public PickupItem_Networked pickupItem;
    public Collider pickupCollider;
    
    public bool useWaterCollision = false;
    [SerializeField] private WaterFloatDravelin2 waterFloat;
    [SerializeField] protected float waterDrag = 10f;
    [SerializeField] private ParticleSystem underWaterParticles;
    [EventRef][SerializeField] private string eventRef_hitWaterSound;
    private IEnumerator lateWaterCoroutine;
    /// <summary>
    /// Set once the object is seen above water, so objects that start below the surface never raise
    /// a water hit.
    /// </summary>
    private bool hasBeenOverWater = false;
    /// <summary>
    /// Also read by HandleCollision to mute the impact sound under water.
    /// </summary>
    protected bool underWater = false;
    /// <summary>
    /// Set by LaterWaterHit; after that, water handling only moves the object downward.
    /// </summary>
    private bool sink = false;

    public bool usesHitBoxOnClient = false;
    [SerializeField][EventRef] private string eventRef_hitSound;

    [SerializeField] private StudioEventEmitter eventEmitter_projectileFly;
    [SerializeField] private Interval_Float flyVelocityInterval;
    [SerializeField] private float flyVelocityMagnifier = 1;

    protected ThrowableComponent throwableComponent;
    float defaultDrag;

    /// <summary>
    /// Makes HandleCollision run only once, and stops water handling once a hit has frozen the
    /// body.
    /// </summary>
    protected bool hitSomething = false;
    
    /// <summary>
    /// A false colliderEnabled is replaced by usesHitBoxOnClient. defaultDrag is read before any
    /// water drag is applied so it can be restored above water. The spin is random between 0 and 5
    /// rad/s on each axis.
    /// </summary>
    public virtual void Initialize(ThrowableComponent throwableComponent,uint throwableIndex, uint throwablePickupIndex, Vector3 force, bool colliderEnabled)
    {
        if (!colliderEnabled)
        {
            colliderEnabled = usesHitBoxOnClient;
        }

        this.throwableComponent = throwableComponent;
        this.throwableIndex = throwableIndex;

        physicsCollider.enabled = colliderEnabled;
        defaultDrag = body.drag;

        body.AddForce(force);
        body.angularVelocity = new Vector3(UnityEngine.Random.Range(0f,5f), UnityEngine.Random.Range(0f,5f), UnityEngine.Random.Range(0f,5f));

        if (hasLifeTime)
        {
            Destroy(gameObject, lifeTime);
        }

        if (usePickup)
        {
            // The pickup collider stays off during flight and is turned on by a hit or once the
            // object has settled in water.
            pickupCollider.enabled = false;
            pickupItem.ObjectIndex = throwablePickupIndex;
            // Registered under the given index; OnDestroy removes it again.
            NetworkIDManager.AddNetworkID(pickupItem);
        }
    }

    protected virtual void Update()
    {
        HandleVelocitySound();

        if (useWaterCollision)
        {
            HandleWaterBehaviour();
        }
    }

    private void OnDestroy()
    {
        if(throwableComponent != null)
        {
            throwableComponent.RemoveThrownObject(this);
        }
        if (usePickup)
        {
            NetworkIDManager.RemoveNetworkID(pickupItem);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // When nothing with a redirect was hit, the entity passed on stays null.
        Network_Entity_Redirect redirect = collision.collider.gameObject.GetComponentInParent<Network_Entity_Redirect>();
        Network_Entity entity = null;

        if (redirect != null)
        {
            entity = redirect.entity;

            if (entity == null) // this is for colliders shared with redirects and children, not optimal
            {
                entity = collision.collider.gameObject.GetComponentInParent<Network_Entity>();
            }
        }

        OnCollisionEvent(collision, entity);
    }

    /// <summary>
    /// Subclasses extend this. The base only forwards when Initialize has set the component.
    /// </summary>
    protected virtual void OnCollisionEvent(Collision collision, Network_Entity entity)
    {
        if (throwableComponent != null)
        {
            throwableComponent.OnThrowableCollision(this, collision, entity);
        }
    }

    /// <summary>
    /// Places the object at the given position instead of relying on local physics. In Unity,
    /// kinematic bodies only support speculative continuous detection, so the mode is switched
    /// before isKinematic is set.
    /// </summary>
    public virtual void HandleCollision(Vector3 collisionPosition, Vector3 normal, ParentType parentType, Network_Entity entity)
    {
        if (hitSomething)
        {
            return;
        }
        hitSomething = true;
        if (disableRigidBodyOnCollision)
        {
            body.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            body.isKinematic = true;
        }
        
        transform.position = collisionPosition;

        if (disablePhysicsColliderOnCollision)
        {
            physicsCollider.enabled = false;
        }

        if (usePickup && pickupCollider != null)
        {
            pickupCollider.enabled = true;
        }

        if (useWaterCollision && underWaterParticles != null)
        {
            underWaterParticles.StopSafe();
        }

        // The impact sound only plays above water.
        if (!underWater)
        {
            RuntimeManager.PlayOneShotSafe(eventRef_hitSound, collisionPosition);
        }

        OnCollision?.Invoke(collisionPosition, parentType);
    }

    /// <summary>
    /// Mirrors the velocity about the normalized normal. For example, (3,-4,0) against the normal
    /// (0,2,0) becomes (3,4,0).
    /// </summary>
    public void ReflectVelocity(Vector3 normalLenght)
    {
        body.velocity = Vector3.Reflect(body.velocity, normalLenght.normalized);
    }

    /// <summary>
    /// Lets subclasses raise the water-hit event.
    /// </summary>
    protected virtual void CallOnHitWater()
    {
        OnHitWater?.Invoke();
    }

    /// <summary>
    /// The parameter is zero while the body is kinematic or has no gravity. Otherwise it is speed
    /// times the magnifier, clamped to the interval: speed 20 with magnifier 1 and interval 0–15
    /// gives 15.
    /// </summary>
    private void HandleVelocitySound()
    {
        if (eventEmitter_projectileFly != null)
        {
            if (!body.useGravity || body.isKinematic)
            {
                eventEmitter_projectileFly.SetParameter("velocity", 0);
                return;
            }

            if (body.useGravity)
            {
                eventEmitter_projectileFly.SetParameter("velocity", Mathf.Clamp(body.velocity.magnitude * flyVelocityMagnifier, flyVelocityInterval.minValue, flyVelocityInterval.maxValue));
            }
        }
    }

    private void HandleWaterBehaviour()
    {
        // A body frozen by a hit stays where it landed.
        if (disableRigidBodyOnCollision && hitSomething)
        {
            return;
        }

        // HANDLING WATER FOR THIS PROJECTILE
        if (sink)
        {
            SinkInWater();
            return;
        }

        // Water state only updates while the body is moving and not kinematic.
        if (body.velocity != Vector3.zero && !body.isKinematic)
        {
            underWater = transform.position.y <= waterFloat.PrevYPos;

            if (underWater)
            {
                body.drag = waterDrag;
                if (moveBodyWithTranslation)
                    body.useGravity = false;

                SinkInWater();

                // Starts once per water entry. Leaving the water cancels it, so the object must
                // stay under for a full second before it settles.
                if (lateWaterCoroutine == null)
                {
                    lateWaterCoroutine = LaterWaterHit();
                    StartCoroutine(lateWaterCoroutine);

                    if (hasBeenOverWater)
                    {
                        OnHitWater?.Invoke();
                        ParticleManager.PlaySystem("WaterSplash_Hook", transform.position, Quaternion.LookRotation(Vector3.up), true);

                        RuntimeManager.PlayOneShot(eventRef_hitWaterSound, transform.position);
                    }
                }

                // Detaches the object so it no longer follows its parent once in water.
                transform.SetParentSafe(null);
                if (underWaterParticles != null)
                {
                    underWaterParticles.PlaySafe();
                }
            }
            else
            {
                if (lateWaterCoroutine != null)
                {
                    StopCoroutine(lateWaterCoroutine);
                    lateWaterCoroutine = null;
                }
                    
                body.drag = defaultDrag;
                if (moveBodyWithTranslation)
                    body.useGravity = true;
                hasBeenOverWater = true;

                // Points the object's forward axis along its flight path.
                if (rotateBodyWithVelocity)
                    transform.rotation = Quaternion.LookRotation(body.velocity);

                if (underWaterParticles != null)
                {
                    underWaterParticles.StopSafe();
                }
            }
        }
    }

    /// <summary>
    /// Moves the object down one unit per second and turns it to face down. The lerp factor is 0.3
    /// × deltaTime, so at 60 fps each frame closes 0.5% of the remaining angle.
    /// </summary>
    private void SinkInWater()
    {
        if (moveBodyWithTranslation)
        {
            transform.position += Vector3.down * Time.deltaTime;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.down), Time.deltaTime * 0.3f);
        }
    }

    /// <summary>
    /// After one second below water, freezes the body, enables pickup and switches to pure sinking.
    /// </summary>
    IEnumerator LaterWaterHit()
    {
        yield return new WaitForSeconds(1f);
        body.isKinematic = true;

        if (usePickup && pickupCollider != null)
        {
            pickupCollider.enabled = true;
        }
        if (useWaterCollision)
        {
            sink = true;

            if (underWaterParticles != null)
            {
                underWaterParticles.StopSafe();
            }
        }
    }
}
