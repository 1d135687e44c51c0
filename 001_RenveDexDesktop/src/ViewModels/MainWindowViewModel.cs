/*
 * Builds the sidebar entries and shows the page of the selected entry on the right, creating a
 * fresh page view model on each selection. All data services share one context factory, and the
 * factory closures hand these services to the pages. The help panel shows either help for the
 * current page or any text passed to TextAnzeigen, and _anzeigeIstHilfe records which. Changing
 * the selection reloads page help or closes the panel, depending on that flag.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Media;
using RenveDex.Core.Daten;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.Design;
using RenveDex.Desktop.Dienste;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Eintrag der Seitenleiste: Titel, Symbol (Pfad-Geometrie) und Fabrik der Seite.
/// </summary>
public sealed record NavEintrag(string TitelSchluessel, string Symbol,
    Func<ViewModelBase> Erzeugen)
{
    /// <summary>
    /// Resolved through Texte on every read, so no translated title is cached in the record.
    /// </summary>
    public string Titel => Texte.Get(TitelSchluessel);
    public Geometry? Icon => Symbole.Get(Symbol);
}

/// <summary>
/// Hauptfenster: Seitenleiste links, aktuelle Seite rechts; Seiten werden bei
/// jeder Auswahl neu erzeugt. Die kontextuelle Hilfe öffnet ein Panel mit Kurzhilfe.
/// </summary>
public sealed partial class MainWindowViewModel : ViewModelBase
{
    [ObservableProperty]
    private NavEintrag _ausgewaehlteNavigation = null!;   // im Ctor gesetzt

    [ObservableProperty]
    private ViewModelBase? _aktuelleSeite;

    /// <summary>Grafische UI-Effekte an/aus.</summary>
    [ObservableProperty]
    private bool _effekte = true;

    [ObservableProperty]
    private bool _hilfeOffen;

    /// <summary>
    /// True while the panel holds page help from HilfeLaden, false after TextAnzeigen; decides
    /// whether a page change refreshes or closes the panel.
    /// </summary>
    private bool _anzeigeIstHilfe = true;

    [ObservableProperty]
    private string _hilfeTitel = "";

    public ObservableCollection<HilfeZeile> HilfeZeilen { get; } = [];

    public MainWindowViewModel(DatenbankStatus status, Func<ChargeLogDbContext> kontext,
        bool entwicklerModus, SicherungsDienst sicherung, IDateiDialog dateiDialog,
        Core.Lizenz.LizenzDienst lizenzDienst, UpdateDienst updateDienst)
    {
        var fahrzeugDienst = new FahrzeugDienst(kontext);
        var stammdatenDienst = new StammdatenDienst(kontext);
        // The lambda reads lizenzDienst again on each call; developer mode short-circuits it to
        // true without asking the licence service.
        var ladeDienst = new LadeDienst(kontext, () => entwicklerModus || lizenzDienst.IstLizenziert());
        EntwicklerModus = entwicklerModus;
        var dashboardDienst = new DashboardDienst(kontext);
        var statistikDienst = new StatistikDienst(kontext);
        var einstellungenDienst = new EinstellungenDienst(kontext);
        var exportDienst = new ExportDienst(kontext);
        var importDienst = new ImportDienst(kontext, () => entwicklerModus || lizenzDienst.IstLizenziert());

        Navigation =
        [
            new("Nav_Dashboard",
                "M3,3 H10 V12 H3 Z M14,3 H21 V8 H14 Z M14,12 H21 V21 H14 Z M3,16 H10 V21 H3 Z",
                () => new DashboardViewModel(dashboardDienst, einstellungenDienst.Laden(), null,
                    fahrzeugId =>
                    {
                        // Index 1 must stay the Ladungen entry. Setting the property runs
                        // OnAusgewaehlteNavigationChanged synchronously, so AktuelleSeite is
                        // already the new LadungenViewModel on the next line.
                        AusgewaehlteNavigation = Navigation[1];   // Ladungen
                        (AktuelleSeite as LadungenViewModel)?.NeueLadungFuer(fahrzeugId);
                    })),
            new("Nav_Ladungen",
                "M13,2 L4,14 H11 L10,22 L19,10 H12 Z",
                () => new LadungenViewModel(ladeDienst, fahrzeugDienst, stammdatenDienst,
                    entwicklerModus)),
            new("Nav_Fahrzeuge",
                "M5,17 H19 M6,17 L7.5,11 H16.5 L18,17 M7,17 V19 M17,17 V19",
                () => new FahrzeugeViewModel(fahrzeugDienst)),
            new("Nav_Statistik",
                "M4,20 V10 M10,20 V4 M16,20 V13 M22,20 H2",
                () => new StatistikViewModel(statistikDienst, fahrzeugDienst,
                    einstellungenDienst.Laden(), null,
                    new PreisentwicklungDienst(kontext))),
            new("Nav_Stammdaten",
                "M4,6 H20 M4,12 H20 M4,18 H14",
                () => new StammdatenViewModel(stammdatenDienst)),
            new("Nav_Einstellungen",
                "M15,12 A3,3 0 1 1 9,12 A3,3 0 1 1 15,12 Z M12,2 V5 M12,19 V22 M2,12 H5 M19,12 H22 M4.9,4.9 L7,7 M17,17 L19.1,19.1 M4.9,19.1 L7,17 M17,7 L19.1,4.9",
                () => new EinstellungenViewModel(einstellungenDienst, sicherung, exportDienst,
                    importDienst, fahrzeugDienst, dateiDialog, lizenzDienst, ladeDienst,
                    updateDienst, entwicklerModus,
                    an => Effekte = an,
                    TextAnzeigen))
        ];
        // Set after Navigation is built; afterwards the settings page changes it through the an =>
        // Effekte = an callback.
        Effekte = einstellungenDienst.Laden().Effekte;
        DatenbankPfad = status.Pfad;
        Version = typeof(MainWindowViewModel).Assembly.GetName().Version?.ToString(3) ?? "?";
        // Must come last: the change handler creates the dashboard page, which needs Navigation
        // and the services above.
        AusgewaehlteNavigation = Navigation[0];
    }

    public IReadOnlyList<NavEintrag> Navigation { get; }
    public string DatenbankPfad { get; }
    public string Version { get; }
    public bool EntwicklerModus { get; }

    partial void OnAusgewaehlteNavigationChanged(NavEintrag value)
    {
        // Each selection discards the previous page and its unsaved state.
        if (value is not null) AktuelleSeite = value.Erzeugen();
        // Open page help follows the new page; text from TextAnzeigen, or a closed panel, ends up
        // closed.
        if (HilfeOffen && _anzeigeIstHilfe)
        {
            HilfeLaden();
            return;
        }
        HilfeOffen = false;
    }

    [RelayCommand]
    private void HilfeUmschalten()
    {
        // Closed opens with help; open with other text stays open and switches to help; open with
        // help closes.
        HilfeOffen = !HilfeOffen || !_anzeigeIstHilfe;
        if (HilfeOffen) HilfeLaden();
    }

    /// <summary>Zeigt beliebigen Text im Hilfepanel an.</summary>
    public void TextAnzeigen(string titelSchluessel, string textSchluessel)
    {
        // Marks the panel as showing text, so the next navigation closes it instead of replacing
        // it with page help.
        _anzeigeIstHilfe = false;
        HilfeTitel = Texte.Get(titelSchluessel);
        HilfeZeilen.Clear();
        foreach (var zeile in HilfeText.Zerlegen(Texte.Get(textSchluessel)))
            HilfeZeilen.Add(zeile);
        HilfeOffen = true;
    }

    [RelayCommand] private void HandbuchOeffnen() => Handbuch.Oeffnen("Benutzerhandbuch.pdf");

    [RelayCommand]
    private void HilfeSchliessen() => HilfeOffen = false;

    private void HilfeLaden()
    {
        _anzeigeIstHilfe = true;
        var eintrag = AusgewaehlteNavigation;
        // Without an entry, only the plain help title is shown and the line list stays empty.
        HilfeTitel = eintrag is null
            ? Texte.Get("Hilfe_Titel")
            : Texte.Get("Hilfe_Titel") + " – " + eintrag.Titel;
        HilfeZeilen.Clear();
        if (eintrag is null) return;
        // The help key is derived from the entry key, e.g. Nav_Statistik reads
        // "Hilfe_Nav_Statistik".
        foreach (var zeile in HilfeText.Zerlegen(Texte.Get("Hilfe_" + eintrag.TitelSchluessel)))
            HilfeZeilen.Add(zeile);
    }

    /// <summary>
    /// Like KreuzIcon, this goes through Symbole.Get on each read of the property.
    /// </summary>
    public Geometry? HilfeIcon => Symbole.Get(
        // Fragezeichen
        "M21,12 A9,9 0 1 1 3,12 A9,9 0 1 1 21,12 Z " +
        "M9.1,9 A3,3 0 0 1 14.9,10 C14.9,12 12,12.5 12,14.5 M12,17.5 L12,17.6");

    public Geometry? KreuzIcon => Symbole.Get("M6,6 L18,18 M18,6 L6,18");
}
