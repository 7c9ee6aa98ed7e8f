/*
 * Validates a whole binding group whose single item is a ProjectSettings. It runs that object's
 * shape checks and then refreshes every binding so the view shows the latest messages.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.ViewModel.Validation
{
    /// <summary>
    /// Data shape specific validation rule.
    /// </summary>
    public class DataShapeValidationRule : ValidationRule
    {
        public DataShapeValidationRule() { }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // value is binding group
                var bindingGroup = value as BindingGroup;
                // The rule is meant for item-level validation, where the value is the binding
                // group and not a single field.
                if (bindingGroup == null) return new ValidationResult(false, "This rule is only valid for binding groups");

                // data item
                if (bindingGroup.Items.Count != 1) return new ValidationResult(false, "Data context is not set");
                var projectSettings = bindingGroup.Items[0] as ProjectSettings;
                if (projectSettings == null) return new ValidationResult(false, "Can validate only project settings");
                // When this call returns, the rule reports success. Problems are expected to
                // surface through the refreshed bindings, while any exception becomes an invalid
                // result carrying its message.
                projectSettings.ValidateShapeParameters();
                foreach (var binding in bindingGroup.BindingExpressions)
                {// update error messages on interface elements
                    // UpdateTarget re-reads each bound source property so the error text on the
                    // form matches the newly validated settings.
                    binding.UpdateTarget();
                }
                return ValidationResult.ValidResult;
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, "Unexpected error: " + ex.Message);
            }
        }
    }
}
