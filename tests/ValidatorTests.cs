/*
 * Runs the advanced call validator on call activities taken from the table and view loading
 * workflows and reduces each result to a string: error number, "warning" and property name for a
 * warning, or just "error". The first test shows which warnings are dropped and which are kept;
 * the second shows that errors stay and that a plain call activity is refused.
 */
using System;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using Quest.Toad.Common.Activities;
using Quest.Toad.Common.Validators;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Views;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The call validator that drops the warnings for parameters bound to meta properties.</summary>
    public class ValidatorTests
    {
        /// <summary>
        /// Shared by every test.
        /// </summary>
        private static readonly ValidationManager manager = new ValidationManager(new WorkflowRuntime());

        private static string[] Validate(Activity activity)
        {
            return new CallExternalMethodActivityValidatorAdv().Validate(manager, activity).Select(error => error.IsWarning ? error.ErrorNumber + " warning " + error.PropertyName : "error").ToArray();
        }

        [Fact]
        public void WarningsForParametersBoundToMetaPropertiesAreDropped()
        {
            Activity createIndexSqlObject = new TableObjectsLoadActivity().GetActivityByName("callExternalActCreateIndexSqlObject");
            Activity createViewSqlObject = new ViewObjectsLoadActivity().GetActivityByName("callExternalActCreateViewSqlObject");

            // The index call keeps one warning while the view call keeps none.
            Assert.Equal(new[] { "298 warning idicUserData.LoadingParameters" }, Validate(createIndexSqlObject));
            Assert.Empty(Validate(createViewSqlObject));

            createViewSqlObject.Enabled = false;
            // Once the activity is disabled, its warning is no longer dropped.
            Assert.Equal(new[] { "298 warning sEnumValueName.LoadingId" }, Validate(createViewSqlObject));

            CallExternalMethodAdvActivity createTableSqlObject = (CallExternalMethodAdvActivity)new TableObjectsLoadActivity().GetActivityByName("callExternalActCreateTableSqlObject");
            // Binding to an activity name that does not exist brings the warning back.
            createTableSqlObject.ParameterBindings["sEnumValueName"].SetBinding(WorkflowParameterBinding.ValueProperty, new ActivityBind { Name = "noSuchActivity", Path = "LoadingId" });
            Assert.Equal(new[] { "298 warning sEnumValueName.LoadingId" }, Validate(createTableSqlObject));
        }

        [Fact]
        public void ErrorsStayAndOtherActivitiesAreRefused()
        {
            CallExternalMethodAdvActivity callWithoutInterface = new CallExternalMethodAdvActivity { MethodName = "GetInitialData" };

            // A call with no interface set yields an error, which is kept.
            Assert.Equal(new[] { "error" }, Validate(callWithoutInterface));
            // A plain call activity, not the advanced one, is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Validate(new CallExternalMethodActivity()));
        }
    }
}
