/*
 * Stand-in for the workflow engine's rule conditions (System.Workflow.Activities.Rules): a
 * condition read by name from the "<type>.rules" resource of the activity that declares it, and
 * evaluated with only the CodeDom expression kinds that the project's .rules files use.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Xml.Linq;

namespace System.Workflow.Activities.Rules
{
    public class RuleConditionReference : ActivityCondition
    {
        public string ConditionName { get; set; }

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            for (Activity declaring = activity; declaring != null; declaring = declaring.Parent)
            {
                Type type = declaring.GetType();
                using (Stream stream = type.Assembly.GetManifestResourceStream(type.FullName + ".rules"))
                {
                    if (stream == null)
                    {
                        continue;
                    }

                    XElement condition = XDocument.Load(stream).Root.Descendants().FirstOrDefault(element => element.Name.LocalName == "RuleExpressionCondition" && (string)element.Attribute("Name") == ConditionName);
                    if (condition == null)
                    {
                        throw new InvalidOperationException(string.Format("Rules of '{0}' hold no condition '{1}'.", type.FullName, ConditionName));
                    }

                    return (bool)EvaluateExpression(Part(condition, "Expression").Elements().Single(), declaring);
                }
            }

            throw new InvalidOperationException(string.Format("No rules resource holds condition '{0}'.", ConditionName));
        }

        private static XElement Part(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(child => child.Name.LocalName == element.Name.LocalName + "." + name);
        }

        private static object EvaluateTarget(XElement element, object self)
        {
            return EvaluateExpression(Part(element, "TargetObject").Elements().Single(), self);
        }

        private static object EvaluateExpression(XElement expression, object self)
        {
            object target;
            switch (expression.Name.LocalName)
            {
                case "CodeThisReferenceExpression":
                    return self;
                case "CodePrimitiveExpression":
                    XElement value = Part(expression, "Value");
                    // The value is the element's text, so it comes back as a string whatever its
                    // declared type. Compared through object.Equals with a property value that is
                    // not a string, it is never equal, unlike the framework, which keeps the typed
                    // value.
                    return value == null ? null : value.Elements().Single().Value;
                case "CodePropertyReferenceExpression":
                    target = EvaluateTarget(expression, self);
                    return Members.Property(target.GetType(), (string)expression.Attribute("PropertyName")).GetValue(target, null);
                case "CodeFieldReferenceExpression":
                    target = EvaluateTarget(expression, self);
                    return Members.Field(target.GetType(), (string)expression.Attribute("FieldName")).GetValue(target);
                case "CodeIndexerExpression":
                    target = EvaluateTarget(expression, self);
                    object[] indices = Part(expression, "Indices").Elements().Select(index => EvaluateExpression(index, self)).ToArray();
                    return target.GetType().InvokeMember("Item", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, target, indices);
                case "CodeBinaryOperatorExpression":
                    bool equal = object.Equals(EvaluateExpression(Part(expression, "Left").Elements().Single(), self), EvaluateExpression(Part(expression, "Right").Elements().Single(), self));
                    switch ((string)expression.Attribute("Operator"))
                    {
                        case "ValueEquality":
                            return equal;
                        case "ValueInequality":
                            return !equal;
                    }

                    // Only equality and inequality are handled. The framework's evaluator also
                    // supports the other CodeBinaryOperatorType operators, such as comparisons and
                    // boolean And and Or.
                    throw new NotSupportedException(string.Format("Operator '{0}' is not supported.", expression.Attribute("Operator")));
            }

            throw new NotSupportedException(string.Format("Expression '{0}' is not supported.", expression.Name.LocalName));
        }
    }
}
