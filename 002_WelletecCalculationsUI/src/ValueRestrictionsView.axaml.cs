/*
 * Once an editor in this view has loaded, it tracks its own visibility, and each time it becomes
 * visible it takes focus and selects all its text.
 */
using System;
using Welletec.Avalonia.Controls;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Welletec.Calculations.UI
{
    public partial class ValueRestrictionsView : UserControl
    {
        public ValueRestrictionsView()
        {
            InitializeComponent();
        }

        private static void OnEditorVisibilityChanged(Control editor)
        {
            // The observable reports hiding as well as showing, so hidden editors are skipped.
            if (!editor.IsVisible)
                return;
            editor.Focus();
            if (editor is DoubleValueBox doubleEditor)
                doubleEditor.SelectAll();
            else if (editor is TextBox textEditor)
                textEditor.SelectAll();
        }

        private void OnEditorLoaded(object? sender,  RoutedEventArgs e)
        {
            if (sender is not Control editor)
                return;
            // Unsubscribe first so the editor subscribes only once even if Loaded fires again.
            editor.Loaded -= OnEditorLoaded;
            // GetObservable reports the current value on subscribing, so an editor that is already
            // visible is focused at once.
            _ = editor.GetObservable(IsVisibleProperty).Subscribe(_ => OnEditorVisibilityChanged(editor));
        }
    }
}
