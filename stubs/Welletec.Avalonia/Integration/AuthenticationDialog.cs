// Stand-in for the maker's sign-in dialog (Welletec.Common.Web.Integration.AUI.AuthenticationDialog): asks for a login
// and a password and signs in through the AuthenticationManager; closes with true once signed in, false on cancel.
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Welletec.Avalonia.Controls;
using Welletec.Extensions;

namespace Welletec.Common.Web.Integration.AUI;

/// <summary>Диалог входа на общий сервер.</summary>
public class AuthenticationDialog : CustomDialog
{
	private readonly AuthenticationManager _AuthenticationManager;

	private readonly TextBox _LoginBox = new() { MaxLength = 100 };

	private readonly TextBox _PasswordBox = new() { MaxLength = 100, PasswordChar = '●', RevealPassword = false };

	private readonly TextBlock _ErrorBlock = new() { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, IsVisible = false };

	private readonly CancellationTokenSource _Cancellation = new();

	private bool _IsSigningIn;

	public AuthenticationDialog(AuthenticationManager authenticationManager)
	{
		_AuthenticationManager = authenticationManager ?? throw new ArgumentNullException(nameof(authenticationManager));

		Title = "Вход";
		Width = 400;
		CanResize = false;
		CanMaximize = false;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;
		Buttons = CustomDialogButtons.OkCancel;

		SetValueRequired(_LoginBox, true);
		SetValueRequired(_PasswordBox, true);

		var fields = new StackPanel { Spacing = 8 };
		Grid.SetIsSharedSizeScope(fields, true);
		fields.Children.Add(new TextBlock { Text = authenticationManager.CommonServerAddress?.ToString(), Opacity = 0.7 });
		fields.Children.Add(new HeaderedFooteredContentControl { Header = "Имя пользователя", Content = _LoginBox });
		fields.Children.Add(new HeaderedFooteredContentControl { Header = "Пароль", Content = _PasswordBox });
		fields.Children.Add(_ErrorBlock);
		Content = fields;

		Opened += (_, _) => _LoginBox.Focus();
		Closed += (_, _) => _Cancellation.Cancel();
	}

	protected override bool OnOk()
	{
		if (!_IsSigningIn)
			_ = SignInAsync();

		return false;
	}

	private async Task SignInAsync()
	{
		_IsSigningIn = true;
		_LoginBox.IsEnabled = _PasswordBox.IsEnabled = false;
		_ErrorBlock.IsVisible = false;
		try
		{
			if (await _AuthenticationManager.SignInAsync(_LoginBox.Text!.Trim(), _PasswordBox.Text!, _Cancellation.Token))
			{
				Close(true);
				return;
			}

			ShowError("Неверное имя пользователя или пароль.");
		}
		catch (OperationCanceledException) when (_Cancellation.IsCancellationRequested)
		{
		}
		catch (Exception ex)
		{
			ShowError(ex.GetMessage());
		}
		finally
		{
			_IsSigningIn = false;
			_LoginBox.IsEnabled = _PasswordBox.IsEnabled = true;
		}
	}

	private void ShowError(string message)
	{
		_ErrorBlock.Text = message;
		_ErrorBlock.IsVisible = true;
		_PasswordBox.Focus();
		_PasswordBox.SelectAll();
	}
}
