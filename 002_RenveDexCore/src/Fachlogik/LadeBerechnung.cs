using RenveDex.Core.Modelle;

namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Pure Berechnungen und Regeln rund um eine Ladung – Vorgänger-/Nachfolgerstand, Kosten, Kilometer,
/// Tarif im Gültigkeitszeitraum. Alle Funktionen sind statisch und frei von Zugriffs-/UI-Logik,
/// die Aufrufer übergeben den Datenbestand.
/// </summary>
public static class LadeBerechnung
{
    // Gesamtkosten: erfasst hat Vorrang, sonst kWh × Preis, sonst unbekannt
    public static decimal? AutoGesamtkosten(decimal? kosten, decimal? kwh, decimal? preisKwh)
    {
        // A recorded cost is returned unchanged, even 0, and is never checked against kWh × price.
        if (kosten is not null) return kosten;
        // If either value is missing the cost stays unknown (null), not 0.
        if (kwh is null || preisKwh is null) return null;
        // Four decimals, rounded half away from zero: 12.345 kWh × 0.39 €/kWh = 4.81455 → 4.8146;
        // Format.Euro shows two decimals only on display.
        return Runden.Kfm(kwh.Value * preisKwh.Value, 4);
    }

    /// <summary>Kilometerstand der zeitlich vorherigen Ladung des Fahrzeugs (null wenn keine) – für die Validierung.</summary>
    public static int? VorgaengerKmStand(IEnumerable<LadeVorgang> ladungenDesFahrzeugs, DateOnly datum, int eigeneId)
        => ladungenDesFahrzeugs
            .Where(l => l.KmStand is not null && l.Id != eigeneId)
            .Where(l => l.Datum < datum || (l.Datum == datum && (eigeneId == 0 || l.Id < eigeneId)))
            .OrderByDescending(l => l.Datum).ThenByDescending(l => l.Id)
            .Select(l => l.KmStand).FirstOrDefault();

    // Kilometerstand der darauf folgenden Ladung (null wenn keine / keiner erfasst) – um einen
    // eingeschobenen Stand gegen die späteren Ladungen zu prüfen.
    public static int? NachfolgerKmStand(IEnumerable<LadeVorgang> ladungenDesFahrzeugs, DateOnly datum, int eigeneId)
        => ladungenDesFahrzeugs
            .Where(l => l.KmStand is not null && l.Id != eigeneId)
            .Where(l => l.Datum > datum || (l.Datum == datum && eigeneId != 0 && l.Id > eigeneId))
            .OrderBy(l => l.Datum).ThenBy(l => l.Id)
            .Select(l => l.KmStand).FirstOrDefault();

    // Gefahrene Kilometer: erfasst hat Vorrang, sonst aus der Stand-Differenz; ohne brauchbare Differenz unbekannt
    public static int? AutoKmGefahren(int? kmGefahren, int? kmStand, int? vorgaengerKmStand)
        => kmGefahren ?? (kmStand is > 0 && vorgaengerKmStand is > 0 && kmStand > vorgaengerKmStand
            ? kmStand - vorgaengerKmStand : null);

    // Kilometerstand kann nicht sinken; fehlt einer der Stände, gilt er als plausibel
    public static bool KmStandPlausibel(int? kmStand, int? vorgaengerKmStand)
        => kmStand is null || vorgaengerKmStand is null || kmStand >= vorgaengerKmStand;

    // Positive kWh sind Pflicht: fehlend oder 0 ist ungültig
    public static bool EnergieGueltig(decimal? kwh) => kwh is > 0;

    /// <summary>
    /// Aktuellster Kilometerstand eines Fahrzeugs (<paramref name="ladungenDesFahrzeugs"/> des Fahrzeugs) – letzter erfasster,
    /// sonst der Erstkilometerstand.
    /// </summary>
    public static int AktuellerKmStand(Fahrzeug fahrzeug, IEnumerable<LadeVorgang> ladungenDesFahrzeugs)
        => ladungenDesFahrzeugs
               .Where(l => l.KmStand is not null)
               .OrderByDescending(l => l.Datum).ThenByDescending(l => l.Id)
               .Select(l => l.KmStand).FirstOrDefault()
           ?? fahrzeug.Erstkilometerstand;

    /// <summary>Abweichung aktuell gegen alt in Prozent, kaufmännisch gerundet; null ohne Vergleichswert.</summary>
    public static int? TrendProzent(decimal neu, decimal alt)
        => alt > 0 ? (int)Runden.Kfm((neu - alt) / alt * 100, 0) : null;

    // Ladeort zur Bezeichnung finden (Groß-/Kleinschreibung und Rand-Leerzeichen ignoriert);
    // null, wenn es keinen passenden Ladeort gibt.
    public static LadeOrt? FindeLadeOrt(IEnumerable<LadeOrt> orte, string bezeichnung)
    {
        // The search text and each stored name are trimmed, so " Home " matches "home". Neither
        // bezeichnung nor a stored Bezeichnung may be null, or this throws.
        var suche = bezeichnung.Trim();
        // The comparison follows the current culture, so matches can differ between languages; if
        // several names match, the first in sequence order wins.
        return orte.FirstOrDefault(o => string.Equals(o.Bezeichnung.Trim(), suche,
            StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>Der zum Datum gültige Tarif (bei mehreren der mit dem spätesten Beginn).</summary>
    public static EnergieTarif? TarifAm(IEnumerable<EnergieTarif> tarife, DateOnly datum)
        => tarife.Where(t => t.GiltAm(datum)).OrderByDescending(t => t.GueltigAb).FirstOrDefault();
}
