/*
 * Manages the list and edit form for charging types with the same base-class hooks: LadeListe
 * loads from StammdatenDienst, FormularLeeren and FormularFuellen set the bound fields, and
 * SpeichernIntern parses the power text before handing a LadeTyp to the service. Current types are
 * offered as a localized selection list built from the Stromtyp enum.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Ladetyp-Verwaltung.</summary>
public sealed partial class LadeTypenViewModel : ListeFormularViewModel<LadeTyp>
{
    private readonly StammdatenDienst _dienst;

    public LadeTypenViewModel(StammdatenDienst dienst)
    {
        _dienst = dienst;
        // Caption keys are Stromtyp_ plus the value name, e.g. DC looks up Stromtyp_DC.
        Stromtypen = Enum.GetValues<Stromtyp>().Select(
            s => new Auswahl<Stromtyp>(s, Texte.Get($"Stromtyp_{s}"))).ToList();
        Aktualisieren();
    }

    public IReadOnlyList<Auswahl<Stromtyp>> Stromtypen { get; }

    [ObservableProperty]
    private string _kuerzel = "";
    [ObservableProperty]
    private string _bezeichnung = "";
    [ObservableProperty]
    private Auswahl<Stromtyp>? _stromtyp;
    [ObservableProperty]
    private string _maxLeistung = "";

    protected override string TitelNeuSchluessel => "LadeTyp_Neu";
    protected override string TitelBearbeitenSchluessel => "LadeTyp_Bearbeiten";
    protected override IEnumerable<LadeTyp> LadeListe() => _dienst.LadeTypen();
    protected override int IdVon(LadeTyp eintrag) => eintrag.Id;

    protected override void FormularLeeren()
    {
        Kuerzel = Bezeichnung = MaxLeistung = "";
        // Defaults to the first list entry, the Stromtyp member with the lowest underlying value,
        // as Enum.GetValues orders them.
        Stromtyp = Stromtypen[0];
    }

    protected override void FormularFuellen(LadeTyp t)
    {
        Kuerzel = t.Kuerzel;
        Bezeichnung = t.Bezeichnung;
        MaxLeistung = Eingabe.Text(t.MaxLeistungKw, Texte.Kultur);
        // Throws if the stored Stromtyp has no matching entry in the list.
        Stromtyp = Stromtypen.First(s => s.Wert == t.Stromtyp);
    }

    protected override Ergebnis SpeichernIntern(int id)
    {
        // Only one field is parsed, so a failure returns at once with its error key and nothing
        // reaches the service.
        if (!Eingabe.Dezimal(MaxLeistung, out var kw))
            return Ergebnis.Fehler("Fehler_Format_MaxLeistung");

        return _dienst.LadeTypSpeichern(new LadeTyp
        {
            Id = id,
            Kuerzel = Kuerzel,
            Bezeichnung = Bezeichnung,
            MaxLeistungKw = kw,
            Stromtyp = Stromtyp?.Wert ?? Core.Modelle.Stromtyp.DC
        });
    }

    protected override Ergebnis LoeschenIntern(int id) => _dienst.LadeTypLoeschen(id);
}
