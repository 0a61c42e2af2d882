/*
 * Builds the trace import sequence: one LoadTrlDataActivity on the "Traces" queue, bound to this
 * activity's LoadingMode and IgnoreCondition.
 */
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Quest.Toad.Common.Activities;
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
