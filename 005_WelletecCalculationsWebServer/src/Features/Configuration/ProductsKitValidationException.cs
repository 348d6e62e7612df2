namespace Welletec.Calculations.Web.Server.Features.Configuration;

/// <summary>
/// Исключение, возникающее, когда комплект продуктов из токена не допускает работу с этим сервером.
/// </summary>
internal class ProductsKitValidationException : Exception
{
	public ProductsKitValidationException(string message)
		: base(message)
	{ }
}
