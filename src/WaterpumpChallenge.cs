/*
 * A pump that follows the powered state of an electricity mesh path. Update compares the cached
 * active flag with HasElectricity. Only on a change does CheckElectricity store the new value, and
 * ToggleMisc then switches the particles, pipe shader offset, electricity effect, sounds and
 * generator animator together. While unpowered, looking at the pump shows a hint text.
 * WaterChallenge reads Active to decide whether the pipe chain runs.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
public class WaterpumpChallenge : MonoBehaviour, IRaycastable
{
    [SerializeField] private MeshPathBase_Electricity meshPathElectricity;

    [SerializeField] private List<Transform> electricityPathPoints = new List<Transform>();
    [SerializeField] private GameObject pumpedParticleEmitter;

    [SerializeField] private Renderer pumpPipeRenderer;
    [SerializeField] private float vertexOffsetMultiplier = 0.05f;

    [SerializeField] private VFX_Electricity electricityVFX;

    [SerializeField] private Animator generatorAnimator;
    [SerializeField] private StudioEventEmitter generatorEmitter;

    [SerializeField] private StudioEventEmitter eventEmitter_PumpWater;

    [SerializeField] private string localizationTerm = string.Empty;

    DisplayTextManager displayTextManager;

    MaterialPropertyBlock mpb;

    bool active;
    public bool Active { get { return active; } }

    private void Start()
    {
        if (electricityVFX != null)
        {
            List<Vector3> simPoints = new List<Vector3>();
            foreach (Transform t in electricityPathPoints)
            {
                simPoints.Add(t.position);
            }
            // The effect points are captured once at Start. Moving the path transforms afterwards
            // does not update the effect.
            electricityVFX.Init(simPoints);
            electricityVFX.SetActive(false);
        }        

        // Applies the initial state here because Update only reacts to changes. Without this, a
        // pump that starts unpowered would never have ToggleMisc run.
        CheckElectricity();
    }

    private void Update()
    {       
        if (meshPathElectricity == null)
        {
            Debug.Log("Meshpath base is null, assign it", this.gameObject);
            return;
        }
        if(active != meshPathElectricity.HasElectricity)
        {
            CheckElectricity();
        }
    }

    public void OnIsRayed()
    {
        if (!active)
        {
            string terms = Helper.GetTerm(localizationTerm);
            if (terms.IsNullOrEmpty())
            {
                // Falls back to the raw term when no localized text is found.
                terms = localizationTerm;
            }
            // displayTextManager is fetched in OnRayEnter, so this depends on OnRayEnter having
            // run first.
            displayTextManager.ShowText(terms);
        }
    }


    public void OnRayEnter()
    {
        if (displayTextManager == null)
        {
            displayTextManager = ComponentManager<DisplayTextManager>.Value;
        }
    }
    public void OnRayExit()
    {
        if (displayTextManager != null)
        {
            displayTextManager.HideDisplayTexts();
        }
    }

    private void CheckElectricity()
    {
        active = meshPathElectricity.HasElectricity;

        ToggleMisc(active);
    }
    private void ToggleMisc(bool value)
    {
        if (pumpedParticleEmitter != null)
        {
            pumpedParticleEmitter.gameObject.SetActiveSafe(value);
        }

        if(mpb == null) mpb = new MaterialPropertyBlock();
        // Only material index 1 of the pipe renderer gets the offset. The other materials are left
        // as they are.
        pumpPipeRenderer.GetPropertyBlock(mpb, 1);
        mpb.SetFloat("_VertexOffsetMultiplier", (value)? vertexOffsetMultiplier : 0);
        pumpPipeRenderer.SetPropertyBlock(mpb, 1);

        if (electricityVFX != null)
        {
            electricityVFX.SetActive(value);
        }

        if (value)
        {
            eventEmitter_PumpWater.PlaySafe();
            generatorEmitter.PlaySafe();
        }
        else
        {
            eventEmitter_PumpWater.StopSafe();
            generatorEmitter.StopSafe();
        }

        generatorAnimator.SetBool("On", value);
    }
}
