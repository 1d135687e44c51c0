using System.Globalization;
using System.Linq;
using System.Text;
using RenveDex.Core.Daten;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

/// <summary>
/// CSV-Export der Ladungen.
/// Semikolon-getrennt, Datum yyyy-MM-dd im neutralen ISO-Format, Ortsname statt Ort-Id -
/// damit der Export unabhaengig von Windows-Datumsformaten und ohne Excel lesbar bleibt.
/// </summary>
/// <remarks>
/// Der Aufrufer wandelt den Text ueber <see cref="CsvEncoding"/> in Bytes; der Core schreibt
/// selbst keine Datei.
/// </remarks>
public sealed class ExportDienst
{
    /// <summary>
    /// UTF-8 mit BOM (entspricht Encoding.UTF8) - noetig, damit Excel Umlaute im
    /// Fahrzeug- und Ortsnamen korrekt erkennt.
    /// </summary>
    public static readonly Encoding CsvEncoding = new UTF8Encoding(true);

    private readonly Func<ChargeLogDbContext> kontext;

    public ExportDienst(Func<ChargeLogDbContext> kontext) => this.kontext = kontext;

    /// <param name="fahrzeugId">null = alle Fahrzeuge.</param>
    public string LadungenCsv(int? fahrzeugId, CultureInfo kultur)
    {
        // All matching sessions are loaded first. Sorting then runs in memory, where the
        // culture-aware comparer for the plate applies.
        using var db = kontext();
        // Nach Kennzeichen (Export-Kultur), Datum und Id sortieren, damit die Reihenfolge
        // in der exportierten Datei nicht plattformabhaengig variiert.
        IOrderedEnumerable<LadeVorgang> alle = db.LadeVorgaenge.AsNoTracking()
            .Include(l => l.Fahrzeug).Include(l => l.LadeTyp).Include(l => l.LadeOrt)
            .Where(l => fahrzeugId == null || l.FahrzeugId == fahrzeugId)
            .ToList()
             .OrderBy(l => l.Fahrzeug.Kennzeichen, StringComparer.Create(kultur, false))
             .ThenBy(l => l.Datum).ThenBy(l => l.Id);

        // The given culture affects only the sort order; every date and number below is written
        // invariantly.
        var inv = CultureInfo.InvariantCulture;
        var sb = new StringBuilder();
        // Header texts follow the current app language. Their order must match the fields written
        // per session, 15 columns each.
        Zeile(sb, [
            T("Fahrzeug_Kennzeichen"), T("Ladung_Datum"), T("Ladung_Startzeit"), T("Ladung_Endzeit"),
            T("Ladung_Typ"), T("Ladung_Ort"), T("Ladung_Energie"), T("Ladung_Preis"),
            T("Ladung_Kosten"), T("Ladung_KmStand"), T("Ladung_KmGefahren"), T("Ladung_SocStart"),
            T("Ladung_SocEnde"), T("Ladung_Notizen"), T("Ladung_KraftstoffpreisKurz"),
        ]);

        foreach (var l in alle)
        {
            // A missing related entity or a null value becomes an empty field.
            Zeile(sb,
            [
                l.Fahrzeug?.Kennzeichen,
                // Stabile Speicherform statt Display-Kultur, damit die Export-Datei
                // unabhaengig von der eingestellten App-Sprache ist.
                l.Datum.ToString("yyyy-MM-dd", inv),
                l.Startzeit?.ToString("HH:mm", inv),
                l.Endzeit?.ToString("HH:mm", inv),
                l.LadeTyp?.Kuerzel,
                l.LadeOrt?.Bezeichnung,
                l.EnergieKwh.ToString("0.000", inv), // Punkt, fest: immer damit Excel die Spalte als Zahl erkennt
                l.DurchschnittspreisKwh?.ToString("0.0000", inv),
                l.Gesamtkosten?.ToString("0.00", inv),
                l.KmStand?.ToString(inv), l.KmGefahren?.ToString(inv),
                l.AkkuSocStart?.ToString(inv), l.AkkuSocEnde?.ToString(inv),
                l.Notizen, l.KraftstoffpreisEurL?.ToString("0.000", inv),
            ]);
        }
        return sb.ToString();
    }

    private static string T(string k) => Texte.Get(k);

    /// <summary>Feld mit Semikolon-CSV-Regeln: Sonderzeichen in Anfuehrungszeichen, Anfuehrungszeichen verdoppeln.</summary>
    public static string Feld(string? wert)
    {
        // Null and empty both produce an empty field, so the two cannot be told apart in the file.
        if (string.IsNullOrEmpty(wert)) return "";
        // Example: Ort; "Nord" becomes "Ort; ""Nord""".
        return wert.IndexOfAny([';', '"', '\n', '\r']) >= 0 ? $"\"{wert.Replace("\"", "\"\"")}\"" : wert;
    }

    /// <summary>
    /// Every line, the last one included, ends with CRLF. With no sessions the result is just the
    /// header line.
    /// </summary>
    private static void Zeile(StringBuilder sb, string?[] felder) =>
        sb.Append(string.Join(';', felder.Select(Feld))).Append("\r\n");
}
