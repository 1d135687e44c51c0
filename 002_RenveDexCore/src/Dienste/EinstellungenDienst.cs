/*
 * Keeps app settings as text key/value rows and turns them into an Einstellungen object and back.
 * Laden reads every row once into a dictionary and uses Einstellungen.Standard for each key that
 * is missing or unreadable. Speichern checks ranges and the language first and writes nothing if
 * any check fails. Each public method opens its own context from the factory and disposes it, so
 * calls share no state. Effekte is written only through EffekteSpeichern, not through Speichern.
 */
using System.Globalization;
using System.Linq;
using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Laden und Speichern der App-Einstellungen (Tabelle "Einstellungen").
/// Zahlen werden mit CultureInfo.InvariantCulture in den Text geschrieben, damit unabhaengig
/// von der Geraete-Sprache immer "0.70" steht und nicht "0,70".
/// </summary>
public sealed class EinstellungenDienst
{
    public const string KeyLadeverlust = "Ladeverlust";
    public const string KeyRefVerbrauch = "RefVerbrauchLPro100Km";
    public const string KeyRefPreis = "RefKraftstoffpreisEurL";
    public const string KeySprache = "Sprache";
    public const string KeyEffekte = "Effekte";

    /// <summary>Unterstuetzte Sprachen.</summary>
    public static IReadOnlyList<string> Sprachen { get; } = ["de", "en"];

    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private readonly Func<ChargeLogDbContext> kontext;

    public EinstellungenDienst(Func<ChargeLogDbContext> kontext) => this.kontext = kontext;

    public Einstellungen Laden()
    {
        using var db = kontext();
        var werte = db.Einstellungen.ToDictionary(e => e.Schluessel, e => e.Wert);
        var standard = Einstellungen.Standard;
        // A stored language outside Sprachen, such as "fr", falls back to the default, and for
        // Effekte any stored text except "0" counts as on.
        return new Einstellungen
        {
            // Ein Zahlenwert, der in der Datenbank nicht lesbar ist, darf das Laden nicht
            // scheitern lassen - dann gilt der Standardwert.
            Ladeverlust = Dez(werte, KeyLadeverlust) ?? standard.Ladeverlust,
            RefVerbrauchLPro100Km = Dez(werte, KeyRefVerbrauch) ?? standard.RefVerbrauchLPro100Km,
            RefKraftstoffpreisEurL = Dez(werte, KeyRefPreis) ?? standard.RefKraftstoffpreisEurL,
            Sprache = werte.TryGetValue(KeySprache, out var sp) && Sprachen.Contains(sp) ? sp : standard.Sprache,
            Effekte = werte.TryGetValue(KeyEffekte, out var ef) ? ef != "0" : standard.Effekte,
        };
    }

    public Ergebnis Speichern(Einstellungen e)
    {
        var fehler = new List<string>();
        // Every check runs, so all failing fields are reported together; for example, a
        // Ladeverlust of 0.35 adds Fehler_Einst_Ladeverlust.
        if (e.Ladeverlust is < 0 or > 0.30m) fehler.Add("Fehler_Einst_Ladeverlust");
        if (e.RefVerbrauchLPro100Km is < 1 or > 30) fehler.Add("Fehler_Einst_RefVerbrauch");
        if (e.RefKraftstoffpreisEurL is < 0.5m or > 5m) fehler.Add("Fehler_Einst_RefPreis");
        if (!Sprachen.Contains(e.Sprache)) fehler.Add("Fehler_Einst_Sprache");
        // Returns before opening a context, so invalid input leaves the database unchanged.
        if (fehler.Count > 0) return new Ergebnis(fehler);

        using var db = kontext();
        Setzen(db, KeyLadeverlust, e.Ladeverlust.ToString(Inv));
        Setzen(db, KeyRefVerbrauch, e.RefVerbrauchLPro100Km.ToString(Inv));
        Setzen(db, KeyRefPreis, e.RefKraftstoffpreisEurL.ToString(Inv));
        Setzen(db, KeySprache, e.Sprache);
        // One SaveChanges stores all four keys together, because Setzen only stages changes.
        db.SaveChanges();
        return Ergebnis.Erfolg();
    }

    public void EffekteSpeichern(bool an)
    {
        using var db = kontext();
        // Stored as "1" or "0" to match Laden, which reads anything but "0" as on.
        Setzen(db, KeyEffekte, an ? "1" : "0");
        db.SaveChanges();
    }

    /// <summary>Kultur zur Sprachkennung ("en-US" sonst "de-DE") fuer Datumsformatierung.</summary>
    public static CultureInfo KulturFuer(string sprache) => new(sprache == "en" ? "en-US" : "de-DE");

    /// <summary>
    /// Null when the key is absent or the text is not an invariant-culture number; Laden then uses
    /// the default.
    /// </summary>
    private static decimal? Dez(Dictionary<string, string> w, string key) =>
        w.TryGetValue(key, out var v) && decimal.TryParse(v, NumberStyles.Number, Inv, out var d) ? d : null;

    private static void Setzen(ChargeLogDbContext db, string key, string wert)
    {
        // Find also sees rows already added in this context, so setting a key twice before saving
        // updates that row.
        var zeile = db.Einstellungen.Find(key);
        if (zeile is null)
        {
            db.Einstellungen.Add(new Einstellung { Schluessel = key, Wert = wert });
        }
        else
        {
            zeile.Wert = wert;
        }
    }
}
