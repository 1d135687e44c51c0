using System.Globalization;
using System.Resources;

namespace RenveDex.Core.Ressourcen;

/// <summary>
/// Oberflächen- und Meldungstexte nach Schlüssel, Deutsch (Standard) und Englisch, aus
/// Texte.resx und Texte.en.resx.
/// </summary>
public static class Texte
{
    private static readonly ResourceManager Quelle =
        new("RenveDex.Core.Ressourcen.Texte", typeof(Texte).Assembly);

    /// <summary>Sprache der Texte und Kultur für Zahlen und Datumsangaben.</summary>
    public static CultureInfo Kultur { get; set; } = new("de-DE");

    /// <summary>Text zum Schlüssel; ein unbekannter Schlüssel wird selbst angezeigt.</summary>
    public static string Get(string schluessel) => Quelle.GetString(schluessel, Kultur) ?? schluessel;
}
