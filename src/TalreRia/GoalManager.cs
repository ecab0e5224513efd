/*
 * Runs queued Goals in sequence, one at a time, on the Unity update loop. Each Goal starts all of
 * its Tasks at once as coroutines on the manager and polls them every frame. A Goal completes when
 * none are still running, and fails as soon as any one has failed. A completed goal is dequeued
 * and the next starts on a later frame, while a failed goal stops the whole run. Progress and
 * completion are reported through the manager's events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace TalreRia
{
    public class GoalManager : SingletonMonoBehaviour<GoalManager,CreateOnRequest>
    {
        public delegate System.Collections.IEnumerator PerformTask( Task task );
        public event Action<Goal> OnGoalComplete;
        public event Action<Goal> OnGoalFailed;
        public event Action<bool> OnFinished;
        public event Action<float> OnProgress;

        public bool IsRunning { get; private set; }
        public Goal CurrentGoal { get; private set; }

        List<Goal> goals = new List<Goal>();
        
        System.Collections.Generic.Queue<Goal> pendingGoals;

        public void PrintAuditState()
        {
            for( int i = 0; i < goals.Count; i++ )
            {
                for( int j = 0; j < goals[ i ].Tasks.Length; j++ )
                {
                    if( goals[ i ].Tasks[ j ] != null ) { goals[ i ].Tasks[ j ].PrintAuditLog(); }
                }
            }
        }

        /// <summary>
        /// Adds a goal to be processed sequentially. Disposes of 
        /// old goal on completion or failed status. Note that only
        /// Goal.Status.Pending (ready to be run) goals will be
        /// processed.
        /// </summary>
        /// <param name="goal">Goal.</param>
        public Goal Add( Goal goal )
        {
            // The manager subscribes to each goal's completion and failure, which is how the
            // pending queue moves forward.
            goal.OnGoalCompleted += GoalCompleted;
            goal.OnGoalFailed += GoalFailed;
            goals.Add( goal );
            
            return goal;
        }

        /// <summary>
        /// Builds a goal from the given parameters and adds it to the list of goals.
        /// </summary>
        /// <param name="tasks">Perform tasks to run.<see cref="Task PerformTask"/></param>
        public Goal AddGoalWithTasks( params PerformTask[] tasks )
        {
            // Null delegates are allowed and become empty task slots.
            return Add( new Goal( this, tasks ) );
        }

        public void Clear()
        {
            // Aborts every goal, then drops the list, the queue and the completion and failure
            // subscribers. OnProgress subscribers are kept.
            if( goals != null )
            {
                for( var i = 0; i < goals.Count; i++ )
                {
                    var goal = goals[ i ];
                    if( goal != null )
                    {
                        goal.Abort();
                    }
                }
            }

            goals = new List<Goal>();
            pendingGoals = null;
            CurrentGoal = null;
            OnGoalComplete = null;
            OnGoalFailed = null;
            OnFinished = null;
            IsRunning = false;
        }
        /// <summary>
        /// Starts running the goals.
        /// </summary>
        public bool Run()
        {
            // Returns false while a run is in progress. The queue is a snapshot of the goals, so
            // goals added later wait for the next Run, and a new Run replays every goal still in
            // the list.
            if( IsRunning == true ) { return false; }
            this.pendingGoals = new Queue<Goal>( goals );
            CurrentGoal = null;
            IsRunning = true;
            // With no goals, the run finishes at once and OnFinished(true) is raised inside this
            // call.
            if( pendingGoals.Count == 0 )
            {
                IsRunning = false;

                if( OnFinished != null )
                {
                    OnFinished( true );
                }
            }
            return true;
        }

        void Update()
        {
            // Starts the next goal only when none is current, so goals never overlap.
            if( IsRunning == true &&
                CurrentGoal == null &&
                pendingGoals.Count > 0 )
            {
                ProcessNextGoal();
            }
        }

        void ProcessNextGoal()
        {
            //Process the next goal until there are no goals left in the list.
            if( pendingGoals.Count > 0 && CurrentGoal == null )
            {
                //Don't dequeue, dequeue on GoalComplete and GoalFailed.
                CurrentGoal = pendingGoals.Peek(); 
                // The goal stays at the head of the queue while it runs; only GoalCompleted
                // removes it.
                CurrentGoal.Run();
            }

            if( OnProgress != null )
            {
                // Counted when a goal starts. With 4 goals, the first reports 0, the second 0.25
                // and the fourth 0.75. Completion itself is signalled by OnFinished, not by a
                // value of 1.
                var progress = 1.0f - (float)pendingGoals.Count / (float)goals.Count;
                OnProgress( progress );
            }
        }

        void GoalCompleted( Goal goal )
        {
            // Removes the finished goal from the head, which Update then uses to start the next
            // one.
            pendingGoals.Dequeue();
            CurrentGoal = null;

            if( OnGoalComplete != null )
            {
                OnGoalComplete( goal );
            }

            if( pendingGoals.Count == 0 )
            {
                IsRunning = false;

                if( OnFinished != null )
                {
                    OnFinished( true );
                }
            }

        }

        void GoalFailed( Goal goal )
        {
            // A failure ends the run with the failed goal still at the head of the queue, and
            // OnFinished(false) is raised.
            IsRunning = false;
            CurrentGoal = null;

            if( OnGoalFailed != null )
            {
                OnGoalFailed( goal );
            }

            if( OnFinished != null )
            {
                OnFinished( false );
            }
        }
    }

    public class Goal
    {
        public enum Status
        {
            Pending, //initial state and restarted if a task fails
            Executing, //tasks are being processed
            Complete, //tasks have completed
            Failed, //task validation check failed
        }

        public event Action<Goal> OnGoalCompleted;
        public event Action<Goal> OnGoalFailed;

        public Task[] Tasks { get; private set; }
        public Status CurrentStatus { get; private set; }
        public GoalManager Manager { get; private set; }

        public Goal( GoalManager manager, params GoalManager.PerformTask[] tasks )
        {
            CurrentStatus = Status.Pending;
            Manager = manager;
            // Keeps one slot per delegate, so Tasks has the same length and order as the delegates
            // given.
            Tasks = new Task[ tasks.Length ];

            for( int i = 0; i < tasks.Length; i++ )
            {
                if( tasks[ i ] != null )
                {
                    // Null delegates leave null slots, which ExecuteTasks skips.
                    Tasks[ i ] = new Task( tasks[ i ], TaskStatusChanged );
                }
            }
        }

        public bool Run()
        {
            //Don't run if we're already running.
            if( CurrentStatus == Status.Executing )
            {
                // A goal that is already executing is not started a second time.
                return false;
            }

            CurrentStatus = Status.Executing;
            // The tasks run on the manager's coroutines because Goal is not a MonoBehaviour.
            Manager.StartCoroutine( ExecuteTasks() );
            return true;
        }
            
        public void Abort()
        {
            //Cleanup any coroutines that have been started.
            if( Tasks != null )
            {
                for( int i = 0; i < Tasks.Length; i++ )
                {
                    var task = Tasks[ i ];
                    if( task != null )
                    {
                        // Stops each task's coroutine and puts the goal back to Pending so it can
                        // run again.
                        Manager.StopCoroutine( task.Action );
                    }
                }
            }

            CurrentStatus = Status.Pending;
        }

        System.Collections.IEnumerator ExecuteTasks()
        {
            //start tasks and watch for failures to abort execution.
            bool tasksRunning = true;
            bool taskFailed = false;

            {
                // Every non-null task is started before polling, so tasks within one goal run side
                // by side.
                for( int i = 0; i < Tasks.Length; i++ )
                {
                    var task = Tasks[ i ];
                    if( task != null ) { task.Run( Manager ); }
                }
            }

            // The loop ends once no task is running or any task has failed, even while others are
            // still running.
            while( tasksRunning == true && 
                taskFailed == false )
            {
                tasksRunning = false;
                for( int i = 0; i < Tasks.Length; i++ )
                {
                    var task = Tasks[ i ];
                    if( task == null ) { continue; }
                    if( task.IsRunning == true )
                    {
                        tasksRunning = true;
                    }
                    else if( task.CurrentStatus == Task.Status.Failed )
                    {
                        taskFailed = true;
                    }
                }

                if( tasksRunning == true && taskFailed == false )
                {
                    // Waits one frame between polls.
                    yield return null;
                }
            }

            if( taskFailed == true )
            {
                // A failure aborts the tasks still running before OnGoalFailed is raised.
                Abort();

                if( OnGoalFailed != null )
                {
                    OnGoalFailed( this );
                }
            }
            else if( OnGoalCompleted != null )
            {
                OnGoalCompleted( this );
            }
        }

        /// <summary>
        /// tasksRunning stays true only when no task is running. The goal becomes Failed if none
        /// are running and one has failed, and Complete if none are running and none have failed.
        /// Otherwise its status is left unchanged.
        /// </summary>
        void TaskStatusChanged( Task task )
        {
            bool tasksRunning = true;
            bool taskFailed = false;

            for( int i = 0; i < Tasks.Length; i++ )
            {
                var curTask = Tasks[ i ];
                if( curTask != null )
                {
                    if( curTask.IsRunning == true )
                    {
                        tasksRunning = false;
                    }
                    if( curTask.CurrentStatus == Task.Status.Failed )
                    {
                        taskFailed = true;
                    }
                }
            }

            if( tasksRunning == true && taskFailed == true )
            {
                CurrentStatus = Status.Failed;
            }
            else if( tasksRunning == true && taskFailed == false )
            {
                CurrentStatus = Status.Complete;
            }


        }

    }
}
