/*
 * Shows an antenna's status by toggling child warning objects from flags on a Reciever_Antenna,
 * choosing either the check mark or the error image, then restarting the panel.
 */
using UnityEngine;

public class AntennaPanel : MonoBehaviour
{
    [SerializeField]
    GameObject error_CloseToReciever;
    [SerializeField]
    GameObject error_FarAwayFromReciever;
    [SerializeField]
    GameObject error_CloseToOtherAntenna;
    [SerializeField]
    GameObject error_WrongAltitude;
    [SerializeField]
    GameObject error_notConnected;
    [SerializeField]
    GameObject errorImage;
    [SerializeField]
    GameObject checkboxImage;


    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void RefreshUI(Reciever_Antenna antenna)
   {
        // A null antenna shows only the not-connected warning and the error image.
        if (antenna == null)
        {
            HideStandardErrors();
            error_notConnected.SetActive(true);
            checkboxImage.SetActive(false);
            errorImage.SetActive(true);
        }
        else
        {
            error_notConnected.SetActive(false);
            error_CloseToReciever.SetActive(antenna.toCloseToReciever);
            error_FarAwayFromReciever.SetActive(antenna.toFarAwayFromReciever);
            error_CloseToOtherAntenna.SetActive(antenna.toCloseToOtherAntenna);
            error_WrongAltitude.SetActive(!antenna.onSameAltitudeAsReciever);
            checkboxImage.SetActive(antenna.HasValidConnection);
            // Reads the check mark's own active state, so the error image shows exactly when the
            // connection is invalid.
            errorImage.SetActive(!checkboxImage.activeSelf);
        }
        // Deactivating then activating leaves the panel visible and reruns enable handlers on it
        // and its children, even if it was already shown.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    void HideStandardErrors()
    {
        error_CloseToReciever.SetActive(false);
        error_FarAwayFromReciever.SetActive(false);
        error_CloseToOtherAntenna.SetActive(false);
        error_WrongAltitude.SetActive(false);
    }
}
