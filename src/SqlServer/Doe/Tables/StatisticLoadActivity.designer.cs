using System;
using Quest.Toad.TrlLoading.Conditions;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Enums;
using System.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using Quest.Toad.Common.Activities;
using System.Threading;

namespace Quest.Toad.SqlServer.Doe.Tables
{
	public class StatisticLoadActivity : SequenceActivity
	{
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActHistogram;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActDensity;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActHeader;

        public StatisticLoadActivity()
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
            System.Workflow.ComponentModel.ActivityBind activitybind4 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind5 = new System.Workflow.ComponentModel.ActivityBind();
            System.Workflow.ComponentModel.ActivityBind activitybind6 = new System.Workflow.ComponentModel.ActivityBind();
            this.loadTrlDataActHistogram = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActDensity = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActHeader = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            // 
            // loadTrlDataActHistogram
            // 
            this.loadTrlDataActHistogram.LoadingId = "StatisticHistogram";
            this.loadTrlDataActHistogram.Location = null;
            this.loadTrlDataActHistogram.Name = "loadTrlDataActHistogram";
            activitybind1.Name = "statisticLoadActivity";
            activitybind1.Path = "LoadingMode";
            this.loadTrlDataActHistogram.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
            activitybind2.Name = "statisticLoadActivity";
            activitybind2.Path = "IgnoreCondition";
            this.loadTrlDataActHistogram.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
            // 
            // loadTrlDataActDensity
            // 
            this.loadTrlDataActDensity.LoadingId = "StatisticDensity";
            this.loadTrlDataActDensity.Location = null;
            this.loadTrlDataActDensity.Name = "loadTrlDataActDensity";
            activitybind3.Name = "statisticLoadActivity";
            activitybind3.Path = "LoadingMode";
            this.loadTrlDataActDensity.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind3)));
            activitybind4.Name = "statisticLoadActivity";
            activitybind4.Path = "IgnoreCondition";
            this.loadTrlDataActDensity.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind4)));
            // 
            // loadTrlDataActHeader
            // 
            this.loadTrlDataActHeader.LoadingId = "StatisticHeader";
            this.loadTrlDataActHeader.Location = null;
            this.loadTrlDataActHeader.Name = "loadTrlDataActHeader";
            activitybind5.Name = "statisticLoadActivity";
            activitybind5.Path = "LoadingMode";
            this.loadTrlDataActHeader.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind5)));
            activitybind6.Name = "statisticLoadActivity";
            activitybind6.Path = "IgnoreCondition";
            this.loadTrlDataActHeader.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind6)));
            // 
            // statisticLoadActivity
            // 
            this.Activities.Add(this.loadTrlDataActHeader);
            this.Activities.Add(this.loadTrlDataActDensity);
            this.Activities.Add(this.loadTrlDataActHistogram);
            this.Name = "statisticLoadActivity";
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

        [Description("TRL loading mode"), Category("General")]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            get
            {
                return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)LoadTrlDataActivity.GetLoadingMode(this);
            }
            set
            {
                LoadTrlDataActivity.SetLoadingMode(this, value);
            }
        }

        [Description("Ignore Condition"), Category("General")]
        public System.Workflow.ComponentModel.ActivityCondition IgnoreCondition
        {
            get
            {
                return (System.Workflow.ComponentModel.ActivityCondition)LoadTrlDataActivity.GetIgnoreCondition(this);
            }
            set
            {
                LoadTrlDataActivity.SetIgnoreCondition(this, value);
            }
        }

        #endregion
    }
}
