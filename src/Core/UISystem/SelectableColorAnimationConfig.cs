using UnityEngine;

namespace Core.UISystem
{
    /// <summary>
    /// This is a config that defines color animations for the Selectable interface.  This is for easy
    /// readability and data reuse for SelectableUIColorAnimation
    /// </summary>
    public class SelectableColorAnimationConfig : ScriptableObject
    {
        /// <summary>
        /// One colour sequence per SelectionState. GetStateData picks between them.
        /// </summary>
        public ColorAnimationSequence Normal;
        public ColorAnimationSequence Highlighted;
        public ColorAnimationSequence Pressed;
        public ColorAnimationSequence Disabled;

        /// <summary>
        /// Returns the animation data based upon the input state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public ColorAnimationSequence GetStateData(SelectionState state)
        {
            ColorAnimationSequence data;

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
