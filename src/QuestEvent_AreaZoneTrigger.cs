/// <summary>
/// While it stays interactable and players are in the zone, the host sends the interaction every
/// frame for the first listed player.
/// </summary>
public class QuestEvent_AreaZoneTrigger : QuestEventBase
{
    public AreaZone_PlayerCounter areaZone;

    public void Update()
    {
        if (Raft_Network.IsHost && this.CanStillBeInteractedWith && this.areaZone.PlayersIsInArea)
        {
            this.SendOnInteractNetwork(this.areaZone.playersInArea[0], sendFullInputData: false);
        }
    }

    public override bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false)
    {
        return this.CanStillBeInteractedWith;
    }
}
