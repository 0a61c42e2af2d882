/*
 * Stand-in for the workflow engine's runtime (System.Workflow.Runtime and .Hosting): a small
 * single-process engine. Each instance has one FIFO of work items; whenever work is added it asks
 * the runtime's WorkflowSchedulerService to run the instance (or runs it itself when there is no
 * scheduler). No persistence, tracking or transactions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime.Hosting;

namespace System.Workflow.Runtime
{
    public class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            WorkflowInstance = instance;
        }

        public WorkflowInstance WorkflowInstance { get; private set; }
    }

    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
        }
    }

    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception)
            : base(instance)
        {
            Exception = exception;
        }

        /// <summary>Why the instance ended; its Message is the reason.</summary>
        public Exception Exception { get; private set; }
    }

    public class ServicesExceptionNotHandledEventArgs : EventArgs
    {
        internal ServicesExceptionNotHandledEventArgs(Exception exception, Guid instanceId)
        {
            Exception = exception;
            WorkflowInstanceId = instanceId;
        }

        public Exception Exception { get; private set; }

        public Guid WorkflowInstanceId { get; private set; }
    }

    public class WorkflowValidationFailedException : Exception
    {
        public WorkflowValidationFailedException(ValidationErrorCollection errors)
            : base("The workflow failed validation: " + string.Join("; ", errors.Where(error => !error.IsWarning)))
        {
            Errors = errors;
        }

        public ValidationErrorCollection Errors { get; private set; }
    }

    public class WorkflowOwnershipException : Exception
    {
    }

    public interface IPendingWork
    {
    }

    public class WorkflowRuntime : IServiceProvider
    {
        private readonly List<object> services = new List<object>();
        private readonly List<WorkflowInstance> loaded = new List<WorkflowInstance>();
        private bool started;

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;

        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public event EventHandler<ServicesExceptionNotHandledEventArgs> ServicesExceptionNotHandled;

        public void AddService(object service)
        {
            if (started)
            {
                throw new InvalidOperationException("Services cannot be added once the runtime has started.");
            }

            services.Add(service);
        }

        /// <summary>The first service assignable to the type, else the first one added to an ExternalDataExchangeService.</summary>
        public object GetService(Type serviceType)
        {
            return services.FirstOrDefault(serviceType.IsInstanceOfType)
                ?? services.OfType<ExternalDataExchangeService>().Select(exchange => exchange.GetService(serviceType)).FirstOrDefault(service => service != null);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public void StartRuntime()
        {
            started = true;
            foreach (WorkflowRuntimeService service in services.OfType<WorkflowRuntimeService>())
            {
                service.Runtime = this;
                service.Start();
            }
        }

        public WorkflowInstance CreateWorkflow(Type workflowType)
        {
            return CreateWorkflow(workflowType, null);
        }

        /// <summary>Builds the root activity, sets the named values on its properties, validates the tree and initializes it.</summary>
        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            Activity root = (Activity)Activator.CreateInstance(workflowType);
            foreach (KeyValuePair<string, object> namedValue in namedArgumentValues ?? new Dictionary<string, object>())
            {
                workflowType.GetProperty(namedValue.Key).SetValue(root, namedValue.Value, null);
            }

            ValidationErrorCollection errors = new ValidationErrorCollection(Validate(root, new ValidationManager(this)));
            if (errors.HasErrors)
            {
                throw new WorkflowValidationFailedException(errors);
            }

            WorkflowInstance instance = new WorkflowInstance(this, root);
            lock (loaded)
            {
                loaded.Add(instance);
            }

            root.Initialize(root.Context);
            return instance;
        }

        public ReadOnlyCollection<WorkflowInstance> GetLoadedWorkflows()
        {
            lock (loaded)
            {
                return loaded.ToList().AsReadOnly();
            }
        }

        internal void OnInstanceEnded(WorkflowInstance instance, Exception reason)
        {
            lock (loaded)
            {
                loaded.Remove(instance);
            }

            if (reason == null)
            {
                Raise(WorkflowCompleted, new WorkflowCompletedEventArgs(instance));
            }
            else
            {
                Raise(WorkflowTerminated, new WorkflowTerminatedEventArgs(instance, reason));
            }
        }

        internal void OnServicesException(Exception exception, Guid instanceId)
        {
            Raise(ServicesExceptionNotHandled, new ServicesExceptionNotHandledEventArgs(exception, instanceId));
        }

        private void Raise<T>(EventHandler<T> handler, T e)
            where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static IEnumerable<ValidationError> Validate(Activity activity, ValidationManager manager)
        {
            ActivityValidatorAttribute attribute = (ActivityValidatorAttribute)Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityValidatorAttribute), true);
            IEnumerable<ValidationError> errors = attribute == null ? Enumerable.Empty<ValidationError>() : ((ActivityValidator)Activator.CreateInstance(attribute.ValidatorType)).Validate(manager, activity);
            CompositeActivity composite = activity as CompositeActivity;
            return composite == null ? errors : errors.Concat(composite.Activities.SelectMany(child => Validate(child, manager)));
        }
    }

    public sealed class WorkflowInstance
    {
        private readonly Activity root;
        private readonly Queue<Action> workItems = new Queue<Action>();
        private readonly object runLock = new object();
        private Thread runningThread;
        private bool ended;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity root)
        {
            InstanceId = Guid.NewGuid();
            WorkflowRuntime = runtime;
            QueuingService = new WorkflowQueuingService(this);
            this.root = root;
            root.RootInstance = this;
        }

        public Guid InstanceId { get; private set; }

        public WorkflowRuntime WorkflowRuntime { get; private set; }

        internal WorkflowQueuingService QueuingService { get; private set; }

        public void Start()
        {
            ScheduleExecute(root);
        }

        public void EnqueueItem(IComparable queueName, object item, IPendingWork pendingWork, object workItem)
        {
            // The pending work and the work item are ignored, so no IPendingWork commit or
            // completion callback is made. The framework calls them when the item is committed.
            QueuingService.GetWorkflowQueue(queueName).Enqueue(item);
        }

        public ReadOnlyCollection<WorkflowQueueInfo> GetWorkflowQueueData()
        {
            return QueuingService.Queues.Select(queue => new WorkflowQueueInfo(queue.QueueName, queue.Items)).ToList().AsReadOnly();
        }

        public void Terminate(string error)
        {
            // The reason is wrapped in a plain Exception, so WorkflowTerminated handlers read the
            // error text from its Message. The framework passes a WorkflowTerminatedException
            // instead.
            End(new Exception(error));
        }

        internal void AddWork(Action workItem)
        {
            lock (workItems)
            {
                if (ended)
                {
                    return;
                }

                workItems.Enqueue(workItem);
            }

            WorkflowSchedulerService scheduler = WorkflowRuntime.GetService<WorkflowSchedulerService>();
            if (scheduler == null)
            {
                // With no scheduler service, the work runs at once on the caller's thread, so
                // Start or EnqueueItem returns only after the instance has run as far as it can.
                // The framework instead adds a default scheduler that runs instances on the thread
                // pool.
                Run(InstanceId);
            }
            else
            {
                scheduler.Schedule(Run, InstanceId);
            }
        }

        internal void ScheduleExecute(Activity activity)
        {
            AddWork(() =>
            {
                activity.ExecutionStatus = ActivityExecutionStatus.Executing;
                if (activity.Execute(activity.Context) == ActivityExecutionStatus.Closed)
                {
                    Close(activity);
                }
            });
        }

        /// <summary>Closes the activity; its parent goes on as a work item, and the instance completes with the root.</summary>
        internal void Close(Activity activity)
        {
            if (activity.ExecutionStatus == ActivityExecutionStatus.Closed)
            {
                return;
            }

            activity.ExecutionStatus = ActivityExecutionStatus.Closed;
            if (activity == root)
            {
                End(null);
            }
            else
            {
                AddWork(() => activity.Parent.OnChildClosed(activity));
            }
        }

        /// <summary>Runs work items until none is left; returns at once when this thread already runs them.</summary>
        private void Run(object unused)
        {
            lock (runLock)
            {
                if (runningThread == Thread.CurrentThread)
                {
                    return;
                }

                Guid outerInstanceId = WorkflowEnvironment.WorkflowInstanceId;
                runningThread = Thread.CurrentThread;
                WorkflowEnvironment.WorkflowInstanceId = InstanceId;
                try
                {
                    Action workItem;
                    while ((workItem = NextWorkItem()) != null)
                    {
                        try
                        {
                            workItem();
                        }
                        catch (Exception exc)
                        {
                            // Any exception from a work item ends the instance as terminated, and
                            // a TargetInvocationException from DynamicInvoke is unwrapped to its
                            // inner exception. No fault handlers or compensation run, as they
                            // would in the framework.
                            End(exc is TargetInvocationException && exc.InnerException != null ? exc.InnerException : exc);
                        }
                    }
                }
                finally
                {
                    runningThread = null;
                    WorkflowEnvironment.WorkflowInstanceId = outerInstanceId;
                }
            }
        }

        private Action NextWorkItem()
        {
            lock (workItems)
            {
                return ended || workItems.Count == 0 ? null : workItems.Dequeue();
            }
        }

        /// <summary>Ends the instance: completed when reason is null, terminated otherwise.</summary>
        private void End(Exception reason)
        {
            lock (runLock)
            {
                lock (workItems)
                {
                    if (ended)
                    {
                        return;
                    }

                    ended = true;
                    workItems.Clear();
                }

                root.Uninitialize(root.Context);
                WorkflowRuntime.OnInstanceEnded(this, reason);
            }
        }
    }

    public static class WorkflowEnvironment
    {
        [ThreadStatic]
        private static Guid workflowInstanceId;

        /// <summary>The id of the instance whose work runs on this thread.</summary>
        public static Guid WorkflowInstanceId
        {
            get { return workflowInstanceId; }
            internal set { workflowInstanceId = value; }
        }
    }

    public sealed class WorkflowQueueInfo
    {
        internal WorkflowQueueInfo(IComparable queueName, ICollection items)
        {
            QueueName = queueName;
            Items = items;
        }

        public IComparable QueueName { get; private set; }

        public ICollection Items { get; private set; }
    }

    public class QueueEventArgs : EventArgs
    {
        internal QueueEventArgs(IComparable queueName)
        {
            QueueName = queueName;
        }

        public IComparable QueueName { get; private set; }
    }

    public class WorkflowQueuingService
    {
        private readonly WorkflowInstance instance;
        private readonly List<WorkflowQueue> queues = new List<WorkflowQueue>();

        internal WorkflowQueuingService(WorkflowInstance instance)
        {
            this.instance = instance;
        }

        internal IList<WorkflowQueue> Queues
        {
            get
            {
                lock (queues)
                {
                    return queues.ToList();
                }
            }
        }

        public WorkflowQueue CreateWorkflowQueue(IComparable queueName, bool transactional)
        {
            lock (queues)
            {
                if (Find(queueName) != null)
                {
                    throw new InvalidOperationException(string.Format("Workflow queue '{0}' already exists.", queueName));
                }

                // The transactional flag is ignored.
                WorkflowQueue queue = new WorkflowQueue(instance, queueName);
                queues.Add(queue);
                return queue;
            }
        }

        public bool Exists(IComparable queueName)
        {
            lock (queues)
            {
                return Find(queueName) != null;
            }
        }

        public WorkflowQueue GetWorkflowQueue(IComparable queueName)
        {
            lock (queues)
            {
                WorkflowQueue queue = Find(queueName);
                if (queue == null)
                {
                    throw new InvalidOperationException(string.Format("Workflow queue '{0}' does not exist.", queueName));
                }

                return queue;
            }
        }

        public void DeleteWorkflowQueue(IComparable queueName)
        {
            lock (queues)
            {
                queues.Remove(GetWorkflowQueue(queueName));
            }
        }

        private WorkflowQueue Find(IComparable queueName)
        {
            return queues.FirstOrDefault(queue => queue.QueueName.Equals(queueName));
        }
    }

    public class WorkflowQueue
    {
        private readonly WorkflowInstance instance;
        private readonly Queue<object> items = new Queue<object>();
        private readonly List<EventHandler<QueueEventArgs>> subscribers = new List<EventHandler<QueueEventArgs>>();

        internal WorkflowQueue(WorkflowInstance instance, IComparable queueName)
        {
            this.instance = instance;
            QueueName = queueName;
        }

        public IComparable QueueName { get; private set; }

        public int Count
        {
            get { lock (items) { return items.Count; } }
        }

        internal object[] Items
        {
            get { lock (items) { return items.ToArray(); } }
        }

        /// <summary>Each subscriber is told once for every item enqueued, and once for each item already held when it subscribes.</summary>
        public event EventHandler<QueueEventArgs> QueueItemAvailable
        {
            add
            {
                int count;
                lock (items)
                {
                    subscribers.Add(value);
                    count = items.Count;
                }

                for (int i = 0; i < count; i++)
                {
                    Tell(value);
                }
            }

            remove
            {
                lock (items)
                {
                    subscribers.Remove(value);
                }
            }
        }

        public object Dequeue()
        {
            lock (items)
            {
                if (items.Count == 0)
                {
                    throw new InvalidOperationException(string.Format("Workflow queue '{0}' is empty.", QueueName));
                }

                return items.Dequeue();
            }
        }

        internal void Enqueue(object item)
        {
            EventHandler<QueueEventArgs>[] toTell;
            lock (items)
            {
                items.Enqueue(item);
                toTell = subscribers.ToArray();
            }

            foreach (EventHandler<QueueEventArgs> subscriber in toTell)
            {
                Tell(subscriber);
            }
        }

        private void Tell(EventHandler<QueueEventArgs> subscriber)
        {
            Activity activity = subscriber.Target as Activity;
            instance.AddWork(() => subscriber(activity == null ? null : activity.Context, new QueueEventArgs(QueueName)));
        }

        public override string ToString()
        {
            return QueueName.ToString();
        }
    }
}

namespace System.Workflow.Runtime.Hosting
{
    public enum WorkflowRuntimeServiceState
    {
        Stopped,
        Starting,
        Started,
        Stopping
    }

    public abstract class WorkflowRuntimeService
    {
        public WorkflowRuntime Runtime { get; internal set; }

        public WorkflowRuntimeServiceState State { get; private set; }

        protected internal virtual void Start()
        {
            State = WorkflowRuntimeServiceState.Started;
            OnStarted();
        }

        protected internal virtual void Stop()
        {
            State = WorkflowRuntimeServiceState.Stopped;
        }

        protected virtual void OnStarted()
        {
        }

        protected void RaiseServicesExceptionNotHandledEvent(Exception exception, Guid instanceId)
        {
            Runtime.OnServicesException(exception, instanceId);
        }
    }

    public abstract class WorkflowSchedulerService : WorkflowRuntimeService
    {
        protected internal abstract void Schedule(WaitCallback callback, Guid workflowInstanceId);

        protected internal abstract void Schedule(WaitCallback callback, Guid workflowInstanceId, DateTime whenUtc, Guid timerId);

        protected internal abstract void Cancel(Guid timerId);
    }
}
