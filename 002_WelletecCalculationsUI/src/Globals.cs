using System;
using System.Linq;
using Welletec.Common.Web.Integration;

namespace Welletec.Calculations.UI
{
	/// <summary>
	/// Contains global methods и fields.
	/// </summary>
	static class Globals
	{
		/// <summary>
        /// Calculations product идентификатор
        /// </summary>
        public static readonly Guid CalculationsId = new Guid("61632E66-61D6-41D3-A99C-C6A5BB05F1C8");
        /// <summary>
        /// Polynom product идентификатор
        /// </summary>
		public static readonly Guid PolynomId = new Guid("27188154-5086-4F1D-AE78-B63914F4ACC0");

        /// <summary>
        /// Возвращает адрес сервера расчетов.
        /// </summary>
        /// <param name="authManager">Менеджер  авторизации.</param>
        /// <returns>Адрес сервера.</returns>
        /// <exception cref="InvalidOperationException">Описание продукта не найдено в комплекте продуктов.</exception>
        /// <exception cref="InvalidOperationException">Описание сервера продукта не найдено в комплекте продуктов.</exception>
        /// <exception cref="InvalidOperationException">Адрес сервера продукта не задан в описании продукта.</exception>
        public static Uri GetServerUri(AuthenticationManager authManager)
        {
            // A missing session or products kit is reported the same way as a kit without this
            // product.
            ProductsKitProduct calculationsProduct = authManager.UserSession?.ProductsKit?.Products.FirstOrDefault(item => item.Id == CalculationsId);

            if (calculationsProduct is null)
                throw new InvalidOperationException("Описание продукта не найдено в комплекте продуктов.");

            if (calculationsProduct.WebServer is null)
                throw new InvalidOperationException("Описание сервера продукта не найдено в комплекте продуктов.");

            // Checking for an empty address first turns that case into the same exception type as
            // the other missing-data cases.
            if (string.IsNullOrEmpty(calculationsProduct.WebServer.RemoteAddress))
                throw new InvalidOperationException("Адрес сервера продукта не задан в описании продукта.");

            // The address must be absolute; a relative or malformed value makes the Uri
            // constructor throw UriFormatException instead of InvalidOperationException.
            return new Uri(calculationsProduct.WebServer.RemoteAddress);
        }
    }
}
