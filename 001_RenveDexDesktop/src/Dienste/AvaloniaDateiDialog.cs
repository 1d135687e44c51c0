/*
 * Shows save and open file pickers on the window returned by the injected delegate and hands back
 * a local file path, or null. Both dialogs filter on a single file type built from the given type
 * name and the pattern "*." plus the extension.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace RenveDex.Desktop.Dienste;

/// <summary>
/// Datei-Dialoge ueber Avalonias StorageProvider
/// auf dem aktuellen Fenster.
/// </summary>
public sealed class AvaloniaDateiDialog : IDateiDialog
{
    private readonly Func<TopLevel?> fenster;

    /// <summary>
    /// The delegate is called on every request, so the window may change or be missing after
    /// construction.
    /// </summary>
    public AvaloniaDateiDialog(Func<TopLevel?> fenster) => this.fenster = fenster;

    public async Task<string?> SpeichernUnterAsync(string titel, string vorschlag, string typName, string endung)
    {
        TopLevel? top = fenster();
        // With no window, no dialog opens and the caller gets null, just as it would for a
        // cancelled pick.
        if (top == null)
        {
            return null;
        }
        IStorageProvider sp = top.StorageProvider;
        var optionen = new FilePickerSaveOptions
        {
            Title = titel,
            SuggestedFileName = vorschlag,
            DefaultExtension = endung,
            FileTypeChoices = new[] { new FilePickerFileType(typName) { Patterns = new[] { "*." + endung } } }
        };
        IStorageFile? datei = await sp.SaveFilePickerAsync(optionen);
        // This is null when the user cancels or when the chosen file has no local path.
        return datei?.TryGetLocalPath();
    }

    public async Task<string?> OeffnenAsync(string titel, string typName, string endung)
    {
        TopLevel? top = fenster();
        if (top == null)
        {
            return null;
        }
        IStorageProvider sp = top.StorageProvider;
        var optionen = new FilePickerOpenOptions
        {
            Title = titel,
            AllowMultiple = false,
            FileTypeFilter = new[] { new FilePickerFileType(typName) { Patterns = new[] { "*." + endung } } }
        };
        IReadOnlyList<IStorageFile> ausgewaehlt = await sp.OpenFilePickerAsync(optionen);
        // AllowMultiple is false, so only the first entry counts, and an empty list means the user
        // cancelled.
        return ausgewaehlt.Count > 0 ? ausgewaehlt[0].TryGetLocalPath() : null;
    }
}
