using UnityEngine;

namespace UI.FloatyText
{
    /// <summary>
    /// Blends the text colour from one colour to another over its life, usually fading it out.
    /// </summary>
    public class FloatyTextColorEffect : IFloatyTextEffect
    {
        private readonly Color _from;
        private readonly Color _to;

        private FloatyText _target;
        private Color _originalColor;

        public FloatyTextColorEffect(Color from, Color to)
        {
            _from = from;
            _to = to;
        }

        public void Initialize(FloatyText floatyText)
        {
            _target = floatyText;
            _originalColor = _target.TextField.color;
            _target.TextField.color = _from;
        }

        public void UpdateEffect(float lerpTime)
        {
            _target.TextField.color = Color.Lerp(_from, _to, lerpTime);
        }

        /// <summary>
        /// Gives the text back its own colour and lets go of it.
        /// </summary>
        public void ResetEffect()
        {
            if (_target != null)
            {
                _target.TextField.color = _originalColor;
                _target = null;
            }
        }
    }
}
