using System.Collections.ObjectModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.Design;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Das Dashboard — der erste Bildschirm, den der Nutzer sieht.
/// Es zeigt den Überblick über den gewählten Zeitraum — oben die <see cref="Zeitraeume">
/// Zeitraum-Auswahl</see> — und darunter, pro Fahrzeug, die Kennzahlen, die eingesparten Kosten, den
/// Monatsverlauf und die letzten Ladungen.
/// </summary>
public sealed partial class DashboardViewModel : ViewModelBase
{
    /// <summary>Die höchste Balkenhöhe des Monatsverlaufs in Pixeln; der größte Monat ist voll so hoch.</summary>
    public const double MaxBalkenHoehe = 230;

    private readonly DashboardDienst _dienst;
    private readonly Einstellungen _einstellungen;
    private readonly Func<DateOnly> _heute;
    /// <summary>
    /// Null is allowed. NeueLadung then does nothing because of the null-conditional call.
    /// </summary>
    private readonly Action<int>? _neueLadung;
    private bool _laedt;

    /// <param name="dienst">Der Auswertungsdienst des Core.</param>
    /// <param name="einstellungen">Die Einstellungen — für Währung und Einheiten der Anzeige.</param>
    /// <param name="heute">
    /// Liefert das heutige Datum; fehlt es, gilt das Systemdatum, aber erst im Ablauf - so liest ein Test
    /// einen festen Tag, statt von der Uhr abhängig zu sein.
    /// </param>
    /// <param name="neueLadung">
    /// Öffnet die Ladungserfassung mit dem gegebenen Fahrzeug; fehlt sie, gilt ein stilles Nichts.
    /// </param>
    public DashboardViewModel(
        DashboardDienst dienst,
        Einstellungen einstellungen,
        Func<DateOnly>? heute = null,
        Action<int>? neueLadung = null)
    {
        _neueLadung = neueLadung;
        _dienst = dienst;
        _einstellungen = einstellungen;
        // The default lambda reads the system date at each call, not once at construction. A
        // running app therefore moves on to the next day.
        _heute = heute ?? (() => DateOnly.FromDateTime(DateTime.Today));
        // This assignment already runs OnZeitraumChanged and so Laden, inside the constructor.
        // That is why the service, the settings and the date source must be assigned above it.
        // Zeitraeume is filled by its initializer before the constructor body runs, so index 0
        // exists as long as the enumeration has at least one value.
        Zeitraum = Zeitraeume[0];
    }

    /// <summary>Die wählbaren Zeiträume, in der Reihenfolge der Aufzählung.</summary>
    public IReadOnlyList<Auswahl<Zeitraum>> Zeitraeume { get; } =
        Enum.GetValues<Zeitraum>().Select(z => new Auswahl<Zeitraum>(z, Texte.Get($"Zeitraum_{z}"))).ToList();

    /// <summary>Die Fahrzeuge des Nutzers als Kacheln.</summary>
    public ObservableCollection<FahrzeugKachel> Fahrzeuge { get; } = new();

    /// <summary>Die Kennzahlenleiste des gewählten Fahrzeugs.</summary>
    public ObservableCollection<KpiKarte> Kennzahlen { get; } = new();

    /// <summary>Die Kacheln, die die ersparten Kosten ausweisen.</summary>
    public ObservableCollection<GrossKachel> Ersparnis { get; } = new();

    /// <summary>Der Monatsverlauf des gewählten Fahrzeugs, von links nach rechts.</summary>
    public ObservableCollection<MonatsBalken> Monate { get; } = new();

    /// <summary>Die letzten Ladungen des gewählten Fahrzeugs, die neueste zuerst.</summary>
    public ObservableCollection<LadungZeile> LetzteLadungen { get; } = new();

    /// <summary>Der gewählte Zeitraum; jede Änderung lädt den Überblick neu.</summary>
    [ObservableProperty]
    public partial Auswahl<Zeitraum> Zeitraum { get; set; }

    /// <summary>Das gewählte Fahrzeug; jede Änderung lädt den Überblick neu.</summary>
    [ObservableProperty]
    public partial FahrzeugKachel? Fahrzeug { get; set; }

    /// <summary>Ob der Nutzer überhaupt ein Fahrzeug hat — sonst erscheint ein Leerzustand.</summary>
    [ObservableProperty]
    public partial bool HatFahrzeuge { get; set; }

    /// <summary>Ob das gewählte Fahrzeug mindestens eine Ladung hat — sonst zeigt die Liste der letzten Ladungen einen Hinweis.</summary>
    [ObservableProperty]
    public partial bool HatLadungen { get; set; }

