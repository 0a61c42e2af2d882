/*
 * Holds an asynchronous TRL source and an ignore condition that can be attached to other objects
 * as well. When run, it evaluates that condition on itself if one is attached and then finishes at
 * once, so it never schedules child activities or waits for events.
 */
using System.Diagnostics;
using System.Workflow.ComponentModel;
using Quest.Toad.Trl;
using System.ComponentModel;
using Quest.Toad.Common.Constants;

namespace Quest.Toad.Common.Activities
{
    public class SqlObjectScriptActivity : Activity
    {
        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("TRL location"), Category("General")]
        public ITrlSourceAsynchronous SqlObject
        {
            [DebuggerStepThrough]
            get { return (ITrlSourceAsynchronous)GetValue(SqlObjectProperty); }
            [DebuggerStepThrough]
            set { SetValue(SqlObjectProperty, value); }
        }
            
        /// <summary>
        /// These static accessors let the condition be attached to any DependencyObject. Passing an
        /// object of another type fails the cast with an InvalidCastException.
        /// </summary>
        [DebuggerStepThrough]
        [Description("Ignore Condition"), Category("General")]
        public static object GetIgnoreCondition(object oDependencyObject)
        {
            return ((DependencyObject)oDependencyObject).GetValue(IgnoreConditionProperty);
        }

        [DebuggerStepThrough]
        [Description("Ignore Condition"), Category("General")]
        public static void SetIgnoreCondition(object oDependencyObject, object oValue)
        {
            ((DependencyObject)oDependencyObject).SetValue(IgnoreConditionProperty, oValue);
        }	

        public static readonly DependencyProperty SqlObjectProperty = DependencyProperty.Register("SqlObject", typeof(ITrlSourceAsynchronous), typeof(SqlObjectScriptActivity));
        /// <summary>
        /// It is registered as attached, so the value can be stored on objects other than this
        /// activity.
        /// </summary>
        public static readonly DependencyProperty IgnoreConditionProperty = DependencyProperty.RegisterAttached("IgnoreCondition", typeof(ActivityCondition), typeof(SqlObjectScriptActivity));

        #endregion

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext activityExecutionContext)
        {
            if (ExecutionStatus == ActivityExecutionStatus.Executing)
            {
                // The as-cast gives null when no condition is attached, and in that case
                // evaluation is skipped.
                var oDependency = GetIgnoreCondition(this) as ActivityCondition;

                if (oDependency != null)
                {
                    oDependency.Evaluate(this, activityExecutionContext);
                }
            }
				
            // Closed is returned on every path, including when the status is not Executing.
            return ActivityExecutionStatus.Closed;
        }
    }
}
