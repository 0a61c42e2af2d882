using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Serialization;
using Quest.Toad.Common.Activities;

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
