using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using Quest.Toad.Common.Activities;
using Quest.Toad.TrlLoading.Conditions;
using Quest.Toad.TrlLoading.Utils;
using Quest.Toad.TrlLoading.Enums;
using Quest.Toad.TrlLoading.Interfaces;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Traces {
	public partial class TraceImportLoadActivity : System.Workflow.Activities.SequenceActivity {
		#region Public Properties
		[Description("TRL loading mode")]
		[Category("General")]
		public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode {
			get {
				return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)((Quest.Toad.Common.Activities.LoadTrlDataActivity.GetLoadingMode(this)));
			}
			set {
				Quest.Toad.Common.Activities.LoadTrlDataActivity.SetLoadingMode(this,value);
			}
		}

		[Category("General")]
		[Description("Ignore Condition")]
		public System.Workflow.ComponentModel.ActivityCondition IgnoreCondition {
			get {
				return (System.Workflow.ComponentModel.ActivityCondition)((Quest.Toad.Common.Activities.LoadTrlDataActivity.GetIgnoreCondition(this)));
			}
			set {
				Quest.Toad.Common.Activities.LoadTrlDataActivity.SetIgnoreCondition(this,value);
			}
		}

		[Category("Internal")]
		[Description("Obsolete workflow completed event synchronization object")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Threading.AutoResetEvent WorkflowCompleted {
			get {
				return ((System.Threading.AutoResetEvent)(Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.GetWorkflowCompleted(this)));
			}
			set {
				Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.SetWorkflowCompleted(this,value);
			}
		}
		#endregion //Public Properties

		#region Activity Designer generated code
		private void InitializeComponent() {
			this.CanModifyActivities = true;
			System.Workflow.ComponentModel.ActivityBind activitybind1 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.ComponentModel.ActivityBind activitybind2 = new System.Workflow.ComponentModel.ActivityBind();
			this.loadTrlDataActProperties = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
			// 
			// loadTrlDataActProperties
			// 
			activitybind1.Name = "traceImportLoadActivity";
			activitybind1.Path = "LoadingMode";
			activitybind2.Name = "traceImportLoadActivity";
			activitybind2.Path = "IgnoreCondition";
			this.loadTrlDataActProperties.LoadingId = "Traces";
			this.loadTrlDataActProperties.Location = null;
			this.loadTrlDataActProperties.Name = "loadTrlDataActProperties";
			this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
			this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
			// 
			// traceImportLoadActivity
			// 
			this.Activities.Add(this.loadTrlDataActProperties);
			this.Name = "traceImportLoadActivity";
			this.CanModifyActivities = false;
		}

		private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActProperties;
		#endregion //Activity Designer generated code
	}
}
