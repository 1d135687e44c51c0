/*
 * Checks the charge service. Saving derives cost and driven km from the charge before it by date,
 * and creates a new place by name only once. Plausibility warnings stop the save until they are
 * confirmed. The list filters and sorts. Without a licence, at most 20 charges can be created,
 * while edits stay allowed.
 */
namespace RenveDex.Tests;

public class LadeDienstTests
{
    /// <summary>
    /// Counts the stored charges through a fresh context rather than through the service.
    /// </summary>
    static int Anzahl(TestDb t) => t.Lesen(db => db.LadeVorgaenge.Count());

    [Fact]
    public void Speichern_rechnet_Kosten_und_gefahrene_Km()
    {
        using var t = new TestDb();
        var fz = t.NeuesFahrzeug();
        var dienst = new LadeDienst(t.Kontext, () => false);
        // Saves without confirming warnings, then reloads the charge to see the values the service
        // derived.
        LadeVorgang Neu(string datum, decimal kwh, decimal? preis, int kmStand, string? ort) => dienst.Laden(dienst.Speichern(
            new LadeVorgang { FahrzeugId = fz, Datum = D(datum), EnergieKwh = kwh, DurchschnittspreisKwh = preis, KmStand = kmStand },
            ort, warnungenBestaetigt: false).Id!.Value)!;

        // No price and no earlier charge, so cost and driven km both stay null.
        var a = Neu("2024-05-01", 20m, null, 10000, "Garage");
        // " garage " matches the Garage made above. Cost is 12.5 × 0.3529 = 4.41125, rounded to
        // 4.4113; km is 10250 − 10000 = 250 from charge a.
        var b = Neu("2024-05-20", 12.5m, 0.3529m, 10250, " garage ");
        var c = Neu("2024-05-10", 5m, 0.5m, 10100, null); // slotted in: the predecessor is found by date
        Assert.True(a.Gesamtkosten is null && a.KmGefahren is null);
        Assert.Equal((4.4113m, 250), (b.Gesamtkosten!.Value, b.KmGefahren!.Value)); // 4.41125 rounded half away from zero
        // c: 5 × 0.5 = 2.5 €; km 10100 − 10000 = 100, measured from a, which precedes it by date.
        Assert.Equal((2.5m, 100), (c.Gesamtkosten!.Value, c.KmGefahren!.Value));
        // the new place is made once and found again by name
        Assert.Equal(a.LadeOrtId, b.LadeOrtId);
        Assert.Equal("Garage", Assert.Single(new StammdatenDienst(t.Kontext).LadeOrte()).Bezeichnung);
    }

    /// <summary>
    /// Before each case, one charge exists on 2024-05-01 at 10000 km, and the vehicle battery is 50
    /// kWh. Each row raises exactly one warning: 9000 km after it, 11000 km before it, SoC falling
    /// from 80 to 20, 58 kWh above 57.5, or a negative price.
    /// </summary>
    [Theory]
    [InlineData("2024-05-10", 9000, null, null, 40.0, null, "Warnung_KmStand_Vorgaenger")]
    [InlineData("2024-04-01", 11000, null, null, 40.0, null, "Warnung_KmStand_Nachfolger")]
    [InlineData("2024-05-10", null, 80, 20, 40.0, null, "Warnung_Soc_Rueckwaerts")]
    [InlineData("2024-05-10", null, null, null, 58.0, null, "Warnung_Energie_GroesserAkku")] // 50 kWh × 1.15 = 57.5
    [InlineData("2024-05-10", null, null, null, 40.0, -0.1, "Warnung_Preis_Negativ")]
    public void Warnung_bis_zur_Bestaetigung(string datum, int? kmStand, int? soc1, int? soc2, double kwh, double? preis, string warnung)
    {
        using var t = new TestDb();
        var fz = t.NeuesFahrzeug(akku: 50m);
        t.Ladungen(L(fz, "2024-05-01", 30, kmStand: 10000));
        var dienst = new LadeDienst(t.Kontext, () => false);
        var l = new LadeVorgang { FahrzeugId = fz, Datum = D(datum), KmStand = kmStand, AkkuSocStart = soc1,
            AkkuSocEnde = soc2, EnergieKwh = (decimal)kwh, DurchschnittspreisKwh = (decimal?)preis };

        // Unconfirmed, the warning comes back and nothing is stored.
        var e = dienst.Speichern(l, null, warnungenBestaetigt: false);
        Assert.Equal(new[] { warnung }, e.Warnungen);
        Assert.Equal(1, Anzahl(t));
        // The same charge saved with confirmation is stored.
        Assert.True(dienst.Speichern(l, null, warnungenBestaetigt: true).Ok);
        Assert.Equal(2, Anzahl(t));
    }

