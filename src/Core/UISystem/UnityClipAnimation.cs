/*
 * Plays a legacy Animation component through the AnimationBase interface, taking the playing state
 * straight from that component.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.UISystem{
    public class UnityClipAnimation : AnimationBase{

        public Animation Animation;

        public override bool IsPlaying{
            get{
                return Animation.isPlaying;
            }
        }

        public override void Play(){
            Animation.Play();
        }

        public override void Stop(){
        }
    }
}
