namespace RenveDex.Core.Dienste;

/// <summary>
/// Ein Lade-Ereignis in der Listenansicht inklusive aufgelöster Nachschlagetexte.
/// Als Projektion gedacht und deshalb nicht änderbar.
/// </summary>
public sealed record LadungZeile(
    int Id,
    int FahrzeugId,
    DateOnly Datum,
    TimeOnly? Startzeit,
    TimeOnly? Endzeit,
    string TypKuerzel,
    string OrtName,
    decimal EnergieKwh,
    decimal? PreisKwh,
    decimal? Gesamtkosten,
    int? KmStand,
    int? KmGefahren,
    int? SocStart,
    int? SocEnde,
    string? Notizen,
    decimal? KraftstoffpreisEurL = null)
{
    /// <summary>
    /// Maximale Zeichenzahl der Notiz in der Ladungsliste, damit der
    /// sichtbare Inhalt nachvollziehbar begrenzt ist.
    /// </summary>
    public const int NotizLaenge = 40;

    /// <summary>
    /// Notiz in der Listenansicht: die Länge wird auf
    /// <see cref="NotizLaenge"/> Zeichen begrenzt (gekürzt mit „…“).
    /// </summary>
    public string NotizKurz
    {
        get
        {
            // Null and empty notes both give an empty string, so the list never shows null.
            if (string.IsNullOrEmpty(Notizen))
            {
                return "";
            }

            // Keeps NotizLaenge - 1 characters plus the ellipsis, so the result is exactly
            // NotizLaenge long. A 55-character note becomes 39 characters plus "…" (40). A note of
            // exactly 40 characters is returned unchanged.
            return Notizen.Length > NotizLaenge ? Notizen[..(NotizLaenge - 1)] + "…" : Notizen;
        }
    }

    /// <summary>
    /// Ladedauer als Text „hh:mm–hh:mm“ bzw. nur die Startzeit; leer, wenn keine Startzeit vorliegt.
    /// </summary>
    public string ZeitText => Startzeit is { } start && Endzeit is { } ende
        ? $"{start:HH\\:mm}–{ende:HH\\:mm}"
        : Startzeit is { } nur
            ? $"{nur:HH\\:mm}"
            : "";

    /// <summary>
    /// SoC-Spanne als „Start → Ende %“; leer, wenn einer der Werte fehlt.
    /// </summary>
    public string SocText => SocStart is { } s && SocEnde is { } e
        ? $"{s} → {e} %"
        : "";
}
