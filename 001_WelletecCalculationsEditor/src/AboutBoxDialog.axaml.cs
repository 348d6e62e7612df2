using Welletec.Avalonia.Controls;
using System.Diagnostics;
using System.Reflection;

namespace Welletec.Calculations.Editor;

/// <summary>
/// Диалоговое окно "О программе..."
/// </summary>
internal partial class AboutBoxDialog : CustomDialog
{
    #region Конструкторы

    /// <summary>
    /// Создает диалоговое окно "О программе..."
    /// </summary>
    public AboutBoxDialog()
    {
        InitializeComponent();

        // Устанавливаем номер версии и номер сборки.
        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        _VersionNumber.Text = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}";
        if (fileVersionInfo.FileBuildPart > 0)
            _VersionNumber.Text = $"{_VersionNumber.Text} SP{fileVersionInfo.FileBuildPart}";
        _BuildNumber.Text = fileVersionInfo.FilePrivatePart.ToString();
    }

    #endregion
}
