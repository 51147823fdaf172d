/*
 * Lets the local player plant this item's seed into a crop plot under the cursor. Each frame,
 * Update raycasts for a block tagged Cropplot within use distance. A full or unsuitable plot hides
 * the prompt, while a suitable one shows a plant prompt and sends a Message_PlantSeed on Interact.
 * The host plants at once and forwards the message, while a client only sends it with SendP2P.
 * isDisplayingText lets the prompt be hidden once after leaving a plot.
 */
using UnityEngine;

public class PlantComponent : MonoBehaviour
{
    [SerializeField]
    private Plant plantPrefab;

    [SerializeField]
    private PlantManager plantManager;

    private bool isDisplayingText;

    private Network_Player playerNetwork;

    private CanvasHelper canvas;

    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Update()
    {
        if (CanvasHelper.ActiveMenu != 0 || !playerNetwork.IsLocalPlayer)
        {
            return;
        }

        Cropplot cropplot = GetCropplot();
        if (cropplot != null)
        {
            if (cropplot.IsFull)
            {
                if (isDisplayingText)
                {
                    canvas.displayTextManager.HideDisplayTexts(0);
                    isDisplayingText = false;
                }
                return;
            }

            if (cropplot.AcceptsPlantType(plantPrefab.item))
            {
                // itemX is set before the term is fetched, since the prompt names this plant's
                // item.
                LocalizationParameters.itemX = plantPrefab.item.settings_Inventory.DisplayName;
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PlantItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, false);
                isDisplayingText = true;
                if (MyInput.GetButtonDown("Interact"))
                {
                    isDisplayingText = false;
                    canvas.displayTextManager.HideDisplayTexts(0);
                    Message_PlantSeed message_PlantSeed = new Message_PlantSeed(Messages.PlantManager_PlantSeed, plantManager, cropplot, plantPrefab, false);
                    if (Raft_Network.IsHost)
                    {
                        // Only the host draws a unique object index and decides, from whether it
                        // is raining now, if the seed starts watered. The same values go into the
                        // local plant and into the message.
                        message_PlantSeed.plantObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                        message_PlantSeed.waterPlantedSeed = ComponentManager<WeatherManager>.Value.GetCurrentWeatherType() == UniqueWeatherType.Rain;
                        plantManager.PlantSeed(cropplot, plantPrefab, message_PlantSeed.plantObjectIndex, message_PlantSeed.waterPlantedSeed, treatAsPlayerPlanted: true);
                        playerNetwork.Network.RPC(message_PlantSeed, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    else
                    {
                        // A client sends index 0 and does not plant locally.
                        message_PlantSeed.plantObjectIndex = 0u;
                        playerNetwork.SendP2P(message_PlantSeed, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
            else
            {
                // Hides on every frame spent over an unsuitable plot, whatever isDisplayingText
                // holds.
                isDisplayingText = false;
                canvas.displayTextManager.HideDisplayTexts(0);
            }
        }
        else if (isDisplayingText)
        {
            canvas.displayTextManager.HideDisplayTexts(0);
            isDisplayingText = false;
        }
    }

    public void OnDeSelect()
    {
        if (canvas != null)
        {
            canvas.displayTextManager.HideDisplayTexts();
            isDisplayingText = false;
        }
    }

    /// <summary>
    /// Returns null on a miss, a hit beyond Player.UseDistance, or a hit whose transform is not
    /// tagged Cropplot.
    /// </summary>
    private Cropplot GetCropplot()
    {
        RaycastHit hitInfo;
        if (Helper.HitAtCursor(out hitInfo, Player.UseDistance, LayerMasks.MASK_Block, QueryTriggerInteraction.UseGlobal) && hitInfo.transform.tag == "Cropplot")
        {
            return hitInfo.transform.gameObject.GetComponent<Cropplot>();
        }

        return null;
    }
}
