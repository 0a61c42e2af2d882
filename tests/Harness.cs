/*
 * Runs loading workflows the way their callers do, on one shared thread that has a Windows Forms
 * synchronization context, and records what they report. Folder writes CSV files that a
 * FolderConnection reads. Load queues its work on that thread, gets a runtime for the connection
 * and registers a Monitor and a Provider under the new instance's id. It then enqueues one (Ids
 * value, name) pair per named queue, starts the instance and waits for it to end, leaving the
 * results in a Run. Every test shares the one thread, so test parallelization is turned off for
 * the assembly.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Quest.FastData;
using Quest.Toad.Common.Activities;
using Quest.Toad.Common.Workflows;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common.Base;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>Loading ids of the tests, one flag each.</summary>
    [Flags]
    public enum Ids
    {
        /// <summary>
        /// Each member is a distinct bit so they can be combined, e.g. TableConstraints |
        /// TableIndexes is 256 | 512 = 768; Load parses queue names against these member names, so
        /// a queue name must match one exactly.
        /// </summary>
        ViewProperties = 1 << 0, ViewColumns = 1 << 1, ViewSqlObject = 1 << 2,
        StoredProcProperties = 1 << 3, StoredProcParameters = 1 << 4, ExtendedPropertiesList_Parameters = 1 << 5, SPSqlObject = 1 << 6,
        TableSqlObject = 1 << 7, TableConstraints = 1 << 8, TableIndexes = 1 << 9, IndexSqlObject = 1 << 10,
        StatisticHeader = 1 << 11, StatisticDensity = 1 << 12, StatisticHistogram = 1 << 13,
        IndexProperties = 1 << 14, IndexColumns = 1 << 15, Filegroups = 1 << 16,
        UdfProperties = 1 << 17, UdfParameters = 1 << 18, UdfTableParamColumns = 1 << 19, ExtendedPropertiesList_Columns = 1 << 20,
        Rules = 1 << 21, Traces = 1 << 22
    }

    /// <summary>Records each TRL the workflow reports: loading id, rows, the thread it came on and whether it loaded in the background.</summary>
    public sealed class Monitor : ITrlUpdatedMonitorService
    {
        /// <summary>
        /// Entries read "id:rows" in the order the callbacks arrive, e.g.
        /// "ViewColumns:id,int|name,nvarchar".
        /// </summary>
        public readonly List<string> Loaded = new List<string>();
        /// <summary>
        /// Index-aligned with Loaded: the managed thread id plus " background" or " synchronous".
        /// </summary>
        public readonly List<string> Threads = new List<string>();

        public void TrlUpdated(ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable)
        {
            Loaded.Add(enumValue + ":" + Harness.Rows(fastTable));
            Threads.Add(Thread.CurrentThread.ManagedThreadId + (itrlUpdate.BackgroundProcessing ? " background" : " synchronous"));
        }
    }

    /// <summary>Answers GetInitialData as the program's dispatcher does: a SQL object enqueued for *SqlObject names, else the given answer.</summary>
    public sealed class Provider : ITrlLoadingDataProvier
    {
        /// <summary>
        /// With user data an entry reads "name=location", e.g. "IndexSqlObject=IX_b"; without it,
        /// just the name.
        /// </summary>
        public readonly List<string> Asked = new List<string>();
        public readonly Dictionary<string, IList> Answers = new Dictionary<string, IList>();
        public IConnection Connection;
        public WorkflowInstance Instance;

        public IList GetInitialData(string sEnumValueName, IDictionary idicUserData)
        {
            // The location is the user data's value under the same key when present, else the
            // loading id itself.
            string location = idicUserData != null && idicUserData.Contains(sEnumValueName) ? (string)idicUserData[sEnumValueName] : sEnumValueName;
            Asked.Add(idicUserData == null ? sEnumValueName : sEnumValueName + "=" + location);
            if (sEnumValueName.EndsWith("SqlObject"))
            {
                // The SQL object reaches the workflow through a queue named for its location
                // rather than through the return value, so Connection and Instance must be set
                // before the workflow asks; Load sets both before Start.
                Instance.EnqueueItem(location, new KeyValuePair<string, ITrlSourceAsynchronous>(location, new FolderSqlObject(Connection, location)), null, null);
                return null;
            }

            IList answer;
            // A name with no answer leaves answer null, so the workflow gets null for it.
            Answers.TryGetValue(sEnumValueName, out answer);
            return answer;
        }
    }

    /// <summary>One run of a loading workflow as its callers run it.</summary>
    public sealed class Run
    {
        public readonly Monitor Monitor = new Monitor();
        public readonly Provider Provider = new Provider();
        /// <summary>
        /// "completed", or the termination exception's message; stays null if neither event fired.
        /// </summary>
        public string Ended;
        /// <summary>
        /// False when the runtime manager's 20-second wait ran out.
        /// </summary>
        public bool Waited;
        /// <summary>
        /// Lets tests compare the threads the monitor saw against the thread that ran the load.
        /// </summary>
        public int UiThread;
    }

    public static class Harness
    {
        public static string Rows(DataTable table)
        {
            // Rows are joined by "|" and fields by ","; a two-row table gives
            // "id,int|name,nvarchar", an empty one "".
            return string.Join("|", table.Rows.Cast<DataRow>().Select(row => string.Join(",", row.ItemArray)));
        }

        /// <summary>A script workflow with one sequence named for each SQL object loading id.</summary>
        public static SequenceActivity ScriptWorkflow()
        {
            SequenceActivity script = new SequenceActivity();
            foreach (string name in new[] { "TableSqlObject", "IndexSqlObject", "ViewSqlObject", "SPSqlObject" })
            {
                // Scripted looks these sequences up by the same names.
                script.Activities.Add(new SequenceActivity { Name = name });
            }

            return script;
        }

        /// <summary>Location and rows of each SQL object loaded under the script workflow's sequence of that name.</summary>
        public static string[] Scripted(CompositeActivity script, string name)
        {
            // Every child must be a SqlObjectScriptActivity over a FolderSqlObject, or the casts
            // throw.
            return ((CompositeActivity)script.GetActivityByName(name)).Activities.Cast<SqlObjectScriptActivity>()
                .Select(activity => (FolderSqlObject)activity.SqlObject).Select(sqlObject => sqlObject.Location + ":" + Rows(sqlObject.Data)).ToArray();
        }

        /// <summary>Writes the files "name.csv" with a header and the given rows into a new folder.</summary>
        public static string Folder(params string[] files)
        {
            // A new GUID folder per call keeps tests from reading each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in files)
            {
                string[] parts = file.Split('=');
                // "ViewColumns=id,int;name,nvarchar" gives ViewColumns.csv with the header and two
                // lines; only the text between the first and any second '=' is kept.
                File.WriteAllText(Path.Combine(folder, parts[0] + ".csv"), "Name,Value\n" + parts[1].Replace(";", "\n") + "\n");
            }

            return folder;
        }

        /// <summary>Actions for the one thread that has a Windows Forms synchronization context; Mono's
        /// context sends to the thread that first created one, so every test shares that thread.</summary>
        private static readonly BlockingCollection<Action> uiActions = StartUiThread();

        /// <summary>
        /// Runs the first time Harness is used; CompleteAdding is never called, so the thread loops
        /// for the life of the process.
        /// </summary>
        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> actions = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                // Set before any action runs, so every action sees this context as current.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in actions.GetConsumingEnumerable())
                {
                    action();
                }
            });
            // A background thread does not keep the test process alive.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return actions;
        }

        /// <summary>Runs the action on the thread that has a Windows Forms synchronization context.</summary>
        public static void OnUiThread(Action action)
        {
            // Calling this from an action already on the UI thread would block forever, since the
            // queued action waits behind the running one.
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            uiActions.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exc)
                {
                    failure = exc;
                }

                // Set after the catch, so the caller is released on success and failure alike.
                done.Set();
            });
            done.WaitOne();
            if (failure != null)
            {
                // Rethrown on the test's thread, with the original failure as the inner exception.
                throw new Exception("Failed on the UI thread", failure);
            }
        }

        /// <summary>Creates the workflow over the folder, adds monitor and provider, enqueues (id, id) into each named queue, starts and waits.</summary>
        public static Run Load(Type workflowType, string folder, Dictionary<string, object> namedValues, Action<Run> prepare, params string[] queues)
        {
            Run run = new Run();
            OnUiThread(() =>
            {
                run.UiThread = Thread.CurrentThread.ManagedThreadId;
                IConnection connection = new FolderConnection(folder);
                WorkflowRuntime runtime = WorkflowRuntimeManager.RuntimeManager.GetRuntime(connection);
                AutoResetEvent ended = new AutoResetEvent(false);
                WorkflowInstance instance = runtime.CreateWorkflow(workflowType, namedValues);
                // The runtime can be shared, so both handlers filter by instance and set Ended
                // before signalling.
                runtime.WorkflowCompleted += (sender, e) => { if (e.WorkflowInstance == instance) { run.Ended = "completed"; ended.Set(); } };
                runtime.WorkflowTerminated += (sender, e) => { if (e.WorkflowInstance == instance) { run.Ended = e.Exception.Message; ended.Set(); } };
                run.Provider.Connection = connection;
                run.Provider.Instance = instance;
                // Monitor and provider are looked up by instance id; removing the provider makes a
                // GetInitialData step fail.
                runtime.GetService<BaseTrlUpdatedMonitorManager>().Add(instance.InstanceId, run.Monitor);
                runtime.GetService<BaseTrlLoadingDataProviderManager>().Add(instance.InstanceId, run.Provider);
                // Runs after registration but before any enqueue or Start, so a test can add
                // answers, enqueue its own items or remove services.
                if (prepare != null)
                {
                    prepare(run);
                }

                foreach (string queue in queues)
                {
                    // The item pairs the Ids value with the queue name, e.g. (Ids.ViewColumns,
                    // "ViewColumns").
                    instance.EnqueueItem(queue, new KeyValuePair<Enum, string>((Ids)Enum.Parse(typeof(Ids), queue), queue), null, null);
                }

                instance.Start();
                run.Waited = WorkflowRuntimeManager.RuntimeManager.WaitOneResetEvent(ended, TimeSpan.FromSeconds(20), instance);
                if (!run.Waited)
                {
                    // After a timeout the instance is terminated; this gives the Terminated
                    // handler up to 5 seconds to fill in Ended.
                    ended.WaitOne(5000);
                }
            });
            return run;
        }
    }
}
