/*
 * Chooses a data template by ViewModelState value. Match accepts only states that have an entry in
 * Templates. Build passes the state to that entry's template and returns null when no entry
 * exists.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Metadata;
using Avalonia.Threading;
using System;
using System.Collections.Generic;

namespace Welletec.Calculations.UI
{
    internal class ViewModelStateTemplateSelector : IDataTemplate
    {
        [Content]
        public Dictionary<ViewModelState, IDataTemplate> Templates { get; init; } = new Dictionary<ViewModelState, IDataTemplate>();

        public Control Build(object param)
        {
            // Any argument that is not a ViewModelState, including null, raises
            // ArgumentNullException.
            if (param is not ViewModelState state) throw new ArgumentNullException(nameof(param));
            return Templates.TryGetValue(state, out var template) ? template.Build(param) : null;
        }

        public bool Match(object data)
        {
            return data is ViewModelState state && Templates.ContainsKey(state);
        }
    }
}
