/*
 * Makes the angler fish flash its light when hit and keeps its material emission in step with that
 * light. OnDamageTaken starts the light affector and schedules ResetLight by name only while the
 * fish is alive. On every hit it restarts one emission coroutine, which follows the light's range
 * each frame until the same delay ends and then pins the intensity at 2.7.
 */
using System.Collections;

using UnityEngine;


public class AI_StateMachine_AnglerFish : AI_StateMachine_Animal
{
    public EnvironmentLightAffector lightAffector;
    public Renderer rend;
    private MaterialPropertyBlock emissionBlock;
    private Coroutine routine_emission;

    public float timeResetLightAfterDamageTaken = 1.5f;

    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
        if (!networkBehaviour.networkEntity.IsDead)
        {
            lightAffector.PlayAffector(EnvironmentLightAffector.AffectorID.ElectricityWater);
            // Invoke finds the method by its name string, so renaming ResetLight silently stops
            // the soft reset.
            Invoke("ResetLight", timeResetLightAfterDamageTaken);
        }

        // Stopping the previous run keeps a single coroutine writing the emission, so rapid hits
        // restart the timer.
        if (routine_emission != null)
            StopCoroutine(routine_emission);

        routine_emission = StartCoroutine(MatchMaterialIntensityToLightRange(timeResetLightAfterDamageTaken));
    }
    IEnumerator MatchMaterialIntensityToLightRange(float time)
    {
        if (emissionBlock == null)
            emissionBlock = new MaterialPropertyBlock();

        rend.GetPropertyBlock(emissionBlock);
        float passedTime = 0;
        while(passedTime < time)
        {
            passedTime += Time.deltaTime;
            float val = Helper.MapValue(0, 8, lightAffector.targetLight.range/10f, 0, 2.7f);
            emissionBlock.SetFloat("_EmissionIntensity", val);
            rend.SetPropertyBlock(emissionBlock);
            yield return null;
        }

        emissionBlock.SetFloat("_EmissionIntensity", 2.7f);
        rend.SetPropertyBlock(emissionBlock);
    }
    void ResetLight()
    {
        lightAffector.StopAffectorsSoft(3f);
    }
}
