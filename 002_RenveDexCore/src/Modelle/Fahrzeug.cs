namespace RenveDex.Core.Modelle;

/// <summary>
/// Ein Elektrofahrzeug mit seinen Ladevorgängen.
/// </summary>
public class Fahrzeug
{
    public int Id { get; set; }
    public string Kennzeichen { get; set; } = "";
    public string Marke { get; set; } = "";
    public string Modell { get; set; } = "";
    public int? Baujahr { get; set; }
    public decimal? AkkuKapazitaetKwh { get; set; }
    /// <summary>Verbrauch eines vergleichbaren Verbrenners in l/100 km; ohne Wert gilt die Einstellung.</summary>
    public decimal? VergleichVerbrauchLPro100Km { get; set; }
    public int Erstkilometerstand { get; set; }
    public string? Farbe { get; set; }
    public string? Vin { get; set; }
    public bool Aktiv { get; set; } = true;

    /// <summary>Kennzeichen mit Marke und Modell; wird nicht gespeichert.</summary>
    public string Anzeigename => $"{Kennzeichen} – {Marke} {Modell}";

    public List<LadeVorgang> LadeVorgaenge { get; set; } = [];
}
