/*
 * Sets this object's renderer material render queue to value on Start; Set can be called again
 * after value or shared changes.
 */
using UnityEngine;
using System.Collections;

public class SetRenderQueue : MonoBehaviour {
    [Tooltip("The Render Queue number; higher is later, 3000+ is transparent objects")]
    public int value = 2000;
    [Tooltip("Should we apply this to the shared materal, or force creation of a unique material instance per part?")]
    public bool shared = true;

    void Start() { Set(); }

    public void Set()
    {
        var r = GetComponent<Renderer>();
        // Reading material in play mode gives this renderer its own copy; sharedMaterial changes
        // every renderer that uses that asset, including in the editor.
        if (Application.isPlaying && !shared)
        {
            if (r.material != null) { r.material.renderQueue = value; }
        }
        else
        {
            if (r.sharedMaterial != null) { r.sharedMaterial.renderQueue = value; }
        }
    }
}
