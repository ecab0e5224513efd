/*
 * Gives a group of mesh renderers one private material copy and animates its shader properties
 * from the float, colour and vector effects of a material state asset. On first use the first
 * renderer's shared material is copied, the copy is assigned to every renderer, and the uncopied
 * material is kept as the reference for restoring values. Activating a state tweens each property
 * to its target, building looping sequences once per effect and restarting them later.
 * Deactivating pauses those loops and tweens each property back to the reference value.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// This class can be put on any GameObject with a MeshRenderer and a Material on it. This is what child classes 
/// derive from to utilize the BlueprintBase_MaterialState.
/// </summary>
public class BlueprintBase_MSPlayer : MonoBehaviour
    {
    /// <summary>
    /// Working copy assigned to every renderer when TryCacheMaterial creates it, so tweening it
    /// changes only this player's meshes.
    /// </summary>
    [HideInInspector]
    public Material myMaterial;
    /// <summary>
    /// Source of restore values for DeactivateMaterialStateEffect; if it were the tweened material
    /// itself, restore tweens would target the current values.
    /// </summary>
    [HideInInspector]
    public Material originalMaterial;
    [HideInInspector]
    public MeshRenderer[] meshRenderers;

    [HideInInspector]
    public bool isShowing;

    /// <summary>
    /// Looping sequences keyed by the effect object by reference, so one effect listed in two
    /// states shares a sequence, and each player keeps its own set.
    /// </summary>
    private readonly Dictionary<object, Sequence> effectSequences = new Dictionary<object, Sequence>();

    /// <summary>
    /// Does nothing for an effect whose loop was never built; the sequence stays cached so a later
    /// activation restarts it.
    /// </summary>
    private void PauseEffectSequence(object effect)
        {
        Sequence seq;
        if (effectSequences.TryGetValue(effect, out seq))
            {
            seq.Pause();
            }
        }

    public virtual void Awake()
        {
        meshRenderers = GetComponentsInChildren<MeshRenderer>();
        // Caching eagerly makes the renderers show the copy from the start rather than on first
        // activation.
        TryCacheMaterial();
        }

    /// <summary>
    /// The body runs only while myMaterial is null, so later calls are cheap and a material
    /// supplied beforehand is kept and not reassigned to the renderers.
    /// </summary>
    private void TryCacheMaterial()
        {
        if (myMaterial == null)
            {
            // Refetches when Awake has not filled the array yet; index 0 is read next, so at least
            // one MeshRenderer must exist.
            if(meshRenderers == null || meshRenderers.Length == 0)
                {
                meshRenderers = GetComponentsInChildren<MeshRenderer>();
                }
            if(meshRenderers[0] != null)
                {
                myMaterial = new Material(meshRenderers[0].sharedMaterial);
                myMaterial.name = myMaterial.name + "_msplayer";
                }
            if (myMaterial != null )
                {
                // Taken before ApplyMyMaterial replaces the renderers' material; afterwards
                // meshRenderers[0].sharedMaterial would return the copy itself.
                originalMaterial = meshRenderers[0].sharedMaterial;
                }
            ApplyMyMaterial();
            }
        }

    private void ApplyMyMaterial()
        {
        // Assigning sharedMaterial avoids Unity creating a further per-renderer instance, keeping
        // every renderer on the one copy.
        for(int i = 0, s = meshRenderers.Length; i < s; i++)
            {
            meshRenderers[i].sharedMaterial = myMaterial;
            }
        }

    // STATE SEQUENCES ------------------------------------------
    public Sequence BuildFloatSequence(BlueprintBase_MaterialState.FloatStateEffect fse)
        {
        // Builds one pass of tween then wait, repeated forever (-1 loops) for looping motions.
        // With duration 1 and loopDelay 0.5 each Restart loop lasts 1.5 s; Yoyo plays the pass
        // backwards on alternate loops, so the wait also precedes the return tween.
        Sequence mySequence = DOTween.Sequence();
        mySequence.SetEase(fse.SE.stateEffectEase);
        // The tween targets modifyValue as an absolute value, not an offset from the current one.
        float valueBeforeStart = fse.modifyValue;
        mySequence.Append(myMaterial.DOFloat(valueBeforeStart, fse.SE.materialProperty, fse.SE.duration));
        mySequence.AppendInterval(fse.SE.loopDelay);
        if(fse.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
            {
            mySequence.SetLoops(-1, LoopType.Restart);
            }
        else if(fse.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo)
            {
            mySequence.SetLoops(-1, LoopType.Yoyo);
            }

        return mySequence;
        }

    public Sequence BuildColorSequence(BlueprintBase_MaterialState.ColorStateEffect cse)
        {
        Sequence mySequence = DOTween.Sequence();
        mySequence.SetEase(cse.SE.stateEffectEase);
        // Same shape as the float sequence, tweening to targetColor.
        mySequence.Append(myMaterial.DOColor(cse.targetColor, cse.SE.materialProperty, cse.SE.duration));
        mySequence.AppendInterval(cse.SE.loopDelay);
        if(cse.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
            {
            mySequence.SetLoops(-1, LoopType.Restart);
            }
        else if(cse.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo)
            {
            mySequence.SetLoops(-1, LoopType.Yoyo);
            }

        return mySequence;
        }

    public Sequence BuildVectorSequence(BlueprintBase_MaterialState.VectorStateEffect vse)
        {
        Sequence mySequence = DOTween.Sequence();
        mySequence.SetEase(vse.SE.stateEffectEase);
        // Vector effects are tweened through DOVector, so targetVector keeps its raw values.
        mySequence.Append(myMaterial.DOVector(vse.targetVector, vse.SE.materialProperty, vse.SE.duration));
        mySequence.AppendInterval(vse.SE.loopDelay);
        if(vse.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
            {
            mySequence.SetLoops(-1, LoopType.Restart);
            }
        else if(vse.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo)
            {
            mySequence.SetLoops(-1, LoopType.Yoyo);
            }

        return mySequence;
        }
    // STATE SEQUENCES ------------------------------------------

    public void ActivateMaterialStateEffect(BlueprintBase_MaterialState state, float? overrideDuration = null)
        {
        // A null state is ignored, but each of the state's three arrays must be non-null because
        // its Length is read.
        if(state == null)
            {
            return;
            }
        float duration = 0;
        // Caching first lets activation work even when it is called before Awake.
        TryCacheMaterial();
        for(int i = 0; i < state.floatEffects.Length; i++)
            {
            BlueprintBase_MaterialState.FloatStateEffect se = state.floatEffects[i];
            if(se != null)
                {
                // The override reaches only Once tweens; looping sequences keep the SE.duration
                // baked in when first built. Passing 0f makes Once effects snap to their targets.
                duration = overrideDuration.HasValue ? overrideDuration.Value : se.SE.duration;
                if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.Once)
                    {
                    // Once tweens are not stored in effectSequences, so nothing here pauses them.
                    myMaterial.DOFloat(se.modifyValue, se.SE.materialProperty, duration).SetEase(se.SE.stateEffectEase);
                    }
                else if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo
                    || se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
                    {
                    // A looping sequence is built once per player and effect, then restarted on
                    // later calls, so each player animates its own material.
                    Sequence seq;
                    if (!effectSequences.TryGetValue(se, out seq))
                        {
                        seq = BuildFloatSequence(se);
                        effectSequences[se] = seq;
                        }
                    // Restart(true) rewinds and replays from the start, including any delay, even
                    // if the sequence was paused.
                    seq.Restart(true);
                    }
                }
            }
        for(int i = 0; i < state.colorEffects.Length; i++)
            {
            BlueprintBase_MaterialState.ColorStateEffect se = state.colorEffects[i];
            if(se != null)
                {
                duration = overrideDuration.HasValue ? overrideDuration.Value : se.SE.duration;
                if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.Once)
                    {
                    myMaterial.DOColor(se.targetColor, se.SE.materialProperty, duration).SetEase(se.SE.stateEffectEase);
                    }
                else if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo
                    || se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
                    {
                    Sequence seq;
                    if (!effectSequences.TryGetValue(se, out seq))
                        {
                        seq = BuildColorSequence(se);
                        effectSequences[se] = seq;
                        }
                    seq.Restart(true);
                    }
                }
            }
        for(int i = 0; i < state.vectorEffects.Length; i++)
            {
            BlueprintBase_MaterialState.VectorStateEffect se = state.vectorEffects[i];
            if(se != null)
                {
                duration = overrideDuration.HasValue ? overrideDuration.Value : se.SE.duration;
                if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.Once)
                    {
                    myMaterial.DOVector(se.targetVector, se.SE.materialProperty, duration).SetEase(se.SE.stateEffectEase);
                    }
                else if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo
                    || se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
                    {
                    Sequence seq;
                    if (!effectSequences.TryGetValue(se, out seq))
                        {
                        seq = BuildVectorSequence(se);
                        effectSequences[se] = seq;
                        }
                    seq.Restart(true);
                    }
                }
            }
        }

    public void DeactivateMaterialStateEffect(BlueprintBase_MaterialState state, float? overrideDuration = null)
        {
        // An object inactive in the hierarchy is skipped, leaving its loops and properties as they
        // are.
        if(state == null || !gameObject.activeInHierarchy)
            {
            return;
            }
        float duration = 0;

        TryCacheMaterial();
        for(int i = 0; i < state.floatEffects.Length; i++)
            {
            BlueprintBase_MaterialState.FloatStateEffect se = state.floatEffects[i];
            // A looping effect that was never activated has no sequence to pause.
            if(se != null && (se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo
                || se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart))
                {
                // Pausing before the restore tween keeps the loop from writing the property while
                // it returns.
                PauseEffectSequence(se);
                }
            if(se != null)
                {
                duration = overrideDuration.HasValue ? overrideDuration.Value : se.SE.duration;
                // Each float property returns to originalMaterial's value over the chosen duration
                // with the effect's own ease.
                float? originalValue = originalMaterial.GetFloat(se.SE.materialProperty);
                if(originalValue != null)
                    {
                    myMaterial.DOFloat(originalValue.Value, se.SE.materialProperty, duration).SetEase(se.SE.stateEffectEase);
                    }
                }
            }
        for(int i = 0; i < state.colorEffects.Length; i++)
            {
            BlueprintBase_MaterialState.ColorStateEffect se = state.colorEffects[i];
            if(se != null && (se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo
                || se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart))
                {
                PauseEffectSequence(se);
                }
            if(se != null)
                {
                duration = overrideDuration.HasValue ? overrideDuration.Value : se.SE.duration;
                // Colours and vectors return the same way, each tweened to originalMaterial's
                // value over the chosen duration.
                Color originalValue = originalMaterial.GetColor(se.SE.materialProperty);
                myMaterial.DOColor(originalValue, se.SE.materialProperty, duration).SetEase(se.SE.stateEffectEase);
                }
            }
        for(int i = 0; i < state.vectorEffects.Length; i++)
            {
            BlueprintBase_MaterialState.VectorStateEffect se = state.vectorEffects[i];
            if(se != null)
                {
                if(se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopYoYo
                    || se.SE.stateEffectMotion == BlueprintBase_MaterialState.StateEffectMotion.LoopRestart)
                    {
                    PauseEffectSequence(se);
                    }
                if(se != null)
                    {
                    duration = overrideDuration.HasValue ? overrideDuration.Value : se.SE.duration;
                    Vector4 originalValue = originalMaterial.GetVector(se.SE.materialProperty);
                    myMaterial.DOVector(originalValue, se.SE.materialProperty, duration).SetEase(se.SE.stateEffectEase);
                    }
                }
            }
        }
    }
