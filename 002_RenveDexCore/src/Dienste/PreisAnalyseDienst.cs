/*
 * Declares four time-span options, Monat, Quartal, Jahr and Gesamt.
 */
using RenveDex.Core.Modelle;

namespace RenveDex.Core.Dienste;

public enum Zeitraum
{
    Monat,
    Quartal,
    Jahr,
    Gesamt
}
