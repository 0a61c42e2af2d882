/*
 * Root workflow that builds one stored-procedure object definition. Its single sequence first
 * calls GetInitialData on the data provider service, with sEnumValueName bound to the load step's
 * LoadingId, SPSqlObject. It then runs a LoadSqlObjectActivity. That step takes ScriptWorkflow and
 * LoadingMode through bindings to this workflow's own properties, so a host sets them here before
 * the workflow runs. The values are stored on this instance through static accessors of
 * LoadSqlObjectActivity and TrlLoadingWaiter.
 */
#pragma warning disable 1591

namespace Quest.Toad.SqlServer.Doe.StoredProcs
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using System.Workflow.Activities.Rules;


    /// <summary>
    /// Activity to load stored procedures objects definitions from rbf
    /// </summary> 
    /// <history>
    /// 	09/06/2010 Created
    /// </history>
    public class SPObjectsLoadActivity : SequentialWorkflowActivity
    {
        #region Private Fields

        /// <summary>
        /// Child steps are wired only in InitializeComponent; the sequence runs the GetInitialData
        /// call before the object load, in the order they are added.
        /// </summary>
        private Quest.Toad.Common.Activities.LoadSqlObjectActivity loadSqlObjectActivity;
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActCreateSPSqlObject;
        private SequenceActivity sequenceActSP;

        #endregion

        #region Constructor

        public SPObjectsLoadActivity()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// TRL loading mode
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Description("TRL loading mode")]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            get
            {
                // loadSqlObjectActivity reads this through its binding to the LoadingMode path of
                // spObjectsLoadActivity.
                return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)Quest.Toad.Common.Activities.LoadSqlObjectActivity.GetLoadingMode(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadSqlObjectActivity.SetLoadingMode(this, value);
            }
        }


        /// <summary>
        /// Ignore Condition
        /// </summary>
        [System.ComponentModel.Description("Ignore Condition")]
        [System.ComponentModel.Category("General")]
        public Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition IgnoreCondition
        {
            get
            {
                // The stored value is cast to IgnoreLoadTrlDataCondition, so storing any other
                // ActivityCondition type through the shared accessor makes this getter throw
                // InvalidCastException.
                return (Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition)Quest.Toad.Common.Activities.LoadSqlObjectActivity.GetIgnoreCondition(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadSqlObjectActivity.SetIgnoreCondition(this, value);
            }
        }


        /// <summary>
        /// Obsolete workflow completed event synchronization object
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        [System.ComponentModel.Description("Obsolete workflow completed event synchronization object")]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Category("Internal")]
        public System.Threading.AutoResetEvent WorkflowCompleted
        {
            get
            {
                // Kept through TrlLoadingWaiter's accessors on this instance; the attributes hide
                // it from the designer and from serialization.
                return (System.Threading.AutoResetEvent)Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }


        /// <summary>
        /// Scripting workflow to construct
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Description("Scripting workflow to construct")]
        public System.Workflow.ComponentModel.CompositeActivity ScriptWorkflow
        {
            get
            {
                // Bound into loadSqlObjectActivity's ScriptWorkflowProperty, so the composite
                // activity assigned here is the one that step receives when it runs.
                return (System.Workflow.ComponentModel.CompositeActivity)Quest.Toad.Common.Activities.LoadSqlObjectActivity.GetScriptWorkflow(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadSqlObjectActivity.SetScriptWorkflow(this, value);
            }
        }

        
        #endregion

        #region Designer Code

        /// <summary>
        /// Bindings resolve against the name spObjectsLoadActivity, which is set at the end.
        /// BaseLocation and SqlObject start as null, and UseBaseLocationAsQueueName starts as
        /// false. Adding the call step before the load step fixes their run order.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            ActivityBind activitybind1 = new ActivityBind();
            ActivityBind activitybind2 = new ActivityBind();
            ActivityBind activitybind3 = new ActivityBind();
            WorkflowParameterBinding workflowparameterbinding1 = new WorkflowParameterBinding();
            this.loadSqlObjectActivity = new Quest.Toad.Common.Activities.LoadSqlObjectActivity();
            this.callExternalActCreateSPSqlObject = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.sequenceActSP = new SequenceActivity();
            // 
            // loadSqlObjectActivity
            // 
            activitybind1.Name = "spObjectsLoadActivity";
            activitybind1.Path = "ScriptWorkflow";
            activitybind2.Name = "spObjectsLoadActivity";
            activitybind2.Path = "LoadingMode";
            this.loadSqlObjectActivity.BaseLocation = null;
            this.loadSqlObjectActivity.LoadingId = "SPSqlObject";
            this.loadSqlObjectActivity.Name = "loadSqlObjectActivity";
            this.loadSqlObjectActivity.SqlObject = null;
            this.loadSqlObjectActivity.UseBaseLocationAsQueueName = false;
            this.loadSqlObjectActivity.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.ScriptWorkflowProperty, activitybind1);
            this.loadSqlObjectActivity.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingModeProperty, activitybind2);
            // 
            // callExternalActCreateSPSqlObject
            // 
            this.callExternalActCreateSPSqlObject.Description = "Create SPSqlObject";
            this.callExternalActCreateSPSqlObject.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActCreateSPSqlObject.MethodName = "GetInitialData";
            this.callExternalActCreateSPSqlObject.Name = "callExternalActCreateSPSqlObject";
            activitybind3.Name = "loadSqlObjectActivity";
            activitybind3.Path = "LoadingId";
            workflowparameterbinding1.ParameterName = "sEnumValueName";
            workflowparameterbinding1.SetBinding(WorkflowParameterBinding.ValueProperty, activitybind3);
            this.callExternalActCreateSPSqlObject.ParameterBindings.Add(workflowparameterbinding1);
            // 
            // sequenceActSP
            // 
            this.sequenceActSP.Activities.Add(this.callExternalActCreateSPSqlObject);
            this.sequenceActSP.Activities.Add(this.loadSqlObjectActivity);
            this.sequenceActSP.Description = "SPSqlObject loading";
            this.sequenceActSP.Name = "sequenceActSP";
            // 
            // spObjectsLoadActivity
            // 
            this.Activities.Add(this.sequenceActSP);
            this.Name = "spObjectsLoadActivity";
            this.CanModifyActivities = false;
        }

        #endregion
    }
}

#pragma warning restore 1591
