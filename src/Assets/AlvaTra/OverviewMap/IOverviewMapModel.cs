/*
 * Exposes the character and landmark data the overview map reads.
 */
using UnityEngine;

namespace Assets.AlvaTra.OverviewMap
{
    public interface IOverviewMapModel
    {
        Character Character { get; }
        ServerData.Landmark.Landmarks Landmarks { get; }
    }
}
