/*
 * Stand-in for the workflow engine's activities (System.Workflow.Activities): sequence, parallel,
 * if/else, code steps and conditions, the replicator, external method calls and the data exchange
 * service they are served by. Only what src/ calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;

namespace System.Workflow.Activities
{
    /// <summary>Runs its enabled children one after another.</summary>
    public class SequenceActivity : CompositeActivity
    {
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return RunAfter(null);
        }

        internal override void OnChildClosed(Activity child)
        {
            if (RunAfter(child) == ActivityExecutionStatus.Closed)
            {
                Instance.Close(this);
            }
        }

        private ActivityExecutionStatus RunAfter(Activity child)
        {
            IList<Activity> children = EnabledActivities;
            int next = child == null ? 0 : children.IndexOf(child) + 1;
            if (next >= children.Count)
            {
                return ActivityExecutionStatus.Closed;
            }

            Instance.ScheduleExecute(children[next]);
            return ActivityExecutionStatus.Executing;
        }
    }

    /// <summary>
    /// This root adds nothing to SequenceActivity in this stub, whereas the engine's
    /// SequentialWorkflowActivity also raises its Initialized event before its first child runs and
    /// its Completed event after its last child closes.
    /// </summary>
    public class SequentialWorkflowActivity : SequenceActivity
    {
    }

    /// <summary>Starts all its enabled children and closes when all of them are closed.</summary>
    public class ParallelActivity : CompositeActivity
    {
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            IList<Activity> children = EnabledActivities;
            foreach (Activity child in children)
            {
                Instance.ScheduleExecute(child);
            }

            return children.Count == 0 ? ActivityExecutionStatus.Closed : ActivityExecutionStatus.Executing;
        }

        internal override void OnChildClosed(Activity child)
        {
            if (EnabledActivities.All(activity => activity.ExecutionStatus == ActivityExecutionStatus.Closed))
            {
                Instance.Close(this);
            }
        }
    }

    /// <summary>Runs the first enabled branch whose condition is missing or true.</summary>
    public class IfElseActivity : CompositeActivity
    {
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            IfElseBranchActivity branch = EnabledActivities.OfType<IfElseBranchActivity>().FirstOrDefault(candidate => candidate.Condition == null || candidate.Condition.Evaluate(candidate, executionContext));
            if (branch == null)
            {
                return ActivityExecutionStatus.Closed;
            }

            Instance.ScheduleExecute(branch);
            return ActivityExecutionStatus.Executing;
        }

        internal override void OnChildClosed(Activity child)
        {
            Instance.Close(this);
        }
    }

    public class IfElseBranchActivity : SequenceActivity
    {
        private ActivityCondition condition;

        public ActivityCondition Condition
        {
            get
            {
                return condition;
            }

            set
            {
                condition = value;
                if (value != null)
                {
                    value.BindOwner = this;
                }
            }
        }
    }

    public class CodeActivity : Activity
    {
        public event EventHandler ExecuteCode;

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            EventHandler executeCode = ExecuteCode;
            if (executeCode != null)
            {
                executeCode(this, EventArgs.Empty);
            }

            return ActivityExecutionStatus.Closed;
        }
    }

    public class ConditionalEventArgs : EventArgs
    {
        public bool Result { get; set; }
    }

    public class CodeCondition : ActivityCondition
    {
        public event EventHandler<ConditionalEventArgs> Condition;

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            ConditionalEventArgs e = new ConditionalEventArgs();
            EventHandler<ConditionalEventArgs> condition = Condition;
            if (condition != null)
            {
                condition(activity, e);
            }

            return e.Result;
        }
    }

    public enum ExecutionType
    {
        Sequence,
        Parallel
    }

    public class ReplicatorChildEventArgs : EventArgs
    {
        public ReplicatorChildEventArgs(object instanceData, Activity activity)
        {
            InstanceData = instanceData;
            Activity = activity;
        }

        public object InstanceData { get; private set; }

        public Activity Activity { get; private set; }
    }

    /// <summary>Runs its single child once for each item of InitialChildData, in order, until UntilCondition holds.</summary>
    public class ReplicatorActivity : CompositeActivity
    {
        private ActivityCondition untilCondition;
        private int nextItem;

        public IList InitialChildData { get; set; }

        /// <summary>
        /// ExecutionType is stored but never read in this stub, so items always run one after
        /// another; the engine's replicator with ExecutionType.Parallel starts a child instance for
        /// every item at once.
        /// </summary>
        public ExecutionType ExecutionType { get; set; }

        public ActivityCondition UntilCondition
        {
            get
            {
                return untilCondition;
            }

            set
            {
                untilCondition = value;
                if (value != null)
                {
                    value.BindOwner = this;
                }
            }
        }

        public event EventHandler Initialized;

        public event EventHandler<ReplicatorChildEventArgs> ChildCompleted;

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            nextItem = 0;
            EventHandler initialized = Initialized;
            if (initialized != null)
            {
                initialized(this, EventArgs.Empty);
            }

            return RunNext();
        }

        internal override void OnChildClosed(Activity child)
        {
            child.Uninitialize(Context);
            EventHandler<ReplicatorChildEventArgs> childCompleted = ChildCompleted;
            if (childCompleted != null)
            {
                childCompleted(this, new ReplicatorChildEventArgs(InitialChildData[nextItem - 1], child));
            }

            if (RunNext() == ActivityExecutionStatus.Closed)
            {
                Instance.Close(this);
            }
        }

        private ActivityExecutionStatus RunNext()
        {
            Activity child = EnabledActivities.FirstOrDefault();
            if (child == null || (UntilCondition != null && UntilCondition.Evaluate(this, Context)) || InitialChildData == null || nextItem >= InitialChildData.Count)
            {
                return ActivityExecutionStatus.Closed;
            }

            nextItem++;
            child.Rearm();
            child.Initialize(Context);
            Instance.ScheduleExecute(child);
            return ActivityExecutionStatus.Executing;
        }
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ExternalDataExchangeAttribute : Attribute
    {
    }

    /// <summary>Holds the objects that external method calls are served by.</summary>
    public class ExternalDataExchangeService : WorkflowRuntimeService
    {
        private readonly List<object> services = new List<object>();

        /// <summary>
        /// The engine's AddService throws for a service that implements no interface marked with
        /// ExternalDataExchange. This stub takes any object, and GetService gives back the first
        /// one added that fits the requested type.
        /// </summary>
        public void AddService(object service)
        {
            lock (services)
            {
                services.Add(service);
            }
        }

        internal object GetService(Type serviceType)
        {
            lock (services)
            {
                return services.FirstOrDefault(serviceType.IsInstanceOfType);
            }
        }
    }

    /// <summary>Calls MethodName of the service that implements InterfaceType with the bound parameter values.</summary>
    [ActivityValidator(typeof(CallExternalMethodActivityValidator))]
    public class CallExternalMethodActivity : Activity
    {
        internal const string ReturnValueName = "(ReturnValue)";

        public CallExternalMethodActivity()
        {
            ParameterBindings = new WorkflowParameterBindingCollection(this);
        }

        public Type InterfaceType { get; set; }

        public string MethodName { get; set; }

        public WorkflowParameterBindingCollection ParameterBindings { get; private set; }

        internal MethodInfo Method
        {
            get { return InterfaceType == null || MethodName == null ? null : InterfaceType.GetMethod(MethodName); }
        }

        protected internal override void Initialize(IServiceProvider provider)
        {
            base.Initialize(provider);
            foreach (string name in Method.GetParameters().Select(parameter => parameter.Name).Concat(new[] { ReturnValueName }))
            {
                if (!ParameterBindings.Contains(name))
                {
                    ParameterBindings.Add(new WorkflowParameterBinding(name));
                }
            }
        }

        /// <summary>
        /// Unlike the engine's activity, this stub raises no MethodInvoking event before the call,
        /// so bound values must already be set when the activity runs.
        /// </summary>
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            object service = executionContext.GetService(InterfaceType);
            if (service == null)
            {
                throw new InvalidOperationException(string.Format("No service implements '{0}'.", InterfaceType.FullName));
            }

            object[] arguments = Method.GetParameters().Select(parameter => ParameterBindings[parameter.Name].Value).ToArray();
            try
            {
                // Ref and out parameters are not copied back into their bindings here, unlike the
                // engine's activity, which writes their values back after the method returns.
                ParameterBindings[ReturnValueName].Value = Method.Invoke(service, arguments);
            }
            catch (TargetInvocationException exc)
            {
                ExceptionDispatchInfo.Capture(exc.InnerException).Throw();
            }

            return ActivityExecutionStatus.Closed;
        }
    }

    public class CallExternalMethodActivityValidator : ActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            ValidationErrorCollection errors = base.Validate(manager, obj);
            CallExternalMethodActivity activity = (CallExternalMethodActivity)obj;
            if (activity.InterfaceType == null)
            {
                errors.Add(new ValidationError("Property 'InterfaceType' is not set.", 1, false, "InterfaceType"));
            }
            else if (!activity.InterfaceType.IsDefined(typeof(ExternalDataExchangeAttribute), false))
            {
                errors.Add(new ValidationError(string.Format("Interface '{0}' is not marked with ExternalDataExchange.", activity.InterfaceType.FullName), 2, false, "InterfaceType"));
            }
            else if (activity.Method == null)
            {
                errors.Add(new ValidationError(string.Format("Interface '{0}' has no method '{1}'.", activity.InterfaceType.FullName, activity.MethodName), 3, false, "MethodName"));
            }

            foreach (WorkflowParameterBinding binding in activity.ParameterBindings)
            {
                ActivityBind bind = binding.GetBinding(WorkflowParameterBinding.ValueProperty);
                if (bind != null && bind.Name != activity.Name)
                {
                    errors.Add(new ValidationError(string.Format("Parameter '{0}' is read from activity '{1}' when the call runs.", binding.ParameterName, bind.Name), 298, true, binding.ParameterName + "." + bind.Path));
                }
            }

            return errors;
        }
    }
}
