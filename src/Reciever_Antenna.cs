/*
 * Once placed, the antenna scans each frame for the nearest receiver that still has a free antenna
 * slot and links to it. On the host, linking happens locally and is then broadcast to the other
 * peers. A linked antenna draws a wire to one of the receiver's sockets. It then lights off, green
 * or red depending on the receiver's battery and the validity flags. The raycast handlers show a
 * prompt while the antenna is unlinked. Nothing runs until OnBlockPlaced has been called.
 */
using UnityEngine;

public class Reciever_Antenna : MonoBehaviour, IRaycastable
{
    /// <summary>
    /// Kept hidden until a link succeeds. Its two points are this antenna and the receiver socket
    /// chosen by socketNumber.
    /// </summary>
    [SerializeField] Rope wire;
    [SerializeField] GameObject light_Off;
    [SerializeField] GameObject light_Green;
    [SerializeField] GameObject light_Red;

    /// <summary>
    /// HasValidConnection needs these three flags false and onSameAltitudeAsReciever true. No code
    /// in this class writes any of them.
    /// </summary>
    public bool toCloseToOtherAntenna;
    public bool toCloseToReciever;
    public bool toFarAwayFromReciever;
    public bool onSameAltitudeAsReciever;

    /// <summary>
    /// Index into reciever.sockets that sets where the wire ends.
    /// </summary>
    public int socketNumber;

    CanvasHelper canvas;

    Block blockScript;
    Reciever reciever;
    bool hasBeenPlaced;
    bool showingText;

    public bool ConnectedToReciever { get { return reciever != null; } }
    public bool HasValidConnection { get { return !toCloseToOtherAntenna && !toCloseToReciever && !toFarAwayFromReciever && onSameAltitudeAsReciever && ConnectedToReciever; } }

    void Awake()
    {
        // The wire stays hidden until ConnectToReciever succeeds and is hidden again on
        // disconnect.
        wire.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets hasBeenPlaced, which gates Update and the raycast handlers. The canvas reference used
    /// for prompts is also only fetched here.
    /// </summary>
    public void OnBlockPlaced()
    {
        blockScript = GetComponent<Block>();

        hasBeenPlaced = true;

        canvas = ComponentManager<CanvasHelper>.Value;
    }

    void Update()
    {
        if (!hasBeenPlaced)
            return;

        // Connect to reciever
        if (!ConnectedToReciever)
        {
            // The light is forced off while the antenna is unlinked.
            SetLight(AntennaLightState.Off);

            Reciever nearestReciever = null;
            float distance = float.MaxValue;

            // Linear scan that keeps the smallest distance and skips receivers that already hold
            // their maximum antennas. For example, with receivers at 10 and 4 units, the 4-unit
            // one wins unless it is full.
            for (int i = 0; i < Reciever.AllRecievers.Count; i++)
            {
                Reciever reciever = Reciever.AllRecievers[i];

                if (reciever.network != null && Raft_Network.IsHost)
                {
                    if (!reciever.HasMaxAntennas())
                    {
                        float distanceToReciever = Vector3.Distance(transform.position, reciever.transform.position);

                        if (distanceToReciever < distance)
                        {
                            distance = distanceToReciever;
                            nearestReciever = reciever;
                        }
                    }
                }
                else
                    return;
            }

            if (nearestReciever != null)
            {
                // Carries the receiver's ID manager and index plus this block's index, so the
                // receiving side can find both objects.
                Message_Reciever_Antenna msg = new Message_Reciever_Antenna(Messages.Reciever_Antenna_Connect, nearestReciever.network.NetworkIDManager, nearestReciever.ObjectIndex, blockScript.ObjectIndex);

                if (Raft_Network.IsHost)
                {
                    // The host broadcasts only when the local link succeeded, so peers never hear
                    // of a link the receiver refused.
                    if (ConnectToReciever(nearestReciever))
                        nearestReciever.network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                    nearestReciever.network.SendP2P(nearestReciever.network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        // Validate connection
        else
        {
            // With the receiver's battery off, the light stays off whatever the validity flags
            // say.
            if (reciever.battery.On)
            {
                if (HasValidConnection)
                    SetLight(AntennaLightState.Green);
                else
                    SetLight(AntennaLightState.Red);
            }
            else
                SetLight(AntennaLightState.Off);
        }
    }

    void OnDestroy()
    {
        // Unlinks on destruction so the receiver's antenna slot is released.
        DisconnectFromReciever();
    }

    public bool ConnectToReciever(Reciever reciever)
    {
        // A second link is refused; the caller must disconnect first.
        if (ConnectedToReciever)
            return false;

        // Set before AddAntenna and cleared again if the receiver refuses, so ConnectedToReciever
        // stays false for a full receiver.
        this.reciever = reciever;

        if (reciever.AddAntenna(this))
        {
            wire.gameObject.SetActive(true);

            wire.SetPosition(0, transform.position);
            // The wire points are set only here, when the link is made.
            wire.SetPosition(1, reciever.sockets[socketNumber].position);

            return true;
        }
        this.reciever = null;
        return false;
    }

    public void DisconnectFromReciever()
    {
        if (ConnectedToReciever)
        {
            reciever.RemoveAntenna(this);
            reciever = null;
            wire.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the "requires receiver" prompt only when no menu is open, the player is in use range
    /// and the antenna is unlinked. showingText records that this antenna raised the text, so it
    /// only hides text it showed.
    /// </summary>
    public void OnIsRayed()
    {
        if (!hasBeenPlaced)
            return;

        if (CanvasHelper.ActiveMenu == MenuType.None && Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            if (!ConnectedToReciever)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Radar/AntennaRequiresReciever"), 0, true, 0);
                showingText = true;
            }
            else
            {
                if (showingText)
                {
                    canvas.displayTextManager.HideDisplayTexts();
                    showingText = false;
                }
            }
        }
        else
        {
            if (showingText)
                canvas.displayTextManager.HideDisplayTexts();
        }
    }

    public void OnRayEnter()
    {
        
    }

    public void OnRayExit()
    {
        if (!hasBeenPlaced)
            return;

        if (showingText)
            canvas.displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// Each light object is toggled only when its active state differs from the wanted one, which
    /// avoids redundant SetActive calls. Afterwards only the light matching the state is active.
    /// </summary>
    void SetLight(AntennaLightState state)
    {
        if (light_Off.activeSelf != (state == AntennaLightState.Off))
            light_Off.SetActive(!light_Off.activeSelf);

        if (light_Green.activeSelf != (state == AntennaLightState.Green))
            light_Green.SetActive(!light_Green.activeSelf);

        if (light_Red.activeSelf != (state == AntennaLightState.Red))
            light_Red.SetActive(!light_Red.activeSelf);
    }
}
