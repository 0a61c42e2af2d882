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
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Indexes {
	public partial class IndexLoadActivity : System.Workflow.Activities.SequenceActivity {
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
				return ((System.Threading.AutoResetEvent)(this.GetValue(Quest.Toad.SqlServer.Doe.Indexes.IndexLoadActivity.WorkflowCompletedProperty)));
			}
			set {
				this.SetValue(Quest.Toad.SqlServer.Doe.Indexes.IndexLoadActivity.WorkflowCompletedProperty,value);
			}
		}
		#endregion //Public Properties

		#region Private Methods
		private void IsDataspacedCondition(object sender, ConditionalEventArgs e) {
			e.Result = true;
		}
		#endregion //Private Methods

		#region Activity Designer generated code
		private void InitializeComponent() {
			this.CanModifyActivities = true;
			System.Workflow.ComponentModel.ActivityBind activitybind1 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.ComponentModel.ActivityBind activitybind2 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.ComponentModel.ActivityBind activitybind3 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.ComponentModel.ActivityBind activitybind4 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.ComponentModel.ActivityBind activitybind5 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.ComponentModel.ActivityBind activitybind6 = new System.Workflow.ComponentModel.ActivityBind();
			System.Workflow.Activities.CodeCondition codecondition1 = new System.Workflow.Activities.CodeCondition();
			this.loadTrlDataActFilegroups = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
			this.loadTrlDataActIndexColumns = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
			this.loadTrlDataActProperties = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
			this.ifElseBranchActIsNotDataspaced = new System.Workflow.Activities.IfElseBranchActivity();
			this.ifElseBranchActIsDataspaced = new System.Workflow.Activities.IfElseBranchActivity();
			this.sequenceActNotProperties = new System.Workflow.Activities.SequenceActivity();
			this.sequenceActProperties = new System.Workflow.Activities.SequenceActivity();
			this.ifElseActIsDataspaced = new System.Workflow.Activities.IfElseActivity();
			this.parallelActProperties = new System.Workflow.Activities.ParallelActivity();
			// 
			// loadTrlDataActFilegroups
			// 
			activitybind1.Name = "indexLoadActivity";
			activitybind1.Path = "IgnoreCondition";
			activitybind2.Name = "indexLoadActivity";
			activitybind2.Path = "LoadingMode";
			this.loadTrlDataActFilegroups.LoadingId = "Filegroups";
			this.loadTrlDataActFilegroups.Location = null;
			this.loadTrlDataActFilegroups.Name = "loadTrlDataActFilegroups";
			this.loadTrlDataActFilegroups.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind1)));
			this.loadTrlDataActFilegroups.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind2)));
			// 
			// loadTrlDataActIndexColumns
			// 
			activitybind3.Name = "indexLoadActivity";
			activitybind3.Path = "IgnoreCondition";
			activitybind4.Name = "indexLoadActivity";
			activitybind4.Path = "LoadingMode";
			this.loadTrlDataActIndexColumns.LoadingId = "IndexColumns";
			this.loadTrlDataActIndexColumns.Location = null;
			this.loadTrlDataActIndexColumns.Name = "loadTrlDataActIndexColumns";
			this.loadTrlDataActIndexColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind3)));
			this.loadTrlDataActIndexColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind4)));
			// 
			// loadTrlDataActProperties
			// 
			activitybind5.Name = "indexLoadActivity";
			activitybind5.Path = "IgnoreCondition";
			activitybind6.Name = "indexLoadActivity";
			activitybind6.Path = "LoadingMode";
			this.loadTrlDataActProperties.LoadingId = "IndexProperties";
			this.loadTrlDataActProperties.Location = null;
			this.loadTrlDataActProperties.Name = "loadTrlDataActProperties";
			this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind5)));
			this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, ((System.Workflow.ComponentModel.ActivityBind)(activitybind6)));
			// 
			// ifElseBranchActIsNotDataspaced
			// 
			this.ifElseBranchActIsNotDataspaced.Name = "ifElseBranchActIsNotDataspaced";
			// 
			// ifElseBranchActIsDataspaced
			// 
			this.ifElseBranchActIsDataspaced.Activities.Add(this.loadTrlDataActFilegroups);
			codecondition1.Condition += new System.EventHandler<System.Workflow.Activities.ConditionalEventArgs>(this.IsDataspacedCondition);
			this.ifElseBranchActIsDataspaced.Condition = codecondition1;
			this.ifElseBranchActIsDataspaced.Name = "ifElseBranchActIsDataspaced";
			// 
			// sequenceActNotProperties
			// 
			this.sequenceActNotProperties.Activities.Add(this.loadTrlDataActIndexColumns);
			this.sequenceActNotProperties.Description = "TRLs are loding parally with properties TRL";
			this.sequenceActNotProperties.Name = "sequenceActNotProperties";
			// 
			// sequenceActProperties
			// 
			this.sequenceActProperties.Activities.Add(this.loadTrlDataActProperties);
			this.sequenceActProperties.Description = "Properties loading";
			this.sequenceActProperties.Name = "sequenceActProperties";
			// 
			// ifElseActIsDataspaced
			// 
			this.ifElseActIsDataspaced.Activities.Add(this.ifElseBranchActIsDataspaced);
			this.ifElseActIsDataspaced.Activities.Add(this.ifElseBranchActIsNotDataspaced);
			this.ifElseActIsDataspaced.Description = "Does not index use default filegroup?";
			this.ifElseActIsDataspaced.Enabled = false;
			this.ifElseActIsDataspaced.Name = "ifElseActIsDataspaced";
			// 
			// parallelActProperties
			// 
			this.parallelActProperties.Activities.Add(this.sequenceActProperties);
			this.parallelActProperties.Activities.Add(this.sequenceActNotProperties);
			this.parallelActProperties.Description = "TRLs are loding parally with properties TRL";
			this.parallelActProperties.Name = "parallelActProperties";
			// 
			// indexLoadActivity
			// 
			this.Activities.Add(this.parallelActProperties);
			this.Activities.Add(this.ifElseActIsDataspaced);
			this.Name = "indexLoadActivity";
			this.CanModifyActivities = false;
		}

		private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActFilegroups;
		private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActIndexColumns;
		private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActProperties;
		private System.Workflow.Activities.IfElseBranchActivity ifElseBranchActIsNotDataspaced;
		private System.Workflow.Activities.IfElseBranchActivity ifElseBranchActIsDataspaced;
		private System.Workflow.Activities.SequenceActivity sequenceActNotProperties;
		private System.Workflow.Activities.SequenceActivity sequenceActProperties;
		private System.Workflow.Activities.IfElseActivity ifElseActIsDataspaced;
		private System.Workflow.Activities.ParallelActivity parallelActProperties;
		#endregion //Activity Designer generated code

		#region Public Static Dependency Properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DependencyProperty WorkflowCompletedProperty = System.Workflow.ComponentModel.DependencyProperty.Register("WorkflowCompleted", typeof(System.Threading.AutoResetEvent), typeof(Quest.Toad.SqlServer.Doe.Indexes.IndexLoadActivity));
		#endregion //Public Static Dependency Properties
	}
}
