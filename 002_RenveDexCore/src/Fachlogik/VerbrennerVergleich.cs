namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Benzin-Parallelrechnung: Wieviel Diesel oder Super hätte dieselbe
/// Strecke gekostet?
///
/// Der Vergleich nutzt je Ladung den Tagespreis des Kraftstoffs, wenn
/// vorhanden, sonst den konfigurierten Referenzpreis.
/// </summary>
public sealed record VerbrennerVergleich(
    decimal VerbrennerLiter,
    decimal VerbrennerKostenGesamt,
    decimal VerbrennerKostenPro100Km,
    decimal EAutoVerbrauchKwhPro100Km,
    decimal EAutoKostenPro100Km,
    decimal ErsparnisGesamt,
    decimal ErsparnisPro100Km,
    decimal ErsparnisProKwh)
{
    /// <summary>
    /// Durchschnittspreis des Kraftstoffs über alle Ladungen mit km im
    /// Zeitraum: Kosten geteilt durch Liter. Ohne gefahrene Kilometer: null.
    /// </summary>
    public decimal? KraftstoffpreisSchnitt { get; init; }

    /// <summary>Welcher Verbrauch wurde der Rechnung zugrunde gelegt.
    /// Das Fahrzeugprofil, wenn gesetzt — sonst der Referenzwert.</summary>
    public decimal VergleichVerbrauch { get; init; }

    /// <summary>Wie viele Ladungen tatsächlich einen Tagespreis hatten.</summary>
    public int LadungenMitTagespreis { get; init; }
    /// <summary>
    /// Charges with more than 0 km; only these feed litres and fuel costs.
    /// </summary>
    public int LadungenMitKm { get; init; }

    /// <summary>
    /// Die Rechnung über alle Ladungen im Zeitraum: Liter und Kraftstoffkosten
    /// zählen nur über Ladungen mit km, Energie und Stromkosten über alle
    /// Ladungen.
    /// </summary>
    public static VerbrennerVergleich Berechnen(
        IEnumerable<Modelle.LadeVorgang> ladungen,
        decimal? fahrzeugVerbrauch,
        Einstellungen e)
    {
        var liste = ladungen.ToList();
        var k = Kennzahlen.Aus(liste);
        decimal verbrauch = fahrzeugVerbrauch ?? e.RefVerbrauchLPro100Km;

        decimal liter = 0, literKosten = 0;
        int mitTagespreis = 0, mitKm = 0;
        foreach (var l in liste)
        {
            // Skips null, zero and negative km, so such charges add no litres but still count in k
            // for energy and cost.
            if (l.KmGefahren is not > 0) continue;
            decimal litersHier = l.KmGefahren.Value / 100m * verbrauch;
            liter += litersHier;
            // For each charge the daily price wins; without one the reference price fills in.
            literKosten += litersHier * (l.KraftstoffpreisEurL ?? e.RefKraftstoffpreisEurL);
            mitKm++;
            if (l.KraftstoffpreisEurL is not null) mitTagespreis++;
        }

        decimal kmG = k.Km;
        decimal vergleichLiter = Runden.Kfm(liter, 1);
        decimal vergleichKosten = Runden.Kfm(literKosten, 2);
        // Uses the already rounded total. Example: 300 km at 6 l/100 km gives 18 l; at 1.80 €/l
        // that is 32.40 €, so 10.80 € per 100 km.
        decimal vergleichPro100 = kmG > 0 ? Runden.Kfm(vergleichKosten / kmG * 100m, 2) : 0;
        decimal eautoPro100 = kmG > 0 ? Runden.Kfm(k.Kwh * e.NettoFaktor / kmG * 100m, 1) : 0;
        decimal eautoKostenPro100 = kmG > 0 ? Runden.Kfm(k.Kosten / kmG * 100m, 2) : 0;
        // Negative when the electricity cost more than the fuel would have.
        decimal ersparnis = Runden.Kfm(vergleichKosten - k.Kosten, 2);

        return new VerbrennerVergleich(
            vergleichLiter,
            vergleichKosten,
            vergleichPro100,
            eautoPro100,
            eautoKostenPro100,
            ersparnis,
            Runden.Kfm(vergleichPro100 - eautoKostenPro100, 2),
            k.Kwh > 0 ? Runden.Kfm(ersparnis / k.Kwh, 2) : 0)
        {
            KraftstoffpreisSchnitt = liter > 0 ? Runden.Kfm(literKosten / liter, 3) : null,
            VergleichVerbrauch = verbrauch,
            LadungenMitTagespreis = mitTagespreis,
            LadungenMitKm = mitKm,
        };
    }

    /// <summary>
    /// Uses only the reference consumption and reference price; the init properties stay at their
    /// defaults.
    /// </summary>
    public static VerbrennerVergleich Berechnen(Kennzahlen k, Einstellungen e)
    {
        decimal km = k.Km;
        // Litres are rounded to one decimal before pricing, unlike the other overload, which
        // prices unrounded litres.
        decimal liter = km > 0 ? Runden.Kfm(km / 100m * e.RefVerbrauchLPro100Km, 1) : 0;
        decimal verbrennerKostenGesamt = Runden.Kfm(liter * e.RefKraftstoffpreisEurL, 2);
        decimal verbrennerPro100 = km > 0 ? Runden.Kfm(verbrennerKostenGesamt / km * 100m, 2) : 0;

        decimal eautoPro100 = km > 0 ? Runden.Kfm(k.Kwh * e.NettoFaktor / km * 100m, 1) : 0;
        decimal eautoKostenPro100 = km > 0 ? Runden.Kfm(k.Kosten / km * 100m, 2) : 0;

        decimal ersparnis = Runden.Kfm(verbrennerKostenGesamt - k.Kosten, 2);

        return new VerbrennerVergleich(
            liter,
            verbrennerKostenGesamt,
            verbrennerPro100,
            eautoPro100,
            eautoKostenPro100,
            ersparnis,
            Runden.Kfm(verbrennerPro100 - eautoKostenPro100, 2),
            k.Kwh > 0 ? Runden.Kfm(ersparnis / k.Kwh, 2) : 0);
    }
}
