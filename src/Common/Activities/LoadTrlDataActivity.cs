using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Quest.Toad.Common.Workflows;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common.Base;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Enums;
using Quest.Toad.TrlLoading.Interfaces;

using FastTable = Quest.FastData.FastTable;

namespace Quest.Toad.Common.Activities
{
   /// <summary>Activity that implements TRL loading.</summary>
   public class LoadTrlDataActivity: Activity
   {
      #region Private area

      /// <summary>Contains information about loaded TRL that is passed through the workflow queue to the activity.</summary>
      protected sealed class TrlLoadedEventArgs: EventArgs
      {
         public TrlLoadedEventArgs() {}

         /// <summary> Enum specifying which ID was used to identify the loading.</summary>
         public Enum LoadingId{get; set;}

         /// <summary>Trl loaded</summary>
         public ITrlUpdate Trl{get; set;}

         /// <summary>Loaded data</summary>
         public FastTable Data{get; set;}
      }

      /// <summary>Type containing invoking stuff.</summary>
      private sealed class InvokeHolder
      {
         /// <summary>Identifier of the workflow instance that runs for the running activity.</summary>
         public Guid WorkflowInstanceID{get; set;}

         /// <summary>Loading identifier.</summary>
         [EditorBrowsable(EditorBrowsableState.Never)]
         public Enum LoadingId{get; set;}

         /// <summary>Trl that loading process uses.</summary>
         public ITrlUpdate Trl{get; set;}

         /// <summary>Loading mode</summary>
         public EnumTrlLoadingModes LoadingMode{get; set;}

         public void OnTrl_Updated(object oUnused, EventArgs eventArgs)
         {
            if(WorkflowInstanceID == Guid.Empty)
            {
               return;
            }
            FastTable fastTable = LoadTrlDataActivity.GetFilledFastTable((ITrlData)Trl);
            if(fastTable == null || WorkflowInstanceID == Guid.Empty)
            {
               return;
            }

            try
            {
               Trl.Updated -= OnTrl_Updated;
               WorkflowRuntime workflowRuntime = WorkflowRuntimeManager.RuntimeManager.GetRuntime(((ITrl)Trl).Connection);
               WorkflowInstance workflowInstance = workflowRuntime.GetLoadedWorkflows().FirstOrDefault(workflowPar => workflowPar.InstanceId == WorkflowInstanceID);
               if(workflowInstance != null)
               {
                  workflowInstance.EnqueueItem(LoadingId.ToString(), new TrlLoadedEventArgs
                  {
                     LoadingId = LoadingId
                     ,Trl=Trl
                     ,Data=fastTable
                  }
                  ,null
                  ,null);
               }
            }
            finally
            {
               Trl = null;
               WorkflowInstanceID = Guid.Empty;
            }
         }
      }

      /// <summary>TRL loading mode attached property.</summary>
      public static readonly DependencyProperty LoadingModeProperty = DependencyProperty.RegisterAttached("LoadingMode", typeof(EnumTrlLoadingModes), typeof(LoadTrlDataActivity));
      #endregion //Private area

      #region Properties

      [Description("TRL loading mode")]
      [Category("General")]
      [DebuggerStepThrough]
      public static object GetLoadingMode(object oDependencyObject)
      {
         return ((DependencyObject)oDependencyObject).GetValue(LoadingModeProperty);
      }

      [Description("TRL loading mode")]
      [Category("General")]
      [DebuggerStepThrough]
      public static void SetLoadingMode(object oDependencyObject, object oValue)
      {
         ((DependencyObject)oDependencyObject).SetValue(LoadingModeProperty, oValue);
      }


