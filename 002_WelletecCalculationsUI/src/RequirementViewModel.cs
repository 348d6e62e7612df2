/*
 * Edits a requirement DTO: Name and Value write straight into it, Name is checked as required, and
 * SaveAsync creates the requirement when its Id is empty or updates it otherwise. A property
 * definition is picked through an external integrator page. The command registers two endpoints on
 * the local host under a per-instance GUID, then opens the Calculations web server's integrator
 * URL, passing that GUID and the local port. The page reads the action context from the first
 * endpoint and posts its result to the second. That handler removes both endpoints and copies the
 * chosen definition's name into Name on the UI thread.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace Welletec.Calculations.UI;

internal class RequirementViewModel : StatefulViewModelBase
{
    private readonly Welletec.Calculations.Web.DataModels.RequirementDto _DataSource;
    private readonly ExecutionContext _ExecutionContext;
    private readonly Avalonia.RelayCommand _SelectPropertyDefinitionCommand;
    private readonly Serilog.ILogger _Logger = Serilog.Log.ForContext<RequirementViewModel>();
    /// <summary>
    /// One GUID per instance, written with the N format (32 hex digits, no hyphens), ties the local
    /// endpoint paths to the browser URL, giving /api/&lt;32 digits&gt;/context and /api/&lt;32
    /// digits&gt;/complete.
    /// </summary>
    private readonly Guid _IntegratorContextId = Guid.NewGuid();

    public RequirementViewModel(Welletec.Calculations.Web.DataModels.RequirementDto dataSource, ExecutionContext executionContext)
    {
        _DataSource = dataSource;
        _ExecutionContext = executionContext;

        // Enabled only while State is Normal; the base class starts in Error, so InitializeAsync
        // must run before the command can be used.
        _SelectPropertyDefinitionCommand = CreateCommand(
            async param => await SelectPropertyDefinition(),
            _ => State == ViewModelState.Normal);
    }

    public string Name
    {
        get => _DataSource.Name;
        set
        {
            // When SetField returns false, validation is left as it is; otherwise the old Name
            // errors are cleared and an empty name gets the ValueRequired error.
            if(!SetField(val => _DataSource.Name = val, _DataSource.Name, value))
                return;

            ClearValidationErrors(nameof(Name));

            if(string.IsNullOrEmpty(_DataSource.Name))
                AddValidationError(nameof(Name), Welletec.Resources.ValueRequired);
        }
    }

    public string Value
    {
        get => _DataSource.Value;
        set => SetField(val => _DataSource.Value = val, _DataSource.Value, value);
    }    

    public ICommand SelectPropertyDefinitionCommand => _SelectPropertyDefinitionCommand;    

    public async Task InitializeAsync(CancellationToken cancellationToken)
    {
        // There is nothing to load; setting Normal only enables the command.
        State = ViewModelState.Normal;
    }
    
    public async Task<bool> SaveAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // An empty Id marks a requirement not yet stored, so it is created; any other Id is
            // updated.
            if(_DataSource.Id == Guid.Empty)
            {
                await _ExecutionContext.Directory.Requirements.CreateAsync(_DataSource, cancellationToken);
            }
            else
            {
                await _ExecutionContext.Directory.Requirements.UpdateAsync(_DataSource, cancellationToken);
            }
            
            return true;
        }
        catch(ValidationException ex)
        {
            var operationName = _DataSource.Id == Guid.Empty ? "добавить" : "обновить";

            _Logger.Error(ex, "Не удалось {Operation} ограничение {RequirementName}: ошибки валидации", operationName, _DataSource.Name);

            // Field errors are attached under their property names so the form can show them:
            // errors {Name: [a, b]} add two errors under Name. Without field errors, the exception
            // is shown in a dialog instead.
            if(ex.Errors?.Count > 0)
            {
                foreach(var error in ex.Errors)
                {
                    error.Value.ToList().ForEach(item => AddValidationError(error.Key, item));
                }
            }
            else
            {
                // Posted to the UI thread without awaiting, so SaveAsync returns false without
                // waiting for the dialog to close.
                global::Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
                {
                    await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
                });
            }
            return false;
        }
        catch(Exception ex)
        {
            var operationName = _DataSource.Id == Guid.Empty ? "добавить" : "обновить";

            _Logger.Error(ex, "Не удалось {Operation} ограничение {RequirementName}", operationName, _DataSource.Name);

            // Any other failure is logged and shown the same way; the caller only gets false.
            global::Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
            {
                await MessageDialog.ShowException(Application.Current.GetActiveWindow(), Resources.CalculationsDirectory, ex);
            });

            return false;
        }
    }
    
    /// <summary>Выбор определения параметра.</summary>
    private async Task SelectPropertyDefinition()
    {
        // The endpoints are registered before the browser is opened, so the page can reach them as
        // soon as it loads.
        _ExecutionContext.LocalHost.AddEndpoint($"/api/{_IntegratorContextId:N}/context", OnIntegrationContextRequest);
        _ExecutionContext.LocalHost.AddEndpoint($"/api/{_IntegratorContextId:N}/complete", OnIntegrationCompleteRequest);

        var polynomProduct = _ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.PolynomId);

        // The Polynom address is only checked here, not used; without it an error dialog is shown
        // and the browser is not opened.
        if(string.IsNullOrEmpty(polynomProduct?.WebServer?.RemoteAddress))
        {
            await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, 
                string.Format(Resources.DescriptionOf_NotFoundInProductsKit, Resources.Polynom), string.Empty,
                MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Error);
            return;
        }

        var calculationsProduct = _ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.CalculationsId);

        var address = calculationsProduct?.WebServer?.RemoteAddress;

        if(string.IsNullOrEmpty(address))
        {
            await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor,
                string.Format(Resources.DescriptionOf_NotFoundInProductsKit, Resources.Calculations), string.Empty,
                MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Error);
            return;
        }
    
        // UseShellExecute hands the URL to the operating system, which opens it in the default
        // browser: an address A gives A/integrator?id=<32 hex digits>&port=<configured local
        // port>.
        using var process = new System.Diagnostics.Process()
        {
            StartInfo =
            {
                UseShellExecute = true,
                FileName = $"{address}/integrator?id={_IntegratorContextId:N}&port={_ExecutionContext.Configuration.Integration.LocalHostPort}",
            },
        };

        // The method returns once the browser is started; the result arrives later through
        // OnIntegrationCompleteRequest.
        process.Start();
    }

    /// <summary>Получение запроса от вебхоста с контекстом для интегратора.</summary>
    /// <param name="httpContext">Запрос и ответ.</param>
    private async Task OnIntegrationContextRequest(HttpContext httpContext)
    {
        // The context tells the integrator page which action to run, its display name, and the
        // user's access token, or an empty string when there is none.
        var integrationContext = new IntegrationContextDto()
        {
            Action = "select-property-definition",
            ActionName = Resources.PropertyDefinitionSelection,
            ActionParameters = string.Empty,
            AccessToken = _ExecutionContext.AuthenticationManager.AccessToken ?? string.Empty,
        };

        // The parameters sent for this action are an empty SelectPropertyDefinitionDto.
        integrationContext.ActionParameters = new SelectPropertyDefinitionDto();

        httpContext.Response.StatusCode = StatusCodes.Status200OK;

        await httpContext.Response.WriteAsJsonAsync(integrationContext);
    }
    
    /// <summary>Получение запроса от вебхоста с результатом работы интегратора.</summary>
    /// <param name="httpContext">Запрос и ответ.</param>
    private async Task OnIntegrationCompleteRequest(HttpContext httpContext)
    {
        // Both endpoints are removed before the body is read, ending this integrator session.
        _ExecutionContext.LocalHost.RemoveEndpoint($"/api/{_IntegratorContextId:N}/context");
        _ExecutionContext.LocalHost.RemoveEndpoint($"/api/{_IntegratorContextId:N}/complete");

        var data = await httpContext.Request.ReadFromJsonAsync<IntegrationCompleteDto>();

        httpContext.Response.StatusCode = StatusCodes.Status200OK;

        // The response is completed before any dialog is shown, so the browser's request is not
        // held open while the user reads a message.
        await httpContext.Response.CompleteAsync();

        // Brings the app back in front of the browser before showing the result. The request runs
        // on a web server thread, so the window and Name are reached on the UI thread.
        await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => Application.Current.GetActiveWindow().Activate());

        // A body that reads as null gets an error dialog and nothing else changes.
        if(data == null) 
        {
            await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, Resources.FailedToReadIntegrationResult,
                string.Empty, MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Error);
            return;
        }

        if(data.IsSuccess) 
        {
            // A successful Result holds the chosen definition as JSON, and only its Name is kept.
            // If it deserializes to null, Name becomes empty, which adds the required-value error.
            if(!String.IsNullOrEmpty(data.Result)) 
            {
                var propertyDefinition = JsonSerializer.Deserialize<PolynomIdentifiableObjectDto>(data.Result);

                await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => Name = propertyDefinition?.Name ?? string.Empty);
            }
        }
        else
        {
            // On failure, Result holds the message to show; an empty message is ignored without
            // any dialog.
            if(!String.IsNullOrEmpty(data.Result))
            {
                await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, data.Result, string.Empty,
                    MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Error);
            }
        }
    }
}
