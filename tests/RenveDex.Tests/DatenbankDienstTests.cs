/*
 * Checks that opening an older database file without a schema version adds the version-2 columns
 * and keeps the data.
 */
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Tests;

public class DatenbankDienstTests
{
    static bool Spalte(ChargeLogDbContext db, string tabelle, string spalte) => db.Database
        .SqlQuery<int>($"SELECT COUNT(*) AS Value FROM pragma_table_info({tabelle}) WHERE name = {spalte}")
        .AsEnumerable().Single() == 1;

    [Fact]
    public void Altes_Schema_bekommt_die_Spalten_der_Version_2()
    {
        using var t = new TestDb();
        t.NeuesFahrzeug("B-EV 1");
        using (var db = t.Kontext())
        {
            Assert.Equal(DatenbankDienst.SchemaVersion, DatenbankDienst.VersionLesen(db));
            // back to a schema-1 file without a version: the columns of version 2 go (SQLite rebuilds the tables)
            db.Database.ExecuteSqlRaw("ALTER TABLE fahrzeuge DROP COLUMN VergleichVerbrauchLPro100Km");
            db.Database.ExecuteSqlRaw("ALTER TABLE lade_vorgaenge DROP COLUMN KraftstoffpreisEurL");
            db.Database.ExecuteSqlRaw("PRAGMA user_version = 0");
        }

        // The one vehicle added before the downgrade must still be there after initialising.
        Assert.Equal(1, DatenbankDienst.Initialisieren(t.Pfad).Fahrzeuge);
        using var neu = t.Kontext();
        Assert.Equal(2, DatenbankDienst.VersionLesen(neu));
        Assert.True(Spalte(neu, "fahrzeuge", "VergleichVerbrauchLPro100Km") && Spalte(neu, "lade_vorgaenge", "KraftstoffpreisEurL"));
    }
}
