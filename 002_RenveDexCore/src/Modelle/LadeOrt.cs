/*
 * Holds one charging location: a required name, optional address parts, coordinates and operator
 * details, its kind, and its tariffs in a list that starts empty rather than null.
 */
namespace RenveDex.Core.Modelle;

/// <summary>
/// Ort, an dem geladen wird, mit seinen Tarifen.
/// </summary>
public class LadeOrt
{
    public int Id { get; set; }
    public string Bezeichnung { get; set; } = "";
    public string? Adresse { get; set; }
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    public string? Betreiber { get; set; }
    public string? TarifInfo { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public OrtTyp OrtTyp { get; set; }

    public List<EnergieTarif> Tarife { get; set; } = [];
}
