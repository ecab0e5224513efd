/*
 * Runs several animations in parallel: Play and Stop are passed to every entry of Animations in
 * array order, and the group counts as playing while any entry still plays.
 */
namespace Core.UISystem
{
    public class AnimationGroup : AnimationBase
    {
        #region Public properties

        public AnimationBase[] Animations;

        public override bool IsPlaying
        {
            get
            {
                // Every entry must be assigned; an empty array reports not playing.
                for (int index = 0; index < Animations.Length; index ++)
                {
                    if( Animations[index].IsPlaying)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        #region Public member functions

        public override void Play()
        {                                  
            for (int index = 0; index < Animations.Length; index++)
            {
                Animations[index].Play();
            }
        }

        public override void Stop()
        {
            for (int index = 0; index < Animations.Length; index++)
            {
                Animations[index].Stop();
            }
        }
        #endregion
    }
}
