/*
 * Runs the chase through the final room. The code finds the remote player who is farthest forward
 * from playerStartPoint and turns that distance into a fraction from 0 to 1 that can only grow.
 * Olof moves from point A toward point B by that fraction, and the host plays the voice line whose
 * index matches it. When the fraction reaches 1 and Olof has arrived, the host runs the fall and
 * sends it to the other peers. After fallDelay, the hanging renderers and the rescue key appear.
 * Once the rescue quest completes, everything is hidden and the component disables itself.
 */
using System.Collections.Generic;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class OlofFinalRoom : MonoBehaviour_ID_Network
{
    [SerializeField] private Dialogue dialogue_olofFinal;
    [SerializeField] private Dialogue dialogue_olofCaught;

    [SerializeField] private Transform olofParent;
    [SerializeField] private Renderer[] olofHangingRenderers;
    [SerializeField] private Transform olofPointA;
    [SerializeField] private Transform olofPointB;

    [SerializeField] private Transform playerStartPoint;
    [SerializeField] private AreaZone_PlayerCounter playerCounterZone;

    [SerializeField] private float maxPlayerDistance; // Maximum distance related to normalized distance
    [SerializeField] private float movementSpeed;

    [SerializeField] private TimerEventer caughtVoiceLineTimer;

    [SerializeField] private Animator olofAnimator;

    [SerializeField] Renderer rescueKeyRenderer;
    [SerializeField] Collider rescueKeyCollider;

    [SerializeField] private float fallDelay;

    [SerializeField] private HeadTrackingIK headIK;
    [SerializeField] private HeadTrackingIK handingOlofHeadIK;

    [SerializeField, FMODUnity.EventRef] private string eventRef_fall;

    [SerializeField, FMODUnity.EventRef] private string programmerSound_scream;
    [SerializeField] private string screamKey;

    // Network
    Raft_Network network;

    // Current
    float distanceInterval;
    int furthestDistanceIndex;
    /// <summary>
    /// The highest progress seen, from 0 to 1. It never decreases, so Olof never walks back toward
    /// point A when a player retreats.
    /// </summary>
    float furthestNormalizedDistance;
    int numberOfVoiceLines;
    /// <summary>
    /// Set by both completion paths. Once it is true, Update only drives the caught voice timer and
    /// the idle animation.
    /// </summary>
    bool hasBeenCompleted;

    private void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        // The voice line count comes from the first voice data entry. With 5 lines the interval is
        // 0.2, so each fifth of the room unlocks the next line.
        numberOfVoiceLines = dialogue_olofFinal.voiceDatas[0].voiceLines.Count;
        distanceInterval = 1f / numberOfVoiceLines;
        furthestDistanceIndex = -1;
    }
    private void OnEnable()
    {
        rescueKeyRenderer.enabled = false;
        rescueKeyCollider.enabled = false;

        Quest finalQuest = QuestProgressTracker.GetQuestByType(QuestType.Utopia_People_Rescued);
        // The handler is added on each enable and removed in OnDisable, so repeated enables don't
        // stack handlers.
        finalQuest.OnQuestComplete += DisableSelf;

        // Restores state when the object is enabled. If the fall has already happened, it goes
        // straight to the post-fall look. If the rescue quest is also done, everything is hidden.
        if (QuestProgressTracker.GetQuestByType(QuestType.Utopia_OlofFall).isQuestComplete || finalQuest.isQuestComplete)
        {
            OnFinalRoomCompleteDelayed();

            if (finalQuest.isQuestComplete)
            {
                DisableSelf();
            }
        }
    }
    private void OnDisable()
    {
        Quest finalQuest = QuestProgressTracker.GetQuestByType(QuestType.Utopia_People_Rescued);
        if (finalQuest != null)
            finalQuest.OnQuestComplete -= DisableSelf;
    }
    private void Update()
    {
        if (hasBeenCompleted)
        {
            if (Raft_Network.IsHost)
            {
                if (caughtVoiceLineTimer.DoUpdate(Time.deltaTime))
                {
                    // Each time the caught timer fires, the host plays the next caught line for
                    // the first player within 15 units of Olof, counting the local player.
                    List<Network_Player> players = Helper.PlayersWithinRange(olofParent.position, 15, includeLocal: true);
                    if (players != null && players.ContainsItems())
                        dialogue_olofCaught.PlayNextVoice_Networked(players[0]);
                }

                olofAnimator.SetInteger("Speed", 0);
            }

            return;
        }

        // Progress only advances while the zone reports players inside it.
        if (!playerCounterZone.PlayersIsInArea)
            return;

        Network_Player failPlayer = GetPlayerInFrontOfRoom();
        if (failPlayer != null)
        {
            if (headIK.target == null)
            {
                headIK.target = failPlayer.CameraTransform;
                headIK.HeadTrackingOn();
            }

            
            float normalizedDistance = GetNormalizedPlayerDistanceToEndOfRoom(failPlayer);

            if (normalizedDistance > furthestNormalizedDistance)
                furthestNormalizedDistance = normalizedDistance;

            // With an interval of 0.2 and progress of 0.45, the index is 2. Lines only play in
            // rising order. Progress of 1.0 gives an index equal to the line count, which is
            // excluded, so reaching the end plays no extra line.
            int index = Mathf.FloorToInt(furthestNormalizedDistance / distanceInterval);
            if (index > furthestDistanceIndex && index < numberOfVoiceLines)
            {
                furthestDistanceIndex = index;

                // If a line is still playing, this index is skipped and never retried, because
                // furthestDistanceIndex has already moved past it.
                if (Raft_Network.IsHost && !dialogue_olofFinal.IsVoiceActive)
                    dialogue_olofFinal.PlayVoice_Networked(dialogue_olofFinal.voiceDatas[0], null, furthestDistanceIndex);
            }

            Vector3 pathDirection = olofPointB.position - olofPointA.position;
            Vector3 olofTargetMovement = olofPointA.position + pathDirection * furthestNormalizedDistance;
            // The arrival test uses the position from before this frame's move. Completion
            // therefore happens on the frame after Olof comes within 0.01 of the target.
            bool olofIsAtMovementTarget = Vector3.Distance(olofTargetMovement, olofParent.transform.position) < 0.01f;
            olofParent.position = Vector3.MoveTowards(olofParent.position, olofTargetMovement, Time.deltaTime * movementSpeed);

            olofAnimator.SetBool("Retreating", true);

            if (!olofIsAtMovementTarget)
            {
                olofAnimator.SetInteger("Speed", 2);
            }
            else
            {
                olofAnimator.SetInteger("Speed", 0);
            }
                

            //End Room
            if (furthestNormalizedDistance >= 1 && Raft_Network.IsHost && olofIsAtMovementTarget)
            {
                OnFinalRoomComplete();

                Message_NetworkBehaviour_ID endRoomMsg = new Message_NetworkBehaviour_ID(Messages.FinalRoomOlofFall, network.NetworkIDManager, ObjectIndex);
                network.RPC(endRoomMsg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }

       
    }
    private void OnDrawGizmosSelected()
    {
        if (playerStartPoint != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(playerStartPoint.position, 0.2f);
            Gizmos.DrawSphere(playerStartPoint.position + playerStartPoint.forward * maxPlayerDistance, 0.2f);
            Gizmos.DrawLine(playerStartPoint.position, playerStartPoint.position + playerStartPoint.forward * maxPlayerDistance);
        }
        if (olofPointA != null && olofPointB != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(olofPointA.position, 0.2f);
            Gizmos.DrawSphere(olofPointB.position, 0.2f);
            Gizmos.DrawLine(olofPointA.position, olofPointB.position);
        }
    }
    /// <summary>
    /// OnEnable can also call this directly. Unity runs OnEnable before Start, so network may still
    /// be null here and is fetched again.
    /// </summary>
    private void OnFinalRoomCompleteDelayed()
    {
        hasBeenCompleted = true;

        olofParent.gameObject.SetActiveSafe(false);

        foreach (Renderer renderer in olofHangingRenderers)
        {
            renderer.enabled = true;
        }

        rescueKeyRenderer.enabled = true;
        rescueKeyCollider.enabled = true;

        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;

            if (network == null)
                return;
        }

        Network_Player localPlayer = network.GetLocalPlayer();
        if (localPlayer != null)
        {
            handingOlofHeadIK.target = localPlayer.CameraTransform;
            handingOlofHeadIK.HeadTrackingOn();
        }
    }
    private void OnFinalRoomComplete()
    {
        hasBeenCompleted = true; 

        olofAnimator.SetBool("Falling", true);
        olofAnimator.SetBool("Retreating", false);
        olofAnimator.SetInteger("Speed", 0);

        FMODUnity.RuntimeManager.PlayOneShotAttachedSafe(eventRef_fall, olofAnimator.gameObject);

        SoundManager.PlayProgrammerSound(programmerSound_scream, screamKey, olofAnimator.transform);

        // Finishing the fall quest is what lets a later OnEnable restore the post-fall state.
        QuestProgressTracker.FinishQuestRPC(QuestType.Utopia_OlofFall);

        // Called by name after fallDelay. It swaps the falling Olof for the hanging renderers and
        // reveals the rescue key.
        Invoke("OnFinalRoomCompleteDelayed", fallDelay);
    }

    private Network_Player GetPlayerInFrontOfRoom()
    {
        // Returns the player in network.remoteUsers with the largest forward offset from
        // playerStartPoint. Anyone behind the start point (negative local z) is skipped. Returns
        // null if no player qualifies.
        float farthestForwardValue = 0;
        Network_Player foundPlayer = null;

        foreach (Network_Player player in network.remoteUsers.Values)
        {
            if (player == null)
                continue;

            Vector3 pointInRoomSpace = playerStartPoint.InverseTransformPoint(player.FeetPosition);

            if (pointInRoomSpace.z < 0)
                continue;

            if (foundPlayer == null || pointInRoomSpace.z > farthestForwardValue)
            {
                foundPlayer = player;
                farthestForwardValue = pointInRoomSpace.z;
            }
        }

        return foundPlayer;
    }
    private float GetNormalizedPlayerDistanceToEndOfRoom(Network_Player player)
    {
        // With maxPlayerDistance set to 10 and a player 4 units ahead of the start point, this
        // returns 0.4. Anything beyond 10 clamps to 1.
        Vector3 pointInRoomSpace = playerStartPoint.InverseTransformPoint(player.FeetPosition);
        if (pointInRoomSpace.z < 0)
            return 0;

        return Mathf.Clamp01(pointInRoomSpace.z / maxPlayerDistance);
    }
    /// <summary>
    /// Called from OnEnable and on completion of the rescue quest. Setting enabled to false also
    /// stops Update.
    /// </summary>
    private void DisableSelf()
    {
        olofParent.gameObject.SetActiveSafe(false);

        rescueKeyRenderer.enabled = false;
        rescueKeyCollider.enabled = false;

        foreach (Renderer renderer in olofHangingRenderers)
        {
            renderer.enabled = false;
        }

        enabled = false;
    }


    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Dialogue:
                Message_Dialogue message = msg as Message_Dialogue;

                // Chooses between the caught and final dialogue using the same flag the host
                // checks when it starts a line.
                Dialogue dialouge = hasBeenCompleted ? dialogue_olofCaught : dialogue_olofFinal;

                Network_Player player = network.GetPlayerFromID(message.SteamID);
                dialouge.PlayVoice(message, player);
                return true;

            case Messages.FinalRoomOlofFall:
                if (msg is Message_NetworkBehaviour_ID)
                {
                    OnFinalRoomComplete();
                }
                return true;
        }

        return base.Deserialize(msg, remoteID);
    }
}
