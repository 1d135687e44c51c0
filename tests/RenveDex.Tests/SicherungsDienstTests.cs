/*
 * Checks the backup service. It makes a copy named after a kind and a given time, and it refuses
 * to restore a file that is not a database without making any copy. Before a valid restore, it
 * saves the current state as a copy of its own. The list puts the newest copy first.
 */
namespace RenveDex.Tests;

public class SicherungsDienstTests
{
    /// <summary>
    /// Opens any database file and returns its plates in order, so backups and the live database
    /// can be compared.
    /// </summary>
    static string[] Kennzeichen(string pfad)
    {
        using var db = ChargeLogDbContext.FuerDatei(pfad);
        return [.. db.Fahrzeuge.OrderBy(f => f.Kennzeichen).Select(f => f.Kennzeichen)];
    }

    [Fact]
    public void Sichern_auflisten_und_wiederherstellen()
    {
        using var t = new TestDb();
        var s = new SicherungsDienst(t.Pfad, Path.Combine(t.Ordner, "sicherungen"));
        t.NeuesFahrzeug("B-EV 1");
        // The file name is built from the given time and kind, giving
        // chargelog_20240501_120000_manuell.db.
        var pfad = s.Erstellen(SicherungsDienst.KennungManuell, new DateTime(2024, 5, 1, 12, 0, 0));
        t.NeuesFahrzeug("B-EV 2");
        File.WriteAllText(Path.Combine(t.Ordner, "fremd.db"), "keine Datenbank");
        Fehler("Fehler_Sicherung_Ungueltig", s.Wiederherstellen(Path.Combine(t.Ordner, "fremd.db"), new DateTime(2024, 5, 1, 13, 0, 0)));

        Assert.True(s.Wiederherstellen(pfad, new DateTime(2024, 5, 2, 8, 0, 0)).Ok);
        Assert.Equal(new[] { "B-EV 1" }, Kennzeichen(t.Pfad));
        var liste = s.Liste(); // newest first: the state before the restore; the refusal made no copy
        Assert.Equal(new[] { "chargelog_20240502_080000_vor-wiederherstellung.db", "chargelog_20240501_120000_manuell.db" },
            liste.Select(x => x.Name));
        Assert.Equal(new[] { "B-EV 1", "B-EV 2" }, Kennzeichen(liste[0].Pfad));
    }
}
