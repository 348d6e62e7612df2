/*
 * Pairs a line of text with a small italic label, built once as an Avalonia TextBlock in the
 * constructor, that marks the text as a function ("f(x)") or a constant ("const"). Both properties
 * are get-only, so an item is fixed after construction.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет элемент математического выражения.
    /// </summary>
    internal class MathItemViewModel
    {
        /// <summary>
        /// Перечисляет типы объектов, на которые могут ссылаться элементы математического выражения.
        /// </summary>
        internal enum ItemType
        {
            /// <summary>
            /// Функция.
            /// </summary>
            Function,

            /// <summary>
            /// Константа.
            /// </summary>
            Constant
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="type">Тип объекта, на который ссылается текущий элемент математического выражения.</param>
        /// <param name="text">Текст.</param>
        internal MathItemViewModel(ItemType type, string text)
        {
            // Both kinds share one width and font size so labels line up in a column regardless of
            // their text, e.g. "f(x)" and "const" each take 30 units.
            const double kTypeViewWidth = 30d;
            const double kTypeViewFontSize = 10d;
            switch (type)
            {
                case ItemType.Function:
                    // Each item creates its own TextBlock because an Avalonia control can be
                    // placed under only one parent.
                    TypeView = new TextBlock()
                    {
                        Text = "f(x)",
                        Background = Brushes.Transparent,
                        FontStyle = FontStyle.Italic,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = kTypeViewWidth,
                        FontSize = kTypeViewFontSize
                    };
                    break;
                case ItemType.Constant:
                    TypeView = new TextBlock()
                    {
                        Text = "const",
                        Background = Brushes.Transparent,
                        FontStyle = FontStyle.Italic,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = kTypeViewWidth,
                        FontSize = kTypeViewFontSize
                    };
                    break;
                // Reached only for a value cast into ItemType outside its two named members; the
                // label stays blank and non-italic but keeps the same width, so alignment holds.
                default:
                    TypeView = new TextBlock()
                    {
                        Background = Brushes.Transparent,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = kTypeViewWidth,
                        FontSize = kTypeViewFontSize
                    };
                    break;
            }
            Text = text;
        }

        /// <summary>
        /// Возвращает визуальное представление типа.
        /// </summary>
        public TextBlock TypeView { get; }

        /// <summary>
        /// Возвращает текст.
        /// </summary>
        public string Text { get; }
    }
}
