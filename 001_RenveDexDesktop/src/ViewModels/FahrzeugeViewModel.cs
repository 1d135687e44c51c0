/*
 * Binds a vehicle list and its edit form to a FahrzeugDienst, filling and saving the form through
 * the base class's template hooks. The list comes from the service, filtered by the AuchInaktive
 * flag, and reloads whenever that flag changes. Selecting an entry loads the full vehicle by Id
 * into string-typed form fields. Saving parses those strings back into numbers before handing a
 * new Fahrzeug to the service.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// ViewModel für die Fahrzeug-Verwaltung.
/// </summary>
public sealed partial class FahrzeugeViewModel : ListeFormularViewModel<FahrzeugUebersicht>
{
    private readonly FahrzeugDienst _dienst;

    public FahrzeugeViewModel(FahrzeugDienst dienst)
    {
        // The service must be assigned before Aktualisieren runs, because the list load calls
        // LadeListe, which uses _dienst.
        _dienst = dienst;
        Aktualisieren();
    }

    protected override string TitelNeuSchluessel => "Fahrzeug_Neu";
    protected override string TitelBearbeitenSchluessel => "Fahrzeug_Bearbeiten";

    protected override IEnumerable<FahrzeugUebersicht> LadeListe() => _dienst.Liste(AuchInaktive);

    /// <summary>Inaktive Fahrzeuge einschließen – die Liste wird sofort neu geladen.</summary>
    [ObservableProperty]
    private bool _auchInaktive;

    /// <summary>
    /// Toggling the filter reloads the list right away, so the visible entries always match the
    /// flag.
    /// </summary>
    partial void OnAuchInaktiveChanged(bool value) => Aktualisieren();

    protected override int IdVon(FahrzeugUebersicht eintrag) => eintrag.Id;

    [ObservableProperty]
    private string _kennzeichen = "";

    [ObservableProperty]
    private string _marke = "";

    [ObservableProperty]
    private string _modell = "";

    /// <summary>
    /// Numeric inputs are kept as text so that invalid input can be held in the form and reported
    /// on save instead of being rejected while typing.
    /// </summary>
    [ObservableProperty]
    private string _baujahr = "";

    [ObservableProperty]
    private string _akku = "";

    [ObservableProperty]
    private string _erstkm = "0";

    [ObservableProperty]
    private string _farbe = "";

    [ObservableProperty]
    private string _vin = "";

    [ObservableProperty]
    private string _vergleichVerbrauch = "";

    [ObservableProperty]
    private bool _aktiv = true;

    protected override void FormularLeeren()
    {
        Kennzeichen = Marke = Modell = Baujahr = Akku = Farbe = Vin = VergleichVerbrauch = "";
        Erstkm = "0";
        Aktiv = true;
    }

    protected override void FormularFuellen(FahrzeugUebersicht eintrag)
    {
        // The list row holds only summary data, so the full record is fetched by Id; if it no
        // longer exists, the form is cleared instead of showing stale values.
        var fahrzeug = _dienst.Laden(eintrag.Id);
        if (fahrzeug is null)
        {
            FormularLeeren();
            return;
        }

        Kennzeichen = fahrzeug.Kennzeichen;
        Marke = fahrzeug.Marke;
        Modell = fahrzeug.Modell;
        Baujahr = fahrzeug.Baujahr?.ToString() ?? "";
        Akku = Eingabe.Text(fahrzeug.AkkuKapazitaetKwh, Texte.Kultur);
        Erstkm = fahrzeug.Erstkilometerstand.ToString();
        Farbe = fahrzeug.Farbe ?? "";
        Vin = fahrzeug.Vin ?? "";
        VergleichVerbrauch = Eingabe.Text(fahrzeug.VergleichVerbrauchLPro100Km, Texte.Kultur);
        Aktiv = fahrzeug.Aktiv;
    }

    protected override Ergebnis SpeichernIntern(int id)
    {
        // Every field is parsed before returning, so all format errors are reported together; for
        // example, a bad Baujahr and a bad Akku give two error keys in one result.
        var fehler = new List<string>();

        if (!Eingabe.Ganzzahl(Baujahr, out int? baujahr))
        {
            fehler.Add("Fehler_Format_Baujahr");
        }

        if (!Eingabe.Dezimal(Akku, out decimal? akku))
        {
            fehler.Add("Fehler_Format_Akku");
        }

        if (!Eingabe.Ganzzahl(Erstkm, out int? erstkm))
        {
            fehler.Add("Fehler_Format_Erstkm");
        }

        if (!Eingabe.Dezimal(VergleichVerbrauch, out decimal? vergleichVerbrauch))
        {
            fehler.Add("Fehler_Format_VergleichVerbrauch");
        }

        if (fehler.Count > 0)
        {
            return new Ergebnis(fehler, null, null);
        }

        var fahrzeug = new Fahrzeug
        {
            Id = id,
            Kennzeichen = Kennzeichen,
            Marke = Marke,
            Modell = Modell,
            Baujahr = baujahr,
            AkkuKapazitaetKwh = akku,
            Erstkilometerstand = erstkm ?? 0,
            Farbe = Farbe,
            Vin = Vin,
            VergleichVerbrauchLPro100Km = vergleichVerbrauch,
            Aktiv = Aktiv,
        };
        return _dienst.Speichern(fahrzeug);
    }

    protected override Ergebnis LoeschenIntern(int id) => _dienst.Loeschen(id);

    [RelayCommand]
    private void AktivUmschalten()
    {
        if (Auswahl is null)
        {
            return;
        }

        // The new state is taken from the selected list row, so toggling twice switches the
        // vehicle back.
        bool neuerZustand = !Auswahl.Aktiv;
        var ergebnis = _dienst.SetzeAktiv(Auswahl.Id, neuerZustand);
        if (!ergebnis.Ok)
        {
            ZeigeFehler(ergebnis);
            return;
        }

        // The Id is passed when reloading, and the confirmation appears only after the service
        // reports success.
        Aktualisieren(Auswahl.Id);
        ZeigeMeldung(Texte.Get(neuerZustand ? "Meldung_Aktiviert" : "Meldung_Deaktiviert"), false);
    }
}
