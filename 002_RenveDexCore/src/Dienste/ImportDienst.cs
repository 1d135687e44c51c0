/*
 * Merges an import file into the local database inside one transaction. Vehicles, charge types and
 * charge locations from the file are each matched against stored rows or created, and three
 * dictionaries translate the file's own ids to the resulting entities. Tariffs and charges are
 * then written using those translated references. A first SaveChanges gives new rows their
 * database ids before tariffs and charges need them, and the final SaveChanges plus Commit make
 * everything visible together. After commit, a mileage plausibility pass over the mapped vehicles
 * adds informational hints to the report.
 */
using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Core.Ressourcen;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Dateiimport in die lokale Datenbank. Fahrzeuge werden über das Kennzeichen zugeordnet, Ladetypen über das Kürzel,
/// Ladeorte über die Bezeichnung; vorhandene Stammdaten werden nicht verändert, nur ergänzt.
/// Ladevorgänge werden über (Fahrzeug, Import-Id) abgeglichen, damit sie nicht doppelt importiert werden.
/// </summary>
public sealed class ImportDienst
{
    /// <summary>
    /// Factory for a fresh context; Importieren creates and disposes one per call.
    /// </summary>
    private readonly Func<ChargeLogDbContext> kontext;
    /// <summary>
    /// Evaluated at import time rather than at construction, so a licence change takes effect on
    /// the next import.
    /// </summary>
    private readonly Func<bool> lizenziert;

    public ImportDienst(Func<ChargeLogDbContext> kontext, Func<bool> lizenziert)
    {
        this.kontext = kontext;
        this.lizenziert = lizenziert;
    }

