using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalreRia
{
    /// <summary>
    /// Wraps one coroutine for GoalManager. Status goes Pending, then Executing on Run, then
    /// Success or Failed when Success() or Failed() is called.
    /// </summary>
    public class Task
    {
        private IEnumerator _action;

        #region []: Constructors :[]
        public Task(GoalManager.PerformTask action, Action<Task> changed)
        {
            CurrentStatus = Status.Pending;
            // The enumerator is created here with this task passed in, so the work can report
            // back. It starts only when Run is called.
            _action = action(this);
            // The listener may be null; Completed checks before raising.
            OnStatusChanged += changed;

            _auditLog = new List<string>();
        }
        #endregion //Constructors

        #region []: Events :[]
        private event Action<Task> OnStatusChanged;
        #endregion

        #region []: Properties :[]
        public IEnumerator Action
        {
            get { return _action; }
        }

        public Status CurrentStatus { get; private set; }

        /// <summary>
        /// True if the task is completed - successfully or not
        /// </summary>
        public bool IsDone { get { return CurrentStatus == Status.Success || CurrentStatus == Status.Failed; } }

        /// <summary>
        /// True if the task is in the Executing state - which is different from whether 
        /// the task is ticking or not
        /// </summary>
        public bool IsRunning { get { return CurrentStatus == Status.Executing; } }
        #endregion //Properties

        #region []: Public Methods :[]
        /// <summary>
        /// Executes the task
        /// </summary>
        public bool Run(GoalManager manager)
        {
            // Only an Executing task is rejected. A finished task passes this check, and the same
            // enumerator instance is started again.
            if (CurrentStatus == Status.Executing)
                return false;

            CurrentStatus = Status.Executing;
            manager.StartCoroutine(_action);
            return true;
        }
        
        /// <summary>
        /// Called once this task is finished, used to alert a listener
        /// </summary>
        private void Completed()
        {
            // Raised for both outcomes. The listener reads CurrentStatus to tell success from
            // failure.
            if (OnStatusChanged != null)
                OnStatusChanged(this);
        }

        /// <summary>
        /// Marks the task as succeeded and alerts the listener
        /// </summary>
        public void Success()
        {
            // The status must be set before notifying, or the listener would still see Executing.
            CurrentStatus = Status.Success;
            this.Completed();
        }

        /// <summary>
        /// Marks the task as failed and alerts the listener
        /// </summary>
        public void Failed()
        {
            CurrentStatus = Status.Failed;
            Completed();
        }
        #endregion //Public Methods

        #region []: Audit Log :[]
        public void LogAudit(string message)
        {
            // Null messages are ignored.
            if (message == null) return;
            _auditLog.Add(message);
        }

        public void PrintAuditLog()
        {
            // Prints every entry in the order added, whatever the task's status. The log is never
            // cleared.
            Debug.Log("[Task] Failure Audit Log:");
            for(int n = 0; n < _auditLog.Count; ++n)
            {
                Debug.Log("[Task] " + _auditLog[n]);
            }
        }
        #endregion //Audit Log
        private List<string> _auditLog;
        public enum Status
        {
            /// <summary>
            /// The task is either being set up, waiting to run, or is just paused - will be set to Executing 
            /// the next update tick.
            /// </summary>
            Pending,

            /// <summary>
            /// The task is currently running/executing.
            /// </summary>        
            Executing,

            /// <summary>
            /// The task has completed execution successfully.
            /// </summary>       
            Success,

            /// <summary>
            /// The task has completed execution in a failed state.
            /// </summary>
            Failed
        }
    }
}
