/*
 * Loads a view's metadata as a plain sequence of two load steps: view properties first, then view
 * columns, each picked by its LoadingId. Both steps bind LoadingMode and IgnoreCondition to this
 * activity's properties, so one setting here controls both. No data provider call runs between
 * them.
 */
#pragma warning disable 1591

namespace Quest.Toad.SqlServer.Doe.Views
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using System.Workflow.Activities.Rules;


    /// <summary>
    /// 	Activity to load view TRLs
    /// </summary> 
    /// <history>
    /// 	09/06/2010 Created
    /// </history>
    public class ViewLoadActivity : SequenceActivity
    {
        #region Private Fields

        /// <summary>
        /// Child steps are created only in InitializeComponent; bindings reach them through their
        /// Name strings.
        /// </summary>
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActViewColumns;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActProperties;

        #endregion

        #region Constructor

        public ViewLoadActivity()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// TRL loading mode
        /// </summary>
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Description("TRL loading mode")]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            get
            {
                // Stored through LoadTrlDataActivity's static accessors on this instance; each
                // child reads it by binding to the LoadingMode path of viewLoadActivity.
                return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)Quest.Toad.Common.Activities.LoadTrlDataActivity.GetLoadingMode(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadTrlDataActivity.SetLoadingMode(this, value);
            }
        }


        /// <summary>
        /// Ignore Condition
        /// </summary>
        [System.ComponentModel.Description("Ignore Condition")]
        [System.ComponentModel.Category("General")]
        public System.Workflow.ComponentModel.ActivityCondition IgnoreCondition
        {
            get
            {
                // Typed as the base ActivityCondition, so any condition kind may be stored, and
                // both children receive the same instance through their bindings.
                return (System.Workflow.ComponentModel.ActivityCondition)Quest.Toad.Common.Activities.LoadTrlDataActivity.GetIgnoreCondition(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadTrlDataActivity.SetIgnoreCondition(this, value);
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
                // Kept through TrlLoadingWaiter's accessors on this instance and hidden from the
                // designer and from serialization.
                return (System.Threading.AutoResetEvent)Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }

         
        #endregion

        #region Designer Code

        /// <summary>
        /// The Name viewLoadActivity set at the end must match the Name in all four bindings.
        /// Adding properties before columns fixes their run order.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            ActivityBind activitybind1 = new ActivityBind();
            ActivityBind activitybind2 = new ActivityBind();
            ActivityBind activitybind3 = new ActivityBind();
            ActivityBind activitybind4 = new ActivityBind();
            this.loadTrlDataActViewColumns = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActProperties = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            // 
            // loadTrlDataActViewColumns
            // 
            activitybind1.Name = "viewLoadActivity";
            activitybind1.Path = "LoadingMode";
            activitybind2.Name = "viewLoadActivity";
            activitybind2.Path = "IgnoreCondition";
            this.loadTrlDataActViewColumns.LoadingId = "ViewColumns";
            this.loadTrlDataActViewColumns.Location = null;
            this.loadTrlDataActViewColumns.Name = "loadTrlDataActViewColumns";
            this.loadTrlDataActViewColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind1);
            this.loadTrlDataActViewColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind2);
            // 
            // loadTrlDataActProperties
            // 
            activitybind3.Name = "viewLoadActivity";
            activitybind3.Path = "LoadingMode";
            activitybind4.Name = "viewLoadActivity";
            activitybind4.Path = "IgnoreCondition";
            this.loadTrlDataActProperties.LoadingId = "ViewProperties";
            this.loadTrlDataActProperties.Location = null;
            this.loadTrlDataActProperties.Name = "loadTrlDataActProperties";
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind3);
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind4);
            // 
            // viewLoadActivity
            // 
            this.Activities.Add(this.loadTrlDataActProperties);
            this.Activities.Add(this.loadTrlDataActViewColumns);
            this.Name = "viewLoadActivity";
            this.CanModifyActivities = false;
        }

        #endregion
    }
}

#pragma warning restore 1591
