using System;
using System.Diagnostics;
using System.IO;
using Serilog;

namespace RenveDex.Desktop.Dienste;

/// <summary>
/// Handbuecher als PDF-Dateien neben der EXE unter <c>Handbuch/</c> - werden im Standard-PDF-Viewer
/// geoeffnet.
/// </summary>
public static class Handbuch
{
    public const string Benutzer = "Benutzerhandbuch.pdf";
    public const string Lizenz = "Anleitung_Lizenz.pdf";
    public const string ImportExport = "Anleitung_Import_Export.pdf";

    /// <summary>
    /// The path is resolved against the application directory, so it does not depend on the working
    /// directory.
    /// </summary>
    public static string Pfad(string datei) => Path.Combine(AppContext.BaseDirectory, "Handbuch", datei);

    /// <summary>True, falls der Viewer gestartet wurde (Datei fehlt -> false, geloggt).</summary>
    public static bool Oeffnen(string datei)
    {
        string pfad = Pfad(datei);
        if (!File.Exists(pfad))
        {
            Log.Warning("Handbuch fehlt: {Pfad}", pfad);
            return false;
        }
        try
        {
            // UseShellExecute makes the OS open the PDF with the associated viewer instead of
            // starting it as a program.
            Process.Start(new ProcessStartInfo(pfad) { UseShellExecute = true });
            return true;
        }
        catch (Exception ex)
        {
            // Failures, such as having no associated viewer, are logged and reported as false
            // instead of being thrown.
            Log.Warning(ex, "Handbuch konnte nicht geoeffnet werden: {Pfad}", pfad);
            return false;
        }
    }
}