    /// <summary>Ob das Fahrzeug überhaupt Ersparnis ausweist; ist es frei, erscheint nur ein Hinweis.</summary>
    [ObservableProperty]
    public partial bool HatErsparnis { get; set; }

    /// <summary>Die Bildunterschrift unter dem gewählten Fahrzeug.</summary>
    [ObservableProperty]
    public partial string Untertitel { get; set; } = "";

    /// <summary>Die angezeigte Spanne, etwa „08.07.–14.07.2026".</summary>
    [ObservableProperty]
    public partial string ZeitraumText { get; set; } = "";

    /// <summary>Die Überschrift des Monatsverlaufs.</summary>
    [ObservableProperty]
    public partial string MonateTitel { get; set; } = "";

    /// <summary>Öffnet die Ladungserfassung mit dem gewählten Fahrzeug — der vorbelegte Erfassen-Knopf der Kachel.</summary>
    [RelayCommand]
    private void NeueLadung(int fahrzeugId) => _neueLadung?.Invoke(fahrzeugId);

    /// <summary>
    /// The generated setter only calls this when the value actually differs. Choosing the same
    /// period again does not reload.
    /// </summary>
    partial void OnZeitraumChanged(Auswahl<Zeitraum> value) => Laden();

    /// <summary>
    /// Choosing a period and then a vehicle reloads twice, once per change. Setting the vehicle to
    /// null also reloads.
    /// </summary>
    partial void OnFahrzeugChanged(FahrzeugKachel? value) => Laden();

