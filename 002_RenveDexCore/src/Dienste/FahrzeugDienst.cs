/*
 * Manages vehicle records through EF Core, with each method opening its own context from the
 * injected factory and disposing it before returning. The list loads vehicles and a slim
 * projection of charging sessions, groups the sessions by vehicle in memory, and derives the
 * current mileage, session count and last charge date for each vehicle. Saving trims and validates
 * the input into a list of error keys and checks plate and VIN uniqueness against the other
 * vehicles. Only then does it insert or update, reporting the outcome as an Ergebnis. Deletion is
 * refused while any charging session references the vehicle.
 */
using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

/// <summary>Übersicht eines Fahrzeugs für die Auswahlseite.</summary>
public sealed record FahrzeugUebersicht(
    int Id,
    string Kennzeichen,
    string Marke,
    string Modell,
    int? Baujahr,
    decimal? AkkuKwh,
    bool Aktiv,
    int KmAktuell,
    int AnzahlLadungen,
    DateOnly? LetzteLadung)
{
    public string Bezeichnung => Marke + " " + Modell;
}

/// <summary>Fahrzeugverwaltung: anlegen, ändern, deaktivieren.</summary>
public sealed class FahrzeugDienst
{
    /// <summary>
    /// Factory invoked once per method call; each returned context is disposed by that method's
    /// using declaration.
    /// </summary>
    private readonly Func<ChargeLogDbContext> kontext;

    public FahrzeugDienst(Func<ChargeLogDbContext> kontext) => this.kontext = kontext;

    /// <summary>Alle Fahrzeuge mit Kennzahlen. Standard: nur aktive.</summary>
    public IReadOnlyList<FahrzeugUebersicht> Liste(bool auchInaktive = false)
    {
        using var db = kontext();
        var fahrzeuge = db.Fahrzeuge.AsNoTracking()
            .Where(f => auchInaktive || f.Aktiv)
            .OrderBy(f => f.Kennzeichen)
            .ToList();

        // Loads the sessions of all vehicles, not only the listed ones, with just the four columns
        // needed. A lookup yields an empty sequence for an unknown key, so vehicles without
        // sessions get an empty list below.
        var ladungen = db.LadeVorgaenge.AsNoTracking()
            .Select(l => new LadeVorgang { Id = l.Id, FahrzeugId = l.FahrzeugId, Datum = l.Datum, KmStand = l.KmStand })
            .ToList()
            .ToLookup(l => l.FahrzeugId);

        return fahrzeuge.Select(f =>
        {
            var j = ladungen[f.Id].ToList();
            return new FahrzeugUebersicht(
                f.Id, f.Kennzeichen, f.Marke, f.Modell, f.Baujahr, f.AkkuKapazitaetKwh, f.Aktiv,
                LadeBerechnung.AktuellerKmStand(f, j),
                j.Count,
                j.Count > 0 ? j.Max(x => x.Datum) : null);
        }).ToList();
    }

    public Fahrzeug? Laden(int id)
    {
        using var db = kontext();
        return db.Fahrzeuge.AsNoTracking().FirstOrDefault(f => f.Id == id);
    }

