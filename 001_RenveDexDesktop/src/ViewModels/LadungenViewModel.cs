/*
 * Drives the charging-session screen for one vehicle: a filtered list with totals, plus an edit
 * form, through the list/form hooks of ListeFormularViewModel. Every filter property change goes
 * through FilterGeaendert, which reloads the list only while _filterAktiv is true, so bulk filter
 * updates switch it off first and reload once at the end. Form property handlers derive
 * suggestions for price per kWh, total cost, km driven and fuel price. Each suggestion is
 * remembered in a matching *Auto field and only replaces a field that is blank or still holds the
 * last suggestion. On save, total cost and km driven are stored as null while they still equal
 * their suggestion.
 */
using System.Collections.ObjectModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Maske <c>frmLadungen</c>: Erfassung der Akku-Ladevorgänge inkl. Tarifvorschlag.</summary>
public sealed partial class LadungenViewModel : ListeFormularViewModel<LadungZeile>
{
    /// <summary>Sonderwert der Ortsauswahl für „Ladeort neu anlegen“.</summary>
    public const int NeuerOrtId = -1;

    private readonly LadeDienst _lade;
    private readonly StammdatenDienst _stamm;
    /// <summary>
    /// Gate for FilterGeaendert. It stays false in the constructor until all filters have values,
    /// and it is switched off temporarily by the reset and by the master-data reload.
    /// </summary>
    private bool _filterAktiv;
    /// <summary>
    /// True while FormularLeeren or FormularFuellen assign form fields. The suggestion code checks
    /// it and skips overwriting, so loaded or reset values are not replaced mid-fill.
    /// </summary>
    private bool _formularWirdGefuellt;
    private string? _kostenAuto;
    private string? _kmAuto;
    private string? _preisAuto;
    private string? _kraftstoffAuto;
    /// <summary>
    /// Odometer reading of the preceding charge, taken from VorgaengerKmStand. It is the base for
    /// the km-driven suggestion.
    /// </summary>
    private int? _vorgaengerKm;

    public LadungenViewModel(LadeDienst lade, FahrzeugDienst fahrzeuge, StammdatenDienst stamm, bool entwicklerModus)
    {
        _lade = lade;
        _stamm = stamm;
        EntwicklerModus = entwicklerModus;
        // Inactive vehicles stay selectable but get a localized suffix in their label.
        Fahrzeuge = [.. fahrzeuge.Liste(true).Select(f => new Auswahl<int>(f.Id,
            f.Kennzeichen + " – " + f.Bezeichnung + (f.Aktiv ? "" : " (" + Texte.Get("Fahrzeug_Inaktiv") + ")")))];
        Sortierungen = [.. Enum.GetValues<LadungSortierung>().Select(s => new Auswahl<LadungSortierung>(s, Texte.Get($"LadungSortierung_{s}")))];
        // Runs while _filterAktiv is still false, so filling FilterTyp and FilterOrt here triggers
        // no reload.
        StammdatenLaden();
        FilterFahrzeug = Fahrzeuge.FirstOrDefault();
        FilterSortierung = Sortierungen[0];
        // Filters are enabled only now, and one explicit Aktualisieren loads the initial list.
        _filterAktiv = true;
        Aktualisieren();
    }

    public bool EntwicklerModus { get; }

    public IReadOnlyList<Auswahl<int>> Fahrzeuge { get; }

    /// <summary>Öffnet ein neues Ladungs-Formular für ein bestimmtes Fahrzeug (Start eines Ladevorgangs aus dem Start-Dialog).</summary>
    public void NeueLadungFuer(int fahrzeugId)
    {
        // An unknown id keeps the current filter vehicle. A changed vehicle reloads the list and
        // hides the form through FilterGeaendert before the new form opens.
        FilterFahrzeug = Fahrzeuge.FirstOrDefault(f => f.Wert == fahrzeugId) ?? FilterFahrzeug;
        // NeuMoeglich was just recomputed by NachAktualisieren during that reload.
        if (NeuMoeglich)
        {
            NeuCommand.Execute(null);
        }
    }

    public bool HatFahrzeuge => Fahrzeuge.Count > 0;

    public IReadOnlyList<Auswahl<LadungSortierung>> Sortierungen { get; }

