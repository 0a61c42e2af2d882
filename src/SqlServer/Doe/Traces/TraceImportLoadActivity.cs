using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities;
using Quest.Toad.Common.Activities;
using Quest.Toad.Common.Conditions;
using Quest.Toad.Common.Extensions;
using Quest.Compare.General.SysInterfaces;
using System.Workflow.ComponentModel.Serialization;

namespace Quest.Toad.SqlServer.Doe.Traces {
	/// <summary>
	/// Load traces with TRL
	/// </summary>
	public partial class TraceImportLoadActivity : SequenceActivity {
		public TraceImportLoadActivity() {
			InitializeComponent();
		}
	}
}
