/*
 * A base for add-ons that react to a DamageBox hit. It is subscribed to OnDamage only while
 * enabled, so a disabled component receives no hits. Subclasses override the handler.
 */
using UnityEngine;

public class DamageBoxComponent : MonoBehaviour
{
	[SerializeField]
	private DamageBox damageBox;

	private void OnEnable()
	{
		if (damageBox != null)
		{
			damageBox.OnDamage += OnDamageBoxDamagePlayer;
		}
	}

	private void OnDisable()
	{
		if (damageBox != null)
		{
			damageBox.OnDamage -= OnDamageBoxDamagePlayer;
		}
	}

	protected virtual void OnDamageBoxDamagePlayer(Network_Player player)
	{
	}
}
