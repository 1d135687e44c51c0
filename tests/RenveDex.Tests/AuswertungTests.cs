/*
 * Checks the dashboard, statistics and price-trend services against small databases whose totals
 * can be worked out by hand. A fixed "today" keeps the periods independent of the clock.
 */
namespace RenveDex.Tests;

public class AuswertungTests
{
    // "B-EV 1" (6 l/100 km) with five charges, an inactive "B-EV 2", an idle "A-EV 3".
    static (int A, int B) Daten(TestDb t)
    {
        var a = t.NeuesFahrzeug("B-EV 1", vergleich: 6m);
        var b = t.NeuesFahrzeug("B-EV 2", aktiv: false);
        t.NeuesFahrzeug("A-EV 3");
        int heim = t.NeuerOrt("Zuhause"), bahn = t.NeuerOrt("Autobahn");
        // Vehicle A's charges total 72 kWh, 23.60 €, 350 km and 5 charges. The 2024-02-10 charge
        // has no km, and only the 2024-04-10 charge carries a day fuel price.
        t.Ladungen(L(a, "2023-12-15", 7, kosten: 2.10m, km: 50, socEnde: 90), L(a, "2024-02-10", 5, kosten: 1.50m, typ: 1),
            L(a, "2024-04-10", 20, kosten: 8, km: 100, typ: 3, ort: bahn, socEnde: 80, kraft: 1.80m),
            L(a, "2024-05-02", 30, kosten: 9, km: 150, typ: 1, ort: heim, kmStand: 12000),
            L(a, "2024-05-15", 10, kosten: 3, km: 50, typ: 1, ort: heim, socEnde: 70), L(b, "2024-05-01", 1));
        return (a, b);
    }

    [Fact]
    public void Dashboard_Zahlen_und_Trend_zum_Vormonat()
    {
        using var t = new TestDb();
        var d = new DashboardDienst(t.Kontext).Laden(Daten(t).A, Zeitraum.Monat, D("2024-05-20"), nettoFaktor: 0.9m);

        // May holds the 2024-05-02 and 2024-05-15 charges: 30 + 10 kWh, 9 + 3 € and 150 + 50 km.
        Assert.Equal(new Kennzahlen(40, 12, 200, 2), d.Aktuell);
        // Trends are percentage changes: 40 against 20 kWh and 200 against 100 km give 100, and 12
        // against 8 € gives 50.
        Assert.Equal((100, 50, 100), (d.TrendKwh!.Value, d.TrendKosten!.Value, d.TrendKm!.Value)); // April: 20 kWh, 8 €, 100 km
        Assert.Equal(18m, d.VerbrauchNetto); // 40 kWh × 0.9 / 200 km × 100
        // The months of 2024 are February 5, April 20 and May 40; vehicle B's May charge is not
        // counted.
        Assert.Equal(new[] { 0m, 5, 0, 20, 40, 0, 0, 0, 0, 0, 0, 0 }, d.MonateKwh.Select(m => m.Kwh));
        Assert.Equal((new Kennzahlen(72, 23.60m, 350, 5), D("2023-12-15")), (d.Gesamt, d.ErsteLadung!.Value));
        Assert.Equal(new[] { "A-EV 3", "B-EV 1" }, d.Fahrzeuge.Select(k => k.Kennzeichen)); // the inactive one is left out
        // The odometer comes from the 2024-05-02 charge and the SoC from the latest charge, on
        // 2024-05-15.
        Assert.Equal((12000, 70), (d.Fahrzeuge[1].KmAktuell, d.Fahrzeuge[1].LetzterSoc!.Value));
    }

    [Theory]
    [InlineData(Zeitraum.Quartal, "2024-05-10", 55)] // 2024-02-10 to 2024-05-10, both included
    [InlineData(Zeitraum.Jahr, "2024-05-20", 65)]
    [InlineData(Zeitraum.Gesamt, "2024-05-20", 72)]
    public void Dashboard_Zeitraum_ohne_Trend(Zeitraum zeitraum, string heute, int kwh)
    {
        using var t = new TestDb();
        var d = new DashboardDienst(t.Kontext).Laden(Daten(t).A, zeitraum, D(heute), Einstellungen.Standard);
        // The quarter gives 55 = 5 + 20 + 30, because 2024-05-15 is after today; the year adds
        // that charge for 65. These periods have no previous month.
        Assert.Equal(((decimal)kwh, null), (d.Aktuell.Kwh, d.Vormonat));
    }

