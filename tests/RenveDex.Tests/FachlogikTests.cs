/*
 * Tests the input parsers and tariff validity. Under de-DE, empty or blank input is valid and
 * yields null. Trimmed text with a decimal comma parses, and any other text is invalid. A tariff
 * applies from its start through its end day inclusive, and without an end it applies from its
 * start onward.
 */
namespace RenveDex.Tests;

public class FachlogikTests
{
    [Theory]
    [InlineData("Dezimal", null, true, null)]
    [InlineData("Dezimal", " 1,5 ", true, "1.5")]
    [InlineData("Dezimal", "1.5", false, null)] // German numbers: the point is no decimal separator
    [InlineData("Dezimal", "abc", false, null)]
    [InlineData("Ganzzahl", "", true, null)]
    [InlineData("Ganzzahl", "4,2", false, null)]
    [InlineData("Uhrzeit", "  ", true, null)]
    [InlineData("Uhrzeit", "7:05", true, "07:05")]
    [InlineData("Uhrzeit", "25:00", false, null)]
    public void Eingabe_leer_ist_gueltig_und_null_falscher_Text_ungueltig(string art, string? text, bool gueltig, string? wert)
    {
        var inv = CultureInfo.InvariantCulture;
        // Each parsed value is turned into invariant text, so the expected values do not depend on
        // the culture.
        var gelesen = MitKultur("de-DE", () => art switch
        {
            "Dezimal" => (Eingabe.Dezimal(text, out var d), d?.ToString(inv)),
            "Ganzzahl" => (Eingabe.Ganzzahl(text, out var i), i?.ToString(inv)),
            _ => (Eingabe.Uhrzeit(text, out var z), z?.ToString("HH:mm", inv)),
        });
        Assert.Equal((gueltig, wert), gelesen);
    }

    [Theory]
    [InlineData("2023-12-31", "2024-01-31", false)]
    [InlineData("2024-01-01", "2024-01-31", true)]
    [InlineData("2024-01-31", "2024-01-31", true)]
    [InlineData("2024-02-01", "2024-01-31", false)]
    [InlineData("2099-12-31", null, true)] // open end
    public void Tarif_gilt_vom_Beginn_bis_einschliesslich_Ende(string datum, string? bis, bool gilt)
    {
        // The start is always 2024-01-01; a null bis leaves the end open.
        var tarif = new EnergieTarif { GueltigAb = D("2024-01-01"), GueltigBis = bis is null ? null : D(bis) };
        Assert.Equal(gilt, tarif.GiltAm(D(datum)));
    }
}