      /// <summary>Identifier of loading data</summary>
      public static readonly DependencyProperty LoadingIdProperty = DependencyProperty.Register("LoadingId", typeof(string), typeof(LoadTrlDataActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Description("TRL loading identifier")]
      [Category("General")]
      [Browsable(true)]
      public string LoadingId
      {
         [DebuggerStepThrough]
         get
         {
            return (string)GetValue(LoadingIdProperty);
         }
         [DebuggerStepThrough]
         set
         {
            SetValue(LoadingIdProperty, value);
         }
      }


      /// <summary>Identifier of the object to be loaded. TrlLocation is language dependent string that is in sync with internal object that may provide the data needed to deserialize and create a TRL.</summary>
      public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(string), typeof(LoadTrlDataActivity));

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Description("TRL location")]
      [Category("General")]
      [Browsable(true)]
      public string Location
      {
         [DebuggerStepThrough]
         get
         {
            return (string)GetValue(LocationProperty);
         }
         [DebuggerStepThrough]
         set
         {
            SetValue(LocationProperty, value);
         }
      }


      /// <summary>Identifier of the ignore condition. The activity waits for loading when the condition is not set or evaluates to true.</summary>
      public static readonly DependencyProperty IgnoreConditionProperty = DependencyProperty.RegisterAttached("IgnoreCondition", typeof(ActivityCondition), typeof(LoadTrlDataActivity));

      [Description("Ignore Condition")]
      [Category("General")]
      [DebuggerStepThrough]
      public static object GetIgnoreCondition(object oDependencyObject)
      {
         return ((DependencyObject)oDependencyObject).GetValue(IgnoreConditionProperty);
      }

      [Description("Ignore Condition")]
      [Category("General")]
      [DebuggerStepThrough]
      public static void SetIgnoreCondition(object oDependencyObject, object oValue)
      {
         ((DependencyObject)oDependencyObject).SetValue(IgnoreConditionProperty, oValue);
      }


      /// <summary>TRL Loaded event identifier</summary>
      public static DependencyProperty TrlLoadedEvent = DependencyProperty.Register("TrlLoaded", typeof(EventHandler<TrlLoadedEventArgs>), typeof(LoadTrlDataActivity));

