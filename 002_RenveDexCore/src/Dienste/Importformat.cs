using System.Text.Json;

namespace RenveDex.Core.Dienste;

/// <summary>Der Inhalt einer Importdatei mit Versions- und Herkunftsangabe und den Listen der
/// Fahrzeuge, Stammdaten, Tarife und Ladungen.</summary>
public sealed record ImportDatei(
    string? Format,
    int Version,
    string? Quelle,
    DateTime? Erstellt,
    List<ImportFahrzeug>? Fahrzeuge,
    List<ImportLadeTyp>? LadeTypen,
    List<ImportLadeOrt>? LadeOrte,
    List<ImportTarif>? Tarife,
    List<ImportLadung>? Ladungen)
{
    /// <summary>Format-Kennung einer Importdatei.</summary>
    public const string FormatName = "RenveDex-Import";

    /// <summary>Die Version des Formats, die dieses Programm schreibt.</summary>
    public const int AktuelleVersion = 1;

    /// <summary>Liest eine Importdatei aus ihrem Textinhalt. <c>null</c> bei ungültigem JSON.</summary>
    public static ImportDatei? Lesen(string json)
    {
        try
        {
            // Field names match regardless of case. Absent fields are not an error: missing lists
            // stay null and a missing version reads as 0. Format and Version are not checked here.
            // A file holding only the literal null also returns null.
            return JsonSerializer.Deserialize<ImportDatei>(json, Json);
        }
        catch (JsonException)
        {
            // Only JsonException becomes null, which covers empty text, broken syntax and wrongly
            // typed values such as text where a number belongs.
            return null;
        }
    }

    /// <summary>Feldnamen ohne Unterscheidung von Groß-/Kleinschreibung lesen, eingerückt schreiben.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
    };
}

/// <summary>Eine Ladung der Datei; Ladetyp und Ladeort dürfen fehlen.</summary>
public sealed record ImportLadung(
    int Id, int FahrzeugId, int? LadeTypId, int? LadeOrtId, DateOnly Datum, TimeOnly? Startzeit, TimeOnly? Endzeit,
    decimal EnergieKwh, decimal? DurchschnittspreisKwh, decimal? Gesamtkosten,
    int? KmStand, int? KmGefahren, int? SocStart, int? SocEnde, string? Notizen);

/// <summary>Was ein Einlesen neu angelegt, was bereits vorhanden war und was übersprungen wurde.</summary>
public sealed record ImportBericht(
    int FahrzeugeNeu, int FahrzeugeVorhanden, int LadeTypenNeu, int LadeOrteNeu, int TarifeNeu, int LadungenNeu, int LadungenUebersprungen,
    IReadOnlyList<string> Hinweise);
