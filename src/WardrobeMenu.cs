/*
 * Drives the outfit picker for the local player. Start wires each button to pick an outfit by its
 * index, and opening the menu loads each outfit's sprite onto its button before highlighting the
 * current outfit after a short delay. Picking an outfit moves the highlight and full-body preview
 * at once. A changed outfit is applied and sent to others on the host, or sent to the host by a
 * client. While a wardrobe is registered in the static field, Update closes it when the player is
 * missing, too far away or dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class WardrobeMenu : MonoBehaviour
{
    [FMODUnity.EventRef]
    [SerializeField] private string eventRef_click = "event:/ui/click_soft";

    [SerializeField] private RectTransform selectedHighlight;
    [SerializeField] private Image wholeOutfitImage;
    [SerializeField] private Button[] outfitButtons;

    Network_Player localPlayer;

    public float maxDistanceToWardrobe = 5f;

    /// <summary>
    /// Shared by every menu instance; cleared on disable and whenever Update closes the wardrobe.
    /// </summary>
    public static Block_Wardrobe wardrobeOpened;

    CanvasHelper canvas;

    void Start()
    {
        // Get the localPlayer
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        // Get the local player canvas
        canvas = ComponentManager<CanvasHelper>.Value;

        for (int i = 0; i < outfitButtons.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own index and button rather than
            // the value left after the loop.
            int index = i;
            Button button = outfitButtons[i];
            outfitButtons[i].onClick.AddListener(delegate { OutfitButtonPressed(button, index); });
        }
    }

    void OnDisable()
    {
        wardrobeOpened = null;
    }

    public void MenuOpen()
    {
        // Get the localPlayer
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        // Set avaible outfit unlocked sprites
        for (int i = 0; i < outfitButtons.Length; i++)
        {
            // Buttons beyond the model's outfit count keep their current sprite and only log.
            if (i >= localPlayer.currentModel.outfits.Length)
            {
                Debug.Log("Can't set sprite to " + outfitButtons[i].name);
            }
            else
            {
                outfitButtons[i].GetComponent<Image>().sprite = localPlayer.currentModel.outfits[i].sprite;
            }
        }

        // Highlighting runs 0.1 seconds later through MenuOpenLate rather than in this call.
        Invoke(nameof(MenuOpenLate), 0.1f);
    }

    void MenuOpenLate()
    {
        // Get the localPlayer
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        
        int outfitIndex = localPlayer.characterSettings.OutfitIndex;
        SelectOutfitUI(outfitIndex);
    }


    public void OutfitButtonPressed(Button button, int outfitIndex)
    {
        // Get the localPlayer
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        if (!string.IsNullOrEmpty(eventRef_click))
        {
            FMODUnity.RuntimeManager.PlayOneShot(eventRef_click);
        }

        SelectOutfitUI(outfitIndex);

        // Not repeat the same outfit again because it is visually set up previusly 
        if (localPlayer.characterSettings.OutfitIndex != outfitIndex)
        {
            var message = new Message_NetworkBehaviour_Int(Messages.Character_ChangeOutfit, localPlayer, outfitIndex);

            // On the host the outfit is applied locally and broadcast only if ApplyOutfit
            // succeeds; a client changes only the UI here and sends the request over P2P.
            if (Raft_Network.IsHost)
            {
                if (localPlayer.ApplyOutfit(outfitIndex))
                {
                    localPlayer.Network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable,NetworkChannel.Channel_Game);
                }
            }
            else
            {
                localPlayer.SendP2P(message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    private void SelectOutfitUI(int outfitIndex)
    {
        // Out-of-range indices leave the highlight and preview unchanged, such as -1 or any index
        // at or past either the button count or the model's outfit count.
        if (outfitIndex < 0 || outfitIndex >= outfitButtons.Length || outfitIndex >= localPlayer.currentModel.outfits.Length)
        {
            return;
        }

        Button button = outfitButtons[outfitIndex];
        if (button == null) return;
        // Select square
        selectedHighlight.position = button.GetComponent<RectTransform>().position;

        // Change whole body image
        wholeOutfitImage.sprite = localPlayer.currentModel.outfits[outfitIndex].fullBodySprite;
    }

    void Update()
    {
        // Block_Wardrobe wardrobeOpened is static because only one menu should be opened at the same time
        if (wardrobeOpened == null) return;

        // Get the localPlayer
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        if (localPlayer == null)
        {
            wardrobeOpened.Close();
            wardrobeOpened = null;
            return;
        } 

        // Example: with the default of 5, standing 6 units from the wardrobe closes it.
        if (Vector3.Distance(localPlayer.transform.position, wardrobeOpened.transform.position) > maxDistanceToWardrobe ||
            localPlayer.Stats.IsDead)
        {
            wardrobeOpened.Close();
            wardrobeOpened = null;
        }
    }
}
