using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A class to represent the behaviours of a block object.
/// </summary>
[RequireComponent(typeof(OccupyingComponent))]
public class Block : MonoBehaviour_ID
{ 
    /// <summary>
    /// Invoked when the health has changed on this block.
    /// </summary>
    public Action<Block> Action_OnHealthChange;

	public DPS dpsType;

	/// <summary>
	/// This world axis this block should be pushed away from whn colliding. E.g. if we are aplacing a vertical block, we probbaly want to push it away horizontally.
	/// </summary>
	public Axis perpendicularAxis;

	/// <summary>
	/// A reference to the item that this scene block was created from. Needed for refunding on destruction.
	/// </summary>
	public Item_Base buildableItem;

	/// <summary>
	/// A scriptable object that for finding what axis to check for overlapping.
	/// </summary>
	public SO_BlockCollisionMask blockCollisionMask;

	/// <summary>
	/// Wheather or not block networking should be automatically passed to an attached network behaviour.
	/// </summary>
	public NetworkType networkType = NetworkType.None;

	/// <summary>
	/// Optional reference to the initiliased network behaviour.
	/// </summary>
	public MonoBehaviour_Network networkedBehaviour;

	public MonoBehaviour_ID_Network networkedIDBehaviour;

	public bool snapsToTopCollider = false;

    public bool snapsToQuads = true;    

    /// <summary>
    /// Wheather or not the block can be rotated using the player interaction. X,Y Rotation.
    /// </summary>
    public bool isRotateable;

    public bool canRotateFreely = false;

    public bool forceRotationToQuadDirection = false;

    /// <summary>
    /// When placing a block it will snap to this rotation on its perpendicular axis.
    /// </summary>
    [Tooltip("When placing a block it will snap to this rotation on its perpendicular axis")]
    public float snapRotateAmount;

    /// <summary>
    /// The current amount the block is rotated by..
    /// </summary>
    public float currentRotationY;

    public float rotateAmount = 90f;

    /// <summary>
    /// Horrible extra for voxels. Pass down rotations to fix an issue with cube's pivot not being in the centre.
    /// </summary>
    public Vector3 pivotOffset = Vector3.zero;

    /// <summary>
    /// A toggle used for voxel blocks to get them into the correct orientation.
    /// </summary>
    public bool flipPivot = false;
    

    /// <summary>
    /// Reference to the painted colour value.
    /// </summary>
    [HideInInspector]
	public SO_ColorValue currentColorA;

	[HideInInspector]
	public SO_ColorValue currentColorB;

	[HideInInspector]
	public SO_ColorValue currentPatternColorA;

	[HideInInspector]
	public SO_ColorValue currentPatternColorB;

	[HideInInspector]
	public uint currentPatternIndex1;

	[HideInInspector]
	public uint currentPatternIndex2;

	/// <summary>
	/// The resource to give back to the player when destroying this block.
	/// </summary>
	[Tooltip("Unique item name of item to return when the block is destroyed, leave empty if no item should be returned")]
	public Item_Base itemToReturnOnDestroy;

    /// <summary>
    /// The collider to turn on after it has been placed. Child objects will also be checked and enabled.
    /// </summary>
    public Collider[] onoffColliders;

	/// <summary>
	/// The physics collider used for shooting, raycasts etc. Disabled during placement.
	/// </summary>
	public BoxCollider[] blockColliders;
    [SerializeField]
    int health = 100;
    [SerializeField]
    int maxHealth = 100;
    public bool canBeRemoved = true;

    public float NormalizedHealth { get { return Mathf.Clamp((float)health / (float)maxHealth, 0f, 1f); } }
    public int MaxHealth { get { return maxHealth; } set { maxHealth = value; } }
    public int Health { get { return health; } }
    public virtual bool Reinforced { get { return false; } set { } }


    /// <summary>
    /// Unique reference to all preseance daa that needs to be derserialised into a type.
    /// </summary>
    public RGDSortingOrder rgdSortingOrder = RGDSortingOrder.Block;

