/*
 * Provides the global usings, the headless Avalonia app builder and a fresh database for each test
 * in a temp folder. It adds helpers that insert rows straight into the database, parse ISO dates,
 * assert error keys and run code under a given culture. Tests create a TestDb with using so that
 * Dispose releases SQLite and deletes the folder.
 */
global using Xunit;
global using RenveDex.Core.Daten;
global using RenveDex.Core.Dienste;
global using RenveDex.Core.Fachlogik;
global using RenveDex.Core.Modelle;
global using static RenveDex.Tests.TestDb;
global using System.Globalization;
using Avalonia;
using Avalonia.Headless;
using Microsoft.Data.Sqlite;
using RenveDex.Core.Ressourcen;

// Texte.Kultur and the SQLite pools are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// [AvaloniaFact] tests run in the program's App without a screen.
[assembly: AvaloniaTestApplication(typeof(RenveDex.Tests.TestDb))]

namespace RenveDex.Tests;

// A database made by Initialisieren in its own temp folder, deleted on Dispose.
public sealed class TestDb : IDisposable
{
    /// <summary>
    /// Each instance gets a new uniquely named folder, so no two tests share a file.
    /// </summary>
    public string Ordner { get; } = Directory.CreateTempSubdirectory("renvedex-test-").FullName;
    public string Pfad => Path.Combine(Ordner, "chargelog.db");

    /// <summary>
    /// The database is created at construction; its status is kept for the main window view model.
    /// </summary>
    public TestDb() => Status = DatenbankDienst.Initialisieren(Pfad);

    public DatenbankStatus Status { get; }

    /// <summary>
    /// The headless test runner builds the app through this static method on the type named in
    /// AvaloniaTestApplication.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<RenveDex.Desktop.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>
    /// Each call opens a new context; services receive this method as their context factory.
    /// </summary>
    public ChargeLogDbContext Kontext() => ChargeLogDbContext.FuerDatei(Pfad);

    /// <summary>
    /// The context is disposed right after the query, so the query must produce its result inside,
    /// as Count or Find do.
    /// </summary>
    public T Lesen<T>(Func<ChargeLogDbContext, T> abfrage) { using var db = Kontext(); return abfrage(db); }

    public int NeuesFahrzeug(string kz = "B-EV 1", decimal? akku = null, decimal? vergleich = null, bool aktiv = true) =>
        Neu(new Fahrzeug { Kennzeichen = kz, Marke = "VW", Modell = "ID.3", AkkuKapazitaetKwh = akku,
            VergleichVerbrauchLPro100Km = vergleich, Aktiv = aktiv }).Id;

    public int NeuerOrt(string name) => Neu(new LadeOrt { Bezeichnung = name }).Id;

    // Stored as given, past the services (no derivation, no trial limit).
    public void Ladungen(params LadeVorgang[] ladungen) { foreach (var l in ladungen) Neu(l); }

    /// <summary>
    /// Saves one row through its own context; SaveChanges fills in the Id that the callers read.
    /// </summary>
    T Neu<T>(T zeile) where T : class
    {
        using var db = Kontext();
        db.Add(zeile);
        db.SaveChanges();
        return zeile;
    }

    /// <summary>
    /// Parses strict yyyy-MM-dd dates with the invariant culture.
    /// </summary>
    public static DateOnly D(string iso) => DateOnly.ParseExact(iso, "yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Builds an unsaved charge; every optional field left out stays null.
    /// </summary>
    public static LadeVorgang L(int fz, string datum, decimal kwh, decimal? kosten = null, int? km = null,
        int? kmStand = null, int? typ = null, int? ort = null, int? socEnde = null, decimal? kraft = null) =>
        new() { FahrzeugId = fz, Datum = D(datum), EnergieKwh = kwh, Gesamtkosten = kosten, KmGefahren = km,
            KmStand = kmStand, LadeTypId = typ, LadeOrtId = ort, AkkuSocEnde = socEnde, KraftstoffpreisEurL = kraft };

    /// <summary>
    /// Passes only if the result carries exactly this one error key and no other.
    /// </summary>
    public static void Fehler(string schluessel, Ergebnis e) => Assert.Equal(new[] { schluessel }, e.FehlerSchluessel);

    /// <summary>
    /// Swaps Texte.Kultur for the call and restores the previous culture even if the call throws.
    /// </summary>
    public static T MitKultur<T>(string kultur, Func<T> tun)
    {
        var vorher = Texte.Kultur;
        Texte.Kultur = new CultureInfo(kultur);
        try { return tun(); }
        finally { Texte.Kultur = vorher; }
    }

    public void Dispose()
    {
        // Pooled SQLite connections can keep the file open, so the pools are cleared before the
        // folder is deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Ordner, recursive: true);
    }
}
