using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Daten;

/// <summary>
/// Snapshot returned by Initialisieren, holding the path and the numbers of vehicles, charges and
/// charger types.
/// </summary>
public sealed record DatenbankStatus(
    string Pfad,
    int Fahrzeuge,
    int Ladungen,
    int LadeTypen);

public static class DatenbankDienst
{
    /// <summary>
    /// Aktuell erwartete Schemaversion. Zusätzliche Schemaänderungen
    /// gehören in <see cref="Aktualisierungen"/>, damit bestehende
    /// Datenbanken per <c>PRAGMA user_version</c> mitziehen.
    /// </summary>
    public const int SchemaVersion = 2;

    /// <summary>
    /// Additive Schemaänderungen je Zielversion, aufsteigend sortiert.
    /// </summary>
    private static readonly SortedDictionary<int, string[]> Aktualisierungen = new()
    {
        [2] = new[]
        {
            "ALTER TABLE fahrzeuge ADD COLUMN VergleichVerbrauchLPro100Km TEXT NULL;",
            "ALTER TABLE lade_vorgaenge ADD COLUMN KraftstoffpreisEurL TEXT NULL;"
        }
    };

    // Erkennt Tabelle und Spalte einer „ADD COLUMN“-Schemaänderung.
    private static readonly System.Text.RegularExpressions.Regex AddColumn = new(
        @"^\s*ALTER\s+TABLE\s+(\w+)\s+ADD\s+COLUMN\s+(\w+)",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase);

    /// <summary>Liest die aktuelle Schemaversion (0 bei neuer Datei).</summary>
    public static int VersionLesen(ChargeLogDbContext db)
    {
        // Raw commands run outside EF's own queries, so the context's connection is opened here if
        // needed.
        var verbindung = db.Database.GetDbConnection();
        if (verbindung.State != System.Data.ConnectionState.Open) verbindung.Open();
        using var befehl = verbindung.CreateCommand();
        befehl.CommandText = "PRAGMA user_version";
        return System.Convert.ToInt32(befehl.ExecuteScalar());
    }

    /// <summary>
    /// Aktualisiert eine vorhandene Datenbank auf <see cref="SchemaVersion"/>.
    /// <paramref name="neuAngelegt"/> bedeutet, dass die Datei gerade von
    /// <c>EnsureCreated()</c> erzeugt wurde und deshalb bereits das aktuelle
    /// Schema erhält.
    /// </summary>
    public static void SchemaAktualisieren(ChargeLogDbContext db, bool neuAngelegt = false)
    {
        var versionVorher = VersionLesen(db);
        // A file stamped with a newer version than this code knows is left untouched, version
        // included.
        if (versionVorher > SchemaVersion) return;
        // A new file already has the current schema, so no step runs. An older file counts as at
        // least 1: a file reading 0 becomes 1, step 2 adds both columns, and the file is stamped
        // 2.
        var version = neuAngelegt ? SchemaVersion : Math.Max(versionVorher, 1);
        foreach (var (zielVersion, schritte) in Aktualisierungen.Where(a => a.Key > version))
        {
            foreach (var schritt in schritte)
            {
                // Checking first makes the step repeatable, for example when a column exists but
                // the version was never written.
                if (!SpalteSchonDa(db, schritt))
                    db.Database.ExecuteSqlRaw(schritt);
            }
            version = zielVersion;
        }
        // SchemaVersion is written here even when no step ran, so a fresh file reads 2 afterwards.
        db.Database.ExecuteSqlRaw($"PRAGMA user_version = {SchemaVersion}");
    }

    private static bool SpalteSchonDa(ChargeLogDbContext db, string sql)
    {
        var schritt = AddColumn.Match(sql);
        // Statements other than ADD COLUMN are never treated as done, so they always run.
        if (!schritt.Success) return false;
        var verbindung = db.Database.GetDbConnection();
        if (verbindung.State != System.Data.ConnectionState.Open) verbindung.Open();
        using var befehl = verbindung.CreateCommand();
        befehl.CommandText =
            "SELECT COUNT(*) FROM pragma_table_info($t) WHERE name = $c";
        var tabelle = befehl.CreateParameter();
        tabelle.ParameterName = "$t";
        tabelle.Value = schritt.Groups[1].Value;
        befehl.Parameters.Add(tabelle);
        var spalte = befehl.CreateParameter();
        spalte.ParameterName = "$c";
        spalte.Value = schritt.Groups[2].Value;
        befehl.Parameters.Add(spalte);
        return Convert.ToInt32(befehl.ExecuteScalar()) > 0;
    }

    public static DatenbankStatus Initialisieren(string dateiPfad)
    {
        using var db = ChargeLogDbContext.FuerDatei(dateiPfad);
        // This is true when EnsureCreated has just created the database, and that value decides
        // whether the update steps are skipped.
        var neuAngelegt = db.Database.EnsureCreated();
        SchemaAktualisieren(db, neuAngelegt);
        return new DatenbankStatus(
            dateiPfad,
            db.Fahrzeuge.Count(),
            db.LadeVorgaenge.Count(),
            db.LadeTypen.Count()
        );
    }
}
