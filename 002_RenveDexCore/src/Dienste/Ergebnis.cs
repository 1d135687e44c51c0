using RenveDex.Core.Ressourcen;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Ergebnis einer Fachoperation. Fehler sind <b>immer</b> Schluessel fuer Texte aus
/// <see cref="Texte"/> - nie fest einprogrammierte Zeichenketten.
/// </summary>
/// <remarks>
/// Warnungen sind ein <b>eigener</b> Kanal, getrennt von den Fehlern. Eine Operation mit einer
/// Wirkung, die der Anwender zur Kenntnis nehmen soll, meldet diese als Warnung, <i>ohne</i>
/// sie als Fehler zu kennzeichnen.
/// </remarks>
public sealed record Ergebnis(
    IReadOnlyList<string> FehlerSchluessel,
    int? Id = null,
    IReadOnlyList<string>? WarnungSchluessel = null)
{
    /// <summary>
    /// A missing warning list reads as empty, so Ok, NurWarnungen and Meldungen need no null check.
    /// </summary>
    public IReadOnlyList<string> Warnungen => WarnungSchluessel ?? [];

    /// <summary>Erfolgreich und ohne Warnungen.</summary>
    public bool Ok => FehlerSchluessel.Count == 0 && Warnungen.Count == 0;

    /// <summary>Nicht fehlgeschlagen, aber mit einer Wirkung, die der Anwender bestaetigen soll.</summary>
    public bool NurWarnungen => FehlerSchluessel.Count == 0 && Warnungen.Count > 0;

    /// <summary>
    /// Error texts come before warning texts.
    /// </summary>
    public IEnumerable<string> Meldungen => FehlerSchluessel.Concat(Warnungen).Select(Texte.Get);

    /// <summary>
    /// A result with no error and no warning keys, so Ok is true.
    /// </summary>
    public static Ergebnis Erfolg(int? id = null) => new([], id);
    public static Ergebnis Fehler(params string[] schluessel) => new(schluessel);
    /// <summary>
    /// Such a result has Ok false but NurWarnungen true.
    /// </summary>
    public static Ergebnis Warnung(params string[] schluessel) => new([], null, schluessel);
}
