/*
 * Builds a new DocumentDto from a SimpleObject tree on a background thread and reports progress
 * through RaiseUpdateProgressEvent. UpdateFunc sorts the top-level children by Class: calculation
 * variants become CalculationDto entries, attribute objects become DocumentAttributeDto entries,
 * and the rest become external objects. CreateCalculation walks each variant's children and turns
 * its "Calculation" child into source data, tables, parameters and requirements through
 * CreateTable, CreateParameter and CreateRequirement. A missing mandatory attribute throws
 * FormatException, which ends the whole conversion and is reported as a failure event. Callers
 * call Start and then Wait before they read Document.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Welletec.Calculations.Web;
using Welletec.Calculations.Web.DataModels;
using Welletec.Collections;
using Welletec.Data.Models;
using Welletec.Extensions;
using Welletec.Helpers;
using Welletec.Localizing;
using Welletec.MatNorm.DataModels;
using Welletec.Measurements;

namespace Welletec.MatNorm;

internal class V32UpdateManager : UpdateManagerBase
{
    /// <summary>
    /// The worker thread fills this without locking, so read it only after Wait has returned.
    /// </summary>
    public readonly DocumentDto Document;

    private readonly SimpleObject _Data;
    private readonly AutoResetEvent _ThreadStopEvent;
    private readonly Thread _UpdateThread;

    public V32UpdateManager(SimpleObject data)
    {
        _Data = data;
        // The thread is created here but not started. Start must be called once, because starting
        // a Thread a second time throws ThreadStateException.
        _UpdateThread = new Thread(UpdateFunc);
        _ThreadStopEvent = new AutoResetEvent(false);
        Document = new DocumentDto();
    }

    public override void Start()
    {
        _UpdateThread.Start();
    }

    public override void Stop()
    {
        _ThreadStopEvent.Set();
    }

    public override void Wait()
    {
        // Join returns once UpdateFunc has finished. Every exception is caught inside UpdateFunc,
        // so Join also returns after a failed conversion.
        _UpdateThread.Join();
    }

    private void UpdateFunc()
    {
        try
        {
            string processDescription = "Преобразование документа.";
            // On success listeners receive 0 of 1, then 1 of 1, then an event with an empty
            // description. On failure the catch block sends a single event with zero counts and
            // the exception message.
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(processDescription, 0, 1));

            // If the source id does not parse, or parses to Guid.Empty, a fresh Guid is used, so
            // the document never gets an empty id.
            if (Guid.TryParse(_Data.Id, out Guid id) && id != Guid.Empty)
                Document.Id = id;
            else
                Document.Id = Guid.NewGuid();

            // The four excluded classes are handled by the two loops below. Objects of the single
            // listed class id are also dropped when they have a "NotRequired" attribute; its value
            // is not inspected.
            foreach (SimpleObject item in _Data.Objects.Where(item => item.Class != "CalcsCalcVariant" &&
                                                                       item.Class != "MNCalcVariant" &&
                                                                       item.Class != "MNAttribute" &&
                                                                       item.Class != "CalcsAttribute").Where(
                         item => item.Class != "4F2717AD01AB09548A6B82B0D6C31029" ||
                                 !item.Attributes.Contains("NotRequired")))
                Document.ExternalObjects.Add(CreateExternalObject(item));

            // The lists are filled in this order: external objects, attributes, calculations. Each
            // list keeps source order. An exception part way through leaves Document partly
            // filled.
            foreach (SimpleObject item in _Data.Objects.Where(item => item.Class is "MNAttribute" or "CalcsAttribute"))
                Document.Attributes.Add(CreateAttribute(item));

            foreach (SimpleObject item in
                     _Data.Objects.Where(item => item.Class is "CalcsCalcVariant" or "MNCalcVariant"))
                Document.Calculations.Add(CreateCalculation(item));
            
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(processDescription, 1, 1 ));
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(string.Empty));
        }
        catch (Exception exception)
        {
            // This also catches the FormatException thrown by the Create methods, so a missing
            // mandatory attribute reaches listeners only as this message.
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(string.Empty, 0, 0, exception.Message));
        }
    }

    /// <summary>
    /// Location falls back to the object's id. IsReferenceRequired keeps its default of true.
    /// </summary>
    private ExternalObjectDto CreateExternalObject(SimpleObject obj)
    {
        string location = obj.Id;
        if (obj.Attributes.Contains("Location") == true)
            location = obj.Attributes["Location"].Value;

        // The name is taken from the first non-empty of Designation, DisplayName and Name. If none
        // of them exists, the name is an empty string.
        string name = string.Empty;
        if (obj.Attributes.Contains("Designation") == true)
            name = obj.Attributes["Designation"].Value;
        if (string.IsNullOrEmpty(name) && obj.Attributes.Contains("DisplayName") == true)
            name = obj.Attributes["DisplayName"].Value;
        if (string.IsNullOrEmpty(name) && obj.Attributes.Contains("Name") == true)
        {
            name = obj.Attributes["Name"].Value;
            if (obj.Attributes.Contains("Document") == true)
            {
                string document = obj.Attributes["Document"].Value;
                // Document text is appended only when the name does not already contain it. For
                // example Name "Pipe" with Document "Spec-7" gives "Pipe Spec-7", while Name "Pipe
                // Spec-7" stays unchanged. An empty Document is always contained, so nothing is
                // appended.
                if (!name.Contains(document))
                    name += " " + document;
            }
        }

        return new ExternalObjectDto() { Location = location, Name = name };
    }

    private DocumentAttributeDto CreateAttribute(SimpleObject obj)
    {
        DocumentAttributeDto data = new DocumentAttributeDto();

        // An unparsable id leaves data.Id at Guid.Empty.
        if (Guid.TryParse(obj.Id, out Guid id))
            data.Id = id;

        // The two known attribute ids get a default name from shared resources. Any other unnamed
        // attribute throws, and that aborts the whole conversion.
        if (obj.Attributes.Contains("Name") == true)
            data.Name = obj.Attributes["Name"].Value;
        else if (data.Id == Identifiers.DocumentNameAttrId)
            data.Name = Welletec.Resources.Name;
        else if (data.Id == Identifiers.DocumentDesignationAttrId)
            data.Name = Welletec.Resources.Designation;
        else
            throw new FormatException(Resources.AttributeMustHaveName);

        data.Value = obj.Attributes.Contains("Value")
            ? obj.Attributes["Value"].Value
            : string.Empty;

        if (obj.Attributes.Contains("ReadOnly") == true)
        {
            // bool.TryParse accepts only "true" or "false", in any letter case. Any other text
            // yields false, so "1" clears the flag. When the attribute is absent, the defaults
            // stay: read-only false and visible true.
            bool.TryParse(obj.Attributes["ReadOnly"].Value, out bool isReadOnly);
            data.IsReadOnly = isReadOnly;
        }

        if (obj.Attributes.Contains("Visible") == true)
        {
            bool.TryParse(obj.Attributes["Visible"].Value, out bool isVisible);
            data.IsVisible = isVisible;
        }

        return data;
    }

    private CalculationDto CreateCalculation(SimpleObject obj)
    {
        CalculationDto data = new CalculationDto();

        // Source, Tables, Parameters, Requirements and ExternalObjects already exist because the
        // CalculationDto constructor creates them.
        if (Guid.TryParse(obj.Id, out Guid id))
            data.Id = id;

        if (obj.Attributes.Contains("Name") == true)
            data.Name = obj.Attributes["Name"].Value;
        else
            data.Name = Welletec.MatNorm.Resources.CalcVariantDefaultName;

        if (obj.Attributes.Contains("IsDefault") == true)
        {
            bool.TryParse(obj.Attributes["IsDefault"].Value, out bool isDefault);
            data.IsDefault = isDefault;
        }

        data.CalculationErrors = obj.Attributes.Contains("CalculationErrors")
            ? obj.Attributes["CalculationErrors"].Value
            : string.Empty;

        // ReSharper disable once LoopCanBePartlyConvertedToQuery
        foreach (SimpleObject child in obj.Objects)
        {
            // Each "Calculation" child overwrites the Source fields and appends its items. With
            // several such children the lists accumulate and Source reflects the last one. Every
            // other child becomes an external object.
            if (child.Class == "Calculation")
            {
                data.Source.Location = child.Id;

                if (child.Attributes.Contains("Name") == true)
                    data.Source.Name = child.Attributes["Name"].Value;
                else
                    throw new FormatException(Resources.CalculationMustHaveName);

                data.Source.InheritancePath = child.Attributes.Contains("InheritancePath")
                    ? child.Attributes["InheritancePath"].Value
                    : string.Empty;

                foreach (SimpleObject tableObject in child.Objects.Where(item => item.Class == "CalcsTable"))
                    data.Tables.Add(CreateTable(tableObject));

                // Parameters that have no attributes at all are skipped here instead of throwing
                // in CreateParameter.
                foreach (SimpleObject parameterObject in child.Objects.Where(
                             item => item.Class == "CalcParameter" && item.Attributes.Count > 0))
                    data.Parameters.Add(CreateParameter(parameterObject));

                foreach (SimpleObject requirementObject in child.Objects.Where(item => item.Class == "CalcRequirement"))
                    data.Requirements.Add(CreateRequirement(requirementObject));
            }
            else
                data.ExternalObjects.Add(CreateExternalObject(child));
        }

        return data;
    }

    /// <summary>
    /// Unlike attributes, parameters and requirements, a table must have a parsable id. Name and
    /// Content are also mandatory.
    /// </summary>
    private TableDto CreateTable(SimpleObject obj)
    {
        TableDto table = new TableDto();

        if (Guid.TryParse(obj.Id, out Guid id))
            table.Id = id;
        else
            throw new FormatException(Resources.TableMustHaveId);

        if (obj.Attributes != null && obj.Attributes.Contains("Name") == true)
            table.Name = obj.Attributes["Name"].Value;
        else
            throw new FormatException(Resources.TableMustHaveName);

        if (obj.Attributes.Contains("Content") == true)
        {
            // The Content text is parsed into a data table, and its styles, columns, rows and
            // cells are moved onto the TableDto.
            DataTableDto dataTableDto = DataTableReaderWriter.Read(obj.Attributes["Content"].Value)
                .ToDto();
            table.Styles = dataTableDto.Styles;
            table.Columns = dataTableDto.Columns;
            table.Rows = dataTableDto.Rows;
            table.Cells = dataTableDto.Cells;
        }
        else
            throw new FormatException(Resources.TableMustHaveContent);

        table.MeasurementsUnitId = obj.Attributes.Contains("MUnitId")
            ? obj.Attributes["MUnitId"].Value
            : string.Empty;

        return table;
    }

    /// <summary>
    /// The checks run in this order: Name, Designation, TypeId, OrderStep, ValueTypeId,
    /// ValueSource. The first one that is missing decides which FormatException is thrown.
    /// </summary>
    private ParameterDto CreateParameter(SimpleObject obj)
    {
        ParameterDto parameter = new ParameterDto();

        if (Guid.TryParse(obj.Id, out Guid id))
            parameter.Id = id;

        if (obj.Attributes.Contains("Name") == true)
            parameter.Name = obj.Attributes["Name"].Value;
        else
            throw new FormatException(Resources.ParameterMustHaveName);

        if (obj.Attributes.Contains("Designation") == true)
            parameter.Designation = obj.Attributes["Designation"].Value;
        else
            throw new FormatException(Resources.ParameterMustHaveCode);

        if (obj.Attributes.Contains("Description") == true)
            parameter.Description = obj.Attributes["Description"].Value;

        int typeId;
        if (obj.Attributes.Contains("TypeId") == true)
        {
            // For example "3" becomes (ParameterType)3, while "0", "7" or "abc" throw the
            // out-of-range error.
            if (int.TryParse(obj.Attributes["TypeId"].Value, out typeId) == false || typeId is < 1 or > 6)
                throw new FormatException(Resources.ParameterTypeIdIsOutOfRange);
            parameter.Type = (ParameterType)typeId;
        }
        else
            throw new FormatException(Resources.ParameterMustHaveTypeId);

        if (obj.Attributes.Contains("Visible") == true)
        {
            bool.TryParse(obj.Attributes["Visible"].Value, out bool visible);
            parameter.IsVisible = visible;
        }

        if (obj.Attributes.Contains("OrderStep") == true)
        {
            // OrderStep must be present, but unparsable text silently becomes 0.
            int.TryParse(obj.Attributes["OrderStep"].Value, out int orderStep);
            parameter.OrderStep = orderStep;
        }
        else
            throw new FormatException(Resources.ParameterMustHaveOrderStep);

        int valueTypeId;
        V3ParameterValueType valueType;
        if (obj.Attributes.Contains("ValueTypeId") == true)
        {
            // Unlike TypeId, 0 is accepted here, so the allowed range is 0 to 6.
            if (int.TryParse(obj.Attributes["ValueTypeId"].Value, out valueTypeId) == false || valueTypeId is < 0 or > 6)
                throw new FormatException(Resources.ParameterValueTypeIdIsOutOfRange);

            valueType = (V3ParameterValueType)valueTypeId;
        }
        else
            throw new FormatException(Resources.ParameterMustHaveValueTypeId);

        string? valueSource;
        // ValueSource must be present but may be empty. Each value-type branch below either keeps
        // it as text or turns it into restrictions.
        if (obj.Attributes.Contains("ValueSource") == true)
            valueSource = obj.Attributes["ValueSource"].Value;
        else
            throw new FormatException(Resources.ParameterMustHaveValueSource);

        string currentValue = string.Empty;
        if (obj.Attributes.Contains("Value") == true)
            currentValue = obj.Attributes["Value"].Value;

        string measurementsUnitId = string.Empty;
        if (obj.Attributes.Contains("MUnitId") == true)
            measurementsUnitId = obj.Attributes["MUnitId"].Value;

        // UserMUnitId overrides MUnitId whenever it is present, even if it is empty. An empty
        // result means the numeric branches below set no unit.
        if (obj.Attributes.Contains("UserMUnitId") == true)
            measurementsUnitId = obj.Attributes["UserMUnitId"].Value;

        // Only the Number and Unknown branches copy the source text to parameter.ValueSource. The
        // others encode it into Restrictions and leave ValueSource at its default of an empty
        // string.
        switch (valueType)
        {
            case V3ParameterValueType.Number:
                DoubleParameterValueDto numberValue = new DoubleParameterValueDto();
                // Invariant culture with NumberStyles.Float accepts "2.5e3" as 2500. "1,5" fails
                // to parse, and Value then stays 0.
                if (double.TryParse(currentValue, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out double parsedNumber) == true)
                    numberValue.Value = parsedNumber;
                if (string.IsNullOrEmpty(measurementsUnitId) == false)
                    numberValue.MeasurementsUnitId = measurementsUnitId;
                parameter.Value = numberValue;

                parameter.ValueSource = valueSource ?? string.Empty;
                break;

            case V3ParameterValueType.NumbersRange:
                DoubleParameterValueDto rangeValue = new DoubleParameterValueDto();
                if (double.TryParse(currentValue, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out double parsedRangeNumber) == true)
                    rangeValue.Value = parsedRangeNumber;
                if (string.IsNullOrEmpty(measurementsUnitId) == false)
                    rangeValue.MeasurementsUnitId = measurementsUnitId;
                
                rangeValue.Restrictions = new DoubleParameterValueRestrictionsDto()
                    { Type = DoubleParameterValueRestrictionsType.Range };
                
                if (string.IsNullOrEmpty(valueSource) == false)
                {
                    // Empty entries are removed first, so ";0;;100" gives [0, 100], and entries
                    // after the second are ignored. If fewer than two entries remain, or either
                    // one fails to parse, the range becomes unbounded from negative to positive
                    // infinity.
                    string[] values = valueSource.Split(';', StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > 1 && 
                        double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out double minimum) == true &&
                        double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out double maximum) == true)
                    {
                        rangeValue.Restrictions.AllowableValues = [minimum, maximum];
                    }
                    else
                    {
                        rangeValue.Restrictions.AllowableValues = [double.NegativeInfinity, double.PositiveInfinity];
                    }
                }
                else
                {
                    rangeValue.Restrictions.AllowableValues = [double.NegativeInfinity, double.PositiveInfinity];
                }

                parameter.Value = rangeValue;
                break;

            case V3ParameterValueType.NumbersEnum:
                DoubleParameterValueDto listValue = new DoubleParameterValueDto();
                if (double.TryParse(currentValue, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out double parsedListNumber) == true)
                    listValue.Value = parsedListNumber;
                if (string.IsNullOrEmpty(measurementsUnitId) == false)
                    listValue.MeasurementsUnitId = measurementsUnitId;

                listValue.Restrictions = new DoubleParameterValueRestrictionsDto()
                    { Type = DoubleParameterValueRestrictionsType.List };

                if (string.IsNullOrEmpty(valueSource) == false)
                {
                    string[] values = valueSource.Split(';', StringSplitOptions.RemoveEmptyEntries);
                    // Entries that do not parse are dropped silently, so "1;2;x;3" gives [1, 2,
                    // 3]. An empty source still produces List restrictions, but with no values.
                    foreach (string valueString in values)
                    {
                        if (double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out double value) == true)
                            listValue.Restrictions.AllowableValues.Add(value);
                    }
                }
                
                parameter.Value = listValue;
                break;

            // Plain strings get no unit and no restrictions.
            case V3ParameterValueType.String:
                StringParameterValueDto stringValue = new StringParameterValueDto
                {
                    Value = currentValue
                };
                parameter.Value = stringValue;
                break;

            case V3ParameterValueType.StringsEnum:
                StringParameterValueDto stringListValue = new StringParameterValueDto();
                stringListValue.Value = currentValue;
                // The current value is not checked against the allowed list. For example "a;b;;c"
                // gives ["a", "b", "c"].
                stringListValue.Restrictions = new StringParameterValueRestrictionsDto();
                if (string.IsNullOrEmpty(valueSource) == false)
                    stringListValue.Restrictions.AllowableValues.AddRange(valueSource.Split(';', StringSplitOptions.RemoveEmptyEntries));
                
                parameter.Value = stringListValue;
                break;

            case V3ParameterValueType.Boolean:
                BooleanParameterValueDto booleanValue = new BooleanParameterValueDto();
                // Text that is not "true" or "false" leaves Value false.
                if (bool.TryParse(currentValue, out bool parsedBoolean) == true)
                    booleanValue.Value = parsedBoolean;
                // Restrictions exist only when a source is given, and they keep at most the first
                // two entries as strings. For example "Yes;No;Maybe" gives ["Yes", "No"].
                if (string.IsNullOrEmpty(valueSource) == false)
                {
                    booleanValue.Restrictions = new BooleanParameterValueRestrictionsDto();
                    booleanValue.Restrictions.AllowableValues
                        .AddRange(valueSource.Split(';', StringSplitOptions.RemoveEmptyEntries).Take(2));
                }
                
                parameter.Value = booleanValue;
                break;

            case V3ParameterValueType.Unknown:
                // An unknown value type is kept as a plain string, and the source text is stored
                // unchanged.
                parameter.Value = new StringParameterValueDto() { Value = currentValue };
                parameter.ValueSource = valueSource ?? string.Empty;
                break;
        }
        
        return parameter;
    }

    /// <summary>
    /// The RequirementDto constructor already assigns a random Id. An unparsable source id
    /// therefore yields a new random Guid on each conversion instead of Guid.Empty.
    /// </summary>
    private RequirementDto CreateRequirement(SimpleObject obj)
    {
        RequirementDto requirement = new RequirementDto();

        if (Guid.TryParse(obj.Id, out Guid id))
            requirement.Id = id;

        if (obj.Attributes.Contains("Name") == true)
            requirement.Name = obj.Attributes["Name"].Value;
        else
            throw new FormatException(Resources.RequirementMustHaveName);

        // Without a Value attribute the requirement keeps the empty string set by its constructor.
        if (obj.Attributes.Contains("Value") == true)
            requirement.Value = obj.Attributes["Value"].Value;

        return requirement;
    }
}
