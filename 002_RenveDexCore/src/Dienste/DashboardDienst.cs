using RenveDex.Core.Daten;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using Microsoft.EntityFrameworkCore;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Lädt die Zahlen für die Übersichtsseite.
/// </summary>
public sealed class DashboardDienst(Func<ChargeLogDbContext> kontext)
{
	/// <summary>Anzahl letzter Ladungen die angezeigt werden.</summary>
	public const int AnzahlLetzte = 10;

	/// <param name="fahrzeugId">Fahrzeug welches angezeigt wird.</param>
	/// <param name="zeitraum">Gewählter Auswertungszeitraum.</param>
	/// <param name="heute">Bezugszeitpunkt (Randfälle testbar machen).</param>
	/// <param name="nettoFaktor">Faktor für den angepeilten Netto-Verbrauch.</param>
	public DashboardDaten Laden(int fahrzeugId, Zeitraum zeitraum, DateOnly heute, decimal nettoFaktor)
		=> Laden(fahrzeugId, zeitraum, heute, new Einstellungen { Ladeverlust = 1m - nettoFaktor });

	/// <summary>Variante mit vollen Einstellungen — für den Vergleich mit einem Verbrenner.</summary>
	public DashboardDaten Laden(int fahrzeugId, Zeitraum zeitraum, DateOnly heute, Einstellungen einstellungen)
	{
		using var db = kontext();

		var fahrzeuge = db.Fahrzeuge.AsNoTracking().OrderBy(f => f.Kennzeichen).ToList();
		var ladungen = db.LadeVorgaenge.AsNoTracking().Include(l => l.LadeTyp).Include(l => l.LadeOrt).ToList();
		// A lookup returns an empty sequence for an unknown key, so a vehicle without sessions, or
		// an unknown fahrzeugId, gets empty figures instead of an exception.
		var jeFahrzeug = ladungen.ToLookup(l => l.FahrzeugId);

		// Auswahl-Liste: alle aktiven Fahrzeuge, plus das gewählte — ist es deaktiviert,
		// fehlte es sonst und der Auswahlknauf zeigte einen falschen Namen.
		var karten = fahrzeuge
			.Where(f => f.Aktiv || f.Id == fahrzeugId)
			.Select(f =>
			{
				var eigene = jeFahrzeug[f.Id].ToList();
				// Only sessions with a recorded end charge count here. Sessions on the same date
				// are ordered by the higher Id.
				var letzte = eigene.Where(x => x.AkkuSocEnde != null).OrderByDescending(x => x.Datum).ThenByDescending(x => x.Id).FirstOrDefault();
				return new FahrzeugKarte(
					f.Id,
					f.Kennzeichen,
					$"{f.Marke} {f.Modell}",
					f.Aktiv,
					f.AkkuKapazitaetKwh,
					LadeBerechnung.AktuellerKmStand(f, eigene),
					letzte?.AkkuSocEnde,
					eigene.Count > 0 ? eigene.Max(x => x.Datum) : null);
			})
			.ToList();

		var eigene = jeFahrzeug[fahrzeugId].ToList();
		var grenzen = ZeitraumGrenzen.Fuer(zeitraum, heute);

		var aktuell = Kennzahlen.Aus(eigene.Where(l => grenzen.Enthaelt(l.Datum)));
		Kennzahlen? vormonat = null;
		// The previous month is only loaded for the current month. Otherwise Vormonat stays null
		// and every trend is null.
		if (zeitraum == Zeitraum.Monat)
		{
			var vm = ZeitraumGrenzen.Vormonat(heute);
			vormonat = Kennzahlen.Aus(eigene.Where(l => vm.Enthaelt(l.Datum)));
		}

		// This always produces 12 entries for the year of heute. A month without sessions sums to
		// 0.
		var monate = Enumerable.Range(1, 12)
			.Select(m => new MonatsWert(m, eigene.Where(l => l.Datum.Year == heute.Year && l.Datum.Month == m).Sum(l => l.EnergieKwh)))
			.ToList();

		var letzte = eigene
			.OrderByDescending(l => l.Datum).ThenByDescending(l => l.Id)
			.Take(AnzahlLetzte)
			.Select(LadeDienst.Zeile)
			.ToList();

		// If the vehicle is missing, the comparison receives null consumption.
		return new DashboardDaten(
			grenzen,
			aktuell,
			vormonat,
			aktuell.VerbrauchNettoKwhPro100Km(einstellungen.NettoFaktor),
			monate,
			heute.Year,
			karten,
			letzte)
		{
			// Ladestatistik — die gesamte Zeit, unabhängig vom Zeitraum oben.
			Gesamt = Kennzahlen.Aus(eigene),
			ErsteLadung = eigene.Count > 0 ? eigene.Min(l => l.Datum) : null,
			Vergleich = VerbrennerVergleich.Berechnen(
				eigene,
				fahrzeuge.FirstOrDefault(f => f.Id == fahrzeugId)?.VergleichVerbrauchLPro100Km,
				einstellungen)
		};
	}
}
