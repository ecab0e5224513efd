/*
 * Base class for UI animations: subclasses supply Play, Stop and IsPlaying, and OnEnable calls
 * Play when PlayOnEnable is set, so an override of OnEnable must call base to keep that.
 */
using UnityEngine;

namespace Core.UISystem
{
    public abstract class AnimationBase : MonoBehaviour
    {
        #region Public properties

        public bool PlayOnEnable = false;

        public abstract bool IsPlaying { get; }

        #endregion

        #region Unity overrides

        protected virtual void OnEnable()
        {
            if(PlayOnEnable)
            {
                Play();
            }
        }

        #endregion

        #region Public member functions

        public abstract void Play();

        public abstract void Stop();

        #endregion
    }
}
