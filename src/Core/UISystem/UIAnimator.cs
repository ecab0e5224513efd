using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
using Validation;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace Core.UISystem{
    /// <summary>
    /// The animator subscribes to this handler's SelectionChanged event in OnEnable, so the handler
    /// must sit on the same object.
    /// </summary>
    [RequireComponent(typeof(SelectableUIEventHandler))]
    public class UIAnimator : MonoBehaviour{
        [Tooltip("The Transform that will be tweened by Scale and Position tweens.")]
        [Validation.Required("UIAnimator present without Target transform.")]
        [Header("Tween Targets")]
        public Transform myTransform;
        [Tooltip("The Image that will be tweened by Material tweens.")]
        [Validation.Required("UIAnimator present without Target image.")]
        public Image myImage;
        

        private Material originalMaterial;       // cached reference to the original material for resetting between animations
        private Material instancedMaterial;      // instanced material that will be tweened so multiple instances don't clash (avoid shared material)
        
        private Vector3 originalScale;       // Original Scale of the Transform, cached for tween restoration
        private Vector3 originalPosition;    // Original Local Position of the transform, cached for tween restoration
        
        [Space(10)]
        [Header("Tween Configs")]
        [Tooltip("Scriptable Object that defines the tweens for each button state.")]
        public UIAnimationConfig animationConfig;
        [Space(10)]
        [Tooltip("Scriptable Object that defines the sounds to play for each button state.")]
        public SelectableSoundConfig soundConfig;
        [Space(10)]
        [Tooltip("Scriptable Object that defines the particles to play for each button state.")]
        public ParticleAnimationConfig particleConfig;


        [HideInInspector]
        public Sequence pressedSequence;          // DOTween Sequence used for animating the Pressed state
        [HideInInspector]
        public Sequence highlightedSequence;      // DOTween Sequence used for animating the Highlighted state
        [HideInInspector]
        public Sequence disabledSequence;         // DOTween Sequence used for animating the Disabled state
        [HideInInspector]
        public Sequence toggleSequence;           // DOTween Sequence used for animating toggles in the Check mode

        [HideInInspector]
        public Sequence togglePressedSequence;             
        [HideInInspector]
        public Sequence toggleHighlightedSequence;
        [HideInInspector]
        public Sequence toggleDisabledSequence;
        
        [HideInInspector]
        public SelectableUIEventHandler myHandler; // Object that handles UI events and passes them on to handlers - cached for easy access
        [HideInInspector]
        public Toggle myToggle;         // Object that controls the states of this animation when in Check mode - cached for easy access
        
        
        private bool sequencesComplete;    // If the sequences have been created yet (can't animate until this is set)
        [HideInInspector]
        public float emptyFloat;

        private SelectionState previousState;    // The last state animated, used to rewind when returning to Normal


        /// <summary>
        /// Start runs after OnEnable, so a state change arriving before this finishes is dropped by
        /// the sequencesComplete check in StartAnimation.
        /// </summary>
        private void Start(){
            if (myImage == null){
                myImage = GetComponentInChildren<Image>();
            }
            
            //cache all default values so we can reset to defaults easier
            originalMaterial = myImage.material;
            // Every tween targets this copy, so animating one instance never changes the material
            // shared by other images.
            instancedMaterial = new Material(originalMaterial);     // instantiate a new material - avoid tweening on shared material
            instancedMaterial.name += "(instanced)";
            // The image keeps the original material until ReadyToTween swaps in the copy when a
            // forward play starts.
            myImage.material = originalMaterial;                // reset materials to original to avoid being lefty by animation on an instanced material
            
            //cache base transform values so we can reset to defaults easier
            originalScale = myTransform.localScale;
            originalPosition = myTransform.localPosition;
            
            // This must come after the original scale and position are cached, because every
            // sequence is built relative to them.
            CreateSequences();  // create DOTween animation sequences based on UIAnimationSerializedConfig
        }

        /// <summary>
        /// Used from OnEnable, OnDisable and ConvertEventConfig, any of which can run before Start,
        /// so the fallbacks are filled in lazily.
        /// </summary>
        private void TryCache(){
            if(myTransform == null){
                myTransform = transform;
            }

            if (myHandler == null){
                myHandler = GetComponent<SelectableUIEventHandler>();
            }
        }


        /// <summary>
        /// Create animation Sequences based on the config file and cache them.
        /// </summary>
        private void CreateSequences(){
            // With no config the sequences stay null and sequencesComplete stays false, so
            // StartAnimation never animates.
            if (animationConfig == null){
                return;
            }

            // create the different sequences based on each SingleStateConfig in the Serializable Config
            pressedSequence = ConvertEventConfig(animationConfig.PressedConfig, myTransform, originalPosition, originalScale);
            highlightedSequence = ConvertEventConfig(animationConfig.HighlightedConfig, myTransform, originalPosition, originalScale);
            disabledSequence = ConvertEventConfig(animationConfig.DisabledConfig, myTransform, originalPosition, originalScale);
            // Toggle sequences are built only when a toggled config exists; otherwise they stay
            // null and PlaySequence ignores them.
            if (animationConfig.ToggledConfig != null){
                CreateToggleSequences();
            }
            
            
            // don't let the sequences play by default
            pressedSequence.Pause();
            highlightedSequence.Pause();
            disabledSequence.Pause();

            sequencesComplete = true;
        }



        /// <summary>
        /// Converts a SingleStateConfig into a sequence that can animate based on the passed transform and material.
        /// Normally used for this behavior's config file, but can be used by other systems to generate transform,
        /// color and material tween sequences that can stand alone.
        /// </summary>
        /// <param name="config">The config file to use as instructions for the sequence.</param>
        /// <param name="baseTransform">The transform object to tween</param>
        /// <param name="startPosition">original position of the object in the base transform</param>
        /// <param name="startScale">original scale of the object in the base transform</param>
        /// <returns>Sequence that produces effects based on the config settings when played</returns>
        public Sequence ConvertEventConfig(UIAnimationStateConfig config, Transform baseTransform, Vector3 startPosition, Vector3 startScale){
            // TryCache runs first so other systems calling this before Start still get a target
            // transform.
            TryCache();
            
            return config.ToSequence(instancedMaterial, baseTransform, startPosition, startScale);
        }



        /// <summary>
        /// The pressed, highlighted and disabled sequences are rebuilt around the toggled pose, so
        /// those states play from the ON position and scale.
        /// </summary>
        private void CreateToggleSequences(){
            if (animationConfig.ToggledConfig == null){
                Debug.LogError("UIAnimator on " + name + " trying to setup Toggles, but has no config!");
                return;
            }
            
            
            // create toggle sequence and convert animation settings
            toggleSequence = DOTween.Sequence();
            toggleSequence.SetAutoKill(false);
            // This assignment replaces the sequence created just above, so SetAutoKill on that
            // earlier sequence has no effect on the one kept here.
            toggleSequence = ConvertEventConfig(animationConfig.ToggledConfig, myTransform, originalPosition, originalScale);
            toggleSequence.Pause();
            

            // create hovered and pressed toggle sequences and convert animation settings
            togglePressedSequence = DOTween.Sequence();
            togglePressedSequence.SetAutoKill(false);
            // Only the first key of the toggled position and scale animations sets the ON pose; an
            // empty key list leaves it at zero offset and unit scale.
            Vector3 togglePositionAnimationOffset = Vector3.zero;
            
            if (animationConfig.ToggledConfig.positionAnimationSequence.SequenceKeys.Length>0)
                togglePositionAnimationOffset = animationConfig.ToggledConfig.positionAnimationSequence.SequenceKeys[0].TargetPosition;

            Vector3 toggleScaleAnimationMultiplier = Vector3.one;
            
            if (animationConfig.ToggledConfig.scaleAnimationSequence.SequenceKeys.Length>0)
                toggleScaleAnimationMultiplier = animationConfig.ToggledConfig.scaleAnimationSequence.SequenceKeys[0].ScaleKey;

            // For example, an original scale of (1,1,1) with a first toggled scale key of
            // (1.2,1.2,1) gives a start scale of (1.2,1.2,1).
            togglePressedSequence = ConvertEventConfig(animationConfig.PressedConfig, myTransform, originalPosition + togglePositionAnimationOffset, Vector3.Scale(originalScale,toggleScaleAnimationMultiplier));
            togglePressedSequence.Pause();
            
            toggleHighlightedSequence = DOTween.Sequence();
            toggleHighlightedSequence.SetAutoKill(false);
            toggleHighlightedSequence = ConvertEventConfig(animationConfig.HighlightedConfig, myTransform, originalPosition + togglePositionAnimationOffset, Vector3.Scale(originalScale,toggleScaleAnimationMultiplier));
            toggleHighlightedSequence.Pause();
            
            toggleDisabledSequence = DOTween.Sequence();
            toggleDisabledSequence.SetAutoKill(false);
            toggleDisabledSequence = ConvertEventConfig(animationConfig.DisabledConfig, myTransform, originalPosition + togglePositionAnimationOffset, Vector3.Scale(originalScale,toggleScaleAnimationMultiplier));
            toggleDisabledSequence.Pause();
        }




        /// <summary>
        /// When object is enabled, cache default values and subscribe to event handler
        /// AND to the toggle's event, if the toggle is present.
        /// </summary>
        private void OnEnable(){
            TryCache();

            myHandler.SelectionChanged += SelectionStateChanged;
            
            if (myToggle != null){
                ResolveNormalStateWithToggle(myToggle.isOn);
                myToggle.onValueChanged.AddListener(ToggleChanged);
            }
        }


        private void OnDisable(){
            TryCache();

            myHandler.SelectionChanged -= SelectionStateChanged;

            if (myToggle != null){
                myToggle.onValueChanged.RemoveListener(ToggleChanged);
            }
        }






        /// <summary>
        /// Event handler for change in SelectionState on the event handler.
        /// Starts animation based on the new state.
        /// </summary>
        /// <param name="newState">The new selection state</param>
        private void SelectionStateChanged(SelectionState newState){
            StartAnimation(newState);
        }


        /// <summary>
        /// If ON, bring the toggled sequence, but if OFF, bring the Normal sequence.
        /// </summary>
        /// <param name="isOn">Is the toggle on or off?</param>
        private void ToggleChanged(bool isOn){
            ResolveNormalStateWithToggle(isOn);
        }
        
        /// <summary>
        /// Should be used for animating when the UI is interacted with.
        /// A state is provided for what type of interaction occurred to use for animation.
        /// NORMAL should be used for returning to Normal after another state plays.
        /// </summary>
        /// <param name="state">State for animating selection</param>
        public void StartAnimation(SelectionState state){
            // Repeating the same state is ignored, so a sequence is never restarted by a duplicate
            // event.
            if (state == previousState || !sequencesComplete) return;   // abort animation if asset is still loading/not ready to animate
            

            switch (state){
                case SelectionState.DISABLED:       // if disabled, play the disabled sequence
                    if (myToggle!=null && myToggle.isOn){
                        PlaySequence(toggleDisabledSequence, true);
                    }else{
                        PlaySequence(disabledSequence, true);
                    } 
                    break;
                case SelectionState.HIGHLIGHTED:       // if highlighted, play the highlighted sequence
                    if (myToggle!=null && myToggle.isOn){
                        PlaySequence(toggleHighlightedSequence, true);
                    }else{
                        PlaySequence(highlightedSequence, true);
                    }
                    break;
                case SelectionState.PRESSED:        // if pressed, play the pressed sequence
                    if (myToggle!=null && myToggle.isOn){
                        PlaySequence(togglePressedSequence, true);
                    }else{
                        PlaySequence(pressedSequence, true);
                    }
                    break;
                // Going back to Normal replays the last state's sequence backwards, and the rewind
                // callback then restores the cached values.
                case SelectionState.NORMAL:        // if normal, play the defined normal sequence (play forward/rewind starting from the active state
                    if (myToggle != null){
                        ResolveNormalStateWithToggle(myToggle.isOn);
                    }else{
                        if (previousState == SelectionState.DISABLED){
                            PlaySequence(disabledSequence, false);
                        }else if (previousState == SelectionState.HIGHLIGHTED){
                            PlaySequence(highlightedSequence, false);
                        }else if (previousState == SelectionState.PRESSED){
                            PlaySequence(pressedSequence, false);
                        }
                    }
                    break;
            }

            // This is recorded after the switch so the Normal branch can still read the state it
            // is leaving.
            previousState = state;  // store the new state in case Normal is needed to play (for rewind);
        }


        /// <summary>
        /// When the event handler switches to Normal, determines how to play the state
        /// using the toggle's value to play the toggle sequence
        /// </summary>
        /// <param name="isOn">Is the toggle on or off?</param>
        private void ResolveNormalStateWithToggle(bool isOn){
            if (isOn){
                PlaySequence(toggleSequence, true);
            }else{
                PlaySequence(toggleSequence, false);
            }
        }
        
        /// <summary>
        /// Plays a Sequence forwards (from current state) or backwards, rewinding when fully complete so it can be replayed.
        /// </summary>
        /// <param name="seq">The sequence to animate</param>
        /// <param name="forward">Should the sequence play forwards or be rewound?</param>
        public void PlaySequence(Sequence seq, bool forward = true){
            if(seq == null) return;
            
            // Every play starts from the sequence's beginning, whichever direction follows.
            seq.Rewind(true);
            
            if (forward){
                // Flip reverses direction, so the current direction must be checked before setting
                // the one wanted.
                if (seq.isBackwards){  // have to check if it was kicked off in backwards mode
                    seq.Flip();
                }
                
                ReadyToTween();     // ensure correct material instance is set up to avoid shared material animations conflicting between instances

                seq.Play().OnComplete(() => CompleteSequence(seq));
            }else{
                // Jumping to the end first lets the backwards play run from the fully applied pose
                // down to the start.
                seq.Complete();
                if (!seq.isBackwards){  // have to check if it was kicked off in backwards mode
                    seq.Flip();
                }
                
                // Once rewound, the original material, position and scale are restored.
                seq.Play().OnRewind(() => Reset());
            }
        }

        
        /// <summary>
        /// Called when a sequence completes playing forwards, making it pause and remain completed.
        /// </summary>
        /// <param name="seq">The Sequence to pause</param>
        private void CompleteSequence(Sequence seq){
            // Pausing at the end keeps the sequence alive and at its final pose so it can be
            // flipped and rewound later.
            seq.Pause();
        }

        /// <summary>
        /// Prepares for animation by setting the image's material to an instanced
        /// version, which will not cause conflicts between instances
        /// </summary>
        public void ReadyToTween(){
            if (myImage != null && myImage.material != instancedMaterial){
                myImage.material = instancedMaterial;
            }
        }
        
        /// <summary>
        /// Restores the cached material and transform values, usually in preparation for starting a new animation from the ground up.
        /// </summary>
        public void Reset(){
            if (myImage != null){
                myImage.material = originalMaterial;
            }

            if (myTransform != null){
                myTransform.localPosition = originalPosition;
                myTransform.localScale = originalScale;
            }
        }
    }
}
