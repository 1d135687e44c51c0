namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Kennzeichen-Formatregel: Leerzeichen/Bindestriche entfernt, Großschreibung (Invariant Culture).
/// </summary>
public static class KennzeichenRegel
{
    /// <summary>Normalisiertes Kennzeichen: Leerzeichen/Bindestriche entfernt, Großschreibung.</summary>
    public static string Normalisiert(string? kennzeichen)
        => new string((kennzeichen ?? "")
            .Where(c => !char.IsWhiteSpace(c) && c != '-')
            .ToArray())
            .ToUpperInvariant();

    /// <summary>Vergleich nach der Formatregel.</summary>
    public static bool Gleich(string? a, string? b) => Normalisiert(a) == Normalisiert(b);
}
