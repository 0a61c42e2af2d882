/*
 * A composite workflow step that loads stored procedure data in three stages, run in order:
 * properties, then parameters, then the parameters' extended properties. Each stage is a
 * LoadTrlDataActivity child identified by its LoadingId. The parent's LoadingMode and
 * IgnoreCondition are stored on the parent through LoadTrlDataActivity's static accessors. Every
 * child binds its own copies of those two properties to the parent by name, so setting them once
 * on the parent governs all three stages. WorkflowCompleted likewise keeps an AutoResetEvent on
 * the activity through TrlLoadingWaiter.
 */
namespace Quest.Toad.SqlServer.Doe.StoredProcs
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using Quest.Toad.Common.Activities;
    using Quest.Toad.Common.Workflows;
    using Quest.Toad.TrlLoading.Enums;
    using Quest.Toad.TrlLoading.Utils;

    /// <summary>
    /// Inteface to load stored procedures TRL data.
    /// </summary>
    /// <remarks>Each activity must be added as child activity into some parent activity. So parent will encapsulate and provide instance of connection, query, dictionary, transaction and etc.</remarks>
    /// <example>
    /// The next example demostrates how stored procedures loading activity may be added into other parent activity and its properties can be set up.
    /// <code>
    /// public partial class SqlServerWorkflowCompare 
    /// {
    ///     public SqlServerWorkflowCompare()
    ///     {
    ///         try
    ///         {
    ///             this.CanModifyActivities = true;
    ///             
    ///             ToadSqlServerSpecific.Doe.StoredProcs.StoredProcLoadActivity storedProcLoadActivity = new ToadSqlServerSpecific.Doe.StoredProcs.StoredProcLoadActivity();
    ///             ((System.ComponentModel.ISupportInitialize)(storedProcLoadActivity)).BeginInit();
    ///             this.Activities.Add(storedProcLoadActivity);
    ///             ((System.ComponentModel.ISupportInitialize)(storedProcLoadActivity)).EndInit();
    ///             storedProcLoadActivity.LoadingMode = LoadingMode;
    ///             
    ///             this.CanModifyActivities = false;
    ///         }
    ///         catch (Exception exc)
    ///         {
    ///             WorkflowException = exc;
    ///         }
    ///     }
    /// }
    /// </code>
    /// </example>
    public class StoredProcLoadActivity : SequenceActivity
    {

        public StoredProcLoadActivity()
        {
            // Without this call the sequence has no children and loads nothing.
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// <see cref="System.Threading.AutoResetEvent"/> type object must be used to notify and signal to synchronize all working time. Value is stored in activity instance.
        /// </summary>
        /// <remarks>
        /// Interface user in Workflow must provide a <see cref="System.Threading.AutoResetEvent"/> synchronization object and
        /// OnWorkflowCompleted handler:
        /// (1) the handler is invoked when Workflow is completed, and
        /// (2) the handler signals the ManualResetEvent object.
        /// Interface user in Workflow, that starts the Workflow and receives data, waits on ManualResetEvent
        /// until OnWorkflowCompleted handler signals the object. This guarantees that the Workflow has 
        /// finished running.
        /// </remarks>
        [Description("Obsolete workflow completed event synchronization object")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Category("Internal")]
        public AutoResetEvent WorkflowCompleted
        {
            get
            {
                // The event lives in a value held through TrlLoadingWaiter for this activity, not
                // in a field of the class, and is cast back on read.
                return (AutoResetEvent)TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }

        [Description("TRL loading mode")]
        [Category("General")]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            // The stored value comes back as an object and is cast to the enum. Children read it
            // through their bindings, so the value in effect when they run is the one they see.
            get { return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)LoadTrlDataActivity.GetLoadingMode(this); }
            set { LoadTrlDataActivity.SetLoadingMode(this, value); }
        }

        [Category("General")]
        [Description("Ignore Condition")]
        public ActivityCondition IgnoreCondition
        {
            // Stored through LoadTrlDataActivity for this activity like LoadingMode, and bound
            // into every child in the same way.
            get { return (ActivityCondition)LoadTrlDataActivity.GetIgnoreCondition(this); }
            set { LoadTrlDataActivity.SetIgnoreCondition(this, value); }
        }

        #endregion Properties


        /// <summary>
        /// Activities can only be changed while CanModifyActivities is true, so it is switched on
        /// first and off at the end. Every ActivityBind names "storedProcLoadActivity", the Name
        /// assigned at the end, so renaming the activity means changing the binds too. The order of
        /// Activities.Add sets the run order: StoredProcProperties, StoredProcParameters, then
        /// ExtendedPropertiesList_Parameters. Each child gets its own pair of binds with the same
        /// Name and Path.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            System.Workflow.ComponentModel.ActivityBind activityBindStoredProcLoadActivityLoadingMode = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activityBindStoredProcLoadActivityIgnoreCondition = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activityBindStoredProcLoadActivityLoadingMode1 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activityBindStoredProcLoadActivityIgnoreCondition1 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activityBindStoredProcLoadActivityLoadingMode2 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activityBindStoredProcLoadActivityIgnoreCondition2 = new System.Workflow.ComponentModel.ActivityBind();
            this.loadTrlDataActExtProp_Parameters = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActParameters = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActProperties = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            // 
            // activityBindStoredProcLoadActivityLoadingMode
            // 
            activityBindStoredProcLoadActivityLoadingMode.Name = "storedProcLoadActivity";
            activityBindStoredProcLoadActivityLoadingMode.Path = "LoadingMode";
            // 
            // activityBindStoredProcLoadActivityIgnoreCondition
            // 
            activityBindStoredProcLoadActivityIgnoreCondition.Name = "storedProcLoadActivity";
            activityBindStoredProcLoadActivityIgnoreCondition.Path = "IgnoreCondition";
            // 
            // loadTrlDataActExtProp_Parameters
            // 
            this.loadTrlDataActExtProp_Parameters.LoadingId = "ExtendedPropertiesList_Parameters";
            this.loadTrlDataActExtProp_Parameters.Location = null;
            this.loadTrlDataActExtProp_Parameters.Name = "loadTrlDataActExtProp_Parameters";
            this.loadTrlDataActExtProp_Parameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activityBindStoredProcLoadActivityLoadingMode);
            this.loadTrlDataActExtProp_Parameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activityBindStoredProcLoadActivityIgnoreCondition);
            // 
            // activityBindStoredProcLoadActivityLoadingMode1
            // 
            activityBindStoredProcLoadActivityLoadingMode1.Name = "storedProcLoadActivity";
            activityBindStoredProcLoadActivityLoadingMode1.Path = "LoadingMode";
            // 
            // activityBindStoredProcLoadActivityIgnoreCondition1
            // 
            activityBindStoredProcLoadActivityIgnoreCondition1.Name = "storedProcLoadActivity";
            activityBindStoredProcLoadActivityIgnoreCondition1.Path = "IgnoreCondition";
            // 
            // loadTrlDataActParameters
            // 
            this.loadTrlDataActParameters.LoadingId = "StoredProcParameters";
            this.loadTrlDataActParameters.Location = null;
            this.loadTrlDataActParameters.Name = "loadTrlDataActParameters";
            this.loadTrlDataActParameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activityBindStoredProcLoadActivityLoadingMode1);
            this.loadTrlDataActParameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activityBindStoredProcLoadActivityIgnoreCondition1);
            // 
            // activityBindStoredProcLoadActivityLoadingMode2
            // 
            activityBindStoredProcLoadActivityLoadingMode2.Name = "storedProcLoadActivity";
            activityBindStoredProcLoadActivityLoadingMode2.Path = "LoadingMode";
            // 
            // activityBindStoredProcLoadActivityIgnoreCondition2
            // 
            activityBindStoredProcLoadActivityIgnoreCondition2.Name = "storedProcLoadActivity";
            activityBindStoredProcLoadActivityIgnoreCondition2.Path = "IgnoreCondition";
            // 
            // loadTrlDataActProperties
            // 
            this.loadTrlDataActProperties.LoadingId = "StoredProcProperties";
            this.loadTrlDataActProperties.Location = null;
            this.loadTrlDataActProperties.Name = "loadTrlDataActProperties";
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activityBindStoredProcLoadActivityLoadingMode2);
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activityBindStoredProcLoadActivityIgnoreCondition2);
            // 
            // storedProcLoadActivity
            // 
            this.Activities.Add(this.loadTrlDataActProperties);
            this.Activities.Add(this.loadTrlDataActParameters);
            this.Activities.Add(this.loadTrlDataActExtProp_Parameters);
            this.Name = "storedProcLoadActivity";
            this.CanModifyActivities = false;
        }

        /// <summary>
        /// The run order follows Activities.Add in InitializeComponent, not the order of these
        /// fields.
        /// </summary>
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActExtProp_Parameters;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActParameters;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActProperties;
    }

}