    [ObservableProperty] private IReadOnlyList<Auswahl<int?>> _filterTypen = [];
    [ObservableProperty] private IReadOnlyList<Auswahl<int?>> _filterOrte = [];
    [ObservableProperty] private Auswahl<int>? _filterFahrzeug;
    [ObservableProperty] private DateTime? _filterVon;
    [ObservableProperty] private DateTime? _filterBis;
    [ObservableProperty] private Auswahl<int?>? _filterTyp;
    [ObservableProperty] private Auswahl<int?>? _filterOrt;
    [ObservableProperty] private Auswahl<LadungSortierung>? _filterSortierung;

    [ObservableProperty] private string _summeText = "";
    [ObservableProperty] private string _summeKwh = "";
    [ObservableProperty] private string _summeKosten = "";
    [ObservableProperty] private string _summeKm = "";
    [ObservableProperty] private string _testphaseText = "";
    [ObservableProperty] private bool _neuMoeglich;

    [ObservableProperty] private Auswahl<int>? _formFahrzeug;
    [ObservableProperty] private DateTime? _datum;
    [ObservableProperty] private string _startzeit = "";
    [ObservableProperty] private string _endzeit = "";
    [ObservableProperty] private Auswahl<int>? _formTyp;
    [ObservableProperty] private IReadOnlyList<Auswahl<int>> _formTypen = [];
    [ObservableProperty] private IReadOnlyList<Auswahl<int>> _formOrte = [];
    /// <summary>
    /// The new-location text box depends on this selection, so the NeuerOrtSichtbar binding is
    /// refreshed with it.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(NeuerOrtSichtbar))] private Auswahl<int>? _formOrt;
    [ObservableProperty] private string _neuerOrt = "";
    [ObservableProperty] private string _energie = "";
    [ObservableProperty] private string _preis = "";
    [ObservableProperty] private string _kosten = "";
    [ObservableProperty] private string _kmStand = "";
    [ObservableProperty] private string _kmGefahren = "";
    [ObservableProperty] private string _socStart = "";
    [ObservableProperty] private string _socEnde = "";
    [ObservableProperty] private string _notizen = "";
    [ObservableProperty] private string _kraftstoffpreis = "";
    [ObservableProperty] private string _vorgaengerText = "";
    /// <summary>
    /// The HatTarifHinweis binding is refreshed along with this hint.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HatTarifHinweis))] private string _tarifHinweis = "";

    public ObservableCollection<Auswahl<decimal>> Tarife { get; } = [];

    [ObservableProperty] private Auswahl<decimal>? _tarifAuswahl;

    /// <summary>
    /// Any effective filter change closes the open form and reloads the list.
    /// </summary>
    private void FilterGeaendert()
    {
        if (!_filterAktiv)
        {
            return;
        }
        FormularSichtbar = false;
        Aktualisieren();
    }

    /// <summary>
    /// Keeps the vehicle filter. Index 0 of FilterTypen and FilterOrte is the "all" entry with a
    /// null value. Disabling the gate turns five assignments into a single reload.
    /// </summary>
    [RelayCommand]
    private void FilterZuruecksetzen()
    {
        _filterAktiv = false;
        FilterVon = null;
        FilterBis = null;
        FilterTyp = FilterTypen[0];
        FilterOrt = FilterOrte[0];
        FilterSortierung = Sortierungen[0];
        _filterAktiv = true;
        Aktualisieren();
    }

    /// <summary>
    /// Rebuilds filter and form choices from master data. Current filter selections are matched
    /// again by value, and a missing value falls back to "all". The gate's previous state is
    /// restored rather than forced to true, so a call from the constructor keeps filtering
    /// disabled.
    /// </summary>
    private void StammdatenLaden()
    {
        var typen = _stamm.LadeTypen();
        var orte = _stamm.LadeOrte();
        var alle = Texte.Get("Filter_Alle");
        var warAktiv = _filterAktiv;
        _filterAktiv = false;
        var typWert = FilterTyp?.Wert;
        var ortWert = FilterOrt?.Wert;
        FilterTypen = [new Auswahl<int?>(null, alle), .. typen.Select(t => new Auswahl<int?>(t.Id, t.Kuerzel))];
        FilterOrte = [new Auswahl<int?>(null, alle), .. orte.Select(o => new Auswahl<int?>(o.Id, o.Bezeichnung))];
        FilterTyp = FilterTypen.FirstOrDefault(t => t.Wert == typWert) ?? FilterTypen[0];
        FilterOrt = FilterOrte.FirstOrDefault(o => o.Wert == ortWert) ?? FilterOrte[0];
        _filterAktiv = warAktiv;
        FormTypen = [.. typen.Select(t => new Auswahl<int>(t.Id, t.Kuerzel + " – " + t.Bezeichnung))];
        // The form location list has no "all" entry. The NeuerOrtId sentinel is appended last and
        // is the only way to enter a location name on the fly.
        var ortAuswahl = new List<Auswahl<int>>(orte.Select(o => new Auswahl<int>(o.Id, o.Bezeichnung)))
        {
            new Auswahl<int>(NeuerOrtId, Texte.Get("Ladung_NeuerOrtEintrag"))
        };
        FormOrte = ortAuswahl;
    }

