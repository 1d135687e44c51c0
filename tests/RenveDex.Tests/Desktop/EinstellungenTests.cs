/*
 * Drives the settings page's view model against a temporary database and backup folder, with a
 * file dialog that returns a fixed path. It covers saving calculation values, backup and restore,
 * CSV export, JSON import with its pre-import backup, and rejecting a forged licence key. xUnit
 * creates a new instance for each test, so every test gets fresh files, which Dispose removes.
 */
using System.Text;
using RenveDex.Core.Dienste;
using RenveDex.Core.Lizenz;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.Dienste;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public sealed class EinstellungenTests : IDisposable
{
    private readonly TestDb _t = new();
    private readonly string _ordner = Directory.CreateTempSubdirectory("renvedex-einst-").FullName;

    /// <summary>Statt des Fensters: liefert immer den vorgegebenen Pfad.</summary>
    private sealed class TestDialog(string pfad) : IDateiDialog
    {
        public Task<string?> SpeichernUnterAsync(string titel, string vorschlag, string typName, string endung) =>
            Task.FromResult<string?>(pfad);
        public Task<string?> OeffnenAsync(string titel, string typName, string endung) => Task.FromResult<string?>(pfad);
    }

    // Ohne Update-Quelle: die Seite fragt nie einen Server.
    private EinstellungenViewModel Seite(string dialogPfad = "") =>
        new(new EinstellungenDienst(_t.Kontext), new SicherungsDienst(_t.Pfad, Path.Combine(_ordner, "sich")),
            new ExportDienst(_t.Kontext), new ImportDienst(_t.Kontext, () => false), new FahrzeugDienst(_t.Kontext),
            new TestDialog(dialogPfad), new LizenzDienst(_t.Kontext, LizenzPruefer.Standard()),
            new LadeDienst(_t.Kontext, () => false), new UpdateDienst(null), false);

    public void Dispose()
    {
        _t.Dispose();
        // Deletes the folder recursively, including the backups and export files.
        Directory.Delete(_ordner, true);
    }

    [Fact]
    public void Rechenwerte_werden_gespeichert_falsche_abgelehnt()
    {
        var vm = Seite();
        // The value 7,5 in the page's comma notation is stored as the fraction 0.075, as checked
        // at the end.
        vm.Ladeverlust = "7,5";
        vm.RefVerbrauch = "6,5";
        vm.Sprache = vm.Sprachen.Single(s => s.Wert == "en");
        vm.SpeichernCommand.Execute(null);
        Assert.False(vm.MeldungRechenwerte.IstFehler);
        // Changing the language adds a hint to the success message.
        Assert.Contains(Texte.Get("Einst_SpracheHinweis"), vm.MeldungRechenwerte.Text);

        // Unreadable text and a readable but out-of-range 50 give different errors.
        vm.Ladeverlust = "x";
        vm.SpeichernCommand.Execute(null);
        Assert.Equal(Texte.Get("Fehler_Format_Ladeverlust"), vm.MeldungRechenwerte.Text);
        vm.Ladeverlust = "50";
        vm.SpeichernCommand.Execute(null);
        Assert.True(vm.MeldungRechenwerte.IstFehler);
        Assert.Equal(Texte.Get("Fehler_Einst_Ladeverlust"), vm.MeldungRechenwerte.Text);

        // Both failed saves leave the first values stored.
        var gespeichert = new EinstellungenDienst(_t.Kontext).Laden();
        Assert.Equal((0.075m, 6.5m, "en"), (gespeichert.Ladeverlust, gespeichert.RefVerbrauchLPro100Km, gespeichert.Sprache));
    }

    [Fact]
    public void Sicherung_dann_Wiederherstellen()
    {
        var vm = Seite();
        vm.JetztSichernCommand.Execute(null);
        Assert.Single(vm.Sicherungen);
        // Effekte is switched off after the backup; after the restore, the stored setting reads
        // true again.
        vm.Effekte = false;

        vm.SicherungAuswahl = vm.Sicherungen[0];
        // Restoring takes two steps: a request that opens a confirmation, then the confirmation
        // itself.
        vm.WiederherstellenAnfragenCommand.Execute(null);
        Assert.True(vm.WiederherstellenAbfrage);
        vm.WiederherstellenBestaetigtCommand.Execute(null);

        Assert.True(vm.NeustartNoetig);
        Assert.True(new EinstellungenDienst(_t.Kontext).Laden().Effekte);
        // The restore first backs up the current state under a name that contains
        // KennungVorWiederherstellung.
        Assert.Contains(vm.Sicherungen, s => s.Name.Contains(SicherungsDienst.KennungVorWiederherstellung));
    }

    [Fact]
    public async Task Export_schreibt_Csv_ueber_den_Dialog()
    {
        using (var db = _t.Kontext())
        {
            db.Fahrzeuge.Add(new Fahrzeug
            {
                Kennzeichen = "M-EX 1", Marke = "VW", Modell = "ID.3",
                LadeVorgaenge = [new LadeVorgang { Datum = new DateOnly(2025, 3, 1), EnergieKwh = 40 }]
            });
            db.SaveChanges();
        }
        var csv = Path.Combine(_ordner, "export.csv");
        var vm = Seite(csv);
        vm.ExportFahrzeug = vm.ExportFahrzeuge[1];
        await vm.CsvExportierenCommand.ExecuteAsync(null);

        Assert.False(vm.MeldungExport.IstFehler);
        // The file is read with the export's own encoding. It has one header line and one data
        // line, which starts with the plate and the ISO date, separated by a semicolon.
        var zeilen = File.ReadAllLines(csv, ExportDienst.CsvEncoding);
        Assert.Equal(2, zeilen.Length);
        Assert.StartsWith("M-EX 1;2025-03-01", zeilen[1]);
    }

    [Fact]
    public async Task Import_einer_kleinen_Json_Datei()
    {
        var json = Path.Combine(_ordner, "import.json");
        // A minimal file in the import format: one vehicle, and one charge that points to it by
        // fahrzeugId.
        File.WriteAllText(json, """
            {"format": "RenveDex-Import", "version": 1,
             "fahrzeuge": [{"id": 1, "kennzeichen": "B-IM 2", "marke": "Kia", "modell": "EV6", "erstkilometerstand": 0, "farbe": ""}],
             "ladungen": [{"id": 7, "fahrzeugId": 1, "datum": "2025-02-03", "energieKwh": 30.5, "kmStand": 1200}]}
            """);
        var vm = Seite(json);
        await vm.ImportierenCommand.ExecuteAsync(null);

        Assert.False(vm.MeldungImport.IstFehler, vm.MeldungImport.Text);
        Assert.StartsWith("Import fertig: 1 Fahrzeuge neu", vm.MeldungImport.Text);
        // Importing first writes a backup whose name contains "vor-import".
        Assert.Contains(vm.Sicherungen, s => s.Name.Contains("vor-import"));
        using var db = _t.Kontext();
        Assert.Equal(30.5m, db.LadeVorgaenge.Single(l => l.Fahrzeug!.Kennzeichen == "B-IM 2").EnergieKwh);

        // The backup before the import fails (its folder is now a file): shown on the card, not thrown.
        var sich = Path.Combine(_ordner, "sich");
        Directory.Delete(sich, true);
        File.WriteAllText(sich, "");
        await vm.ImportierenCommand.ExecuteAsync(null);
        Assert.True(vm.MeldungImport.IstFehler);
    }

    [Fact]
    public void Gefaelschter_Lizenzschluessel_wird_abgelehnt()
    {
        // The data part is well formed and the second part is valid Base64 but no matching
        // signature, so only the signature check can reject the key.
        var daten = Convert.ToBase64String(Encoding.UTF8.GetBytes(
            """{"Name":"Fälscher","Email":"f@example.org","Ausgestellt":"2025-01-01"}"""));
        var schluessel = daten + "." + Convert.ToBase64String(new byte[64]);
        var vm = Seite();
        vm.LizenzSchluessel = schluessel;
        vm.LizenzAktivierenCommand.Execute(null);

        Assert.True(vm.MeldungLizenz.IstFehler);
        Assert.Equal(Texte.Get("Fehler_Lizenz_Ungueltig"), vm.MeldungLizenz.Text);
        Assert.False(vm.Lizenziert);
        // The rejected key stays in the field.
        Assert.Equal(schluessel, vm.LizenzSchluessel);
        // Nothing was written to the settings.
        Assert.False(new LizenzDienst(_t.Kontext, LizenzPruefer.Standard()).IstLizenziert());
    }
}
