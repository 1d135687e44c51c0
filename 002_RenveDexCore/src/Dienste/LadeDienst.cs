/*
 * Manages a vehicle's charging records in the database. Each public method asks the context
 * factory for a new context, does its work and disposes that context, so no tracked state carries
 * over between calls. The list and lookup methods read untracked rows, load them into memory, and
 * filter or sort them there. Speichern runs in a fixed order: it checks the trial limit for new
 * records, collects all input errors, derives costs and distance from neighbouring odometer
 * readings, returns optional warnings, and finally inserts or updates in one SaveChanges. The
 * licence flag is read through a delegate on every call, so its current value applies.
 */
using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste
{
    /// <summary>
    /// Ladevorgänge eines Fahrzeugs: Erfassung mit Hochrechnung und Plausibilitätsprüfung,
    /// Liste mit Filtern und Sortierung, Löschen. Die Berechnungen liegen in
    /// <see cref="LadeBerechnung"/>.
    /// </summary>
    public sealed class LadeDienst
    {
        /// <summary>Toleranz auf die Akkukapazität für die Warnung bei zu großer Energie.</summary>
        public const decimal AkkuToleranz = 1.15m;

        /// <summary>
        /// Factory for a context; every method disposes the context it gets through using, so each
        /// call needs its own instance.
        /// </summary>
        private readonly Func<ChargeLogDbContext> kontext;
        private readonly Func<bool> lizenziert;

        public LadeDienst(Func<ChargeLogDbContext> kontext, Func<bool> lizenziert)
        {
            this.kontext = kontext;
            this.lizenziert = lizenziert;
        }

        /// <summary>Liste für die Ladungsansicht (ohne fremde Daten, sortiert).</summary>
        public IReadOnlyList<LadungZeile> Liste(LadungFilter f)
        {
            using var db = kontext();
            // The vehicle's rows are loaded here together with their type and location; the
            // filters and sorting below then run in memory on that list.
            IEnumerable<LadeVorgang> q = db.LadeVorgaenge.AsNoTracking()
                .Include(l => l.LadeTyp).Include(l => l.LadeOrt)
                .Where(l => l.FahrzeugId == f.FahrzeugId).ToList();

            if (f.Von is { } von) q = q.Where(l => l.Datum >= von);
            if (f.Bis is { } bis) q = q.Where(l => l.Datum <= bis);
            if (f.LadeTypId is { } typ) q = q.Where(l => l.LadeTypId == typ);
            if (f.LadeOrtId is { } ort) q = q.Where(l => l.LadeOrtId == ort);

            // Unknown sort values fall back to newest first, and Id breaks ties so records on the
            // same day keep a stable order. The cost sort counts a missing total as 0, which
            // places it after any positive total.
            q = f.Sortierung switch
            {
                LadungSortierung.DatumAufsteigend => q.OrderBy(l => l.Datum).ThenBy(l => l.Id),
                LadungSortierung.KwhAbsteigend => q.OrderByDescending(l => l.EnergieKwh)
                    .ThenByDescending(l => l.Datum),
                LadungSortierung.KostenAbsteigend => q.OrderByDescending(l => l.Gesamtkosten ?? 0m)
                    .ThenByDescending(l => l.Datum),
                _ => q.OrderByDescending(l => l.Datum).ThenByDescending(l => l.Id),
            };

            // Each row goes through Zeile. It prefers total cost divided by energy, for example
            // 12.60 EUR / 30 kWh = 0.42 EUR/kWh. It falls back to the stored average price when
            // there is no total or the energy is 0.
            return q.Select(Zeile).ToList();
        }

        /// <summary>Baut die Anzeigezeile (Durchschnittspreis hochgerechnet).</summary>
        public static LadungZeile Zeile(LadeVorgang l) =>
            new(l.Id, l.FahrzeugId, l.Datum, l.Startzeit, l.Endzeit,
                l.LadeTyp?.Kuerzel, l.LadeOrt?.Bezeichnung, l.EnergieKwh,
                l.Gesamtkosten is { } k && l.EnergieKwh > 0
                    ? k / l.EnergieKwh : l.DurchschnittspreisKwh,
                l.Gesamtkosten, l.KmStand, l.KmGefahren,
                l.AkkuSocStart, l.AkkuSocEnde, l.Notizen, l.KraftstoffpreisEurL);

        public LadeVorgang? Laden(int id)
        {
            using var db = kontext();
            // Returns null when no record has this id. The entity is untracked, so changes to it
            // are stored only through Speichern.
            return db.LadeVorgaenge.AsNoTracking().FirstOrDefault(l => l.Id == id);
        }

        /// <summary>km-Verlauf der anderen Ladungen (für die Plausibilitätsprüfung).</summary>
        private static List<LadeVorgang> KmVerlauf(ChargeLogDbContext db, int fahrzeugId) =>
            db.LadeVorgaenge.AsNoTracking().Where(l => l.FahrzeugId == fahrzeugId)
                .Select(l => new LadeVorgang { Id = l.Id, FahrzeugId = l.FahrzeugId,
                    Datum = l.Datum, KmStand = l.KmStand }).ToList();

        /// <summary>Zuletzt erfasster Kraftstoffpreis des Fahrzeugs (EUR/l; spätester Eintrag).</summary>
        public decimal? LetzterKraftstoffpreis(int fahrzeugId)
        {
            using var db = kontext();
            // Sorting happens in memory after ToList. Among equal dates the higher Id wins, and
            // null is returned when the vehicle has no fuel price yet.
            var liste = db.LadeVorgaenge.AsNoTracking()
                .Where(l => l.FahrzeugId == fahrzeugId && l.KraftstoffpreisEurL != null)
                .Select(l => new { l.Datum, l.Id, l.KraftstoffpreisEurL }).ToList();
            return liste.OrderByDescending(x => x.Datum).ThenByDescending(x => x.Id)
                .FirstOrDefault()?.KraftstoffpreisEurL;
        }

        /// <summary>km-Vorgänger für die Erfassungsansicht (Hinweis).</summary>
        /// <remarks>
        /// Eigene Id ausschließen: beim Bearbeiten muss der km-Stand der eigenen
        /// Ladung ausgeklammert werden, sonst gilt der neue Stand als rückwärts.
        /// </remarks>
        public int? VorgaengerKmStand(int fahrzeugId, DateOnly datum, int eigeneId)
        {
            using var db = kontext();
            // The loaded history includes the record being edited; eigeneId is passed on so the
            // calculation can leave it out.
            return LadeBerechnung.VorgaengerKmStand(KmVerlauf(db, fahrzeugId), datum, eigeneId);
        }

        /// <summary>Energietarife eines Ladeorts mit Gültigkeit am Datum (für das Tarifdropdown des Erfassungsdialogs).</summary>
        /// <remarks>Gültig = GiltAm-Kriterium des Tarifs; sortiert neuester Stichtag zuerst, bei Gleichstand nach Bezeichnung.</remarks>
        public IReadOnlyList<EnergieTarif> TarifeAm(int ladeOrtId, DateOnly datum)
        {
            using var db = kontext();
            // GiltAm is an ordinary method, so the location's tariffs are loaded first and the
            // date check runs in memory.
            return db.EnergieTarife.AsNoTracking()
                .Where(t => t.LadeOrtId == ladeOrtId).ToList()
                .Where(t => t.GiltAm(datum))
                .OrderByDescending(t => t.GueltigAb).ThenBy(t => t.Beschreibung).ToList();
        }

        /// <summary>Testphase: grobe Zählung der erfassten Ladungen gesamt.</summary>
        public TestphaseStatus Testphase()
        {
            using var db = kontext();
            // Counts the records of all vehicles, not just one.
            return new TestphaseStatus(db.LadeVorgaenge.Count(), lizenziert());
        }

        /// <summary>
        /// Speichert einen Ladevorgang (Neu oder Bearbeiten). <paramref name="neuerOrt"/> wird als
        /// Freitext angelegt/per Kontrollname wiedergefunden; <paramref name="warnungenBestaetigt"/>
        /// = false liefert nur Warnungen. </summary>
        public Ergebnis Speichern(LadeVorgang eingabe, string? neuerOrt, bool warnungenBestaetigt)
        {
            using var db = kontext();
            // The trial limit applies only to new records (Id 0), so existing records can still be
            // edited once the count is reached.
            if (eingabe.Id == 0
                && !Fachlogik.Testphase.ErfassenErlaubt(db.LadeVorgaenge.Count(), lizenziert()))
                return Ergebnis.Fehler("Fehler_Testphase_Limit");

            var fahrzeug = db.Fahrzeuge.AsNoTracking()
                .FirstOrDefault(f => f.Id == eingabe.FahrzeugId);

            // Every failed check is collected so the caller receives all error keys at once. When
            // any are present, nothing further is read or written.
            var f = new List<string>();
            if (fahrzeug == null) f.Add("Fehler_Ladung_Fahrzeug");
            if (eingabe.Datum == default) f.Add("Fehler_Ladung_Datum");
            if (!LadeBerechnung.EnergieGueltig(eingabe.EnergieKwh) || eingabe.EnergieKwh > 1000m)
                f.Add("Fehler_Ladung_Energie");
            // The average price may be slightly negative, down to -1 inclusive, but must stay
            // below 10. The fuel price below must lie between 0.5 and 5 inclusive.
            if (eingabe.DurchschnittspreisKwh is { } preis && (preis < -1m || preis >= 10m))
                f.Add("Fehler_Ladung_Preis");
            if (eingabe.KraftstoffpreisEurL is { } kraft && (kraft < 0.5m || kraft > 5m))
                f.Add("Fehler_Ladung_Kraftstoffpreis");
            if (eingabe.KmStand is { } stand && stand < 0) f.Add("Fehler_Ladung_KmStand");
            if (eingabe.KmGefahren is { } gefahren && gefahren < 0) f.Add("Fehler_Ladung_KmGefahren");
            if (eingabe.AkkuSocStart is { } s1 && (s1 < 0 || s1 > 100)
                || eingabe.AkkuSocEnde is { } s2 && (s2 < 0 || s2 > 100))
                f.Add("Fehler_Ladung_Soc");
            if (eingabe.Notizen is { Length: > 2000 }) f.Add("Fehler_Ladung_Notiz");
            // Null means no new location, but a name that is given and blank is an error. The
            // 100-character limit is checked on the untrimmed text.
            if (neuerOrt is not null && string.IsNullOrWhiteSpace(neuerOrt))
                f.Add("Fehler_Ladung_NeuerOrtLeer");
            if (neuerOrt is { Length: > 100 }) f.Add("Fehler_LadeOrt_Laenge");
            if (f.Count > 0) return Ergebnis.Fehler([.. f]);

            // Derived values are computed before the warning step so the negative-cost warning
            // sees the computed total and the same values are stored later.
            var verlauf = KmVerlauf(db, eingabe.FahrzeugId);
            var vorgaenger = LadeBerechnung.VorgaengerKmStand(verlauf, eingabe.Datum, eingabe.Id);
            var nachfolger = LadeBerechnung.NachfolgerKmStand(verlauf, eingabe.Datum, eingabe.Id);
            var gesamtkosten = LadeBerechnung.AutoGesamtkosten(
                eingabe.Gesamtkosten, eingabe.EnergieKwh, eingabe.DurchschnittspreisKwh);
            var kmGefahren = LadeBerechnung.AutoKmGefahren(
                eingabe.KmGefahren, eingabe.KmStand, vorgaenger);

            // When warnungenBestaetigt is false, any warning returns without saving. The caller
            // confirms and calls again with true, which skips this block.
            if (!warnungenBestaetigt)
            {
                var w = new List<string>();
                if (!LadeBerechnung.KmStandPlausibel(eingabe.KmStand, vorgaenger))
                    w.Add("Warnung_KmStand_Vorgaenger");
                if (eingabe.KmStand is { } ks && nachfolger is { } n && ks > n)
                    w.Add("Warnung_KmStand_Nachfolger");
                if (eingabe.AkkuSocStart is { } soc1 && eingabe.AkkuSocEnde is { } soc2
                    && soc2 < soc1)
                    w.Add("Warnung_Soc_Rueckwaerts");
                // fahrzeug cannot be null here, because a missing vehicle already returned an
                // error. Example: a 60 kWh battery times 1.15 gives 69 kWh, so an entry of 70 kWh
                // warns.
                if (fahrzeug!.AkkuKapazitaetKwh is { } akku
                    && eingabe.EnergieKwh > akku * LadeDienst.AkkuToleranz)
                    w.Add("Warnung_Energie_GroesserAkku");
                // Compared against today's date in the machine's local time.
                if (eingabe.Datum > DateOnly.FromDateTime(DateTime.Today))
                    w.Add("Warnung_Datum_Zukunft");
                if ((eingabe.DurchschnittspreisKwh is { } p && p < 0m)
                    || (gesamtkosten is { } gk && gk < 0m))
                    w.Add("Warnung_Preis_Negativ");
                if (w.Count > 0) return Ergebnis.Warnung([.. w]);
            }

            LadeVorgang ziel;
            // A new record is added to the context before its fields are set. An existing one is
            // loaded tracked through Find, so the assignments below become an update.
            if (eingabe.Id == 0)
            {
                ziel = new LadeVorgang();
                db.LadeVorgaenge.Add(ziel);
            }
            else
            {
                var gefunden = db.LadeVorgaenge.Find(eingabe.Id);
                if (gefunden == null) return Ergebnis.Fehler("Fehler_NichtGefunden");
                ziel = gefunden;
            }

            ziel.FahrzeugId = eingabe.FahrzeugId;
            ziel.LadeTypId = eingabe.LadeTypId;
            ziel.LadeOrtId = eingabe.LadeOrtId;
            // A given location name overrides the chosen LadeOrtId. A match among all locations is
            // reused; otherwise a new location of type Sonstig with the trimmed name is attached
            // and inserted by the same SaveChanges.
            if (neuerOrt is not null)
            {
                var vorhanden = LadeBerechnung.FindeLadeOrt(
                    [.. db.LadeOrte.AsNoTracking()], neuerOrt);
                if (vorhanden is not null) ziel.LadeOrtId = vorhanden.Id;
                else ziel.LadeOrt = new LadeOrt
                {
                    Bezeichnung = neuerOrt.Trim(),
                    OrtTyp = OrtTyp.Sonstig,
                };
            }
            ziel.Datum = eingabe.Datum;
            ziel.Startzeit = eingabe.Startzeit;
            ziel.Endzeit = eingabe.Endzeit;
            ziel.EnergieKwh = eingabe.EnergieKwh;
            ziel.DurchschnittspreisKwh = eingabe.DurchschnittspreisKwh;
            ziel.KraftstoffpreisEurL = eingabe.KraftstoffpreisEurL;
            // The derived total and distance are stored here, not the raw inputs.
            ziel.Gesamtkosten = gesamtkosten;
            ziel.KmStand = eingabe.KmStand;
            ziel.KmGefahren = kmGefahren;
            ziel.AkkuSocStart = eingabe.AkkuSocStart;
            ziel.AkkuSocEnde = eingabe.AkkuSocEnde;
            ziel.Notizen = Eingabe.Optional(eingabe.Notizen);

            // For a new record, EF Core sets the generated key on ziel during this save, so the
            // returned id refers to the stored row.
            db.SaveChanges();
            return Ergebnis.Erfolg(ziel.Id);
        }

        public Ergebnis Loeschen(int id)
        {
            using var db = kontext();
            // A missing id yields an error result instead of an attempted delete.
            var vorhanden = db.LadeVorgaenge.Find(id);
            if (vorhanden == null) return Ergebnis.Fehler("Fehler_NichtGefunden");
            db.LadeVorgaenge.Remove(vorhanden);
            db.SaveChanges();
            return Ergebnis.Erfolg();
        }
    }
}
