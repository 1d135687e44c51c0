using RenveDex.Core.Fachlogik;

namespace RenveDex.Core.Dienste;

/// <summary>Alles was das Dashboard braucht.</summary>
public sealed record DashboardDaten(
	ZeitraumGrenzen Grenzen,
	Kennzahlen Aktuell,
	Kennzahlen? Vormonat,
	decimal? VerbrauchNetto,
	IReadOnlyList<MonatsWert> MonateKwh,
	int Jahr,
	IReadOnlyList<FahrzeugKarte> Fahrzeuge,
	IReadOnlyList<LadungZeile> LetzteLadungen)
{
	/// <summary>Trend gegenüber Vormonat in Prozent — <c>null</c> wenn kein Vergleich möglich ist.</summary>
	public int? TrendKwh => Vormonat is null ? null : LadeBerechnung.TrendProzent(Aktuell.Kwh, Vormonat.Kwh);
	/// <summary>Trend gegenüber Vormonat in Prozent — <c>null</c> wenn kein Vergleich möglich ist.</summary>
	public int? TrendKosten => Vormonat is null ? null : LadeBerechnung.TrendProzent(Aktuell.Kosten, Vormonat.Kosten);
	/// <summary>Trend gegenüber Vormonat in Prozent — <c>null</c> wenn kein Vergleich möglich ist.</summary>
	public int? TrendKm => Vormonat is null ? null : LadeBerechnung.TrendProzent(Aktuell.Km, Vormonat.Km);
	/// <summary>Alle Ladungen über die gesamte Zeit — für die Ladestatistik am Dashboard.</summary>
	public Kennzahlen Gesamt { get; init; } = Kennzahlen.Leer;
	/// <summary>Datum der allerersten Ladung — <c>null</c> wenn das Auto noch nie geladen hat.</summary>
	public DateOnly? ErsteLadung { get; init; }
	/// <summary>Vergleich mit einem Verbrenner.</summary>
	public VerbrennerVergleich Vergleich { get; init; }
}
