/*
 * Backs an expression-based parameter value source, reading and writing the unit id and formula
 * text directly on the wrapped ExpressionValueSourceDto. A cached display designation is kept
 * beside the unit id and is refreshed whenever the id actually changes. Two commands open a unit
 * picker and a formula editor. Both are enabled only while State is Normal. Any exception raised
 * while showing a dialog is reported through a message dialog posted to the UI thread.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Measurements;
using Welletec.Measurements.AUI;
using Avalonia;
using Avalonia.Threading;
using System;
using System.Threading.Tasks;

namespace Welletec.Calculations.UI
{
    internal class CalculableParameterValueSourceViewModel : ParameterValueSourceViewModel
    {
        private readonly RelayCommand _SelectMeasurementUnitCommand;
        private readonly RelayCommand _EditFormulaCommand;
        private string _MeasurementUnitDesignation;

        public CalculableParameterValueSourceViewModel(ExpressionValueSourceDto dataSource, ParameterViewModel owner, ExecutionContext executionContext)
            : base(dataSource, owner, executionContext)
        {
            // The designation is resolved once from the DTO here; afterwards only the
            // MeasurementsUnitId setter refreshes it.
            _MeasurementUnitDesignation = GetMeasurementUnitDesignation(dataSource.MeasurementsUnitId);
            _SelectMeasurementUnitCommand = CreateCommand(
                async param => await SelectMeasurementUnit(),
                param => State == ViewModelState.Normal
                );
            _EditFormulaCommand = CreateCommand(
                async param => await EditFormula(),
                param => State == ViewModelState.Normal
                );
        }

        public string MeasurementsUnitId
        {
            get => (DataSource as ExpressionValueSourceDto).MeasurementsUnitId;
            set
            {
                // A null value is stored as an empty string. When SetField returns false, the
                // method returns early and the designation lookup is skipped.
                if (!SetField<string>(val => (DataSource as ExpressionValueSourceDto).MeasurementsUnitId = val ?? string.Empty,
                    (DataSource as ExpressionValueSourceDto).MeasurementsUnitId, value)) return;
                // Uses the incoming value, not the stored one, so a null id still resolves to an
                // empty designation.
                MeasurementUnitDesignation = GetMeasurementUnitDesignation(value);
            }
        }

        public string MeasurementUnitDesignation
        {
            get => _MeasurementUnitDesignation;
            set => SetField<string>(val => _MeasurementUnitDesignation = val, _MeasurementUnitDesignation, value);
        }

        public string Formula
        {
            get => (DataSource as ExpressionValueSourceDto).Expression;
            set => SetField<string>(val => (DataSource as ExpressionValueSourceDto).Expression = val,
                (DataSource as ExpressionValueSourceDto).Expression, value);
        }

        public System.Windows.Input.ICommand SelectMeasurementUnitCommand => _SelectMeasurementUnitCommand;
        public System.Windows.Input.ICommand EditFormulaCommand => _EditFormulaCommand;

        private static string GetMeasurementUnitDesignation(string id)
        {
            // Every failure path yields an empty string rather than null: an empty id, an unloaded
            // directory, or an id FindUnit does not resolve.
            if (string.IsNullOrEmpty(id)) return string.Empty;
            if (UnitsDirectory.Instance.Natures.Count == 0) return string.Empty;
            return UnitsDirectory.Instance.FindUnit(id)?.Designation ?? string.Empty;
        }

        private async Task SelectMeasurementUnit()
        {
            // With no natures loaded there is nothing to pick from, so the picker is never opened.
            if (UnitsDirectory.Instance.Natures.Count == 0) return;

            var dlg = new Welletec.Measurements.AUI.MainWindow();
            try
            {
                // A false dialog result leaves the current unit unchanged.
                if (!await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow())) return;
                // The assignment is posted to the UI thread, so the setter, the designation
                // refresh and their change notifications all run there.
                Dispatcher.UIThread.Post(() => MeasurementsUnitId = dlg.SelectedUnitId);
            }
            catch (Exception ex)
            {
                Dispatcher.UIThread.Post(
                    async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex));
            }
        }

        private async Task EditFormula()
        {
            // The editor receives this view model itself, with the shared execution context. The
            // dialog's result is not used here.
            var dlg = new JavaScriptDialog(this, ExecutionContext);
            try
            {
                await dlg.ShowDialog<bool>(Application.Current.GetActiveWindow());
            }
            catch (Exception ex)
            {
                Dispatcher.UIThread.Post(
                    async () => await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex));
            }
        }
    }
}
