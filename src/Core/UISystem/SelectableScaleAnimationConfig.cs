using UnityEngine;
namespace Core.UISystem
{
    /// <summary>
    /// This is a config that defines scale animations for the Selectable interface.  This is for easy
    /// readability and data reuse for SelectableScaleAnimation
    /// </summary>
    public class SelectableScaleAnimationConfig : ScriptableObject
    {
        /// <summary>
        /// One scale sequence per SelectionState. GetStateData picks between them.
        /// </summary>
        public ScaleAnimationSequence Normal;
        public ScaleAnimationSequence Highlighted;
        public ScaleAnimationSequence Pressed;
        public ScaleAnimationSequence Disabled;

        /// <summary>
        /// Returns the scale animation data based upon the input state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public ScaleAnimationSequence GetStateData(SelectionState state)
        {
            ScaleAnimationSequence data;

            switch (state)
            {
                case SelectionState.HIGHLIGHTED:
                    {
                        data = Highlighted;
                        break;
                    }
                case SelectionState.PRESSED:
                    {
                        data = Pressed;
                        break;
                    }
                case SelectionState.DISABLED:
                    {
                        data = Disabled;
                        break;
                    }
                default:
                    {
                        data = Normal;
                        break;
                    }
            }

            return data;
        }
    }
}
