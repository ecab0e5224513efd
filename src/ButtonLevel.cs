/*
 * Draws one level variant of a building button. Show turns its mesh renderers on once, then
 * applies a material state from BlueprintBase's buttonStates, chosen by building state and
 * selection. Hide turns the renderers off. The material chosen is kept in priorState, so an
 * Invalid or unlisted state reapplies it with 0.3. After each material change, the attached
 * RandomAnimatedCharacterPlayer, if there is one, gets the state; Hide passes Invalid.
 */
using System;
using ServerData.Buildings;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
public class ButtonLevel : BlueprintBase_MSPlayer
{
    [Header("Level Visualization Settings")]
    public IntRange LevelRange;

    [Header("Material State Settings")]
    [Tooltip("What index in BlueprintBase ButtonState array should I use?")]
    public int myButtonStateIndex;

    /// <summary>
    /// Looked up by ShowCharacters when left empty.
    /// </summary>
    [HideInInspector]
    public RandomAnimatedCharacterPlayer myCharacterPlayer;

    /// <summary>
    /// Last material state applied; replayed for Invalid and unmatched states.
    /// </summary>
    BlueprintBase_MaterialState priorState;

    /// <summary>
    /// Bounds are inclusive, so a range of 1 to 5 accepts both 1 and 5.
    /// </summary>
    public bool IsWithinLevelRange(int targetLevel)
    {
        return LevelRange.IsWithinRange(targetLevel);
    }

    public void Show(BuildingState state, bool isSelected = false)
    {
        // isShowing skips the renderer pass on repeated Show calls; the material state is still
        // applied each time.
        if (isShowing == false)
        {
            for (int meshIndex = 0; meshIndex < meshRenderers.Length; meshIndex++)
            {
                MeshRenderer meshRenderer = meshRenderers[meshIndex];

                if (meshRenderer != null)
                {
                    meshRenderer.enabled = true;
                }
                else
                {
                    // Null slots are logged and skipped, so one missing renderer does not stop the
                    // others.
                    Debug.LogError(name + " has a missing mesh renderer.");
                }
            }

            isShowing = true;
        }

        SetButtonMaterialState(state, isSelected, myButtonStateIndex);
    }

    public void Hide()
    {
        for (int meshIndex = 0; meshIndex < meshRenderers.Length; meshIndex++)
        {
            MeshRenderer meshRenderer = meshRenderers[meshIndex];

            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }
            else
            {
                Debug.LogError(name + " has a missing mesh renderer.");
            }
        }
        //show characters available at this location 
        ShowCharacters(BuildingState.Invalid);

        // Cleared so the next Show enables the renderers again.
        isShowing = false;
    }

    public void SetButtonMaterialState(BuildingState state, bool isSelected = false, int index = 0)
    {
        //make sure index isn't too high for what is in the BluePrintBase states list 
        if (BlueprintBase.instance.buttonStates.Length <= myButtonStateIndex) { return; }

        // Selection wins over state: a selected button gets the selected material whatever the
        // building state.
        if (isSelected)
        {
            priorState = BlueprintBase.instance.buttonStates[index].selected;
            ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].selected);
        }
        else
        {
            // Several states share a material; for example ReadyToUpgrade uses readyToBuild and
            // Produced uses producing.
            switch (state)
            {
                case BuildingState.Enter:
                    priorState = BlueprintBase.instance.buttonStates[index].selected;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].enter);
                    break;

                case BuildingState.Unbuilt:
                    priorState = BlueprintBase.instance.buttonStates[index].unbuilt;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].unbuilt);
                    break;

                case BuildingState.ReadyToBuild:
                case BuildingState.ReadyToUpgrade:
                    priorState = BlueprintBase.instance.buttonStates[index].readyToBuild;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].readyToBuild);
                    break;

                case BuildingState.Building:
                    priorState = BlueprintBase.instance.buttonStates[index].building;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].building);
                    break;

                case BuildingState.Active:
                case BuildingState.Built:
                    priorState = BlueprintBase.instance.buttonStates[index].active;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].active);
                    break;

                case BuildingState.Producing:
                case BuildingState.Produced:
                    priorState = BlueprintBase.instance.buttonStates[index].producing;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].producing);
                    break;

                case BuildingState.Upgrading:
                case BuildingState.Upgraded:
                    priorState = BlueprintBase.instance.buttonStates[index].upgrading;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].upgrading);
                    break;

                case BuildingState.Producing_Selected:
                    priorState = BlueprintBase.instance.buttonStates[index].producing_selected;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].producing_selected);
                    break;

                case BuildingState.Upgrading_Selected:
                    priorState = BlueprintBase.instance.buttonStates[index].upgrading_selected;
                    ActivateMaterialStateEffect(BlueprintBase.instance.buttonStates[index].upgrading_selected);
                    break;

                case BuildingState.Invalid:
                default:
                    // Nothing new is stored; the last matched material is reapplied with 0.3.
                    ActivateMaterialStateEffect(priorState, 0.3f);
                    break;
            }
        }

        //show characters available at this location 
        ShowCharacters(state);

    }

    /// <summary>
    /// The character player is looked up once and cached; a button without one skips the update.
    /// </summary>
    public void ShowCharacters(BuildingState currentState)
    {
        if (myCharacterPlayer == null)
        {
            myCharacterPlayer = GetComponent<RandomAnimatedCharacterPlayer>();
        }

        if (myCharacterPlayer != null)
        {
            myCharacterPlayer.UpdateCharacterDisplay(currentState);
        }
    }
}
