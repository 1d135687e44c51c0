/*
 * Backs the list-and-form screen for energy tariffs per charging location, with the generic
 * list/form base class calling these overrides. Loading, saving and deleting go through the
 * master-data service. The form holds its dates as DateTime? and turns them into DateOnly on load
 * and save. The price is kept as text and parsed with the shared input helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Energietarife je Ladeort.
/// </summary>
public sealed partial class TarifeViewModel : ListeFormularViewModel<EnergieTarif>
{
    private readonly StammdatenDienst _dienst;

    [ObservableProperty] private LadeOrt? _formOrt;
    [ObservableProperty] private DateTime? _gueltigAb;
    [ObservableProperty] private DateTime? _gueltigBis;

    public ObservableCollection<LadeOrt> Orte { get; } = new();

    [ObservableProperty] private string _preis = "";
    [ObservableProperty] private string _beschreibung = "";

    public TarifeViewModel(StammdatenDienst dienst)
    {
        _dienst = dienst;
        OrteNeuLaden();
    }

    public bool HatOrte => Orte.Count > 0;

    /// <summary>Laedt die Ladeorte neu und behaelt den gewaehlten Ort bei.</summary>
    public void OrteNeuLaden()
    {
        // The selection is matched by id rather than by reference, so it survives the reload while
        // that location still exists, and otherwise FormOrt becomes null.
        int? merken = FormOrt?.Id;
        Orte.Clear();
        foreach (LadeOrt o in _dienst.LadeOrte())
        {
            Orte.Add(o);
        }
        FormOrt = Orte.FirstOrDefault(o => o.Id == merken);
        // HatOrte is computed from Orte, so its change has to be raised by hand after the refill.
        OnPropertyChanged(nameof(HatOrte));
        Aktualisieren();
    }

    protected override string TitelNeuSchluessel => "Tarif_Neu";
    protected override string TitelBearbeitenSchluessel => "Tarif_Bearbeiten";
    protected override IEnumerable<EnergieTarif> LadeListe() => _dienst.AlleTarife();
    protected override int IdVon(EnergieTarif eintrag) => eintrag.Id;

    protected override void FormularLeeren()
    {
        // A new tariff takes the location of the currently selected tariff, or else the first
        // location, and with no locations FormOrt stays null.
        int? vorschlag = Auswahl?.LadeOrtId;
        FormOrt = Orte.FirstOrDefault(o => o.Id == vorschlag) ?? Orte.FirstOrDefault();
        GueltigAb = DateTime.Today;
        GueltigBis = null;
        Preis = Beschreibung = "";
    }

    protected override void FormularFuellen(EnergieTarif t)
    {
        FormOrt = Orte.FirstOrDefault(o => o.Id == t.LadeOrtId);
        // Each DateOnly is widened to midnight, and SpeichernIntern drops the time part again.
        GueltigAb = t.GueltigAb.ToDateTime(TimeOnly.MinValue);
        GueltigBis = t.GueltigBis?.ToDateTime(TimeOnly.MinValue);
        Preis = Eingabe.Text(t.PreisKwh, Texte.Kultur);
        Beschreibung = t.Beschreibung ?? "";
    }

    protected override Ergebnis SpeichernIntern(int id)
    {
        // The location is checked first because FormOrt.Id is read further down.
        if (FormOrt == null)
        {
            return Ergebnis.Fehler("Fehler_Tarif_Ort");
        }
        // If parsing succeeds but yields no value, the price is stored as 0 through
        // GetValueOrDefault.
        if (!Eingabe.Dezimal(Preis, out decimal? preis))
        {
            return Ergebnis.Fehler("Fehler_Format_Preis");
        }
        // A cleared start date is saved as the default DateOnly, and the service's Ergebnis is
        // returned unchanged.
        return _dienst.TarifSpeichern(new EnergieTarif
        {
            Id = id,
            LadeOrtId = FormOrt.Id,
            GueltigAb = GueltigAb.HasValue ? DateOnly.FromDateTime(GueltigAb.Value) : default,
            GueltigBis = GueltigBis == null ? null : DateOnly.FromDateTime(GueltigBis.Value),
            PreisKwh = preis.GetValueOrDefault(),
            Beschreibung = Beschreibung
        });
    }

    protected override Ergebnis LoeschenIntern(int id) => _dienst.TarifLoeschen(id);
}
