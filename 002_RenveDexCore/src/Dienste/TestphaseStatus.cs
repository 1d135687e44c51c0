using RenveDex.Core.Fachlogik;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Testphasen-Status je Datenbank (Kapitel 4.2 und 7): Anzahl erfasster
/// Lade-Ereignisse plus Lizenzstatus. Die Entscheidungen werden aus der
/// reinen <see cref="Testphase"/>-Logik abgeleitet.
/// </summary>
public sealed record TestphaseStatus(int AnzahlLadungen, bool Lizenziert)
{
    /// <summary>
    /// Ob das Anlegen einer Ladung erlaubt ist.
    /// </summary>
    public bool ErfassenErlaubt => Testphase.ErfassenErlaubt(AnzahlLadungen, Lizenziert);

    /// <summary>
    /// Verbleibende Ladungen bis zum Limit.
    /// </summary>
    public int Rest => Testphase.Restanzahl(AnzahlLadungen);
}
