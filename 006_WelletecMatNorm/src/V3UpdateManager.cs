/*
 * Upgrades a SimpleObject tree in place on a background thread. The XML content of each table
 * under the first "Calculation" of every "MNCalcVariant" is rewritten into a layout with columns,
 * styles and rows sections, and the root then gets a "Version" attribute of "3.2". Progress and
 * failure go to listeners through RaiseUpdateProgressEvent. Stop sets an event that is polled
 * after each table, and seeing it makes UpdateFunc return at once, without the final events or the
 * version attribute.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welletec.Data.Models;
using Welletec.Extensions;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Formats.Asn1;

namespace Welletec.MatNorm;

internal class V3UpdateManager : UpdateManagerBase
{
    private readonly SimpleObject _Data;
    private readonly AutoResetEvent _ThreadStopEvent;
    private readonly Thread _UpdateThread;

    public V3UpdateManager(SimpleObject data)
    {
        _Data = data;
        _UpdateThread = new Thread(UpdateFunc);
        _ThreadStopEvent = new AutoResetEvent(false);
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
        _UpdateThread.Join();
    }

    private void UpdateFunc()
    {
        try
        {
            string processDescription = Resources.ConvertingTables;
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(processDescription, 0, 1));

            foreach (SimpleObject item in _Data.Objects.Find("MNCalcVariant"))
            {
                // Only the first "Calculation" child of a variant is converted. Variants without
                // one are skipped.
                SimpleObject calculation = item.Objects.Find("Calculation").FirstOrDefault();
                if (calculation == null)
                    continue;

                foreach (SimpleObject table in calculation.Objects.Find("CalcsTable"))
                {
                    if (table.Attributes.Contains("Content") == true)
                        table.Attributes["Content"].Value =
                            TableContent30To32(table.Attributes["Content"].Value);

                    // WaitOne(0) polls without blocking. Tables already rewritten stay rewritten
                    // after a stop.
                    if (_ThreadStopEvent.WaitOne(0) == true)
                        return;
                }
            }

            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(processDescription, 1, 1));

            // The version is added only after every table has been converted, so a stop or an
            // exception leaves the data without it.
            _Data.Attributes.Add("Version", "3.2");
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(string.Empty));
        }
        catch (Exception exception)
        {
            RaiseUpdateProgressEvent(new UpdateProgressEventArgs(string.Empty, 0, 0, exception.Message));
        }
    }

    /// <summary>
    /// Three outcomes are possible. If there is no root, a template from an embedded resource is
    /// returned, with a new 32-hex-digit Guid in "N" format and localized header and comment texts
    /// filled in. If the root already has a "columns" element, the content is returned unchanged.
    /// Otherwise the table is rebuilt.
    /// </summary>
    private string TableContent30To32(string content)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();

        XDocument destinationDoc = new XDocument(new XElement("table"));

        // Malformed XML makes Parse throw, and UpdateFunc reports that as a failure.
        XDocument sourceDoc = XDocument.Parse(content);
        if (sourceDoc.Root == null)
        {
            return assembly.GetTextResource("Templates\\BaseTable32.xml")
                .Replace("{DataCellGuid}", Guid.NewGuid().ToString("N"))
                .Replace("{Header}", MatNorm.Resources.Header)
                .Replace("{Comment}", Welletec.Resources.Comment);
        }

        if (sourceDoc.Root.Element("columns") != null)
            return content;

        XElement columnsElement = new XElement("columns");
        foreach (XElement columnElement in sourceDoc.Root.Elements("column"))
            columnsElement.Add(new XElement(columnElement));
        destinationDoc.Root.Add(columnsElement);

        // Every rebuilt table gets the same six named styles. The cell style attributes written
        // below refer to these names.
        XElement stylesElement = new XElement("styles");
        stylesElement.Add(new XElement("style", new XAttribute("name", "base")));
        stylesElement.Add(new XElement("style", new XAttribute("name", "leftheader")));
        stylesElement.Add(new XElement("style", new XAttribute("name", "topheader")));
        stylesElement.Add(new XElement("style", new XAttribute("name", "check")));
        stylesElement.Add(new XElement("style", new XAttribute("name", "data")));
        stylesElement.Add(new XElement("style", new XAttribute("name", "comment")));
        destinationDoc.Root.Add(stylesElement);

        // Each cell keeps its text and any non-empty id, rowspan and colspan. Its lowercased type
        // becomes the style, so "Data" becomes style "data". A cell without a type gets an empty
        // style.
        XElement addAttributes(XElement rootSource, XElement rootDestination, string name)
        {
            foreach (XElement element in rootSource.Elements(name))
            {
                XElement destinationElement = new XElement(name);
                foreach (XElement cell in element.Elements("cell"))
                {
                    string? id = string.Empty;
                    string? type = string.Empty;
                    string? rowspan = string.Empty;
                    string? colspan = string.Empty;

                    XAttribute? attr = cell.Attribute("id");
                    if (attr != null)
                        id = attr.Value;
                    attr = cell.Attribute("type");
                    if (attr != null)
                        type = attr.Value.ToLower();
                    attr = cell.Attribute("rowspan");
                    if (attr != null)
                        rowspan = attr.Value;
                    attr = cell.Attribute("colspan");
                    if (attr != null)
                        colspan = attr.Value;

                    // cell.Value joins the text of all descendants, so any nested markup inside a
                    // cell is flattened to plain text.
                    XElement destinationCell = new XElement("cell", cell.Value);
                    if (string.IsNullOrEmpty(id) == false)
                        destinationCell.Add(new XAttribute("id", id));
                    if (string.IsNullOrEmpty(rowspan) == false)
                        destinationCell.Add(new XAttribute("rowspan", rowspan));
                    if (string.IsNullOrEmpty(colspan) == false)
                        destinationCell.Add(new XAttribute("colspan", colspan));

                    if (type.Equals("merged", StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        // A merged cell gets style "leftheader" when its own row has a "check" or
                        // "Check" typed cell, and "topheader" otherwise. Both cases are also
                        // marked merged="true".
                        if (element.XPathSelectElement("cell[@type='check']") != null ||
                            element.XPathSelectElement("cell[@type='Check']") != null)
                        {
                            destinationCell.Add(new XAttribute("style", "leftheader"));
                        }
                        else
                        {
                            destinationCell.Add(new XAttribute("style", "topheader"));
                        }

                        destinationCell.Add(new XAttribute("merged", "true"));
                    }
                    else
                        destinationCell.Add(new XAttribute("style", type));

                    destinationElement.Add(destinationCell);
                }

                rootDestination.Add(destinationElement);
            }

            return rootDestination;
        };

        XElement rowsElement = new XElement("rows");
        addAttributes(sourceDoc.Root, rowsElement, "row");
        destinationDoc.Root.Add(rowsElement);

        // XDocument.ToString writes indented XML without an XML declaration.
        return destinationDoc.ToString();
    }
}
