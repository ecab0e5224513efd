using UnityEngine;

// ReSharper disable once CheckNamespace
public class SurvivorClassTag:MonoBehaviour
{
    /// <summary>
    /// Each tag holds a class and a stat type; the stat type defaults to Invalid.
    /// </summary>
    public SurvivorBase.Class clazz;
    public SurvivorBase.Stat statType = SurvivorBase.Stat.Invalid;
}