    public (Ergebnis Ergebnis, ImportBericht? Bericht) Importieren(ImportDatei d)
    {
        // Rejects a null file, any other format tag or any other version before a context is
        // opened; nothing is written and no report is returned.
        if (d is null || d.Format != "RenveDex-Import" || d.Version != 1)
        {
            return (Ergebnis.Fehler("Fehler_Import_Format"), null);
        }

        // Missing sections count as empty, so a file with only vehicles still imports.
        var fahrzeuge = d.Fahrzeuge ?? [];
        var ladeTypen = d.LadeTypen ?? [];
        var ladeOrte = d.LadeOrte ?? [];
        var tarife = d.Tarife ?? [];
        var ladungen = d.Ladungen ?? [];

        using var db = kontext();
        // All writes below share this transaction; an early return disposes it without Commit,
        // which rolls back the rows already written by the intermediate SaveChanges.
        using var ta = db.Database.BeginTransaction();

        // Fahrzeuge: per Kennzeichen auflösen
        var fzgMap = new Dictionary<int, Fahrzeug>();
        var neueFzg = 0;
        var dubFzg = 0;
        // Loaded once and extended with each new vehicle, so a plate repeated in the file matches
        // the vehicle created for its first occurrence instead of inserting a second one.
        var vorhandeneFzg = db.Fahrzeuge.ToList();
        foreach (var f in fahrzeuge)
        {
            var vorhanden = vorhandeneFzg.FirstOrDefault(x => KennzeichenRegel.Gleich(x.Kennzeichen, f.Kennzeichen));
            if (vorhanden is null)
            {
                vorhanden = new Fahrzeug
                {
                    Kennzeichen = f.Kennzeichen.Trim(),
                    Marke = f.Marke,
                    Modell = f.Modell,
                    Baujahr = f.Baujahr,
                    AkkuKapazitaetKwh = f.AkkuKwh,
                    Erstkilometerstand = f.Erstkilometerstand,
                    Farbe = Eingabe.Optional(f.Farbe),
                    Vin = Eingabe.Optional(f.Vin),
                };
                db.Fahrzeuge.Add(vorhanden);
                vorhandeneFzg.Add(vorhanden);
                neueFzg++;
            }
            else
            {
                // Counts both plates already stored and plates repeated within the file.
                dubFzg++;
            }
            // Several file ids can point to the same entity; later lookups go through this map, so
            // charges for any of those ids land on one vehicle.
            fzgMap[f.Id] = vorhanden;
        }

        // Ladetypen: per Kürzel auflösen; neue Typen bekommen frische Ids
        var typMap = new Dictionary<int, LadeTyp>();
        var typen = db.LadeTypen.ToList();
        // Type ids are assigned here rather than by the database: with stored ids 1, 2 and 5 the
        // first new type gets 6 and the next 7; an empty table starts at 1.
        var naechsteTypId = (typen.Count == 0 ? 0 : typen.Max(t => t.Id)) + 1;
        var neueTypen = 0;
        foreach (var t in ladeTypen)
        {
            // Codes compare trimmed and case-insensitively, and new ones are stored upper-case, so
            // "ccs " in the file matches a stored "CCS".
            var vorhanden = typen.FirstOrDefault(x => string.Equals(x.Kuerzel, t.Kuerzel.Trim(), StringComparison.OrdinalIgnoreCase));
            if (vorhanden is null)
            {
                // An unknown or missing current type falls back to AC rather than failing the
                // import.
                vorhanden = new LadeTyp
                {
                    Id = naechsteTypId++,
                    Kuerzel = t.Kuerzel.Trim().ToUpperInvariant(),
                    Bezeichnung = t.Bezeichnung,
                    MaxLeistungKw = t.MaxLeistungKw,
                    Stromtyp = Enum.TryParse<Stromtyp>(t.Stromtyp, true, out var st) ? st : Stromtyp.AC,
                };
                db.LadeTypen.Add(vorhanden);
                typen.Add(vorhanden);
                neueTypen++;
            }
            typMap[t.Id] = vorhanden;
        }

        // Ladeorte: per Bezeichnung auflösen
        var ortMap = new Dictionary<int, LadeOrt>();
        var orte = db.LadeOrte.ToList();
        var neueOrte = 0;
        foreach (var o in ladeOrte)
        {
            // Matching is delegated to FindeLadeOrt; the list grows with each new location, so
            // repeats in the file resolve to the same row.
            var vorhanden = LadeBerechnung.FindeLadeOrt(orte, o.Bezeichnung);
            if (vorhanden is null)
            {
                // An unparseable location type becomes Sonstig.
                vorhanden = new LadeOrt
                {
                    Bezeichnung = o.Bezeichnung.Trim(),
                    Adresse = Eingabe.Optional(o.Adresse),
                    Plz = Eingabe.Optional(o.Plz),
                    Ort = Eingabe.Optional(o.Ort),
                    Latitude = o.Latitude,
                    Longitude = o.Longitude,
                    Betreiber = Eingabe.Optional(o.Betreiber),
                    TarifInfo = Eingabe.Optional(o.TarifInfo),
                    OrtTyp = Enum.TryParse<OrtTyp>(o.OrtTyp, true, out var ot) ? ot : OrtTyp.Sonstig,
                };
                db.LadeOrte.Add(vorhanden);
                orte.Add(vorhanden);
                neueOrte++;
            }
            ortMap[o.Id] = vorhanden;
        }
        // Speichern, damit die Ids der neuen Orte belegt sind
        db.SaveChanges();

        // Tarife: vorhandene Einträge je Ort (Schlüssel Stichtag + Preis + Beschreibung) übergehen
        var tarifeAlle = db.EnergieTarife.ToList();
        // Tariffs have no map of their own; each one only needs its location translated through
        // ortMap.
        var neueTarife = 0;
        foreach (var t in tarife)
        {
            // A tariff whose location id is not in the file's location list is skipped without
            // being counted.
            if (!ortMap.TryGetValue(t.LadeOrtId, out var ort))
            {
                continue;
            }
            // The duplicate key is location, start date, price and normalised description;
            // GueltigBis is not compared, so a tariff differing only in its end date counts as
            // already present.
            var vorhanden = tarifeAlle.Any(x =>
                x.LadeOrtId == ort.Id && x.GueltigAb == t.GueltigAb && x.PreisKwh == t.PreisKwh
                && x.Beschreibung == Eingabe.Optional(t.Beschreibung));
            if (!vorhanden)
            {
                var neu = new EnergieTarif
                {
                    LadeOrtId = ort.Id,
                    GueltigAb = t.GueltigAb,
                    GueltigBis = t.GueltigBis,
                    PreisKwh = t.PreisKwh,
                    Beschreibung = Eingabe.Optional(t.Beschreibung),
                };
                db.EnergieTarife.Add(neu);
                // Added to the in-memory list so an identical tariff repeated in the file is
                // inserted only once.
                tarifeAlle.Add(neu);
                neueTarife++;
            }
        }

        // Ladevorgänge: bereits importierte (Fahrzeug, Import-Id) überspringen
        var schonIds = db.LadeVorgaenge.Where(l => l.ImportWebId != null).Select(l => new { l.FahrzeugId, l.ImportWebId })
            .ToList();
        // Pairs of database vehicle id and file charge id already stored; only rows with an import
        // id are loaded, so Value is always present.
        var schonImportiert = schonIds.Select(x => (x.FahrzeugId, x.ImportWebId!.Value)).ToHashSet();
        // Charges whose vehicle is not in the file's vehicle list are dropped and counted below
        // together with already imported ones. New vehicles already have database ids from the
        // earlier save, so the key matches stored rows. Each key taken is added, so a charge id
        // repeated in the file for the same vehicle counts as already imported.
        var nachEntfernen = ladungen.Where(l => fzgMap.ContainsKey(l.FahrzeugId) && schonImportiert.Add((fzgMap[l.FahrzeugId].Id, l.Id))).ToList();
        // Example: 10 charges, 2 with unknown vehicles and 3 already stored, leave 5 to insert,
        // and 5 are reported as duplicates.
        var dubLd = ladungen.Count - nachEntfernen.Count;

        // The trial check receives stored charges plus incoming ones minus one, and only blocks
        // when at least one charge would be inserted, so a file of nothing but duplicates still
        // succeeds during the trial.
        if (!Testphase.ErfassenErlaubt(db.LadeVorgaenge.Count() + nachEntfernen.Count - 1, lizenziert()) && nachEntfernen.Count > 0)
        {
            return (Ergebnis.Fehler("Fehler_Import_Testphase"), null);
        }

        foreach (var l in nachEntfernen)
        {
            // References to charge types or locations missing from the file's lists become null
            // instead of failing; the file's charge id is kept as ImportWebId for the duplicate
            // check of later imports.
            _ = db.LadeVorgaenge.Add(new LadeVorgang
            {
                FahrzeugId = fzgMap[l.FahrzeugId].Id,
                LadeTypId = l.LadeTypId is { } lt && typMap.TryGetValue(lt, out var ltyp) ? ltyp.Id : null,
                LadeOrtId = l.LadeOrtId is { } lo && ortMap.TryGetValue(lo, out var oort) ? oort.Id : null,
                Datum = l.Datum,
                Startzeit = l.Startzeit,
                Endzeit = l.Endzeit,
                EnergieKwh = l.EnergieKwh,
                DurchschnittspreisKwh = l.DurchschnittspreisKwh,
                Gesamtkosten = l.Gesamtkosten,
                KmStand = l.KmStand,
                KmGefahren = l.KmGefahren,
                AkkuSocStart = l.SocStart,
                AkkuSocEnde = l.SocEnde,
                Notizen = Eingabe.Optional(l.Notizen),
                ImportWebId = l.Id,
            });
        }
        db.SaveChanges();
        // Commit follows the second save, so vehicles, types, locations, tariffs and charges
        // become visible together.
        ta.Commit();

        // Distinct collapses file ids that mapped to the same vehicle, so each vehicle is checked
        // once; the check reads committed data, so hints can also concern charges stored before
        // this import.
        var bericht = new ImportBericht(neueFzg, dubFzg, neueTypen, neueOrte, neueTarife, nachEntfernen.Count, dubLd,
            Plausibilitaet(db, fzgMap.Values.Select(f => f.Id).Distinct()));
        return (Ergebnis.Erfolg(), bericht);
    }

