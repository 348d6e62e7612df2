namespace Welletec.Calculations.Web.Server 
{
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически с помощью такого средства, как ResGen
    // с параметром /str или перестроением проекта VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public static class Resources {
        private static global::System.Resources.ResourceManager _ResourceManager;
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(_ResourceManager, null))
                    _ResourceManager = new global::System.Resources.ResourceManager(typeof(Resources));

                return _ResourceManager;
            }
        }

        private static string GetString(string resourceKey, string defaultValue = null) => 
            ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;

        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные о нормативном документе отсутствуют..
        /// </summary>
        public static string MatNormDocumentNotFound => GetString("MatNormDocumentNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на В расчёте нормативного документа отсутствуют данные о расчёте..
        /// </summary>
        public static string MatNormDocumentCalculationNotFound => GetString("MatNormDocumentCalculationNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт нормативного документа содержит расчёт с таким же идентификатором..
        /// </summary>
        public static string MatNormDocumentHasCalculationWithSameId => GetString("MatNormDocumentHasCalculationWithSameId", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя объекта {0} уже существует. Имена объектов должны быть уникальны..
        /// </summary>
        public static string NameShouldBeUnique => GetString("NameShouldBeUnique", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на В нормативном документе отсутствуют данные об атрибуте..
        /// </summary>
        public static string MatNormDocumentAttributeNotFound => GetString("MatNormDocumentAttributeNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на В расчёте нормативного документа отсутствуют данные о параметре..
        /// </summary>
        public static string MatNormDocumentCalculationParameterNotFound => GetString("MatNormDocumentCalculationParameterNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены данные о единицах измерения с указанным идентификатором ({0})..
        /// </summary>
        public static string MasuremntsUnitNotFound => GetString("MasuremntsUnitNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены данные о расчёте с указанным идентификатором в справочнике расчётов..
        /// </summary>
        public static string CalculationNotFoundInDirectory => GetString("CalculationNotFoundInDirectory", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены данные о параметре с указанным идентификатором в справочнике параметров..
        /// </summary>
        public static string ParameterNotFoundInDirectory => GetString("ParameterNotFoundInDirectory", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены данные о расчётной табилце с указанным идентификатором в справочнике расчётных табилц..
        /// </summary>
        public static string TableNotFoundInDirectory => GetString("TableNotFoundInDirectory", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при работе с хранилищем данных: {0}.
        /// </summary>
        public static string FailedToInteractWitDataRepository => GetString("FailedToInteractWitDataRepository", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены данные о требовании с указанным идентификатором в справочнике требований..
        /// </summary>
        public static string RequirementNotFoundInDirectory => GetString("RequirementNotFoundInDirectory", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на В запросе отсутствует идентификатор набора продуктов..
        /// </summary>
        public static string ProductsKitIdNotSpecified => GetString("ProductsKitIdNotSpecified", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Идентификатор набора продуктов имеет некорректный формат..
        /// </summary>
        public static string ProductsKitIdHasInvalidFormat => GetString("ProductsKitIdHasInvalidFormat", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный набор продуктов не найден..
        /// </summary>
        public static string ProductsKitNotFound => GetString("ProductsKitNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Набор продуктов не содержит описание сервера..
        /// </summary>
        public static string ProductsKitDoesNotContainServerDescription => GetString("ProductsKitDoesNotContainServerDescription", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Идентификатор сервера не совпадает с идентификатором из текущего набора продуктов..
        /// </summary>
        public static string ServerIdentifierDoesNotMatchTheIdentifierFromCurrentProductsKit => GetString("ServerIdentifierDoesNotMatchTheIdentifierFromCurrentProductsKit", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Для выполнения операции требуется авторизация..
        /// </summary>
        public static string AuthorizationRequred => GetString("AuthorizationRequred", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Перейти в режим обслуживания может только сервер, который находится в обычном режиме..
        /// </summary>
        public static string OnlyServerThatIsInNormalModeCanBePutIntoMaintenanceMode => GetString("OnlyServerThatIsInNormalModeCanBePutIntoMaintenanceMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Перейти в обычный режим может только сервер, который находится в режиме обслуживания..
        /// </summary>
        public static string OnlyServerThatIsInMaintenanceModeCanBePutIntoNormalMode => GetString("OnlyServerThatIsInMaintenanceModeCanBePutIntoNormalMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер не проинициализирован..
        /// </summary>
        public static string ServerIsNotInitialized => GetString("ServerIsNotInitialized", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер находится в режиме обслуживания..
        /// </summary>
        public static string ServerIsInMaintenanceMode => GetString("ServerIsInMaintenanceMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение создания базы данных доступно только в режиме обслуживания..
        /// </summary>
        public static string CreatingTheDatabaseIsAllowedOnlyInMaintenanceMode => GetString("CreatingTheDatabaseIsAllowedOnlyInMaintenanceMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение изменения базы данных доступно только в режиме обслуживания..
        /// </summary>
        public static string ChangingTheDatabaseIsAllowedOnlyInMaintenanceMode => GetString("ChangingTheDatabaseIsAllowedOnlyInMaintenanceMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение обновления базы данных доступно только в режиме обслуживания..
        /// </summary>
        public static string UpdatingTheDatabaseIsAllowedOnlyInMaintenanceMode => GetString("UpdatingTheDatabaseIsAllowedOnlyInMaintenanceMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение восстановления базы данных доступно только в режиме обслуживания..
        /// </summary>
        public static string RestoringTheDatabaseIsAllowedOnlyInMaintenanceMode => GetString("RestoringTheDatabaseIsAllowedOnlyInMaintenanceMode", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на При создании базы данных возникли ошибки: {0}.
        /// </summary>
        public static string FailedToCreateDatabase => GetString("FailedToCreateDatabase", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на При экспорте базы данных возникли ошибки: {0}.
        /// </summary>
        public static string FailedToExportDatabase => GetString("FailedToExportDatabase", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на При импорте базы данных возникли ошибки: {0}.
        /// </summary>
        public static string FailedToImportDatabase => GetString("FailedToImportDatabase", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано имя архива, содержащего базу данных..
        /// </summary>
        public static string DatabaseArchiveNameIsNotDefined => GetString("DatabaseArchiveNameIsNotDefined", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан идентификатор процесса, для которого нужно подлучить информацию..
        /// </summary>
        public static string ProcessIdIsNotDefined => GetString("ProcessIdIsNotDefined", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на В текущую базу данных импортировать нельзя..
        /// </summary>
        public static string ImportToTheCurrentDatabaseIsProhibited => GetString("ImportToTheCurrentDatabaseIsProhibited", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменение конфигурации общего сервера в текущем состоянии недоступно..
        /// </summary>
        public static string ChangingTheCommonServerConfigIsNotAllowed => GetString("ChangingTheCommonServerConfigIsNotAllowed", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на При получении лицензии произошли ошибки. Информация об ошибке: {0}.
        /// </summary>
        public static string GettingLicenseError => GetString("GettingLicenseError", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Менеджер справочника единиц измерения не инициализирован..
        /// </summary>
        public static string UnitsDirectoryIsNotInitialized => GetString("UnitsDirectoryIsNotInitialized", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на При обновлении глобальных настроек произошли ошибки..
        /// </summary>
        public static string FailedToUpdateGlobalConfiguration => GetString("FailedToUpdateGlobalConfiguration", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт нельзя переместить в него самого или в один из его вложенных расчётов..
        /// </summary>
        public static string CalculationCannotBeMovedUnderItself => GetString("CalculationCannotBeMovedUnderItself", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены данные о родительском расчёте с указанным идентификатором в справочнике расчётов..
        /// </summary>
        public static string ParentCalculationNotFoundInDirectory => GetString("ParentCalculationNotFoundInDirectory", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция с идентификатором {0} не найдена..
        /// </summary>
        public static string OperationNotFound => GetString("OperationNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанная операция уже запущена..
        /// </summary>
        public static string OperationAlreadyStarted => GetString("OperationAlreadyStarted", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на При запуске операции произошли ошибки. Информация об ошибке: {0}.
        /// </summary>
        public static string FailedToStartOperation => GetString("FailedToStartOperation", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Синхронизация с Полиномом.
        /// </summary>
        public static string SynchronizeWithPolynom => GetString("SynchronizeWithPolynom", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на В настройках сервера не указан адрес сервера Полином..
        /// </summary>
        public static string PolynomServerAddressNotFound => GetString("PolynomServerAddressNotFound", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление из справочника: параметров {0}, обновлено {1}, не найдено в справочнике {2}.
        /// </summary>
        public static string UpdateParamatersFromGuideResults => GetString("UpdateParamatersFromGuideResults", string.Empty);

        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные не соответствуют требованиям..
        /// </summary>
        public static string DataDoesNotMeetTheRequirements => GetString("DataDoesNotMeetTheRequirements", string.Empty);
    }
}
