/*
 * Defines an attached dependency property that stores an AutoResetEvent on a workflow
 * DependencyObject. Its static get and set accessors back the WorkflowCompleted properties of the
 * loading activities.
 */
using System.Threading;
using System.Workflow.ComponentModel;
using System.ComponentModel;

namespace Quest.Toad.TrlLoading.Utils
{
    public static class TrlLoadingWaiter
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DependencyProperty WorkflowCompletedProperty = DependencyProperty.RegisterAttached("WorkflowCompleted", typeof(AutoResetEvent), typeof(TrlLoadingWaiter));

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static object GetWorkflowCompleted(object oDependencyObject)
        {
            return ((DependencyObject)oDependencyObject).GetValue(TrlLoadingWaiter.WorkflowCompletedProperty);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetWorkflowCompleted(object oDependencyObject, object oValue)
        {
            ((DependencyObject)oDependencyObject).SetValue(TrlLoadingWaiter.WorkflowCompletedProperty, oValue);
        }
    }
}
