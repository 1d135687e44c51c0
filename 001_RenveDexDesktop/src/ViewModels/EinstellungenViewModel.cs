/*
 * Backs the settings screen: it loads the stored settings into editable text and selection
 * properties, saves them back, and offers commands for backup and restore, CSV export, JSON
 * import, licence handling, manuals and update checks. Each area reports through its own
 * KartenMeldung, and Zeige closes every other card before showing a message, so at most one card
 * message is open at a time. The backup list, licence status and import hints are rebuilt after
 * the actions that change them. The import and update commands each create a backup through
 * SicherungsDienst before changing anything.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenveDex.Core.Daten;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Lizenz;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.Dienste;
using Serilog;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Sprache, Effekte, Sicherung/Wiederherstellung, CSV-Export und die Import-Hülle
/// (Meilenstein D). Jeder Bereich hat seine eigene Rückmeldung in seiner Karte –
/// eine gemeinsame Statuszeile gibt es nicht mehr.
/// </summary>
public sealed partial class EinstellungenViewModel : ViewModelBase
{
    private readonly EinstellungenDienst _einstellungen;
    private readonly SicherungsDienst _sicherung;
    private readonly ExportDienst _export;
    private readonly ImportDienst _import;
    private readonly IDateiDialog _dialog;
    private readonly LizenzDienst _lizenz;
    private readonly bool _entwickler;
    private readonly LadeDienst _lade;
    private readonly UpdateDienst _update;
    /// <summary>
    /// Language of the last successful save; Speichern compares against it so the restart hint
    /// appears only when the language actually changed.
    /// </summary>
    private string _gespeicherteSprache;
    /// <summary>
    /// Optional callbacks: the first receives every user change of Effekte, the second receives a
    /// title key and a text key to display.
    /// </summary>
    private readonly Action<bool>? _effekteGeaendert;
    private readonly Action<string, string>? _textAnzeigen;
    /// <summary>
    /// Stays false while the constructor assigns the loaded values, so OnEffekteChanged does not
    /// save or report the initial value.
    /// </summary>
    private readonly bool _initialisiert;

    public EinstellungenViewModel(
        EinstellungenDienst einstellungen,
        SicherungsDienst sicherung,
        ExportDienst export,
        ImportDienst import,
        FahrzeugDienst fahrzeuge,
        IDateiDialog dialog,
        LizenzDienst lizenz,
        LadeDienst lade,
        UpdateDienst update,
        bool entwicklerModus,
        Action<bool>? effekteGeaendert = null,
        Action<string, string>? textAnzeigen = null)
    {
        _effekteGeaendert = effekteGeaendert;
        _textAnzeigen = textAnzeigen;
        _lizenz = lizenz;
        _lade = lade;
        _update = update;
        _entwickler = entwicklerModus;
        // Purchase is offered only when AppKonfiguration.KaufUrl is non-empty. LizenzKaufen checks
        // this again.
        KaufMoeglich = AppKonfiguration.KaufUrl.Length > 0;
        _einstellungen = einstellungen;
        _sicherung = sicherung;
        _export = export;
        _import = import;
        _dialog = dialog;

        Sprachen = EinstellungenDienst.Sprachen
            .Select(s => new Auswahl<string>(s, Texte.Get("Einst_Sprache_" + s)))
            .ToList();

        // The first entry has a null value and means all vehicles; ExportFahrzeug starts on it,
        // and CsvExportierenAsync passes that null on to LadungenCsv.
        var fahrzeugAuswahl = new System.Collections.Generic.List<Auswahl<int?>>
        {
            new(null, Texte.Get("Einst_ExportAlle"))
        };
        fahrzeugAuswahl.AddRange(fahrzeuge.Liste(true).Select(
            f => new Auswahl<int?>(f.Id, $"{f.Kennzeichen} – {f.Bezeichnung}")));
        ExportFahrzeuge = fahrzeugAuswahl;
        ExportFahrzeug = ExportFahrzeuge[0];

        DatenOrdner = AppPfade.DatenOrdner;
        Version = typeof(EinstellungenViewModel).Assembly.GetName().Version?.ToString(3) ?? "?";

        var aktuell = _einstellungen.Laden();
        var kultur = Texte.Kultur;
        // The loss is stored as a fraction but edited as a percentage: 0.125 becomes 12.5 and is
        // formatted with the separator of Texte.Kultur; Speichern divides by 100 again.
        Ladeverlust = (aktuell.Ladeverlust * 100m).ToString("0.##", kultur);
        RefVerbrauch = aktuell.RefVerbrauchLPro100Km.ToString("0.0#", kultur);
        RefPreis = aktuell.RefKraftstoffpreisEurL.ToString("0.00#", kultur);
        // A stored language that is not in the list falls back to the first entry.
        Sprache = Sprachen.FirstOrDefault(s => s.Wert == aktuell.Sprache) ?? Sprachen[0];
        _gespeicherteSprache = aktuell.Sprache;
        Effekte = aktuell.Effekte;

        // Set only after every property assignment above, so the Effekte assignment does not
        // trigger saving.
        _initialisiert = true;

        SicherungenLaden();
        LizenzStatusAktualisieren();
    }

    public System.Collections.Generic.IReadOnlyList<Auswahl<string>> Sprachen { get; }

    [ObservableProperty] private Auswahl<string>? _sprache;
    [ObservableProperty] private bool _effekte;

    /// <summary>
    /// Saves each user change of the effects switch at once and reports it through the optional
    /// callback.
    /// </summary>
    partial void OnEffekteChanged(bool value)
    {
        if (!_initialisiert)
        {
            return;
        }

        _einstellungen.EffekteSpeichern(value);
        _effekteGeaendert?.Invoke(value);
    }

    public ObservableCollection<SicherungsZeile> Sicherungen { get; } = new();

    public ObservableCollection<string> ImportHinweise { get; } = new();

    [ObservableProperty] private string _ladeverlust = "";
    [ObservableProperty] private string _refVerbrauch = "";
    [ObservableProperty] private string _refPreis = "";

    /// <summary>Eine eigene Rückmeldung je Karte.</summary>
    public KartenMeldung MeldungLizenz { get; } = new();
    public KartenMeldung MeldungRechenwerte { get; } = new();
    public KartenMeldung MeldungSicherung { get; } = new();
    public KartenMeldung MeldungExport { get; } = new();
    public KartenMeldung MeldungImport { get; } = new();
    public KartenMeldung MeldungHandbuch { get; } = new();

    // --- Lizenz -----------------------------------------------------------

    [ObservableProperty] private string _lizenzStatus = "";
    [ObservableProperty] private string _lizenzSchluessel = "";

    // --- Aktualisieren (Meilenstein F) ------------------------------------

    [ObservableProperty] private string _updateStatus = "";
    [ObservableProperty] private bool _updateVerfuegbar;
    [ObservableProperty] private string _updateKnopf = "";

    /// <summary>
    /// Calls Schliessen on every card except the target, then shows the text on the target;
    /// ReferenceEquals compares card instances, not their contents.
    /// </summary>
    private void Zeige(KartenMeldung ziel, string text, bool fehler)
    {
        foreach (var m in new[]
                 {
                     MeldungLizenz, MeldungRechenwerte, MeldungSicherung,
                     MeldungExport, MeldungImport, MeldungHandbuch
                 })
        {
            if (!ReferenceEquals(m, ziel))
            {
                m.Schliessen();
            }
        }

        ziel.Zeige(text, fehler);
    }

    /// <summary>
    /// Joins all messages of the result, one per line, and shows them as an error.
    /// </summary>
    private void ZeigeFehler(KartenMeldung ziel, Ergebnis e) =>
        Zeige(ziel, string.Join(Environment.NewLine, e.Meldungen), true);

    /// <summary>
    /// Validates all three number fields before returning, so every bad field is reported together;
    /// a parse that succeeds but yields null is rejected as well.
    /// </summary>
    [RelayCommand]
    private void Speichern()
    {
        var meldungen = new System.Collections.Generic.List<string>();
        if (!Eingabe.Dezimal(Ladeverlust, out var verlust) || verlust is null)
        {
            meldungen.Add("Fehler_Format_Ladeverlust");
        }
        if (!Eingabe.Dezimal(RefVerbrauch, out var verbrauch) || verbrauch is null)
        {
            meldungen.Add("Fehler_Format_RefVerbrauch");
        }
        if (!Eingabe.Dezimal(RefPreis, out var preis) || preis is null)
        {
            meldungen.Add("Fehler_Format_RefPreis");
        }

        if (meldungen.Count > 0)
        {
            ZeigeFehler(MeldungRechenwerte, new Ergebnis(meldungen));
            return;
        }

        // The Einstellungen object is built only after all three values passed, which is why the
        // null-forgiving accesses are reached with values present; a missing language selection is
        // saved as "de".
        var neu = new Einstellungen
        {
            Ladeverlust = verlust!.Value / 100m,
            RefVerbrauchLPro100Km = verbrauch!.Value,
            RefKraftstoffpreisEurL = preis!.Value,
            Sprache = Sprache?.Wert ?? "de"
        };
        var ergebnis = _einstellungen.Speichern(neu);
        if (!ergebnis.Ok)
        {
            ZeigeFehler(MeldungRechenwerte, ergebnis);
            return;
        }

        // The language hint is added only when the saved language differs from the previous save;
        // _gespeicherteSprache is updated only after a successful save.
        var text = Texte.Get("Einst_Gespeichert");
        var sprache = Sprache?.Wert ?? "de";
        if (sprache != _gespeicherteSprache)
        {
            text += " " + Texte.Get("Einst_SpracheHinweis");
        }

        _gespeicherteSprache = sprache;
        Zeige(MeldungRechenwerte, text, false);
    }

    // --- Sicherung --------------------------------------------------------

    public string DatenOrdner { get; }
    public string Version { get; }

    /// <summary>Das neueste Datenformat, das diese Version versteht — steht unter den Import-Hinweisen.</summary>
    public int SchemaVersion => 2;

    /// <summary>
    /// NotifyPropertyChangedFor raises a change for HatSicherungAuswahl whenever the selection
    /// changes, so bindings on it stay current.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HatSicherungAuswahl))]
    private SicherungsZeile? _sicherungAuswahl;

    public bool HatSicherungAuswahl => SicherungAuswahl is not null;

    [ObservableProperty] private bool _wiederherstellenAbfrage;
    [ObservableProperty] private bool _neustartNoetig;

    /// <summary>
    /// Rebuilds the list from SicherungsDienst.Liste in the returned order; sizes are shown in KB
    /// with no decimals, so 3072 bytes becomes "3 KB".
    /// </summary>
    private void SicherungenLaden()
    {
        var kultur = Texte.Kultur;
        Sicherungen.Clear();
        foreach (var datei in _sicherung.Liste())
        {
            Sicherungen.Add(new SicherungsZeile(
                datei.Pfad,
                datei.Name,
                datei.Zeitpunkt.ToString("dd.MM.yyyy HH:mm", kultur),
                (datei.Bytes / 1024.0).ToString("N0", kultur) + " KB",
                Texte.Get(datei.Automatisch ? "Einst_SicherungAuto" : "Einst_SicherungManuell")));
        }
    }

    /// <summary>
    /// Creates a manual backup, reloads the list so it appears there, and reports its file name;
    /// any exception is logged and shown instead of thrown.
    /// </summary>
    [RelayCommand]
    private void JetztSichern()
    {
        try
        {
            var datei = _sicherung.Erstellen("manuell", DateTime.Now);
            SicherungenLaden();
            Zeige(MeldungSicherung,
                string.Format(Texte.Kultur, Texte.Get("Einst_Gesichert"), Path.GetFileName(datei)), false);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Sicherung fehlgeschlagen");
            Zeige(MeldungSicherung, string.Format(Texte.Kultur, Texte.Get("Fehler_Datei"), ex.Message), true);
        }
    }

    [RelayCommand]
    private void OrdnerOeffnen()
    {
        // Creates the backup folder if it does not exist yet, so the shell has a folder to open.
        Directory.CreateDirectory(_sicherung.Ordner);
        Process.Start(new ProcessStartInfo { FileName = _sicherung.Ordner, UseShellExecute = true });
    }

    /// <summary>
    /// First step of a two-step restore: it only raises the confirmation flag, and only when a
    /// backup is selected.
    /// </summary>
    [RelayCommand]
    private void WiederherstellenAnfragen()
    {
        if (SicherungAuswahl is not null)
        {
            WiederherstellenAbfrage = true;
        }
    }

    [RelayCommand]
    private void WiederherstellenAbbrechen() => WiederherstellenAbfrage = false;

    /// <summary>
    /// Clears the confirmation flag first, so the prompt closes even when nothing is selected or
    /// the restore fails.
    /// </summary>
    [RelayCommand]
    private void WiederherstellenBestaetigt()
    {
        WiederherstellenAbfrage = false;
        if (SicherungAuswahl is null)
        {
            return;
        }

        try
        {
            // A result that is not Ok is shown as an error and leaves NeustartNoetig unchanged;
            // only a successful restore reloads the list and sets the restart flag.
            var ergebnis = _sicherung.Wiederherstellen(SicherungAuswahl.Pfad, DateTime.Now);
            if (!ergebnis.Ok)
            {
                ZeigeFehler(MeldungSicherung, ergebnis);
                return;
            }

            Log.Warning("Sicherung wiederhergestellt: {Datei}", SicherungAuswahl.Name);
            SicherungenLaden();
            NeustartNoetig = true;
            Zeige(MeldungSicherung, Texte.Get("Einst_Wiederhergestellt"), false);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Wiederherstellen fehlgeschlagen");
            Zeige(MeldungSicherung, string.Format(Texte.Kultur, Texte.Get("Fehler_Datei"), ex.Message), true);
        }
    }

    // --- CSV-Export -------------------------------------------------------

    public System.Collections.Generic.IReadOnlyList<Auswahl<int?>> ExportFahrzeuge { get; }
    [ObservableProperty] private Auswahl<int?>? _exportFahrzeug;

    /// <summary>
    /// A null path from the save dialog means the user cancelled, so nothing is written; the
    /// default file name carries today's date as yyyy-MM-dd.
    /// </summary>
    [RelayCommand]
    private async Task CsvExportierenAsync()
    {
        var pfad = await _dialog.SpeichernUnterAsync(
            Texte.Get("Einst_CsvExportieren"), $"Ladungen_{DateTime.Today:yyyy-MM-dd}.csv", "CSV", "csv");
        if (pfad is null)
        {
            return;
        }

        try
        {
            var csv = _export.LadungenCsv(ExportFahrzeug?.Wert, Texte.Kultur);
            await File.WriteAllTextAsync(pfad, csv, ExportDienst.CsvEncoding);
            Zeige(MeldungExport, string.Format(Texte.Kultur, Texte.Get("Einst_Exportiert"), pfad), false);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Zeige(MeldungExport, string.Format(Texte.Kultur, Texte.Get("Fehler_Datei"), ex.Message), true);
        }
    }

    // --- Lizenz (Meilenstein E) -------------------------------------------

    public bool KaufMoeglich { get; }

    /// <summary>
    /// Picks one of three texts: the active licence with name, e-mail and issue date; the developer
    /// text when developer mode is set; otherwise the trial text with the charge count, capped at
    /// 20.
    /// </summary>
    private void LizenzStatusAktualisieren()
    {
        var kultur = Texte.Kultur;
        var lizenz = _lizenz.Aktuell();
        Lizenziert = lizenz is not null;
        LizenzStatus = lizenz is not null
            ? string.Format(kultur, Texte.Get("Lizenz_Aktiv"),
                lizenz.Name, lizenz.Email, lizenz.Ausgestellt.ToString("dd.MM.yyyy", kultur))
            : _entwickler
                ? Texte.Get("Lizenz_Entwickler")
                : string.Format(kultur, Texte.Get("Lizenz_Test"),
                    Math.Min(_lade.Testphase().AnzahlLadungen, 20));
    }

    [ObservableProperty] private bool _lizenziert;

    /// <summary>
    /// The key field is cleared only on success, so a rejected key stays in the field for
    /// correction.
    /// </summary>
    [RelayCommand]
    private void LizenzAktivieren()
    {
        var ergebnis = _lizenz.Aktivieren(LizenzSchluessel);
        if (!ergebnis.Ok)
        {
            ZeigeFehler(MeldungLizenz, ergebnis);
            return;
        }

        LizenzSchluessel = "";
        LizenzStatusAktualisieren();
        Log.Information("Lizenz aktiviert");
        Zeige(MeldungLizenz, Texte.Get("Lizenz_Aktiviert"), false);
    }

    [RelayCommand]
    private void LizenzEntfernen()
    {
        _lizenz.Entfernen();
        LizenzStatusAktualisieren();
        Zeige(MeldungLizenz, Texte.Get("Lizenz_Entfernt"), false);
    }

    /// <summary>
    /// Checks KaufMoeglich again, so the command does nothing when no purchase URL is configured.
    /// </summary>
    [RelayCommand]
    private void LizenzKaufen()
    {
        if (KaufMoeglich)
        {
            Process.Start(new ProcessStartInfo { FileName = AppKonfiguration.KaufUrl, UseShellExecute = true });
        }
    }

    /// <summary>
    /// On success only the manual card is closed; on failure the message names the requested file.
    /// </summary>
    [RelayCommand]
    private void HandbuchOeffnen(string datei)
    {
        if (Handbuch.Oeffnen(datei))
        {
            MeldungHandbuch.Schliessen();
        }
        else
        {
            Zeige(MeldungHandbuch,
                string.Format(Texte.Kultur, Texte.Get("Fehler_Handbuch"), datei), true);
        }
    }

    public string HandbuchBenutzer => "Benutzerhandbuch.pdf";
    public string HandbuchLizenz => "Anleitung_Lizenz.pdf";
    public string HandbuchImportExport => "Anleitung_Import_Export.pdf";

    [RelayCommand]
    private void LizenzbedingungenAnzeigen() => _textAnzeigen?.Invoke("Recht_Lizenz_Titel", "Recht_Lizenz");

    [RelayCommand]
    private void DatenschutzAnzeigen() => _textAnzeigen?.Invoke("Recht_Datenschutz_Titel", "Recht_Datenschutz");

    /// <summary>
    /// The 404 check must come before the general HttpRequestException check, otherwise a missing
    /// update would be reported as unreachable; TaskCanceledException also covers HttpClient
    /// timeouts.
    /// </summary>
    private static string UpdateFehlerText(Exception ex)
    {
        if (ex is HttpRequestException { StatusCode: HttpStatusCode.NotFound })
        {
            return Texte.Get("Update_KeinStand");
        }

        if (ex is HttpRequestException or TaskCanceledException)
        {
            return Texte.Get("Update_NichtErreichbar");
        }

        return string.Format(Texte.Kultur, Texte.Get("Update_Fehler"), ex.Message);
    }

    [RelayCommand]
    private async Task UpdatePruefenAsync()
    {
        try
        {
            // UpdateVerfuegbar is true only for UpdateStatus.Verfuegbar; the default switch arm
            // covers Verfuegbar and any other value with the found-version text.
            var status = await _update.PruefenAsync();
            UpdateVerfuegbar = status == Dienste.UpdateStatus.Verfuegbar;
            UpdateKnopf = string.Format(Texte.Kultur, Texte.Get("Update_Installieren"),
                _update.GefundeneVersion);
            UpdateStatus = status switch
            {
                Dienste.UpdateStatus.NichtEingerichtet => Texte.Get("Update_NichtEingerichtet"),
                Dienste.UpdateStatus.NichtInstalliert => Texte.Get("Update_NichtInstalliert"),
                Dienste.UpdateStatus.Aktuell => Texte.Get("Update_Aktuell"),
                _ => string.Format(Texte.Kultur, Texte.Get("Update_Gefunden"), _update.GefundeneVersion),
            };
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Update-Pruefung fehlgeschlagen");
            UpdateStatus = UpdateFehlerText(ex);
        }
    }

    /// <summary>
    /// Any exception, including one from creating the backup, skips the installation and is shown
    /// in UpdateStatus.
    /// </summary>
    [RelayCommand]
    private async Task UpdateInstallierenAsync()
    {
        try
        {
            // Die Datenbank sichern, bevor das Programm neu startet — ein Schema-Sprung in einer
            // künftigen Version wäre sonst nicht mehr rückholbar (Sicherungs-Etappe 2).
            _sicherung.Erstellen("vor-update", DateTime.Now);
            await _update.InstallierenUndNeustartenAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Update fehlgeschlagen");
            UpdateStatus = string.Format(Texte.Kultur, Texte.Get("Update_Fehler"), ex.Message);
        }
    }

    // --- Import (Meilenstein D, Etappe 2) --------------------------------

    [RelayCommand]
    private async Task ImportierenAsync()
    {
        // A null path means the open dialog was cancelled; old hints are kept until a file was
        // actually chosen.
        var pfad = await _dialog.OeffnenAsync(Texte.Get("Einst_ImportStarten"), "JSON", "json");
        if (pfad is null)
        {
            return;
        }

        // Old hints are cleared before reading, so a failed import shows no hints from an earlier
        // run.
        ImportHinweise.Clear();
        string json;
        try
        {
            json = await File.ReadAllTextAsync(pfad);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Zeige(MeldungImport, string.Format(Texte.Kultur, Texte.Get("Fehler_Datei"), ex.Message), true);
            return;
        }

        Ergebnis ergebnis;
        ImportBericht? bericht;
        try
        {
            // Vorher sichern: Importieren ist schreibend, dein bisheriger Zustand bleibt als Datei
            // zurückholbar.
            _sicherung.Erstellen("vor-import", DateTime.Now);
            // The list is reloaded right after the backup, so the new pre-import backup is visible
            // even if the import then fails.
            SicherungenLaden();

            (ergebnis, bericht) = _import.Importieren(ImportDatei.Lesen(json));
        }
        catch (Exception ex)
        {
            // A failed backup or a file the import cannot process is shown, not thrown.
            Log.Error(ex, "Import fehlgeschlagen");
            Zeige(MeldungImport, string.Format(Texte.Kultur, Texte.Get("Fehler_Datei"), ex.Message), true);
            return;
        }
        // A result that is not Ok or a missing report is logged with all messages joined by " | "
        // and shown as an error; nothing is added to ImportHinweise.
        if (!ergebnis.Ok || bericht is null)
        {
            Log.Warning("Import {Datei} abgelehnt: {Meldung}", pfad, string.Join(" | ", ergebnis.Meldungen));
            ZeigeFehler(MeldungImport, ergebnis);
            return;
        }

        Log.Information("Import {Datei}: {Neu} Ladungen neu, {Ueber} uebersprungen",
            pfad, bericht.LadungenNeu, bericht.LadungenUebersprungen);
        // The report arguments are passed in a fixed order: vehicles new and existing, charging
        // places, charging types, tariffs, new charges and skipped charges.
        Zeige(MeldungImport, string.Format(Texte.Kultur, Texte.Get("Import_Bericht"),
            bericht.FahrzeugeNeu, bericht.FahrzeugeVorhanden, bericht.LadeOrteNeu,
            bericht.LadeTypenNeu, bericht.TarifeNeu, bericht.LadungenNeu,
            bericht.LadungenUebersprungen), false);
        foreach (var hinweis in bericht.Hinweise)
        {
            ImportHinweise.Add(hinweis);
        }

        // The trial text shows the charge count from LadeDienst, which a successful import may
        // have changed, so the status is refreshed last.
        LizenzStatusAktualisieren();
    }
}
