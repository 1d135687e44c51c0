/*
 * Lists charging locations from Stammdaten.LadeortListe, offers three location types with
 * translated labels, and writes the form back through Stammdaten.LadeortSpeichern or deletes by Id
 * via LadeortLoeschen. Entries are matched by Id, so renaming a location keeps it selected after
 * the reload.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenveDex.Core.Modelle;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// ViewModel der Ladeortdatenseite als Liste-Formular-Seite.
/// </summary>
public sealed partial class LadeOrteViewModel : ListeFormularViewModel<LadeOrt>
{
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SpeichernCommand))]
    private string? _bezeichnung;

    public IReadOnlyList<Auswahl<OrtTyp>> OrtTypen { get; private set; } = Array.Empty<Auswahl<OrtTyp>>();

    [ObservableProperty]
    private Auswahl<OrtTyp>? _ortTyp;

    [ObservableProperty]
    private string? _adresse;

    protected override void Laden()
    {
        Eintraege.Clear();

        var liste = RenveDex.Core.Dienste.Stammdaten.LadeortListe();
        foreach (var eintrag in liste)
        {
            Eintraege.Add(eintrag);
        }

        // The choices are rebuilt on every load with labels from T; since the property has a plain
        // setter, OnPropertyChanged tells the view. Formular and Neu look up their choice in this
        // list, so they need Laden to have run first.
        OrtTypen = new[]
        {
            ViewModels.Auswahl.Von(
                Core.Modelle.OrtTyp.Steckdose,
                T("t.ortTyp.Steckdose")),
            ViewModels.Auswahl.Von(
                Core.Modelle.OrtTyp.Wallbox,
                T("t.ortTyp.Wallbox")),
            ViewModels.Auswahl.Von(
                Core.Modelle.OrtTyp.Handtasche,
                T("t.ortTyp.Handtasche")),
        };
        OnPropertyChanged(nameof(OrtTypen));
    }

    protected override bool Gleich(LadeOrt a, LadeOrt b) => a.Id == b.Id;

    protected override void Formular(LadeOrt eintrag)
    {
        Auswahl = eintrag;
        Bezeichnung = eintrag.Bezeichnung;
        // Finde maps the stored enum value to the matching choice object from OrtTypen.
        OrtTyp = ViewModels.Auswahl.Finde(OrtTypen, eintrag.OrtTyp);
        Adresse = eintrag.Adresse;
    }

    protected override bool KannSpeichern() => (Bezeichnung ?? string.Empty).Trim().Length > 0;

    protected override void Speichern()
    {
        var geschafft = true;
        var meldung = string.Empty;

        // Null means a new location from Neu; otherwise the selected list object is changed in
        // place before saving.
        Auswahl ??= new LadeOrt();
        Auswahl!.Bezeichnung = (Bezeichnung ?? string.Empty).Trim();
        // Without a chosen type the location is saved as Steckdose, the same default Neu
        // preselects.
        Auswahl.OrtTyp = OrtTyp?.Wert ?? Core.Modelle.OrtTyp.Steckdose;
        Auswahl.Adresse = Adresse ?? string.Empty;

        Temporär.TouchDb = true;
        if (!RenveDex.Core.Dienste.Stammdaten.LadeortSpeichern(
            Auswahl, out meldung))
        {
            geschafft = false;
        }

        MeldungSetzen(
            geschafft
                ? $"{Auswahl!.Bezeichnung} gespeichert."
                : meldung,
            !geschafft);

        if (geschafft)
        {
            OberflaecheDatenNeuLaden();
        }
    }

    protected override void Neu()
    {
        FormularNeu();
        Bezeichnung = string.Empty;
        OrtTyp = ViewModels.Auswahl.Finde(OrtTypen, Core.Modelle.OrtTyp.Steckdose);
        Adresse = string.Empty;
    }

    protected override void LoeschenBestaetigt()
    {
        var geschafft = true;
        // Id and name are read before the reload, which can clear Auswahl once the location is
        // gone; the name is kept for the message.
        var loeschLadeort = Auswahl!.Id;
        var loeschBezeichnung = Auswahl.Bezeichnung;
        var meldung = string.Empty;

        Temporär.TouchDb = true;
        if (!RenveDex.Core.Dienste.Stammdaten.LadeortLoeschen(
            loeschLadeort, out meldung))
        {
            geschafft = false;
        }

        if (geschafft)
        {
            LoeschAbfrageSichtbar = false;
            OberflaecheDatenNeuLaden();
        }

        MeldungSetzen(
            geschafft
                ? $"{loeschBezeichnung} gelöscht."
                : meldung, !geschafft);
    }
}
