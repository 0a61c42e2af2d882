/*
 * Runs each loading workflow type through Harness.Load over CSV folders and checks three records
 * of a run: the order and rows the monitor saw, the names the provider was asked for, and the SQL
 * objects placed in the script workflow. Named values passed to CreateWorkflow select the behavior
 * under test: IgnoreCondition picks stages, LoadingMode picks background loading, and
 * ScriptWorkflow receives the scripted objects. Prepare callbacks add provider answers or read
 * queue names before the instance starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.Activities;
using Quest.Toad.Common.Activities;
using Quest.Toad.SqlServer.Doe.FirewallRules;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Traces;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.TrlLoading.Conditions;
using Quest.Toad.TrlLoading.Enums;
using Xunit;

namespace Backend.Tests
{
    /// <summary>One test for each loading workflow, run as its callers run it.</summary>
    public class LoadingTests
    {
        [Fact]
        public void ViewLoadActivityReportsPropertiesThenColumns()
        {
            string folder = Harness.Folder("ViewProperties=v1,dbo", "ViewColumns=id,int;name,nvarchar");

            // Both stage queues are filled before Start; the monitor must see them in the
            // workflow's order.
            Run run = Harness.Load(typeof(ViewLoadActivity), folder, null, null, "ViewProperties", "ViewColumns");

            Assert.True(run.Waited);
            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "ViewProperties:v1,dbo", "ViewColumns:id,int|name,nvarchar" }, run.Monitor.Loaded);
        }

        [Theory]
        [InlineData(typeof(StoredProcLoadActivity), "StoredProcProperties", "StoredProcParameters", "ExtendedPropertiesList_Parameters")]
        [InlineData(typeof(StatisticLoadActivity), "StatisticHeader", "StatisticDensity", "StatisticHistogram")]
        [InlineData(typeof(FirewallRuleLoadActivity), "Rules")]
        [InlineData(typeof(TraceImportLoadActivity), "Traces")]
        public void SequentialLoadingReportsEachStageInOrder(Type workflowType, params string[] stages)
        {
            // Each stage's CSV holds the single row "stage-row,1".
            string folder = Harness.Folder(stages.Select(stage => stage + "=" + stage + "-row,1").ToArray());

            // Queues are filled in reverse so the asserted order comes from the workflow's own
            // sequence, not from enqueue order.
            Run run = Harness.Load(workflowType, folder, null, null, stages.Reverse().ToArray());

            Assert.Equal("completed", run.Ended);
            Assert.Equal(stages.Select(stage => stage + ":" + stage + "-row,1"), run.Monitor.Loaded);
        }

        [Fact]
        public void SelectiveLoadingSkipsTheStagesLeftOutOfTheIgnoreCondition()
        {
            string folder = Harness.Folder("ViewProperties=v1,dbo", "ViewColumns=id,int");

            // Only the ViewProperties flag is given; ViewColumns has an item queued but must not
            // be reported.
            Run run = Harness.Load(typeof(ViewLoadActivity), folder, new Dictionary<string, object> { { "IgnoreCondition", new IgnoreLoadTrlDataCondition(Ids.ViewProperties) } }, null, "ViewProperties", "ViewColumns");

            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "ViewProperties:v1,dbo" }, run.Monitor.Loaded);
        }

        [Fact]
        public void BackgroundLoadingReportsTheSameDataOnTheCallersThread()
        {
            string folder = Harness.Folder("ViewProperties=v1,dbo", "ViewColumns=id,int;name,nvarchar");

            // The instance's loading mode is set through the named value rather than a provider or
            // monitor.
            Run run = Harness.Load(typeof(ViewLoadActivity), folder, new Dictionary<string, object> { { "LoadingMode", EnumTrlLoadingModes.Background } }, null, "ViewProperties", "ViewColumns");

            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "ViewProperties:v1,dbo", "ViewColumns:id,int|name,nvarchar" }, run.Monitor.Loaded);
            // Both callbacks are flagged background yet arrive on the thread that ran Load.
            Assert.Equal(new[] { run.UiThread + " background", run.UiThread + " background" }, run.Monitor.Threads);
        }

        [Fact]
        public void IndexLoadActivityLoadsPropertiesAndColumnsWithoutTheDisabledFilegroupsBranch()
        {
            // Filegroups.csv exists so the assertions show it is never read.
            string folder = Harness.Folder("IndexProperties=ix1,NONCLUSTERED", "IndexColumns=OrderDate,ASC", "Filegroups=PRIMARY,1");
            List<string> queues = new List<string>();

            // Reads the instance's queue names after creation, before anything is enqueued;
            // Filegroups has no queue.
            Run run = Harness.Load(typeof(IndexLoadActivity), folder, null, r => queues.AddRange(r.Provider.Instance.GetWorkflowQueueData().Select(queue => queue.QueueName.ToString())), "IndexProperties", "IndexColumns");

            Assert.Equal("completed", run.Ended);
            // Sorted because only the set of queues and reports is checked, not their order.
            Assert.Equal(new[] { "IndexColumns", "IndexProperties" }, queues.OrderBy(queue => queue));
            Assert.Equal(new[] { "IndexColumns:OrderDate,ASC", "IndexProperties:ix1,NONCLUSTERED" }, run.Monitor.Loaded.OrderBy(loaded => loaded));
        }

        [Theory]
        [InlineData(typeof(ViewObjectsLoadActivity), "ViewSqlObject")]
        [InlineData(typeof(SPObjectsLoadActivity), "SPSqlObject")]
        public void SqlObjectLoadingScriptsTheProvidersSqlObject(Type workflowType, string loadingId)
        {
            string folder = Harness.Folder(loadingId + "=o1,dbo");
            SequenceActivity script = Harness.ScriptWorkflow();

            // No queues are filled here; the provider enqueues the SQL object when the workflow
            // asks for it.
            Run run = Harness.Load(workflowType, folder, new Dictionary<string, object> { { "ScriptWorkflow", script } }, null);

            Assert.Equal("completed", run.Ended);
            // Asked once and without user data, so the entry has no "=location" part.
            Assert.Equal(new[] { loadingId }, run.Provider.Asked);
            Assert.Equal(new[] { loadingId + ":o1,dbo" }, Harness.Scripted(script, loadingId));
        }

        /// <summary>ViewObjectsLoadActivity with a handler on its loader's TrlLoaded event.</summary>
        public sealed class ObservedViewObjectsLoadActivity : ViewObjectsLoadActivity
        {
            /// <summary>
            /// Static and never cleared, so it collects the events of every run of this class.
            /// </summary>
            public static readonly List<LoadSqlObjectActivity.ObjectLoadedEventArgs> Loaded = new List<LoadSqlObjectActivity.ObjectLoadedEventArgs>();

            public ObservedViewObjectsLoadActivity()
            {
                // Added in the constructor, so the handler is on the child named
                // "loadSqlObjectActivity" before the instance starts.
                GetActivityByName("loadSqlObjectActivity").AddHandler(LoadSqlObjectActivity.TrlLoadedEvent, new EventHandler<LoadSqlObjectActivity.ObjectLoadedEventArgs>((sender, e) => Loaded.Add(e)));
            }
        }

        [Fact]
        public void TrlLoadedHandlersGetTheConnectionAndInstanceOfTheLoad()
        {
            string folder = Harness.Folder("ViewSqlObject=o1,dbo");

            Run run = Harness.Load(typeof(ObservedViewObjectsLoadActivity), folder, null, null);

            Assert.Equal("completed", run.Ended);
            LoadSqlObjectActivity.ObjectLoadedEventArgs loaded = Assert.Single(ObservedViewObjectsLoadActivity.Loaded);
            // The event must carry the very connection object the load used, not an equal one.
            Assert.Same(run.Provider.Connection, loaded.Connection);
            Assert.Equal(run.Provider.Instance.InstanceId, loaded.WorkflowInstanceID);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TableObjectsLoadActivityLoadsIndexesOnlyWhenAsked(bool bWithIndexes)
        {
            // TableIndexes lists IX_b then IX_a; each index's own CSV is read through the provider
            // using that name as location.
            string folder = Harness.Folder("TableSqlObject=t1,dbo", "TableConstraints=PK_t1,PRIMARY KEY", "TableIndexes=IX_b,1;IX_a,2", "IX_b=IX_b,c2", "IX_a=IX_a,c1");
            SequenceActivity script = Harness.ScriptWorkflow();
            Dictionary<string, object> namedValues = new Dictionary<string, object>
            {
                { "ScriptWorkflow", script },
                { "IgnoreCondition", new IgnoreLoadTrlDataCondition(bWithIndexes ? Ids.TableConstraints | Ids.TableIndexes : Ids.TableConstraints) }
            };

            // The answer's order decides the order of the IndexSqlObject requests, IX_b before
            // IX_a.
            Run run = Harness.Load(typeof(TableObjectsLoadActivity), folder, namedValues, r => r.Provider.Answers["TableIndexes"] = new[] { "IX_b", "IX_a" }, "TableConstraints", "TableIndexes");

            Assert.Equal("completed", run.Ended);
            Assert.Equal(new[] { "TableSqlObject:t1,dbo" }, Harness.Scripted(script, "TableSqlObject"));
            if (bWithIndexes)
            {
                // Each index is requested with user data mapping IndexSqlObject to its name,
                // giving "IndexSqlObject=IX_b".
                Assert.Equal(new[] { "TableSqlObject", "TableIndexes", "IndexSqlObject=IX_b", "IndexSqlObject=IX_a" }, run.Provider.Asked);
                Assert.Equal(new[] { "TableConstraints:PK_t1,PRIMARY KEY", "TableIndexes:IX_b,1|IX_a,2" }, run.Monitor.Loaded.OrderBy(loaded => loaded));
                Assert.Equal(new[] { "IX_b:IX_b,c2", "IX_a:IX_a,c1" }, Harness.Scripted(script, "IndexSqlObject"));
            }
            else
            {
                Assert.Equal(new[] { "TableSqlObject" }, run.Provider.Asked);
                // Without the TableIndexes flag even TableConstraints, though flagged, is not
                // reported.
                Assert.Empty(run.Monitor.Loaded);
                Assert.Empty(Harness.Scripted(script, "IndexSqlObject"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UDFLoadActivityLoadsReturnedTableColumnsOnlyForTableFunctions(bool bTableValued)
        {
            string folder = Harness.Folder("UdfProperties=f1,dbo", "UdfParameters=@p,int", "UdfTableParamColumns=c1,int", "ExtendedPropertiesList_Columns=c1,MS_Description", "ExtendedPropertiesList_Parameters=@p,MS_Description");

            // In the scalar case UdfTableParamColumns has no answer, so the provider returns null
            // for it.
            Run run = Harness.Load(typeof(UDFLoadActivity), folder, null, bTableValued ? (Action<Run>)(r => r.Provider.Answers["UdfTableParamColumns"] = new[] { "c1" }) : null,
                "UdfProperties", "UdfParameters", "UdfTableParamColumns", "ExtendedPropertiesList_Columns", "ExtendedPropertiesList_Parameters");

            Assert.Equal("completed", run.Ended);
            // Both cases ask the provider for the same two names; only the answer differs.
            Assert.Equal(new[] { "UdfProperties", "UdfTableParamColumns" }, run.Provider.Asked);
            // Parameter extended properties follow the parameters, and the two column stages
            // appear only when UdfTableParamColumns had an answer.
            Assert.Equal(bTableValued
                ? new[] { "UdfProperties:f1,dbo", "UdfParameters:@p,int", "ExtendedPropertiesList_Parameters:@p,MS_Description", "UdfTableParamColumns:c1,int", "ExtendedPropertiesList_Columns:c1,MS_Description" }
                : new[] { "UdfProperties:f1,dbo", "UdfParameters:@p,int", "ExtendedPropertiesList_Parameters:@p,MS_Description" }, run.Monitor.Loaded);
        }
    }
}
