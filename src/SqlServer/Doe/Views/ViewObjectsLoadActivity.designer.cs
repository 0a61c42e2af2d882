using System;
using System.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using Quest.Toad.Common.Activities;
using Quest.Toad.Trl;
using System.Threading;

namespace Quest.Toad.SqlServer.Doe.Views
{
    public class ViewObjectsLoadActivity : SequentialWorkflowActivity
    {
        private Quest.Toad.Common.Activities.LoadSqlObjectActivity loadSqlObjectActivity;
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActCreateViewSqlObject;
        private System.Workflow.Activities.SequenceActivity sequenceActView;

        public ViewObjectsLoadActivity()
        {
            InitializeComponent();
        }

        #region Designer generated code
        
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            System.Workflow.ComponentModel.ActivityBind activitybind1 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind2 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind3 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.WorkflowParameterBinding workflowparameterbinding1 = new System.Workflow.ComponentModel.WorkflowParameterBinding();
            this.loadSqlObjectActivity = new Quest.Toad.Common.Activities.LoadSqlObjectActivity();
            this.callExternalActCreateViewSqlObject = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.sequenceActView = new System.Workflow.Activities.SequenceActivity();
            // 
            // loadSqlObjectActivity
            // 
            this.loadSqlObjectActivity.BaseLocation = null;
            this.loadSqlObjectActivity.LoadingId = "ViewSqlObject";
            this.loadSqlObjectActivity.Name = "loadSqlObjectActivity";
            this.loadSqlObjectActivity.SqlObject = null;
            this.loadSqlObjectActivity.UseBaseLocationAsQueueName = false;
            activitybind1.Name = "viewObjectsLoadActivity";
            activitybind1.Path = "ScriptWorkflow";
            this.loadSqlObjectActivity.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.ScriptWorkflowProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
            activitybind2.Name = "viewObjectsLoadActivity";
            activitybind2.Path = "LoadingMode";
            this.loadSqlObjectActivity.SetBinding(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
            // 
            // callExternalActCreateViewSqlObject
            // 
            this.callExternalActCreateViewSqlObject.Description = "Create ViewSqlObject";
            this.callExternalActCreateViewSqlObject.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActCreateViewSqlObject.MethodName = "GetInitialData";
            this.callExternalActCreateViewSqlObject.Name = "callExternalActCreateViewSqlObject";
            activitybind3.Name = "loadSqlObjectActivity";
            activitybind3.Path = "LoadingId";
            workflowparameterbinding1.ParameterName = "sEnumValueName";
            workflowparameterbinding1.SetBinding(System.Workflow.ComponentModel.WorkflowParameterBinding.ValueProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind3)));
            this.callExternalActCreateViewSqlObject.ParameterBindings.Add(workflowparameterbinding1);
            // 
            // sequenceActView
            // 
            this.sequenceActView.Activities.Add(this.callExternalActCreateViewSqlObject);
            this.sequenceActView.Activities.Add(this.loadSqlObjectActivity);
            this.sequenceActView.Description = "ViewSqlObject loading";
            this.sequenceActView.Name = "sequenceActView";
            // 
            // ViewObjectsLoadActivity
            // 
            this.Activities.Add(this.sequenceActView);
            this.Name = "viewObjectsLoadActivity";
            this.CanModifyActivities = false;
        }

        #endregion
        
        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Obsolete workflow completed event synchronization object"), Category("Internal"), Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AutoResetEvent WorkflowCompleted
        {
            get
            {
                return (AutoResetEvent)TrlLoading.Utils.TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                TrlLoading.Utils.TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }

        [Description("TRL loading mode"), Category("General"), Browsable(true)]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            get
            {
                return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)LoadSqlObjectActivity.GetLoadingMode(this);
            }
            set
            {
                LoadSqlObjectActivity.SetLoadingMode(this, value);
            }
        }

        [Description("Ignore Condition"), Category("General")]
        public Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition IgnoreCondition
        {
            get
            {
                return (Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition)LoadSqlObjectActivity.GetIgnoreCondition(this);
            }
            set
            {
                LoadSqlObjectActivity.SetIgnoreCondition(this, value);
            }
        }

        [Description("Scripting workflow to construct"), Category("General"), Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Workflow.ComponentModel.CompositeActivity ScriptWorkflow
        {
            get
            {
                return (System.Workflow.ComponentModel.CompositeActivity)LoadSqlObjectActivity.GetScriptWorkflow(this);
            }
            set
            {
                LoadSqlObjectActivity.SetScriptWorkflow(this, value);
            }
        }

        #endregion

    }
}
