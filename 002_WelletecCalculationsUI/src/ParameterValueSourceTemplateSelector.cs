/*
 * Chooses the editor template for a ParameterValueSourceViewModel from its Type. Guide, User,
 * Table and Expression map to the keys "guide", "user", "table" and "calculation", and the
 * template stored under that key builds the control. Templates is filled as markup content.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    class ParameterValueSourceTemplateSelector : IDataTemplate
    {
        [Content]
        public Dictionary<string, IDataTemplate> Templates { get; } = new Dictionary<string, IDataTemplate>();

        public Control Build(object? param)
        {
            if (param is not ParameterValueSourceViewModel viewModel)
                throw new ArgumentNullException(nameof(param));

            // Any other Type leaves the key empty; whenever no template is stored under the key,
            // Build returns null.
            var key = string.Empty;

            if (viewModel.Type == Welletec.Calculations.Web.ValueSourceType.Guide)
            {
                key = "guide";
            }
            else if (viewModel.Type == Welletec.Calculations.Web.ValueSourceType.User)
            {
                key = "user";
            }
            else if (viewModel.Type == Welletec.Calculations.Web.ValueSourceType.Table)
            {
                key = "table";
            }
            else if (viewModel.Type == Welletec.Calculations.Web.ValueSourceType.Expression)
            {
                // Expression sources use the "calculation" template, not one named after the enum
                // member.
                key = "calculation";
            }

            if (Templates.TryGetValue(key, out var template))
                return template.Build(param);

            return null!;
        }

        public bool Match(object? data)
        {
            return data is ParameterValueSourceViewModel;
        }
    }
}
