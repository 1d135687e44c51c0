using System.Globalization;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Eine fertig formatierte Kennzahlen-Zeile für die Tabellen (Monat/Jahr/Insgesamt).</summary>
/// <param name="Bezeichnung">"Monat" / "Jahr" / "Insgesamt".</param>
/// <param name="Ladungen">Anzahl Ladungen.</param>
/// <param name="Kwh">Geladene kWh.</param>
/// <param name="Kosten">Ladekosten.</param>
/// <param name="Km">Gefahrene Kilometer.</param>
/// <param name="Verbrauch">Verbrauch netto (kWh/100 km).</param>
/// <param name="EurPro100">Kosten je 100 km.</param>
/// <param name="EurProKwh">Preis je kWh.</param>
/// <param name="Summe">Hervorgehoben (Gesamt/Summenzeile)?</param>
public sealed record KennzahlZeile(string Bezeichnung, string Ladungen, string Kwh, string Kosten,
                                   string Km, string Verbrauch, string EurPro100, string EurProKwh, bool Summe)
{
    public static KennzahlZeile Aus(string bezeichnung, Kennzahlen k, decimal nettoFaktor, bool summe = false)
    {
        // Numbers are formatted with Texte.Kultur, not the thread's current culture.
        CultureInfo kultur = Texte.Kultur;
        // Only sum rows show figures when there are no charges; any other row with zero charges
        // keeps just its label and blanks every figure.
        if (k.Ladungen == 0 && !summe)
        {
            return new KennzahlZeile(bezeichnung, "", "", "", "", "", "", "", false);
        }
        // A figure that comes back null is shown as an en dash. Each ratio is rounded with
        // Runden.Kfm to the same number of decimals its format prints (1, 2 or 3).
        return new KennzahlZeile(
            bezeichnung,
            k.Ladungen.ToString(kultur),
            k.Kwh.ToString("N1", kultur),
            Format.Euro(k.Kosten, kultur),
            k.Km.ToString("N0", kultur),
            k.VerbrauchNettoKwhPro100Km(nettoFaktor) is { } v ? Runden.Kfm(v, 1).ToString("N1", kultur) : "–",
            k.KostenPro100Km is { } k100 ? Runden.Kfm(k100, 2).ToString("N2", kultur) : "–",
            k.PreisProKwh is { } pKwh ? Runden.Kfm(pKwh, 3).ToString("N3", kultur) : "–",
            summe);
    }
}

/// <summary>Eine Zeile der Flotten-Übersicht (je Fahrzeug; wird in XAML-Spalten aufgeteilt).</summary>
public sealed record FlottenZeileVm(string Kennzeichen, string Bezeichnung, string Akku,
                                    string KmStand, KennzahlZeile Werte);

/// <summary>Ein Eintrag der Verteilungs-Analyse (prozentuale Balkenbreite 0–100).</summary>
public sealed record VerteilungsBalken(string Name, double Breite, string Text);
