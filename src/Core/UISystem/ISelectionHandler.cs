/*
 * Declares the callback signature that tells listeners about a new selection state.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.UISystem
{
	public delegate void SelectionStateChangedHandler(SelectionState newState);
}
