using RenveDex.Core.Modelle;

namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Kennzahlen eines Ladezeitraums (Woche, Monat, Jahr ...).
/// Nicht gespeichert: wird aus den Ladungen abgeleitet.
/// </summary>
public sealed record Kennzahlen(decimal Kwh, decimal Kosten, int Km, int Ladungen)
{
    public static Kennzahlen Aus(IEnumerable<LadeVorgang> ladungen)
    {
        // Materialised once, because the sums and the count would otherwise enumerate the source
        // five times.
        var liste = ladungen as IReadOnlyCollection<LadeVorgang> ?? ladungen.ToList();
        // Missing costs or km add 0 but the charge still counts, so KmProLadung also spreads km
        // over charges without km.
        return new Kennzahlen(liste.Sum(l => l.EnergieKwh), liste.Sum(l => l.Gesamtkosten ?? 0m),
            liste.Sum(l => l.KmGefahren ?? 0), liste.Count);
    }

    /// <summary>Netto-Verbrauch kWh/100 km; null ohne km (die Netto-kWh ergeben sich aus Kwh × nettoFaktor).</summary>
    public decimal? VerbrauchNettoKwhPro100Km(decimal nettoFaktor)
        => Km > 0 ? Kwh * nettoFaktor / Km * 100 : null;

    /// <summary>Preis je kWh aus Gesamtkosten ÷ kWh; null ohne Energie.</summary>
    public decimal? PreisProKwh => Kwh > 0 ? Kosten / Kwh : null;

    /// <summary>Euro je 100 km; null ohne km.</summary>
    public decimal? KostenPro100Km => Km > 0 ? Kosten / Km * 100 : null;

    /// <summary>Kaufmännisch gerundete km je Ladung – Ganzzahl; null ohne Ladungen.</summary>
    public int? KmProLadung => Ladungen > 0 ? (int)Runden.Kfm(Km / (decimal)Ladungen, 0) : null;

    public static Kennzahlen Leer { get; } = new(0, 0, 0, 0);

    /// <summary>
    /// Leer is the neutral element, so periods can be summed starting from it.
    /// </summary>
    public static Kennzahlen operator +(Kennzahlen a, Kennzahlen b)
        => new(a.Kwh + b.Kwh, a.Kosten + b.Kosten, a.Km + b.Km, a.Ladungen + b.Ladungen);
}
