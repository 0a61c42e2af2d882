/*
 * Runs one asynchronous TRL load as a workflow activity that waits on a named workflow queue:
 * LoadingId, or BaseLocation when UseBaseLocationAsQueueName is set. Execute subscribes to that
 * queue unless the attached IgnoreCondition evaluates false. The first queue item is a pair of
 * queue name and source, which OnExecute uses to start source preparation. When the source is
 * ready, OnObject_SourcesReady enqueues the source back into the same queue of the running
 * workflow instance. That second item raises TrlLoaded, may append a SqlObjectScriptActivity to
 * the script workflow, and closes the activity.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using Quest.Toad.Db;
using Quest.Toad.TrlLoading.Interfaces;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Conditions;
using Quest.Toad.TrlLoading.Enums;
using Quest.Toad.Common.Workflows;
using Quest.Compare.General.Sys;

namespace Quest.Toad.Common.Activities {
	/// <summary>
	/// Implements ITrlBased through BaseLocation, whose getter can fall back to the loaded object's
	/// own location.
	/// </summary>
	public class LoadSqlObjectActivity : Activity, ITrlBased {
		/// <summary>
		/// Argument for TrlLoaded event
		/// </summary>
		public sealed class ObjectLoadedEventArgs: EventArgs {
			/// <summary>
			/// OnObject_SourcesReady uses this connection to look up the workflow runtime that
			/// holds the instance to re-enqueue into.
			/// </summary>
			public IConnection Connection {
				get; set;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public EnumTrlLoadingModes LoadingMode {
				get; set;
			}

			/// <summary>
			/// OnObject_SourcesReady compares this against the runtime's loaded workflows, so an ID
			/// that matches none means the prepared source is never delivered.
			/// </summary>
			public Guid WorkflowInstanceID{ get; set; }
		}

		/// <summary>
		/// TRL loading mode
		/// </summary>
		public static readonly DependencyProperty LoadingModeProperty = System.Workflow.ComponentModel.DependencyProperty.RegisterAttached("LoadingMode", typeof(EnumTrlLoadingModes), typeof(LoadSqlObjectActivity));

		/// <summary>
		/// The stored value is cast to EnumTrlLoadingModes whenever event args are built, so it
		/// should hold that enum type.
		/// </summary>
		[Description("TRL loading mode")]
		[Category("General")]
		[DebuggerStepThrough]
		public static object GetLoadingMode(object oDependencyObject) {
			return ((DependencyObject)(oDependencyObject)).GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingModeProperty);
		}

		[Description("TRL loading mode")]
		[Category("General")]
		[DebuggerStepThrough]
		public static void SetLoadingMode(object oDependencyObject, object oValue) {
			((DependencyObject)(oDependencyObject)).SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingModeProperty, oValue);
		}

		/// <summary>
		/// Names three things: the queue created in Initialize when BaseLocation is not used, the
		/// key the first queue item must carry, and the child of the script workflow that receives
		/// generated script activities.
		/// </summary>
		[Description("TRL loading identifier")]
		[Category("General")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public String LoadingId {
			[DebuggerStepThrough]
			get {
				return ((string)(this.GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingIdProperty)));
			}
			[DebuggerStepThrough]
			set {
				this.SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingIdProperty, value);
			}
		}

		public static readonly DependencyProperty LoadingIdProperty = System.Workflow.ComponentModel.DependencyProperty.Register("LoadingId", typeof(String), typeof(Quest.Toad.Common.Activities.LoadSqlObjectActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));

		/// <summary>
		/// If set use BaseLocation as a queue name
		/// </summary>
		[Description("Use base TRL location as a queue name")]
		[Category("General")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Boolean UseBaseLocationAsQueueName {
			[DebuggerStepThrough]
			get {
				return ((Boolean)(this.GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.UseBaseLocationAsQueueNameProperty)));
			}
			[DebuggerStepThrough]
			set {
				this.SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.UseBaseLocationAsQueueNameProperty, value);
			}
		}

		/// <summary>
		/// Every queue lookup switches on this flag: Initialize, Uninitialize, Execute, the queue
		/// callback, CheckLoadingID and the re-enqueue. Changing it between Initialize and close
		/// would make them use different queue names.
		/// </summary>
		public static readonly DependencyProperty UseBaseLocationAsQueueNameProperty = System.Workflow.ComponentModel.DependencyProperty.Register("UseBaseLocationAsQueueName", typeof(Boolean), typeof(Quest.Toad.Common.Activities.LoadSqlObjectActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));

		/// <summary>
		/// Object to load TRL
		/// </summary>
		[Description("Loading object")]
		[Category("General")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Quest.Toad.Trl.ITrlSourceAsynchronous SqlObject {
			// The value of the first queue item is assigned here before preparation starts, and
			// BaseLocation falls back to it.
			[DebuggerStepThrough]
			get {
				return ((Quest.Toad.Trl.ITrlSourceAsynchronous)(this.GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.SqlObjectProperty)));
			}
			[DebuggerStepThrough]
			set {
				this.SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.SqlObjectProperty, value);
			}
		}

		/// <summary>
		/// Object to load TRL
		/// </summary>
		public static readonly DependencyProperty SqlObjectProperty = System.Workflow.ComponentModel.DependencyProperty.Register("SqlObject", typeof(Quest.Toad.Trl.ITrlSourceAsynchronous), typeof(Quest.Toad.Common.Activities.LoadSqlObjectActivity));

		[Description("Ignore Condition")]
		[Category("General")]
		[DebuggerStepThrough]
		public static object GetIgnoreCondition(object oDependencyObject) {
			return ((DependencyObject)(oDependencyObject)).GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.IgnoreConditionProperty);
		}

		[Description("Ignore Condition")]
		[Category("General")]
		[DebuggerStepThrough]
		public static void SetIgnoreCondition(object oDependencyObject, object oValue) {
			((DependencyObject)(oDependencyObject)).SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.IgnoreConditionProperty, oValue);
		}

		/// <summary>
		/// Registered as IgnoreLoadTrlDataCondition, but Execute reads it as ActivityCondition; a
		/// null value means the load always runs.
		/// </summary>
		public static readonly System.Workflow.ComponentModel.DependencyProperty IgnoreConditionProperty = System.Workflow.ComponentModel.DependencyProperty.RegisterAttached("IgnoreCondition", typeof(Quest.Toad.TrlLoading.Conditions.IgnoreLoadTrlDataCondition), typeof(Quest.Toad.Common.Activities.LoadSqlObjectActivity));

		/// <summary>
		/// <see cref="ScriptWorkflowProperty"/>
		/// </summary>
		[Browsable(true)]
		[Description("Scripting workflow to construct")]
		[Category("General")]
		[DebuggerStepThrough]
		public static object GetScriptWorkflow(object oDependencyObject) {
			return ((DependencyObject)(oDependencyObject)).GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.ScriptWorkflowProperty);
		}

		/// <summary>
		/// <see cref="ScriptWorkflowProperty"/>
		/// </summary>
		[DebuggerStepThrough]
		public static void SetScriptWorkflow(object oDependencyObject, object oValue) {
			((DependencyObject)(oDependencyObject)).SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.ScriptWorkflowProperty, oValue);
		}

		/// <summary>
		/// Scripting workflow to construct
		/// </summary>
		public static readonly DependencyProperty ScriptWorkflowProperty = System.Workflow.ComponentModel.DependencyProperty.RegisterAttached("ScriptWorkflow", typeof(System.Workflow.ComponentModel.CompositeActivity), typeof(Quest.Toad.Common.Activities.LoadSqlObjectActivity));

		/// <summary>
		/// Current loading parameters
		/// </summary>
		[Category("Internal")]
		[Description("Current object loading parameters")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDictionary LoadingParameters {
			[DebuggerStepThrough]
			get {
				return ((IDictionary)(this.GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingParametersProperty)));
			}
			[DebuggerStepThrough]
			set {
				this.SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.LoadingParametersProperty, value);
			}
		}

		/// <summary>
		/// <see cref="LoadingParameters"/>
		/// </summary>
		public static readonly DependencyProperty LoadingParametersProperty = System.Workflow.ComponentModel.DependencyProperty.Register("LoadingParameters", typeof(IDictionary), typeof(Quest.Toad.Common.Activities.LoadSqlObjectActivity));

		/// <summary>
		/// Every time some TRL of ISqlObject is loaded, this event is raised
		/// </summary>
		public static DependencyProperty TrlLoadedEvent = System.Workflow.ComponentModel.DependencyProperty.Register("TrlLoaded", typeof(System.EventHandler<ObjectLoadedEventArgs>), typeof(LoadSqlObjectActivity));

		/// <summary>
		/// Raised by OnObjectLoaded once for each prepared source it receives, before the activity
		/// closes; handlers are stored under TrlLoadedEvent.
		/// </summary>
		[Description("TrlLoaded")]
		[Category("General")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		protected event System.EventHandler<ObjectLoadedEventArgs> TrlLoaded {
			[DebuggerStepThrough]
			add {
				base.AddHandler(LoadSqlObjectActivity.TrlLoadedEvent, value);
			}
			[DebuggerStepThrough]
			remove {
				base.RemoveHandler(LoadSqlObjectActivity.TrlLoadedEvent, value);
			}
		}

		/// <summary>
		/// <see cref="BaseLocation"/>
		/// </summary>
		public static readonly DependencyProperty BaseLocationProperty = System.Workflow.ComponentModel.DependencyProperty.Register("BaseLocation", typeof(String), typeof(LoadSqlObjectActivity));

		[Description("Base TRL location")]
		[Category("General")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public String BaseLocation {
			[DebuggerStepThrough]
			get {
				// A value set explicitly takes precedence.
				var value = ((string)(this.GetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.BaseLocationProperty)));
				// Otherwise the location comes from SqlObject through an explicit cast to
				// ITrlBased, which throws InvalidCastException if SqlObject does not implement it;
				// null is returned when neither value is available.
				if(value == null && SqlObject != null)
					value = ((ITrlBased)SqlObject).BaseLocation;
				return value;
			}
			[DebuggerStepThrough]
			set {
				this.SetValue(Quest.Toad.Common.Activities.LoadSqlObjectActivity.BaseLocationProperty, value);
			}
		}
		
		/// <summary>
		/// Execute looks the queue up by name, so it must exist beforehand; the true argument makes
		/// it transactional. A BaseLocation queue is not created here.
		/// </summary>
		protected override void Initialize(IServiceProvider provider) {
			base.Initialize(provider);
			if(!this.UseBaseLocationAsQueueName) {
				WorkflowQueuingService queueingService = (WorkflowQueuingService)provider.GetService(typeof(WorkflowQueuingService));
				queueingService.CreateWorkflowQueue(this.LoadingId, true);
			}
		}

		/// <summary>
		/// The Exists check skips deletion when the LoadingId queue is already gone.
		/// </summary>
		protected override void Uninitialize(IServiceProvider provider) {
			base.Uninitialize(provider);
			if(!this.UseBaseLocationAsQueueName) {
				WorkflowQueuingService queueingService = (WorkflowQueuingService)provider.GetService(typeof(WorkflowQueuingService));
				if(queueingService.Exists(this.LoadingId)) {
					queueingService.DeleteWorkflowQueue(this.LoadingId);
				}
			}
		}

		protected override ActivityExecutionStatus Execute(ActivityExecutionContext activityExecutionContext) {
			// Only an activity in Executing status subscribes; any other status falls through and
			// reports Closed.
			if(this.ExecutionStatus == ActivityExecutionStatus.Executing) {
				var ignoreCondition = (ActivityCondition)LoadSqlObjectActivity.GetIgnoreCondition(this);
				// A missing condition means the load runs; otherwise it runs only when the
				// condition evaluates true, and false closes the activity at once without touching
				// the queue.
				if(ignoreCondition == null || ignoreCondition.Evaluate(this,activityExecutionContext)) {
					WorkflowQueuingService workflowQueuingService = activityExecutionContext.GetService<WorkflowQueuingService>();
					WorkflowQueue workflowQueue = workflowQueuingService.GetWorkflowQueue(this.UseBaseLocationAsQueueName ? BaseLocation : this.LoadingId);
					// Returning Executing keeps the activity open until OnObjectLoaded calls
					// CloseActivity after the second queue item.
					workflowQueue.QueueItemAvailable += this.OnQueueItemAvailable;
					return ActivityExecutionStatus.Executing;
				}
			}
			return ActivityExecutionStatus.Closed;
		}

		private void OnQueueItemAvailable(object sender, QueueEventArgs e) {
			// Items that arrive after the activity has left Executing are not dequeued and stay in
			// the queue.
			if(this.ExecutionStatus == ActivityExecutionStatus.Executing) {
				// The runtime passes the activity's execution context as sender; the queue is
				// found by the same name rule as in Execute.
				ActivityExecutionContext activityExecutionContext = (ActivityExecutionContext)sender;
				WorkflowQueuingService workflowQueuingService = activityExecutionContext.GetService<WorkflowQueuingService>();
				WorkflowQueue workflowQueue = workflowQueuingService.GetWorkflowQueue(this.UseBaseLocationAsQueueName ? BaseLocation : this.LoadingId);
				OnQueueItemAvailable(activityExecutionContext,workflowQueue);
			}
		}

		/// <summary>
		/// Each notification dequeues exactly one item, which is one of two accepted shapes.
		/// </summary>
		protected virtual void OnQueueItemAvailable(ActivityExecutionContext activityExecutionContext, WorkflowQueue workflowQueueName) {
			object oQueueData = workflowQueueName.Dequeue();
			// First phase: the key must equal the queue name, and the value becomes SqlObject and
			// starts preparation.
			if(oQueueData is KeyValuePair<string,ITrlSourceAsynchronous>) {
				var keyValuePair = (KeyValuePair<string,ITrlSourceAsynchronous>)oQueueData;
				// This check runs before SqlObject is replaced, so when BaseLocation is unset it
				// compares against the previous SqlObject's location, or null.
				CheckLoadingID(keyValuePair.Key);
				this.SqlObject = keyValuePair.Value;
				OnExecute(activityExecutionContext, keyValuePair.Key, keyValuePair.Value);
				return;
			}
			// Second phase: a bare source is the prepared object that OnObject_SourcesReady
			// re-enqueued.
			ITrlSourceAsynchronous itrlSourceAsynchronous = oQueueData as ITrlSourceAsynchronous;
			if(itrlSourceAsynchronous != null) {
				OnObject_Loaded(itrlSourceAsynchronous);
				return;
			}
			// Any other item, including null, fails both tests and ends up here.
			throw new InvalidOperationException(String.Format("Unexpected workflow queue data: '{0}' in '{1}'",oQueueData,workflowQueueName));
		}

		private void OnExecute(ActivityExecutionContext activityExecutionContext, string sLoadingId, ITrlSourceAsynchronous itrlSourceAsynchronous) {
			// Returning here does not close the activity, so it keeps waiting for another queue
			// item.
			if(itrlSourceAsynchronous == null) {
				return;
			}
			var workflowQueuingService = activityExecutionContext.GetService<WorkflowQueuingService>();
			if(workflowQueuingService == null) {
				return;
			}
			ObjectLoadedEventArgs objectLoadedEventArgs = null;
			// Built lazily so the args are created at most once, whichever branch needs them
			// first.
			Func<ObjectLoadedEventArgs> getObjectLoadedEventArgs = () => new ObjectLoadedEventArgs {
				Connection = activityExecutionContext.GetService<IConnection>(),
				WorkflowInstanceID = WorkflowInstanceId,
				LoadingMode = (EnumTrlLoadingModes)GetLoadingMode(this)
			};
			// The SourcesReady handler is attached before preparation starts so that a later
			// completion reaches OnObject_SourcesReady, which casts its args to
			// ObjectLoadedEventArgs.
			if(!itrlSourceAsynchronous.IsReady) {
				objectLoadedEventArgs = getObjectLoadedEventArgs();
				itrlSourceAsynchronous.SourcesReady += OnObject_SourcesReady;
				itrlSourceAsynchronous.StartSourcesPreparation(objectLoadedEventArgs);
			}
			// The source is ready now, either from the start or because preparation finished
			// synchronously. The handler is detached so delivery happens only once, and the source
			// is passed on directly. A source that is already ready skips preparation and gets its
			// args here.
			if(itrlSourceAsynchronous.IsReady) {
				itrlSourceAsynchronous.SourcesReady -= OnObject_SourcesReady;
				if(objectLoadedEventArgs == null)
					objectLoadedEventArgs = getObjectLoadedEventArgs();
				OnObject_SourcesReady(itrlSourceAsynchronous, objectLoadedEventArgs);
				return;
			}
		}

		/// <summary>
		/// Runs inside the handler that OnObject_Loaded schedules, and the caller closes the
		/// activity right after it returns. Overrides therefore should not close the activity
		/// themselves.
		/// </summary>
		protected virtual void OnObjectLoaded(ActivityExecutionContext activityExecutionContext, ITrlSourceAsynchronous itrlSourceAsynchronous) {
			this.RaiseGenericEvent(LoadSqlObjectActivity.TrlLoadedEvent, this, new ObjectLoadedEventArgs {
				Connection = activityExecutionContext.GetService<IConnection>(),
				WorkflowInstanceID = WorkflowInstanceId,
				LoadingMode = (EnumTrlLoadingModes)GetLoadingMode(this)
			});
			var scriptWorkflow = GetScriptWorkflow(this);
			// With a script workflow attached, its activity named LoadingId is cast to
			// CompositeActivity, and a SqlObjectScriptActivity for this source is appended to it.
			if (scriptWorkflow != null) {
				((CompositeActivity)((CompositeActivity)scriptWorkflow).GetActivityByName(this.LoadingId)).Activities.Add(new SqlObjectScriptActivity() {
					SqlObject = itrlSourceAsynchronous
				});
			}
		}

		/// <summary>
		/// Uses ordinal string equality; for example, a LoadingId of "Traces" accepts only the key
		/// "Traces".
		/// </summary>
		private void CheckLoadingID(string sSqlObjectTypeName) {
			if(UseBaseLocationAsQueueName) {
				if(sSqlObjectTypeName != this.BaseLocation) {
					throw new InvalidOperationException(String.Format("Property 'BaseLocation' '{0}' of 'LoadSqlObjectActivity' must be equal to queue name: '{1}'", this.BaseLocation, sSqlObjectTypeName));
				}
			} else {
				if(sSqlObjectTypeName != this.LoadingId) {
					throw new InvalidOperationException(String.Format("Property 'LoadingId' '{0}' of 'LoadSqlObjectActivity' must be equal to enumerator loading action identifier: '{1}'", this.LoadingId, sSqlObjectTypeName));
				}
			}
		}

		private void OnObject_Loaded(ITrlSourceAsynchronous itrlSourceAsynchronous) {
			// Activity.Invoke schedules the handler on this activity's execution context, which
			// arrives as sender; the source is carried in EventArgsAdv.Tag.
			this.Invoke<EventArgsAdv>(OnObjectLoaded, new EventArgsAdv(itrlSourceAsynchronous));
		}

		private void OnObjectLoaded(object sender, EventArgsAdv eventArgsAdv) {
			var activityExecutionContext = (ActivityExecutionContext)sender;
			OnObjectLoaded(activityExecutionContext, (ITrlSourceAsynchronous)eventArgsAdv.Tag);
			// Closing after the event and script steps ends the Executing state that Execute
			// returned.
			activityExecutionContext.CloseActivity();
		}

		/// <summary>
		/// Called either by the source's SourcesReady event or directly from OnExecute; it only
		/// enqueues and never closes the activity.
		/// </summary>
		private void OnObject_SourcesReady(object oSender, EventArgs objectLoadedEventArgs) {
			((ITrlSourceAsynchronous)oSender).SourcesReady -= OnObject_SourcesReady;
			var objectLoadedEventArgsReal = (ObjectLoadedEventArgs)objectLoadedEventArgs;
			// Finds the runtime for the connection in the args, then the loaded instance with the
			// recorded ID. If none matches, nothing is enqueued and the activity keeps waiting.
			var workflowRuntime = WorkflowRuntimeManager.RuntimeManager.GetRuntime(objectLoadedEventArgsReal.Connection);
			var workflowInstance = workflowRuntime.GetLoadedWorkflows().FirstOrDefault(workflowPar => workflowPar.InstanceId == objectLoadedEventArgsReal.WorkflowInstanceID);
			if(workflowInstance != null) {
				//pass object back to the workflow that is running now
				workflowInstance.EnqueueItem(UseBaseLocationAsQueueName ? BaseLocation : LoadingId, oSender, null, null);
			}
		}
	}
}
