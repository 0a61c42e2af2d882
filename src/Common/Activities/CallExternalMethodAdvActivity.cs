using System.Workflow.ComponentModel.Compiler;
using Quest.Toad.Common.Validators;
using System.Workflow.Activities;

namespace Quest.Toad.Common.Activities
{
    /// <summary>
    /// Supports same signature as base <see cref="System.Workflow.Activities.CallExternalMethodActivity"/> type.
    /// Supports modified: <see cref="System.Workflow.Activities.CallExternalMethodActivityValidator"/> with <see cref="Quest.Toad.Common.Validators.CallExternalMethodActivityValidatorAdv"/> type.
    /// </summary>
    [ActivityValidator(typeof(CallExternalMethodActivityValidatorAdv))]
    public class CallExternalMethodAdvActivity : CallExternalMethodActivity
    {
    }
}
