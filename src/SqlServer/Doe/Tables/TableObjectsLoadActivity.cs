/*
 * Loads a table's SQL object and then, when a condition holds, its constraint and index data and
 * one SQL object per index, all as a tree of activities built in InitializeComponent. The root
 * first runs the table sequence: an external GetInitialData call, then a SQL object load. It then
 * runs a single-branch if-else whose branch loads constraint and index data in parallel, calls
 * GetInitialData again to get a list of index locations, and runs one index load per location, in
 * list order. The handlers share two counters and the queuing service fetched in Initialize: each
 * iteration creates a queue named after its location, and each completed child deletes that queue
 * and advances the count that ends the loop.
 */
namespace Quest.Toad.SqlServer.Doe.Tables
{
    using System;
    using System.IO;
    #region
    using System.Collections.Generic;
    using System.Collections;
    using System.Linq;
    using System.ServiceModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Threading;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;
    using System.Workflow.Runtime.Hosting;
    using System.Workflow.Activities;
    using System.Workflow.Activities.Rules;
    using System.Xml.Serialization;
    using Quest.Toad.TrlLoading.Utils;
    using Quest.Toad.TrlLoading.Services;
    using Quest.Toad.TrlLoading.Enums;
    using Quest.Toad.TrlLoading.Conditions;
    using Quest.Toad.Common.Activities;
    using Quest.Toad.Common.Constants;
    using Quest.Toad.TrlLoading.Interfaces;
    #endregion

    #region
    [WorkflowMarkupSourceAttribute("T:\\Dev\\Source\\ToadSqlServerActivities\\SqlServer\\Doe\\Tables\\TableObjectsLoadActivity.xoml", "482ACADA96C5EDED7E3E8DC3B52D9E6F")]
    #endregion
    public class TableObjectsLoadActivity : SequentialWorkflowActivity
    {
        /// <summary>
        /// Backing store for QueueService; Initialize sets it and Uninitialize sets it back to
        /// null.
        /// </summary>
        public static readonly DependencyProperty QueueServiceProperty = System.Workflow.ComponentModel.DependencyProperty.Register("QueueService", typeof(System.Workflow.Runtime.WorkflowQueuingService), typeof(Quest.Toad.SqlServer.Doe.Tables.TableObjectsLoadActivity));
        /// <summary>
        /// Index of the next replicator iteration. It holds Int32.MinValue until
        /// OnReplicatorInitialized_Indexes sets it to 0, and each iteration takes the current
        /// value, then increments it.
        /// </summary>
        private int _replicatorActIndexes_Count = System.Int32.MinValue;
        /// <summary>
        /// Count of finished index children, which IsReplicatorCountExceeded_Indexes compares with
        /// the location list's length.
        /// </summary>
        private int _replicatorActIndexesCompleted_Count;

        #region Properties
        #region Category: General
        /// <summary>
        /// Read and written through LoadSqlObjectActivity's static accessors with this activity as
        /// target. The table and index SQL object loaders and both data loaders bind to it by path
        /// in InitializeComponent.
        /// </summary>
        [Description("TRL loading mode")]
        [Category("General")]
        [Browsable(true)]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            get
            {
                return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)Quest.Toad.Common.Activities.LoadSqlObjectActivity.GetLoadingMode(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadSqlObjectActivity.SetLoadingMode(this, value);
            }
        }


