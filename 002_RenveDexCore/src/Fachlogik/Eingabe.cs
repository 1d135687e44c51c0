/*
 * Turns form text into nullable numbers and times, and formats them back. Each parse method
 * returns false only for non-empty text it cannot read; blank text gives true with null, so an
 * empty field is accepted. Numbers follow Texte.Kultur, while times use the invariant culture.
 */
using System.Globalization;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Liest Formularfelder und schreibt Werte zurück. Leere Felder sind gültig und ergeben null;
/// Zahlen gelten in der Kultur der Texte, Uhrzeiten als HH:mm.
/// </summary>
public static class Eingabe
{
    /// <summary>
    /// Without AllowThousands, text with a group separator, such as "1.000" under de-DE, is
    /// rejected.
    /// </summary>
    private const NumberStyles Zahl = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
        | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

    /// <summary>Getrimmter Text, null für leeren Text.</summary>
    public static string? Optional(string? text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    public static bool Dezimal(string? text, out decimal? wert)
    {
        wert = null;
        if (Optional(text) is not { } t) return true;
        if (!decimal.TryParse(t, Zahl, Texte.Kultur, out var d)) return false;
        wert = d;
        return true;
    }

    public static bool Ganzzahl(string? text, out int? wert)
    {
        wert = null;
        if (Optional(text) is not { } t) return true;
        if (!int.TryParse(t, NumberStyles.Integer, Texte.Kultur, out var i)) return false;
        wert = i;
        return true;
    }

    public static bool Uhrzeit(string? text, out TimeOnly? wert)
    {
        wert = null;
        if (Optional(text) is not { } t) return true;
        // Accepts both "07:05" and "7:05".
        if (!TimeOnly.TryParseExact(t, ["HH:mm", "H:mm"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var z))
            return false;
        wert = z;
        return true;
    }

    /// <summary>
    /// Writes up to ten decimals without trailing zeros: 7.50 gives "7,5" under de-DE.
    /// </summary>
    public static string Text(decimal? wert, CultureInfo kultur) => wert?.ToString("0.##########", kultur) ?? "";

    public static string Text(double? wert, CultureInfo kultur) => wert?.ToString(kultur) ?? "";

    public static string Text(TimeOnly? wert) => wert?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? "";
}
