namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Einstellungen: Ladeverlust, Referenzverbrauch (l/100 km) und Kraftstoffpreis für den Vergleich mit einem Verbrenner,
/// Sprache und Effekte.
/// </summary>
public sealed record Einstellungen
{
    /// <summary>
    /// Share lost while charging; NettoFaktor is 1 − this, so the default 0.068 gives 0.932: 10 kWh
    /// delivered count as 9.32 kWh.
    /// </summary>
    public decimal Ladeverlust { get; init; } = 0.068m;

    public decimal RefVerbrauchLPro100Km { get; init; } = 7.0m;

    public decimal RefKraftstoffpreisEurL { get; init; } = 2.10m;

    public string Sprache { get; init; } = "de";

    public bool Effekte { get; init; } = true;

    public static Einstellungen Standard { get; } = new();

    /// <summary>Anteil der abgegebenen Energie, die tatsächlich in der Batterie ankommt (= 1 − Ladeverlust).</summary>
    public decimal NettoFaktor => 1.0m - Ladeverlust;
}
