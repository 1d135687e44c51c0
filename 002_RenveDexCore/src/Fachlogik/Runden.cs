namespace RenveDex.Core.Fachlogik;

/// <summary>Kaufmännisches Runden (Mittelwerte von null weg).</summary>
public static class Runden
{
    /// <summary>
    /// Half away from zero rather than the Math.Round default: 2.5 → 3 and −2.5 → −3.
    /// </summary>
    public static decimal Kfm(decimal wert, int stellen) => Math.Round(wert, stellen, MidpointRounding.AwayFromZero);
}