        /// <summary>
        /// Both data loaders bind to this condition. The indexes branch condition binds to its
        /// LoadingIds path and checks it against the LoadingId "TableIndexes".
        /// </summary>
        [Description("Ignore Condition")]
        [Category("General")]
        public Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition IgnoreCondition
        {
            get
            {
                return (Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition)Quest.Toad.Common.Activities.LoadSqlObjectActivity.GetIgnoreCondition(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadSqlObjectActivity.SetIgnoreCondition(this, value);
            }
        }

        /// <summary>
        /// Passed by binding to the table and index SQL object loaders.
        /// </summary>
        [Description("Scripting workflow to construct")]
        [Category("General")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public System.Workflow.ComponentModel.CompositeActivity ScriptWorkflow
        {
            get
            {
                return (System.Workflow.ComponentModel.CompositeActivity)Quest.Toad.Common.Activities.LoadSqlObjectActivity.GetScriptWorkflow(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadSqlObjectActivity.SetScriptWorkflow(this, value);
            }
        }
        #endregion

        #region Category: Internal

        [Description("Obsolete workflow completed event synchronization object")]
        [Category("Internal")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Threading.AutoResetEvent WorkflowCompleted
        {
            get
            {
                return (System.Threading.AutoResetEvent)Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }


        /// <summary>
        /// The replicator handlers use this service to create and delete the per-index queues.
        /// </summary>
        [Description("Current object loading parameters")]
        [Category("Internal")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Workflow.Runtime.WorkflowQueuingService QueueService
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return ((System.Workflow.Runtime.WorkflowQueuingService)(base.GetValue(Quest.Toad.SqlServer.Doe.Tables.TableObjectsLoadActivity.QueueServiceProperty)));
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                base.SetValue(Quest.Toad.SqlServer.Doe.Tables.TableObjectsLoadActivity.QueueServiceProperty, value);
            }
        }


        #endregion

        #endregion
        /// <summary>
        /// Fetches the runtime's queuing service before execution, so the iteration and completion
        /// handlers have it when they run.
        /// </summary>
        protected override void Initialize(System.IServiceProvider provider)
        {
            
            base.Initialize(provider);
            QueueService = (WorkflowQueuingService)provider.GetService(typeof(WorkflowQueuingService));
        }

        protected override void Uninitialize(IServiceProvider provider)
        {
            base.Uninitialize(provider);
            QueueService = null;
        }

        public TableObjectsLoadActivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// e.InstanceData is the location string this child was created for, which is also the name
        /// of the queue made for it in InitializeReplicatorIteration_Indexes. Incrementing the
        /// count is what lets the until condition stop the loop.
        /// </summary>
        private void OnReplicatorChildCompleted_Indexes(object sender, System.Workflow.Activities.ReplicatorChildEventArgs e)
        {
            // Delete Workflow Queue of child
            QueueService.DeleteWorkflowQueue((IComparable)(string)e.InstanceData);

            _replicatorActIndexesCompleted_Count++;
        }

        /// <summary>
        /// Runs when the replicator starts, after callExternalActGenerateIndexesLocations has run
        /// earlier in the same branch, so its "(ReturnValue)" binding holds the location list. Each
        /// entry of that list becomes one child. Resetting the counter to 0 makes the first
        /// iteration read entry 0.
        /// </summary>
        private void OnReplicatorInitialized_Indexes(object sender, EventArgs e)
        {
            ReplicatorActivity oReplicatorActivity = (ReplicatorActivity)sender;
            CallExternalMethodActivity oCallExReplicaAct_GenerateLocations = (CallExternalMethodActivity)GetActivityByName("callExternalActGenerateIndexesLocations");
            oReplicatorActivity.InitialChildData = (IList)oCallExReplicaAct_GenerateLocations.ParameterBindings[CommonConstants.CallExternalMethodAct_ReturnValueKey].Value;
            _replicatorActIndexes_Count = 0;
        }

        #region Condition Event Handler to indicate when the Replicator is finished
        // This event handler is called to determine if the replicator activity has completed its list of child data
        private void IsReplicatorCountExceeded_Indexes(object oSender, ConditionalEventArgs conditionalEventArgs)
        {
            {
                // Example: with three locations, the loop ends when the third child completes and
                // the count reaches 3. A null or empty list ends it at once.
                IList oInitialData = ((ReplicatorActivity)oSender).InitialChildData;
                conditionalEventArgs.Result = ((oInitialData == null) || (_replicatorActIndexesCompleted_Count >= oInitialData.Count));
            }
        }
        #endregion

        #region

        /// <summary>
        /// Runs as codeActivity1, the first step of each replicated sequence, so sender's Parent is
        /// that iteration's sequence and Parent.Parent is the replicator. It must run before
        /// callExternalActCreateIndexSqlObject, whose idicUserData parameter is bound to the
        /// LoadingParameters set here.
        /// </summary>
        private void InitializeReplicatorIteration_Indexes(object oSender, EventArgs eventArgsUnused)
        {
            {

                // Get the replicated instance name
                int iCurrentIterationIndex = _replicatorActIndexes_Count++; // current iteration index

                ReplicatorActivity oParentReplicator = (ReplicatorActivity)((Activity)(oSender)).Parent.Parent;

                // The replicator runs in Sequence mode, so iterations follow list order. The
                // post-increment then gives indexes 0, 1, 2, pairing each iteration with its own
                // location.
                string sQueueName = (string)oParentReplicator.InitialChildData[iCurrentIterationIndex];

                // Creates a transactional queue named after the location. loadSqlObjectActIndex
                // uses its BaseLocation as the queue name (UseBaseLocationAsQueueName is true),
                // and OnReplicatorChildCompleted_Indexes deletes the queue.
                QueueService.CreateWorkflowQueue(sQueueName, true);

                // Lookups go through this iteration's sequence, so they reach the activities
                // running in this iteration.
                LoadSqlObjectActivity oLoadActivityReplica = (LoadSqlObjectActivity)((Activity)oSender).Parent.GetActivityByName("loadSqlObjectActIndex");
                oLoadActivityReplica.BaseLocation = sQueueName;

                CallExternalMethodActivity oCallExReplicaAct = (CallExternalMethodActivity)((Activity)oSender).Parent.GetActivityByName("callExternalActCreateIndexSqlObject");
                // The key is the value bound to sEnumValueName, which is the loader's LoadingId
                // "IndexSqlObject". The result is {"IndexSqlObject": location}.
                oLoadActivityReplica.LoadingParameters = new Dictionary<string, string>()
                    {
                        {(string)oCallExReplicaAct.ParameterBindings["sEnumValueName"].Value, sQueueName}
                    };
            }
        }
        #endregion

        #region Workflow Visual Conditions



        #region Designer generated code
        
        /// <summary>
        /// Builds the tree: sequenceActTable, then ifElseActIsIndexesNeed. Its only branch runs
        /// parallelActIndexes, callExternalActGenerateIndexesLocations and replicatorActIndexes in
        /// turn, and has no else branch. The bindings wire the child loaders to this activity's
        /// properties, and wire each external call's sEnumValueName to a sibling loader's
        /// LoadingId. Activities can only be added while CanModifyActivities is true.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            System.Workflow.ComponentModel.ActivityBind activitybind1 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind3 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind4 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.WorkflowParameterBinding workflowparameterbinding1 = new System.Workflow.ComponentModel.WorkflowParameterBinding();
            System.Workflow.ComponentModel.ActivityBind activitybind5 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.WorkflowParameterBinding workflowparameterbinding2 = new System.Workflow.ComponentModel.WorkflowParameterBinding();
            System.Workflow.ComponentModel.ActivityBind activitybind9 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind10 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind11 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind12 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.Activities.CodeCondition codecondition1 = new System.Workflow.Activities.CodeCondition();
            System.Workflow.ComponentModel.ActivityBind activitybind8 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.WorkflowParameterBinding workflowparameterbinding3 = new System.Workflow.ComponentModel.WorkflowParameterBinding();
            System.Workflow.ComponentModel.ActivityBind activitybind14 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind13 = new System.Workflow.ComponentModel.ActivityBind();
            Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition ignoreloadtrldatacondition1 = new Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition();
            System.Workflow.ComponentModel.ActivityBind activitybind2 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind6 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind7 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.WorkflowParameterBinding workflowparameterbinding4 = new System.Workflow.ComponentModel.WorkflowParameterBinding();
            this.loadSqlObjectActIndex = new Quest.Toad.Common.Activities.LoadSqlObjectActivity();
            this.callExternalActCreateIndexSqlObject = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.codeActivity1 = new System.Workflow.Activities.CodeActivity();
            this.loadTrlDataActIndexes = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActConstraints = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.sequenceActIndex = new System.Workflow.Activities.SequenceActivity();
            this.sequenceActIndexes = new System.Workflow.Activities.SequenceActivity();
            this.sequenceActConstaints = new System.Workflow.Activities.SequenceActivity();
            this.replicatorActIndexes = new System.Workflow.Activities.ReplicatorActivity();
            this.callExternalActGenerateIndexesLocations = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.parallelActIndexes = new System.Workflow.Activities.ParallelActivity();
            this.ifElseBranchActIndexesNeed = new System.Workflow.Activities.IfElseBranchActivity();
            this.loadSqlObjectActivity = new Quest.Toad.Common.Activities.LoadSqlObjectActivity();
            this.callExternalActCreateTableSqlObject = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.ifElseActIsIndexesNeed = new System.Workflow.Activities.IfElseActivity();
            this.sequenceActTable = new System.Workflow.Activities.SequenceActivity();
            // 
            // activitybind1
            // 
            activitybind1.Name = "tableObjectsLoadActivity";
            activitybind1.Path = "ScriptWorkflow";
            // 
            // activitybind3
            // 
            activitybind3.Name = "tableObjectsLoadActivity";
            activitybind3.Path = "LoadingMode";
            // 
            // loadSqlObjectActIndex
            // 
            this.loadSqlObjectActIndex.BaseLocation = null;
            this.loadSqlObjectActIndex.LoadingId = "IndexSqlObject";
            this.loadSqlObjectActIndex.Name = "loadSqlObjectActIndex";
            this.loadSqlObjectActIndex.SqlObject = null;
            this.loadSqlObjectActIndex.UseBaseLocationAsQueueName = true;
            this.loadSqlObjectActIndex.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.ScriptWorkflowProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
            this.loadSqlObjectActIndex.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind3)));
            // 
            // callExternalActCreateIndexSqlObject
            // 
            this.callExternalActCreateIndexSqlObject.Description = "Create IndexSqlObject";
            this.callExternalActCreateIndexSqlObject.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActCreateIndexSqlObject.MethodName = "GetInitialData";
            this.callExternalActCreateIndexSqlObject.Name = "callExternalActCreateIndexSqlObject";
            // 
            // activitybind4
            // 
            activitybind4.Name = "loadSqlObjectActIndex";
            activitybind4.Path = "LoadingId";
            // 
            // workflowparameterbinding1
            // 
            workflowparameterbinding1.ParameterName = "sEnumValueName";
            workflowparameterbinding1.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind4)));
            // 
            // activitybind5
            // 
            activitybind5.Name = "loadSqlObjectActIndex";
            activitybind5.Path = "LoadingParameters";
            // 
            // workflowparameterbinding2
            // 
            workflowparameterbinding2.ParameterName = "idicUserData";
            workflowparameterbinding2.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind5)));
            this.callExternalActCreateIndexSqlObject.ParameterBindings.Add(workflowparameterbinding1);
            this.callExternalActCreateIndexSqlObject.ParameterBindings.Add(workflowparameterbinding2);
            // 
            // codeActivity1
            // 
            this.codeActivity1.Name = "codeActivity1";
            this.codeActivity1.ExecuteCode += new System.EventHandler(this.InitializeReplicatorIteration_Indexes);
            // 
            // activitybind9
            // 
            activitybind9.Name = "tableObjectsLoadActivity";
            activitybind9.Path = "LoadingMode";
            // 
            // activitybind10
            // 
            activitybind10.Name = "tableObjectsLoadActivity";
            activitybind10.Path = "IgnoreCondition";
            // 
            // loadTrlDataActIndexes
            // 
            this.loadTrlDataActIndexes.LoadingId = "TableIndexes";
            this.loadTrlDataActIndexes.Location = null;
            this.loadTrlDataActIndexes.Name = "loadTrlDataActIndexes";
            this.loadTrlDataActIndexes.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind9)));
            this.loadTrlDataActIndexes.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind10)));
            // 
            // activitybind11
            // 
            activitybind11.Name = "tableObjectsLoadActivity";
            activitybind11.Path = "LoadingMode";
            // 
            // activitybind12
            // 
            activitybind12.Name = "tableObjectsLoadActivity";
            activitybind12.Path = "IgnoreCondition";
            // 
            // loadTrlDataActConstraints
            // 
            this.loadTrlDataActConstraints.LoadingId = "TableConstraints";
            this.loadTrlDataActConstraints.Location = null;
            this.loadTrlDataActConstraints.Name = "loadTrlDataActConstraints";
            this.loadTrlDataActConstraints.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind11)));
            this.loadTrlDataActConstraints.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind12)));
            // 
            // sequenceActIndex
            // 
            this.sequenceActIndex.Activities.Add(this.codeActivity1);
            this.sequenceActIndex.Activities.Add(this.callExternalActCreateIndexSqlObject);
            this.sequenceActIndex.Activities.Add(this.loadSqlObjectActIndex);
            this.sequenceActIndex.Name = "sequenceActIndex";
            // 
            // sequenceActIndexes
            // 
            this.sequenceActIndexes.Activities.Add(this.loadTrlDataActIndexes);
            this.sequenceActIndexes.Name = "sequenceActIndexes";
            // 
            // sequenceActConstaints
            // 
            this.sequenceActConstaints.Activities.Add(this.loadTrlDataActConstraints);
            this.sequenceActConstaints.Name = "sequenceActConstaints";
            // 
            // replicatorActIndexes
            // 
            this.replicatorActIndexes.Activities.Add(this.sequenceActIndex);
            this.replicatorActIndexes.Description = "Loading cycle by indexes";
            this.replicatorActIndexes.ExecutionType = System.Workflow.Activities.ExecutionType.Sequence;
            this.replicatorActIndexes.Name = "replicatorActIndexes";
            codecondition1.Condition += new System.EventHandler<System.Workflow.Activities.ConditionalEventArgs>(this.IsReplicatorCountExceeded_Indexes);
            this.replicatorActIndexes.UntilCondition = codecondition1;
            this.replicatorActIndexes.ChildCompleted += new System.EventHandler<System.Workflow.Activities.ReplicatorChildEventArgs>(this.OnReplicatorChildCompleted_Indexes);
            this.replicatorActIndexes.Initialized += new System.EventHandler(this.OnReplicatorInitialized_Indexes);
            // 
            // callExternalActGenerateIndexesLocations
            // 
            this.callExternalActGenerateIndexesLocations.Description = "Generate locations for indexes";
            this.callExternalActGenerateIndexesLocations.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActGenerateIndexesLocations.MethodName = "GetInitialData";
            this.callExternalActGenerateIndexesLocations.Name = "callExternalActGenerateIndexesLocations";
            // 
            // activitybind8
            // 
            activitybind8.Name = "loadTrlDataActIndexes";
            activitybind8.Path = "LoadingId";
            // 
            // workflowparameterbinding3
            // 
            workflowparameterbinding3.ParameterName = "sEnumValueName";
            workflowparameterbinding3.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind8)));
            this.callExternalActGenerateIndexesLocations.ParameterBindings.Add(workflowparameterbinding3);
            // 
            // parallelActIndexes
            // 
            this.parallelActIndexes.Activities.Add(this.sequenceActConstaints);
            this.parallelActIndexes.Activities.Add(this.sequenceActIndexes);
            this.parallelActIndexes.Description = "TRLs are loding parally with indexes TRL";
            this.parallelActIndexes.Name = "parallelActIndexes";
            // 
            // activitybind14
            // 
            activitybind14.Name = "loadTrlDataActIndexes";
            activitybind14.Path = "LoadingId";
            // 
            // activitybind13
            // 
            activitybind13.Name = "tableObjectsLoadActivity";
            activitybind13.Path = "IgnoreCondition.LoadingIds";
            // 
            // ignoreloadtrldatacondition1
            // 
            ignoreloadtrldatacondition1.SetBinding(Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition.LoadingIdToCheckProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind14)));
            ignoreloadtrldatacondition1.SetBinding(Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition.LoadingIdsProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind13)));
            // 
            // ifElseBranchActIndexesNeed
            // 
            this.ifElseBranchActIndexesNeed.Activities.Add(this.parallelActIndexes);
            this.ifElseBranchActIndexesNeed.Activities.Add(this.callExternalActGenerateIndexesLocations);
            this.ifElseBranchActIndexesNeed.Activities.Add(this.replicatorActIndexes);
            this.ifElseBranchActIndexesNeed.Condition = ignoreloadtrldatacondition1;
            this.ifElseBranchActIndexesNeed.Name = "ifElseBranchActIndexesNeed";
            // 
            // activitybind2
            // 
            activitybind2.Name = "tableObjectsLoadActivity";
            activitybind2.Path = "ScriptWorkflow";
            // 
            // activitybind6
            // 
            activitybind6.Name = "tableObjectsLoadActivity";
            activitybind6.Path = "LoadingMode";
            // 
            // loadSqlObjectActivity
            // 
            this.loadSqlObjectActivity.BaseLocation = null;
            this.loadSqlObjectActivity.LoadingId = "TableSqlObject";
            this.loadSqlObjectActivity.Name = "loadSqlObjectActivity";
            this.loadSqlObjectActivity.SqlObject = null;
            this.loadSqlObjectActivity.UseBaseLocationAsQueueName = false;
            this.loadSqlObjectActivity.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.ScriptWorkflowProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
            this.loadSqlObjectActivity.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind6)));
            // 
            // callExternalActCreateTableSqlObject
            // 
            this.callExternalActCreateTableSqlObject.Description = "Create TableSqlObject";
            this.callExternalActCreateTableSqlObject.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActCreateTableSqlObject.MethodName = "GetInitialData";
            this.callExternalActCreateTableSqlObject.Name = "callExternalActCreateTableSqlObject";
            // 
            // activitybind7
            // 
            activitybind7.Name = "loadSqlObjectActivity";
            activitybind7.Path = "LoadingId";
            // 
            // workflowparameterbinding4
            // 
            workflowparameterbinding4.ParameterName = "sEnumValueName";
            workflowparameterbinding4.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind7)));
            this.callExternalActCreateTableSqlObject.ParameterBindings.Add(workflowparameterbinding4);
            // 
            // ifElseActIsIndexesNeed
            // 
            this.ifElseActIsIndexesNeed.Activities.Add(this.ifElseBranchActIndexesNeed);
            this.ifElseActIsIndexesNeed.Description = "Do indexes need?";
            this.ifElseActIsIndexesNeed.Name = "ifElseActIsIndexesNeed";
            // 
            // sequenceActTable
            // 
            this.sequenceActTable.Activities.Add(this.callExternalActCreateTableSqlObject);
            this.sequenceActTable.Activities.Add(this.loadSqlObjectActivity);
            this.sequenceActTable.Description = "TableSqlObject loading";
            this.sequenceActTable.Name = "sequenceActTable";
            // 
            // TableObjectsLoadActivity
            // 
            this.Activities.Add(this.sequenceActTable);
            this.Activities.Add(this.ifElseActIsIndexesNeed);
            this.Name = "tableObjectsLoadActivity";
            this.CanModifyActivities = false;

        }

        private Quest.Toad.Common.Activities.LoadSqlObjectActivity loadSqlObjectActIndex;
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActCreateIndexSqlObject;
        private System.Workflow.Activities.CodeActivity codeActivity1;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActIndexes;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActConstraints;
        private System.Workflow.Activities.SequenceActivity sequenceActIndex;
        private System.Workflow.Activities.SequenceActivity sequenceActIndexes;
        private System.Workflow.Activities.SequenceActivity sequenceActConstaints;
        /// <summary>
        /// Its UntilCondition, Initialized and ChildCompleted are handled by the methods above, and
        /// its single child is sequenceActIndex.
        /// </summary>
        private System.Workflow.Activities.ReplicatorActivity replicatorActIndexes;
        /// <summary>
        /// It runs after the parallel data loads, and its return value supplies the replicator's
        /// InitialChildData.
        /// </summary>
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActGenerateIndexesLocations;
        private System.Workflow.Activities.ParallelActivity parallelActIndexes;
        private System.Workflow.Activities.IfElseBranchActivity ifElseBranchActIndexesNeed;
        private Quest.Toad.Common.Activities.LoadSqlObjectActivity loadSqlObjectActivity;
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActCreateTableSqlObject;
        private System.Workflow.Activities.IfElseActivity ifElseActIsIndexesNeed;
        private System.Workflow.Activities.SequenceActivity sequenceActTable;
        #endregion
        #endregion
    }
}
