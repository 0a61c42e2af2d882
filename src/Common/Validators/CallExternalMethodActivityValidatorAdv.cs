/*
 * A validator for CallExternalMethodAdvActivity that runs the base CallExternalMethodActivity
 * validation and then removes some warnings. A warning is removed only when all of these hold: its
 * number is 298; its property name has exactly two dotted parts; the first part names one of the
 * activity's parameter bindings; that binding's Value is bound to another activity; and the second
 * part names a meta dependency property on that activity's type. Errors, other warnings and
 * results for disabled activities pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Quest.Toad.Common.Activities;

namespace Quest.Toad.Common.Validators
{
    public class CallExternalMethodActivityValidatorAdv : CallExternalMethodActivityValidator
    {
        public override ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            // Any object that is not a CallExternalMethodAdvActivity, including a plain
            // CallExternalMethodActivity, is rejected before base validation runs.
            if (!(obj is CallExternalMethodAdvActivity))
            {
                throw new ArgumentException(string.Format("Parameter must be of type: '{0}' or its inheritor", typeof(CallExternalMethodActivity).FullName), "obj");
            }

            // Base validation always runs; only its output is filtered afterwards.
            ValidationErrorCollection validationErrorCollection = base.Validate(manager, obj);
            CallExternalMethodAdvActivity callExternalMethodAdvActivity = (CallExternalMethodAdvActivity)obj;
            //Fix general Warning:  refs: ActivityValidator<CallExternalMethodActivity>.Validate(ValidationManager manager, Object obj)
            //Inlcusion translation parameters values
            if (callExternalMethodAdvActivity.Enabled)
            {

                {
                    // Created only when a warning qualifies. When none does, the base collection
                    // is returned as it came.
                    List<ValidationError> lstValidationErrorsInvalid = null;

                    string[] sPropertiesSplitted = null;
                    foreach (ValidationError validationError in validationErrorCollection)
                    {
                        // Only warnings with number 298, IsWarning set and a non-empty property
                        // name are examined.
                        if (validationError.ErrorNumber == 298 && validationError.IsWarning && !string.IsNullOrEmpty(validationError.PropertyName))
                        {
                            sPropertiesSplitted = validationError.PropertyName.Split('.');
                            // A name such as "a.b" splits into two parts and passes the length
                            // check; a name with one part or three parts is left alone.
                            if (sPropertiesSplitted.Length == 2 && callExternalMethodAdvActivity.ParameterBindings.Contains(sPropertiesSplitted[0]))
                            {
                                WorkflowParameterBinding workflowParameterBinding = callExternalMethodAdvActivity.ParameterBindings[sPropertiesSplitted[0]];
                                if (workflowParameterBinding.IsBindingSet(WorkflowParameterBinding.ValueProperty))
                                {
                                    ActivityBind activityBind = workflowParameterBinding.GetBinding(WorkflowParameterBinding.ValueProperty);
                                    // Resolves the activity the binding points at by the bind's
                                    // Name; when no activity has that name, the warning stays.
                                    Activity activity = callExternalMethodAdvActivity.GetActivityByName(activityBind.Name);
                                    DependencyProperty dependencyProperty = activity == null ? null : DependencyProperty.FromName(sPropertiesSplitted[1], activity.GetType());
                                    // Only a registered dependency property whose default metadata
                                    // marks it as a meta property qualifies; a null lookup keeps
                                    // the warning.
                                    if (dependencyProperty != null && dependencyProperty.DefaultMetadata != null && dependencyProperty.DefaultMetadata.IsMetaProperty)
                                    {
                                        if (lstValidationErrorsInvalid == null)
                                        {
                                            lstValidationErrorsInvalid = new List<ValidationError>();
                                        }
                                        lstValidationErrorsInvalid.Add(validationError);
                                    }
                                }
                            }
                        }
                    }

                    if (lstValidationErrorsInvalid != null)
                    {
                        // Builds a new collection without the collected warnings and keeps the
                        // rest in their original order.
                        validationErrorCollection = new ValidationErrorCollection(validationErrorCollection.Where(validationError => !lstValidationErrorsInvalid.Contains(validationError)));
                    }
                }
            }

            // Either the base collection unchanged or the filtered copy.
            return validationErrorCollection;
        }
    }
}
