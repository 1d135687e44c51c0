namespace RenveDex.Desktop.ViewModels;

/// <summary>Ein Sicherungssatz im Wiederherstellung-Dialog — Pfad, Anzeige und Art getrennt.</summary>
/// <param name="Pfad">Der Pfad der Datei, den die Wiederherstellung übernimmt.</param>
/// <param name="Name">Der Dateiname, wie der Dialog ihn zeigt.</param>
/// <param name="Zeit">Der formatierte Zeitstempel.</param>
/// <param name="Groesse">Die formatierte Größe.</param>
/// <param name="Art">Die Art der Sicherung.</param>
public sealed record SicherungsZeile(string Pfad, string Name, string Zeit, string Groesse, string Art);
