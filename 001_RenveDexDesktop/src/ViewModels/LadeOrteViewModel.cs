/*
 * Manages the list and edit form for charging locations through the protected hooks it overrides
 * from ListeFormularViewModel. LadeListe loads entries from StammdatenDienst, FormularLeeren and
 * FormularFuellen set the bound fields, and SpeichernIntern and LoeschenIntern pass changes back
 * to the service. Coordinates stay as text in the form and are parsed with Eingabe.Dezimal only on
 * save, so bad input comes back as error keys.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Ladepunkt-Verwaltung.</summary>
public sealed partial class LadeOrteViewModel : ListeFormularViewModel<LadeOrt>
{
    private readonly StammdatenDienst _dienst;

    public LadeOrteViewModel(StammdatenDienst dienst)
    {
        _dienst = dienst;
        // One choice per enum value, captioned from the text key OrtTyp_ plus the value name, e.g.
        // Oeffentlich looks up OrtTyp_Oeffentlich.
        OrtTypen = Enum.GetValues<OrtTyp>().Select(
            t => new Auswahl<OrtTyp>(t, Texte.Get($"OrtTyp_{t}"))).ToList();
        Aktualisieren();
    }

    public IReadOnlyList<Auswahl<OrtTyp>> OrtTypen { get; }

    [ObservableProperty]
    private Auswahl<OrtTyp>? _ortTyp;
    [ObservableProperty]
    private string _bezeichnung = "";
    [ObservableProperty]
    private string _adresse = "";
    [ObservableProperty]
    private string _plz = "";
    [ObservableProperty]
    private string _ort = "";
    [ObservableProperty]
    private string _latitude = "";
    [ObservableProperty]
    private string _longitude = "";
    [ObservableProperty]
    private string _betreiber = "";
    [ObservableProperty]
    private string _tarifInfo = "";

    protected override string TitelNeuSchluessel => "LadeOrt_Neu";
    protected override string TitelBearbeitenSchluessel => "LadeOrt_Bearbeiten";
    protected override IEnumerable<LadeOrt> LadeListe() => _dienst.LadeOrte();
    protected override int IdVon(LadeOrt eintrag) => eintrag.Id;

    protected override void FormularLeeren()
    {
        Bezeichnung = Adresse = Plz = Ort = Latitude = Longitude = Betreiber = TarifInfo = "";
        // New entries start as Oeffentlich; First cannot miss because the list was built from
        // every enum value.
        OrtTyp = OrtTypen.First(t => t.Wert == Core.Modelle.OrtTyp.Oeffentlich);
    }

    protected override void FormularFuellen(LadeOrt o)
    {
        Bezeichnung = o.Bezeichnung;
        Adresse = o.Adresse ?? "";
        Plz = o.Plz ?? "";
        Ort = o.Ort ?? "";
        // Nullable coordinates are turned back into text formatted for the culture in
        // Texte.Kultur.
        Latitude = Eingabe.Text(o.Latitude, Texte.Kultur);
        Longitude = Eingabe.Text(o.Longitude, Texte.Kultur);
        Betreiber = o.Betreiber ?? "";
        TarifInfo = o.TarifInfo ?? "";
        // Throws if the stored OrtTyp is not a declared enum value, since First then finds no
        // match.
        OrtTyp = OrtTypen.First(t => t.Wert == o.OrtTyp);
    }

    protected override Ergebnis SpeichernIntern(int id)
    {
        var fehler = new List<string>();
        // Both coordinates are checked before returning, so every format error is reported
        // together rather than one per save attempt.
        if (!Eingabe.Dezimal(Latitude, out var lat)) fehler.Add("Fehler_Format_Latitude");
        if (!Eingabe.Dezimal(Longitude, out var lon)) fehler.Add("Fehler_Format_Longitude");
        if (fehler.Count > 0) return new Ergebnis(fehler, null, null);

        return _dienst.LadeOrtSpeichern(new LadeOrt
        {
            Id = id,
            Bezeichnung = Bezeichnung,
            Adresse = Adresse,
            Plz = Plz,
            Ort = Ort,
            Latitude = lat is null ? null : (double)lat,
            Longitude = lon is null ? null : (double)lon,
            Betreiber = Betreiber,
            TarifInfo = TarifInfo,
            OrtTyp = OrtTyp?.Wert ?? Core.Modelle.OrtTyp.Sonstig
        });
    }

    protected override Ergebnis LoeschenIntern(int id) => _dienst.LadeOrtLoeschen(id);
}
