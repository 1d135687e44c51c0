namespace RenveDex.Core.Daten;

/// <summary>Ordner und Dateinamen der App (liegen im AppData‑Ordner des Benutzers).</summary>
public static class AppPfade
{
    /// <summary>Hausordner der App.</summary>
    public static string DatenOrdner { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RenveDex");

    /// <summary>Datei der Datenbank.</summary>
    public static string DatenbankDatei => Path.Combine(DatenOrdner, "chargelog.db");

    /// <summary>Ordner für die Protokolldateien.</summary>
    public static string LogOrdner => Path.Combine(DatenOrdner, "logs");

    /// <summary>Ordner für die Sicherungen der Datenbank.</summary>
    public static string SicherungOrdner => Path.Combine(DatenOrdner, "sicherungen");

    /// <summary>Legt alle noetigen Ordner an, falls sie fehlen.</summary>
    public static void Sicherstellen()
    {
        // CreateDirectory does nothing for an existing folder, so calling this on every start is
        // harmless. The base folder comes first because the other two live inside it.
        Directory.CreateDirectory(DatenOrdner);
        Directory.CreateDirectory(LogOrdner);
        Directory.CreateDirectory(SicherungOrdner);
    }
}
