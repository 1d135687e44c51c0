/*
 * Builds all figures for the statistics window from one database context, which is disposed when
 * Laden returns. All charging records, with their type and location, are loaded untracked into
 * memory once and grouped by vehicle. Every figure is then computed in memory with LINQ and
 * returned as one StatistikDaten.
 */
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

/// <summary>Liest alle Kennzahlen fuer das Statistik-Fenster in einem Lauf aus der Datenbank.</summary>
public sealed class StatistikDienst
{
    /// <summary>
    /// Called once per Laden call, so each call works on its own context.
    /// </summary>
    private readonly Func<Daten.ChargeLogDbContext> kontextFabrik;

    /// <summary>Wie viele Ladeorte in der Statistik zu sehen sind.</summary>
    public const int AnzahlTopOrte = 10;

    /// <summary>Erzeugt den Dienst mit einer Kontext-Fabrik.</summary>
    public StatistikDienst(Func<Daten.ChargeLogDbContext> kontext)
    {
        kontextFabrik = kontext;
    }

    /// <summary>
    /// Laedt alle Kennzahlen einmal. Enthalten sind: Jahre, Gesamtwerte des gewaehlten
    /// Fahrzeugs, je Monat des gewaehlten Jahres, je Datenjahr, Ladetypen und Ladeorte
    /// des gewaehlten Fahrzeugs, die Flottenuebersicht sowie der Verbrenner‑Vergleich.
    /// </summary>
    public StatistikDaten Laden(int fahrzeugId, int jahr, int aktuellesJahr,
        Fachlogik.Einstellungen einstellungen)
    {
        using var db = kontextFabrik();
        var fahrzeuge = db.Fahrzeuge.AsNoTracking().OrderBy(f => f.Kennzeichen).ToList();
        var alle = db.LadeVorgaenge.AsNoTracking()
            .Include(l => l.LadeTyp).Include(l => l.LadeOrt).ToList();
        // The lookup lets every vehicle reuse the single load, and an unknown id yields an empty
        // sequence rather than an exception.
        var jeFahrzeug = alle.ToLookup(l => l.FahrzeugId);
        var eigene = jeFahrzeug[fahrzeugId].ToList();

        // The current year is appended so it is offered even without records. For example, data
        // from 2021 and 2023 with current year 2024 gives 2024, 2023, 2021.
        var jahre = eigene.Select(l => l.Datum.Year).Append(aktuellesJahr)
            .Distinct().OrderByDescending(j => j).ToList();

        // This always has twelve entries, and months without charges pass an empty sequence.
        var monate = Enumerable.Range(1, 12).Select(m => new MonatsKennzahlen(m,
            Fachlogik.Kennzahlen.Aus(eigene.Where(l => l.Datum.Year == jahr && l.Datum.Month == m)))).ToList();

        var jahre2 = eigene.GroupBy(l => l.Datum.Year).OrderBy(g => g.Key)
            .Select(g => new JahresKennzahlen(g.Key, Fachlogik.Kennzahlen.Aus(g))).ToList();

        // Records without a type fall into a null-key group, and missing costs count as 0.
        var typen = eigene.GroupBy(l => l.LadeTyp?.Kuerzel)
            .Select(g => new Verteilung(g.Key, g.Count(),
                g.Sum(l => l.EnergieKwh), g.Sum(l => l.Gesamtkosten ?? 0m)))
            .OrderByDescending(v => v.Anzahl).ThenByDescending(v => v.Kwh).ToList();

        // Only the ten most frequent locations are kept, with ties broken by energy.
        var orte = eigene.GroupBy(l => l.LadeOrt?.Bezeichnung)
            .Select(g => new Verteilung(g.Key, g.Count(),
                g.Sum(l => l.EnergieKwh), g.Sum(l => l.Gesamtkosten ?? 0m)))
            .OrderByDescending(v => v.Anzahl).ThenByDescending(v => v.Kwh).Take(AnzahlTopOrte).ToList();

        // Inactive vehicles are left out unless they are the chosen one.
        var flotte = fahrzeuge.Where(f => f.Aktiv || f.Id == fahrzeugId).Select(f =>
        {
            var vorgaenge = jeFahrzeug[f.Id].ToList();
            return new FlottenZeile(f.Id, f.Kennzeichen, $"{f.Marke} {f.Modell}",
                f.AkkuKapazitaetKwh, Fachlogik.LadeBerechnung.AktuellerKmStand(f, vorgaenge),
                Fachlogik.Kennzahlen.Aus(vorgaenge));
        }).ToList();

        var gesamt = Fachlogik.Kennzahlen.Aus(eigene);
        // This is null when the id matches no vehicle, so no comparison consumption is passed.
        var eigenes = fahrzeuge.FirstOrDefault(f => f.Id == fahrzeugId);
        var vergleich = Fachlogik.VerbrennerVergleich.Berechnen(eigene,
            eigenes?.VergleichVerbrauchLPro100Km, einstellungen);

        return new StatistikDaten(jahre, jahr, gesamt, monate, jahre2, typen, orte, flotte, vergleich);
    }
}