    /// <summary>
    /// Vehicle fz holds 30 kWh (Jan, 9 €, type 1), 50 (Feb 5, 20 €, type 3), 10 (Mar, no cost, type
    /// 1) and 20 (Feb 5, 30 €, type 1, Zuhause); the 99 kWh charge of B-EV 2 is filtered out.
    /// Descending by date gives 10, then 20 before 50 on the same day because 20 was stored later,
    /// then 30.
    /// </summary>
    [Theory]
    [InlineData(LadungSortierung.DatumAbsteigend, false, null, null, "10,20,50,30")] // same day: higher Id first
    [InlineData(LadungSortierung.DatumAufsteigend, false, null, null, "30,50,20,10")]
    [InlineData(LadungSortierung.KwhAbsteigend, false, null, null, "50,30,20,10")]
    [InlineData(LadungSortierung.KostenAbsteigend, false, null, null, "20,50,30,10")] // no cost sorts as 0
    [InlineData(LadungSortierung.DatumAbsteigend, true, null, null, "20,50")]
    [InlineData(LadungSortierung.DatumAbsteigend, false, 1, null, "10,20,30")]
    [InlineData(LadungSortierung.DatumAbsteigend, false, null, 1, "20")] // the first place made has Id 1
    public void Liste_filtert_und_sortiert(LadungSortierung sortierung, bool februar, int? typ, int? ort, string kwh)
    {
        using var t = new TestDb();
        var fz = t.NeuesFahrzeug();
        t.Ladungen(L(fz, "2024-01-05", 30, kosten: 9, typ: 1), L(fz, "2024-02-05", 50, kosten: 20, typ: 3),
            L(fz, "2024-03-05", 10, typ: 1), L(fz, "2024-02-05", 20, kosten: 30, typ: 1, ort: t.NeuerOrt("Zuhause")),
            L(t.NeuesFahrzeug("B-EV 2"), "2024-02-10", 99, typ: 1));
        var liste = new LadeDienst(t.Kontext, () => false).Liste(new LadungFilter(fz, februar ? D("2024-02-01") : null,
            februar ? D("2024-02-29") : null, typ, ort, sortierung));
        Assert.Equal(kwh, string.Join(",", liste.Select(z => (int)z.EnergieKwh)));
        var z = liste.Single(z => z.EnergieKwh == 20);
        // The price per kWh is derived as 30 € / 20 kWh = 1.5; type 1 shows as WB.
        Assert.Equal(("WB", "Zuhause", 1.5m), (z.TypKuerzel, z.OrtName, z.PreisKwh!.Value)); // 30 € / 20 kWh
    }

    /// <summary>
    /// 19 charges are stored past the service. The 20th goes through the unlicensed service, and
    /// the 21st is refused. Editing the 20th is still accepted, and a licensed service then stores
    /// the 21st.
    /// </summary>
    [Fact]
    public void Testphase_nimmt_20_Ladungen_und_lehnt_die_21_ab()
    {
        using var t = new TestDb();
        var fz = t.NeuesFahrzeug();
        t.Ladungen(Enumerable.Range(0, 19).Select(_ => L(fz, "2024-01-01", 10)).ToArray());
        var frei = new LadeDienst(t.Kontext, () => false);
        LadeVorgang Neu() => new() { FahrzeugId = fz, Datum = D("2024-02-01"), EnergieKwh = 10 };

        var zwanzigste = frei.Speichern(Neu(), null, false);
        Assert.True(zwanzigste.Ok);
        Fehler("Fehler_Testphase_Limit", frei.Speichern(Neu(), null, false));
        // editing stays possible, and a licence lifts the limit
        var alt = frei.Laden(zwanzigste.Id!.Value)!;
        alt.EnergieKwh = 11;
        Assert.True(frei.Speichern(alt, null, false).Ok);
        Assert.True(new LadeDienst(t.Kontext, () => true).Speichern(Neu(), null, false).Ok);
        Assert.Equal(21, Anzahl(t));
    }
}
