/*
 * Plays a level-up animation sequence and lets a skip button end it in two presses: the first
 * stops the sequence and waits, and the second raises FinishedSequence. FinishedAnimation makes
 * the event fire at most once per StartSequence, which resets both flags.
 */
using System;
using Core.UISystem;
using UI.Survivors;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Survivors
{
    public class SurvivorLevelUpAnimationController : MonoBehaviour
    {
        public AnimationSequence AnimationSequence;
        public System.Action FinishedSequence;
        public Button SkipButton;

        bool FinishedAnimation;
        bool WaitingForInput;

        void Awake()
        {
            SkipButton.onClick.AddListener(SkipSequence);
        }

        public void StartSequence()
        {
            FinishedAnimation = false;
            WaitingForInput = false;
            AnimationSequence.Play();
        }

        /// <summary>
        /// A skip while already waiting completes the display; otherwise it stops playback first.
        /// </summary>
        void SkipSequence()
        {
            if (WaitingForInput)
            {
               FinishLevelUpDisplay();
            }
            else
            {
                AnimationSequence.Stop();
                WaitingForInput = true;
            }
        }

        void FinishLevelUpDisplay()
        {
            if (!FinishedAnimation)
            {
                FinishedAnimation = true;

                if (FinishedSequence != null)
                {
                    FinishedSequence();
                }
            }
        }
    }
}
