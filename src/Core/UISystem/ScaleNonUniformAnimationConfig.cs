using UnityEngine;

namespace Core.UISystem
{
    public class ScaleNonUniformAnimationConfig : ScriptableObject
    {
        public ScaleNonUniformAnimationSequence AnimationSequence;
    }
}
