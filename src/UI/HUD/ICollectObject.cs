/*
 * Declares a collectible with a settable position, a value and its GameObject.
 */
using UnityEngine;

namespace UI.HUD
{
    public interface ICollectObject
    {
        Vector3 Position { get; set; }
        int Value { get; }
        GameObject gameObject { get; }
    }
}
