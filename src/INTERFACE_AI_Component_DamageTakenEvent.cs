/*
 * Damage callback that receives the amount, hit point, normal and inflictor entity type.
 */
using UnityEngine;

public interface INTERFACE_AI_Component_DamageTakenEvent
{
	void OnDamageTakenEvent(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType);
}