    /// <summary>
    /// Optional reference to the required stability component.
    /// </summary>
    [HideInInspector, Space(20)]
	public OccupyingComponent occupyingComponent;

	/// <summary>
	/// Optional reference to the required stability component.
	/// </summary>
	public StableComponent stableComponent;

    /// <summary>
    /// Extra physical collider for the bots to walk on.
    /// </summary>
    public GameObject colliderPrefab;

    /// <summary>
    /// Reference to the physical collider sitting on top of the block.
    /// </summary>
    [HideInInspector]
    public Transform activeColliderPrefab;

    /// <summary>
    /// Has this block been placed in the world and is in its final state.
    /// </summary>
    [HideInInspector]
	public bool hasBeenPlaced = false;

    /// <summary>
    /// Shared helper that attaches and detaches the collider prefabs.
    /// </summary>
    protected static ColliderPrefabEnabler colliderPrefabEnabler;

	protected virtual void Awake()
	{
		stableComponent = GetComponent<StableComponent>();
		occupyingComponent = GetComponent<OccupyingComponent>();
	}

    protected virtual void Start()
    {
        if (colliderPrefabEnabler == null)
        {
            colliderPrefabEnabler = ComponentManager<ColliderPrefabEnabler>.Value;
        }
    }

    /// <summary>
    /// Simple arraystyle test for easy refactoring later.
    /// </summary>
    /// <param name="uniqueBlockIndex"></param>
    /// <returns></returns>
    public static bool IsBlockIndexFoundation(int uniqueBlockIndex)
    {
        switch (uniqueBlockIndex)
        {
            case 2:
            case 382:
            case 189:
            case 383:
            case 387:
                return true;

            default:
                return false;
        }
    }
    /// <summary>
    /// Simple arraystyle test for easy refactoring later.
    /// </summary>
    /// <param name="uniqueBlockIndex"></param>
    /// <returns></returns>
    public static bool IsBlockIndexFoundationTriangular(int uniqueBlockIndex)
    {
        switch (uniqueBlockIndex)
        {
            case 189:
            case 383:
            case 387:
                return true;

            default:
                return false;
        }
    }
    /// <summary>
    /// Simple arraystyle test for easy refactoring later.
    /// </summary>
    /// <param name="uniqueBlockIndex"></param>
    /// <returns></returns>
    public static bool IsBlockIndexFloor(int uniqueBlockIndex)
    {
        switch (uniqueBlockIndex)
        {
            case 1:
            case 191:
            case 384:
            case 385:
            case 388:
                return true;

            default:
                return false;
        }
    }
    /// <summary>
    /// Simple arraystyle test for easy refactoring later.
    /// </summary>
    /// <param name="uniqueBlockIndex"></param>
    /// <returns></returns>
    public static bool IsBlockIndexRaisedFloor(int uniqueBlockIndex)
    {
        switch (uniqueBlockIndex)
        {
            case 143:
            case 193:
            case 396:
            case 397:
            case 465:
                return true;

            default:
                return false;
        }
    }
    /// <summary>
    /// Simple arraystyle test for easy refactoring later.
    /// </summary>
    /// <param name="uniqueBlockIndex"></param>
    /// <returns></returns>
    public static bool IsBlockIndexCollectionNet(int uniqueBlockIndex)
    {
        switch (uniqueBlockIndex)
        {
            case 8:
            case 503:
                return true;

            default:
                return false;
        }
    }

	/// <summary>
	/// Called when the block has been selected for a placement. Triggered by the BlockCreator.
	/// </summary>
	public void OnStartingPlacement()
	{
		SetOnOffColliderState(false);
	}

