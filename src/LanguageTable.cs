using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scriptable object. Can probably used to contain language definitions
/// </summary>
public class LanguageTable : ScriptableObject {
    /*    
        Items must be sorted alphabetically by the key
        The key is the key to look up the string value 
        Key names should probably consist of letters and underscore
        so that they can be used in code if needed, instead of 
        plain strings
     */
    [SerializeField]
    string[] keys;

    [SerializeField]
    string[] values;

    public class SortPair {
        public string key;
        public string value;
    }
        
    public string[] GetKeys() {
        return keys;
    }

    /// <summary>
    /// Get string value for a key
    /// </summary>
    /// <param name="key">The key to look up</param>
    /// <returns>The value for the key, or null if it is not found</returns>
    public string Get(string key) {
        if (keys == null) {
            return null;
        }
        // A binary search is only correct if keys are sorted with the same comparer; Set uses
        // culture-aware CompareTo while BinarySearch uses the default comparer.
        var index = Array.BinarySearch(keys, key);
        if (index >= 0) {
            return values[index];
        }
        return null;
    }

    /// <summary>
    /// Both arrays must have the same length; otherwise nothing changes.
    /// </summary>
    public void Set(string[] i_keys, string[] i_vals) {
        if (i_keys.Length != i_vals.Length) {
            Debug.LogError("Element size must match");
            return;
        }
        var arr = new List<SortPair>();
        for (int i = 0; i < i_keys.Length; ++i) {
            var sp = new SortPair();
            arr.Add(sp);
            sp.key = i_keys[i];
            sp.value = i_vals[i];
        }
        // Sorting as pairs keeps each value with its key, which Get depends on.
        arr.Sort((p1, p2) => {
            return p1.key.CompareTo(p2.key);
        });
        keys = new string[arr.Count];
        values = new string[arr.Count];
        for(int i=0;i<keys.Length;++i) {
            keys[i] = arr[i].key;
            values[i] = arr[i].value;
        }
    }
}
