/*
 * Maintains charging locations, charge types and tariffs. Every public method opens its own
 * context from the factory and disposes it on return, so no entity stays tracked between calls.
 * Each save method first gathers every validation error into a list and returns them together
 * before writing anything. An Id of 0 creates a new row; any other Id loads the tracked row and
 * overwrites its fields. Locations and charge types cannot be deleted while a charging session
 * still refers to them.
 */
using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Pflege der Stammdaten: Ladetypen, Ladeorte (FA-07) und Tarife, jeweils in einer eigenen, kurzlebigen
/// Datenbankverbindung.
/// </summary>
public sealed class StammdatenDienst
{
    /// <summary>
    /// Factory for a fresh context; every call's result is owned and disposed by the method that
    /// made it.
    /// </summary>
    private readonly Func<ChargeLogDbContext> kontext;

    public StammdatenDienst(Func<ChargeLogDbContext> kontext) => this.kontext = kontext;

    /// <summary>Alle Ladeorte, nach Bezeichnung sortiert.</summary>
    public IReadOnlyList<LadeOrt> LadeOrte()
    {
        using var db = kontext();
        return db.LadeOrte.AsNoTracking().OrderBy(o => o.Bezeichnung).ToList();
    }

    /// <summary>Legt einen Ladeort an oder ändert ihn.</summary>
    public Ergebnis LadeOrtSpeichern(LadeOrt eingabe)
    {
        using var db = kontext();
        // A null name counts as empty, and the trimmed form is both checked and stored.
        var b = (eingabe.Bezeichnung ?? "").Trim();
        var fehler = new List<string>();
        if (b.Length == 0) fehler.Add("Fehler_LadeOrt_Pflicht");
        else if (b.Length > 100) fehler.Add("Fehler_LadeOrt_Laenge");
        // Inclusive bounds: a latitude of 90 passes, 90.5 fails.
        if (eingabe.Latitude is < -90 or > 90 || eingabe.Longitude is < -180 or > 180)
            fehler.Add("Fehler_LadeOrt_Gps");

        // The row's own Id is excluded, so re-saving a location under its unchanged name is not
        // reported as a duplicate; the list is loaded first so that FindeLadeOrt runs in memory.
        var alle = db.LadeOrte.AsNoTracking().Where(o => o.Id != eingabe.Id).ToList();
        if (b.Length > 0 && LadeBerechnung.FindeLadeOrt(alle, b) is not null)
            fehler.Add("Fehler_LadeOrt_Doppelt");
        // Nothing has been changed yet, so returning here leaves the database untouched.
        if (fehler.Count > 0) return new Ergebnis(fehler);

        LadeOrt ziel;
        if (eingabe.Id == 0)
        {
            ziel = new LadeOrt();
            db.LadeOrte.Add(ziel);
        }
        else
        {
            // Find returns a tracked entity, which is why assigning its fields below followed by
            // SaveChanges updates the existing row.
            ziel = db.LadeOrte.Find(eingabe.Id);
            if (ziel is null) return Ergebnis.Fehler("Fehler_NichtGefunden");
        }

        ziel.Bezeichnung = b;
        ziel.Adresse = Eingabe.Optional(eingabe.Adresse);
        ziel.Plz = Eingabe.Optional(eingabe.Plz);
        ziel.Ort = Eingabe.Optional(eingabe.Ort);
        ziel.Latitude = eingabe.Latitude;
        ziel.Longitude = eingabe.Longitude;
        ziel.Betreiber = Eingabe.Optional(eingabe.Betreiber);
        ziel.TarifInfo = Eingabe.Optional(eingabe.TarifInfo);
        ziel.OrtTyp = eingabe.OrtTyp;
        db.SaveChanges();
        // After SaveChanges, Id holds the key of a newly inserted row as well as of an updated
        // one.
        return Ergebnis.Erfolg(ziel.Id);
    }

