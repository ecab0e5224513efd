using UnityEngine;

namespace Core.UISystem
{
    public class ScaleAnimationConfig : ScriptableObject
    {
        public ScaleAnimationSequence AnimationSequence;
    }
}
