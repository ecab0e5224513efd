using UnityEngine;

namespace Core.UISystem
{
    public class PositionAnimationConfig : ScriptableObject
    {
        public PositionAnimationSequence AnimationSequence;
    }
}
