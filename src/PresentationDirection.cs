using UnityEngine;

/// <summary>
/// Use this enumeration to tell a presentation node what direction it should
/// lay its children out in.
/// </summary>
public enum PresentationDirection {
    /// <summary>
    /// Only horizontal directions exist; Left is zero and so the default.
    /// </summary>
    Left, Right
}
