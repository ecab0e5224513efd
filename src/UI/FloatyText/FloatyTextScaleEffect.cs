using UnityEngine;

namespace UI.FloatyText
{
    /// <summary>
    /// Scales the text from one local scale to another over its life.
    /// </summary>
    public class FloatyTextScaleEffect : IFloatyTextEffect
    {
        private readonly Vector3 _from;
        private readonly Vector3 _to;

        private Transform _target;
        private Vector3 _originalScale;

        public FloatyTextScaleEffect(Vector3 from, Vector3 to)
        {
            _from = from;
            _to = to;
        }

        public void Initialize(FloatyText floatyText)
        {
            _target = floatyText.transform;
            _originalScale = _target.localScale;
            _target.localScale = _from;
        }

        public void UpdateEffect(float lerpTime)
        {
            _target.localScale = Vector3.Lerp(_from, _to, lerpTime);
        }

        /// <summary>
        /// Gives the text back its own scale and lets go of it.
        /// </summary>
        public void ResetEffect()
        {
            if (_target != null)
            {
                _target.localScale = _originalScale;
                _target = null;
            }
        }
    }
}
