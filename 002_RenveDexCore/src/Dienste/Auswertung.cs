/*
 * Builds inclusive date ranges for reporting periods ending today, plus records for a monthly kWh
 * value and a per-vehicle summary card.
 */
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

public sealed record ZeitraumGrenzen(DateOnly Von, DateOnly Bis)
{
    public bool Enthaelt(DateOnly d) => d >= Von && d <= Bis;

    /// <summary>
    /// Quartal counts back three months from today rather than using a calendar quarter; any other
    /// period starts at DateOnly.MinValue.
    /// </summary>
    public static ZeitraumGrenzen Fuer(Zeitraum z, DateOnly heute) => z switch
    {
        Zeitraum.Monat => new(new DateOnly(heute.Year, heute.Month, 1), heute),
        Zeitraum.Quartal => new(heute.AddMonths(-3), heute),
        Zeitraum.Jahr => new(new DateOnly(heute.Year, 1, 1), heute),
        _ => new(DateOnly.MinValue, heute),
    };

    public static ZeitraumGrenzen Vormonat(DateOnly heute)
    {
        var ersterDieses = new DateOnly(heute.Year, heute.Month, 1);
        // Ends the day before this month's first, so the last day is always correct whatever the
        // month's length.
        return new(ersterDieses.AddMonths(-1), ersterDieses.AddDays(-1));
    }
}

public sealed record MonatsWert(int Monat, decimal Kwh);

public sealed record FahrzeugKarte(
    int Id, string Kennzeichen, string Bezeichnung, bool Aktiv,
    decimal? AkkuKwh, int KmAktuell, int? LetzterSoc, DateOnly? LetzteLadung);