    public bool HatTestphaseText => !string.IsNullOrEmpty(TestphaseText);

    protected override string TitelNeuSchluessel => "Ladung_Neu";
    protected override string TitelBearbeitenSchluessel => "Ladung_Bearbeiten";

    protected override int IdVon(LadungZeile eintrag) => eintrag.Id;

    /// <summary>
    /// With no vehicle selected there is nothing to query. Filter dates drop their time part, and a
    /// missing sort order falls back to date descending.
    /// </summary>
    protected override IEnumerable<LadungZeile> LadeListe()
    {
        if (FilterFahrzeug is null)
        {
            return [];
        }
        return _lade.Liste(new LadungFilter(FilterFahrzeug.Wert,
            FilterVon is { } von ? DateOnly.FromDateTime(von) : null,
            FilterBis is { } bis ? DateOnly.FromDateTime(bis) : null,
            FilterTyp?.Wert,
            FilterOrt?.Wert,
            FilterSortierung?.Wert ?? LadungSortierung.DatumAbsteigend));
    }

    /// <summary>
    /// Recomputes totals after each reload. Missing cost or km count as 0, e.g. costs 12.50, null,
    /// 7.30 give 19.80.
    /// </summary>
    protected override void NachAktualisieren()
    {
        var kultur = Texte.Kultur;
        SummeText = string.Format(kultur, Texte.Get("Ladung_Summe"), Eintraege.Count);
        SummeKwh = Eintraege.Sum(e => e.EnergieKwh).ToString("N1", kultur);
        SummeKosten = Format.Euro(Eintraege.Sum(e => e.Gesamtkosten ?? 0), kultur);
        SummeKm = Eintraege.Sum(e => e.KmGefahren ?? 0).ToString("N0", kultur);
        var test = _lade.Testphase();
        // Creating entries needs at least one vehicle and a trial state that allows capturing.
        NeuMoeglich = HatFahrzeuge && test.ErfassenErlaubt;
        // Priority: developer mode text first. A licensed install gets an empty text, which hides
        // the banner through HatTestphaseText. Otherwise the text shows the remaining trial or the
        // end message.
        TestphaseText = EntwicklerModus
            ? Texte.Get("Entwickler_Hinweis")
            : (test.Lizenziert
                ? ""
                : (test.ErfassenErlaubt
                    ? string.Format(kultur, Texte.Get("Testphase_Rest"), test.Rest)
                    : Texte.Get("Testphase_Ende")));
    }

    protected override Ergebnis LoeschenIntern(int id) => _lade.Loeschen(id);

    public bool HatTarifHinweis => !string.IsNullOrEmpty(TarifHinweis);
    public bool HatTarife => Tarife.Count > 0;
    public bool NeuerOrtSichtbar => FormOrt?.Wert == NeuerOrtId;

    /// <summary>Schlägt den Kraftstoffpreis des Fahrzeugs vor – überschreibbarer Erinnerungswert.</summary>
    private void KraftstoffpreisVorschlagen()
    {
        if (_formularWirdGefuellt || BearbeiteteId != 0 || FormFahrzeug is null)
        {
            return;
        }
        if (!string.IsNullOrWhiteSpace(Kraftstoffpreis) && Kraftstoffpreis != _kraftstoffAuto)
        {
            return;
        }
        var vorschlag = Eingabe.Text(_lade.LetzterKraftstoffpreis(FormFahrzeug.Wert), Texte.Kultur);
        _kraftstoffAuto = vorschlag;
        Kraftstoffpreis = vorschlag;
    }

