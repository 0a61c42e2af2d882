/*
 * Tests the scheduler service by calling its non-public Schedule and Cancel overloads through
 * reflection, the way the workflow runtime would. Immediate work is scheduled on a helper thread
 * whose synchronization context is set first, because the service is built there and the result
 * shows whether the work ran inline, through Send or through Post. Delayed work is queued before
 * the service joins a started runtime, so the tests can check that nothing runs until then and
 * that due time decides the order. The last test checks which arguments are refused.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Workflow.Runtime;
using Quest.Toad.Common.Services;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The scheduler service, through the protected members the runtime calls.</summary>
    public class SchedulerTests
    {
        /// <summary>Records whether work came through Send or Post, and runs it.</summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            /// <summary>
            /// Each Send or Post appends its name here before running the work, so a test can
            /// assert both the route and the count.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public override void Send(SendOrPostCallback d, object state)
            {
                Calls.Add("Send");
                d(state);
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Calls.Add("Post");
                d(state);
            }
        }

        private static void Call(SynchronizationContextSchedulerService service, string name, params object[] args)
        {
            // A null argument is taken as a WaitCallback so the overload can still be found, e.g.
            // (null, id) looks up Schedule(WaitCallback, Guid).
            Type[] types = Array.ConvertAll(args, arg => arg == null ? typeof(WaitCallback) : arg.GetType());
            try
            {
                typeof(SynchronizationContextSchedulerService).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, types, null).Invoke(service, args);
            }
            catch (TargetInvocationException exc)
            {
                // Rethrowing the inner exception lets Assert.Throws see the ArgumentException
                // itself rather than the reflection wrapper.
                throw exc.InnerException;
            }
        }

        /// <summary>Builds the service on a new thread with the given context and schedules one piece of work there.</summary>
        private static string ScheduleOnThreadWith(SynchronizationContext context, bool bSynchronousDispatch)
        {
            string ran = null;
            Thread thread = new Thread(() =>
            {
                // The context must be installed before the constructor runs on this thread.
                SynchronizationContext.SetSynchronizationContext(context);
                SynchronizationContextSchedulerService service = new SynchronizationContextSchedulerService(bSynchronousDispatch);
                Thread caller = Thread.CurrentThread;
                // The callback notes whether it ran on the same thread that called Schedule.
                Call(service, "Schedule", (WaitCallback)(state => ran = Thread.CurrentThread == caller ? "ran on caller" : "ran on other"), Guid.NewGuid());
                // If the work was not run before Schedule returned, the result reads "not yet"
                // instead of staying null.
                ran = ran ?? "not yet";
            });
            thread.Start();
            thread.Join();
            return ran;
        }

        [Fact]
        public void ImmediateWorkRunsInlineWithoutAContextAndThroughSendOrPostWithOne()
        {
            RecordingContext sendContext = new RecordingContext();
            RecordingContext postContext = new RecordingContext();

            Assert.Equal("ran on caller", ScheduleOnThreadWith(null, true));
            Assert.NotNull(ScheduleOnThreadWith(sendContext, true));
            Assert.NotNull(ScheduleOnThreadWith(postContext, false));
            // Exactly one Send is expected for synchronous dispatch and exactly one Post for the
            // other.
            Assert.Equal(new[] { "Send" }, sendContext.Calls);
            Assert.Equal(new[] { "Post" }, postContext.Calls);
        }

        [Fact]
        public void DelayedWorkRunsInDueTimeOrderOnceStartedAndCancelledWorkDoesNot()
        {
            SynchronizationContextSchedulerService service = new SynchronizationContextSchedulerService();
            List<string> ran = new List<string>();
            CountdownEvent done = new CountdownEvent(3);
            // Each call uses a fresh instance id and timer id, and the callback records its name
            // under a lock and signals the countdown.
            Action<string, int> schedule = (name, ms) => Call(service, "Schedule", (WaitCallback)(state => { lock (ran) { ran.Add(name); } done.Signal(); }), Guid.NewGuid(), DateTime.UtcNow.AddMilliseconds(ms), Guid.NewGuid());
            schedule("third", 650);
            // A negative offset makes this item already due when it is queued.
            schedule("first", -100);
            schedule("second", 400);
            Guid cancelled = Guid.NewGuid();
            // Not counted in the countdown of three, since it should never run.
            Call(service, "Schedule", (WaitCallback)(state => ran.Add("cancelled")), Guid.NewGuid(), DateTime.UtcNow.AddMilliseconds(200), cancelled);
            Call(service, "Cancel", cancelled);
            Thread.Sleep(200);
            // Before the service is added to a running runtime, even the overdue item has not run.
            Assert.Empty(ran);

            WorkflowRuntime runtime = new WorkflowRuntime();
            runtime.AddService(service);
            runtime.StartRuntime();

            Assert.True(done.Wait(5000));
            // The extra wait gives the cancelled item, due at 200 ms, time to show up if it were
            // still queued.
            Thread.Sleep(300);
            // Order follows due time, not the order of the Schedule calls.
            Assert.Equal(new[] { "first", "second", "third" }, ran);
        }

        [Fact]
        public void EmptyIdsAndANullCallbackAreRefused()
        {
            SynchronizationContextSchedulerService service = new SynchronizationContextSchedulerService();
            WaitCallback callback = state => { };

            Assert.Throws<ArgumentNullException>(() => Call(service, "Schedule", null, Guid.NewGuid()));
            Assert.Throws<ArgumentException>(() => Call(service, "Schedule", callback, Guid.Empty));
            Assert.Throws<ArgumentException>(() => Call(service, "Schedule", callback, Guid.NewGuid(), DateTime.UtcNow, Guid.Empty));
            Assert.Throws<ArgumentException>(() => Call(service, "Cancel", Guid.Empty));
        }
    }
}
