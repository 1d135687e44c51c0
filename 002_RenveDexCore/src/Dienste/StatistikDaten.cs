using RenveDex.Core.Fachlogik;

namespace RenveDex.Core.Dienste;

/// <summary>Kennzahlen eines Kalendermonats (1..12).</summary>
public sealed record MonatsKennzahlen(int Monat, Kennzahlen Werte);

/// <summary>Kennzahlen eines Kalenderjahrs.</summary>
public sealed record JahresKennzahlen(int Jahr, Kennzahlen Werte);

/// <summary>
/// Eine Verteilungs-Zeile (Ladearten, Ladeorte): Anzahl, abgegebene kWh, Kosten ohne Gebuehr.
/// </summary>
public sealed record Verteilung(string Name, int Anzahl, decimal Kwh, decimal Kosten);

/// <summary>Eine Zeile des Flotten-Vergleichs: ein Fahrzeug und seine Kennzahlen im gewaehlten Ausschnitt.</summary>
public sealed record FlottenZeile(
    int FahrzeugId,
    string Kennzeichen,
    string Bezeichnung,
    decimal? AkkuKwh,
    int KmAktuell,
    Kennzahlen Werte);

/// <summary>
/// Alle Auswertungen der Seite Statistik, fertig berechnet.
/// </summary>
public sealed record StatistikDaten(
    IReadOnlyList<int> VerfuegbareJahre,
    int Jahr,
    Kennzahlen Gesamt,
    IReadOnlyList<MonatsKennzahlen> Monate,
    IReadOnlyList<JahresKennzahlen> Jahre,
    IReadOnlyList<Verteilung> LadeTypen,
    IReadOnlyList<Verteilung> LadeOrte,
    IReadOnlyList<FlottenZeile> Flotte,
    VerbrennerVergleich Vergleich)
{
    /// <summary>Summe aller gelisteten Monats-Kennzahlen (normalerweise gleich Gesamt).</summary>
    public Kennzahlen JahrSumme =>
        Monate.Aggregate(Kennzahlen.Leer, (s, m) => s + m.Werte);

    /// <summary>Summe der Flotten-Kennzahlen im gewaehlten Ausschnitt.</summary>
    public Kennzahlen FlotteSumme =>
        Flotte.Aggregate(Kennzahlen.Leer, (s, f) => s + f.Werte);
}
