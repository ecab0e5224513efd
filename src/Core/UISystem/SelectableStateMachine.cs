/*
 * Works out a single SelectionState from three flags: pointer over, pointer down and disabled.
 * Each flag setter reacts only to a real change, and then reruns EvaluateState. State's setter
 * raises SelectionStateChanged only when the computed state differs, so listeners hear each
 * distinct state once. For example, pressing while outside gives NORMAL, and moving the pointer in
 * with the button still down then gives PRESSED.
 */
namespace Core.UISystem
{
    public class SelectableStateMachine
    {
        private bool isOver;
        /// <summary>
        /// This is a public delegate field, not an event, so code outside the class can also assign
        /// it or invoke it directly.
        /// </summary>
        public SelectionStateChangedHandler SelectionStateChanged;
        public SelectableInteractableHander SelectionInteractableChanged;

        public bool IsOver
        {
            get
            {
                return isOver;
            }

            set
            {
                if (isOver != value)
                {
                    isOver = value;
                    EvaluateState();
                }
            }
        }

        private bool isDown;

        public bool IsDown
        {
            get
            {
                return isDown;
            }

            set
            {
                if (isDown != value)
                {
                    isDown = value;
                    EvaluateState();
                }
            }
        }

        private bool isDisabled;

        public bool IsDisabled
        {
            get
            {
                return isDisabled;
            }

            set
            {
                if (isDisabled != value)
                {
                    isDisabled = value;
                    EvaluateState();
                }
            }
        }

        private SelectionState state;
        public SelectionState State
        {
            get
            {
                return state;
            }

            set
            {
                if (state != value)
                {
                    state = value;
                    if (SelectionStateChanged != null)
                    {
                        SelectionStateChanged.Invoke(state);
                    }
                }
            }
        }

        /// <summary>
        /// Priority order: disabled overrides everything; otherwise over and down gives PRESSED,
        /// over alone gives HIGHLIGHTED, and anything else gives NORMAL.
        /// </summary>
        private void EvaluateState()
        {
            if (IsDisabled)
            {
                State = SelectionState.DISABLED;
                return;
            }

            if (IsOver)
            {
                if (isDown)
                {
                    State = SelectionState.PRESSED;
                }
                else
                {
                    State = SelectionState.HIGHLIGHTED;
                }
                return;
            }

            State = SelectionState.NORMAL;
        }
    }
}
