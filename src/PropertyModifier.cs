/*
 * Keeps one PropertyEntry per property name; FindOrCreate returns an existing entry, ignoring the
 * passed getter, setter and mode, or builds and stores a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;

public class PropertyModifier : MonoBehaviour
{
    public Dictionary<string, PropertyEntry> map = new Dictionary<string, PropertyEntry>();
    
    public PropertyEntry FindOrCreate(string propertyName, DOGetter<float> g, DOSetter<float> s, PropertyEntry.EvalMode eval)
    {
        PropertyEntry e;
        if (map.TryGetValue(propertyName, out e))
            return e;
        e = new PropertyEntry(g, s, eval);
        map[propertyName] = e;
        return e;
    }
}
