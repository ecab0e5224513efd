/*
 * Base for components that edit camera data in place. On enable, each one registers with a
 * LayeredCamShot, a LayeredCamMgr, or both on the same GameObject, which run their modifiers in
 * ascending GetPriority order; on disable it unregisters.
 */
using UnityEngine;
using LayeredCamMgrCamData = LayeredCamMgr.CamData;

public abstract class LayeredCamShotModifier : MonoBehaviour 
{
    public abstract void Modify(ref LayeredCamMgrCamData data);
	public abstract int GetPriority ();

    public virtual void OnEnable()
    {
        var cam = GetComponent<LayeredCamShot>();
        var mgr = GetComponent<LayeredCamMgr>();
        if (cam != null)
        {
            cam.AddModifier(this);
        }

        if (mgr != null)
        {
            mgr.AddModifier(this);
        }
    }

    public virtual void OnDisable()
    {
        var cam = GetComponent<LayeredCamShot>();
        var mgr = GetComponent<LayeredCamMgr>();
        if (cam != null)
        {
            cam.RemoveModifier(this);
        }

        if (mgr != null)
        {
            mgr.RemoveModifier(this);
        }
    }
}
