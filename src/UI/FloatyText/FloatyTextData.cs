using UnityEngine;

namespace UI.FloatyText
{
    /// <summary>
    /// What one floaty text shows and how it moves: it starts at StartPosition and travels by
    /// RelativeStartPosition over Duration seconds while its effects play.
    /// </summary>
    public class FloatyTextData
    {
        public readonly string Text;
        /// <summary>
        /// World position of the text's start; null places it at the centre of its parent.
        /// </summary>
        public readonly Vector3? StartPosition;
        /// <summary>
        /// Seconds on screen; zero or less uses the manager's default duration.
        /// </summary>
        public readonly float Duration;
        public readonly Vector3 RelativeStartPosition;
        public readonly TextStylerTWD.StyleType Style;
        public readonly IFloatyTextEffect[] Effects;

        public FloatyTextData(string Text, Vector3 StartPosition, float Duration, Vector3 RelativeStartPosition, TextStylerTWD.StyleType Style, params IFloatyTextEffect[] Effects)
        {
            this.Text = Text;
            this.StartPosition = StartPosition;
            this.Duration = Duration;
            this.RelativeStartPosition = RelativeStartPosition;
            this.Style = Style;
            this.Effects = Effects;
        }

        /// <summary>
        /// Text that appears at the centre of its parent, stays put and lasts the default duration.
        /// </summary>
        public FloatyTextData(string Text, TextStylerTWD.StyleType Style, IFloatyTextEffect[] Effects)
        {
            this.Text = Text;
            this.StartPosition = null;
            this.Duration = 0;
            this.RelativeStartPosition = Vector3.zero;
            this.Style = Style;
            this.Effects = Effects;
        }
    }
}
