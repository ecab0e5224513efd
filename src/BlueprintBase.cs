using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The base view's scene behaviour. It holds the table of material states that building buttons
/// pick from, the offset the base camera keeps from a building it goes to, and shakes the base
/// camera when scaffolding lands.
/// </summary>
public class BlueprintBase : MonoBehaviour
    {
    /// <summary>
    /// One look of a building button for each state it can show; ButtonLevel picks an entry by its
    /// myButtonStateIndex.
    /// </summary>
    [Serializable]
    public class ButtonState
        {
        public BlueprintBase_MaterialState selected;
        public BlueprintBase_MaterialState enter;
        public BlueprintBase_MaterialState unbuilt;
        public BlueprintBase_MaterialState readyToBuild;
        public BlueprintBase_MaterialState building;
        public BlueprintBase_MaterialState active;
        public BlueprintBase_MaterialState producing;
        public BlueprintBase_MaterialState upgrading;
        public BlueprintBase_MaterialState producing_selected;
        public BlueprintBase_MaterialState upgrading_selected;
        }

    public static BlueprintBase instance { get; private set; }

    public ButtonState[] buttonStates;

    /// <summary>
    /// Added to a building's position to give where the base camera goes for it.
    /// </summary>
    public Vector3 cameraGoToOffset;

    public BlueprintBaseCamera baseCamera;

    private void Awake()
        {
        instance = this;
        }

    /// <summary>
    /// Shakes the base camera as MapCamera.DoCamShake shakes the map one.
    /// </summary>
    public void ShakeCamera(float duration, float strength, int vibrato)
        {
        baseCamera.cam.DOShakePosition(duration, strength, vibrato, 90f);
        }
    }