      [Category("General")]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Description("TrlLoaded")]
      protected event EventHandler<TrlLoadedEventArgs> TrlLoaded
      {
         [DebuggerStepThrough]
         add
         {
            AddHandler(TrlLoadedEvent, value);
         }
         [DebuggerStepThrough]
         remove
         {
            RemoveHandler(TrlLoadedEvent, value);
         }
      }


      #endregion


      /// <summary>Performs initialization of the activity. Creates the workflow queue named by the LoadingId property.</summary>
      /// <param name="provider">Service provider.</param>
      protected override void Initialize(IServiceProvider provider)
      {
         base.Initialize(provider);

         WorkflowQueuingService workflowQueuingService = (WorkflowQueuingService)provider.GetService(typeof(WorkflowQueuingService));
         workflowQueuingService.CreateWorkflowQueue(LoadingId, true);
      }

      protected override void Uninitialize(IServiceProvider provider)
      {
         base.Uninitialize(provider);
         WorkflowQueuingService workflowQueuingService = (WorkflowQueuingService)provider.GetService(typeof(WorkflowQueuingService));
         if(workflowQueuingService.Exists(LoadingId))
         {
            workflowQueuingService.DeleteWorkflowQueue(LoadingId);
         }
      }


      /// <summary>Please, refer to MSDN for explanation of the parameters.</summary>
      /// <param name="activityExecutionContext">Please, refer to MSDN for explanation of the parameters.</param>
      protected override ActivityExecutionStatus Execute(ActivityExecutionContext activityExecutionContext)
      {

         if(ExecutionStatus == ActivityExecutionStatus.Executing)
         {
            object ignCondition = GetIgnoreCondition(this);
            bool bCond = ignCondition == null ? true : ((ActivityCondition)ignCondition).Evaluate(this, activityExecutionContext);

            if(bCond)
            {
               WorkflowQueuingService workflowQueuingService = activityExecutionContext.GetService<WorkflowQueuingService>();
               WorkflowQueue workflowQueue = workflowQueuingService.GetWorkflowQueue(LoadingId);
               workflowQueue.QueueItemAvailable += OnQueueItemAvailable;
               return ActivityExecutionStatus.Executing;
            }
         }
         return ActivityExecutionStatus.Closed;
      }

      /// <summary>Handles "databag" arrival through workflow queue to this activity. The input message is either a pair of the Enum loading identifier and the TRL location, or information about the TRL that has been completely updated.</summary>
      /// <param name="activityExecutionContext">Service Interface for accessing activity execution context</param>
      /// <param name="workflowQueueName">Queue associated with the activity that is used to receive messages from the external world</param>
      protected virtual void OnQueueItemAvailable(ActivityExecutionContext activityExecutionContext, WorkflowQueue workflowQueueName)
      {
         object oData = workflowQueueName.Dequeue();
         KeyValuePair<Enum, string> kvp;
         if(oData is KeyValuePair<Enum, string>)
         {
            kvp = (KeyValuePair<Enum, string>)oData;
            CheckLoadingID(kvp.Key);
            Location = kvp.Value;
            OnExecute(activityExecutionContext, kvp.Key);
            return;
         }
         TrlLoadedEventArgs trlLoadedEventArgs = oData as TrlLoadedEventArgs;
         if(trlLoadedEventArgs != null)
         {
            OnTrl_Updated(trlLoadedEventArgs.Trl, trlLoadedEventArgs.LoadingId, trlLoadedEventArgs.Data);
            return;
         }
         throw new InvalidOperationException(string.Format("Unexpected workflow queue data: '{0}' in '{1}'", oData, workflowQueueName));
      }

      /// <summary>Retrieves appropriate ITrlUpdate implemented by the connection's scheme for the Location.</summary>
      /// <param name="activityExecutionContext">Please, refer to MSDN for explanation of the parameters.</param>
      /// <returns>ITrlUpdate implemented by the scheme.</returns>
      protected virtual ITrlUpdate GetTrl(ActivityExecutionContext activityExecutionContext)
      {
         IConnection connection = activityExecutionContext.GetService<IConnection>();

         ITrlScheme trlScheme = connection.Scheme;
         return trlScheme.ImplementTrl(Location, connection) as ITrlUpdate;
      }

      /// <summary>Run-time event - simple transponder for TRL loaded event.</summary>
      /// <param name="activityExecutionContext">Please, refer to MSDN for explanation of the parameters.</param>
      /// <param name="eventArgs">Contains information about TRL loaded.</param>
      protected virtual void OnTrlLoaded(ActivityExecutionContext activityExecutionContext, TrlLoadedEventArgs eventArgs)
      {
         BaseTrlUpdatedMonitorManager updatedMonitorManager = activityExecutionContext.GetService<BaseTrlUpdatedMonitorManager>();
         ITrlUpdatedMonitorService trlUpdatedMonitorService = updatedMonitorManager.Get(WorkflowInstanceId);
         if(trlUpdatedMonitorService != null)
         {
            trlUpdatedMonitorService.TrlUpdated(eventArgs.Trl, eventArgs.LoadingId, eventArgs.Data);
         }
         RaiseGenericEvent<TrlLoadedEventArgs>(TrlLoadedEvent, this, eventArgs);
      }

      /// <summary>Retrieves FastTable stored in the TRL.</summary>
      /// <param name="itrlData">TRL data implementing ITrlData interface that has FastTable as its data store.</param>
      /// <returns>Filled FastTable when Processing property of the TRL is false and the table has columns, null otherwise.</returns>
      private static FastTable GetFilledFastTable(ITrlData itrlData)
      {
         FastTable fastTable = (FastTable)itrlData.Data;
         if(((ITrlUpdate)itrlData).Processing || fastTable.Columns.Count <= 0 || fastTable.Rows.Count < 0)
         {
            fastTable = null;
         }

         return fastTable;
      }

      /// <summary>Queue item available handler</summary>
      /// <param name="sender">Sender of the event</param>
      /// <param name="e">Event information</param>
      private void OnQueueItemAvailable(object sender, QueueEventArgs e)
      {
         if(ExecutionStatus == ActivityExecutionStatus.Executing)
         {
            ActivityExecutionContext activityExecutionContext = (ActivityExecutionContext)sender;
            WorkflowQueuingService workflowQueuingService = activityExecutionContext.GetService<WorkflowQueuingService>();
            WorkflowQueue workflowQueue = workflowQueuingService.GetWorkflowQueue(LoadingId);
            OnQueueItemAvailable(activityExecutionContext, workflowQueue);
         }
      }

      /// <summary>Method that does the deed - causing to load and update TRL data.</summary>
      /// <param name="activityExecutionContext">Please, refer to MSDN for explanation of the parameters.</param>
      /// <param name="enumLoadingID">Loading identifier.</param>
      private void OnExecute(ActivityExecutionContext activityExecutionContext, Enum enumLoadingID)
      {
         ITrlUpdate trlUpdate = GetTrl(activityExecutionContext);
         if(trlUpdate == null)
         {
            return;
         }
         WorkflowQueuingService workflowQueuingService = activityExecutionContext.GetService<WorkflowQueuingService>();
         if(workflowQueuingService == null)
         {
            return;
         }

         EnumTrlLoadingModes enumTrlLoadingModes = (EnumTrlLoadingModes)GetLoadingMode(this);
         trlUpdate.BackgroundProcessing = EnumTrlLoadingModes.Background == enumTrlLoadingModes;

         InvokeHolder invokeHolder = new InvokeHolder
         {
            WorkflowInstanceID = WorkflowInstanceId
            ,LoadingId = enumLoadingID
            ,Trl = trlUpdate
            ,LoadingMode = enumTrlLoadingModes
         };
         if(invokeHolder.Trl.BackgroundProcessing)
         {
            invokeHolder.Trl.Updated += invokeHolder.OnTrl_Updated;
         }

         invokeHolder.OnTrl_Updated(null, EventArgs.Empty);
      }

      /// <summary>Checks whether loading ID is same as LoadingId property of the activity.</summary>
      /// <param name="enumLoadingID">Loading identifier</param>
      private void CheckLoadingID(Enum enumLoadingID)
      {
         if(enumLoadingID.ToString() != LoadingId)
         {
            throw new InvalidOperationException(string.Format("Property 'LoadingId' '{0}' of 'LoadTrlDataActivity' must be equal to enumerator loading action identifier: '{1}'", LoadingId, enumLoadingID.ToString()));
         }
      }

      /// <summary>TRL updated event handler that actually moved "TRL updated process to other context - securest way to act.</summary>
      /// <param name="itrlUpdate">TRL being updated.</param>
      /// <param name="enumValue">Identifier of the other context of data processing (of same data amount).</param>
      /// <param name="fastTable">Loaded data.</param>
      private void OnTrl_Updated(ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable)
      {
         Invoke(OnTrlLoaded, new TrlLoadedEventArgs
         {
            LoadingId = enumValue
            ,Trl = itrlUpdate
            ,Data = fastTable
         });
      }

      /// <summary>Handles event that happens only if this activity is being executed. Calls the OnTrlLoaded(activityExecContext, eventArgs) internal method of the activity and closes the activity.</summary>
      /// <param name="sender">Sender of the event.</param>
      /// <param name="e">Contains information about TRL loaded.</param>
      private void OnTrlLoaded(object sender, TrlLoadedEventArgs e)
      {
         ActivityExecutionContext activityExecutionContext = (ActivityExecutionContext)sender;
         if(ExecutionStatus == ActivityExecutionStatus.Executing)
         {
            OnTrlLoaded(activityExecutionContext, e);
         }
         activityExecutionContext.CloseActivity();
      }


      /// <summary>Default constructor.</summary>
      public LoadTrlDataActivity()
      {}
   }
}
