/*
 * Hits each entity's Stats at most once until ClearAffectedEnemiesFromArea is called, so later
 * ticks skip players who were already hit.
 */
using System.Collections.Generic;

public class DamageArea_DamageOnce : DamageArea_Tick
{
    protected List<Network_Entity> affectedEntitiesInArea = new List<Network_Entity>();

    protected override void DamageEntity(Network_Player player)
    {
        // The check is keyed on the player's Stats, not the Network_Player.
        if (!affectedEntitiesInArea.Contains(player.Stats))
        {
            base.DamageEntity(player);
            affectedEntitiesInArea.Add(player.Stats);
        }
    }

    public void ClearAffectedEnemiesFromArea()
    {
        affectedEntitiesInArea.Clear();
    }
}