    /// <summary>Löscht einen Ladeort – nur, solange kein Ladevorgang darauf verweist (NFA-06).</summary>
    public Ergebnis LadeOrtLoeschen(int id)
    {
        using var db = kontext();
        // The usage check runs before the lookup, so a referenced id reports "in use" rather than
        // "not found".
        if (db.LadeVorgaenge.Any(l => l.LadeOrtId == id))
            return Ergebnis.Fehler("Fehler_LadeOrt_InVerwendung");

        var ort = db.LadeOrte.Find(id);
        if (ort is null) return Ergebnis.Fehler("Fehler_NichtGefunden");

        db.LadeOrte.Remove(ort);
        db.SaveChanges();
        return Ergebnis.Erfolg();
    }

    /// <summary>Alle Ladetypen, nach Kürzel sortiert.</summary>
    public IReadOnlyList<LadeTyp> LadeTypen()
    {
        using var db = kontext();
        return db.LadeTypen.AsNoTracking().OrderBy(t => t.Kuerzel).ToList();
    }

    /// <summary>
    /// Legt einen Ladetyp an oder ändert ihn. Das Kürzel ist der stabile Schlüssel; neue Datensätze
    /// bekommen deshalb die Id unmittelbar – die Tabelle ist klein, die Lücke egal.
    /// </summary>
    public Ergebnis LadeTypSpeichern(LadeTyp eingabe)
    {
        using var db = kontext();
        // The code is normalised before any check, so " ccs " is validated and stored as "CCS".
        var kuerzel = (eingabe.Kuerzel ?? "").Trim().ToUpperInvariant();
        var b = (eingabe.Bezeichnung ?? "").Trim();
        var fehler = new List<string>();
        if (kuerzel.Length == 0) fehler.Add("Fehler_LadeTyp_KuerzelPflicht");
        else if (kuerzel.Length > 10) fehler.Add("Fehler_LadeTyp_KuerzelLaenge");
        if (b.Length == 0) fehler.Add("Fehler_LadeTyp_BezeichnungPflicht");
        // Checked only when a value is given: 0 is rejected, 1000 is accepted, 1000.1 is rejected.
        if (eingabe.MaxLeistungKw is { } kw && (kw <= 0 || kw > 1000))
            fehler.Add("Fehler_LadeTyp_Leistung");
        // Compared in memory and case-insensitively against all other types, so a second "ccs"
        // clashes with an existing "CCS".
        if (kuerzel.Length > 0
            && db.LadeTypen.AsNoTracking().Where(t => t.Id != eingabe.Id).ToList()
                .Any(t => string.Equals(t.Kuerzel, kuerzel, StringComparison.OrdinalIgnoreCase)))
            fehler.Add("Fehler_LadeTyp_KuerzelDoppelt");
        if (fehler.Count > 0) return new Ergebnis(fehler);

        LadeTyp ziel;
        if (eingabe.Id == 0)
        {
            // The next Id is the highest existing Id plus one: with Ids 1, 2 and 5 the new type
            // gets 6; on an empty table the nullable Max yields null and the Id becomes 1.
            ziel = new LadeTyp { Id = (db.LadeTypen.Max(t => (int?)t.Id) ?? 0) + 1 };
            db.LadeTypen.Add(ziel);
        }
        else
        {
            ziel = db.LadeTypen.Find(eingabe.Id);
            if (ziel is null) return Ergebnis.Fehler("Fehler_NichtGefunden");
        }

        ziel.Kuerzel = kuerzel;
        ziel.Bezeichnung = b;
        ziel.MaxLeistungKw = eingabe.MaxLeistungKw;
        ziel.Stromtyp = eingabe.Stromtyp;
        db.SaveChanges();
        return Ergebnis.Erfolg(ziel.Id);
    }

    /// <summary>Löscht einen Ladetyp – nur, solange kein Ladevorgang darauf verweist.</summary>
    public Ergebnis LadeTypLoeschen(int id)
    {
        using var db = kontext();
        if (db.LadeVorgaenge.Any(l => l.LadeTypId == id))
            return Ergebnis.Fehler("Fehler_LadeTyp_InVerwendung");

        var typ = db.LadeTypen.Find(id);
        if (typ is null) return Ergebnis.Fehler("Fehler_NichtGefunden");

        db.LadeTypen.Remove(typ);
        db.SaveChanges();
        return Ergebnis.Erfolg();
    }

