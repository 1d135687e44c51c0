namespace RenveDex.Core.Modelle;

/// <summary>
/// Art der Ladestelle (Wallbox, AC, DC ...).
/// </summary>
public class LadeTyp
{
    public int Id { get; set; }
    public string Kuerzel { get; set; } = "";
    public string Bezeichnung { get; set; } = "";
    public decimal? MaxLeistungKw { get; set; }
    public Stromtyp Stromtyp { get; set; }
}
