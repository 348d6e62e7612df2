namespace Welletec.Calculations.UI
{
    /// <summary>
    /// Представляет элемент списка ограничений логического параметра.
    /// </summary>
    internal class ParameterBoolListRestrictionItem
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ParameterBoolListRestrictionItem()
        {
            // Name starts empty rather than null so bindings never see a null string.
            Value = false;
            Name = string.Empty;
        }

        /// <summary>
        /// Возвращает или задаёт значение.
        /// </summary>
        public bool Value { get; set; }

        /// <summary>
        /// Возвращает или задаёт наименование.
        /// </summary>
        public string Name { get; set; }
    }
}
