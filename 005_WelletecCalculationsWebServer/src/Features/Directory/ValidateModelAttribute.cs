/*
 * Before a controller action runs, finds its [FromBody] parameter, validates the bound value with
 * the DataModelValidator from request services, and merges the errors into ModelState. If any
 * errors remain, a 422 validation problem replaces the action's result.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using System.Reflection;

namespace Welletec.Calculations.Web.Server.Features.Directory;

/// <summary>
/// Атрибут фильтра для валидации модели.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class ValidateModelAttribute : ActionFilterAttribute
{
    /// <inheritdoc/>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        ControllerActionDescriptor? descriptor = context.ActionDescriptor as ControllerActionDescriptor;
        // Only the first [FromBody] parameter is checked. A descriptor that is not a controller
        // action gives an empty array, so the filter does nothing.
        ParameterInfo? bodyParameter = Array.Find(descriptor?.MethodInfo.GetParameters() ?? Array.Empty<ParameterInfo>(), item =>
        {
            return item.GetCustomAttribute(typeof(FromBodyAttribute)) != null;
        });
        if (bodyParameter?.Name == null)
        {
            return;
        }

        // A missing or null body skips validation and leaves null handling to the action.
        if (!context.ActionArguments.TryGetValue(bodyParameter.Name, out object? requestDtoObject) || requestDtoObject == null)
        {
            return;
        }

        DataModelValidator validator = context.HttpContext.RequestServices.GetRequiredService<DataModelValidator>();

        context.ModelState.Merge(validator.Validate(requestDtoObject));
        // IsValid also counts errors already recorded by model binding, so those produce the 422
        // too.
        if (context.ModelState.IsValid)
        {
            return;
        }

        ProblemDetailsFactory factory = context.HttpContext.RequestServices.GetRequiredService<ProblemDetailsFactory>();
        var validationDetails = factory.CreateValidationProblemDetails(context.HttpContext, context.ModelState, StatusCodes.Status422UnprocessableEntity, Resources.DataDoesNotMeetTheRequirements);
        // Setting Result short-circuits the pipeline, so the action never executes.
        context.Result = new UnprocessableEntityObjectResult(validationDetails);
    }
}
