using System.Collections.ObjectModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Ressourcen;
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

    /// <summary>Ob das gewählte Fahrzeug im Zeitraum mindestens eine Ladung hat.</summary>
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
        // TODO(Dashboard-Issue): noch nicht geschrieben.
    }

    /// <summary>Der Trend gegenüber dem Vormonat als Pfeil und Prozentzahl; ohne Wert leer.</summary>
    private static string Trend(int? prozent)
        => prozent is { } p
            ? string.Format(Texte.Kultur, Texte.Get("Dashboard_TrendVormonat"), p >= 0 ? "▲" : "▼", Math.Abs(p))
            : "";
}
