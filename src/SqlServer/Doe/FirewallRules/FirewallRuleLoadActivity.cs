/*
 * A workflow step that loads firewall rule data through a single LoadTrlDataActivity child with
 * LoadingId "Rules". Its LoadingMode and IgnoreCondition are stored on the activity through
 * LoadTrlDataActivity's static accessors, and the child binds its own two properties to them by
 * name. Setting them on this activity therefore controls how the child loads. WorkflowCompleted
 * keeps an AutoResetEvent on the activity through TrlLoadingWaiter.
 */
namespace Quest.Toad.SqlServer.Doe.FirewallRules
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
    /// Inteface to load firewall rules TRL data.
    /// </summary>
    /// <remarks>Each activity must be added as child activity into some parent activity. So parent will encapsulate and provide instance of connection, query, dictionary, transaction and etc.</remarks>
    /// <example>
    /// The next example demostrates how database loading activity may be added into other parent activity and its properties can be set up.
    /// <code>
    /// public partial class SqlServerWorkflowCompare : SequenceActivity
    /// {
    ///     public SqlServerWorkflowCompare()
    ///     {
    ///         try
    ///         {
    ///             this.CanModifyActivities = true;
    ///             
    ///             ToadSqlServerSpecific.Doe.FirewallRules.FirewallRuleLoadActivity firewallRuleLoadActivity = new ToadSqlServerSpecific.Doe.FirewallRules.FirewallRuleLoadActivity();
    ///             ((System.ComponentModel.ISupportInitialize)(firewallRuleLoadActivity)).BeginInit();
    ///             this.Activities.Add(firewallRuleLoadActivity);
    ///             ((System.ComponentModel.ISupportInitialize)(firewallRuleLoadActivity)).EndInit();
    ///             firewallRuleLoadActivity.LoadingMode = LoadingMode;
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
    public class FirewallRuleLoadActivity : SequenceActivity
    {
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
                // Reads the event held for this activity by TrlLoadingWaiter and casts it back; no
                // field holds it.
                return (AutoResetEvent)TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                // Stores the event through TrlLoadingWaiter against this activity instance.
                TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }

        [Category("General")]
        [Description("TRL loading mode")]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            // Reads the mode stored for this activity and casts it to the enum. The child reads
            // the same value through its LoadingMode binding.
            get { return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)LoadTrlDataActivity.GetLoadingMode(this); }
            set { LoadTrlDataActivity.SetLoadingMode(this, value); }
        }

        [Description("Ignore Condition")]
        [Category("General")]
        public ActivityCondition IgnoreCondition
        {
            // The child's IgnoreCondition binds to this value, so it is the condition the rule
            // loading stage sees.
            get { return (ActivityCondition)LoadTrlDataActivity.GetIgnoreCondition(this); }
            set { LoadTrlDataActivity.SetIgnoreCondition(this, value); }
        }
        #endregion Properties

        public FirewallRuleLoadActivity()
        {
            // Without this call the sequence has no child and loads nothing.
            InitializeComponent();
        }

        /// <summary>
        /// CanModifyActivities is turned on while the child is added and off afterwards, as the
        /// Activities collection requires. Both binds name "firewallRuleLoadActivity", the Name set
        /// at the end, so renaming the activity means changing the binds too. The child is named
        /// loadTrlDataActProperties but loads "Rules".
        /// </summary>
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            System.Workflow.ComponentModel.ActivityBind activityBindFirewallRuleLoadActivityLoadingMode = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activityBindFirewallRuleLoadActivityIgnoreCondition = new System.Workflow.ComponentModel.ActivityBind();
            this.loadTrlDataActProperties = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            // 
            // activityBindFirewallRuleLoadActivityLoadingMode
            // 
            activityBindFirewallRuleLoadActivityLoadingMode.Name = "firewallRuleLoadActivity";
            activityBindFirewallRuleLoadActivityLoadingMode.Path = "LoadingMode";
            // 
            // activityBindFirewallRuleLoadActivityIgnoreCondition
            // 
            activityBindFirewallRuleLoadActivityIgnoreCondition.Name = "firewallRuleLoadActivity";
            activityBindFirewallRuleLoadActivityIgnoreCondition.Path = "IgnoreCondition";
            // 
            // loadTrlDataActProperties
            // 
            this.loadTrlDataActProperties.LoadingId = "Rules";
            this.loadTrlDataActProperties.Location = null;
            this.loadTrlDataActProperties.Name = "loadTrlDataActProperties";
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activityBindFirewallRuleLoadActivityLoadingMode);
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activityBindFirewallRuleLoadActivityIgnoreCondition);
            // 
            // firewallRuleLoadActivity
            // 
            this.Activities.Add(this.loadTrlDataActProperties);
            this.Name = "firewallRuleLoadActivity";
            this.CanModifyActivities = false;
        }

        /// <summary>
        /// The only child; it runs as the whole sequence.
        /// </summary>
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActProperties;
    }
}
