/*
 * Stand-in for the workflow engine's component model (System.Workflow.ComponentModel): dependency
 * properties and binds, activities and their execution context, conditions and parameter
 * bindings. Only what src/ calls; the engine that runs the activities is in Runtime.cs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Workflow.Runtime;

namespace System.Workflow.ComponentModel
{
    [Flags]
    public enum DependencyPropertyOptions
    {
        Default = 1,
        Metadata = 2
    }

    public class PropertyMetadata
    {
        public PropertyMetadata()
            : this(DependencyPropertyOptions.Default)
        {
        }

        public PropertyMetadata(DependencyPropertyOptions options)
        {
            IsMetaProperty = (options & DependencyPropertyOptions.Metadata) != 0;
        }

        public bool IsMetaProperty { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private static readonly List<DependencyProperty> registered = new List<DependencyProperty>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            DefaultMetadata = defaultMetadata ?? new PropertyMetadata();
        }

        public string Name { get; private set; }

        public Type PropertyType { get; private set; }

        public Type OwnerType { get; private set; }

        public PropertyMetadata DefaultMetadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            DependencyProperty dependencyProperty = new DependencyProperty(name, propertyType, ownerType, defaultMetadata);
            lock (registered)
            {
                // There is no duplicate check. Registering the same name and owner twice adds a
                // second entry, and FromName returns the first one, whereas the framework throws
                // on the repeat.
                registered.Add(dependencyProperty);
            }

            return dependencyProperty;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        /// <summary>The property registered under the name by the owner or one of its base types, or null.</summary>
        public static DependencyProperty FromName(string propertyName, Type ownerType)
        {
            for (Type type = ownerType; type != null; type = type.BaseType)
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                lock (registered)
                {
                    DependencyProperty found = registered.FirstOrDefault(property => property.OwnerType == type && property.Name == propertyName);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>Names the activity (Name) and the dotted chain of its properties (Path) that a value is read from.</summary>
    public sealed class ActivityBind
    {
        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>Walks up from the owner to the first activity named Name or holding a descendant of that name, then reads Path from it.</summary>
        internal object GetRuntimeValue(Activity owner)
        {
            Activity target = null;
            for (Activity activity = owner; activity != null && target == null; activity = activity.Parent)
            {
                target = Activity.FindByName(activity, Name);
            }

            object value = target;
            foreach (string propertyName in (Path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                {
                    return null;
                }

                value = Members.Property(value.GetType(), propertyName).GetValue(value, null);
            }

            return value;
        }
    }

    internal static class Members
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static PropertyInfo Property(Type type, string name)
        {
            return (PropertyInfo)Find(type, name, (candidate, memberName) => candidate.GetProperty(memberName, Instance));
        }

        public static FieldInfo Field(Type type, string name)
        {
            return (FieldInfo)Find(type, name, (candidate, memberName) => candidate.GetField(memberName, Instance));
        }

        private static MemberInfo Find(Type type, string name, Func<Type, string, MemberInfo> lookup)
        {
            for (Type candidate = type; candidate != null; candidate = candidate.BaseType)
            {
                MemberInfo member = lookup(candidate, name);
                if (member != null)
                {
                    return member;
                }
            }

            throw new MissingMemberException(type.FullName, name);
        }
    }

    public abstract class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, ActivityBind> binds = new Dictionary<DependencyProperty, ActivityBind>();
        private readonly Dictionary<DependencyProperty, List<Delegate>> handlers = new Dictionary<DependencyProperty, List<Delegate>>();

        /// <summary>The activity that binds on this object are resolved from.</summary>
        internal Activity BindOwner { get; set; }

        public object GetValue(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            if (binds.TryGetValue(dependencyProperty, out bind))
            {
                return bind.GetRuntimeValue(BindOwner);
            }

            object value;
            if (values.TryGetValue(dependencyProperty, out value))
            {
                return value;
            }

            // An unset property gives its type's default, which is null for reference types.
            // PropertyMetadata here has no DefaultValue, so it cannot supply a default the way the
            // framework's metadata does.
            return dependencyProperty.PropertyType.IsValueType ? Activator.CreateInstance(dependencyProperty.PropertyType) : null;
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            values[dependencyProperty] = value;
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            binds[dependencyProperty] = bind;
        }

        public ActivityBind GetBinding(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            binds.TryGetValue(dependencyProperty, out bind);
            return bind;
        }

        public bool IsBindingSet(DependencyProperty dependencyProperty)
        {
            return binds.ContainsKey(dependencyProperty);
        }

        public void AddHandler(DependencyProperty dependencyEvent, object value)
        {
            List<Delegate> list;
            if (!handlers.TryGetValue(dependencyEvent, out list))
            {
                handlers[dependencyEvent] = list = new List<Delegate>();
            }

            list.Add((Delegate)value);
        }

        public void RemoveHandler(DependencyProperty dependencyEvent, object value)
        {
            List<Delegate> list;
            if (handlers.TryGetValue(dependencyEvent, out list))
            {
                list.Remove((Delegate)value);
            }
        }

        internal Delegate[] GetHandlers(DependencyProperty dependencyEvent)
        {
            List<Delegate> list;
            return handlers.TryGetValue(dependencyEvent, out list) ? list.ToArray() : new Delegate[0];
        }
    }

    public enum ActivityExecutionStatus
    {
        Initialized,
        Executing,
        Canceling,
        /// <summary>
        /// Closing is not a member of the framework's ActivityExecutionStatus, where Closed
        /// directly follows Canceling, so Closed has a different numeric value here.
        /// </summary>
        Closing,
        Compensating,
        Faulting,
        Closed
    }

    public class Activity : DependencyObject
    {
        private ActivityExecutionContext context;

        public Activity()
        {
            Enabled = true;
            BindOwner = this;
        }

        public Activity(string name)
            : this()
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public CompositeActivity Parent { get; internal set; }

        public ActivityExecutionStatus ExecutionStatus { get; internal set; }

        public Guid WorkflowInstanceId
        {
            get { return Instance == null ? Guid.Empty : Instance.InstanceId; }
        }

        /// <summary>Set on the root activity of a created workflow.</summary>
        internal WorkflowInstance RootInstance { get; set; }

        internal WorkflowInstance Instance
        {
            get { return Parent == null ? RootInstance : Parent.Instance; }
        }

        internal Activity Root
        {
            get { return Parent == null ? this : Parent.Root; }
        }

        internal ActivityExecutionContext Context
        {
            get { return context ?? (context = new ActivityExecutionContext(this)); }
        }

        protected internal virtual void Initialize(IServiceProvider provider)
        {
        }

        protected internal virtual void Uninitialize(IServiceProvider provider)
        {
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>This activity or a descendant of that name; a plain activity searches its whole tree.</summary>
        public Activity GetActivityByName(string activityName)
        {
            return FindByName(this is CompositeActivity ? this : Root, activityName);
        }

        internal static Activity FindByName(Activity activity, string activityName)
        {
            if (activity.Name == activityName)
            {
                return activity;
            }

            CompositeActivity composite = activity as CompositeActivity;
            return composite == null ? null : composite.Activities.Select(child => FindByName(child, activityName)).FirstOrDefault(found => found != null);
        }

        protected void RaiseGenericEvent<T>(DependencyProperty dependencyEvent, object sender, T e)
            where T : EventArgs
        {
            foreach (Delegate handler in GetHandlers(dependencyEvent))
            {
                handler.DynamicInvoke(sender, e);
            }
        }

        /// <summary>Runs the handler later as a work item of the instance, with this activity's context as sender.</summary>
        protected void Invoke<T>(EventHandler<T> handler, T e)
            where T : EventArgs
        {
            Instance.AddWork(() => handler(Context, e));
        }

        /// <summary>Sets the status of this activity and its descendants back to Initialized.</summary>
        internal void Rearm()
        {
            ExecutionStatus = ActivityExecutionStatus.Initialized;
            CompositeActivity composite = this as CompositeActivity;
            if (composite != null)
            {
                foreach (Activity child in composite.Activities)
                {
                    child.Rearm();
                }
            }
        }
    }

    public sealed class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Activity item)
        {
            // Parent is set on every insert without checking CanModifyActivities; the framework
            // throws when a composite's children change while that flag is not set. Removing a
            // child leaves its Parent unchanged.
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class CompositeActivity : Activity
    {
        public CompositeActivity()
        {
            Activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities { get; private set; }

        protected bool CanModifyActivities { get; set; }

        internal IList<Activity> EnabledActivities
        {
            get { return Activities.Where(activity => activity.Enabled).ToList(); }
        }

        protected internal override void Initialize(IServiceProvider provider)
        {
            foreach (Activity child in EnabledActivities)
            {
                child.Initialize(provider);
            }
        }

        protected internal override void Uninitialize(IServiceProvider provider)
        {
            foreach (Activity child in EnabledActivities)
            {
                child.Uninitialize(provider);
            }
        }

        /// <summary>Lets this activity go on after one of its children closed.</summary>
        internal virtual void OnChildClosed(Activity child)
        {
        }
    }

    public sealed class ActivityExecutionContext : IServiceProvider
    {
        internal ActivityExecutionContext(Activity activity)
        {
            Activity = activity;
        }

        public Activity Activity { get; private set; }

        public object GetService(Type serviceType)
        {
            WorkflowInstance instance = Activity.Instance;
            if (serviceType.IsAssignableFrom(typeof(WorkflowQueuingService)))
            {
                return instance.QueuingService;
            }

            return instance.WorkflowRuntime.GetService(serviceType);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public void CloseActivity()
        {
            Activity.Instance.Close(Activity);
        }
    }

    public abstract class ActivityCondition : DependencyObject
    {
        public abstract bool Evaluate(Activity activity, IServiceProvider provider);
    }

    public sealed class WorkflowParameterBinding : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(WorkflowParameterBinding));

        public WorkflowParameterBinding()
        {
        }

        public WorkflowParameterBinding(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    public sealed class WorkflowParameterBindingCollection : KeyedCollection<string, WorkflowParameterBinding>
    {
        private readonly Activity owner;

        internal WorkflowParameterBindingCollection(Activity owner)
        {
            this.owner = owner;
        }

        protected override string GetKeyForItem(WorkflowParameterBinding item)
        {
            return item.ParameterName;
        }

        protected override void InsertItem(int index, WorkflowParameterBinding item)
        {
            item.BindOwner = owner;
            base.InsertItem(index, item);
        }
    }
}
