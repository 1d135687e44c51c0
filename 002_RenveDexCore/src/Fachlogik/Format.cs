using System.Globalization;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Anzeigeformate für Eurobeträge (N2 mit Währungszeichen). Ändert nur die Darstellung, nie die gerechneten Werte.
/// </summary>
public static class Format
{
    /// <summary>Währungszeichen mit geschütztem Leerzeichen.</summary>
    public const string EuroZeichen = "\u00A0€";

    /// <summary>Euro-Anzeige im Format N2 mit Währungszeichen; ohne Kultur gilt die der Texte.</summary>
    public static string Euro(decimal betrag, CultureInfo? kultur = null)
        => betrag.ToString("N2", kultur ?? Texte.Kultur) + EuroZeichen;

    /// <summary>Ohne Betrag: leere Anzeige.</summary>
    public static string Euro(decimal? betrag, CultureInfo? kultur = null)
        => betrag.HasValue ? Euro(betrag.Value, kultur) : "";
}
