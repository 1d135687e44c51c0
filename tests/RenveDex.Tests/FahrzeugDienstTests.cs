/*
 * Checks the vehicle service. Saving creates and updates; plates are trimmed and compared after
 * normalising, so "b ev1" clashes with "B-EV 1". A vehicle cannot be deleted while a charge refers
 * to it. Inactive vehicles are left out of the list unless asked for.
 */
namespace RenveDex.Tests;

public class FahrzeugDienstTests
{
    /// <summary>
    /// The start mileage 1200 is what the list shows as current mileage while a vehicle has no
    /// charges.
    /// </summary>
    static Fahrzeug Neu(string kz) => new() { Kennzeichen = kz, Marke = "VW", Modell = "ID.3", Erstkilometerstand = 1200 };

    [Fact]
    public void Speichern_legt_an_und_aendert()
    {
        using var t = new TestDb();
        var dienst = new FahrzeugDienst(t.Kontext);
        // The plate is saved trimmed and the vehicle is reloaded by the Id the result carries.
        var f = dienst.Laden(dienst.Speichern(Neu(" B-EV 1 ")).Id!.Value)!;
        Assert.Equal("B-EV 1", f.Kennzeichen);
        f.Modell = "ID.4";
        Assert.True(dienst.Speichern(f).Ok); // its own plate is no duplicate
        Fehler("Fehler_Kennzeichen_Doppelt", dienst.Speichern(Neu("b ev1"))); // compared after normalising
        var z = Assert.Single(dienst.Liste());
        Assert.Equal(("ID.4", 1200, 0), (z.Modell, z.KmAktuell, z.AnzahlLadungen));
    }

    [Fact]
    public void Loeschen_nur_ohne_Ladungen()
    {
        using var t = new TestDb();
        var dienst = new FahrzeugDienst(t.Kontext);
        var id = dienst.Speichern(Neu("B-EV 1")).Id!.Value;
        var ladung = L(id, "2024-05-01", 20, kmStand: 1500);
        t.Ladungen(ladung);
        var z = Assert.Single(dienst.Liste());
        // With one charge, the current mileage is that charge's KmStand 1500, and its date is the
        // last charge.
        Assert.Equal((1500, 1, (DateOnly?)D("2024-05-01")), (z.KmAktuell, z.AnzahlLadungen, z.LetzteLadung));

        Fehler("Fehler_Fahrzeug_HatLadungen", dienst.Loeschen(id));
        Assert.NotNull(dienst.Laden(id));
        // Deleting the charge through the charge service frees the vehicle for deletion.
        new LadeDienst(t.Kontext, () => false).Loeschen(ladung.Id);
        Assert.True(dienst.Loeschen(id).Ok);
        Assert.Null(dienst.Laden(id));
    }

    [Fact]
    public void Deaktivieren_blendet_in_der_Liste_aus()
    {
        using var t = new TestDb();
        var dienst = new FahrzeugDienst(t.Kontext);
        dienst.Speichern(Neu("B-EV 1"));
        Assert.True(dienst.SetzeAktiv(dienst.Speichern(Neu("B-EV 2")).Id!.Value, false).Ok);
        Assert.Equal(new[] { "B-EV 1" }, dienst.Liste().Select(z => z.Kennzeichen));
        Assert.Equal(new[] { ("B-EV 1", true), ("B-EV 2", false) }, dienst.Liste(auchInaktive: true).Select(z => (z.Kennzeichen, z.Aktiv)));
    }
}
