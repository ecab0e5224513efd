/*
 * Starts the assigned animation every time this object becomes enabled; Controller must be set.
 */
namespace Core.UISystem
{
    using UnityEngine;


    public class PlayAnimationOnEnable : MonoBehaviour
    {
        public AnimationBase Controller;

        private void OnEnable()
        {
            Controller.Play();
        }
    }
}
