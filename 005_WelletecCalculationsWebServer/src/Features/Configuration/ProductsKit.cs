using System;
using System.Collections.Generic;
using System.Linq;

using Welletec.Common.Web.DataModels;

namespace Welletec.Calculations.Web.Server.Features.Configuration
{
    /// <summary>
    /// Комплект продуктов.
    /// </summary>
    internal class ProductsKit
    {
        /// <summary>
        /// Never null: a kit without products gets an empty list, so every lookup just returns
        /// null.
        /// </summary>
        readonly List<ProductsKitProductDto> _Products;

        /// <summary>
        /// Создает комплект продуктов.
        /// </summary>
        /// <param name="data">Комплект продуктов.</param>
        public ProductsKit(ProductsKitDto data)
        {
            Id = data.Id;
            Name = data.Name;
            _Products = data.Products ?? [];
        }

        /// <summary>
        /// Уникальный идентификатор.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Возвращает данные о продукте.
        /// </summary>
        /// <param name="productId">Уникальный идентификатор продукта.</param>
        public ProductsKitProductDto? GetProduct(Guid productId) => _Products.FirstOrDefault(x => x.Id == productId);

        /// <summary>
        /// Возвращает данные веб-сервере продукта.
        /// </summary>
        /// <param name="productId">Уникальный идентификатор продукта.</param>
        public string? GetProductWebServer(Guid productId) => _Products.FirstOrDefault(item => item.Id == productId)?.WebServer?.RemoteAddress;

        /// <summary>
        /// Возвращает данные о базе данных продукта.
        /// </summary>
        /// <param name="productId">Уникальный идентификатор продукта.</param>
        public string? GetProductDatabase(Guid productId) => _Products.FirstOrDefault(item => item.Id == productId)?.Database?.Configuration;
    }
}
