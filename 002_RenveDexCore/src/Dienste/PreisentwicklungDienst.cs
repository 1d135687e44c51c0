using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

// Preisentwicklung laden und berechnen.
// Der Dienst liest nur Daten und rechnet sie zu Punkten. Er bekommt eine
// Kontextfabrik, die je Anfrage einen eigenen Kontext liefert.
//
// Monat und Jahr sind Zeitabschnitte und legen fest, welche Ladungen in einen
// Punkt fallen. Ladung und Gleitend sind auf die Ladung bezogen.
public sealed class PreisentwicklungDienst
{
    // Ladungen mit weniger km fallen in der Ladung-Ansicht heraus und werden
    // als ausgelassen gezählt.
    public const int MinKmJeLadung = 20;

    // Wie weit die Gleitend-Ansicht zurückschaut.
    public const int GleitendKm = 1000;

    private readonly Func<ChargeLogDbContext> _kontext;

    public PreisentwicklungDienst(Func<ChargeLogDbContext> kontext) => _kontext = kontext;

    // Lädt einen Verlauf: die Preise aller Ladungen des Fahrzeugs, eingeordnet nach
    // der gewählten Ansicht. Der Vergleichsverbrauch kommt aus dem Fahrzeug, sonst
    // aus den Einstellungen.
    public Preisentwicklung Laden(
        int fahrzeugId,
        PreisAnsicht ansicht,
        Einstellungen e)
    {
        // A new context is created for each call and disposed on return. AsNoTracking is used
        // because the data is only read.
        using var db = _kontext();

        var fahrzeug = db.Fahrzeuge.AsNoTracking().FirstOrDefault(f => f.Id == fahrzeugId);
        var ladungen = db.LadeVorgaenge.AsNoTracking().Include(l => l.LadeTyp)
            .Where(l => l.FahrzeugId == fahrzeugId).ToList()
            .OrderBy(l => l.Datum).ThenBy(l => l.Id).ToList();

        // Both an unknown vehicle id and a vehicle without its own value fall back to the
        // settings.
        var vergleich = fahrzeug?.VergleichVerbrauchLPro100Km ?? e.RefVerbrauchLPro100Km;
        return Berechnen(ladungen, ansicht, vergleich, e);
    }

    // Das Herzstück: aus Ladungen Punkte bilden. Reine Rechnung ohne Kontext.
    public static Preisentwicklung Berechnen(
        IReadOnlyList<LadeVorgang> ladungen,
        PreisAnsicht ansicht,
        decimal verbrauch,
        Einstellungen e)
    {
        // Berechnen sorts again, so callers may pass charges in any order. The first and last
        // period and the backward window rely on this order.
        var sortiert = ladungen.OrderBy(l => l.Datum).ThenBy(l => l.Id).ToList();
        if (sortiert.Count == 0)
            return new Preisentwicklung(ansicht, Array.Empty<PreisPunkt>(), 0, verbrauch);

        switch (ansicht)
        {
            case PreisAnsicht.Monat:
            {
                var punkte = new List<PreisPunkt>();
                // Every month from the first to the last charge gets a point. A month without
                // charges still gets one, with null prices and zero counts.
                var erster = new DateOnly(sortiert[0].Datum.Year, sortiert[0].Datum.Month, 1);
                var letzter = new DateOnly(sortiert[^1].Datum.Year, sortiert[^1].Datum.Month, 1);
                for (var m = erster; m <= letzter; m = m.AddMonths(1))
                {
                    // This is the last day of month m. AddMonths handles months of 28 to 31 days.
                    var bis = m.AddMonths(1).AddDays(-1);
                    var l = sortiert.Where(x => x.Datum >= m && x.Datum <= bis).ToList();
                    punkte.Add(Punkt(m, bis, l, verbrauch, e));
                }
                return new Preisentwicklung(ansicht, punkte, 0, verbrauch);
            }

            case PreisAnsicht.Jahr:
            {
                var punkte = new List<PreisPunkt>();
                for (var j = sortiert[0].Datum.Year; j <= sortiert[^1].Datum.Year; j++)
                {
                    var von = new DateOnly(j, 1, 1);
                    var bis = new DateOnly(j, 12, 31);
                    punkte.Add(Punkt(von, bis, sortiert.Where(x => x.Datum.Year == j).ToList(), verbrauch, e));
                }
                return new Preisentwicklung(ansicht, punkte, 0, verbrauch);
            }

            case PreisAnsicht.Ladung:
            {
                // Null km counts as zero, so charges without km end up among the skipped ones.
                var mitKm = sortiert.Where(l => (l.KmGefahren ?? 0) >= MinKmJeLadung).ToList();
                var punkte = mitKm.Select(l => Punkt(l.Datum, l.Datum, new[] { l }, verbrauch, e)
                    with { TypKuerzel = l.LadeTyp?.Kuerzel }).ToList();
                return new Preisentwicklung(ansicht, punkte, sortiert.Count - mitKm.Count, verbrauch);
            }

            default: // Gleitend
            {
                // Je Ladung mit km ein Punkt aus den letzten GleitendKm km.
                var punkte = new List<PreisPunkt>();
                for (int i = 0; i < sortiert.Count; i++)
                {
                    // Only a charge with km can end a window. Charges without km inside the window
                    // still add their cost but no km.
                    if ((sortiert[i].KmGefahren ?? 0) <= 0) continue;
                    // Vom Punkt zurück, bis 1000 km beisammen sind; die älteste Ladung
                    // wird ganz beigezogen.
                    var fenster = new List<LadeVorgang>();
                    decimal summe = 0;
                    // Example: going back over 400, 300 and 500 km gives 1200 km. The loop stops
                    // once 1000 is reached, so a window can exceed it.
                    for (int k = i; k >= 0 && summe < GleitendKm; k--)
                    {
                        fenster.Add(sortiert[k]);
                        summe += sortiert[k].KmGefahren ?? 0;
                    }
                    // Charges before the first 1000 km have been collected yield no point.
                    if (summe < GleitendKm) continue; // noch nicht genug beisammen
                    // The window was filled backwards, so its last entry is the oldest charge and
                    // supplies Von.
                    punkte.Add(Punkt(fenster[^1].Datum, sortiert[i].Datum, fenster, verbrauch, e));
                }
                return new Preisentwicklung(ansicht, punkte, 0, verbrauch);
            }
        }
    }

