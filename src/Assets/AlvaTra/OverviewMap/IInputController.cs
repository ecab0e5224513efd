/*
 * Declares what an overview-map input handler implements: entering and exiting, a per-frame
 * update, and touch subscription.
 */
using UnityEngine;

namespace Assets.AlvaTra.OverviewMap
{
    public interface IInputController
    {
        void OnEnter();
        void OnExit();
        void Update();

        void TouchManagerSubscribe();
        void TouchManagerUnSubscribe();
    }
}
