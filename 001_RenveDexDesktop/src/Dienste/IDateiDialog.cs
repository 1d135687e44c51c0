namespace RenveDex.Desktop.Dienste;

/// Dialog zur Auswahl eines Zielpfads bzw. einer einzulesenden Datei.
/// Liefert null, wenn abgebrochen wird (Spec 1.4 12.2.1.10a / 12.2.1.11).
public interface IDateiDialog
{
    /// Dialog zum Speichern/Auswählen eines Zielpfads (Spec 2.2.1.4 / 2.2.1.5).
    Task<string?> SpeichernUnterAsync(string titel, string vorschlag, string typName, string endung);
    /// Dialog zum Einlesen einer Datei (Spec 1.4 12.2.1.11).
    Task<string?> OeffnenAsync(string titel, string typName, string endung);
}
