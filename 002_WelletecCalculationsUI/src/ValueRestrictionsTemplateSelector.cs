/*
 * Chooses the template that edits a value-restriction view model from both its concrete class
 * (double, string or boolean restrictions) and its AllowableValuesType. Each pair maps to a string
 * key, and the template stored under that key in Templates, filled as markup content, builds the
 * control. Match accepts any ViewModelBase, so this selector claims every view model it is offered
 * and returns null where no key fits.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    class ValueRestrictionsTemplateSelector : IDataTemplate
    {
        [Content]
        public Dictionary<string, IDataTemplate> Templates { get; } = new Dictionary<string, IDataTemplate>();

        public Control Build(object? param)
        {
            if (param is not ViewModelBase viewModel)
                throw new ArgumentNullException(nameof(param));

            var key = string.Empty;

            // Doubles support Single, Range and List; a double list shares the "list" key with a
            // string list, so one template serves both.
            if (viewModel is DoubleValueRestrictionsViewModel doubleRestrictions)
            {
                if (doubleRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.Single)
                {
                    key = "doublesingle";
                }
                else if (doubleRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.Range)
                {
                    key = "doublerange";
                }
                else if (doubleRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.List)
                {
                    key = "list";
                }
            }
            else if (viewModel is StringValueRestrictionsViewModel stringRestrictions)
            {
                if (stringRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.Single)
                {
                    key = "stringsingle";
                }
                else if (stringRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.List)
                {
                    key = "list";
                }
            }
            else if (viewModel is BooleanValueRestrictionsViewModel booleanRestrictions)
            {
                if (booleanRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.Single)
                {
                    key = "boolsingle";
                }
                else if (booleanRestrictions.Type == Welletec.Calculations.Web.AllowableValuesType.List)
                {
                    // Boolean lists get their own "boollist" template, unlike doubles and strings,
                    // and neither strings nor booleans have a Range case.
                    key = "boollist";
                }
            }

            if (Templates.TryGetValue(key, out var template))
                return template.Build(param);

            return null!;
        }

        public bool Match(object? data)
        {
            return data is ViewModelBase;
        }
    }
}
