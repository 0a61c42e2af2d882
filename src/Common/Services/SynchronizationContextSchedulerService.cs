/*
 * A workflow scheduler service that runs the runtime's work items through a
 * SynchronizationContext. It uses the context captured when the service was built, falls back to
 * the one current at scheduling time, and runs the work inline when neither exists. Immediate work
 * goes through Send, which blocks until done, by default, or through Post when the service is
 * built with false. Delayed work waits in a priority queue keyed by timer id and ordered by due
 * UTC time. A single one-shot Timer is armed for the queue head and re-armed when the head
 * changes, when the service starts, or when it fires before the head is due; it is disposed when
 * the service stops. Queue changes and timer arming in the scheduling methods happen under a lock
 * on the queue.
 */
namespace Quest.Toad.Common.Services
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Workflow.Runtime;
    using System.Workflow.Runtime.Hosting;

    public sealed class SynchronizationContextSchedulerService : WorkflowSchedulerService
    {
        #region Fields

        /// <summary>
        /// Upper bound on one timer's delay. A due time further away is reached in several timer
        /// hops.
        /// </summary>
        private static readonly TimeSpan fiveMinutes = new TimeSpan(0, 5, 0);
        /// <summary>
        /// A period of minus one tick. System.Threading.Timer treats it as no repeat, so every
        /// timer fires only once.
        /// </summary>
        private static readonly TimeSpan infinite = new TimeSpan(-1L);

        /// <summary>
        /// <see cref="System.Threading.SynchronizationContext"/> where the workflow should be scheduled.
        /// </summary>
        private SynchronizationContext _synchronizationContext = null;

        /// <summary>
        /// Keyed by timer Guid so Cancel can remove an entry by id, and prioritised by due time so
        /// Peek returns the earliest entry.
        /// </summary>
        private KeyedPriorityQueue<Guid, CallbackInfo, DateTime> timerQueue;
        /// <summary>
        /// One delegate, created in Init, is reused for every timer.
        /// </summary>
        private TimerCallback timerCallback;
        /// <summary>
        /// The timer for the current queue head, or null when none is armed.
        /// </summary>
        private Timer callbackTimer;

        #endregion Fields


        /// <summary>
        /// Initializes a new instance of <see cref="SynchronizationContextSchedulerService"/> type with synchronously (by default) workflow runtime mode.
        /// </summary>
        public SynchronizationContextSchedulerService()
            : this(true)
        {
        }

        /// <summary>
        /// Chooses Send when true and Post when false; fixed once the constructor has run.
        /// </summary>
        private bool _bSynchronousDispatch = true;
        /// <summary>
        /// Initializes a new instance of <see cref="SynchronizationContextSchedulerService"/> type.
        /// </summary>
        /// <param name="bSynchronousDispatch"><see cref="bool"/> type value. Pass <see langword="true"/> to synchronize or <see langword="false"/> to not to synchronize interjection workflow activities.</param>
        public SynchronizationContextSchedulerService(bool bSynchronousDispatch)
        {
            // Captured on the constructing thread. Since GetRuntime builds this service on its
            // caller's thread, that caller's context decides where workflow work runs.
            _synchronizationContext = SynchronizationContext.Current;
            _bSynchronousDispatch = bSynchronousDispatch;
            timerQueue = new KeyedPriorityQueue<Guid, CallbackInfo, DateTime>();
            // Must follow creation of timerQueue because Init subscribes to the queue's event.
            Init();
        }

        #region Properties and Related

        /// <summary>
        /// <see cref="bool"/> type value. Pass <see langword="true"/> to synchronize or <see langword="false"/> to not to synchronize interjection workflow activities.
        /// </summary>
        public bool SynchronousDispatch
        {
            [DebuggerStepThrough]
            get { return this._bSynchronousDispatch; }
        }
        #endregion Properties and Related

        /// <summary>
        /// Schedule callback delegate when service is started.
        /// </summary>
        protected override void OnStarted()
        {
            // Entries scheduled before start get no timer, because OnFirstElementChanged arms only
            // in the Started state. This arms one for the head now, under the same lock Schedule
            // and Cancel use.
            lock (this.timerQueue)
            {
                base.OnStarted();
                CallbackInfo callbackInfo = this.timerQueue.Peek();
                if (callbackInfo != null)
                {
                    this.callbackTimer = this.CreateTimerCallback(callbackInfo);
                }
            }
        }

        /// <summary>
        /// Oveload of stop method. Clear current service.
        /// </summary>
        protected override void Stop()
        {
            lock (this.timerQueue)
            {
                // Disposes the timer under the queue lock so OnTimerCallback cannot re-arm it at
                // the same moment. OnTimerCallback also checks for Started and stays idle once
                // stopped.
                base.Stop();
                if (this.callbackTimer != null)
                {
                    this.callbackTimer.Dispose();
                    this.callbackTimer = null;
                }
            }
        }

        /// <summary>
        /// Cancel execution of callback delegate.
        /// </summary>
        /// <param name="timerId">The timer to remove.</param>
        protected override void Cancel(Guid timerId)
        {
            // An empty timer id is rejected before the queue is touched.
            if (timerId == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'timerId' cann't be empty.");
            }

            lock (this.timerQueue)
            {
                // Removing the head may change the first element; if the queue reports that,
                // OnFirstElementChanged re-arms the timer for the new head.
                this.timerQueue.Remove(timerId);
            }
        }

        /// <summary>
        /// Immediately schedule callback.
        /// </summary>
        /// <param name="callback">The callback to execute.</param>
        /// <param name="workflowInstanceId">The workflow instance ID.</param>
        protected override void Schedule(WaitCallback callback, Guid workflowInstanceId)
        {
            // A null callback or an empty instance id is rejected before anything is dispatched.
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (workflowInstanceId == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'workflowInstanceId' cann't be empty.");
            }

            //* Queue was initially assigned by workflow runtime wrapped current thread.    */
            //* Thus calls will be routed to UI synchronization context instance.           */
            //* Attention! Important! ....                                                  */
            //* Use type is initialized by "null" for asynchronous calls                    */
            //* and participates in the drawing of forms and insertion values in grids.
            //* IMPORTANT! Otherwise if non synchronized synchronization context will be used
            //* than exception will be rised!
            //* Further according to required behaviour time schedule callback will be executed in current thread
            //* or asynchronous.
            SynchronizationContext synchronizationContext = this._synchronizationContext ?? SynchronizationContext.Current;

            //* EXPLANATION: "Synchronous dispatch" may be confused word but in fact it must mean "Asynchronous dispatch".
            //* It may be called asynchronous from external clients.... but call will may runs synchronously within context.
            //* If the synchronizationContext in yet set just call the workflow's runtime directly
            //* otherwise attention: IMPORTANT! synchronizationContext must IS NOT NULL!!! - otherwise error will be rised further!
            if (synchronizationContext == null)
            {
                // No context at all: the callback runs on the calling thread before Schedule
                // returns.
                callback(workflowInstanceId);
            }

            //* IMPORTANT! "ThreadNeutralSemaphore" toplike error in the next statement is only caused when "synchronizationContext" is NULL!
            //* "Another thread is waiting on the ThreadNeutralSemaphore."
            else if (this._bSynchronousDispatch)
            {
                // Send blocks the scheduling thread until the context's thread has run the
                // callback. With a Windows Forms context, that thread must be pumping messages,
                // which WaitOneResetEvent does through Application.DoEvents.
                synchronizationContext.Send((object oUnused) => callback(workflowInstanceId), null);
            }
            else
            {
                // Post queues the callback on the context and returns at once.
                synchronizationContext.Post((object oUnused) => callback(workflowInstanceId), null);
            }
        }

        /// <summary>
        /// Sshedule callback for future execution.
        /// </summary>
        /// <param name="callback">The callback to execute.</param>
        /// <param name="workflowInstanceId">The workflow instance ID.</param>
        /// <param name="whenUtc">The UTC time to execute the callback.</param>
        /// <param name="timerId">The timer ID.</param>
        protected override void Schedule(WaitCallback callback, Guid workflowInstanceId, DateTime whenUtc, Guid timerId)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (timerId == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'timerId' cann't be empty.");
            }

            if (workflowInstanceId == Guid.Empty)
            {
                throw new ArgumentException("Parameter 'workflowInstanceId' cann't be empty.");
            }

            // The instance id becomes the entry's state; OnTimerCallback casts it back to Guid
            // when it reports errors.
            CallbackInfo callbackInfo = new CallbackInfo(this, callback, workflowInstanceId, whenUtc);
            lock (this.timerQueue)
            {
                // Entries are ordered by whenUtc. An entry earlier than the current head becomes
                // the new head and gets the timer through OnFirstElementChanged.
                this.timerQueue.Enqueue(timerId, callbackInfo, whenUtc);
            }
        }

        #region Private

        /// <summary>
        /// Initializes the timer queue and timer callback delegate.
        /// </summary>
        private void Init()
        {
            // Wires the shared timer delegate and the head-change handler that keeps one timer
            // armed for the earliest entry.
            this.timerCallback = new TimerCallback(this.OnTimerCallback);
            this.timerQueue.FirstElementChanged += new EventHandler<KeyedPriorityQueueHeadChangedEventArgs<CallbackInfo>>(this.OnFirstElementChanged);
        }


        /// <summary>
        /// Execution workflow callback. Callback delegate is call after scheduled time.
        /// </summary>
        /// <param name="ignored">System passed object.</param>
        private void OnTimerCallback(object ignored)
        {
            // Clears the trace activity id on the timer thread before any workflow work runs.
            Trace.CorrelationManager.ActivityId = Guid.Empty;
            CallbackInfo info = null;
            bool shouldCallback = false;

            try
            {
                lock (this.timerQueue)
                {
                    // Once the service has stopped, nothing is run and no timer is re-armed.
                    if (this.State == WorkflowRuntimeServiceState.Started)
                    {
                        info = this.timerQueue.Peek();
                        if (info != null)
                        {
                            // A head entry that is due is dequeued to run. One that is not yet
                            // due, for example because the delay was capped at five minutes, gets
                            // a new timer for the rest of the wait.
                            if (info.IsExpired)
                            {
                                this.timerQueue.Dequeue();
                                shouldCallback = true;
                            }
                            else
                            {
                                // Example: an entry due in 12 minutes wakes after 5, re-arms for
                                // 5, then for 2, and only then runs.
                                this.callbackTimer = this.CreateTimerCallback(info);
                            }
                        }
                    }
                }

                // The callback runs outside the lock, so Schedule and Cancel on other threads are
                // not blocked while workflow work executes.
                if (shouldCallback && info != null)
                {
                    info.Callback(info.State);
                }
            }
            catch (WorkflowOwnershipException)
            {
            }
            catch (ThreadAbortException exception)
            {
                // Reports the abort with the instance id and rethrows it. A
                // WorkflowOwnershipException, caught just above, is dropped without any report.
                this.RaiseServicesExceptionNotHandledEvent(exception, (Guid)info.State);
                throw;
            }
            catch (Exception exception2)
            {
                // Any other failure is raised as a service exception for the instance and not
                // rethrown, so it does not leave the timer callback.
                this.RaiseServicesExceptionNotHandledEvent(exception2, (Guid)info.State);
            }
        }

        /// <summary>
        /// Executes when first callback type object changed.
        /// </summary>
        /// <param name="source">Event sender.</param>
        /// <param name="e">Object with queue changing information.</param>
        private void OnFirstElementChanged(object source, KeyedPriorityQueueHeadChangedEventArgs<CallbackInfo> e)
        {
            // The old timer is disposed before a new one is created, so at most one timer is armed
            // at a time.
            if (callbackTimer != null)
            {
                callbackTimer.Dispose();
                callbackTimer = null;
            }

            // Re-arms only when the queue has a head and the service has started.
            if (e.NewFirstElement != null && this.State == WorkflowRuntimeServiceState.Started)
            {
                callbackTimer = this.CreateTimerCallback(e.NewFirstElement);
            }
        }

        /// <summary>
        /// Create (overwrite existing) callback timer and executes callback
        /// </summary>
        /// <param name="info">Callback information.</param>
        /// <returns>Returns a callback timer.</returns>
        private Timer CreateTimerCallback(CallbackInfo info)
        {
            // Delay is When minus now, or zero when When is already past. Example: When 30 s ahead
            // gives a 30 s timer, and When 12 minutes ahead is capped at 5 minutes.
            DateTime utcTimeNow = DateTime.UtcNow;
            TimeSpan timeSpanTimeOffset = info.When > utcTimeNow ? info.When - utcTimeNow
                                                                    : TimeSpan.Zero;
            if (timeSpanTimeOffset > fiveMinutes)
            {
                timeSpanTimeOffset = fiveMinutes;
            }

            // The state passed here is not used by OnTimerCallback, which always re-reads the
            // queue head.
            return new Timer(timerCallback, info.State, timeSpanTimeOffset, infinite);
        }
        #endregion Private

        #region Nested CallbackInfo
        /// <summary>
        /// Object with timer desc.
        /// </summary>
        internal class CallbackInfo
        {
            #region Fields

            /// <summary>
            /// One queued entry: the callback, its state (the instance id) and the UTC due time,
            /// all fixed at construction.
            /// </summary>
            private WaitCallback callback;
            private WorkflowSchedulerService service;
            private object state;
            private DateTime when;
            #endregion Fields

            #region Constructors

            /// <summary>
            /// Timer desc construction. 
            /// </summary>
            /// <param name="service">Workflow runtime scheduler service.</param>
            /// <param name="callback">Call back delegate.</param>
            /// <param name="state">State passed to the callback.</param>
            /// <param name="when">Time for execution.</param>
            public CallbackInfo(WorkflowSchedulerService service, WaitCallback callback, object state, DateTime when)
            {
                // service is stored but not read.
                this.service = service;
                this.callback = callback;
                this.state = state;
                this.when = when;
            }

            #endregion Constructors

            #region Properties

            /// <summary>
            /// Gets WaitCallback.
            /// </summary>
            public WaitCallback Callback
            {
                get
                {
                    return this.callback;
                }
            }

            /// <summary>
            /// Gets if time is less than DateTime.UtcNow.
            /// </summary>
            public bool IsExpired
            {
                get
                {
                    // Compares against UtcNow, so when must be given in UTC. DateTime comparison
                    // ignores Kind, so a local time would make the entry expire at the wrong
                    // moment.
                    return DateTime.UtcNow >= this.when;
                }
            }

            /// <summary>
            /// Gets state.
            /// </summary>
            public object State
            {
                get
                {
                    return this.state;
                }
            }

            /// <summary>
            /// Gets work to be executed.
            /// </summary>
            public DateTime When
            {
                get
                {
                    return this.when;
                }
            }

            #endregion Properties
        }

        #endregion Nested CallbackInfo
    }
}