    /// <summary>
    /// Energy and price are parsed and passed to AutoGesamtkosten. A non-null result is rounded
    /// with Runden.Kfm to two decimals. If parsing fails or the result is null, the suggestion is
    /// empty, which also clears a previously auto-filled cost.
    /// </summary>
    private void KostenVorschlag()
    {
        if (_formularWirdGefuellt)
        {
            return;
        }
        if (!string.IsNullOrWhiteSpace(Kosten) && Kosten != _kostenAuto)
        {
            return;
        }
        var vorschlag = "";
        if (Eingabe.Dezimal(Energie, out var kwh) && Eingabe.Dezimal(Preis, out var preis)
            && LadeBerechnung.AutoGesamtkosten(null, kwh, preis) is { } summe)
        {
            vorschlag = Eingabe.Text(Runden.Kfm(summe, 2), Texte.Kultur);
        }
        _kostenAuto = vorschlag;
        Kosten = vorschlag;
    }

    /// <summary>
    /// Same pattern as the cost suggestion, built from the typed odometer and _vorgaengerKm. With
    /// no usable result the auto value is cleared.
    /// </summary>
    private void KmVorschlag()
    {
        if (_formularWirdGefuellt)
        {
            return;
        }
        if (!string.IsNullOrWhiteSpace(KmGefahren) && KmGefahren != _kmAuto)
        {
            return;
        }
        var vorschlag = "";
        if (Eingabe.Ganzzahl(KmStand, out var stand)
            && LadeBerechnung.AutoKmGefahren(null, stand, _vorgaengerKm) is { } gefahren)
        {
            vorschlag = gefahren.ToString();
        }
        _kmAuto = vorschlag;
        KmGefahren = vorschlag;
    }

    /// <summary>
    /// Without vehicle or date there is no predecessor. Otherwise the predecessor lookup gets
    /// BearbeiteteId (0 for a new record).
    /// </summary>
    private void VorgaengerAktualisieren()
    {
        if (FormFahrzeug is null || Datum is null)
        {
            _vorgaengerKm = null;
            VorgaengerText = "";
            return;
        }
        _vorgaengerKm = _lade.VorgaengerKmStand(FormFahrzeug.Wert, DateOnly.FromDateTime(Datum.Value), BearbeiteteId);
        VorgaengerText = _vorgaengerKm is { } v
            ? string.Format(Texte.Kultur, Texte.Get("Ladung_Vorgaenger"), v.ToString("N0", Texte.Kultur))
            : Texte.Get("Ladung_KeinVorgaenger");
        // A new predecessor changes the km-driven base, so the suggestion is recomputed.
        KmVorschlag();
    }

    /// <summary>
    /// Rebuilds the tariff choices for the selected location and date. Wert &gt; 0 excludes the
    /// NeuerOrtId sentinel.
    /// </summary>
    private void TarifeAktualisieren()
    {
        Tarife.Clear();
        // Clearing the selection reaches OnTarifAuswahlChanged with null, which returns early and
        // leaves Preis untouched.
        TarifAuswahl = null;
        TarifHinweis = "";
        if (FormOrt is { Wert: > 0 } ort && Datum is { } datum)
        {
            var tag = DateOnly.FromDateTime(datum);
            foreach (var tarif in _lade.TarifeAm(ort.Wert, tag))
            {
                Tarife.Add(new Auswahl<decimal>(tarif.PreisKwh,
                    tarif.PreisKwh.ToString("0.0000", Texte.Kultur) + " €/kWh" + (tarif.Beschreibung is null ? "" : " – " + tarif.Beschreibung)));
            }
            // The hint appears only when the location has tariffs but none apply on that date. A
            // location without any tariffs shows no hint.
            if (Tarife.Count == 0 && _stamm.Tarife(ort.Wert).Count > 0)
            {
                TarifHinweis = string.Format(Texte.Kultur, Texte.Get("Ladung_KeinTarifAmDatum"), tag.ToString("dd.MM.yyyy", Texte.Kultur));
            }
        }
        // The collection's Count is not an observable property, so HatTarife is raised by hand.
        OnPropertyChanged(nameof(HatTarife));
        if (_formularWirdGefuellt)
        {
            return;
        }
        if (!string.IsNullOrWhiteSpace(Preis) && Preis != _preisAuto)
        {
            return;
        }
        // A price is suggested only when exactly one tariff applies. With none or several, the
        // auto price is cleared.
        var vorschlag = Tarife.Count == 1 ? Eingabe.Text(Tarife[0].Wert, Texte.Kultur) : "";
        _preisAuto = vorschlag;
        Preis = vorschlag;
    }

