/*
 * Lets the local player remove an electrical cable path by pressing the Remove key while looking
 * at it. The host removes the path itself and relays a removal message to the other players, while
 * a client only sends the message to the host. Creating the path also spawns an electricity effect
 * along the path's points, converted to world space. Removing the path refreshes the challenge's
 * electricity and, on the host, refunds one quest item.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class MeshPath_Igloo : MeshPath, IRaycastable
{
    [HideInInspector]
    public Electricity_Challenge electricityChallenge;

    [SerializeField] private VFX_Electricity vfxPrefab;
    [HideInInspector] public VFX_Electricity vfxInstance;
    public QuestItemType questItemReturnedOnRemoval = QuestItemType.Temperance_ElectricalCable;

    private CanvasHelper canvas;
    private Network_Player localPlayer;


    private void Awake()
    {
        // Falls back to the nearest parent Electricity_Challenge when none was assigned before
        // Awake; if this is still null, OnPathRemoved logs an error instead of refreshing.
        if (electricityChallenge == null)
            electricityChallenge = GetComponentInParent<Electricity_Challenge>();
    }


    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;
    }


    #region Interaction

    void IRaycastable.OnIsRayed()
    {
        // The prompt and input are skipped while the player is missing, busy with an item, or any
        // menu is open.
        if (localPlayer == null || PlayerItemManager.IsBusy || CanvasHelper.ActiveMenu != MenuType.None)
            return;

        canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Remove"), MyInput.Keybinds["Remove"].MainKey, 0, 0, true);

        if (MyInput.GetButtonDown("Remove"))
        {
            canvas.displayTextManager.HideDisplayTexts();

            // If no connection is found for this path, the key press hides the prompt and does
            // nothing else.
            MeshPathConnection connection = GetBlockConnection(this);
            if (connection != null)
            {
                Message_MeshPath message = new Message_MeshPath(Messages.MeshPath_Remove, localPlayer.Network.NetworkIDManager, connection.baseA, connection.baseB, 0f);

                if (Raft_Network.IsHost)
                {
                    // The host relays the message only when RemovePath succeeds, so a failed
                    // removal is never sent to the others.
                    if (RemovePath(this))
                    {
                        // Host removed the path
                        // We send the message to the other network players with their message queue
                        localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
                else
                {
                    // Client interacted, we send the message to the host only and it will do the needful
                    localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }
    void IRaycastable.OnRayEnter()
    {
    }

    void IRaycastable.OnRayExit()
    {
        if (canvas != null)
            canvas.displayTextManager.HideDisplayTexts();
    }

    #endregion

    public override void CreatePath(Vector3 worldPointA, Vector3 worldPointB, float slack, bool replicating, int minPoints = 8, int maxPoints = 20)
    {
        base.CreatePath(worldPointA, worldPointB, slack, replicating, minPoints, maxPoints);

        if (vfxPrefab != null)
        {
            vfxInstance = Instantiate(vfxPrefab, transform.position, Quaternion.identity, transform);
            if (vfxInstance != null)
            {
                List<Vector3> worldPoints = new List<Vector3>();
                // The points are local to this transform. For example, a local point (0,1,0) on an
                // object at (5,0,0) with no rotation or scale becomes (5,1,0).
                for (int i = 0; i < points.Count; i++)
                {
                    Vector3 p = points[i];
                    worldPoints.Add(transform.TransformPoint(p));
                }
                vfxInstance.Init(worldPoints);
            }
        }
    }

    /// <summary>
    /// Called upon destruction (runtime) or unload (editor).
    /// </summary>
    public override void OnPathRemoved()
    {
        base.OnPathRemoved();

        // Refresh electrictiy on electricity challenge consumers
        if (electricityChallenge != null)
        {
            electricityChallenge.RefreshElectricity();
        }
        else
        {
            Debug.LogError("No assigned electricityChallenge, cant refresh electricity", this);
        }

        //Refund cable 
        if (Raft_Network.IsHost)
        {
            // Only the host grants the refund, through the networked add, with a count of one.
            ComponentManager<QuestItemManager>.Value.AddQuestItemsNetworked(true, new QuestItem(QuestItemManager.GetSOQuestItemFromType(questItemReturnedOnRemoval), 1));
        }
    }
}
