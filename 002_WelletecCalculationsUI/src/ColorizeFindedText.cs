/*
 * Gives a yellow background to every case-insensitive occurrence of the SetText text in each line
 * that AvaloniaEdit renders. An empty or null search text highlights nothing.
 */
namespace Welletec.Calculations.UI;

using System;

using global::Avalonia.Media;

using AvaloniaEdit.Document;
using AvaloniaEdit.Rendering;

internal class ColorizeFindedText : DocumentColorizingTransformer
{
    private string _SearchText = string.Empty;

    public void SetText(string text)
    {
        _SearchText = text;
    }

    protected override void ColorizeLine(DocumentLine line)
    {
        if (string.IsNullOrEmpty(_SearchText))
        {
            return;
        }

        var lineStartOffset = line.Offset;
        string lineText = CurrentContext.Document.GetText(line);
        int indexInLine = 0;
        while ((indexInLine = lineText.IndexOf(_SearchText, indexInLine, StringComparison.InvariantCultureIgnoreCase)) >= 0)
        {
            ChangeLinePart(
                lineStartOffset + indexInLine,
                lineStartOffset + indexInLine + _SearchText.Length,
                element => element.TextRunProperties.SetBackgroundBrush(new SolidColorBrush(Colors.Yellow, 1)));
            // Stepping one character instead of a match length also finds overlapping matches. For
            // example, "aa" in "aaa" colours positions 0–2 and 1–3.
            indexInLine += 1;
        }
    }
}
