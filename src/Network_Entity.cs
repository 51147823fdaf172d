/*
 * Manages health, buffs and damage reactions for a networked entity. Damage subtracts from the
 * health stat and pushes the new normalized health into the renderer's shader. It then raises
 * OnDamageTakenEvent, clears buffs if ShouldClearBuffs allows it, and adds the buff tied to the
 * hit. Update ticks the buff manager every frame.
 */
using UnityEngine;

public class Network_Entity : MonoBehaviour_ID_Network
{
    public EntityType         entityType;
    public Stat_Health        stat_health;
    public BuffManager        buffManager;
    public bool               IsInvurnerable;
    public Renderer           renderer;
    public bool               removesDurabilityWhenHit = true;
    private Raft_Network      network;
    private MaterialPropertyBlock materialPropertyBlock;

    public bool IsDead => stat_health.Value <= 0f;
    public Raft_Network Network { get { return network != null ? network : network = ComponentManager<Raft_Network>.Value; } }

    public delegate void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType);
    public event OnDamageTaken OnDamageTakenEvent;

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {
        // The shader starts at full health (1), whatever the stat's current value is.
        RefreshHPShader(1f);
    }

    protected virtual void Update()
    {
        if (buffManager != null)
        {
            buffManager.UpdateBuffs();
        }
    }

    public void Button_Damage()
    {
        Damage(10f, transform.position, Vector3.up, EntityType.Player);
    }

    public void Button_Kill()
    {
        // Damage treats 999999 as the amount that passes invulnerability, so this kill works even
        // on invulnerable entities.
        Damage(999999f, transform.position, Vector3.up, EntityType.Player);
    }

    public virtual void Damage(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType, SO_Buff buffAsset = null)
    {
        // Only the exact 999999 amount gets through invulnerability. Any other amount becomes
        // zero, but the event still fires with that zero.
        if (damage != 999999f && IsInvurnerable)
        {
            damage = 0f;
        }

        stat_health.Value -= damage;

        RefreshHPShader(-1f);

        if (OnDamageTakenEvent != null)
        {
            OnDamageTakenEvent.Invoke(damage, hitPoint, hitNormal, damageInflictorEntityType);
        }

        if (buffManager != null)
        {
            if (ShouldClearBuffs())
            {
                buffManager.ClearBuffs();
            }

            if (buffAsset != null)
            {
                buffManager.AddBuff(buffAsset);
            }
        }
    }

    /// <summary>
    /// Subclasses can override this. By default, buffs are cleared only when health is at or below
    /// zero.
    /// </summary>
    protected virtual bool ShouldClearBuffs()
    {
        if (IsDead) return true;
        
        return false;
    }

    public void RefreshHPShader(float normalizedHP = -1f)
    {
        if (renderer == null)
        {
            return;
        }

        // -1 means "read the value from stat_health". Any other value, such as the 1 passed from
        // Start, is written as given.
        if (normalizedHP == -1f)
        {
            if (stat_health == null)
            {
                return;
            }

            normalizedHP = stat_health.NormalValue;
        }

        if (materialPropertyBlock == null)
        {
            materialPropertyBlock = new MaterialPropertyBlock();
        }

        // The existing block is read first so that other per-renderer properties stay as they are
        // and only _Damaged_HP changes.
        renderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("_Damaged_HP", normalizedHP);
        renderer.SetPropertyBlock(materialPropertyBlock);
    }
}
