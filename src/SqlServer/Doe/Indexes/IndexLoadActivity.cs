using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Serialization;
using Quest.Toad.Common.Activities;
using Quest.Toad.Common.Conditions;
using Quest.Toad.Common.Extensions;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Toad.SqlServer.Doe.Indexes {
	/// <summary>
	/// Load indexe properties with ID TRL
	/// </summary>
	public partial class IndexLoadActivity : SequenceActivity {
		public IndexLoadActivity() {
			InitializeComponent();
		}
	}
}
