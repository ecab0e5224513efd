/*
 * Groups a shelf's Plot children, found on first access and cached; index identifies the shelf.
 */
using UnityEngine;

public class PlotShelf : MonoBehaviour
{
    [Range(0, 11)]
    public int index;

    private Plot[] _plots;

    public Plot[] Plots {
        get
        {
            if (_plots == null)
            {
                _plots = GetComponentsInChildren<Plot>();
            }
            return _plots;
        }
    }
}