	/// <summary>
	///  Called when the block has been placed. Triggered by the BlockCreator.
	/// </summary>
	public virtual void OnFinishedPlacement()
	{
		hasBeenPlaced = true;
		SetOnOffColliderState(true);

		if(networkType == NetworkType.NetworkIDBehaviour && networkedIDBehaviour != null)
		{
			networkedIDBehaviour.ObjectIndex = ObjectIndex;
		}

		SendMessage("OnBlockPlaced", SendMessageOptions.DontRequireReceiver);

		IBlockPlaced[] events = GetComponentsInChildren<IBlockPlaced>();
		for (int i = 0; i < events.Length; i++)
		{
			events[i].OnBlockPlacedInterface();
		}

		if(ComponentManager<BlockCollisionConsolidator>.Value != null && blockColliders.Length > 0)
		{
			ComponentManager<BlockCollisionConsolidator>.Value.AddBlock(this);
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

		if (ComponentManager<BlockCollisionConsolidator>.Value != null && blockColliders.Length > 0)
		{
			ComponentManager<BlockCollisionConsolidator>.Value.RemoveBlock(this);
		}
	}

    /// <summary>
    /// So that the health of a block could be controlled by digging/mining/burrowing? Not sure we have decided.
    /// </summary>
    /// <param name="damage"></param>
    public void Damage(int damage)
	{
		SetHealth(health - damage);
	}

    /// <summary>
    /// Sets the health of the block.
    /// </summary>
    /// <param name="newHealth"></param>
    public void SetHealth(int newHealth)
    {
        health = newHealth;
        if (Action_OnHealthChange != null)
        {
            Action_OnHealthChange.Invoke(this);
        }

        if(health <= 0)
        {
            BlockCreator.RemoveBlockNetwork(this, null, true);
            return;
        }

    }

    /// <summary>
    /// Accessor to the occupying components check.
    /// </summary>
    /// <returns></returns>
    public OverlappType IsOverlapping()
    {
        if (occupyingComponent == null)
        {
            return OverlappType.None;
        }
        return occupyingComponent.IsCollidingWithOtherBlocks(blockCollisionMask, this);
    }


    public void Repair(int amount)
	{
		int newHealth = health + amount;
		if(newHealth > maxHealth)
		{
			newHealth = maxHealth;
		}
		SetHealth(newHealth);

		BlockCreator.UpdateHealthNetwork(this);
	}

	/// <summary>
	/// Accessor
	/// </summary>
	/// <returns></returns>
	public bool CanBeRepaired()
	{
		return health < maxHealth;
	}

	public bool CanBeReinforced()
	{
		return !Reinforced;
	}

    /// <summary>
    /// Material property block to help colour instances.
    /// </summary>
    protected MaterialPropertyBlock matPropBlock;

	public virtual void SetInstanceColorAndPattern(SO_ColorValue primary, SO_ColorValue secondary, int paintSide, uint patternIndex)
    {
        if (matPropBlock == null)
        {
            matPropBlock = new MaterialPropertyBlock();
        }

        if (primary != null && primary.uniqueColorIndex == 0)
		{
			primary = null;
		}
		if (secondary != null && secondary.uniqueColorIndex == 0)
		{
			secondary = null;
		}

		for (int i = 0; i < occupyingComponent.renderers.Length; i++)
		{
			Renderer rend = occupyingComponent.renderers[i];

			rend.GetPropertyBlock(matPropBlock);

			if (paintSide == 1) // side 1
			{
				currentColorA = primary;
				currentPatternColorA = secondary;
				currentPatternIndex1 = patternIndex;

				matPropBlock.SetColor("_Side1_Base", currentColorA != null ? currentColorA.paintColor : Color.clear);
				matPropBlock.SetColor("_Side1_Pattern", currentPatternColorA != null ? currentPatternColorA.paintColor : Color.clear);
				matPropBlock.SetFloat("_Pattern_Index1", (float)currentPatternIndex1);

				matPropBlock.SetFloat("_Pattern1_Masked", currentColorA == null || currentPatternColorA == null ? 1 : 0);
				matPropBlock.SetFloat("_Pattern1_MaskFlip", currentColorA != null && currentPatternColorA == null ? 1 : 0);
			}

			if (paintSide == 2) // side 2
			{
				currentColorB = primary;
				currentPatternColorB = secondary;
				currentPatternIndex2 = patternIndex;

				matPropBlock.SetColor("_Side2_Base", currentColorB != null ? currentColorB.paintColor : Color.clear);
				matPropBlock.SetColor("_Side2_Pattern", currentPatternColorB != null ? currentPatternColorB.paintColor : Color.clear);
				matPropBlock.SetFloat("_Pattern_Index2", (float)currentPatternIndex2);

				matPropBlock.SetFloat("_Pattern2_Masked", currentColorB == null || currentPatternColorB == null ? 1 : 0);
				matPropBlock.SetFloat("_Pattern2_MaskFlip", currentColorB != null && currentPatternColorB == null ? 1 : 0);
			}

			if (paintSide == 3) // both
			{
				if (buildableItem.settings_buildable.DecorationPaint)
				{
					currentColorA = primary;
					currentColorB = secondary;

					currentPatternColorA = currentColorA;
					currentPatternColorB = currentColorB;
				}
				else
				{
					currentColorA = primary;
					currentColorB = primary;
					currentPatternColorA = secondary;
					currentPatternColorB = secondary;
				}

				currentPatternIndex1 = currentPatternIndex2 = patternIndex;

				matPropBlock.SetColor("_Side1_Base", currentColorA != null ? currentColorA.paintColor : Color.clear);
				matPropBlock.SetColor("_Side1_Pattern", currentPatternColorA != null ? currentPatternColorA.paintColor : Color.clear);
				matPropBlock.SetFloat("_Pattern_Index1", (float)currentPatternIndex1);

				matPropBlock.SetFloat("_Pattern1_Masked", currentColorA == null || currentPatternColorA == null ? 1 : 0);
				matPropBlock.SetFloat("_Pattern1_MaskFlip", currentColorA != null && currentPatternColorA == null ? 1 : 0);

				matPropBlock.SetColor("_Side2_Base", currentColorB != null ? currentColorB.paintColor : Color.clear);
				matPropBlock.SetColor("_Side2_Pattern", currentPatternColorB != null ? currentPatternColorB.paintColor : Color.clear);
				matPropBlock.SetFloat("_Pattern_Index2", (float)currentPatternIndex2);

				matPropBlock.SetFloat("_Pattern2_Masked", currentColorB == null || currentPatternColorB == null ? 1 : 0);
				matPropBlock.SetFloat("_Pattern2_MaskFlip", currentColorB != null && currentPatternColorB == null ? 1 : 0);
			}

			// use a single toggle to set the entire color, saves a large if statement for the checks above
			int currentSidePainted = 0; // note, we have 0 = nothing, 1 = one side, 2 = other side, 3 = both sides

			if ((currentColorA != null || currentPatternColorA != null) && (currentColorB == null && currentPatternColorB == null))
			{ currentSidePainted = 1; }
			if ((currentColorB != null || currentPatternColorB != null) && (currentColorA == null && currentPatternColorA == null))
			{ currentSidePainted = 2; }
			if ((currentColorA != null || currentPatternColorA != null) && (currentColorB != null || currentPatternColorB != null))
			{ currentSidePainted = 3; }

			if (buildableItem.settings_buildable.DecorationPaint)
			{
				matPropBlock.SetFloat("_PaintSide", 0);
				matPropBlock.SetFloat("_DecoPaintSelect", currentSidePainted);
			}
			else
			{
				matPropBlock.SetFloat("_PaintSide", currentSidePainted);
				matPropBlock.SetFloat("_DecoPaintSelect", 0);
			}

			rend.SetPropertyBlock(matPropBlock);
		}
    }

	public void SetInstanceOutline(bool outlineState)
	{
		if (matPropBlock == null)
		{
			matPropBlock = new MaterialPropertyBlock();
		}

		for (int i = 0; i < occupyingComponent.renderers.Length; i++)
		{
			Renderer rend = occupyingComponent.renderers[i];

			rend.GetPropertyBlock(matPropBlock);

			matPropBlock.SetFloat("_Destroy_Overlay", outlineState ? 1f : 0f);

			rend.SetPropertyBlock(matPropBlock);
		}
	}

	/// <summary>
	/// Used to validate is a block has been painted.
	/// </summary>
	/// <param name="primary"></param>
	/// <param name="secondary"></param>
	/// <param name="side"></param>
	/// <returns></returns>
	public virtual bool HasColor(SO_ColorValue primary, SO_ColorValue secondary, int side, uint patternIndex)
	{
		if (side == 1)
		{
			return (primary.IsSameColor(currentColorA) && secondary.IsSameColor(currentPatternColorA) && currentPatternIndex1 == patternIndex);
		}
		if (side == 2)
		{
			return (primary.IsSameColor(currentColorB) && secondary.IsSameColor(currentPatternColorB) && currentPatternIndex2 == patternIndex);
		}
		if (side == 3)
		{
			if (buildableItem.settings_buildable.DecorationPaint)
			{
				return (primary.IsSameColor(currentColorA) && primary.IsSameColor(currentPatternColorA) &&
						secondary.IsSameColor(currentColorB) && secondary.IsSameColor(currentPatternColorB) && currentPatternIndex1 == patternIndex && currentPatternIndex2 == patternIndex);
			}
			else
			{
				return (primary.IsSameColor(currentColorA) && secondary.IsSameColor(currentPatternColorA) &&
						primary.IsSameColor(currentColorB) && secondary.IsSameColor(currentPatternColorB) && currentPatternIndex1 == patternIndex && currentPatternIndex2 == patternIndex);
			}
		}

		return false;
	}

	public bool IsValidSerialization()
	{
		return hasBeenPlaced;
	}

    public virtual bool IsStable()
    {
        // if we have a stability component, we know whether we are stable
        if (stableComponent != null)
        {
            return stableComponent.IsStable();
        }

        // if we have no stability component, we use the collider prefab for properly sitting on top.
        if (colliderPrefabEnabler == null)
        {
            colliderPrefabEnabler = ComponentManager<ColliderPrefabEnabler>.Value;
        }
        bool existingActiveColliderPrefab = (activeColliderPrefab != null);
        if (existingActiveColliderPrefab == false)
        {
            colliderPrefabEnabler.AttachColliderPrefab(this);
        }
        bool isStable = false;
        if (stableComponent == null) {

            isStable = true;

        } else {

               isStable = stableComponent.IsStable();
        }
       
        if (existingActiveColliderPrefab == false)
        {
            colliderPrefabEnabler.DetachColliderPrefab(this);
        }
        return isStable;
    }

    /// <summary>
    /// Should an NPC be able to walk on this block
    /// </summary>
    /// <returns></returns>
    public bool IsWalkable()
    {
        switch (buildableItem.UniqueIndex)
        {
            case 1:
            case 2:
            case 8:
            case 189:
            case 191:
            case 382:
            case 383:
            case 384:
            case 385:
            case 387:
            case 388:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Toggles occupymasks and triggers based on the state given.
    /// </summary>
    /// <param name="state"></param>
    public void SetOnOffColliderState(bool state)
	{
		foreach (var collider in onoffColliders)
		{
			if (collider != null)
			{
				collider.enabled = state;
			}
			else
			{
				Debug.Log("OnOffCollider is null on " + transform.name);
			}
		}
	}

    /// <summary>
    /// Overloadable save system function required.
    /// </summary>
    /// <returns></returns>
    public override RGD Serialize_Save()
    {
        if (IsValidSerialization() && networkType == NetworkType.None && buildableItem != null)
        {
            return new RGD_Block(RGDType.Block, this);
        }
        return null;
    }

    public virtual RGD_Block GetBlockCreationData()
    {
        return new RGD_Block(RGDType.Block, this);
    }
}
