/*
 * Holds one charge. Vehicle key, date and energy always have a value, while type, location, times,
 * prices, odometer, battery levels, notes and import id may stay null.
 */
namespace RenveDex.Core.Modelle;

/// <summary>
/// Ein Ladevorgang eines Fahrzeugs.
/// </summary>
public class LadeVorgang
{
    public int Id { get; set; }
    public int FahrzeugId { get; set; }
    public Fahrzeug? Fahrzeug { get; set; }
    /// <summary>
    /// Because the type and location keys are nullable, a charge can lack both; the statistics test
    /// counts such charges under a null name.
    /// </summary>
    public int? LadeTypId { get; set; }
    public LadeTyp? LadeTyp { get; set; }
    public int? LadeOrtId { get; set; }
    public LadeOrt? LadeOrt { get; set; }
    public DateOnly Datum { get; set; }
    public TimeOnly? Startzeit { get; set; }
    public TimeOnly? Endzeit { get; set; }
    public decimal EnergieKwh { get; set; }
    public decimal? DurchschnittspreisKwh { get; set; }
    public decimal? Gesamtkosten { get; set; }
    public int? KmStand { get; set; }
    public int? KmGefahren { get; set; }
    public int? AkkuSocStart { get; set; }
    public int? AkkuSocEnde { get; set; }
    public string? Notizen { get; set; }
    public decimal? KraftstoffpreisEurL { get; set; }
    /// <summary>Id der Ladung in der importierten Datei; verhindert doppelten Import.</summary>
    public int? ImportWebId { get; set; }
}
