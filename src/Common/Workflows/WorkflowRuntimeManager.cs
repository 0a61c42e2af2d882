/*
 * Keeps one workflow runtime for each pair of key object and managed thread, shared through the
 * singleton RuntimeManager. Each runtime is built with a type provider for this assembly, a
 * scheduler that dispatches through the creating thread's synchronization context, the connection
 * when the key is one, the monitor manager, and an external data exchange service that serves the
 * data provider manager. The runtime is stored and started, and later calls
 * with the same key on the same thread get it back. When a workflow completes and none are left
 * loaded, the runtime is passed to Runtimes.Remove. A caller that starts a workflow can block on
 * an AutoResetEvent with WaitOneResetEvent, which keeps Windows Forms messages flowing and, on
 * timeout, terminates the instance from a separate thread.
 */
namespace Quest.Toad.Common.Workflows
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.Runtime;
    using System.Workflow.Runtime.Hosting;
    using Quest.Compare.General.Sys;
    using Quest.Toad.Common.Services;
    using Quest.Toad.Db;
    using Quest.Toad.Plugin;
    using Quest.Toad.TrlLoading;
    using Quest.Toad.TrlLoading.Enums;
    using Quest.Toad.TrlLoading.Services;
    using System.Windows.Forms;

    /// <summary>
    /// Only one instance exists, reached through RuntimeManager, because the constructor is
    /// private.
    /// </summary>
    public sealed class WorkflowRuntimeManager
    {
        /// <summary>
        /// Being a struct, it compares by value over both fields. Two keys match only when the Key1
        /// objects are equal by Equals and the Key2 thread ids are the same, so one connection used
        /// from two threads yields two separate entries.
        /// </summary>
        internal struct StructuredKey<TKey1, TKey2>
        {
            #region Fields

            public TKey1 Key1;
            public TKey2 Key2;

            #endregion Fields
        }

        #region Fields

        /// <summary>
        /// Stays null until the Runtimes getter first creates it.
        /// </summary>
        private SynchronizedKeyedDictionarySimple<StructuredKey<object, int>, WorkflowRuntime> _syncKeyDictionaryRuntimes = null;

        #endregion Fields

        #region Properties

        /// <summary>
        /// All dictionary for all instances of loaded workflow runtime objects in context of <see cref="object"/> type key.
        /// </summary>
        private SynchronizedKeyedDictionarySimple<StructuredKey<object, int>, WorkflowRuntime> Runtimes
        {
            get
            {
                // The dictionary is created on the first read of Runtimes rather than in the
                // constructor; when two threads race, the first one stored is kept.
                if (_syncKeyDictionaryRuntimes == null)
                {
                    Interlocked.CompareExchange(ref _syncKeyDictionaryRuntimes, new SynchronizedKeyedDictionarySimple<StructuredKey<object, int>, WorkflowRuntime>(), null);
                }

                return _syncKeyDictionaryRuntimes;
            }
        }

        #endregion Properties

        #region Static Constructor

        /// <remarks/>
        static WorkflowRuntimeManager()
        {
            // Runs once, before any static member is first used, so RuntimeManager never returns
            // null.
            _workflowRuntimeManager = new WorkflowRuntimeManager();
        }

        /// <remarks/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private WorkflowRuntimeManager()
        {
        }

        #endregion Static Constructor

        #region Static Properties and Related

        /// <summary>
        /// <see cref="object"/> type value represent a singleton of <see cref="WorkflowRuntimeManager"/> type.
        /// </summary>
        private static readonly WorkflowRuntimeManager _workflowRuntimeManager = null;

        /// <summary>
        /// Singleton of <see cref="WorkflowRuntimeManager"/> type.
        /// </summary>
        public static WorkflowRuntimeManager RuntimeManager
        {
            [DebuggerStepThrough]
            get
            {
                return _workflowRuntimeManager;
            }
        }

        #endregion Static Properties and Related

        #region Public Methods

        /// <summary>
        /// Returns loaded yet or new (just loaded newly) instance of <see cref="WorkflowRuntime"/> type based on specified <see cref="object"/> type value.
        /// </summary>
        /// <param name="oRuntimeKey"><see cref="object"/> type valueto use as key for loaded workflow runtime. Generally it is connection object.</param>
        /// <returns>Returns loaded yet or new (just loaded newly) instance of <see cref="WorkflowRuntime"/> type based on specified <see cref="object"/> type value. Returns newly added and loaded <see cref="WorkflowRuntime"/> type instance.</returns>
        public WorkflowRuntime GetRuntime(object oRuntimeKey)
        {
            // The thread id is part of the key because the scheduler service below captures this
            // thread's SynchronizationContext. A runtime is therefore only handed back to the
            // thread whose context it dispatches to.
            int iCurrentThreadId = Thread.CurrentThread.ManagedThreadId;
            WorkflowRuntime workflowRuntime = null;
            StructuredKey<object, int> structuredKey = new StructuredKey<object, int>() { Key1 = oRuntimeKey, Key2 = iCurrentThreadId };

            //If current thread id exists for specified workflow take its runtime...
            if (this.Runtimes.Contains(structuredKey))
            {
                // A runtime already registered for this key and thread is reused without adding
                // services again.
                workflowRuntime = this.Runtimes[structuredKey].Key;
            }
            else
            {
                //...otherwise create new workflow with specified current thread id... 
                workflowRuntime = new WorkflowRuntime();
                
                // Registers the executing assembly so the runtime can resolve workflow and
                // activity types declared in it.
                TypeProvider typeProvider = new TypeProvider(null);
                typeProvider.AddAssembly(Assembly.GetExecutingAssembly());
                workflowRuntime.AddService(typeProvider);

                // Constructed on the calling thread, so it captures that thread's
                // SynchronizationContext. On a Windows Forms UI thread, scheduled workflow work is
                // then sent to that UI thread.
                workflowRuntime.AddService(new SynchronizationContextSchedulerService());

                // The connection is added as a runtime service only when the key implements
                // IConnection; any other key object just serves as a lookup value.
                IConnection connection = oRuntimeKey as IConnection;
                if (connection != null)
                {
                    workflowRuntime.AddService(connection);
                }

                workflowRuntime.AddService(new TrlUpdatedMonitorManager());
                ExternalDataExchangeService externalDataExchangeService = new ExternalDataExchangeService();
                workflowRuntime.AddService(externalDataExchangeService);
                externalDataExchangeService.AddService(new TrlLoadingDataProviderManager());

                // All AddService calls come before StartRuntime because WorkflowRuntime refuses
                // new services once it has started.
                Runtimes.Add(structuredKey, workflowRuntime);
                workflowRuntime.StartRuntime();

                //...and event handler to remove key after workflow has completed. Otherwise memory would be grown irecoverably.
                workflowRuntime.WorkflowCompleted += (senderPar, ePar) =>
                {
                    WorkflowRuntime sender = (WorkflowRuntime)senderPar;
                    // Goes by the count of loaded workflows, not by the completed one. With two
                    // workflows on one runtime, the first completion leaves the runtime registered
                    // and the second one removes it.
                    if (sender.GetLoadedWorkflows().Count <= 0)
                    {
                        Runtimes.Remove(sender);
                    }
                };
            }

            // Either the runtime reused from Runtimes or the one just built, started and
            // registered.
            return workflowRuntime;
        }

        /// <summary>
        /// Maps true to Synchronous and false to Background.
        /// </summary>
        public EnumTrlLoadingModes DefineTrlLoadingMode(bool bIsSynchronous)
        {
            return bIsSynchronous ? EnumTrlLoadingModes.Synchronous : EnumTrlLoadingModes.Background;
        }

        /// <summary>
        /// Underlying values are None = 0, Default = 1 and CallThread = 2.
        /// </summary>
        public enum EnumSheduleServices : int { None = 0, Default, CallThread }

        /// <summary>
        /// Converts the flag to a loading mode first, then to a scheduling mode.
        /// </summary>
        public EnumSheduleServices DefineScheduleServiceMode(bool bIsSynchronous)
        {
            return DefineScheduleServiceMode(DefineTrlLoadingMode(bIsSynchronous));
        }

        public EnumSheduleServices DefineScheduleServiceMode(EnumTrlLoadingModes enumTrlLoadingModes)
        {
            // Returns CallThread for every loading mode, so both overloads always yield
            // CallThread.
            return EnumSheduleServices.CallThread;
        }

        /// <summary>
        /// Returns true if the event was signalled and false after the timeout, in which case the
        /// workflow instance is also terminated. A null event throws ArgumentNullException.
        /// </summary>
        public bool WaitOneResetEvent(AutoResetEvent autoResetEvent, TimeSpan timeSpanTimeout, WorkflowInstance workflowInstance)
        {
            bool bWaited = false;
            if (autoResetEvent == null)
            {
                throw new ArgumentNullException("autoResetEvent");
            }

            //Small period in milliseconds to not lock current thread in period larger than <= timeSpanTimeout. Average is 20-25 msecs.
            int iWaitTimeout = 20;

            // Example: a 60 second timeout gives 60 / 20 = 3 periods and 60000 / 20 / 3 = 1000
            // iterations. Because the loop continues while either the iteration count or the
            // elapsed-time limit still allows it, the later of the two ends it. Each iteration
            // takes at least 20 ms, so 1000 iterations take at least 20 s and the 60 second
            // elapsed check decides.
            int iSmallTimeSpanPeriods = (int)timeSpanTimeout.TotalSeconds / iWaitTimeout;
            int iCalculatedIterations = (int)(timeSpanTimeout.TotalMilliseconds / iWaitTimeout / iSmallTimeSpanPeriods);

            int iIterator = 0;
            DateTime dtStart = DateTime.Now;
            // Each WaitOne blocks up to 20 ms. A signal ends the loop at once with bWaited true,
            // and the iterator only advances on iterations where WaitOne returned false.
            while (!(bWaited = autoResetEvent.WaitOne(iWaitTimeout)) && (iIterator++ < iCalculatedIterations || (DateTime.Now - dtStart) <= timeSpanTimeout))
            {
                // Pumps pending window messages between short waits. When this is the UI thread
                // whose context the scheduler captured, the scheduler's Send calls reach this
                // thread only through these messages, so the workflow can keep running while the
                // caller waits.
                Application.DoEvents();
            }

            if (!bWaited)
            {
                // The termination runs on its own thread; this method returns false without
                // waiting for it.
                RuntimeManager.TerminateWorkflowInstanceFromOtherThread(workflowInstance, "Data loading timeout is expired.");
            }

            return bWaited;
        }

        /// <summary>
        /// Starts a named background thread that terminates the instance and returns immediately,
        /// so the caller does not wait for the termination.
        /// </summary>
        public void TerminateWorkflowInstanceFromOtherThread(WorkflowInstance workflowInstance, string sTerminateMessage)
        {
            Thread thread = new Thread((oContextPar) =>
            {
                try
                {
                    // The instance and message arrive as one state object because Thread.Start
                    // accepts a single parameter.
                    KeyValuePair<WorkflowInstance, string> keyValuePair = (KeyValuePair<WorkflowInstance, string>)oContextPar;
                    WorkflowInstance currentWorkflowInstance = keyValuePair.Key;
                    // Only terminates an instance still loaded in its runtime, so an instance that
                    // has already completed or been terminated is left alone.
                    if (currentWorkflowInstance.WorkflowRuntime.GetLoadedWorkflows().Contains(currentWorkflowInstance))
                    {
                        currentWorkflowInstance.Terminate(keyValuePair.Value);
                    }
                }
                catch (Exception exc)
                {
                    // An exception on this thread is handed to Plugin.BeginInvoke with a delegate
                    // that rethrows it, so it surfaces there instead of on the termination thread.
                    Plugin.BeginInvoke(new Action<Exception>((excPar) => { throw excPar; }), exc);
                }
            });

            // Naming the thread after the instance id makes it identifiable in a debugger.
            thread.Name = string.Format("Termination of workflow '{0}'", workflowInstance.InstanceId);
            thread.Start(new KeyValuePair<WorkflowInstance, string>(workflowInstance, sTerminateMessage));
        }

        #endregion Public Methods
    }
}
