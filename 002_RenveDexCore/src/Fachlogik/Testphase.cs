namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Zeitlich unbegrenzte Testphase bis zu 20 Ladungen: weitere Ladungen sind bis zur Freischaltung nicht erfassbar.
/// </summary>
public static class Testphase
{
    /// <summary>Obergrenze der kostenlos erfassbaren Ladungen.</summary>
    public const int MaxLadungen = 20;

    /// <summary>Neue Ladung erfassbar: lizenziert oder noch unter der Obergrenze.</summary>
    public static bool ErfassenErlaubt(int anzahlLadungen, bool lizenziert) => lizenziert || anzahlLadungen < MaxLadungen;

    /// <summary>Verbleibende kostenlose Ladungen (nie negativ).</summary>
    public static int Restanzahl(int anzahlLadungen) => Math.Max(0, MaxLadungen - anzahlLadungen);
}
