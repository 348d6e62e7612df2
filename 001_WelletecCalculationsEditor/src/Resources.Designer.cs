namespace Welletec.Calculations.Editor {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    internal static class Resources {
        
        private static global::System.Resources.ResourceManager _ResourceManager;
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_ResourceManager, null)) {
                    _ResourceManager = new global::System.Resources.ResourceManager(typeof(Resources));
                }
                return _ResourceManager;
            }
        }

        private static string GetString(string resourceKey) => ResourceManager.GetString(resourceKey) ?? string.Empty;

        /// <summary>О программе</summary>
        public static string AboutBoxTitle => GetString(nameof(AboutBoxTitle));

        /// <summary>О программе...</summary>
        public static string AboutBox_ => GetString(nameof(AboutBox_));

        /// <summary>Сборка</summary>
        public static string Build => GetString(nameof(Build));

        /// <summary>Настройки</summary>
        public static string Configurations => GetString(nameof(Configurations));

        /// <summary>Текст об авторских правах.</summary>
        public static string CopyrightAttention => GetString(nameof(CopyrightAttention));

        /// <summary>Справка</summary>
        public static string Help => GetString(nameof(Help));

        /// <summary>Версия</summary>
        public static string Version => GetString(nameof(Version));
    }
}