    [Fact]
    public void Statistik_Zahlen_Verteilung_Flotte_und_Vergleich()
    {
        using var t = new TestDb();
        var (a, b) = Daten(t);
        var dienst = new StatistikDienst(t.Kontext);
        var s = dienst.Laden(a, 2024, 2025, Einstellungen.Standard);

        // The years run newest first, and 2025 appears although no charge falls in it.
        Assert.Equal(new[] { 2025, 2024, 2023 }, s.VerfuegbareJahre);
        Assert.Equal(new Kennzahlen(72, 23.60m, 350, 5), s.Gesamt);
        Assert.Equal(new Kennzahlen(40, 12, 200, 2), s.Monate[4].Werte);
        Assert.Equal(new[] { (2023, 7m), (2024, 65m) }, s.Jahre.Select(j => (j.Jahr, j.Werte.Kwh)));
        // The expected lists run by number of charges, with ties by kWh. Type 1 sums 5 + 30 + 10
        // kWh and 1.50 + 9 + 3 €; charges without a type or location form a null-named group.
        Assert.Equal(new Verteilung[] { new("WB", 3, 45, 13.50m), new("DC", 1, 20, 8), new(null!, 1, 7, 2.10m) }, s.LadeTypen);
        Assert.Equal(new Verteilung[] { new("Zuhause", 2, 40, 12), new(null!, 2, 12, 3.60m), new("Autobahn", 1, 20, 8) }, s.LadeOrte);
        Assert.Equal(new[] { "A-EV 3", "B-EV 1" }, s.Flotte.Select(f => f.Kennzeichen));
        Assert.Contains(dienst.Laden(b, 2024, 2025, Einstellungen.Standard).Flotte, f => f.Kennzeichen == "B-EV 2");

        // 350 km at 6 l/100 km = 21 l: 6 l at the day's 1.80 €/l, 15 l at the reference 2.10 €/l = 42.30 €
        var v = s.Vergleich;
        // The saving is 42.30 − 23.60. The average fuel price, 42.30 € / 21 l = 2.0143, appears as
        // 2.014; four charges have km and one has a day price.
        Assert.Equal((21m, 42.30m, 18.70m, 2.014m, 4, 1), (v.VerbrennerLiter, v.VerbrennerKostenGesamt, v.ErsparnisGesamt,
            v.KraftstoffpreisSchnitt!.Value, v.LadungenMitKm, v.LadungenMitTagespreis));
    }

    // 5 l/100 km, reference fuel 2.00 €/l. Charges (kWh/€/km): 2024-01-10 20/6/400 at 1.80 €/l,
    // 2024-03-05 10/4/10, 2024-03-20 30/9/600, 2025-01-15 25/5/500.
    [Theory]
    [InlineData(PreisAnsicht.Monat, 13, 0, "2024-01-01", "2024-01-31", 1, 1.50, 9.00, "2025-01-01")]
    [InlineData(PreisAnsicht.Jahr, 2, 0, "2024-01-01", "2024-12-31", 3, 1.88, 9.60, "2025-01-01")]
    [InlineData(PreisAnsicht.Ladung, 3, 1, "2024-01-10", "2024-01-10", 1, 1.50, 9.00, "2025-01-15")]
    [InlineData(PreisAnsicht.Gleitend, 2, 0, "2024-01-10", "2024-03-20", 3, 1.88, 9.60, "2024-03-20")]
    public void Preisentwicklung_je_Ansicht(PreisAnsicht ansicht, int punkte, int ausgelassen, string von, string bis,
        int ladungen, double eAuto, double verbrenner, string letzterVon)
    {
        using var t = new TestDb();
        var fz = t.NeuesFahrzeug(vergleich: 5m);
        // The charges are inserted newest first, while the expected points run oldest first.
        t.Ladungen(L(fz, "2025-01-15", 25, kosten: 5, km: 500), L(fz, "2024-03-20", 30, kosten: 9, km: 600),
            L(fz, "2024-03-05", 10, kosten: 4, km: 10), L(fz, "2024-01-10", 20, kosten: 6, km: 400, kraft: 1.80m));
        var p = new PreisentwicklungDienst(t.Kontext).Laden(fz, ansicht, new Einstellungen { RefKraftstoffpreisEurL = 2.00m });

        // By month, January 2024 to January 2025 gives 13 points; January alone is 6 € over 400 km
        // = 1.50 €/100 km, and 5 l at 1.80 € = 9.00. By year, 2024 gives 19 € over 1010 km = 1.88,
        // and 20 l at 1.80 € plus 30.5 l at 2.00 € = 97 € over 1010 km = 9.60.
        Assert.Equal((punkte, ausgelassen, 5m, D(letzterVon)), (p.Punkte.Count, p.AusgelasseneLadungen, p.VergleichVerbrauch, p.Punkte[^1].Von));
        var e = p.Punkte[0];
        Assert.Equal((D(von), D(bis), ladungen), (e.Von, e.Bis, e.Ladungen));
        Assert.Equal(((decimal)eAuto, (decimal)verbrenner), (e.EAutoPro100Km!.Value, e.VerbrennerPro100Km!.Value));
    }
}
