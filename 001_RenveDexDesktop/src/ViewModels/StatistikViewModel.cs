/*
 * Builds the per-vehicle statistics screen. Whenever the chosen vehicle or year changes, Laden
 * asks StatistikDienst for one data set and turns it into formatted texts, KPI cards, table rows
 * and bar lists that the view binds to. Bars are scaled against the largest value in their series
 * and never drop below 3 pixels. The _laedt flag stops Laden's own write to Jahr from starting a
 * second load. After each successful load, and whenever the price view changes, PreiseLaden
 * fetches a price series and maps it to chart points with x positions in 0..1, axis marks and
 * tooltips.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.Design;
using Ansicht = RenveDex.Core.Dienste.PreisAnsicht;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Statistik je Fahrzeug: Kennzahlen je Monat, Jahr, Gesamt, Aufteilung und Verbrennervergleich.</summary>
public sealed partial class StatistikViewModel : ViewModelBase
{
    private readonly StatistikDienst _dienst;
    /// <summary>
    /// Settings passed unchanged to both services; Laden also reads NettoFaktor, Ladeverlust and
    /// the reference fuel price from them.
    /// </summary>
    private readonly Einstellungen _e;
    /// <summary>
    /// Source of "today"; it decides the current-month and future-month flags and the fallback
    /// year.
    /// </summary>
    private readonly Func<DateOnly> _heute;
    /// <summary>
    /// True only while Laden runs. Laden assigns Jahr, which calls OnJahrChanged and Laden again;
    /// this flag makes that inner call return at once.
    /// </summary>
    private bool _laedt;

    /// <summary>Höhe der Monatsbalken in Pixeln (bemaßt am größten Wert).</summary>
    public const double BalkenHoehe = 170;
    /// <summary>
    /// Height reached by the year with the most kWh; the other years scale linearly below it.
    /// </summary>
    public const double JahresBalkenHoehe = 110;
    /// <summary>
    /// Width of the distribution bar with the highest count.
    /// </summary>
    public const double VerteilungBreite = 380;
    /// <summary>
    /// Width of whichever cost per 100 km is larger in the comparison; the other bar is scaled
    /// against it.
    /// </summary>
    public const double VergleichBreite = 420;

    /// <summary>
    /// Setting this reloads the whole screen through OnFahrzeugChanged.
    /// </summary>
    [ObservableProperty] private Auswahl<int>? _fahrzeug;
    /// <summary>
    /// Null means the current year. Laden overwrites it with the year it actually loaded.
    /// </summary>
    [ObservableProperty] private int? _jahr;
    /// <summary>
    /// True only when the vehicle's overall totals contain at least one charge.
    /// </summary>
    [ObservableProperty] private bool _hatDaten;
    [ObservableProperty] private KennzahlZeile? _jahrSumme;
    [ObservableProperty] private KennzahlZeile? _flotteSumme;
    [ObservableProperty] private double _breiteEAuto;
    [ObservableProperty] private double _breiteVerbrenner;
    [ObservableProperty] private string _referenzText = "";

    /// <summary>
    /// Items of the year selector. Laden refills this list only when the available years differ
    /// from its contents.
    /// </summary>
    public ObservableCollection<int> Jahre { get; } = [];
    public ObservableCollection<KpiKarte> GesamtKarten { get; } = [];
    public ObservableCollection<MonatsBalken> KwhBalken { get; } = [];
    public ObservableCollection<MonatsBalken> KmBalken { get; } = [];
    public ObservableCollection<KennzahlZeile> MonatsZeilen { get; } = [];
    public ObservableCollection<KennzahlZeile> JahresZeilen { get; } = [];
    public ObservableCollection<MonatsBalken> JahresBalken { get; } = [];
    public ObservableCollection<VerteilungsBalken> Typen { get; } = [];
    public ObservableCollection<VerteilungsBalken> Orte { get; } = [];
    public ObservableCollection<FlottenZeileVm> Flotte { get; } = [];

    [ObservableProperty] private string _monatsTitel = "";
    [ObservableProperty] private string _verbrennerKosten = "";
    [ObservableProperty] private string _verbrennerLiter = "";
    [ObservableProperty] private string _verbrenner100 = "";
    [ObservableProperty] private string _eAutoKosten = "";
    [ObservableProperty] private string _eAutoVerbrauch = "";
    [ObservableProperty] private string _eAuto100 = "";
    [ObservableProperty] private string _ersparnisGesamt = "";
    [ObservableProperty] private string _ersparnis100 = "";
    [ObservableProperty] private string _ersparnisKwh = "";

    public StatistikViewModel(StatistikDienst dienst, FahrzeugDienst fahrzeuge, Einstellungen einstellungen,
                              Func<DateOnly>? heute = null, PreisentwicklungDienst? preise = null)
    {
        // The price fields are set before Fahrzeug. Assigning Fahrzeug at the end runs Laden and
        // then PreiseLaden, which needs _preise and PreisAnsicht.
        _preise = preise;
        // One entry per enum value, labelled through the resource key "Preis_Ansicht_" plus the
        // value name.
        PreisAnsichten = [.. Enum.GetValues<PreisAnsicht>()
            .Select(a => new Auswahl<PreisAnsicht>(a, Texte.Get($"Preis_Ansicht_{a}")))];
        // This writes the backing field directly, so no change notification fires and PreiseLaden
        // does not run yet.
        _preisAnsicht = PreisAnsichten[0];

        _dienst = dienst;
        _e = einstellungen;
        // Without an injected clock, the local date from the system clock is used.
        _heute = heute ?? (() => DateOnly.FromDateTime(DateTime.Today));
        Fahrzeuge = [.. fahrzeuge.Liste(true).Select(f =>
            new Auswahl<int>(f.Id, f.Kennzeichen + " – " + f.Bezeichnung))];
        HatFahrzeuge = Fahrzeuge.Count > 0;
        // Shows the charging loss as a percentage with at most one decimal. For example, 0.125
        // becomes 12.5 and 0.1 becomes 10.
        Hinweis = string.Format(Texte.Kultur, Texte.Get("Statistik_VerbrauchHinweis"),
                                (_e.Ladeverlust * 100).ToString("0.#", Texte.Kultur));
        // Selecting the first vehicle starts the first load. With no vehicles this stays null, and
        // Laden and PreiseLaden never do any work.
        Fahrzeug = Fahrzeuge.FirstOrDefault();
    }

    public IReadOnlyList<Auswahl<int>> Fahrzeuge { get; }
    public bool HatFahrzeuge { get; }
    public string Hinweis { get; }

    partial void OnFahrzeugChanged(Auswahl<int>? value) => Laden();

    partial void OnJahrChanged(int? value) => Laden();

    private void Laden()
    {
        // Returns when a load is already running or no vehicle is selected.
        if (_laedt || Fahrzeug is null) return;
        _laedt = true;
        try
        {
            var kultur = Texte.Kultur;
            var heute = _heute();
            var netto = _e.NettoFaktor;

            // A year kept from a different vehicle may not exist for this one. In that case the
            // current year is loaded instead, which costs a second service call.
            var jahr = Jahr ?? heute.Year;
            var daten = _dienst.Laden(Fahrzeug.Wert, jahr, heute.Year, _e);
            if (!daten.VerfuegbareJahre.Contains(jahr))
            {
                jahr = heute.Year;
                daten = _dienst.Laden(Fahrzeug.Wert, jahr, heute.Year, _e);
            }
            // Refilled only when the years differ: clearing empties the year box, and while the
            // box itself writes Jahr it takes no change back.
            if (!Jahre.SequenceEqual(daten.VerfuegbareJahre))
            {
                Jahre.Clear();
                foreach (var j in daten.VerfuegbareJahre) Jahre.Add(j);
            }
            // Runs OnJahrChanged again, but _laedt makes that call return without loading.
            Jahr = jahr;
            HatDaten = daten.Gesamt.Ladungen > 0;

            // Gesamt.
            var g = daten.Gesamt;
            GesamtKarten.Clear();
            // Each card's subtitle stays empty when its optional figure is missing, such as the
            // average price per kWh or the cost per 100 km.
            GesamtKarten.Add(new KpiKarte(Texte.Get("Dashboard_Energie"), g.Kwh.ToString("N1", kultur) + " kWh",
                string.Format(kultur, Texte.Get("Dashboard_AnzahlLadungen"), g.Ladungen),
                "", "M13,2 L4,14 H11 L10,22 L19,10 H12 Z", ChipFarben.Blau));
            GesamtKarten.Add(new KpiKarte(Texte.Get("Dashboard_Kosten"), Format.Euro(g.Kosten, kultur),
                g.PreisProKwh is { } ppk ? string.Format(kultur, Texte.Get("Dashboard_PreisSchnitt"), ppk.ToString("N3", kultur)) : "",
                "", "M17,6.5 A6.5,6.5 0 1 0 17,17.5 M4,10 H13 M4,14 H13", ChipFarben.Orange));
            var km100 = g.KostenPro100Km;
            GesamtKarten.Add(new KpiKarte(Texte.Get("Dashboard_Km"), g.Km.ToString("N0", kultur) + " km",
                km100 is { } kmv
                    ? string.Format(kultur, Texte.Get("Vergleich_Pro100"), kmv.ToString("N2", kultur))
                    : "", "", "M4,19 L9,5 H15 L20,19 M12,7 V9 M12,12 V14 M12,17 V19", ChipFarben.Gruen));
            // Consumption uses the net factor and is rounded commercially to one decimal. It shows
            // "–" when no value can be computed.
            GesamtKarten.Add(new KpiKarte(Texte.Get("Dashboard_Verbrauch"),
                g.VerbrauchNettoKwhPro100Km(netto) is { } v
                    ? Runden.Kfm(v, 1).ToString("N1", kultur) + " kWh/100 km"
                    : "–",
                string.Format(kultur, Texte.Get("Dashboard_VerbrauchHinweis"), (_e.Ladeverlust * 100).ToString("0.#", kultur)),
                "", "M4,16 A8,8 0 1 1 20,16 M12,16 L16,11", ChipFarben.Lila));

            // Monatsbalken für das gewählte Jahr (immer alle zwölf Monate).
            var maxKwh = Math.Max(1m, daten.Monate.Max(m => m.Werte.Kwh));
            var maxKm = Math.Max(1, daten.Monate.Max(m => m.Werte.Km));
            KwhBalken.Clear();
            KmBalken.Clear();
            foreach (var m in daten.Monate)
            {
                // The current month is marked only when the selected year is the current year.
                // Every month of a later year counts as future.
                var aktuell = jahr == heute.Year && m.Monat == heute.Month;
                var zukunft = jahr > heute.Year || (jahr == heute.Year && m.Monat > heute.Month);
                var name = Texte.Get($"Monat_{m.Monat}");
                KwhBalken.Add(new MonatsBalken(name, Math.Max(3, (double)(m.Werte.Kwh / maxKwh) * BalkenHoehe),
                    m.Werte.Kwh > 0 ? m.Werte.Kwh.ToString("N0", kultur) : "",
                    aktuell, zukunft, $"{name} {jahr}: {m.Werte.Kwh.ToString("N1", kultur)} kWh"));
                // Km is converted to double before dividing, so the ratio is not cut off by
                // integer division.
                KmBalken.Add(new MonatsBalken(name, Math.Max(3, (double)m.Werte.Km / maxKm * BalkenHoehe),
                    m.Werte.Km > 0 ? m.Werte.Km.ToString("N0", kultur) : "",
                    aktuell, zukunft, $"{name} {jahr}: {m.Werte.Km.ToString("N0", kultur)} km"));
            }

            // Zahlenblock: Monate, Summe, Jahre.
            MonatsTitel = string.Format(kultur, Texte.Get("Statistik_MonatsTabelle"), jahr);
            MonatsZeilen.Clear();
            foreach (var m in daten.Monate)
                MonatsZeilen.Add(KennzahlZeile.Aus(Texte.Get($"Monat_{m.Monat}"), m.Werte, netto));
            // The sum row gets the summe flag, which the month rows do not.
            JahrSumme = KennzahlZeile.Aus(Texte.Get("Statistik_Summe"), daten.JahrSumme, netto, summe: true);

            // An empty year list uses 1 as the maximum, so the scaling below can never divide by
            // zero.
            var maxJahreKwh = Math.Max(1m, daten.Jahre.Count > 0 ? daten.Jahre.Max(j => j.Werte.Kwh) : 1m);
            JahresZeilen.Clear();
            JahresBalken.Clear();
            foreach (var j in daten.Jahre)
            {
                JahresZeilen.Add(KennzahlZeile.Aus(j.Jahr.ToString(kultur), j.Werte, netto));
                // Highlights the bar of the loaded year. Year bars are never marked as future.
                JahresBalken.Add(new MonatsBalken(j.Jahr.ToString(kultur), Math.Max(3, (double)(j.Werte.Kwh / maxJahreKwh) * JahresBalkenHoehe),
                    j.Werte.Kwh.ToString("N0", kultur), j.Jahr == jahr, false, $"{j.Jahr}: {j.Werte.Kwh.ToString("N1", kultur)} kWh"));
            }

            // Aufteilung.
            Verteilen(Typen, daten.LadeTypen);
            Verteilen(Orte, daten.LadeOrte);

            // Flotte (Gesamtzeitraum).
            Flotte.Clear();
            foreach (var f in daten.Flotte)
                Flotte.Add(new FlottenZeileVm(f.Kennzeichen, f.Bezeichnung,
                    f.AkkuKwh?.ToString("N1", kultur) ?? "", f.KmAktuell.ToString("N0", kultur),
                    KennzahlZeile.Aus(f.Kennzeichen, f.Werte, netto)));
            FlotteSumme = KennzahlZeile.Aus(Texte.Get("Statistik_Summe"), daten.FlotteSumme, netto, summe: true);

            // Vergleich E-Auto ↔ Verbrenner.
            var v2 = daten.Vergleich;
            // When there is no average fuel price, the reference price from the settings is shown
            // instead. The counts of charges with a daily price and with a distance are included
            // in the text.
            ReferenzText = string.Format(kultur, Texte.Get("Vergleich_Referenz"),
                v2.VergleichVerbrauch.ToString("N1", kultur),
                (v2.KraftstoffpreisSchnitt ?? _e.RefKraftstoffpreisEurL).ToString("N3", kultur),
                v2.LadungenMitTagespreis, v2.LadungenMitKm);
            VerbrennerKosten = Format.Euro(v2.VerbrennerKostenGesamt, kultur);
            VerbrennerLiter = string.Format(kultur, Texte.Get("Vergleich_Liter"), v2.VerbrennerLiter.ToString("N1", kultur));
            Verbrenner100 = string.Format(kultur, Texte.Get("Vergleich_Pro100"), v2.VerbrennerKostenPro100Km.ToString("N2", kultur));
            // The electric car cost is taken from the overall totals (g), not from the comparison
            // record.
            EAutoKosten = Format.Euro(g.Kosten, kultur);
            EAutoVerbrauch = string.Format(kultur, Texte.Get("Vergleich_EAutoVerbrauch"), v2.EAutoVerbrauchKwhPro100Km.ToString("N1", kultur));
            EAuto100 = string.Format(kultur, Texte.Get("Vergleich_Pro100"), v2.EAutoKostenPro100Km.ToString("N2", kultur));
            ErsparnisGesamt = Format.Euro(v2.ErsparnisGesamt, kultur);
            Ersparnis100 = string.Format(kultur, Texte.Get("Vergleich_Pro100"), v2.ErsparnisPro100Km.ToString("N2", kultur));
            ErsparnisKwh = string.Format(kultur, Texte.Get("Vergleich_ProKwh"), v2.ErsparnisProKwh.ToString("N2", kultur));
            // The larger of the two costs per 100 km gets the full width. For example, 5 € and 10
            // € give 210 and 420 pixels. The floor of 0.01 prevents division by zero when both
            // costs are zero.
            var maxKosten = Math.Max(0.01m, Math.Max(v2.EAutoKostenPro100Km, v2.VerbrennerKostenPro100Km));
            BreiteEAuto = Math.Max(3, (double)(v2.EAutoKostenPro100Km / maxKosten) * VergleichBreite);
            BreiteVerbrenner = Math.Max(3, (double)(v2.VerbrennerKostenPro100Km / maxKosten) * VergleichBreite);
        }
        finally { _laedt = false; }
        // Runs outside the try block, so the price chart refreshes only after a load that did not
        // throw.
        PreiseLaden();
    }

    /// <summary>
    /// Rebuilds the target list, one bar per source entry, with widths scaled to the highest count.
    /// For example, counts 8 and 2 give 380 and 95 pixels. Entries without a name get the "unknown"
    /// label.
    /// </summary>
    private static void Verteilen(ObservableCollection<VerteilungsBalken> ziel, IReadOnlyList<Verteilung> quelle)
    {
        var kultur = Texte.Kultur;
        var max = Math.Max(1, quelle.Count > 0 ? quelle.Max(v => v.Anzahl) : 1);
        ziel.Clear();
        foreach (var e in quelle)
            ziel.Add(new VerteilungsBalken(e.Name ?? Texte.Get("Statistik_Unbekannt"),
                Math.Max(3, (double)e.Anzahl / max * VerteilungBreite),
                string.Format(kultur, Texte.Get("Statistik_VerteilungText"),
                    e.Anzahl, e.Kwh.ToString("N1", kultur), e.Kosten.ToString("N2", kultur))));
    }

    // ----------------------------------------------------------- Preisentwicklung

    private readonly PreisentwicklungDienst? _preise;

    [ObservableProperty] private Auswahl<PreisAnsicht>? _preisAnsicht;
    /// <summary>
    /// Series for the electric car and the combustion car, each as cost per 100 km.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<DiagrammPunkt>? _preisPunkte;
    /// <summary>
    /// Same points with the raw prices: electricity per kWh and fuel per litre.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<DiagrammPunkt>? _rohPunkte;
    [ObservableProperty] private IReadOnlyList<AchsenMarke>? _preisMarken;
    [ObservableProperty] private DiagrammArt _preisArt;
    [ObservableProperty] private bool _hatPreise;
    [ObservableProperty] private string _preisUntertitel = "";
    [ObservableProperty] private string _preisHinweis = "";

    /// <summary>Wahl der Darstellung für das Kursdiagramm.</summary>
    public IReadOnlyList<Auswahl<PreisAnsicht>> PreisAnsichten { get; }

    /// <summary>Wird ein Hinweis unter dem Diagramm gezeigt.</summary>
    public bool HatPreisHinweis => PreisHinweis.Length > 0;

    /// <summary>
    /// Changing the view fetches and redraws only the price chart.
    /// </summary>
    partial void OnPreisAnsichtChanged(Auswahl<PreisAnsicht>? value) => PreiseLaden();

    /// <summary>
    /// HatPreisHinweis is computed from PreisHinweis, so the view is told about it whenever the
    /// note changes.
    /// </summary>
    partial void OnPreisHinweisChanged(string value) => OnPropertyChanged(nameof(HatPreisHinweis));

    /// <summary>
    /// Returns without touching the chart when no price service was given or no vehicle or view is
    /// selected.
    /// </summary>
    private void PreiseLaden()
    {
        if (_preise is null || Fahrzeug is null || PreisAnsicht is null) return;
        var kultur = Texte.Kultur;
        var ansicht = PreisAnsicht.Wert;
        var e = _preise.Laden(Fahrzeug.Wert, ansicht, _e);

        PreisUntertitel = string.Format(kultur, Texte.Get("Preis_Untertitel"),
            e.VergleichVerbrauch.ToString("N1", kultur));
        // Jahreswerte als Balken, typbezogen als Stufe, alles andere als Linie.
        PreisArt = ansicht switch
        {
            Ansicht.Jahr => DiagrammArt.Balken,
            Ansicht.Ladung => DiagrammArt.Treppe,
            _ => DiagrammArt.Linie,
        };
        // The chart counts as filled when at least one point has values.
        HatPreise = e.Punkte.Any(p => p.HatWerte);
        // With no data, the moving-average view shows its own empty message. Otherwise the note
        // counts the skipped charges, or stays empty when there are none.
        PreisHinweis = !HatPreise
            ? Texte.Get(ansicht == Ansicht.Gleitend ? "Preis_GleitendLeer" : "Preis_Leer")
            : e.AusgelasseneLadungen > 0
                ? string.Format(kultur, Texte.Get("Preis_Ausgelassen"), e.AusgelasseneLadungen)
                : "";

        // Typbezogen und gleitendes Mittel liegen auf einer Zeitachse; die übrigen
        // Ansichten reihen ihre Punkte in gleichen Abständen.
        var zeitachse = ansicht is Ansicht.Ladung or Ansicht.Gleitend;
        // The range of point end dates as day numbers. It is only used to place points and month
        // marks on the time axis.
        var min = e.Punkte.Count > 0 ? e.Punkte.Min(x => x.Bis.DayNumber) : 0;
        var max = e.Punkte.Count > 0 ? e.Punkte.Max(x => x.Bis.DayNumber) : 0;
        // Shows about twelve labels at most. For example, 30 points give a step of ceil(2.5) = 3,
        // so every third point gets a label.
        var schritt = Math.Max(1, (int)Math.Ceiling(e.Punkte.Count / 12.0));

        // Without a time axis, points sit in the middle of equal slots; four points land at 0.125,
        // 0.375, 0.625 and 0.875. On the time axis, dates map into 0.02..0.98, and all points
        // share 0.5 when every point ends on the same day.
        double X(int i)
        {
            if (!zeitachse) return (i + 0.5) / e.Punkte.Count;
            return max <= min ? 0.5 : 0.02 + 0.96 * (e.Punkte[i].Bis.DayNumber - min) / (max - min);
        }

        // Achsenbeschriftung je Punkt. Auf der Zeitachse übernehmen die Monatsmarken,
        // im Januar mit der Jahreszahl.
        string Beschriftung(int i)
        {
            var bis = e.Punkte[i].Bis;
            if (ansicht == Ansicht.Jahr) return bis.Year.ToString(kultur);
            // Adds the two-digit year to the month name for January and for the first point.
            if (!zeitachse) return i % schritt == 0 ? Texte.Get($"Monat_{bis.Month}") + (bis.Month == 1 || i == 0 ? " " + bis.ToString("yy", kultur) : "") : "";
            return "";
        }
        var marken = new List<AchsenMarke>();
        // Puts a mark on the first day of each month after the month of the earliest point, up to
        // the latest date. The marks are then thinned to about fourteen. For example, 30 month
        // starts give a step of 3 and 10 marks.
        if (zeitachse && max > min)
        {
            var ersterMonat = DateOnly.FromDayNumber(min);
            var monatsanfaenge = new List<DateOnly>();
            for (var tag = new DateOnly(ersterMonat.Year, ersterMonat.Month, 1).AddMonths(1); tag.DayNumber <= max; tag = tag.AddMonths(1))
                monatsanfaenge.Add(tag);
            var marke = Math.Max(1, (int)Math.Ceiling(monatsanfaenge.Count / 14.0));
            for (var i = 0; i < monatsanfaenge.Count; i += marke)
            {
                var tag = monatsanfaenge[i];
                marken.Add(new AchsenMarke(0.02 + 0.96 * (tag.DayNumber - min) / (max - min),
                    Texte.Get($"Monat_{tag.Month}") + (tag.Month == 1 ? " " + tag.ToString("yy", kultur) : "")));
            }
        }
        // Null tells the view that no month marks exist, as in the views without a time axis.
        PreisMarken = marken.Count > 0 ? marken : null;

        // Heading line of a tooltip, matching the period the view shows.
        string PreisEintrag(PreisPunkt x) => ansicht switch
        {
            Ansicht.Monat => Texte.Get($"Monat_{x.Von.Month}") + " " + x.Von.Year.ToString(),
            Ansicht.Jahr => x.Von.Year.ToString(kultur),
            Ansicht.Ladung => x.Von.ToString("dd.MM.yyyy", kultur) + (x.TypKuerzel is { } t ? " · " + t : ""),
            _ => x.Von.ToString("dd.MM.yyyy", kultur) + " – " + x.Bis.ToString("dd.MM.yyyy", kultur),
        };

        // A point without values gets only its heading and a "no data" line. Otherwise the tooltip
        // lists the three costs per 100 km, the optional electricity and fuel prices, the charges
        // and km, and how many charges had a daily price.
        string Tipp(PreisPunkt x)
        {
            var zeilen = new List<string> { PreisEintrag(x) };
            if (!x.HatWerte) { zeilen.Add(Texte.Get("Preis_TipKeine")); return string.Join("\n", zeilen); }
            zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipEAuto"), Format.Euro(x.EAutoPro100Km, kultur)));
            zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipVerbrenner"), Format.Euro(x.VerbrennerPro100Km, kultur)));
            zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipErsparnis"), Format.Euro(x.ErsparnisPro100Km, kultur)));
            if (x.StrompreisKwh is { } s) zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipStrom"), s.ToString("N3", kultur)));
            if (x.KraftstoffpreisL is { } k) zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipKraftstoff"), k.ToString("N3", kultur)));
            zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipLadungen"), x.Ladungen, x.Km.ToString("N0", kultur)));
            zeilen.Add(string.Format(kultur, Texte.Get("Preis_TipTagespreis"), x.LadungenMitTagespreis, x.Ladungen));
            return string.Join("\n", zeilen);
        }

        // Typbezogen färbt jeden Punkt nach seinem Ladetyp, die Jahresansicht beschriftet
        // ihre Balken mit der Ersparnis.
        PreisPunkte = e.Punkte.Select((x, i) =>
        {
            var y = X(i);
            var eAuto = x.EAutoPro100Km is { } a ? (double?)a : null;
            var verbrenner = x.VerbrennerPro100Km is { } b ? (double?)b : null;
            var lbl = Beschriftung(i);
            var tipp = Tipp(x);
            // The standard-price marker is set only on points that have values.
            var nurStandard = x.HatWerte && x.NurStandardpreis;
            // In the per-charge view, a point with a known type abbreviation gets that type's
            // colour. Unknown or missing types fall through to the default point.
            if (ansicht == Ansicht.Ladung && x.TypKuerzel is { } kuerzel && TypFarben.TryGetValue(kuerzel, out var farbe))
                return new DiagrammPunkt(y, eAuto, verbrenner, lbl, tipp, nurStandard, farbe);
            // Only the year view labels its bars, with the saving per 100 km shown with a minus
            // sign.
            var beschriftung = ansicht == Ansicht.Jahr
                ? x.ErsparnisPro100Km is { } ers ? "−" + Format.Euro(ers, kultur) : "" : "";
            return new DiagrammPunkt(y, eAuto, verbrenner, lbl, tipp, nurStandard, Oben: beschriftung);
        }).ToList();

        RohPunkte = e.Punkte.Select((x, i) =>
        {
            // Reuses the same x positions as PreisPunkte, so both charts line up. Raw points carry
            // no colour and no bar label.
            var y = ansicht == Ansicht.Jahr ? (i + 0.5) / e.Punkte.Count : X(i);
            return new DiagrammPunkt(y,
                x.StrompreisKwh is { } s ? (double?)s : null,
                x.KraftstoffpreisL is { } k ? (double?)k : null,
                Beschriftung(i), Tipp(x), x.HatWerte && x.NurStandardpreis);
        }).ToList();
    }

    /// <summary>
    /// Colour per charging type abbreviation. The lookup ignores upper and lower case, so "dc"
    /// finds the same brush as "DC".
    /// </summary>
    private static readonly Dictionary<string, IBrush> TypFarben = new(StringComparer.OrdinalIgnoreCase)
    {
        ["WB"] = new SolidColorBrush(Color.Parse("#16A34A")),
        ["AC"] = new SolidColorBrush(Color.Parse("#0EA5E9")),
        ["DC"] = new SolidColorBrush(Color.Parse("#F97316")),
        ["SC"] = new SolidColorBrush(Color.Parse("#DC2626")),
    };
}
