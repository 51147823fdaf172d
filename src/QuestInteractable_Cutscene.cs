/*
 * Quest interactable that starts a cutscene only while all players stand near it. Interact marks
 * the interaction failed when any player is beyond maxDistanceFromAllPlayersToInteract, or forces
 * success when skipCutscene is set. On success it schedules InteractLate after interactDelay
 * seconds. InteractLate looks up the cutscene for cutsceneType. It either plays the cutscene and
 * starts TeleportPlayer, or, when skipping, only puts the local player on the ground controller
 * and moves them to the teleport point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestInteractable_Cutscene : QuestInteractable {

    [SerializeField] private SO_Buff cutsceneInvurnerabilityBuff;
    [SerializeField] private Transform cutsceneTeleportationTransform;
    [SerializeField] private CutsceneType cutsceneType;
    [SerializeField] private bool skipCutscene;
    [SerializeField] private float interactDelay = 5;
    [SerializeField] private float maxDistanceFromAllPlayersToInteract = 5;
    [SerializeField] private string localization_allPlayersNearbyRequired = "Game/PlayersNeedToBeClose";

    /// <summary>
    /// Filled in Start; InteractLate depends on it.
    /// </summary>
    CutsceneManager cutsceneManager;

    protected override void Start() {
        base.Start();

        cutsceneManager = ComponentManager<CutsceneManager>.Value;
    }

    public override void Interact(Network_Player player, bool successFull) {
        if(!skipCutscene) {
            if (!Helper.IsAllPlayersWithinDistance(transform.position, maxDistanceFromAllPlayersToInteract)) {
                // The flag is changed before base.Interact, so the base runs a failed interaction
                // and no late step is scheduled.
                successFull = false;
            }
        } else {
            successFull = true;
        }


        base.Interact(player, successFull);

        if (successFull) {
            Invoke(nameof(InteractLate), interactDelay);
        }
    }

    public override void DisplayInteractText(Network_Player player) {
        if (!Helper.IsAllPlayersWithinDistance(transform.position, maxDistanceFromAllPlayersToInteract)) {
            // Uses the same distance test as Interact but ignores skipCutscene, so the notice can
            // appear even when skipping would succeed.
            displayText.ShowText(Helper.GetTerm(localization_allPlayersNearbyRequired, false), 0, true);
        } else {
            base.DisplayInteractText(player);
        }
    }

    void InteractLate() {
        SO_Cutscene cutscene = cutsceneManager.GetCutsceneFromType(cutsceneType);

        if (cutscene != null) {
            if(!skipCutscene) {
                cutsceneManager.PlayCutscene(cutscene);

                // The coroutine runs on CoroutineManager rather than on this component.
                CoroutineManager.Singleton.AddCoroutine(TeleportPlayer());
            } else {
                Network_Player player = Network.GetLocalPlayer();
                if (player != null) {

                    if (player.PersonController.controllerType != ControllerType.Ground) {
                        player.PersonController.SwitchControllerType(ControllerType.Ground);
                    }

                    // Falls back to this object's position when no teleport point is set;
                    // TeleportPlayer uses the same rule.
                    player.transform.position = cutsceneTeleportationTransform == null ? transform.position : cutsceneTeleportationTransform.position;
                }
            }

            
        }
    }

    IEnumerator TeleportPlayer() {
        // Waits two seconds after the cutscene starts. The local player is then reset, put on the
        // ground controller, respawned if dead, moved and given the invulnerability buff.
        yield return new WaitForSeconds(2);

        Network_Player networkPlayer = Network.GetLocalPlayer();

        if (networkPlayer == null) {
            Debug.LogError("Player reference was NULL, when trying to teleport player during cutscene.");
            yield break;

        }

        Player player = networkPlayer.PlayerScript;

        if (player != null) {
            player.ResetPlayerState();
            
            if (networkPlayer.PersonController.controllerType != ControllerType.Ground) {
                networkPlayer.PersonController.SwitchControllerType(ControllerType.Ground);
            }

            if (player.IsDead) {
                player.RespawnWithoutBed(false);
            }

            player.transform.position = cutsceneTeleportationTransform == null ? transform.position : cutsceneTeleportationTransform.position;
            networkPlayer.Stats.buffManager.AddBuff(cutsceneInvurnerabilityBuff);
        }
        
    }
}
