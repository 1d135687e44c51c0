/*
 * Round-trips the settings service. A charge loss of 0.31 is refused and writes nothing, so Laden
 * still returns the defaults. A valid set saved under German culture reads back equal once the
 * separately saved effects flag is included. The reference consumption is stored as invariant text
 * "6.5".
 */
namespace RenveDex.Tests;

public class EinstellungenDienstTests
{
    [Fact]
    public void Speichern_und_Laden()
    {
        using var t = new TestDb();
        var d = new EinstellungenDienst(t.Kontext);
        Fehler("Fehler_Einst_Ladeverlust", d.Speichern(Einstellungen.Standard with { Ladeverlust = 0.31m }));
        Assert.Equal(Einstellungen.Standard, d.Laden()); // nothing written
        var neu = new Einstellungen { Ladeverlust = 0.1m, RefVerbrauchLPro100Km = 6.5m, RefKraftstoffpreisEurL = 1.799m, Sprache = "en" };
        var vorher = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // stored invariant whatever the device's culture
        try { Assert.True(d.Speichern(neu).Ok); }
        finally { CultureInfo.CurrentCulture = vorher; }
        d.EffekteSpeichern(false);
        Assert.Equal(neu with { Effekte = false }, d.Laden());
        Assert.Equal("6.5", t.Lesen(db => db.Einstellungen.Find(EinstellungenDienst.KeyRefVerbrauch)!.Wert));
    }
}
