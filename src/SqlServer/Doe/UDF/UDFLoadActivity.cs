/*
 * Loads a user-defined function's metadata by running child load steps in a fixed order:
 * properties first, then a GetInitialData call to the data provider service, then parameters, then
 * a parallel block. In that block, one branch calls GetInitialData for the returned-table-columns
 * id. Only when the rule condition conditionIsTabledUDF holds does it then load those columns and
 * their extended properties. The other branch loads the parameters' extended properties. Every
 * load step binds LoadingMode and IgnoreCondition to this activity, so values set here reach all
 * of them.
 */
#pragma warning disable 1591

namespace Quest.Toad.SqlServer.Doe.UDF
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using System.Workflow.ComponentModel.Serialization;
    using System.Workflow.Runtime;
    using System.Workflow.Activities.Rules;


    /// <summary>
    /// 	Activity to load udf TRLs
    /// </summary> 
    /// <history>
    /// 	09/06/2010 Created
    /// </history>
    public class UDFLoadActivity : SequenceActivity
    {
        #region Private Fields

        /// <summary>
        /// Child steps are created and wired only in InitializeComponent; bindings find them by
        /// their Name strings, not by these field names.
        /// </summary>
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActExtProp_ReturnedTableColumns;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActReturnedTableColumns;
        private IfElseBranchActivity ifElseBranchActIsTabledUDF;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActExtProp_Parameters;
        private IfElseActivity ifElseActIsTabledUDF;
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActPrepareReturnedValue;
        private SequenceActivity sequenceActExtProp_Parameters;
        private SequenceActivity sequenceActReturnedTableColumns;
        private ParallelActivity parallelActWithReturnedTableColumns;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActParameters;
        private Quest.Toad.Common.Activities.CallExternalMethodAdvActivity callExternalActPrepareProperties;
        private Quest.Toad.Common.Activities.LoadTrlDataActivity loadTrlDataActProperties;

        #endregion

        #region Constructor

        public UDFLoadActivity()
        {
            // Builds the whole child tree and ends by setting CanModifyActivities to false, so
            // later Activities.Add calls on this instance are refused.
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// TRL loading mode
        /// </summary>
        [System.ComponentModel.Description("TRL loading mode")]
        [System.ComponentModel.Category("General")]
        public Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes LoadingMode
        {
            get
            {
                // The value sits in a dependency property of LoadTrlDataActivity set on this
                // instance; each child reads it through a binding to the LoadingMode path of
                // udfLoadActivity.
                return (Quest.Toad.TrlLoading.Enums.EnumTrlLoadingModes)Quest.Toad.Common.Activities.LoadTrlDataActivity.GetLoadingMode(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadTrlDataActivity.SetLoadingMode(this, value);
            }
        }


        /// <summary>
        /// Ignore Condition
        /// </summary>
        [System.ComponentModel.Description("Ignore Condition")]
        [System.ComponentModel.Category("General")]
        public System.Workflow.ComponentModel.ActivityCondition IgnoreCondition
        {
            get
            {
                return (System.Workflow.ComponentModel.ActivityCondition)Quest.Toad.Common.Activities.LoadTrlDataActivity.GetIgnoreCondition(this);
            }
            set
            {
                Quest.Toad.Common.Activities.LoadTrlDataActivity.SetIgnoreCondition(this, value);
            }
        }


        /// <summary>
        /// Obsolete workflow completed event synchronization object
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        [System.ComponentModel.Description("Obsolete workflow completed event synchronization object")]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Category("Internal")]
        public System.Threading.AutoResetEvent WorkflowCompleted
        {
            get
            {
                // Kept through TrlLoadingWaiter's static accessors on this instance; the
                // attributes hide it from the designer and from serialization.
                return (System.Threading.AutoResetEvent)Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.GetWorkflowCompleted(this);
            }
            set
            {
                Quest.Toad.TrlLoading.Utils.TrlLoadingWaiter.SetWorkflowCompleted(this, value);
            }
        }

         
        #endregion

        #region Designer Code

        /// <summary>
        /// Every binding names udfLoadActivity, the Name set at the end, so renaming either breaks
        /// them. Each GetInitialData call binds sEnumValueName to a load step's LoadingId. The
        /// provider therefore receives UdfProperties after the properties step, and
        /// UdfTableParamColumns before the tabled-function check.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            ActivityBind activitybind1 = new ActivityBind();
            ActivityBind activitybind2 = new ActivityBind();
            ActivityBind activitybind3 = new ActivityBind();
            ActivityBind activitybind4 = new ActivityBind();
            RuleConditionReference ruleconditionreference1 = new RuleConditionReference();
            ActivityBind activitybind5 = new ActivityBind();
            ActivityBind activitybind6 = new ActivityBind();
            ActivityBind activitybind7 = new ActivityBind();
            WorkflowParameterBinding workflowparameterbinding1 = new WorkflowParameterBinding();
            ActivityBind activitybind8 = new ActivityBind();
            ActivityBind activitybind9 = new ActivityBind();
            ActivityBind activitybind10 = new ActivityBind();
            WorkflowParameterBinding workflowparameterbinding2 = new WorkflowParameterBinding();
            ActivityBind activitybind11 = new ActivityBind();
            ActivityBind activitybind12 = new ActivityBind();
            this.loadTrlDataActExtProp_ReturnedTableColumns = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.loadTrlDataActReturnedTableColumns = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.ifElseBranchActIsTabledUDF = new IfElseBranchActivity();
            this.loadTrlDataActExtProp_Parameters = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.ifElseActIsTabledUDF = new IfElseActivity();
            this.callExternalActPrepareReturnedValue = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.sequenceActExtProp_Parameters = new SequenceActivity();
            this.sequenceActReturnedTableColumns = new SequenceActivity();
            this.parallelActWithReturnedTableColumns = new ParallelActivity();
            this.loadTrlDataActParameters = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            this.callExternalActPrepareProperties = new Quest.Toad.Common.Activities.CallExternalMethodAdvActivity();
            this.loadTrlDataActProperties = new Quest.Toad.Common.Activities.LoadTrlDataActivity();
            // 
            // loadTrlDataActExtProp_ReturnedTableColumns
            // 
            activitybind1.Name = "udfLoadActivity";
            activitybind1.Path = "LoadingMode";
            activitybind2.Name = "udfLoadActivity";
            activitybind2.Path = "IgnoreCondition";
            this.loadTrlDataActExtProp_ReturnedTableColumns.LoadingId = "ExtendedPropertiesList_Columns";
            this.loadTrlDataActExtProp_ReturnedTableColumns.Location = null;
            this.loadTrlDataActExtProp_ReturnedTableColumns.Name = "loadTrlDataActExtProp_ReturnedTableColumns";
            this.loadTrlDataActExtProp_ReturnedTableColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind1);
            this.loadTrlDataActExtProp_ReturnedTableColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind2);
            // 
            // loadTrlDataActReturnedTableColumns
            // 
            activitybind3.Name = "udfLoadActivity";
            activitybind3.Path = "LoadingMode";
            activitybind4.Name = "udfLoadActivity";
            activitybind4.Path = "IgnoreCondition";
            this.loadTrlDataActReturnedTableColumns.LoadingId = "UdfTableParamColumns";
            this.loadTrlDataActReturnedTableColumns.Location = null;
            this.loadTrlDataActReturnedTableColumns.Name = "loadTrlDataActReturnedTableColumns";
            this.loadTrlDataActReturnedTableColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind3);
            this.loadTrlDataActReturnedTableColumns.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind4);
            // 
            // ifElseBranchActIsTabledUDF
            // 
            this.ifElseBranchActIsTabledUDF.Activities.Add(this.loadTrlDataActReturnedTableColumns);
            this.ifElseBranchActIsTabledUDF.Activities.Add(this.loadTrlDataActExtProp_ReturnedTableColumns);
            ruleconditionreference1.ConditionName = "conditionIsTabledUDF";
            this.ifElseBranchActIsTabledUDF.Condition = ruleconditionreference1;
            this.ifElseBranchActIsTabledUDF.Name = "ifElseBranchActIsTabledUDF";
            // 
            // loadTrlDataActExtProp_Parameters
            // 
            activitybind5.Name = "udfLoadActivity";
            activitybind5.Path = "LoadingMode";
            activitybind6.Name = "udfLoadActivity";
            activitybind6.Path = "IgnoreCondition";
            this.loadTrlDataActExtProp_Parameters.LoadingId = "ExtendedPropertiesList_Parameters";
            this.loadTrlDataActExtProp_Parameters.Location = null;
            this.loadTrlDataActExtProp_Parameters.Name = "loadTrlDataActExtProp_Parameters";
            this.loadTrlDataActExtProp_Parameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind5);
            this.loadTrlDataActExtProp_Parameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind6);
            // 
            // ifElseActIsTabledUDF
            // 
            this.ifElseActIsTabledUDF.Activities.Add(this.ifElseBranchActIsTabledUDF);
            this.ifElseActIsTabledUDF.Description = "It is UDF with table returned value";
            this.ifElseActIsTabledUDF.Name = "ifElseActIsTabledUDF";
            // 
            // callExternalActPrepareReturnedValue
            // 
            this.callExternalActPrepareReturnedValue.Description = "Defines is returned value table";
            this.callExternalActPrepareReturnedValue.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActPrepareReturnedValue.MethodName = "GetInitialData";
            this.callExternalActPrepareReturnedValue.Name = "callExternalActPrepareReturnedValue";
            activitybind7.Name = "loadTrlDataActReturnedTableColumns";
            activitybind7.Path = "LoadingId";
            workflowparameterbinding1.ParameterName = "sEnumValueName";
            workflowparameterbinding1.SetBinding(WorkflowParameterBinding.ValueProperty, activitybind7);
            this.callExternalActPrepareReturnedValue.ParameterBindings.Add(workflowparameterbinding1);
            // 
            // sequenceActExtProp_Parameters
            // 
            this.sequenceActExtProp_Parameters.Activities.Add(this.loadTrlDataActExtProp_Parameters);
            this.sequenceActExtProp_Parameters.Description = "Parameters extended properties loading";
            this.sequenceActExtProp_Parameters.Name = "sequenceActExtProp_Parameters";
            // 
            // sequenceActReturnedTableColumns
            // 
            this.sequenceActReturnedTableColumns.Activities.Add(this.callExternalActPrepareReturnedValue);
            this.sequenceActReturnedTableColumns.Activities.Add(this.ifElseActIsTabledUDF);
            this.sequenceActReturnedTableColumns.Description = "Returned table columns loading";
            this.sequenceActReturnedTableColumns.Name = "sequenceActReturnedTableColumns";
            // 
            // parallelActWithReturnedTableColumns
            // 
            this.parallelActWithReturnedTableColumns.Activities.Add(this.sequenceActReturnedTableColumns);
            this.parallelActWithReturnedTableColumns.Activities.Add(this.sequenceActExtProp_Parameters);
            this.parallelActWithReturnedTableColumns.Description = "TRLs are loding parally with returned table columns";
            this.parallelActWithReturnedTableColumns.Name = "parallelActWithReturnedTableColumns";
            // 
            // loadTrlDataActParameters
            // 
            activitybind8.Name = "udfLoadActivity";
            activitybind8.Path = "LoadingMode";
            activitybind9.Name = "udfLoadActivity";
            activitybind9.Path = "IgnoreCondition";
            this.loadTrlDataActParameters.LoadingId = "UdfParameters";
            this.loadTrlDataActParameters.Location = null;
            this.loadTrlDataActParameters.Name = "loadTrlDataActParameters";
            this.loadTrlDataActParameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind8);
            this.loadTrlDataActParameters.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind9);
            // 
            // callExternalActPrepareProperties
            // 
            this.callExternalActPrepareProperties.Description = "Signal to process properties";
            this.callExternalActPrepareProperties.InterfaceType = typeof(Quest.Toad.TrlLoading.Interfaces.ITrlLoadingDataProvierService);
            this.callExternalActPrepareProperties.MethodName = "GetInitialData";
            this.callExternalActPrepareProperties.Name = "callExternalActPrepareProperties";
            activitybind10.Name = "loadTrlDataActProperties";
            activitybind10.Path = "LoadingId";
            workflowparameterbinding2.ParameterName = "sEnumValueName";
            workflowparameterbinding2.SetBinding(WorkflowParameterBinding.ValueProperty, activitybind10);
            this.callExternalActPrepareProperties.ParameterBindings.Add(workflowparameterbinding2);
            // 
            // loadTrlDataActProperties
            // 
            activitybind11.Name = "udfLoadActivity";
            activitybind11.Path = "LoadingMode";
            activitybind12.Name = "udfLoadActivity";
            activitybind12.Path = "IgnoreCondition";
            this.loadTrlDataActProperties.LoadingId = "UdfProperties";
            this.loadTrlDataActProperties.Location = null;
            this.loadTrlDataActProperties.Name = "loadTrlDataActProperties";
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.LoadingModeProperty, activitybind11);
            this.loadTrlDataActProperties.SetBinding(Quest.Toad.Common.Activities.LoadTrlDataActivity.IgnoreConditionProperty, activitybind12);
            // 
            // udfLoadActivity
            // 
            this.Activities.Add(this.loadTrlDataActProperties);
            this.Activities.Add(this.callExternalActPrepareProperties);
            this.Activities.Add(this.loadTrlDataActParameters);
            this.Activities.Add(this.parallelActWithReturnedTableColumns);
            this.Name = "udfLoadActivity";
            this.CanModifyActivities = false;
        }

        #endregion
    }
}

#pragma warning restore 1591
