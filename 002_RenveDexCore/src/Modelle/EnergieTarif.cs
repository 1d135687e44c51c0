namespace RenveDex.Core.Modelle;

/// <summary>
/// Strompreis eines Ladeorts für einen Zeitraum.
/// </summary>
public class EnergieTarif
{
    public int Id { get; set; }
    public int LadeOrtId { get; set; }
    public LadeOrt? LadeOrt { get; set; }
    public DateOnly GueltigAb { get; set; }
    /// <summary>Letzter gültiger Tag; ohne Wert unbefristet.</summary>
    public DateOnly? GueltigBis { get; set; }
    public decimal PreisKwh { get; set; }
    public string? Beschreibung { get; set; }

    /// <summary>Gilt von GueltigAb bis einschließlich GueltigBis.</summary>
    public bool GiltAm(DateOnly datum) => datum >= GueltigAb && (GueltigBis is null || datum <= GueltigBis);
}
