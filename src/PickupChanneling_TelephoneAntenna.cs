/*
 * Drives the look and sound of a channeled pull from a telephone antenna. While the component is
 * enabled, the antenna mesh glows and a loop plays. Disabling it turns the glow off, stops the
 * loop and plays a success sound. The channel overrides wrap the base PickupChanneling steps: they
 * show a line from startPoint to the player's rope point while channeling and hide it on cancel,
 * and a pull sound starts and stops with the line.
 */
using UnityEngine;

/// <summary>
/// Handles Radio tower pickup on Telephone antennas for AntennaHeart pickups
/// </summary>
public class PickupChanneling_TelephoneAntenna : PickupChanneling
{
    [SerializeField]
    LineRenderer line;
    [SerializeField]
    Transform startPoint;
    [SerializeField]
    MeshRenderer antenna;
    [SerializeField]
    private FMODUnity.StudioEventEmitter emitter_antenna;
    [SerializeField]
    private FMODUnity.StudioEventEmitter emitter_pull;
    [SerializeField, FMODUnity.EventRef]
    private string eventRef_success;
    /// <summary>
    /// Reused for every emission change. The block is read from the antenna before each write, so
    /// other overrides already on the renderer survive.
    /// </summary>
    private MaterialPropertyBlock matPropBlock;
    private Transform leftHandRopeTransform;
    /// <summary>
    /// Set by OnApplicationQuit, which Unity calls before the shutdown OnDisable, so quitting does
    /// not reset the glow or play the success sound.
    /// </summary>
    bool isQuitting;

    void OnEnable()
    {
        if (matPropBlock == null)
            matPropBlock = new MaterialPropertyBlock();

        antenna.GetPropertyBlock(matPropBlock);
        matPropBlock.SetFloat("_EmissionSwitch", 1);
        antenna.SetPropertyBlock(matPropBlock);

        if (emitter_antenna != null)
        {
            emitter_antenna.Play();
        }
    }

    void OnDisable()
    {
        if (matPropBlock == null)
            matPropBlock = new MaterialPropertyBlock();

        if (!isQuitting)
        {
            antenna.GetPropertyBlock(matPropBlock);
            matPropBlock.SetFloat("_EmissionSwitch", 0);
            antenna.SetPropertyBlock(matPropBlock);

            FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_success, startPoint.position);
            if (emitter_antenna != null)
            {
                emitter_antenna.Stop();
            }
        }
    }

    private void OnApplicationQuit()
    {
        isQuitting = true;
    }

    protected override void InitiateChannel()
    {
        base.InitiateChannel();
        line.enabled = true;

        if (emitter_pull != null)
        {
            emitter_pull.Play();
        }
    }

    protected override void ProgressChannel(float time)
    {
        base.ProgressChannel(time);
        line.SetPosition(0, startPoint.position);

        // In first person the rope point is passed through Helper.WorldPointToFOVPoint before use.
        // In third person the world position is used directly.
        if (player.currentModel.thirdPersonSettings.ThirdPersonModel)
        {
            line.SetPosition(1, player.currentModel.ropeConnectTransform.position);
        }
        else
        {
            line.SetPosition(1, Helper.WorldPointToFOVPoint(player.currentModel.ropeConnectTransform.position));
        }
    }

    protected override void CancelChannel()
    {
        base.CancelChannel();
        line.enabled = false;

        if (emitter_pull != null)
        {
            emitter_pull.Stop();
        }
    }
}
