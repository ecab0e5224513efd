/*
 * Turns Unity pointer events on a UI object into flags on a SelectableStateMachine, then passes
 * its results on: SelectionChanged for each new state, SelectableClicked on a click, and
 * InteractableChanged when the Selectable's interactable flag flips. Unity does not push
 * interactable changes, so while enabled the component registers with FastPollableManager and
 * polls Selectable.interactable in OnLateUpdate. Pointer events are ignored while the object is
 * not interactable. OnDisable unsubscribes and clears the over and down flags, so a later enable
 * starts from a clean pointer state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Core.UISystem;

/// <summary>
/// This should be added to a UI element for easy splitting between the Display and the Control of the UI object. This allows cleaner animation states,
/// and can easily be used anywhere where the UI element needs to be displayed with a delayed or non-unity time.
/// </summary>
public class SelectableUIEventHandler : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, FastPollableManager.IPollableLateUpdate
{
    public Action SelectableClicked;
    public event Action<bool> InteractableChanged;
    public event Core.UISystem.SelectionStateChangedHandler SelectionChanged;

    /// <summary>
    /// Created once in Awake and reused for every Register and Unregister pair across enable
    /// cycles.
    /// </summary>
    private LinkedListNode<FastPollableManager.IPollableLateUpdate> LateUpdateNode;
    public Selectable Selectable { get; set; }

    private GameObject myGameObject;

    public bool IsInteractable
    {
        get
        {
            if (Selectable != null)
            {
                return Selectable.interactable;
            }

            // An object without a Selectable is treated as always interactable.
            return true;
        }

        set
        {
            if (previousInteractable != IsInteractable)
            {
                previousInteractable = value;
                OnInteractableChanged(value);
            }
        }
    }

    /// <summary>
    /// Seeded in OnEnable from the current value, so enabling the object does not itself report a
    /// change.
    /// </summary>
    private bool previousInteractable;

    protected void OnInteractableChanged(bool interactable)
    {
        // A disabled flag forces the machine into DISABLED whatever the pointer flags are.
        // Re-enabling re-evaluates from the stored over and down flags.
        StateMachine.IsDisabled = !interactable;

        if (InteractableChanged != null)
        {
            InteractableChanged(interactable);
        }
    }

    private Core.UISystem.SelectableStateMachine StateMachine = new Core.UISystem.SelectableStateMachine();

    public Core.UISystem.SelectionState CurrentState
    {
        get { return StateMachine.State; }
    }

    /// <summary>
    /// Runs each late update through the FastPollableManager registration made in OnEnable, polling
    /// because interactable has no change callback.
    /// </summary>
    public void OnLateUpdate()
    {
        if (Selectable != null)
        {
            IsInteractable = Selectable.interactable;
        }
    }

    private void Awake()
    {
        LateUpdateNode = new LinkedListNode<FastPollableManager.IPollableLateUpdate>(this);
        Selectable = GetComponent<Selectable>();
    }

    private void OnEnable()
    {
        // Fetches again in case there was no Selectable when Awake ran, or the public setter
        // cleared it.
        if (Selectable == null)
        {
            Selectable = GetComponent<Selectable>();
        }

        previousInteractable = IsInteractable;

        // These subscriptions are matched by the removals in OnDisable, so repeated enables do not
        // stack handlers.
        StateMachine.SelectionStateChanged += OnSelectionStateChanged;
        StateMachine.SelectionInteractableChanged += OnInteractableChanged;

        FastPollableManager.Register(LateUpdateNode);
    }

    private void OnDisable()
    {
        StateMachine.SelectionStateChanged -= OnSelectionStateChanged;
        StateMachine.SelectionInteractableChanged -= OnInteractableChanged;

        FastPollableManager.Unregister(LateUpdateNode);

        // The handlers are already detached at this point, so the state change this causes is not
        // forwarded to SelectionChanged listeners.
        StateMachine.IsOver = false;
        StateMachine.IsDown = false;
    }

    private void OnSelectionStateChanged(Core.UISystem.SelectionState newState)
    {
        if (SelectionChanged != null)
        {
            SelectionChanged(newState);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // When the object is not interactable, the event leaves the flags untouched and the
        // machine stays in DISABLED.
        if (IsInteractable)
        {
            StateMachine.IsOver = true;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (IsInteractable)
        {
            StateMachine.IsOver = false;
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (IsInteractable)
        {
            StateMachine.IsDown = true;
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (IsInteractable)
        {
            StateMachine.IsDown = false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsInteractable)
        {
            StateMachine.IsDown = false;

            //Clear the selected gameobject so we don't get stuck highlighted
            EventSystem.current.SetSelectedGameObject(null);

            // SelectableClicked fires only after the down flag has been cleared and the selection
            // released.
            if (SelectableClicked != null)
            {
                SelectableClicked();
            }
        }
    }
}
