/*
 * Fills the vehicle list from Stammdaten.FahrzeugeUebersicht, copies a chosen vehicle into text
 * fields, and on save parses them back into a FahrzeugUebersicht stored by
 * Stammdaten.FahrzeugSpeichern. The base class drives the flow: Bearbeiten calls Formular, the
 * save command calls Speichern, and a successful save or delete calls OberflaecheDatenNeuLaden,
 * which reruns Laden and drops a selection whose plate is gone.
 */
using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenveDex.Core.Dienste;
using RenveDex.Core.Modelle;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// ViewModel der Fahrzeugeseite als Liste-Formular-Seite.
/// </summary>
public sealed partial class FahrzeugeViewModel : ListeFormularViewModel<FahrzeugUebersicht>
{
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SpeichernCommand))]
    private string? _kennzeichen;

    [ObservableProperty]
    private string? _marke;

    [ObservableProperty]
    private string? _modell;

    [ObservableProperty]
    private string? _baujahr;
    [ObservableProperty]
    private string? _farbe;
    [ObservableProperty]
    private string? _vin;
    [ObservableProperty]
    private string? _akku;

    [ObservableProperty]
    private string? _erstkm;

    [ObservableProperty]
    private string? _vergleichVerbrauch;

    [ObservableProperty]
    private bool _aktiv;

    protected override void Laden()
    {
        Eintraege.Clear();

        var fahrzeuge = RenveDex.Core.Dienste.Stammdaten.FahrzeugeUebersicht();
        foreach (var eintrag in fahrzeuge)
        {
            Eintraege.Add(eintrag);
        }
    }

    /// <summary>
    /// Vehicles match by plate alone, so after a save that changes the plate the reload keeps the
    /// selection only if the list holds an entry with the new plate.
    /// </summary>
    protected override bool Gleich(FahrzeugUebersicht a, FahrzeugUebersicht b) =>
        a.Kennzeichen == b.Kennzeichen;

    protected override void Formular(FahrzeugUebersicht eintrag)
    {
        Auswahl = eintrag;
        Kennzeichen = eintrag.Kennzeichen;
        Marke = eintrag.Marke;
        Modell = eintrag.Modell;
        Akku = ((decimal?)(eintrag.AkkuKwh ?? 0)).ToString();
        Erstkm = eintrag.KmAktuell.ToString();
        // The stored value uses a dot, and the form parses with the current culture's separator,
        // e.g. "14,5".
        VergleichVerbrauch = eintrag.VergleichVerbrauch.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        Aktiv = eintrag.Aktiv;
        Baujahr = eintrag.Baujahr;
        Farbe = eintrag.Farbe;
        Vin = eintrag.Vin;
    }

    /// <summary>
    /// The plate property notifies the save command, so this check reruns on each change; a plate
    /// of only spaces keeps saving disabled.
    /// </summary>
    protected override bool KannSpeichern() => (Kennzeichen ?? string.Empty).Trim().Length > 0;

    protected override void Speichern()
    {
        var geschafft = true;
        var meldung = string.Empty;

        // The three parses run as an else-if chain: the first field that fails sets the message,
        // the later fields stay unchecked, and nothing is written or reloaded. A null field counts
        // as "0".
        if (!decimal.TryParse(Akku ?? "0", NumberStyles.Number, CultureInfo.CurrentCulture,
            out var akkuwert))
        {
            geschafft = false;
            meldung = "Akkukapazität ungültig.";
        }
        else if (!int.TryParse(Erstkm ?? "0", NumberStyles.Number, CultureInfo.CurrentCulture,
            out var kmwert))
        {
            geschafft = false;
            meldung = "Startkilometerstand ungültig.";
        }
        else if (!decimal.TryParse(VergleichVerbrauch ?? "0", NumberStyles.Number,
            CultureInfo.CurrentCulture, out var vergleichsverbrauch))
        {
            geschafft = false;
            meldung = "Vergleichsverbrauch ungültig.";
        }
        else
        {
            // beliebige gültige Dezimalzahl )
            vergleichsverbrauch = decimal.Parse(VergleichVerbrauch ?? "0");
            // A positive comparison consumption lets Berechnung.AkkuKapazitaetKwh derive a
            // capacity from brand, model and consumption; only a positive result replaces the
            // typed capacity, otherwise the typed value stays. Zero or negative consumption is
            // stored as 0.
            if (vergleichsverbrauch > 0.0M)
            {
                var vergleichsAkkuwert =
                   RenveDex.Core.Dienste.Verbrauch.Berechnung.AkkuKapazitaetKwh(
                       Marke,
                       Modell,
                       vergleichsverbrauch);
                if (vergleichsAkkuwert.HasValue && vergleichsAkkuwert.Value > 0.0M)
                {
                    akkuwert = vergleichsAkkuwert.Value;
                }
            }
            else
            {
                vergleichsverbrauch = 0.0M;
            }

            // Null means the form was opened through Neu, so a new object is made; when editing,
            // the selected list object itself is overwritten before the save call.
            Auswahl ??= new FahrzeugUebersicht();
            Auswahl!.Kennzeichen = (Kennzeichen ?? string.Empty).Trim();
            Auswahl.Marke = Marke ?? string.Empty;
            Auswahl.Modell = Modell ?? string.Empty;
            Auswahl.AkkuKwh = akkuwert;
            Auswahl.KmAktuell = kmwert;
            // Invariant culture writes a dot, e.g. 14,5 typed under a German culture is stored as
            // "14.5", which Formular turns back into the local separator.
            Auswahl.VergleichVerbrauch = vergleichsverbrauch.ToString(CultureInfo.InvariantCulture);
            Auswahl.Aktiv = Aktiv;
            Auswahl.Baujahr = Baujahr ?? string.Empty;
            Auswahl.Farbe = Farbe ?? string.Empty;
            Auswahl.Vin = Vin ?? string.Empty; ;

            Temporär.TouchDb = true;
            if (!RenveDex.Core.Dienste.Stammdaten.FahrzeugSpeichern(Auswahl, out meldung))
            {
                geschafft = false;
            }
        }

        MeldungSetzen(
            geschafft ? $"{Auswahl!.Kennzeichen} gespeichert." : meldung,
            !geschafft);

        if (geschafft)
        {
            OberflaecheDatenNeuLaden();
        }
    }

    /// <summary>
    /// FormularNeu clears the selection so the next Speichern creates a new vehicle; the numeric
    /// fields start at "0" so they parse at once.
    /// </summary>
    protected override void Neu()
    {
        FormularNeu();
        Kennzeichen = string.Empty;
        Marke = string.Empty;
        Modell = string.Empty;
        Baujahr = string.Empty;
        Farbe = string.Empty;
        Vin = string.Empty;
        Akku = "0";
        Erstkm = "0";
        VergleichVerbrauch = "0";
    }

    protected override void LoeschenBestaetigt()
    {
        var geschafft = true;
        // The plate is read before the reload, which can clear Auswahl once the vehicle is gone.
        var loeschKennzeichen = Auswahl!.Kennzeichen;
        var meldung = string.Empty;

        Temporär.TouchDb = true;
        if (!RenveDex.Core.Dienste.Stammdaten.FahrzeugLoeschen(
            loeschKennzeichen, out meldung))
        {
            geschafft = false;
        }

        // The delete prompt closes only on success, so after a failure it stays visible beside the
        // error message.
        if (geschafft)
        {
            LoeschAbfrageSichtbar = false;
            OberflaecheDatenNeuLaden();
        }

        MeldungSetzen(
            geschafft ? $"{loeschKennzeichen} gelöscht." : meldung,
            !geschafft);
    }
}