    /// <summary>
    /// Kilometerstand-Rückwärtssprünge am importierten Bestand — nur informativ, kein Fehler.
    /// </summary>
    private static List<string> Plausibilitaet(ChargeLogDbContext db, IEnumerable<int> fahrzeugIds)
    {
        // Dates and numbers in the hints are formatted with the application culture.
        var kult = Texte.Kultur;
        var hinweise = new List<string>();
        foreach (var id in fahrzeugIds)
        {
            // Falls back to "?" if the vehicle cannot be found.
            var kz = db.Fahrzeuge.Find(id)?.Kennzeichen ?? "?";
            int? vorher = null;
            // Rows are fetched, then sorted in memory by date, with Id breaking ties between
            // charges on the same day.
            foreach (var l in db.LadeVorgaenge.Where(x => x.FahrzeugId == id && x.KmStand != null).ToList().OrderBy(x => x.Datum).ThenBy(x => x.Id))
            {
                // Example: readings 12,000, 11,800, 12,100 produce one hint for 11,800 against
                // 12,000; vorher is updated even after a drop, so 12,100 is compared with 11,800
                // and raises none.
                if (vorher is { } v && l.KmStand < v)
                {
                    hinweise.Add(string.Format(kult, Texte.Get("Import_Hinweis_KmRueckwaerts"), kz,
                        l.Datum.ToString("dd.MM.yyyy", kult), l.KmStand!.Value.ToString("N0", kult), v.ToString("N0", kult)));
                }
                vorher = l.KmStand;
            }
        }
        // An empty list means no backward jumps were found.
        return hinweise;
    }
}
