using UnityEngine;
using System;

// the asset exposed is of type System.Type, control is to avoid hard reference dll dependencies
[AttributeUsage(AttributeTargets.Field)]
public class AssetBundleReferenceAttribute : PropertyAttribute
{
    public AssetBundleReferenceAttribute(System.Type t)
    {
        type = t;
    }

    /// <summary>
    /// Expected asset type for the marked field; set only by the constructor.
    /// </summary>
    public System.Type type { get; private set; }
}
