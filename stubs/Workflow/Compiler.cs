/*
 * Stand-in for the workflow engine's validation and type services
 * (System.Workflow.ComponentModel.Compiler) and its markup attribute
 * (System.Workflow.ComponentModel.Serialization). Only what src/ calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace System.Workflow.ComponentModel.Compiler
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ActivityValidatorAttribute : Attribute
    {
        public ActivityValidatorAttribute(Type validatorType)
        {
            ValidatorType = validatorType;
        }

        public Type ValidatorType { get; private set; }
    }

    public class ActivityValidator
    {
        public virtual ValidationErrorCollection Validate(ValidationManager manager, object obj)
        {
            // Returns an empty collection, so a validator that does not override this reports
            // nothing. The framework's ActivityValidator also checks the activity itself, such as
            // its name.
            return new ValidationErrorCollection();
        }
    }

    public class ValidationManager
    {
        public ValidationManager(IServiceProvider serviceProvider)
        {
        }
    }

    public class ValidationError
    {
        public ValidationError(string errorText, int errorNumber)
            : this(errorText, errorNumber, false)
        {
        }

        public ValidationError(string errorText, int errorNumber, bool isWarning)
            : this(errorText, errorNumber, isWarning, null)
        {
        }

        public ValidationError(string errorText, int errorNumber, bool isWarning, string propertyName)
        {
            ErrorText = errorText;
            ErrorNumber = errorNumber;
            IsWarning = isWarning;
            PropertyName = propertyName;
        }

        public string ErrorText { get; private set; }

        public int ErrorNumber { get; private set; }

        public bool IsWarning { get; private set; }

        public string PropertyName { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", IsWarning ? "warning" : "error", ErrorNumber, ErrorText);
        }
    }

    public sealed class ValidationErrorCollection : Collection<ValidationError>
    {
        public ValidationErrorCollection()
        {
        }

        public ValidationErrorCollection(IEnumerable<ValidationError> value)
            : base(value.ToList())
        {
        }

        public bool HasErrors
        {
            get { return this.Any(error => !error.IsWarning); }
        }
    }

    public sealed class TypeProvider
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();

        public TypeProvider(IServiceProvider serviceProvider)
        {
        }

        public void AddAssembly(Assembly assembly)
        {
            // The assembly is only stored. Unlike the framework's TypeProvider, nothing here
            // resolves types from it.
            assemblies.Add(assembly);
        }
    }
}

namespace System.Workflow.ComponentModel.Serialization
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WorkflowMarkupSourceAttribute : Attribute
    {
        public WorkflowMarkupSourceAttribute(string fileName, string md5Digest)
        {
        }
    }
}
