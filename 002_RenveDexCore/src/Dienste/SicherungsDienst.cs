using RenveDex.Core.Daten;
using Microsoft.Data.Sqlite;

namespace RenveDex.Core.Dienste;

/// <summary>Ein Sicherungsstand im Ordner der Sicherungen.</summary>
public sealed record SicherungsDatei(string Pfad, string Name, DateTime Zeitpunkt, long Bytes, bool Automatisch);

/// <summary>
/// Sicherung und Wiederherstellung der SQLite-Datenbank (FA-09).
///
/// Die Datenbank läuft im Journal-Modus WAL: der aktuelle Stand kann noch in der Begleitdatei
/// „.db-wal" liegen. Ein Datei-Kopieren griffe daher zu kurz. Gesichert wird deshalb ein
/// vollständiger, eigenständiger Stand über „VACUUM INTO" – das zieht den Inhalt aus der WAL in eine
/// neue, in sich abgeschlossene Datei, bei geöffneter Datenbank entsteht kein Schreibsperr-Problem.
/// </summary>
public sealed class SicherungsDienst
{
    public const string Praefix = "chargelog_";
    public const string KennungAuto = "auto";
    public const string KennungManuell = "manuell";
    public const string KennungVorWiederherstellung = "vor-wiederherstellung";

    /// <summary>So viele automatische Sicherungen bleiben im Ordner erhalten, ältere werden gelöscht.</summary>
    public const int AnzahlAutoBehalten = 10;

    private readonly string datenbankDatei;
    private readonly string sicherungsOrdner;

    public SicherungsDienst(string datenbankDatei, string sicherungsOrdner)
    {
        this.datenbankDatei = datenbankDatei;
        this.sicherungsOrdner = sicherungsOrdner;
    }

    public string Ordner => sicherungsOrdner;

    /// <summary>Legt eine Sicherung an und liefert ihren Pfad. Wirft bei einem Datenbankfehler.</summary>
    public string Erstellen(string kennung, DateTime zeitpunkt)
    {
        Directory.CreateDirectory(sicherungsOrdner);
        // Names look like chargelog_yyyyMMdd_HHmmss_kennung.db. The timestamp is fixed-width and
        // comes first, so an ordinal sort by name is also a chronological sort. Liste and
        // AutoSicherung rely on this.
        var ziel = Path.Combine(sicherungsOrdner, $"{Praefix}{zeitpunkt:yyyyMMdd_HHmmss}_{kennung}.db");
        // VACUUM INTO refuses a target that already exists. A second backup with the same label in
        // the same second replaces the first one.
        if (File.Exists(ziel)) File.Delete(ziel);

        // Bewusst eine eigene Verbindung ohne Ladekontext: VACUUM INTO schreibt einen
        // konsistenten Stand auch bei geöffneter Datenbank.
        using var con = new SqliteConnection("Data Source=" + datenbankDatei);
        con.Open();
        using var cmd = con.CreateCommand();
        cmd.CommandText = "VACUUM INTO $ziel";
        cmd.Parameters.AddWithValue("$ziel", ziel);
        cmd.ExecuteNonQuery();
        return ziel;
    }

    /// <summary>Alle Sicherungen, neueste zuerst.</summary>
    public IReadOnlyList<SicherungsDatei> Liste()
    {
        // If there is no backup folder yet, this returns an empty list instead of throwing.
        if (!Directory.Exists(sicherungsOrdner)) return Array.Empty<SicherungsDatei>();
        return Directory.GetFiles(sicherungsOrdner, Praefix + "*.db")
            .Select(p => new FileInfo(p))
            .Select(f => new SicherungsDatei(f.FullName, f.Name, f.LastWriteTime, f.Length,
                                             f.Name.Contains("_auto.", StringComparison.Ordinal)))
            .OrderByDescending(s => s.Name, StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>
    /// Automatische Sicherung (FA-09): nicht öfter als einmal am Tag, und der Ordner wird auf die letzten
    /// <see cref="AnzahlAutoBehalten"/> automatischen Stände gekürzt. Manuelle Sicherungen bleiben unberührt.
    /// Liefert den Pfad der neuen Sicherung oder null, wenn keine fällig war.
    /// </summary>
    public string? AutoSicherung(DateTime jetzt)
    {
        // Without a database there is nothing to back up, and nothing gets pruned either.
        if (!File.Exists(datenbankDatei)) return null;

        // The trailing underscore makes only the date part match, whatever the time of day.
        var heute = $"{Praefix}{jetzt:yyyyMMdd}_";
        string? neu = null;
        if (!Liste().Any(s => s.Automatisch && s.Name.StartsWith(heute, StringComparison.Ordinal)))
            neu = Erstellen(KennungAuto, jetzt);

        // Liste is read again so the backup just created counts towards the ten. Only files ending
        // in "_auto.db" count, so manual and pre-restore copies are never deleted here.
        foreach (var alt in Liste().Where(s => s.Automatisch).Skip(AnzahlAutoBehalten))
            File.Delete(alt.Pfad);

        return neu;
    }

    /// <summary>
    /// Spielt eine Sicherung zurück (FA-09). Erst wird eine Sicherung des aktuellen Stands angelegt –
    /// so geht dieser durch die Wiederherstellung nicht verloren. Die Verbindungen werden geleert, damit
    /// EF keine offene Datei festhält, und die bei WAL begleitenden Dateien „-wal"/„-shm" entfernt.
    /// </summary>
    public Ergebnis Wiederherstellen(string sicherung, DateTime jetzt)
    {
        if (!File.Exists(sicherung) || !IstChargeLogDatenbank(sicherung))
            return Ergebnis.Fehler("Fehler_Sicherung_Ungueltig");

        // If this backup throws, the method stops before the live database is overwritten.
        Erstellen(KennungVorWiederherstellung, jetzt);

        // Pooled connections would keep the database file open, and the copy could fail or be
        // undone.
        SqliteConnection.ClearAllPools();
        File.Copy(sicherung, datenbankDatei, overwrite: true);
        // WAL-Begleitdateien der alten Datenbank dürfen den frischen Stand nicht überdecken.
        foreach (var begleit in new[] { datenbankDatei + "-wal", datenbankDatei + "-shm" })
            if (File.Exists(begleit)) File.Delete(begleit);

        return Ergebnis.Erfolg();
    }

    /// <summary>Prüft, ob die Datei wirklich eine ChargeLog-Datenbank ist.</summary>
    public static bool IstChargeLogDatenbank(string datei)
    {
        try
        {
            // ReadOnly stops a missing or foreign file from being created or changed.
            // Pooling=False releases the file straight away, so it can be copied next.
            using var con = new SqliteConnection("Data Source=" + datei + ";Mode=ReadOnly;Pooling=False");
            con.Open();
            using var cmd = con.CreateCommand();
            cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name IN ('fahrzeuge','lade_vorgaenge')";
            // Both tables must exist, so exactly 2 matching rows are required.
            return Convert.ToInt32(cmd.ExecuteScalar()) == 2;
        }
        catch (SqliteException)
        {
            // A file that is not SQLite throws SqliteException on open or on the query. Other
            // exceptions still propagate.
            return false;
        }
    }
}