    /// <summary>Alle Tarife, nach Ladeort und je Ort neueste zuerst – die Vorgabenpflege zeigt jeden Zeitraum (FA-03).</summary>
    public IReadOnlyList<EnergieTarif> AlleTarife()
    {
        using var db = kontext();
        // Sorting happens after ToList so the culture-aware, case-insensitive comparer can be
        // used; tariffs with no loaded location have a null key and sort ahead of the named ones.
        return db.EnergieTarife.AsNoTracking().Include(t => t.LadeOrt).ToList()
            .OrderBy(t => t.LadeOrt?.Bezeichnung, StringComparer.CurrentCultureIgnoreCase)
            .ThenByDescending(t => t.GueltigAb).ThenBy(t => t.Beschreibung).ToList();
    }

    /// <summary>Alle Tarife eines Ortes, neueste zuerst – die Vorgabenpflege zeigt jeden Zeitraum (FA-03).</summary>
    public IReadOnlyList<EnergieTarif> Tarife(int ladeOrtId)
    {
        using var db = kontext();
        // Filtered in the database, then ordered in memory by newest start date, with the
        // description as tie-breaker.
        return db.EnergieTarife.AsNoTracking().Where(t => t.LadeOrtId == ladeOrtId).ToList()
            .OrderByDescending(t => t.GueltigAb).ThenBy(t => t.Beschreibung).ToList();
    }

    /// <summary>Legt einen Tarif an oder ändert ihn.</summary>
    public Ergebnis TarifSpeichern(EnergieTarif eingabe)
    {
        using var db = kontext();
        var fehler = new List<string>();
        // The referenced location must exist in this same context.
        if (!db.LadeOrte.Any(o => o.Id == eingabe.LadeOrtId)) fehler.Add("Fehler_Tarif_Ort");
        // An unset DateTime, i.e. default, counts as missing.
        if (eingabe.GueltigAb == default) fehler.Add("Fehler_Tarif_GueltigAb");
        // An end date equal to the start date is allowed; only an earlier one fails.
        if (eingabe.GueltigBis is { } bis && bis < eingabe.GueltigAb)
            fehler.Add("Fehler_Tarif_Zeitraum");
        // Both bounds are exclusive: 0 and 10 are rejected, 9.99 passes.
        if (eingabe.PreisKwh <= 0 || eingabe.PreisKwh >= 10)
            fehler.Add("Fehler_Tarif_Preis");
        // The length is checked on the raw input, and a null description passes.
        if (eingabe.Beschreibung is { Length: > 100 })
            fehler.Add("Fehler_Tarif_BeschreibungLaenge");
        if (fehler.Count > 0) return new Ergebnis(fehler);

        EnergieTarif ziel;
        if (eingabe.Id == 0)
        {
            ziel = new EnergieTarif();
            db.EnergieTarife.Add(ziel);
        }
        else
        {
            ziel = db.EnergieTarife.Find(eingabe.Id);
            if (ziel is null) return Ergebnis.Fehler("Fehler_NichtGefunden");
        }

        ziel.LadeOrtId = eingabe.LadeOrtId;
        ziel.GueltigAb = eingabe.GueltigAb;
        ziel.GueltigBis = eingabe.GueltigBis;
        ziel.PreisKwh = eingabe.PreisKwh;
        ziel.Beschreibung = Eingabe.Optional(eingabe.Beschreibung);
        db.SaveChanges();
        return Ergebnis.Erfolg(ziel.Id);
    }

    /// <summary>Löscht einen Tarif.</summary>
    public Ergebnis TarifLoeschen(int id)
    {
        using var db = kontext();
        // Unlike locations and types, tariffs are deleted with no reference check.
        var t = db.EnergieTarife.Find(id);
        if (t is null) return Ergebnis.Fehler("Fehler_NichtGefunden");

        db.EnergieTarife.Remove(t);
        db.SaveChanges();
        return Ergebnis.Erfolg();
    }
}
