namespace Welletec.Calculations.UI {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    public static class Resources {
        
        private static global::System.Resources.ResourceManager _ResourceManager;
        
        /// <summary>
        /// Культура текущей нити, используемая каждый раз при поиске этого ресурса.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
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

        private static string GetString(string resourceKey, string defaultValue = null)
        {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        public static string CalculationsDirectory {
            get => GetString(nameof(CalculationsDirectory), string.Empty);
        }
        
        public static string Calculations {
            get => GetString(nameof(Calculations), string.Empty);
        }
        
        public static string Tables {
            get => GetString(nameof(Tables), string.Empty);
        }
        
        public static string AddCalcVariantTitle {
            get => GetString(nameof(AddCalcVariantTitle), string.Empty);
        }
        
        public static string AddDownRow {
            get => GetString(nameof(AddDownRow), string.Empty);
        }
        
        public static string AddFirstColumn {
            get => GetString(nameof(AddFirstColumn), string.Empty);
        }
        
        public static string AddFirstRow {
            get => GetString(nameof(AddFirstRow), string.Empty);
        }
        
        public static string AddingElementsToTable {
            get => GetString(nameof(AddingElementsToTable), string.Empty);
        }
        
        public static string Additional {
            get => GetString(nameof(Additional), string.Empty);
        }
        
        public static string AddLastColumn {
            get => GetString(nameof(AddLastColumn), string.Empty);
        }
        
        public static string AddLastRow {
            get => GetString(nameof(AddLastRow), string.Empty);
        }
        
        public static string AddLeftColumn {
            get => GetString(nameof(AddLeftColumn), string.Empty);
        }
        
        public static string AddCalculationTitle {
            get => GetString(nameof(AddCalculationTitle), string.Empty);
        }
        
        public static string AddNewParameterTitle {
            get => GetString(nameof(AddNewParameterTitle), string.Empty);
        }
        
        public static string AddNewRequirementTitle {
            get => GetString(nameof(AddNewRequirementTitle), string.Empty);
        }
        
        public static string AddNewTableTitle {
            get => GetString(nameof(AddNewTableTitle), string.Empty);
        }
        
        public static string AddRightColumn {
            get => GetString(nameof(AddRightColumn), string.Empty);
        }
        
        public static string AddTopRow {
            get => GetString(nameof(AddTopRow), string.Empty);
        }
        
        public static string AllowableParameters {
            get => GetString(nameof(AllowableParameters), string.Empty);
        }
        
        public static string AllowEditingTextParameters {
            get => GetString(nameof(AllowEditingTextParameters), string.Empty);
        }
        
        public static string ApplyAnswerForAll {
            get => GetString(nameof(ApplyAnswerForAll), string.Empty);
        }
        
        public static string AssciatedParameters {
            get => GetString(nameof(AssciatedParameters), string.Empty);
        }
        
        public static string Attribute_MaterialId {
            get => GetString(nameof(Attribute_MaterialId), string.Empty);
        }
        
        public static string Attribute_MaterialName {
            get => GetString(nameof(Attribute_MaterialName), string.Empty);
        }
        
        public static string CalcMaterial {
            get => GetString(nameof(CalcMaterial), string.Empty);
        }
        
        public static string CalcParameter {
            get => GetString(nameof(CalcParameter), string.Empty);
        }
        
        public static string CalcParameters {
            get => GetString(nameof(CalcParameters), string.Empty);
        }
        
        public static string CalcParameterType {
            get => GetString(nameof(CalcParameterType), string.Empty);
        }
        
        public static string CalcParameterValueType {
            get => GetString(nameof(CalcParameterValueType), string.Empty);
        }
        
        public static string CalcParameterVisibility {
            get => GetString(nameof(CalcParameterVisibility), string.Empty);
        }
        
        public static string CalcResults {
            get => GetString(nameof(CalcResults), string.Empty);
        }
        
        public static string CalcsVariants {
            get => GetString(nameof(CalcsVariants), string.Empty);
        }
        
        public static string CalculatedParameter {
            get => GetString(nameof(CalculatedParameter), string.Empty);
        }
        
        public static string CalculatedParameters {
            get => GetString(nameof(CalculatedParameters), string.Empty);
        }
        
        public static string Calculation {
            get => GetString(nameof(Calculation), string.Empty);
        }
        
        public static string CalculationFrom {
            get => GetString(nameof(CalculationFrom), string.Empty);
        }
        
        public static string CalculationsEditor {
            get => GetString(nameof(CalculationsEditor), string.Empty);
        }
        
        public static string CalcVariant {
            get => GetString(nameof(CalcVariant), string.Empty);
        }
        
        public static string CellsMerging {
            get => GetString(nameof(CellsMerging), string.Empty);
        }
        
        public static string Configuration {
            get => GetString(nameof(Configuration), string.Empty);
        }
        
        public static string ConstantParameter {
            get => GetString(nameof(ConstantParameter), string.Empty);
        }
        
        public static string ConstantParameters {
            get => GetString(nameof(ConstantParameters), string.Empty);
        }
        
        public static string CopiesSelectedCalculationParameter {
            get => GetString(nameof(CopiesSelectedCalculationParameter), string.Empty);
        }
        
        public static string CopiesSelectedGroupOrCalculation {
            get => GetString(nameof(CopiesSelectedGroupOrCalculation), string.Empty);
        }
        
        public static string CreateDataBaseStructureQuestion {
            get => GetString(nameof(CreateDataBaseStructureQuestion), string.Empty);
        }
        
        public static string CreateFunction {
            get => GetString(nameof(CreateFunction), string.Empty);
        }
        
        public static string CutsSelectedCalculationParameter {
            get => GetString(nameof(CutsSelectedCalculationParameter), string.Empty);
        }
        
        public static string CutsSelectedGroupOrCalculation {
            get => GetString(nameof(CutsSelectedGroupOrCalculation), string.Empty);
        }
        
        public static string DatabaseConnectionIsNotConfigured {
            get => GetString(nameof(DatabaseConnectionIsNotConfigured), string.Empty);
        }
        
        public static string DataBaseNeedToBeConverted {
            get => GetString(nameof(DataBaseNeedToBeConverted), string.Empty);
        }
        
        public static string DataBaseNotConteinsStructure {
            get => GetString(nameof(DataBaseNotConteinsStructure), string.Empty);
        }
        
        public static string DataWillBeUpdatedFromDataBase {
            get => GetString(nameof(DataWillBeUpdatedFromDataBase), string.Empty);
        }
        
        public static string DecimalPlaces {
            get => GetString(nameof(DecimalPlaces), string.Empty);
        }
        
        public static string DefaultValue {
            get => GetString(nameof(DefaultValue), string.Empty);
        }
        
        public static string DeleteParamWithoutCheckingQuestion {
            get => GetString(nameof(DeleteParamWithoutCheckingQuestion), string.Empty);
        }
        
        public static string DeletesCalculationRequrement {
            get => GetString(nameof(DeletesCalculationRequrement), string.Empty);
        }
        
        public static string DeletesSelectedCalculationParameter {
            get => GetString(nameof(DeletesSelectedCalculationParameter), string.Empty);
        }
        
        public static string DeletesSelectedGroupOrCalculation {
            get => GetString(nameof(DeletesSelectedGroupOrCalculation), string.Empty);
        }
        
        public static string DeletesSelectedTable {
            get => GetString(nameof(DeletesSelectedTable), string.Empty);
        }
        
        public static string DeletingParameterWithoutCheckingCanCauseErrors {
            get => GetString(nameof(DeletingParameterWithoutCheckingCanCauseErrors), string.Empty);
        }
        
        public static string DesignationNotFounded {
            get => GetString(nameof(DesignationNotFounded), string.Empty);
        }
        
        public static string DocumentReportTemplateNotFound {
            get => GetString(nameof(DocumentReportTemplateNotFound), string.Empty);
        }
        
        public static string EditCalculationOrGroupTitle {
            get => GetString(nameof(EditCalculationOrGroupTitle), string.Empty);
        }
        
        public static string EditCalcVariantTitle {
            get => GetString(nameof(EditCalcVariantTitle), string.Empty);
        }
        
        public static string EditParameterTitle {
            get => GetString(nameof(EditParameterTitle), string.Empty);
        }
        
        public static string EditRequirementTitle {
            get => GetString(nameof(EditRequirementTitle), string.Empty);
        }
        
        public static string EditTableTitle {
            get => GetString(nameof(EditTableTitle), string.Empty);
        }
        
        public static string ElementWithSomeNameAlreadyExists {
            get => GetString(nameof(ElementWithSomeNameAlreadyExists), string.Empty);
        }
        
        public static string Export {
            get => GetString(nameof(Export), string.Empty);
        }
        
        public static string FailedToAddCalculation {
            get => GetString(nameof(FailedToAddCalculation), string.Empty);
        }
        
        public static string FailedToAddCalculationParameter {
            get => GetString(nameof(FailedToAddCalculationParameter), string.Empty);
        }
        
        public static string FailedToAddCalculationRequirement {
            get => GetString(nameof(FailedToAddCalculationRequirement), string.Empty);
        }
        
        public static string FailedToAddCalculationsGroup {
            get => GetString(nameof(FailedToAddCalculationsGroup), string.Empty);
        }
        
        public static string FailedToAddTable {
            get => GetString(nameof(FailedToAddTable), string.Empty);
        }
        
        public static string FailedToAddTableColumn {
            get => GetString(nameof(FailedToAddTableColumn), string.Empty);
        }
        
        public static string FailedToAddTableRow {
            get => GetString(nameof(FailedToAddTableRow), string.Empty);
        }
        
        public static string FailedToChangingCalculationParameterPosition {
            get => GetString(nameof(FailedToChangingCalculationParameterPosition), string.Empty);
        }
        
        public static string FailedToConnectToDataSource {
            get => GetString(nameof(FailedToConnectToDataSource), string.Empty);
        }
        
        public static string FailedToConstructReport {
            get => GetString(nameof(FailedToConstructReport), string.Empty);
        }
        
        public static string FailedToConvertData {
            get => GetString(nameof(FailedToConvertData), string.Empty);
        }
        
        public static string FailedToCopyCalculationParameter {
            get => GetString(nameof(FailedToCopyCalculationParameter), string.Empty);
        }
        
        public static string FailedToCopyCalculationsGroup {
            get => GetString(nameof(FailedToCopyCalculationsGroup), string.Empty);
        }
        
        public static string FailedToCreateDocument {
            get => GetString(nameof(FailedToCreateDocument), string.Empty);
        }
        
        public static string FailedToCreateTableCopy {
            get => GetString(nameof(FailedToCreateTableCopy), string.Empty);
        }
        
        public static string FailedToInsertTableColumn {
            get => GetString(nameof(FailedToInsertTableColumn), string.Empty);
        }
        
        public static string FailedToInsertTableRow {
            get => GetString(nameof(FailedToInsertTableRow), string.Empty);
        }
        
        public static string FailedToLoadCalculationFromXml {
            get => GetString(nameof(FailedToLoadCalculationFromXml), string.Empty);
        }
        
        public static string FailedToLoadCalcVariantFromXml {
            get => GetString(nameof(FailedToLoadCalcVariantFromXml), string.Empty);
        }
        
        public static string FailedToLoadImageFile {
            get => GetString(nameof(FailedToLoadImageFile), string.Empty);
        }
        
        public static string FailedToLoadingData {
            get => GetString(nameof(FailedToLoadingData), string.Empty);
        }
        
        public static string FailedToMergeTableCells {
            get => GetString(nameof(FailedToMergeTableCells), string.Empty);
        }
        
        public static string FailedToMoveCalculationParameter {
            get => GetString(nameof(FailedToMoveCalculationParameter), string.Empty);
        }
        
        public static string FailedToMoveCalculationsGroup {
            get => GetString(nameof(FailedToMoveCalculationsGroup), string.Empty);
        }
        
        public static string FailedToRemoveCalculationParameter {
            get => GetString(nameof(FailedToRemoveCalculationParameter), string.Empty);
        }
        
        public static string FailedToRemoveCalculationRequirement {
            get => GetString(nameof(FailedToRemoveCalculationRequirement), string.Empty);
        }
        
        public static string FailedToRemoveCalculationsGroup {
            get => GetString(nameof(FailedToRemoveCalculationsGroup), string.Empty);
        }
        
        public static string FailedToRollbackCalculationChanges {
            get => GetString(nameof(FailedToRollbackCalculationChanges), string.Empty);
        }
        
        public static string FailedToRollbackCalculationParameterChanges {
            get => GetString(nameof(FailedToRollbackCalculationParameterChanges), string.Empty);
        }
        
        public static string FailedToRollbackCalculationRequirementChanges {
            get => GetString(nameof(FailedToRollbackCalculationRequirementChanges), string.Empty);
        }
        
        public static string FailedToRollbackCalculationsGroupChanges {
            get => GetString(nameof(FailedToRollbackCalculationsGroupChanges), string.Empty);
        }
        
        public static string FailedToRollbackTableChanges {
            get => GetString(nameof(FailedToRollbackTableChanges), string.Empty);
        }
        
        public static string FailedToSaveConfiguration {
            get => GetString(nameof(FailedToSaveConfiguration), string.Empty);
        }
        
        public static string FailedToSelectCalculation {
            get => GetString(nameof(FailedToSelectCalculation), string.Empty);
        }
        
        public static string FailedToSelectMeasurementUnit {
            get => GetString(nameof(FailedToSelectMeasurementUnit), string.Empty);
        }
        
        public static string FailedToSelectProperty {
            get => GetString(nameof(FailedToSelectProperty), string.Empty);
        }
        
        public static string FailedToSetCalcVariantMaterial {
            get => GetString(nameof(FailedToSetCalcVariantMaterial), string.Empty);
        }
        
        public static string FailedToSetDocumentMaterial {
            get => GetString(nameof(FailedToSetDocumentMaterial), string.Empty);
        }
        
        public static string FailedToSetTableCellValue {
            get => GetString(nameof(FailedToSetTableCellValue), string.Empty);
        }
        
        public static string FailedToShowAssociatedParameters {
            get => GetString(nameof(FailedToShowAssociatedParameters), string.Empty);
        }
        
        public static string FailedToShowMaterialProperties {
            get => GetString(nameof(FailedToShowMaterialProperties), string.Empty);
        }
        
        public static string FailedToUnMergeTableCells {
            get => GetString(nameof(FailedToUnMergeTableCells), string.Empty);
        }
        
        public static string FailedToUpdateCalculation {
            get => GetString(nameof(FailedToUpdateCalculation), string.Empty);
        }
        
        public static string FailedToUpdateCalculationParameter {
            get => GetString(nameof(FailedToUpdateCalculationParameter), string.Empty);
        }
        
        public static string FailedToUpdateCalculationRequirement {
            get => GetString(nameof(FailedToUpdateCalculationRequirement), string.Empty);
        }
        
        public static string FailedToUpdateCalculationsGroup {
            get => GetString(nameof(FailedToUpdateCalculationsGroup), string.Empty);
        }
        
        public static string FailedToUpdateTable {
            get => GetString(nameof(FailedToUpdateTable), string.Empty);
        }
        
        public static string FileHasWrongFormat {
            get => GetString(nameof(FileHasWrongFormat), string.Empty);
        }
        
        public static string Formula {
            get => GetString(nameof(Formula), string.Empty);
        }
        
        public static string Function {
            get => GetString(nameof(Function), string.Empty);
        }
        
        public static string Group {
            get => GetString(nameof(Group), string.Empty);
        }
        
        public static string Header {
            get => GetString(nameof(Header), string.Empty);
        }
        
        public static string Import {
            get => GetString(nameof(Import), string.Empty);
        }
        
        public static string InformationAboutMaterialsCanNotBeShowed {
            get => GetString(nameof(InformationAboutMaterialsCanNotBeShowed), string.Empty);
        }
        
        public static string InheritedParameterGroupPath {
            get => GetString(nameof(InheritedParameterGroupPath), string.Empty);
        }
        
        public static string InheritedRequirementGroupPath {
            get => GetString(nameof(InheritedRequirementGroupPath), string.Empty);
        }
        
        public static string InsertsCopiedCalculationParameter {
            get => GetString(nameof(InsertsCopiedCalculationParameter), string.Empty);
        }
        
        public static string InsertsCopiedGroupOrCalculation {
            get => GetString(nameof(InsertsCopiedGroupOrCalculation), string.Empty);
        }
        
        public static string JavaScriptEditorTitle {
            get => GetString(nameof(JavaScriptEditorTitle), string.Empty);
        }
        
        public static string JavaScriptErrorViewerTitle {
            get => GetString(nameof(JavaScriptErrorViewerTitle), string.Empty);
        }
        
        public static string LoadsClculationFromFile {
            get => GetString(nameof(LoadsClculationFromFile), string.Empty);
        }
        
        public static string Material {
            get => GetString(nameof(Material), string.Empty);
        }
        
        public static string MaterialPropertyNotFound {
            get => GetString(nameof(MaterialPropertyNotFound), string.Empty);
        }
        
        public static string MaterialPropertyValueNotEqual {
            get => GetString(nameof(MaterialPropertyValueNotEqual), string.Empty);
        }
        
        public static string Materials {
            get => GetString(nameof(Materials), string.Empty);
        }
        
        public static string MathFunctionsAndConstants {
            get => GetString(nameof(MathFunctionsAndConstants), string.Empty);
        }
        
        public static string MergeWithBottomCell {
            get => GetString(nameof(MergeWithBottomCell), string.Empty);
        }
        
        public static string MergeWithLeftCell {
            get => GetString(nameof(MergeWithLeftCell), string.Empty);
        }
        
        public static string MergeWithRightCell {
            get => GetString(nameof(MergeWithRightCell), string.Empty);
        }
        
        public static string MergeWithTopCell {
            get => GetString(nameof(MergeWithTopCell), string.Empty);
        }
        
        public static string ModNorm {
            get => GetString(nameof(ModNorm), string.Empty);
        }
        
        public static string NewCalcVariantName {
            get => GetString(nameof(NewCalcVariantName), string.Empty);
        }
        
        public static string NoImage {
            get => GetString(nameof(NoImage), string.Empty);
        }
        
        public static string NotAssigned {
            get => GetString(nameof(NotAssigned), string.Empty);
        }
        
        public static string NumberOfCalculations {
            get => GetString(nameof(NumberOfCalculations), string.Empty);
        }
        
        public static string NumberOfParameters {
            get => GetString(nameof(NumberOfParameters), string.Empty);
        }
        
        public static string NumberOfRequirements {
            get => GetString(nameof(NumberOfRequirements), string.Empty);
        }
        
        public static string ObjectInfoTemplateNotFound {
            get => GetString(nameof(ObjectInfoTemplateNotFound), string.Empty);
        }
        
        public static string ObjectType {
            get => GetString(nameof(ObjectType), string.Empty);
        }
        
        public static string ObtainedFromGuide {
            get => GetString(nameof(ObtainedFromGuide), string.Empty);
        }
        
        public static string OmitsSelectedCalculationParameter {
            get => GetString(nameof(OmitsSelectedCalculationParameter), string.Empty);
        }
        
        public static string OneOrMoreCalcVariantsCanHasMaterials {
            get => GetString(nameof(OneOrMoreCalcVariantsCanHasMaterials), string.Empty);
        }
        
        public static string OpensConfigurationDialog {
            get => GetString(nameof(OpensConfigurationDialog), string.Empty);
        }
        
        public static string OpensDialogForAddingCalculationRequrement {
            get => GetString(nameof(OpensDialogForAddingCalculationRequrement), string.Empty);
        }
        
        public static string OpensDialogForAddingCalculationVariant {
            get => GetString(nameof(OpensDialogForAddingCalculationVariant), string.Empty);
        }
        
        public static string OpensDialogForAddingGroup {
            get => GetString(nameof(OpensDialogForAddingGroup), string.Empty);
        }
        
        public static string OpensDialogForAddingParameter {
            get => GetString(nameof(OpensDialogForAddingParameter), string.Empty);
        }
        
        public static string OpensDialogForAddingTable {
            get => GetString(nameof(OpensDialogForAddingTable), string.Empty);
        }
        
        public static string OpensDialogForEditigGroupOrCalculation {
            get => GetString(nameof(OpensDialogForEditigGroupOrCalculation), string.Empty);
        }
        
        public static string OpensDialogForEditingCalculationParameter {
            get => GetString(nameof(OpensDialogForEditingCalculationParameter), string.Empty);
        }
        
        public static string OpensDialogForEditingCalculationRequrement {
            get => GetString(nameof(OpensDialogForEditingCalculationRequrement), string.Empty);
        }
        
        public static string OpensDialogForEditingCalculationVariant {
            get => GetString(nameof(OpensDialogForEditingCalculationVariant), string.Empty);
        }
        
        public static string OpensDialogForEditingTable {
            get => GetString(nameof(OpensDialogForEditingTable), string.Empty);
        }
        
        public static string OpensDialogForSelectingSlide {
            get => GetString(nameof(OpensDialogForSelectingSlide), string.Empty);
        }
        
        public static string OpensDialogWithMaterialProperties {
            get => GetString(nameof(OpensDialogWithMaterialProperties), string.Empty);
        }
        
        public static string OpensGuideForSelectingCalculation {
            get => GetString(nameof(OpensGuideForSelectingCalculation), string.Empty);
        }
        
        public static string OpensGuideForSelectingMaterial {
            get => GetString(nameof(OpensGuideForSelectingMaterial), string.Empty);
        }
        
        public static string OpensGuideForSelectingMeasurementUnit {
            get => GetString(nameof(OpensGuideForSelectingMeasurementUnit), string.Empty);
        }
        
        public static string OpensGuideForSelectingPropertyDescription {
            get => GetString(nameof(OpensGuideForSelectingPropertyDescription), string.Empty);
        }
        
        public static string OpensTableForSelectingValue {
            get => GetString(nameof(OpensTableForSelectingValue), string.Empty);
        }
        
        public static string Operators {
            get => GetString(nameof(Operators), string.Empty);
        }
        
        public static string ParameterFromGuide {
            get => GetString(nameof(ParameterFromGuide), string.Empty);
        }
        
        public static string ParametersFromGuide {
            get => GetString(nameof(ParametersFromGuide), string.Empty);
        }
        
        public static string ParametersReportTemplateNotFound {
            get => GetString(nameof(ParametersReportTemplateNotFound), string.Empty);
        }
        
        public static string ParameterUsedIn_AnotherParameters {
            get => GetString(nameof(ParameterUsedIn_AnotherParameters), string.Empty);
        }
        
        public static string PrintsReport {
            get => GetString(nameof(PrintsReport), string.Empty);
        }
        
        public static string RaisesSelectedCalculationParameter {
            get => GetString(nameof(RaisesSelectedCalculationParameter), string.Empty);
        }
        
        public static string RemoveCalcParameterQuestion {
            get => GetString(nameof(RemoveCalcParameterQuestion), string.Empty);
        }
        
        public static string RemoveCalcRequirementQuestion {
            get => GetString(nameof(RemoveCalcRequirementQuestion), string.Empty);
        }
        
        public static string RemoveCalculationQuestion {
            get => GetString(nameof(RemoveCalculationQuestion), string.Empty);
        }
        
        public static string RemoveCalculationsGroupQuestion {
            get => GetString(nameof(RemoveCalculationsGroupQuestion), string.Empty);
        }
        
        public static string RemoveCalcVariantQuestion {
            get => GetString(nameof(RemoveCalcVariantQuestion), string.Empty);
        }
        
        public static string RemoveCalcVariantsMaterialsQuestion {
            get => GetString(nameof(RemoveCalcVariantsMaterialsQuestion), string.Empty);
        }
        
        public static string RemoveCurrentColumn {
            get => GetString(nameof(RemoveCurrentColumn), string.Empty);
        }
        
        public static string RemoveCurrentRow {
            get => GetString(nameof(RemoveCurrentRow), string.Empty);
        }
        
        public static string RemoveFirstColumn {
            get => GetString(nameof(RemoveFirstColumn), string.Empty);
        }
        
        public static string RemoveFirstRow {
            get => GetString(nameof(RemoveFirstRow), string.Empty);
        }
        
        public static string RemoveLastColumn {
            get => GetString(nameof(RemoveLastColumn), string.Empty);
        }
        
        public static string RemoveLastRow {
            get => GetString(nameof(RemoveLastRow), string.Empty);
        }
        
        public static string RemovesCalculationVariantFromDocument {
            get => GetString(nameof(RemovesCalculationVariantFromDocument), string.Empty);
        }
        
        public static string RemovesSlideFromDatabase {
            get => GetString(nameof(RemovesSlideFromDatabase), string.Empty);
        }
        
        public static string RemoveTableQuestion {
            get => GetString(nameof(RemoveTableQuestion), string.Empty);
        }
        
        public static string RemovingElementsFromTable {
            get => GetString(nameof(RemovingElementsFromTable), string.Empty);
        }
        
        public static string ReportConstructed {
            get => GetString(nameof(ReportConstructed), string.Empty);
        }
        
        public static string Requirements {
            get => GetString(nameof(Requirements), string.Empty);
        }
        
        public static string RunCalculationsForConversion {
            get => GetString(nameof(RunCalculationsForConversion), string.Empty);
        }
        
        public static string RunDataBaseConversionQuestion {
            get => GetString(nameof(RunDataBaseConversionQuestion), string.Empty);
        }
        
        public static string SavesCalculationToFile {
            get => GetString(nameof(SavesCalculationToFile), string.Empty);
        }
        
        public static string SavesTableToDatabase {
            get => GetString(nameof(SavesTableToDatabase), string.Empty);
        }
        
        public static string SaveTable {
            get => GetString(nameof(SaveTable), string.Empty);
        }
        
        public static string SaveTableQuestion {
            get => GetString(nameof(SaveTableQuestion), string.Empty);
        }
        
        public static string ScriptContainsNoErrors {
            get => GetString(nameof(ScriptContainsNoErrors), string.Empty);
        }
        
        public static string SelectCalculation {
            get => GetString(nameof(SelectCalculation), string.Empty);
        }
        
        public static string SelectCalculationTitle {
            get => GetString(nameof(SelectCalculationTitle), string.Empty);
        }
        
        public static string SelectMaterial {
            get => GetString(nameof(SelectMaterial), string.Empty);
        }
        
        public static string SelectTableValue {
            get => GetString(nameof(SelectTableValue), string.Empty);
        }
        
        public static string SelectTableValueTitle {
            get => GetString(nameof(SelectTableValueTitle), string.Empty);
        }
        
        public static string SetAsDefault {
            get => GetString(nameof(SetAsDefault), string.Empty);
        }
        
        public static string SetCalculationQuestion {
            get => GetString(nameof(SetCalculationQuestion), string.Empty);
        }
        
        public static string SetMaterialQuestion {
            get => GetString(nameof(SetMaterialQuestion), string.Empty);
        }
        
        public static string SetsSelectedCalcVariantAsDefault {
            get => GetString(nameof(SetsSelectedCalcVariantAsDefault), string.Empty);
        }
        
        public static string ShowConfigurationDialogQuestion {
            get => GetString(nameof(ShowConfigurationDialogQuestion), string.Empty);
        }
        
        public static string ShowScriptCompilationErrorsQuestion {
            get => GetString(nameof(ShowScriptCompilationErrorsQuestion), string.Empty);
        }
        
        public static string ShowsListOfAssociatedParameters {
            get => GetString(nameof(ShowsListOfAssociatedParameters), string.Empty);
        }
        
        public static string ShowTableValuesIn {
            get => GetString(nameof(ShowTableValuesIn), string.Empty);
        }
        
        public static string SlideSelectionFilter {
            get => GetString(nameof(SlideSelectionFilter), string.Empty);
        }
        
        public static string SortamentExDoesNotBelongToTheDocumentMaterial {
            get => GetString(nameof(SortamentExDoesNotBelongToTheDocumentMaterial), string.Empty);
        }
        
        public static string SortamentExDoesNotBelongToTheSortamentOfDocumentMaterial {
            get => GetString(nameof(SortamentExDoesNotBelongToTheSortamentOfDocumentMaterial), string.Empty);
        }
        
        public static string SpecifiedCalculationNotSuTableForMaterial {
            get => GetString(nameof(SpecifiedCalculationNotSuTableForMaterial), string.Empty);
        }
        
        public static string SpecifiedMaterialNotFitForCalculation {
            get => GetString(nameof(SpecifiedMaterialNotFitForCalculation), string.Empty);
        }
        
        public static string SpecifiedMaterialNotPassTests {
            get => GetString(nameof(SpecifiedMaterialNotPassTests), string.Empty);
        }
        
        public static string SwitchesToListView {
            get => GetString(nameof(SwitchesToListView), string.Empty);
        }
        
        public static string SwitchesToListViewWithGroups {
            get => GetString(nameof(SwitchesToListViewWithGroups), string.Empty);
        }
        
        public static string SwitchesToTableView {
            get => GetString(nameof(SwitchesToTableView), string.Empty);
        }
        
        public static string Table_DataWasChanged {
            get => GetString(nameof(Table_DataWasChanged), string.Empty);
        }
        
        public static string TableAssciatedParametersTitle {
            get => GetString(nameof(TableAssciatedParametersTitle), string.Empty);
        }
        
        public static string TableContentEditorTitle {
            get => GetString(nameof(TableContentEditorTitle), string.Empty);
        }
        
        public static string TableDataWasChanged {
            get => GetString(nameof(TableDataWasChanged), string.Empty);
        }
        
        public static string TabledParameter {
            get => GetString(nameof(TabledParameter), string.Empty);
        }
        
        public static string TabledParameters {
            get => GetString(nameof(TabledParameters), string.Empty);
        }
        
        public static string TableHasAssociatedParameters {
            get => GetString(nameof(TableHasAssociatedParameters), string.Empty);
        }
        
        public static string TableIncomingParameters {
            get => GetString(nameof(TableIncomingParameters), string.Empty);
        }
        
        public static string TableName {
            get => GetString(nameof(TableName), string.Empty);
        }
        
        public static string TableValuesInBase {
            get => GetString(nameof(TableValuesInBase), string.Empty);
        }
        
        public static string TableValuesInUser {
            get => GetString(nameof(TableValuesInUser), string.Empty);
        }
        
        public static string TableWithSomeNameAlreadyExist {
            get => GetString(nameof(TableWithSomeNameAlreadyExist), string.Empty);
        }
        
        public static string TemplateEditorTitle {
            get => GetString(nameof(TemplateEditorTitle), string.Empty);
        }
        
        public static string TestScript {
            get => GetString(nameof(TestScript), string.Empty);
        }
        
        public static string Text {
            get => GetString(nameof(Text), string.Empty);
        }
        
        public static string TextParameter {
            get => GetString(nameof(TextParameter), string.Empty);
        }
        
        public static string TextParameters {
            get => GetString(nameof(TextParameters), string.Empty);
        }
        
        public static string TriesCompileScript {
            get => GetString(nameof(TriesCompileScript), string.Empty);
        }
        
        public static string UnknownParameter {
            get => GetString(nameof(UnknownParameter), string.Empty);
        }
        
        public static string UnknownParameters {
            get => GetString(nameof(UnknownParameters), string.Empty);
        }
        
        public static string UnknownValue {
            get => GetString(nameof(UnknownValue), string.Empty);
        }
        
        public static string UnmergeCells {
            get => GetString(nameof(UnmergeCells), string.Empty);
        }
        
        public static string UpdateDataTitle {
            get => GetString(nameof(UpdateDataTitle), string.Empty);
        }
        
        public static string UserParameter {
            get => GetString(nameof(UserParameter), string.Empty);
        }
        
        public static string UserParameters {
            get => GetString(nameof(UserParameters), string.Empty);
        }
        
        public static string ValueSource {
            get => GetString(nameof(ValueSource), string.Empty);
        }
        
        public static string XmlFiles {
            get => GetString(nameof(XmlFiles), string.Empty);
        }
        
        public static string Node_NotFoundInProfilesStorage {
            get => GetString(nameof(Node_NotFoundInProfilesStorage), string.Empty);
        }
        
        public static string UnitsCount {
            get => GetString(nameof(UnitsCount), string.Empty);
        }
        
        public static string CopiesSelectedTable {
            get => GetString(nameof(CopiesSelectedTable), string.Empty);
        }
        
        public static string Create {
            get => GetString(nameof(Create), string.Empty);
        }
        
        public static string ParametersFilter {
            get => GetString(nameof(ParametersFilter), string.Empty);
        }
        
        public static string SearchByParameters {
            get => GetString(nameof(SearchByParameters), string.Empty);
        }
        
        public static string NoParametersWereFoundByFilterConditions {
            get => GetString(nameof(NoParametersWereFoundByFilterConditions), string.Empty);
        }
        
        public static string CopyCalcVariant {
            get => GetString(nameof(CopyCalcVariant), string.Empty);
        }
        
        public static string OpensDialogForCopyCalculationVariant {
            get => GetString(nameof(OpensDialogForCopyCalculationVariant), string.Empty);
        }
        
        public static string AddCopyCalcVariantTitle {
            get => GetString(nameof(AddCopyCalcVariantTitle), string.Empty);
        }
        
        public static string CopiesIdSelectedCalculation {
            get => GetString(nameof(CopiesIdSelectedCalculation), string.Empty);
        }
        
        public static string CopyIdCalculation {
            get => GetString(nameof(CopyIdCalculation), string.Empty);
        }
        
        public static string InfoAboutCalculationVariant {
            get => GetString(nameof(InfoAboutCalculationVariant), string.Empty);
        }
        
        public static string OpensDialogForInfoAboutCalculationVariant {
            get => GetString(nameof(OpensDialogForInfoAboutCalculationVariant), string.Empty);
        }
        
        public static string ParameterType {
            get => GetString(nameof(ParameterType), string.Empty);
        }
        
        public static string ValueType {
            get => GetString(nameof(ValueType), string.Empty);
        }
        
        public static string ParameterDesignationAlreadyInUse {
            get => GetString(nameof(ParameterDesignationAlreadyInUse), string.Empty);
        }
        
        public static string OpensTableContentEditDialog {
            get => GetString(nameof(OpensTableContentEditDialog), string.Empty);
        }
        
        public static string Name {
            get => GetString(nameof(Name), string.Empty);
        }
        
        public static string DisplayName {
            get => GetString(nameof(DisplayName), string.Empty);
        }
        
        public static string CellValue {
            get => GetString(nameof(CellValue), string.Empty);
        }
        
        public static string ValueSourceType {
            get => GetString(nameof(ValueSourceType), string.Empty);
        }
        
        public static string OpensDialogForAddingCalculation {
            get => GetString(nameof(OpensDialogForAddingCalculation), string.Empty);
        }
        
        public static string AddCalculation {
            get => GetString(nameof(AddCalculation), string.Empty);
        }
        
        public static string AddGroup {
            get => GetString(nameof(AddGroup), string.Empty);
        }
        
        public static string CreateInRoot {
            get => GetString(nameof(CreateInRoot), string.Empty);
        }
        
        public static string AddGroupTitle {
            get => GetString(nameof(AddGroupTitle), string.Empty);
        }
        
        public static string AddDots {
            get => GetString(nameof(AddDots), string.Empty);
        }
        
        public static string Visibility {
            get => GetString(nameof(Visibility), string.Empty);
        }
        
        public static string AddColumn {
            get => GetString(nameof(AddColumn), string.Empty);
        }
        
        public static string AddRow {
            get => GetString(nameof(AddRow), string.Empty);
        }
        
        public static string AddingColumnsToTable {
            get => GetString(nameof(AddingColumnsToTable), string.Empty);
        }
        
        public static string AddingRowsToTable {
            get => GetString(nameof(AddingRowsToTable), string.Empty);
        }
        
        public static string MergeCells {
            get => GetString(nameof(MergeCells), string.Empty);
        }
        
        public static string RemoveColumn {
            get => GetString(nameof(RemoveColumn), string.Empty);
        }
        
        public static string RemoveRow {
            get => GetString(nameof(RemoveRow), string.Empty);
        }
        
        public static string RemovingColumnsFromTable {
            get => GetString(nameof(RemovingColumnsFromTable), string.Empty);
        }
        
        public static string RemovingRowsFromTable {
            get => GetString(nameof(RemovingRowsFromTable), string.Empty);
        }
        
        public static string RestrictionType {
            get => GetString(nameof(RestrictionType), string.Empty);
        }
        
        public static string MinimumMustBeLessThanMaximum {
            get => GetString(nameof(MinimumMustBeLessThanMaximum), string.Empty);
        }
        
        public static string AddGroupToRoot {
            get => GetString(nameof(AddGroupToRoot), string.Empty);
        }
        
        public static string AddCalculationToRoot {
            get => GetString(nameof(AddCalculationToRoot), string.Empty);
        }
        
        public static string OpensDialogForAddingGroupToRoot {
            get => GetString(nameof(OpensDialogForAddingGroupToRoot), string.Empty);
        }
        
        public static string OpensDialogForAddingCalculationToRoot {
            get => GetString(nameof(OpensDialogForAddingCalculationToRoot), string.Empty);
        }
        
        public static string FailedToReadIntegrationResult {
            get => GetString(nameof(FailedToReadIntegrationResult), string.Empty);
        }
        
        public static string PropertyDefinitionSelection {
            get => GetString(nameof(PropertyDefinitionSelection), string.Empty);
        }
        
        public static string DescriptionOf_NotFoundInProductsKit {
            get => GetString(nameof(DescriptionOf_NotFoundInProductsKit), string.Empty);
        }
        
        public static string Polynom {
            get => GetString(nameof(Polynom), string.Empty);
        }
        
        public static string CellsUnmerging {
            get => GetString(nameof(CellsUnmerging), string.Empty);
        }
        
        public static string ValueMinMax {
            get => GetString(nameof(ValueMinMax), string.Empty);
        }
        
        public static string AddGroupToRootTitle {
            get => GetString(nameof(AddGroupToRootTitle), string.Empty);
        }
        
        public static string AddCalculationToRootTitle {
            get => GetString(nameof(AddCalculationToRootTitle), string.Empty);
        }
        
        public static string DeletingParameterCanCauseErrors {
            get => GetString(nameof(DeletingParameterCanCauseErrors), string.Empty);
        }
        
        public static string ObtainedFromTable {
            get => GetString(nameof(ObtainedFromTable), string.Empty);
        }
        
        public static string PasteSelectedTextDescription {
            get => GetString(nameof(PasteSelectedTextDescription), string.Empty);
        }
        
        public static string UndoDescription {
            get => GetString(nameof(UndoDescription), string.Empty);
        }
        
        public static string RedoDescription {
            get => GetString(nameof(RedoDescription), string.Empty);
        }
        
        public static string CreateFunctionDescription {
            get => GetString(nameof(CreateFunctionDescription), string.Empty);
        }
        
        public static string GroupDots {
            get => GetString(nameof(GroupDots), string.Empty);
        }
        
        public static string CalculationDots {
            get => GetString(nameof(CalculationDots), string.Empty);
        }
        
        public static string HeadGroupDots {
            get => GetString(nameof(HeadGroupDots), string.Empty);
        }
        
        public static string HeadCalculationDots {
            get => GetString(nameof(HeadCalculationDots), string.Empty);
        }
        
        public static string OpensDialogForAddingGroupOrCalculation {
            get => GetString(nameof(OpensDialogForAddingGroupOrCalculation), string.Empty);
        }
        
        public static string AddGroupOrCalculationDots {
            get => GetString(nameof(AddGroupOrCalculationDots), string.Empty);
        }
        
        public static string CreateValueRestriction {
            get => GetString(nameof(CreateValueRestriction), string.Empty);
        }
        
        public static string EditValueRestriction {
            get => GetString(nameof(EditValueRestriction), string.Empty);
        }
        
        public static string DeleteValueRestriction {
            get => GetString(nameof(DeleteValueRestriction), string.Empty);
        }
        
        public static string CreateGroupTitle {
            get => GetString(nameof(CreateGroupTitle), string.Empty);
        }
        
        public static string CreateCalculationTitle {
            get => GetString(nameof(CreateCalculationTitle), string.Empty);
        }
        
        public static string CreateHeadGroupTitle {
            get => GetString(nameof(CreateHeadGroupTitle), string.Empty);
        }
        
        public static string CreateHeadCalculationTitle {
            get => GetString(nameof(CreateHeadCalculationTitle), string.Empty);
        }
        
        public static string CreateParameterTitle {
            get => GetString(nameof(CreateParameterTitle), string.Empty);
        }
        
        public static string CreateRequirementTitle {
            get => GetString(nameof(CreateRequirementTitle), string.Empty);
        }
        
        public static string CreateTableTitle {
            get => GetString(nameof(CreateTableTitle), string.Empty);
        }
        
        public static string OpensDialogForCreatingParameter {
            get => GetString(nameof(OpensDialogForCreatingParameter), string.Empty);
        }
        
        public static string OpensDialogForCreatingCalculationRequrement {
            get => GetString(nameof(OpensDialogForCreatingCalculationRequrement), string.Empty);
        }
        
        public static string OpensDialogForCreatingTable {
            get => GetString(nameof(OpensDialogForCreatingTable), string.Empty);
        }
        
        public static string CreateDots {
            get => GetString(nameof(CreateDots), string.Empty);
        }
        
        public static string EditDots {
            get => GetString(nameof(EditDots), string.Empty);
        }
        
        public static string SelectDots {
            get => GetString(nameof(SelectDots), string.Empty);
        }
        
        public static string CutSelectedTextDescription {
            get => GetString(nameof(CutSelectedTextDescription), string.Empty);
        }
        
        public static string UserDefined {
            get => GetString(nameof(UserDefined), string.Empty);
        }
        
        public static string CopySelectedTextDescription {
            get => GetString(nameof(CopySelectedTextDescription), string.Empty);
        }
        
        public static string MaterialsReferenceBookSelecting {
            get => GetString(nameof(MaterialsReferenceBookSelecting), string.Empty);
        }
        
        public static string PolynomStoragesSettings {
            get => GetString(nameof(PolynomStoragesSettings), string.Empty);
        }
        
        public static string MaterialsReferenceBook {
            get => GetString(nameof(MaterialsReferenceBook), string.Empty);
        }
        
        public static string PasteInRoot {
            get => GetString(nameof(PasteInRoot), string.Empty);
        }
        
        public static string MoveCalcParameterQuestion {
            get => GetString(nameof(MoveCalcParameterQuestion), string.Empty);
        }
        
        public static string MovingParameterCanCauseErrors {
            get => GetString(nameof(MovingParameterCanCauseErrors), string.Empty);
        }
        
        public static string CopyParameterTitle {
            get => GetString(nameof(CopyParameterTitle), string.Empty);
        }
        
        public static string MoveParameterTitle {
            get => GetString(nameof(MoveParameterTitle), string.Empty);
        }
        
        public static string Maintenance {
            get => GetString(nameof(Maintenance), string.Empty);
        }
    }
}
