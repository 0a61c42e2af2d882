/*
 * A short host that does the part of the larger program's dispatcher: it runs one loading
 * workflow over a folder of CSV files, with a data provider and a monitor of its own, and prints
 * what the workflow loaded.
 *
 * Usage: Example.exe <workflow> <data folder> [background] [only=Id1,Id2,...]
 */
namespace Quest.Toad.Example
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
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
    using Quest.Toad.TrlLoading.Conditions;
    using Quest.Toad.TrlLoading.Enums;
    using Quest.Toad.TrlLoading.Interfaces;

    /// <summary>
    /// The loading ids of the TRL loading steps.
    /// </summary>
    [Flags]
    public enum LoadingIds : int
    {
        ViewProperties = 1 << 0,
        ViewColumns = 1 << 1,
        StoredProcProperties = 1 << 2,
        StoredProcParameters = 1 << 3,
        ExtendedPropertiesList_Parameters = 1 << 4,
        TableConstraints = 1 << 5,
        TableIndexes = 1 << 6,
        StatisticHeader = 1 << 7,
        StatisticDensity = 1 << 8,
        StatisticHistogram = 1 << 9,
        IndexProperties = 1 << 10,
        IndexColumns = 1 << 11,
        Filegroups = 1 << 12,
        UdfProperties = 1 << 13,
        UdfParameters = 1 << 14,
        UdfTableParamColumns = 1 << 15,
        ExtendedPropertiesList_Columns = 1 << 16,
        Rules = 1 << 17,
        Traces = 1 << 18
    }

    public static class Program
    {
        /// <summary>
        /// The loading ids of the SQL object loading steps; the script workflow has one sequence for each.
        /// </summary>
        private static readonly string[] SqlObjectLoadingIds = { "TableSqlObject", "IndexSqlObject", "ViewSqlObject", "SPSqlObject" };

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Example.exe <workflow> <data folder> [background] [only=Id1,Id2,...]");
                return 2;
            }

            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Type workflowType = typeof(WorkflowRuntimeManager).Assembly.GetTypes().Single(type => type.Name == args[0] && typeof(Activity).IsAssignableFrom(type));
            string sOnly = args.Skip(2).FirstOrDefault(arg => arg.StartsWith("only="));
            LoadingIds loadingIds = sOnly == null
                ? Enum.GetValues(typeof(LoadingIds)).Cast<LoadingIds>().Aggregate((all, id) => all | id)
                : (LoadingIds)Enum.Parse(typeof(LoadingIds), sOnly.Substring("only=".Length));

            IConnection connection = new FolderConnection(args[1]);
            WorkflowRuntime workflowRuntime = WorkflowRuntimeManager.RuntimeManager.GetRuntime(connection);
            SequenceActivity scriptWorkflow = new SequenceActivity();
            foreach (string sLoadingId in SqlObjectLoadingIds)
            {
                scriptWorkflow.Activities.Add(new SequenceActivity { Name = sLoadingId });
            }

            Dictionary<string, object> namedValues = new Dictionary<string, object>
            {
                { "LoadingMode", args.Contains("background") ? EnumTrlLoadingModes.Background : EnumTrlLoadingModes.Synchronous },
                { "IgnoreCondition", new IgnoreLoadTrlDataCondition(loadingIds) }
            };
            if (workflowType.GetProperty("ScriptWorkflow") != null)
            {
                namedValues.Add("ScriptWorkflow", scriptWorkflow);
            }

            WorkflowInstance workflowInstance = workflowRuntime.CreateWorkflow(workflowType, namedValues);
            AutoResetEvent ended = new AutoResetEvent(false);
            string sResult = null;
            workflowRuntime.WorkflowCompleted += (sender, e) =>
            {
                if (e.WorkflowInstance == workflowInstance)
                {
                    sResult = "completed";
                    ended.Set();
                }
            };
            workflowRuntime.WorkflowTerminated += (sender, e) =>
            {
                if (e.WorkflowInstance == workflowInstance)
                {
                    sResult = e.Exception.Message;
                    ended.Set();
                }
            };
            workflowRuntime.GetService<BaseTrlLoadingDataProviderManager>().Add(workflowInstance.InstanceId, new FolderDataProvider(connection, workflowInstance));
            workflowRuntime.GetService<BaseTrlUpdatedMonitorManager>().Add(workflowInstance.InstanceId, new ConsoleMonitor());

            foreach (WorkflowQueueInfo workflowQueueInfo in workflowInstance.GetWorkflowQueueData())
            {
                string sQueueName = workflowQueueInfo.QueueName.ToString();
                if (Enum.IsDefined(typeof(LoadingIds), sQueueName))
                {
                    workflowInstance.EnqueueItem(sQueueName, new KeyValuePair<Enum, string>((LoadingIds)Enum.Parse(typeof(LoadingIds), sQueueName), sQueueName), null, null);
                }
            }

            workflowInstance.Start();
            if (!WorkflowRuntimeManager.RuntimeManager.WaitOneResetEvent(ended, TimeSpan.FromSeconds(30), workflowInstance))
            {
                // The instance is terminated on another thread; wait for its event.
                ended.WaitOne();
            }

            Console.WriteLine(sResult);
            foreach (string sLoadingId in SqlObjectLoadingIds)
            {
                foreach (SqlObjectScriptActivity sqlObjectScriptActivity in ((CompositeActivity)scriptWorkflow.GetActivityByName(sLoadingId)).Activities)
                {
                    FolderSqlObject sqlObject = (FolderSqlObject)sqlObjectScriptActivity.SqlObject;
                    Console.WriteLine("{0} {1}", sLoadingId, sqlObject.Location);
                    PrintRows(sqlObject.Data);
                }
            }

            return sResult == "completed" ? 0 : 1;
        }

        private static void PrintRows(DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                Console.WriteLine("  " + string.Join(",", dataRow.ItemArray));
            }
        }

        /// <summary>
        /// Prints each loaded TRL as it arrives: its loading id, then its rows.
        /// </summary>
        private sealed class ConsoleMonitor : ITrlUpdatedMonitorService
        {
            public void TrlUpdated(ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable)
            {
                Console.WriteLine(enumValue);
                PrintRows(fastTable);
            }
        }

        /// <summary>
        /// Creates the SQL objects that the workflow asks for and answers other names from the data folder.
        /// </summary>
        private sealed class FolderDataProvider : ITrlLoadingDataProvier
        {
            private readonly IConnection _connection;
            private readonly WorkflowInstance _workflowInstance;

            public FolderDataProvider(IConnection connection, WorkflowInstance workflowInstance)
            {
                _connection = connection;
                _workflowInstance = workflowInstance;
            }

            /// <summary>
            /// For a SQL object name, enqueues a SQL object for the location userData[name] (or the name) into the queue of that
            /// location and returns null; for any other name, returns the first-column values of its file, or null without one.
            /// </summary>
            public IList GetInitialData(string sEnumValueName, IDictionary idicUserData)
            {
                if (sEnumValueName.EndsWith("SqlObject"))
                {
                    string sLocation = idicUserData != null && idicUserData.Contains(sEnumValueName) ? (string)idicUserData[sEnumValueName] : sEnumValueName;
                    _workflowInstance.EnqueueItem(sLocation, new KeyValuePair<string, ITrlSourceAsynchronous>(sLocation, new FolderSqlObject(_connection, sLocation)), null, null);
                    return null;
                }

                FastTable fastTable = (FastTable)((ITrlData)_connection.Scheme.ImplementTrl(sEnumValueName, _connection)).Data;
                return fastTable.Columns.Count == 0 ? null : fastTable.Rows.Cast<DataRow>().Select(dataRow => dataRow[0]).ToList();
            }
        }
    }
}