    // Ein Punkt aus den Ladungen eines Zeitabschnitts. Ladungen ohne km fließen in
    // Gesamtkosten und EnergieKwh, nicht in die Verbrennerkosten.
    // Der Kraftstoffpreis wird km-gewichtet gemittelt.
    private static PreisPunkt Punkt(
        DateOnly von, DateOnly bis,
        IReadOnlyList<LadeVorgang> l, decimal verbrauch, Einstellungen e)
    {
        int km = l.Sum(x => x.KmGefahren ?? 0);
        decimal gesamtkosten = l.Sum(x => x.Gesamtkosten ?? 0m);
        decimal energieKwh = l.Sum(x => x.EnergieKwh);

        // Je Ladung die km mit dem Vergleichsverbrauch in Liter wandeln und mit
        // ihrem Kraftstoffpreis bewerten.
        decimal energieAntrieb = 0, kostenAntrieb = 0;
        foreach (var x in l)
        {
            int kmX = x.KmGefahren ?? 0;
            if (kmX <= 0)
                continue;
            // Example: 250 km at 6.5 L/100 km are 16.25 L. At 1.80 €/L that is 29.25 €.
            decimal antriebX = (decimal)kmX / 100m * verbrauch;
            energieAntrieb += antriebX;
            kostenAntrieb += antriebX * (x.KraftstoffpreisEurL ?? e.RefKraftstoffpreisEurL);
        }

        // The e-car cost includes charges without km, while the combustion cost counts only
        // charges with km. Zero km or zero energy gives null. Example: 30 € over 500 km gives 6.00
        // per 100 km.
        return new PreisPunkt(
            Von: von,
            Bis: bis,
            EAutoPro100Km: km <= 0 ? null : Runden.Kfm(gesamtkosten / km * 100m, 2),
            VerbrennerPro100Km: km <= 0 ? null : Runden.Kfm(kostenAntrieb / km * 100m, 2),
            StrompreisKwh: energieKwh <= 0 ? null : Runden.Kfm(gesamtkosten / energieKwh, 3),
            KraftstoffpreisL: energieAntrieb <= 0 ? null : Runden.Kfm(kostenAntrieb / energieAntrieb, 3),
            Ladungen: l.Count,
            LadungenMitTagespreis: l.Count(x => x.KraftstoffpreisEurL != null && (x.KmGefahren ?? 0) > 0),
            Km: km);
    }
}
