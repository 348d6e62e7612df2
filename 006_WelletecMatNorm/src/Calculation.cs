/*
 * Turns a CalculationDto into a live document element that holds parameters, requirements, tables
 * and external objects, and ToDto turns it back. Edits mark the calculation Changed, and that
 * state is passed up to the owning Document, while Normal and Destroyed are pushed down to every
 * parameter. When a parameter value changes, OnParameterValueChanged refreshes what depends on it:
 * tabled parameters are looked up in the tables, text parameters are rebuilt from their
 * <designation> templates, and calculated values are cleared when a later formula uses the changed
 * designation. SetAsDefault leaves only this calculation flagged as default in the document.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Welletec.MatNorm.DataModels;

namespace Welletec.MatNorm;

public sealed class Calculation : DocumentElement
{
    /// <summary>
    /// The constructor writes this field directly, so loading raises no notification and causes no
    /// state change.
    /// </summary>
    private string _Name;

    internal Calculation(CalculationDto data, Document doc) : base(doc, DocumentElementState.Normal)
    {
        Id = data.Id;
        _Name = data.Name;
        IsDefault = data.IsDefault;
        Source = new CalculationSource(data.Source);

        ExternalObjects = new ExternalObjectCollection(data.ExternalObjects);
        // The parameters are sorted once with ParametersComparer and then frozen in a read-only
        // list, so every later scan sees them in that order.
        var parameters = data.Parameters.Select(param => new Parameter(param, this)).ToList();
        parameters.Sort(new ParametersComparer());
        Parameters = parameters.AsReadOnly();
        Requirements = data.Requirements.Select(req => new Requirement(req, this)).ToList().AsReadOnly();
        Tables = data.Tables.Select(table => new Table(table, this)).ToList().AsReadOnly();

        CalculationErrors = data.CalculationErrors;

        // The handler is attached only after everything is built, so each later add or remove in
        // ExternalObjects marks this calculation Changed.
        ExternalObjects.CollectionChanged += OnExternalObjectsCollectionChanged;
    }

    public Guid Id { get; }
    /// <summary>
    /// Hides the base Name. Assigning the current value returns early, so no Changed state and no
    /// notification follow.
    /// </summary>
    public new string Name
    {
        get => _Name;
        set
        {
            if (_Name == value)
            {
                return;
            }

            _Name = value;
            SetState(DocumentElementState.Changed);
            OnPropertyChanged(nameof(Name));
        }
    }

    public bool IsDefault { get; private set; }

    public CalculationSource Source { get; }

    public ExternalObjectCollection ExternalObjects { get; }

    public IReadOnlyList<Parameter> Parameters { get; }

    public IReadOnlyList<Requirement> Requirements { get; }

    public IReadOnlyList<Table> Tables { get; }

    public string CalculationErrors { get; private set; }

    /// <summary>
    /// Only resets CalculationErrors to empty and notifies about it; the result is always true.
    /// </summary>
    public bool Calculate()
    {
        CalculationErrors = string.Empty;
        OnPropertyChanged(nameof(CalculationErrors));
        return true;
    }

    /// <summary>
    /// Without an owning Document this throws InvalidOperationException. Each other calculation
    /// flagged default is cleared, marked Changed and notified. This one is marked Changed and
    /// notified even if it was already the default.
    /// </summary>
    public void SetAsDefault()
    {
        if (Document == null)
        {
            throw new InvalidOperationException();
        }
        IsDefault = true;
        foreach(var item in Document.Calculations)
        {
            if (item != this && item.IsDefault)
            {
                item.IsDefault = false;
                item.SetState(DocumentElementState.Changed);
                item.OnPropertyChanged(nameof(IsDefault));
            }
        }

        SetState(DocumentElementState.Changed);
        OnPropertyChanged(nameof(IsDefault));
    }

    public CalculationDto ToDto()
    {
        return new CalculationDto
        {
            Id = Id,
            Name = Name,
            IsDefault = IsDefault,
            Source = Source.ToDto(),
            ExternalObjects = this.ExternalObjects.Select(item=> item.ToDto()).ToList(),
            Parameters = this.Parameters.Select(item => item.ToDto()).ToList(),
            Requirements = this.Requirements.Select(item => item.ToDto()).ToList(),
            Tables = this.Tables.Select(item => item.ToDto()).ToList(),
            CalculationErrors = this.CalculationErrors,
        };
    }

    internal Table GetTableById(Guid id)
    {
        return Tables.FirstOrDefault(table => table.Id == id);
    }

    internal void OnParameterValueChanged(Parameter param)
    {
        if (param == null)
        {
            throw new ArgumentNullException(nameof(param));
        }

        // The three checks rely on the order of the ParameterType values. A type at or below
        // NumTabled can feed tabled lookups, one at or below NumDialogEx can feed formulas, and
        // one at or below NumText can feed text templates, so one change may run all three passes.
        if (param.Type <= ParameterType.NumTabled)
        {
            foreach (var item in Parameters.Where(item => item.Type == ParameterType.Tabled && item.Value.IsEmpty))
            {
                // A tabled ValueSource has three ':'-separated parts, with the key designations as
                // a comma list in the middle; a middle part "D,H" matches a change of H.
                // UpdateTabledParams refreshes every empty tabled parameter and runs once for each
                // matching item.
                var selfValueSources = item.ValueSource.Split(':');
                if (selfValueSources.Length == 3 && selfValueSources[1].Split(',').Contains(param.Designation))
                {
                    UpdateTabledParams();
                }
            }
        }

        if (param.Type <= ParameterType.NumDialogEx)
        {
            // When any later calculated formula uses the designation, the values of all calculated
            // parameters are cleared, not only the dependent ones.
            if (IsParameterUsedInCalculations(param))
            {
                foreach (var item in Parameters.Where(item => item.Type == ParameterType.Calculated))
                {
                    item.Value.Clear();
                }
            }
        }

        if (param.Type <= ParameterType.NumText)
        {
            foreach (var item in Parameters.Where(item => item.Type == ParameterType.Text && item.ValueSource.Contains($"<{param.Designation}>")))
            {
                UpdateTextParamValue(item);
            }
        }
    }

    /// <summary>
    /// Changed is passed up to the Document, Destroyed and Normal are passed down to every
    /// parameter, and other states have no effect here.
    /// </summary>
    protected override void OnStateChangedOverride()
    {
        if (State == DocumentElementState.Changed)
        {
            Document.SetState(State);
        }
        else if (State == DocumentElementState.Destroyed || State == DocumentElementState.Normal)
        {
            foreach (var param in Parameters)
            {
                param.SetState(State);
            }
        }
    }

    private void OnExternalObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetState(DocumentElementState.Changed);
    }

    private void UpdateTabledParams()
    {
        foreach (var item in Parameters.Where(param => param.Type == ParameterType.Tabled))
        {
            // Only empty Double values are filled, so a tabled value that is already set is never
            // overwritten here.
            if (item.Value.Type == ParameterValueType.Double && item.Value.IsEmpty)
            {
                var valueSources = item.ValueSource.Split(':');
                if (valueSources.Length == 3)
                {
                    // The first part must be Guid text, or new Guid throws a FormatException. An
                    // unknown table Id skips the parameter.
                    var table = GetTableById(new Guid(valueSources[0]));
                    if (table != null)
                    {
                        string value;
                        if (!string.IsNullOrEmpty(valueSources[1]))
                        {
                            // The key takes each listed designation in order and uses that
                            // parameter's DisplayValue, or "0" for an empty code or an unknown
                            // designation. For codes "D,,X" with D showing 10 and no parameter X,
                            // the key is "10,0,0".
                            var keyValues = new List<string>();
                            var paramCodeArr = valueSources[1].Split(',');
                            for (int i = 0; i < paramCodeArr.Length; i++)
                            {
                                var paramCode = paramCodeArr[i];
                                if (!string.IsNullOrEmpty(paramCode))
                                {
                                    var param = Parameters.FirstOrDefault(param => param.Designation == paramCode);
                                    keyValues.Add(param != null ? param.Value.DisplayValue : "0");
                                }
                                else
                                {
                                    keyValues.Add("0");
                                }
                            }
                            value = table.GetCellValue(string.Join(",", keyValues.ToArray()));
                        }
                        else
                        {
                            // With no designations, the cell found for the third part supplies the
                            // key of a second lookup.
                            value = table.GetCellValue(table.GetCellValue(valueSources[2]));
                        }

                        // Parsing uses the current culture; if it fails, the value stays empty.
                        if (double.TryParse(value, out var doubleValue))
                        {
                            ((DoubleParameterValue)item.Value).ForceSetValue(doubleValue);
                        }
                    }
                }
            }
        }
    }

    private void UpdateTextParamValue(Parameter param)
    {
        if (param.Type != ParameterType.Text
            || param.Value.Type != ParameterValueType.String)
        {
            return;
        }

        var value = (StringParameterValue)param.Value;
        var valueSource = param.ValueSource.ToString();
        var regex = new Regex("<([^>]+)>");
        // Each <token> that names a known designation is replaced by that parameter's DisplayValue
        // everywhere it occurs, and unknown tokens stay as literal text. For "L=<D> mm" with D
        // showing 25, the result is "L=25 mm".
        var matches = regex.Matches(valueSource);

        if (matches.Count > 0)
        {
            for (var i = 0; i < matches.Count; i++)
            {
                foreach (var parameter in Parameters)
                {
                    if (matches[i].Groups[1].Value == parameter.Designation)
                    {
                        valueSource = valueSource.Replace("<" + parameter.Designation + ">", parameter.Value.DisplayValue);
                    }
                }
            }
        }

        value.ForceSetValue(valueSource);
    }

    /// <summary>
    /// Because of RegexOptions.ECMAScript, \b finds word boundaries using only ASCII letters,
    /// digits and underscore. So designation D matches in "D*2" but not in "DX" or "D_1".
    /// </summary>
    private bool IsParameterUsedInCalculations(Parameter parameter)
    {
        // Only calculated parameters that come later (a higher OrderStep for the same type, or a
        // higher type) are checked. The designation is matched as a whole word and is inserted
        // into the pattern escaped.
        return Parameters.Where(param => param.Type == ParameterType.Calculated && ((param.Type == parameter.Type && param.OrderStep > parameter.OrderStep) || param.Type > parameter.Type))
            .Select(param => new { param, searchKodRegEx = new Regex(@"\b(?>" + Regex.Escape(parameter.Designation) + @")\b", RegexOptions.ECMAScript | RegexOptions.Compiled) })
            .Where(e => e.searchKodRegEx.IsMatch(e.param.ValueSource))
            .Select(e => e.param)
            .Any();
    }
}
