/*
 * Drives WorkflowRuntimeManager directly or through Harness.Load. Checks cover how it hands out
 * runtimes per connection and thread, its timed wait, how it maps the synchronous flag to modes,
 * and which bad queue items or missing services end an instance with which message. Runtime work
 * is done on the harness's UI thread, the thread the manager's runtimes are tied to.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Workflow.Runtime;
using Quest.Toad.Common.Workflows;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common.Base;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.SqlServer.Doe.Traces;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.TrlLoading.Enums;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The runtime manager: runtimes per connection and thread, waiting, mode mapping, and the error paths that end an instance.</summary>
    public class RuntimeTests
    {
        private static readonly WorkflowRuntimeManager manager = WorkflowRuntimeManager.RuntimeManager;

        [Fact]
        public void GetRuntimeKeepsOneRuntimePerConnectionAndThreadUntilItsLastWorkflowCompletes()
        {
            IConnection connection = new FolderConnection(Harness.Folder("Traces=t1,1"));
            Harness.OnUiThread(() =>
            {
                WorkflowRuntime runtime = manager.GetRuntime(connection);
                WorkflowRuntime otherThreadsRuntime = null;
                // A second thread asks for the same connection and must get a runtime of its own.
                Thread thread = new Thread(() => otherThreadsRuntime = manager.GetRuntime(connection));
                thread.Start();
                thread.Join();

                Assert.Same(runtime, manager.GetRuntime(connection));
                Assert.NotSame(runtime, manager.GetRuntime(new FolderConnection(".")));
                Assert.NotSame(runtime, otherThreadsRuntime);
                Assert.Same(connection, runtime.GetService<IConnection>());
                Assert.NotNull(runtime.GetService<BaseTrlLoadingDataProviderManager>());

                WorkflowInstance instance = runtime.CreateWorkflow(typeof(TraceImportLoadActivity));
                runtime.GetService<BaseTrlUpdatedMonitorManager>().Add(instance.InstanceId, new Monitor());
                instance.EnqueueItem("Traces", new KeyValuePair<Enum, string>(Ids.Traces, "Traces"), null, null);
                instance.Start();

                // Right after Start the workflow must already be finished and unloaded, and the
                // manager must hand out a new runtime for the connection.
                Assert.Empty(runtime.GetLoadedWorkflows());
                Assert.NotSame(runtime, manager.GetRuntime(connection));
            });
        }

        [Fact]
        public void WaitOneResetEventTerminatesTheInstanceWhenAStageNeverLoads()
        {
            string folder = Harness.Folder("ViewProperties=v1,dbo");

            // ViewColumns is queued but has no CSV, so that stage never loads.
            Run run = Harness.Load(typeof(ViewLoadActivity), folder, null, null, "ViewProperties", "ViewColumns");

            // The 20-second wait ran out, so this test takes at least that long.
            Assert.False(run.Waited);
            Assert.Equal("Data loading timeout is expired.", run.Ended);
            Assert.Equal(new[] { "ViewProperties:v1,dbo" }, run.Monitor.Loaded);
        }

        [Fact]
        public void ModesMapFromTheSynchronousFlag()
        {
            Assert.Equal(EnumTrlLoadingModes.Synchronous, manager.DefineTrlLoadingMode(true));
            Assert.Equal(EnumTrlLoadingModes.Background, manager.DefineTrlLoadingMode(false));
            Assert.Equal(WorkflowRuntimeManager.EnumSheduleServices.CallThread, manager.DefineScheduleServiceMode(true));
            // Both flag values map to CallThread scheduling.
            Assert.Equal(WorkflowRuntimeManager.EnumSheduleServices.CallThread, manager.DefineScheduleServiceMode(false));
        }

        [Fact]
        public void ALoadingIdOtherThanTheActivitysTerminatesTheInstance()
        {
            Run run = Harness.Load(typeof(ViewLoadActivity), Harness.Folder("ViewProperties=v1,dbo"), null,
                r => r.Provider.Instance.EnqueueItem("ViewProperties", new KeyValuePair<Enum, string>(Ids.ViewColumns, "ViewProperties"), null, null));

            Assert.Equal("Property 'LoadingId' 'ViewProperties' of 'LoadTrlDataActivity' must be equal to enumerator loading action identifier: 'ViewColumns'", run.Ended);
        }

        [Fact]
        public void UnexpectedQueueDataTerminatesTheInstance()
        {
            Run run = Harness.Load(typeof(ViewLoadActivity), Harness.Folder("ViewProperties=v1,dbo"), null,
                r => r.Provider.Instance.EnqueueItem("ViewProperties", "v1", null, null));

            Assert.Equal("Unexpected workflow queue data: 'v1' in 'ViewProperties'", run.Ended);
        }

        [Fact]
        public void AGetInitialDataStepWithoutAProviderTerminatesTheInstance()
        {
            Run run = Harness.Load(typeof(SPObjectsLoadActivity), Harness.Folder("SPSqlObject=sp1,dbo"), null,
                r => r.Provider.Instance.WorkflowRuntime.GetService<BaseTrlLoadingDataProviderManager>().Remove(r.Provider.Instance.InstanceId));

            Assert.Contains("not present in the dictionary", run.Ended);
            Assert.Empty(run.Provider.Asked);
        }
    }
}
