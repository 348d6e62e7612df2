/*
 * Chooses a tree template for each CalculationsTreeItemViewModel: final items use the template
 * stored under "calc" and all others use "group". Both building the control and selecting child
 * items are handed to that template. Templates is filled as markup content.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Metadata;
using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    class CalculationTreeItemTemplateSelector : ITreeDataTemplate
    {
        [Content]
        public Dictionary<string, ITreeDataTemplate> Templates { get; } = new Dictionary<string, ITreeDataTemplate>();

        public Control Build(object? param)
        {
            // Any other object, null included, throws here.
            if (param is not CalculationsTreeItemViewModel viewModel)
                throw new ArgumentNullException(nameof(param));
            // Dummy items get no control, and ItemsSelector gives them no children either.
            if (viewModel.IsDummy)
                return null!;
            var key = viewModel.IsFinal ? "calc" : "group";
            if (Templates.TryGetValue(key, out var template))
                return template.Build(param);

            // A key missing from Templates also yields null rather than an error.
            return null!;
        }

        public InstancedBinding? ItemsSelector(object? item)
        {
            if (item is not CalculationsTreeItemViewModel viewModel)
                return null;

            if (viewModel.IsDummy)
                return null;

            var key = viewModel.IsFinal ? "calc" : "group";

            if (Templates.TryGetValue(key, out var template))
                return template.ItemsSelector(item);

            return null;
        }

        public bool Match(object? data)
        {
            return data is CalculationsTreeItemViewModel;
        }
    }
}
