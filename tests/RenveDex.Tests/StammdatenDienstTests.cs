/*
 * Checks the master-data service. Place names are trimmed, and duplicates are refused regardless
 * of case. Charge type abbreviations are trimmed and upper-cased, and any clash with a seeded type
 * is refused. A place or type in use cannot be deleted. Tariffs list newest first, an end before
 * the start is refused, and deleting a place takes its tariffs along.
 */
namespace RenveDex.Tests;

public class StammdatenDienstTests
{
    [Fact]
    public void LadeOrt_speichern_doppelt_und_in_Verwendung()
    {
        using var t = new TestDb();
        var d = new StammdatenDienst(t.Kontext);
        var heim = d.LadeOrtSpeichern(new LadeOrt { Bezeichnung = " Zuhause ", OrtTyp = OrtTyp.Zuhause }).Id!.Value;
        var frei = d.LadeOrtSpeichern(new LadeOrt { Bezeichnung = "Arbeit" }).Id!.Value;
        // "zuhause" clashes with the saved "Zuhause" despite the different case.
        Fehler("Fehler_LadeOrt_Doppelt", d.LadeOrtSpeichern(new LadeOrt { Bezeichnung = "zuhause" }));

        // A charge at heim blocks deleting it; frei has no charges and can go.
        t.Ladungen(L(t.NeuesFahrzeug(), "2024-05-01", 10, ort: heim));
        Fehler("Fehler_LadeOrt_InVerwendung", d.LadeOrtLoeschen(heim));
        Assert.True(d.LadeOrtLoeschen(frei).Ok);
        var ort = Assert.Single(d.LadeOrte());
        Assert.Equal(("Zuhause", OrtTyp.Zuhause), (ort.Bezeichnung, ort.OrtTyp));
    }

    [Fact]
    public void LadeTyp_speichern_doppelt_und_in_Verwendung()
    {
        using var t = new TestDb();
        var d = new StammdatenDienst(t.Kontext);
        var neu = d.LadeTypSpeichern(new LadeTyp { Kuerzel = " hpc ", Bezeichnung = "HPC", Stromtyp = Stromtyp.DC });
        Assert.Equal(5, neu.Id); // after the four seeded types
        Assert.Contains(d.LadeTypen(), x => x.Kuerzel == "HPC" && x.Stromtyp == Stromtyp.DC);
        Fehler("Fehler_LadeTyp_KuerzelDoppelt", d.LadeTypSpeichern(new LadeTyp { Kuerzel = "wb", Bezeichnung = "Wallbox 2" }));

        t.Ladungen(L(t.NeuesFahrzeug(), "2024-05-01", 10, typ: 1));
        // Type 1, WB, is used by the charge just stored.
        Fehler("Fehler_LadeTyp_InVerwendung", d.LadeTypLoeschen(1));
        Assert.True(d.LadeTypLoeschen(5).Ok);
        Assert.Equal(4, d.LadeTypen().Count);
    }

    [Fact]
    public void Tarif_speichern_gueltig_am_und_mit_dem_Ort_geloescht()
    {
        using var t = new TestDb();
        var d = new StammdatenDienst(t.Kontext);
        var ort = t.NeuerOrt("Zuhause");
        // alt runs to 30 June, and neu starts on 1 July with an open end, so only neu applies on 1
        // July.
        var alt = d.TarifSpeichern(new EnergieTarif { LadeOrtId = ort, GueltigAb = D("2024-01-01"), GueltigBis = D("2024-06-30"), PreisKwh = 0.30m }).Id;
        var neu = d.TarifSpeichern(new EnergieTarif { LadeOrtId = ort, GueltigAb = D("2024-07-01"), PreisKwh = 0.35m }).Id;
        Assert.Equal(new[] { neu, alt }, d.Tarife(ort).Select(x => (int?)x.Id)); // newest first
        // Starts on 1 February and ends on 31 January, so it is refused.
        Fehler("Fehler_Tarif_Zeitraum", d.TarifSpeichern(new EnergieTarif { LadeOrtId = ort, GueltigAb = D("2024-02-01"), GueltigBis = D("2024-01-31"), PreisKwh = 0.3m }));
        Assert.Equal(0.35m, Assert.Single(new LadeDienst(t.Kontext, () => false).TarifeAm(ort, D("2024-07-01"))).PreisKwh);

        Assert.True(d.TarifLoeschen(alt!.Value).Ok);
        Assert.True(d.LadeOrtLoeschen(ort).Ok); // takes its tariffs along
        Assert.Empty(d.AlleTarife());
    }
}