    partial void OnFilterFahrzeugChanged(Auswahl<int>? value) => FilterGeaendert();
    partial void OnFilterVonChanged(DateTime? value) => FilterGeaendert();
    partial void OnFilterBisChanged(DateTime? value) => FilterGeaendert();
    partial void OnFilterTypChanged(Auswahl<int?>? value) => FilterGeaendert();
    partial void OnFilterOrtChanged(Auswahl<int?>? value) => FilterGeaendert();
    partial void OnFilterSortierungChanged(Auswahl<LadungSortierung>? value) => FilterGeaendert();
    partial void OnTestphaseTextChanged(string value) => OnPropertyChanged(nameof(HatTestphaseText));
    partial void OnFormFahrzeugChanged(Auswahl<int>? value)
    {
        VorgaengerAktualisieren();
        KraftstoffpreisVorschlagen();
    }
    partial void OnDatumChanged(DateTime? value)
    {
        VorgaengerAktualisieren();
        TarifeAktualisieren();
    }
    partial void OnFormOrtChanged(Auswahl<int>? value) => TarifeAktualisieren();
    partial void OnEnergieChanged(string value) => KostenVorschlag();
    partial void OnPreisChanged(string value) => KostenVorschlag();
    partial void OnKmStandChanged(string value) => KmVorschlag();
    /// <summary>
    /// Picking a tariff always overwrites the price and marks it as auto, so a later tariff refresh
    /// may replace it. Setting Preis also recomputes the cost suggestion.
    /// </summary>
    partial void OnTarifAuswahlChanged(Auswahl<decimal>? value)
    {
        if (value is null)
        {
            return;
        }
        _preisAuto = Eingabe.Text(value.Wert, Texte.Kultur);
        Preis = _preisAuto;
    }

    /// <summary>
    /// Prepares a new entry. The flag suppresses suggestions during the assignments, although the
    /// vehicle, date and location handlers still refresh predecessor and tariffs.
    /// </summary>
    protected override void FormularLeeren()
    {
        _formularWirdGefuellt = true;
        FormFahrzeug = FilterFahrzeug ?? Fahrzeuge.FirstOrDefault();
        LadeVorgang? letzte = null;
        if (FormFahrzeug is not null)
        {
            // The newest charge of the vehicle, first in date-descending order, supplies the
            // default type and location. Without one, the first entries are used.
            var letzteListe = _lade.Liste(new LadungFilter(FormFahrzeug.Wert, null, null, null, null, LadungSortierung.DatumAbsteigend)).FirstOrDefault();
            if (letzteListe is not null)
            {
                letzte = _lade.Laden(letzteListe.Id);
            }
        }
        Datum = DateTime.Today;
        Startzeit = Endzeit = "";
        FormTyp = FormTypen.FirstOrDefault(t => t.Wert == letzte?.LadeTypId) ?? FormTypen.FirstOrDefault();
        FormOrt = FormOrte.FirstOrDefault(o => o.Wert == letzte?.LadeOrtId) ?? FormOrte.FirstOrDefault();
        NeuerOrt = "";
        Energie = Preis = Kosten = KmStand = KmGefahren = SocStart = SocEnde = Notizen = Kraftstoffpreis = "";
        // Empty auto values make the blank fields count as suggestions, so suggestions can fill
        // them and blank cost or km save as null.
        _kostenAuto = _kmAuto = _preisAuto = _kraftstoffAuto = "";
        _formularWirdGefuellt = false;
        // After the flag is cleared, the suggestions run once more against the final form state.
        VorgaengerAktualisieren();
        KraftstoffpreisVorschlagen();
        TarifeAktualisieren();
    }

    /// <summary>
    /// A record that can no longer be loaded falls back to an empty new form.
    /// </summary>
    protected override void FormularFuellen(LadungZeile eintrag)
    {
        var v = _lade.Laden(eintrag.Id);
        if (v is null)
        {
            FormularLeeren();
            return;
        }
        _formularWirdGefuellt = true;
        var k = Texte.Kultur;
        FormFahrzeug = Fahrzeuge.FirstOrDefault(f => f.Wert == v.FahrzeugId);
        Datum = v.Datum.ToDateTime(TimeOnly.MinValue);
        Startzeit = Eingabe.Text(v.Startzeit);
        Endzeit = Eingabe.Text(v.Endzeit);
        FormTyp = FormTypen.FirstOrDefault(t => t.Wert == v.LadeTypId);
        FormOrt = FormOrte.FirstOrDefault(o => o.Wert == v.LadeOrtId);
        NeuerOrt = "";
        Energie = Eingabe.Text(v.EnergieKwh, k);
        Preis = Eingabe.Text(v.DurchschnittspreisKwh, k);
        Kosten = Eingabe.Text(v.Gesamtkosten, k);
        KmStand = v.KmStand?.ToString() ?? "";
        KmGefahren = v.KmGefahren?.ToString() ?? "";
        SocStart = v.AkkuSocStart?.ToString() ?? "";
        SocEnde = v.AkkuSocEnde?.ToString() ?? "";
        Notizen = v.Notizen ?? "";
        Kraftstoffpreis = Eingabe.Text(v.KraftstoffpreisEurL, k);
        // Null never equals a field's text, so loaded values are kept as manual entries. Once a
        // blank field gets a new suggestion, it counts as auto again.
        _kostenAuto = _kmAuto = _preisAuto = _kraftstoffAuto = null;
        _formularWirdGefuellt = false;
        // Refreshes the predecessor text and tariff list for the loaded record. Their suggestion
        // branches act only on blank or auto-valued fields.
        VorgaengerAktualisieren();
        TarifeAktualisieren();
    }

