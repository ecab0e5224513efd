/*
 * Declares the callback signature for reporting whether a selectable is interactable.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.UISystem
{
	public delegate void SelectableInteractableHander(bool isInteractable);
}
