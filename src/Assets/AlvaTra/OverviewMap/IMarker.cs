/*
 * Describes a map marker tied to a world tile, with its UI transform and a recycling hook.
 */
using UnityEngine;

namespace Assets.AlvaTra.OverviewMap
{
    public interface IMarker
    {
        WorldTile GetLocation();

        GameObject gameObject { get; }

        RectTransform GetRectTransform();

        void Recycle();
    }
}
