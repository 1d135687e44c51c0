/*
 * Stores a licence key as the "Lizenz" setting and checks it again through LizenzPruefer on every
 * read, so a stored key that no longer verifies counts as no licence. Each method opens its own
 * context from the factory and disposes it.
 */
using RenveDex.Core.Daten;
using RenveDex.Core.Dienste;
using RenveDex.Core.Modelle;

namespace RenveDex.Core.Lizenz;

/// <summary>
/// Freischaltung: der Schlüssel wird in den Einstellungen gespeichert und bei jedem Lesen
/// erneut geprüft.
/// </summary>
public sealed class LizenzDienst
{
    public const string KeyLizenz = "Lizenz";

    private readonly Func<ChargeLogDbContext> kontext;
    private readonly LizenzPruefer pruefer;

    public LizenzDienst(Func<ChargeLogDbContext> kontext, LizenzPruefer pruefer)
    {
        this.kontext = kontext;
        this.pruefer = pruefer;
    }

    /// <summary>Die gespeicherte, gültige Lizenz; null in der Testphase.</summary>
    public LizenzDaten? Aktuell()
    {
        using var db = kontext();
        // A missing row passes null to the checker, which then yields null.
        return pruefer.Pruefen(db.Einstellungen.Find(KeyLizenz)?.Wert);
    }

    public bool IstLizenziert() => Aktuell() is not null;

    public Ergebnis Aktivieren(string schluessel)
    {
        // The key is checked before the database is opened, so a rejected key leaves the stored
        // one in place.
        if (pruefer.Pruefen(schluessel) is null) return Ergebnis.Fehler("Fehler_Lizenz_Ungueltig");
        using var db = kontext();
        var zeile = db.Einstellungen.Find(KeyLizenz);
        if (zeile is null) db.Einstellungen.Add(new Einstellung { Schluessel = KeyLizenz, Wert = schluessel.Trim() });
        else zeile.Wert = schluessel.Trim();
        db.SaveChanges();
        return Ergebnis.Erfolg();
    }

    public void Entfernen()
    {
        using var db = kontext();
        if (db.Einstellungen.Find(KeyLizenz) is { } zeile)
        {
            db.Einstellungen.Remove(zeile);
            db.SaveChanges();
        }
    }
}