    /// <summary>
    /// Collects every failing check as a resource key instead of stopping at the first, so all
    /// errors are reported together.
    /// </summary>
    protected override Ergebnis SpeichernIntern(int id)
    {
        var fehler = new List<string>();
        if (FormFahrzeug is null)
        {
            fehler.Add("Fehler_Ladung_Fahrzeug");
        }
        if (Datum is null)
        {
            fehler.Add("Fehler_Ladung_Datum");
        }
        if (!Eingabe.Uhrzeit(Startzeit, out var start))
        {
            fehler.Add("Fehler_Format_Startzeit");
        }
        if (!Eingabe.Uhrzeit(Endzeit, out var ende))
        {
            fehler.Add("Fehler_Format_Endzeit");
        }
        if (!Eingabe.Dezimal(Energie, out var kwh))
        {
            fehler.Add("Fehler_Format_Energie");
        }
        if (!Eingabe.Dezimal(Preis, out var preis))
        {
            fehler.Add("Fehler_Format_Preis");
        }
        if (!Eingabe.Dezimal(Kosten, out var kosten))
        {
            fehler.Add("Fehler_Format_Kosten");
        }
        if (!Eingabe.Ganzzahl(KmStand, out var kmStand))
        {
            fehler.Add("Fehler_Format_KmStand");
        }
        if (!Eingabe.Ganzzahl(KmGefahren, out var kmGefahren))
        {
            fehler.Add("Fehler_Format_KmGefahren");
        }
        // The non-short-circuit | makes sure both SoC values are parsed. This also lets both out
        // variables count as definitely assigned for the use below.
        if (!Eingabe.Ganzzahl(SocStart, out var socStart) | !Eingabe.Ganzzahl(SocEnde, out var socEnde))
        {
            fehler.Add("Fehler_Format_Soc");
        }
        if (!Eingabe.Dezimal(Kraftstoffpreis, out var kraftstoffpreis))
        {
            fehler.Add("Fehler_Format_Kraftstoffpreis");
        }
        if (fehler.Count > 0)
        {
            return new Ergebnis(fehler);
        }

        // The sentinel means a new location. The record then gets no location id, and the typed
        // name goes to Speichern.
        var neu = FormOrt?.Wert == NeuerOrtId;
        // The null-forgiving uses rely on the vehicle and date checks above having passed. Energy
        // defaults to 0 when it parses to no value.
        var vorgang = new LadeVorgang
        {
            Id = id,
            FahrzeugId = FormFahrzeug!.Wert,
            LadeTypId = FormTyp?.Wert,
            LadeOrtId = neu ? null : FormOrt?.Wert,
            Datum = DateOnly.FromDateTime(Datum!.Value),
            Startzeit = start,
            Endzeit = ende,
            EnergieKwh = kwh ?? 0,
            DurchschnittspreisKwh = preis,
            Gesamtkosten = Kosten == _kostenAuto ? null : kosten,
            KmStand = kmStand,
            KmGefahren = KmGefahren == _kmAuto ? null : kmGefahren,
            AkkuSocStart = socStart,
            AkkuSocEnde = socEnde,
            Notizen = Notizen,
            KraftstoffpreisEurL = kraftstoffpreis
        };
        // WarnungenBestaetigt is passed through to Speichern.
        var ergebnis = _lade.Speichern(vorgang, neu ? NeuerOrt : null, WarnungenBestaetigt);
        if (ergebnis.Ok && neu)
        {
            // A newly created location must show up in the form and filter lists, so master data
            // is reloaded. Filter selections are kept by value.
            StammdatenLaden();
        }
        return ergebnis;
    }
}
