/*
 * Covers CSV export and JSON import on a fresh database. The export writes a header and one line
 * per charge, sorted by plate. Numbers are invariant whatever the culture, and fields holding
 * separators or quotes are quoted. A vehicle argument narrows the export. The import creates
 * vehicles, places, tariffs and charges, matches charge types to existing ones by trimmed,
 * case-insensitive abbreviation, and reports counts and notes. A second run of the same file adds
 * nothing. A foreign format, another version, or text that is not JSON is refused with no report.
 */
namespace RenveDex.Tests;

public class ExportImportTests
{
    [Fact]
    public void Csv_Export_invariant_sortiert_und_maskiert()
    {
        using var t = new TestDb();
        var b = t.NeuesFahrzeug("B-EV 1");
        var l = L(b, "2024-05-01", 12.345m, kosten: 4.8146m, km: 250, kmStand: 10250, typ: 1, ort: t.NeuerOrt("Zuhause"), socEnde: 80, kraft: 1.799m);
        (l.Startzeit, l.Endzeit, l.AkkuSocStart, l.DurchschnittspreisKwh, l.Notizen) = (new(8, 0), new(9, 30), 20, 0.39m, "Tor; \"Nord\"");
        t.Ladungen(l, L(t.NeuesFahrzeug("A-EV 2"), "2024-06-01", 10));
        var export = new ExportDienst(t.Kontext);
        var de = new CultureInfo("de-DE");

        // The cost 4.8146 is written as 4.81, the price as 0.3900 and the energy with three
        // decimals; A-EV 2 sorts before B-EV 1. The notes field is quoted and its inner quotes
        // doubled. Each line ends with CRLF, so splitting leaves an empty last element.
        Assert.Equal(new[]
        {
            "Kennzeichen;Datum;Beginn;Ende;Ladetyp;Ladeort;Energie (kWh);Preis (€/kWh);Kosten (€);Kilometerstand;"
                + "Gefahrene km;Akku Beginn (%);Akku Ende (%);Notizen;Kraftstoff €/l",
            "A-EV 2;2024-06-01;;;;;10.000;;;;;;;;",
            "B-EV 1;2024-05-01;08:00;09:30;WB;Zuhause;12.345;0.3900;4.81;10250;250;20;80;\"Tor; \"\"Nord\"\"\";1.799",
            "",
        }, MitKultur("de-DE", () => export.LadungenCsv(null, de)).Split("\r\n"));
        // Filtered to one vehicle: the header plus that vehicle's single line.
        Assert.Equal(2, export.LadungenCsv(b, de).Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Length);
    }

    /// <summary>
    /// The data holds "hpc " with a trailing space and "dc" in lower case. Charge 101 is dated
    /// after 100 but has the lower mileage, 11900 against 12000.
    /// </summary>
    const string Json = """
        {"format":"RenveDex-Import","version":1,
         "fahrzeuge":[{"id":7,"kennzeichen":"M-EV 7","marke":"Tesla","modell":"Model 3","erstkilometerstand":500}],
         "ladeTypen":[{"id":1,"kuerzel":"wb","bezeichnung":"Wallbox","stromtyp":"AC"},{"id":2,"kuerzel":"hpc ","bezeichnung":"HPC","stromtyp":"dc"}],
         "ladeOrte":[{"id":3,"bezeichnung":"Büro","ortTyp":"arbeit"}],
         "tarife":[{"id":1,"ladeOrtId":3,"gueltigAb":"2024-01-01","preisKwh":0.35}],
         "ladungen":[{"id":100,"fahrzeugId":7,"ladeTypId":2,"ladeOrtId":3,"datum":"2024-05-01","energieKwh":40,"gesamtkosten":14,"kmStand":12000},
                     {"id":101,"fahrzeugId":7,"ladeTypId":1,"datum":"2024-05-10","energieKwh":10,"kmStand":11900}]}
        """;

    [Fact]
    public void Json_Import_legt_an_und_ueberspringt_beim_zweiten_Mal()
    {
        using var t = new TestDb();
        var dienst = new ImportDienst(t.Kontext, () => false);

        var (e, bericht) = MitKultur("de-DE", () => dienst.Importieren(ImportDatei.Lesen(Json)!));
        Assert.True(e.Ok);
        // The counts are compared by position; the notes are taken from the report itself and
        // checked on the next line.
        Assert.Equal(new ImportBericht(1, 0, 1, 1, 1, 2, 0, bericht!.Hinweise), bericht);
        // Run under de-DE, the note shows the date as 10.05.2024 and the mileage with a dot as the
        // thousands separator.
        Assert.Equal("M-EV 7: Kilometerstand am 10.05.2024 (11.900 km) ist kleiner als der vorherige (12.000 km).", Assert.Single(bericht.Hinweise));
        using (var db = t.Kontext())
        {
            var buero = db.LadeOrte.Single();
            Assert.Equal((OrtTyp.Arbeit, buero.Id), (buero.OrtTyp, db.EnergieTarife.Single().LadeOrtId));
            // "hpc " is new (Id 5), "wb" is the seeded WB
            Assert.Equal(new[] { (100, 5, (int?)buero.Id), (101, 1, null) },
                db.LadeVorgaenge.OrderBy(l => l.ImportWebId).AsEnumerable().Select(l => (l.ImportWebId!.Value, l.LadeTypId!.Value, l.LadeOrtId)));
        }

        // The same file again: the report counts change and the database still holds one vehicle
        // and two charges.
        var (_, wieder) = dienst.Importieren(ImportDatei.Lesen(Json)!);
        Assert.Equal(new ImportBericht(0, 1, 0, 0, 0, 0, 2, wieder!.Hinweise), wieder);
        Assert.Equal((1, 2), t.Lesen(db => (db.Fahrzeuge.Count(), db.LadeVorgaenge.Count())));
    }

    [Theory]
    [InlineData("""{"format":"Fremd","version":1}""")]
    [InlineData("""{"format":"RenveDex-Import","version":2}""")]
    [InlineData("kein JSON")]
    public void Json_Import_fremdes_Format_abgelehnt(string json)
    {
        using var t = new TestDb();
        // The licence check returns true here; the refusal comes from the format alone.
        var (e, bericht) = new ImportDienst(t.Kontext, () => true).Importieren(ImportDatei.Lesen(json)!);
        Fehler("Fehler_Import_Format", e);
        Assert.Null(bericht);
    }
}
