/*
 * Removes a dead animal over time. Entering resets a shared timer and, if enabled, starts a
 * coroutine. Every 0.1 s that coroutine writes a falling "_Dissolve" shader value to each listed
 * renderer, then calls FinalDecay after decayFadeAwayDuration. UpdateState advances the timer and
 * also calls FinalDecay once maxTimeInDecayState is reached. The base FinalDecay destroys the
 * state machine's GameObject, and subclasses can override it.
 */
using System.Collections;
using UnityEngine;
public class AI_State_Decay : AI_State
{
    public float decayFadeAwayDuration = 2f;
    [SerializeField] protected bool dissolveBodyDuringDecay = true;
    public float maxTimeInDecayState = 80;
    float removeBodyTimeProgress = 0;
    public Renderer[] dissolvedRenderers;
    AI_StateMachine_Animal statemachine_animal;
    private MaterialPropertyBlock dissolveProperyBlock;
    private Coroutine dissolveCoroutine;

    public virtual void OnValidate()
    {
        // Auto-fills the renderers from the whole hierarchy only when the array exists but is
        // empty. A null array is left alone.
        if (dissolvedRenderers != null && dissolvedRenderers.Length == 0)
        {
            dissolvedRenderers = transform.root.GetComponentsInChildren<Renderer>(true);
        }
    }

    protected override void Start()
    {
        base.Start();
        statemachine_animal = (AI_StateMachine_Animal)stateMachine;
    }

    public override void EnterState()
    {
        base.EnterState();
        removeBodyTimeProgress = 0;
        if(dissolveBodyDuringDecay)
        {
            dissolveCoroutine = StartCoroutine(DissolveBody());
        }
      
    }
    public override void ExitState()
    {
        base.ExitState();
        // Stopping the coroutine on exit keeps it from calling FinalDecay after the state has been
        // left.
        if (dissolveBodyDuringDecay && dissolveCoroutine != null)
        {
            StopCoroutine(dissolveCoroutine);
            dissolveCoroutine = null;
        }
    }
    public override void UpdateState()
    {        
        base.UpdateState();
        // This timer also drives the dissolve coroutine. The coroutine never advances it itself,
        // so the dissolve moves only as fast as this state is updated.
        removeBodyTimeProgress += Time.deltaTime;
        if (removeBodyTimeProgress >= maxTimeInDecayState)
        {
            FinalDecay();
        }
    }

    /// <summary>
    /// Hook run at final decay; the base does nothing and returns true.
    /// </summary>
    protected virtual bool CheckToSpawnOnDecay() { return true; }

    protected virtual void FinalDecay()
    {
        RemoveEntity();
    }

    protected void RemoveEntity()
    {
        if (stateMachine != null)
        {
            Destroy(stateMachine.gameObject);
        }
    }



    protected IEnumerator DissolveBody()
    {
        //This value should be linked to the time it takes the animal to decay.
        //The decay time is also the time between the animal dieing and decaying
        //The dissolve time is the time it takes to fully remove the animal.      
        while (removeBodyTimeProgress < decayFadeAwayDuration)
        {                  
            DissolveRendererBody(removeBodyTimeProgress, decayFadeAwayDuration);
            yield return new WaitForSeconds(0.1f);
        }
        FinalDecay();
    }

    protected void DissolveRendererBody(float currentProgress, float totallDissolveTime)
    {
        //Create Property Block only once
        if (dissolveProperyBlock == null)
        {
            dissolveProperyBlock = new MaterialPropertyBlock();
        }

        //Dissolve all renderers using a property block.
        if (dissolvedRenderers != null && dissolvedRenderers.Length > 0)
        {
            foreach (Renderer dissolvedRenderer in dissolvedRenderers)
            {
                dissolvedRenderer.GetPropertyBlock(dissolveProperyBlock);
                // One minus the progress normalized over 0 to totallDissolveTime, so the value
                // falls as the timer rises.
                dissolveProperyBlock.SetFloat("_Dissolve", 1 - Helper.NormalizeValue(currentProgress, 0, totallDissolveTime));
                dissolvedRenderer.SetPropertyBlock(dissolveProperyBlock);
            }
        }
        else
        {
            Debug.Log("No renderers to be dissolved are assigned", gameObject);
        }
    }

}
