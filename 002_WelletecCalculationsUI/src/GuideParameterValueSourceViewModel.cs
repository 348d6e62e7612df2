/*
 * Lets the user choose a property definition in a browser and keeps the chosen name and reference.
 * The command registers two endpoints on the local host server, named with this instance's id, and
 * opens the integrator page of the Calculations product with that id and the local port. The page
 * asks the context endpoint for the action and the access token, and later posts its result to the
 * complete endpoint. The complete handler removes both endpoints and copies the result into
 * Property and Reference.
 */
using Welletec.Avalonia;
using Welletec.Avalonia.Dialogs;
using Welletec.Avalonia.Extensions;
using Welletec.Calculations.Web;
using Welletec.Common.Web.Integration;
using Welletec.Common.Web.Integration.App;
using Avalonia;
using Avalonia.Threading;
using Microsoft.AspNetCore.Http;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Welletec.Calculations.UI
{
    internal class GuideParameterValueSourceViewModel : ParameterValueSourceViewModel
    {
        /// <summary>
        /// A new id for each instance, so the endpoint paths of two editors open at once do not
        /// collide.
        /// </summary>
        private readonly Guid _IntegratorContextId = Guid.NewGuid();
        private readonly RelayCommand _SelectPropertyDefinitionCommand;

        private string? _Property;
        private string? _Reference;

        public GuideParameterValueSourceViewModel(GuideValueSourceDto dataSource, ParameterViewModel owner, ExecutionContext executionContext) :
            base(dataSource, owner, executionContext)
        {
            _Reference = dataSource.Reference;
            _Property = dataSource.Name;

            // The command can run only while the state is Normal.
            _SelectPropertyDefinitionCommand = CreateCommand(async param => await SelectPropertyDefinition(), param => State == ViewModelState.Normal);
        }

        public string? Property
        {
            get
            {
                return _Property;
            }
            set
            {
                if (!SetField(val => _Property = val, _Property, value))
                    return;

                ((GuideValueSourceDto)DataSource).Name = value;
            }
        }

        public string? Reference
        {
            get
            {
                return _Reference;
            }
            set
            {
                if (!SetField(val => _Reference = val, _Reference, value))
                    return;

                ((GuideValueSourceDto)DataSource).Reference = value;
            }
        }

        public ICommand SelectPropertyDefinitionCommand => _SelectPropertyDefinitionCommand;

        public override async Task InitializeAsync(CancellationToken cancellationToken)
        {
            State = ViewModelState.Normal;
        }

        private async Task SelectPropertyDefinition()
        {
            // The endpoints are registered before the product addresses are checked, so they are
            // in place when the browser page calls back.
            ExecutionContext.LocalHost.AddEndpoint($"/api/{_IntegratorContextId:N}/context", OnIntegrationContextRequest);
            ExecutionContext.LocalHost.AddEndpoint($"/api/{_IntegratorContextId:N}/complete", OnIntegrationCompleteRequest);
            // The Polynom product must be listed in the user's product kit; if it is not, a
            // warning is shown and no browser is opened.
            string? polynomAddress = ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.PolynomId)?.WebServer?.RemoteAddress;
            if (string.IsNullOrEmpty(polynomAddress))
            {
                await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, string.Format(Resources.DescriptionOf_NotFoundInProductsKit, Resources.Polynom), string.Empty, MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Warning);
                return;
            }

            string? directoryAddress = ExecutionContext.AuthenticationManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == Globals.CalculationsId)?.WebServer?.RemoteAddress;
            if (string.IsNullOrEmpty(directoryAddress))
            {
                await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, string.Format(Resources.DescriptionOf_NotFoundInProductsKit, Resources.Calculations), string.Empty, MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Warning);
                return;
            }

            // UseShellExecute opens the URL in the default browser. The port in the query tells
            // the page where to reach the local endpoints.
            Process.Start(new ProcessStartInfo($"{directoryAddress}/integrator?id={_IntegratorContextId:N}&port={ExecutionContext.Configuration.Integration.LocalHostPort}") { UseShellExecute = true });
        }

        private async Task OnIntegrationContextRequest(HttpContext httpContext)
        {
            var context = new IntegrationContextDto()
            {
                Action = "select-property-definition",
                ActionName = Resources.PropertyDefinitionSelection,
                ActionParameters = string.Empty,
                AccessToken = ExecutionContext.AuthenticationManager.AccessToken ?? string.Empty
            };
            // The action parameters are an empty SelectPropertyDefinitionDto.
            context.ActionParameters = new SelectPropertyDefinitionDto();
            httpContext.Response.StatusCode = StatusCodes.Status200OK;
            await httpContext.Response.WriteAsJsonAsync(context);
        }

        private async Task OnIntegrationCompleteRequest(HttpContext httpContext)
        {
            var result = await httpContext.Request.ReadFromJsonAsync<IntegrationCompleteDto>();
            httpContext.Response.StatusCode = StatusCodes.Status200OK;
            // The response is finished before any UI work, so the browser does not wait on dialogs
            // or window activation.
            await httpContext.Response.CompleteAsync();
            await Dispatcher.UIThread.InvokeAsync(() => Application.Current.GetActiveWindow().Activate());
            // Removing the endpoints here lets the next selection register the same paths again.
            ExecutionContext.LocalHost.RemoveEndpoint($"/api/{_IntegratorContextId:N}/context");
            ExecutionContext.LocalHost.RemoveEndpoint($"/api/{_IntegratorContextId:N}/complete");

            // A body that cannot be read as a result gives null and is reported as a warning.
            if (result is null)
            {
                await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, Resources.FailedToReadIntegrationResult, string.Empty, MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Warning);
                return;
            }

            if (result.IsSuccess)
            {
                if (!string.IsNullOrEmpty(result.Result))
                {
                    var idObject = JsonSerializer.Deserialize<PolynomIdentifiableObjectDto>(result.Result);
                    // The request runs on a web server thread, so the bound properties change on the UI thread.
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        // A result that cannot be read as an object gives null here, and both
                        // fields are then set to empty strings.
                        Property = idObject?.Name ?? string.Empty;
                        Reference = idObject?.ObjectId.ToString() ?? string.Empty;
                    });
                }
            }
            else
            {
                // A failed selection shows its message only when the page sent one; otherwise it
                // is silently ignored.
                if (!string.IsNullOrEmpty(result.Result))
                    await MessageDialog.ShowAsync(Application.Current.GetActiveWindow(), Resources.CalculationsEditor, result.Result, string.Empty, MessageDialogButton.OK, MessageDialogResult.OK, MessageDialogIcon.Warning);
            }
        }
    }
}
