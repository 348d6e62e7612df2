/*
 * Keeps one copied or cut object for the whole process, together with whether pasting should copy
 * it or move it. The object is held through a WeakReference, so the clipboard does not keep it
 * alive. Copy, Cut and Clear each replace this state and then raise Changed with a null sender.
 */
namespace Welletec.Calculations.UI;

using System;

internal static class ClipboardManager
{
    private static WeakReference? _StoredObject = null;

    static ClipboardManager()
    {
        _StoredObject = null;
        PasteMode = ClipboardPasteMode.Copy;
    }

    public static event EventHandler? Changed;

    /// <summary>
    /// Null after Clear and once the object has been garbage-collected.
    /// </summary>
    public static object? StoredObject => _StoredObject?.IsAlive == true ? _StoredObject.Target : null;

    public static ClipboardPasteMode PasteMode { get; private set; }

    public static void Copy(object storedObject)
    {
        _StoredObject = new WeakReference(storedObject);
        PasteMode = ClipboardPasteMode.Copy;
        RiseChangedEvent();
    }

    public static void Cut(object storedObject)
    {
        _StoredObject = new WeakReference(storedObject);
        PasteMode = ClipboardPasteMode.Move;
        RiseChangedEvent();
    }

    public static void Clear()
    {
        _StoredObject = null;
        PasteMode = ClipboardPasteMode.Copy;
        RiseChangedEvent();
    }

    private static void RiseChangedEvent()
    {
        Changed?.Invoke(null, new EventArgs());
    }
}
