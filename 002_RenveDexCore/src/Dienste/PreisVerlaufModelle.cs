using RenveDex.Core.Fachlogik;

namespace RenveDex.Core.Dienste;

// Die Preisreihe einer Ansicht. Der Dienst Preisentwicklung rechnet sie.
//
// Monat und Jahr sind Zeitabschnitte und legen fest, welche Ladungen in einen
// Punkt fallen. Ladung und Gleitend sind auf die Ladung bezogen.
public enum PreisAnsicht
{
    /// <summary>
    /// Calendar months without charges still get a point, with null prices and Ladungen 0.
    /// </summary>
    Monat,    // je Kalendermonat
    Jahr,     // je Kalenderjahr
    /// <summary>
    /// Null km counts as zero, so such charges are skipped. Their number goes into
    /// AusgelasseneLadungen.
    /// </summary>
    Ladung,   // je Ladung mit km-Stand (mindestens MinKmJeLadung km)
    /// <summary>
    /// There is no point until 1000 km are collected. The oldest charge counts in full, so a window
    /// can exceed 1000 km.
    /// </summary>
    Gleitend  // gleitender 1000-km-Schnitt
}

// Ein Punkt der Preisreihe: Kosten je 100 km für E-Auto und Verbrenner, Strompreis
// je kWh und gemittelter Kraftstoffpreis je Liter; null, wo keine km oder keine
// Energie vorliegen.
public sealed record PreisPunkt(
    DateOnly Von, DateOnly Bis,
    decimal? EAutoPro100Km, decimal? VerbrennerPro100Km,
    decimal? StrompreisKwh, decimal? KraftstoffpreisL,
    int Ladungen, int LadungenMitTagespreis, int Km,
    string TypKuerzel = null)
{
    // Ersparnis je 100 km: Verbrenner minus E-Auto.
    public decimal? ErsparnisPro100Km => EAutoPro100Km is { } e && VerbrennerPro100Km is { } v
        ? v - e : null;

    // Ein Punkt ohne einen einzigen Tagespreis.
    public bool NurStandardpreis => LadungenMitTagespreis == 0;

    // Ein Punkt mit mindestens einem bekannten Preis.
    public bool HatWerte => EAutoPro100Km is not null || VerbrennerPro100Km is not null
        || StrompreisKwh is not null || KraftstoffpreisL is not null;
}

// Ergebnis einer Berechnung: die Punkte einer Ansicht, die ausgelassenen Ladungen
// und der verwendete Vergleichsverbrauch.
public sealed record Preisentwicklung(
    PreisAnsicht Ansicht,
    IReadOnlyList<PreisPunkt> Punkte,
    int AusgelasseneLadungen,
    decimal VergleichVerbrauch);