    /// <summary>Lädt Kacheln, Kennzahlen, Ersparnis, Monatsbalken und letzte Ladungen neu.</summary>
    private void Laden()
    {
        if (_laedt) return;
        _laedt = true;
        try
        {
            var kultur = Texte.Kultur;
            var heute = _heute();
            // Kept by Id, because the tiles are new records on each load. Without a selection (or
            // when it is gone) the first tile is chosen and the service is asked again for it.
            var gewaehlt = Fahrzeug?.Id;
            var daten = _dienst.Laden(gewaehlt ?? 0, Zeitraum.Wert, heute, _einstellungen);
            var id = daten.Fahrzeuge.Any(f => f.Id == gewaehlt) ? gewaehlt : daten.Fahrzeuge.FirstOrDefault()?.Id;
            if (id is { } neu && neu != gewaehlt)
                daten = _dienst.Laden(neu, Zeitraum.Wert, heute, _einstellungen);

            // Clearing the tiles lets the ListBox set Fahrzeug to null; the guard stops that reload.
            Fahrzeuge.Clear();
            foreach (var f in daten.Fahrzeuge)
                Fahrzeuge.Add(new FahrzeugKachel(f.Id, f.Kennzeichen, f.Bezeichnung,
                    string.Format(kultur, Texte.Get("Dashboard_KmStand"), f.KmAktuell.ToString("N0", kultur)),
                    f.LetzterSoc ?? 0, f.LetzterSoc is not null, f.LetzterSoc is { } soc ? $"{soc} %" : "–",
                    f.LetzteLadung is { } d
                        ? string.Format(kultur, Texte.Get("Dashboard_LetzteLadung"), d.ToString("d", kultur))
                        : Texte.Get("Dashboard_NochKeineLadung")));
            Fahrzeug = Fahrzeuge.FirstOrDefault(x => x.Id == id);
            HatFahrzeuge = Fahrzeuge.Count > 0;
            Untertitel = Fahrzeug is { } k
                ? string.Format(kultur, Texte.Get("Dashboard_Untertitel"), k.Kennzeichen, k.Bezeichnung)
                : "";

            // Gesamt has no lower bound; the first charge stands in for it.
            var g = daten.Grenzen;
            var von = g.Von == DateOnly.MinValue ? daten.ErsteLadung ?? g.Bis : g.Von;
            ZeitraumText = $"{von.ToString("d", kultur)} – {g.Bis.ToString("d", kultur)}";

            // Kennzahlen des Zeitraums; Trends gibt der Dienst nur für den laufenden Monat.
            var a = daten.Aktuell;
            Kennzahlen.Clear();
            Kennzahlen.Add(new KpiKarte(Texte.Get("Dashboard_Energie"), a.Kwh.ToString("N1", kultur) + " kWh",
                string.Format(kultur, Texte.Get("Dashboard_AnzahlLadungen"), a.Ladungen),
                Trend(daten.TrendKwh), "M13,2 L4,14 H11 L10,22 L19,10 H12 Z", ChipFarben.Blau));
            Kennzahlen.Add(new KpiKarte(Texte.Get("Dashboard_Kosten"), Format.Euro(a.Kosten, kultur),
                a.PreisProKwh is { } ppk ? string.Format(kultur, Texte.Get("Dashboard_PreisSchnitt"), ppk.ToString("N3", kultur)) : "",
                Trend(daten.TrendKosten), "M17,6.5 A6.5,6.5 0 1 0 17,17.5 M4,10 H13 M4,14 H13", ChipFarben.Orange));
            Kennzahlen.Add(new KpiKarte(Texte.Get("Dashboard_Km"), a.Km.ToString("N0", kultur) + " km",
                a.KostenPro100Km is { } k100 ? string.Format(kultur, Texte.Get("Dashboard_KostenPro100"), Format.Euro(Runden.Kfm(k100, 2), kultur)) : "",
                Trend(daten.TrendKm), "M4,19 L9,5 H15 L20,19 M12,7 V9 M12,12 V14 M12,17 V19", ChipFarben.Gruen));
            Kennzahlen.Add(new KpiKarte(Texte.Get("Dashboard_Verbrauch"),
                daten.VerbrauchNetto is { } v ? Runden.Kfm(v, 1).ToString("N1", kultur) + " kWh/100 km" : "–",
                string.Format(kultur, Texte.Get("Dashboard_VerbrauchHinweis"), (_einstellungen.Ladeverlust * 100).ToString("0.#", kultur)),
                "", "M4,16 A8,8 0 1 1 20,16 M12,16 L16,11", ChipFarben.Lila));

            // Ersparnis gegenüber dem Verbrenner über die gesamte Zeit; ohne gefahrene km nur der Hinweis.
            var vg = daten.Vergleich;
            HatErsparnis = vg.LadungenMitKm > 0;
            Ersparnis.Clear();
            if (HatErsparnis)
            {
                Ersparnis.Add(new GrossKachel(Texte.Get("Dashboard_Ersparnis"), Format.Euro(vg.ErsparnisGesamt, kultur),
                    string.Format(kultur, Texte.Get("Dashboard_ErsparnisUnter"), daten.ErsteLadung?.ToString("d", kultur),
                        Format.Euro(vg.VerbrennerKostenGesamt, kultur), vg.VerbrennerLiter.ToString("N1", kultur)),
                    "M17,6.5 A6.5,6.5 0 1 0 17,17.5 M4,10 H13 M4,14 H13", ChipFarben.Gruen));
                Ersparnis.Add(new GrossKachel(Texte.Get("Dashboard_ErsparnisPro100"), Format.Euro(vg.ErsparnisPro100Km, kultur),
                    string.Format(kultur, Texte.Get("Dashboard_ErsparnisPro100Unter"),
                        Format.Euro(vg.VerbrennerKostenPro100Km, kultur), Format.Euro(vg.EAutoKostenPro100Km, kultur)),
                    "M4,19 L9,5 H15 L20,19 M12,7 V9 M12,12 V14 M12,17 V19", ChipFarben.Blau));
            }

            // Zwölf Monate des laufenden Jahres; der größte Monat ist MaxBalkenHoehe hoch, leere zeigen 3 px.
            MonateTitel = string.Format(kultur, Texte.Get("Dashboard_MonateTitel"), daten.Jahr);
            var max = Math.Max(1m, daten.MonateKwh.Max(m => m.Kwh));
            Monate.Clear();
            foreach (var m in daten.MonateKwh)
            {
                var name = Texte.Get($"Monat_{m.Monat}");
                Monate.Add(new MonatsBalken(name, Math.Max(3, (double)(m.Kwh / max) * MaxBalkenHoehe),
                    m.Kwh > 0 ? m.Kwh.ToString("N0", kultur) : "", m.Monat == heute.Month, m.Monat > heute.Month,
                    $"{name} {daten.Jahr}: {m.Kwh.ToString("N1", kultur)} kWh"));
            }

            LetzteLadungen.Clear();
            foreach (var l in daten.LetzteLadungen) LetzteLadungen.Add(l);
            HatLadungen = LetzteLadungen.Count > 0;
        }
        finally { _laedt = false; }
    }

    /// <summary>Der Trend gegenüber dem Vormonat als Pfeil und Prozentzahl; ohne Wert leer.</summary>
    private static string Trend(int? prozent)
        => prozent is { } p
            ? string.Format(Texte.Kultur, Texte.Get("Dashboard_TrendVormonat"), p >= 0 ? "▲" : "▼", Math.Abs(p))
            : "";
}
