/*
 * Connects a Fuel component to the network. On the host, each unit burned off becomes a -1 message
 * to the other peers. A local player who looks at it while holding the fuel item in inventory can
 * press Interact to add one unit: the host applies this and broadcasts it, while a client sends it
 * to the host. Incoming messages go through OnFuelMessage into AddFuel, which applies the change
 * and, for additions, removes the item and plays the placing animation.
 */
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
[RequireComponent(typeof(Fuel))]
public class FuelNetwork : MonoBehaviour, IRaycastable
{
    /// <summary>
    /// Its ObjectIndex addresses the fuel messages to the matching object on other peers.
    /// </summary>
    [SerializeField] private MonoBehaviour_ID reciever;

    public Fuel Fuel => fuel;
    private Fuel fuel;
    private Raft_Network network;
    private Network_Player localPlayer;
    private DisplayTextManager displayText;


    private void Awake() => fuel = GetComponent<Fuel>();


    private void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;
        displayText = ComponentManager<DisplayTextManager>.Value;

        // Only the host subscribes, so consumption is announced from the machine that runs the
        // burn timer.
        if (Raft_Network.IsHost)
            fuel.OnFuelRemovedEvent += OnFuelRemoved;
    }

    private void OnFuelRemoved()
    {
        // The amount is -1, so receivers change only the count and skip the inventory and
        // animation steps.
        Message_Fuel _msg = new Message_Fuel(Messages.Fuel_Increment, network.NetworkIDManager, reciever.ObjectIndex, localPlayer.steamID, -1);
        network.RPC(_msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    public bool OnFuelMessage(Message_Fuel msgFuel)
    {
        // The sender's ID picks the player to animate; if no player matches, the count still
        // changes.
        Network_Player _player = network.GetPlayerFromID(msgFuel.SteamID);
        return AddFuel(_player, msgFuel.incrementAmount);
    }

    private bool AddFuel(Network_Player player, int incrementAmount)
    {
        bool _adding = incrementAmount > 0;

        // Removals are always applied, but additions are refused while full and return false.
        if (fuel.HasMaxFuel() && _adding)
            return false;

        fuel.AddFuel(incrementAmount);

        // only happens if adding fuel to the boiler
        if (_adding && player != null)
        {
            // Every peer animates the player, but only the peer where that player is local removes
            // the item from inventory.
            if (player.IsLocalPlayer)
                player.Inventory.RemoveItem(fuel.fuelItem.UniqueName, incrementAmount);

            player.Animator.SetAnimation(PlayerAnimation.Trigger_Plant);
        }
        return true;
    }

    public void OnIsRayed()
    {
        if (displayText == null)
            displayText = ComponentManager<DisplayTextManager>.Value;

        if (CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy 
        || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance)
        || fuel.HasMaxFuel() || localPlayer == null)
        {
            displayText.HideDisplayTexts();
            return;
        }

        if (fuel == null || fuel.fuelItem == null)
            return;

        int _amount = localPlayer.Inventory.GetItemCount(fuel.fuelItem);

        if (!fuel.HasMaxFuel() && _amount > 0)
        {
            LocalizationParameters.itemX = fuel.fuelItem.settings_Inventory.DisplayName;
            displayText.ShowText(
                Helper.GetTerm("Game/PlaceItemX"),
                MyInput.Keybinds["Interact"].MainKey);

            // add fuel to furnace
            if (MyInput.GetButtonDown("Interact"))
            {
                Message_Fuel _msg = new Message_Fuel(Messages.Fuel_Increment, network.NetworkIDManager, reciever.ObjectIndex, localPlayer.steamID, 1);

                // The host applies the change at once and tells the others; a client only sends
                // the request to the host, so its count is not changed here.
                if (Raft_Network.IsHost)
                {
                    AddFuel(localPlayer, 1);
                    network.RPC(_msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                    network.SendP2P(network.HostID, _msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        else
        {
            displayText.HideDisplayTexts();
        }
    }

    public void OnRayEnter() { }

    public void OnRayExit()
    {
        if (displayText != null)
            displayText.HideDisplayTexts();
    }
}

[System.Serializable]
public class Message_Fuel : Message_NetworkBehaviour_ID_SteamID
{
    public int incrementAmount;

    public Message_Fuel(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, CSteamID steamID, int incrementFuel)
    : base(type, behaviour, networkID_ObjectIndex, steamID)
    {
        this.incrementAmount = incrementFuel;
    }
}
