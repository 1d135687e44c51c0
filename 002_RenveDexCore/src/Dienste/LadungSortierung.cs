using RenveDex.Core.Modelle;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Sortierung der Ladungsliste.
/// </summary>
public enum LadungSortierung
{
    /// <summary>
    /// Only date sorting offers both directions, while kWh and cost sort descending.
    /// </summary>
    DatumAbsteigend,
    DatumAufsteigend,
    KwhAbsteigend,
    KostenAbsteigend,
}