    /// <summary>Legt an oder ändert. Kennzeichen muss eindeutig sein; die VIN auch.</summary>
    public Ergebnis Speichern(Fahrzeug eingabe)
    {
        // Null fields become empty strings, so the required-field checks below report them instead
        // of throwing.
        var kz = (eingabe.Kennzeichen ?? "").Trim();
        var marke = (eingabe.Marke ?? "").Trim();
        var modell = (eingabe.Modell ?? "").Trim();
        var vin = Eingabe.Optional(eingabe.Vin);

        using var db = kontext();
        var fehler = new List<string>();
        if (kz.Length == 0) fehler.Add("Fehler_Kennzeichen_Pflicht");
        else if (kz.Length > 12) fehler.Add("Fehler_Kennzeichen_Laenge");
        if (marke.Length == 0) fehler.Add("Fehler_Marke_Pflicht");
        if (modell.Length == 0) fehler.Add("Fehler_Modell_Pflicht");
        // The accepted range runs from 1990 to one year past the current year, so next year's
        // models pass.
        if (eingabe.Baujahr is { } b && (b < 1990 || b > DateTime.Today.Year + 1))
            fehler.Add("Fehler_Baujahr");
        if (eingabe.AkkuKapazitaetKwh is { } akku && (akku <= 0 || akku > 300))
            fehler.Add("Fehler_Akku");
        if (eingabe.VergleichVerbrauchLPro100Km is { } vv && (vv < 1 || vv > 30))
            fehler.Add("Fehler_Fahrzeug_VergleichVerbrauch");
        if (eingabe.Erstkilometerstand < 0) fehler.Add("Fehler_Erstkm");
        if (vin is { Length: > 17 }) fehler.Add("Fehler_Vin_Laenge");

        // Excluding the vehicle's own Id lets an update keep its plate and VIN without flagging
        // itself as a duplicate.
        var vorhanden = db.Fahrzeuge.AsNoTracking().Where(f => f.Id != eingabe.Id)
            .Select(f => new { f.Kennzeichen, f.Vin }).ToList();
        if (kz.Length > 0 && vorhanden.Any(a => KennzeichenRegel.Gleich(a.Kennzeichen, kz)))
            fehler.Add("Fehler_Kennzeichen_Doppelt");
        // VINs are compared ordinally and ignoring case, while plate equality is left to
        // KennzeichenRegel.Gleich.
        if (vin is not null && vorhanden.Any(a => string.Equals(a.Vin, vin, StringComparison.OrdinalIgnoreCase)))
            fehler.Add("Fehler_Vin_Doppelt");
        // All collected errors are returned together, and nothing is written.
        if (fehler.Count > 0) return new Ergebnis(fehler, null, null);

        Fahrzeug f;
        if (eingabe.Id == 0)
        {
            f = new Fahrzeug();
            db.Fahrzeuge.Add(f);
        }
        else
        {
            // Find returns a tracked entity, so the assignments below are persisted by
            // SaveChanges.
            var vorhandenes = db.Fahrzeuge.Find(eingabe.Id);
            if (vorhandenes is null) return Ergebnis.Fehler("Fehler_NichtGefunden");
            f = vorhandenes;
        }

        f.Kennzeichen = kz;
        f.Marke = marke;
        f.Modell = modell;
        f.Baujahr = eingabe.Baujahr;
        f.AkkuKapazitaetKwh = eingabe.AkkuKapazitaetKwh;
        f.VergleichVerbrauchLPro100Km = eingabe.VergleichVerbrauchLPro100Km;
        f.Erstkilometerstand = eingabe.Erstkilometerstand;
        f.Farbe = Eingabe.Optional(eingabe.Farbe);
        f.Vin = vin;
        f.Aktiv = eingabe.Aktiv;
        db.SaveChanges();
        // For a new vehicle, f.Id holds the key assigned during SaveChanges.
        return Ergebnis.Erfolg(f.Id);
    }

    public Ergebnis SetzeAktiv(int id, bool aktiv)
    {
        using var db = kontext();
        var f = db.Fahrzeuge.Find(id);
        if (f is null) return Ergebnis.Fehler("Fehler_NichtGefunden");
        f.Aktiv = aktiv;
        db.SaveChanges();
        return Ergebnis.Erfolg(id);
    }

    /// <summary>Nur erlaubt ohne Ladungen; sonst bleiben Historie und Berechnungen.</summary>
    public Ergebnis Loeschen(int id)
    {
        using var db = kontext();
        // The session check runs before the lookup, so an id that has sessions reports HatLadungen
        // even before existence is checked.
        if (db.LadeVorgaenge.Any(l => l.FahrzeugId == id))
            return Ergebnis.Fehler("Fehler_Fahrzeug_HatLadungen");
        var f = db.Fahrzeuge.Find(id);
        if (f is null) return Ergebnis.Fehler("Fehler_NichtGefunden");
        db.Fahrzeuge.Remove(f);
        db.SaveChanges();
        return Ergebnis.Erfolg(null);
    }
}
