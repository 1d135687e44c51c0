using System;

namespace RenveDex.Core.Dienste;

/// <summary>
/// Fahrzeug mit seinen Ladungsdaten – für die Übersichtsliste.
/// </summary>
public sealed class FahrzeugUebersicht
{
    /// <summary>
    /// Identity of a vehicle on the vehicles page: FahrzeugeViewModel matches list entries after a
    /// reload by this value alone.
    /// </summary>
    public string Kennzeichen { get; set; } = string.Empty;

    public string Marke { get; set; } = string.Empty;

    public string Modell { get; set; } = string.Empty;

    /// <summary>
    /// Nominale Akkukapazität in kWh (gespeichertes „Akku“-Feld). Null, wenn keine Zahl.
    /// </summary>
    public decimal? AkkuKwh { get; set; }

    /// <summary>
    /// Aktueller Kilometerstand: der höchste erfasste Wert, sonst Anfangs-KM.
    /// </summary>
    public int KmAktuell { get; set; }

    /// <summary>
    /// Anzahl der erfassten Ladevorgänge.
    /// </summary>
    public int AnzahlLadungen { get; set; }

    /// <summary>
    /// Datum der letzten Ladung, null wenn noch keine Ladung erfasst wurde.
    /// </summary>
    public DateOnly? LetzteLadung { get; set; }

    /// <summary>
    /// Nicht ausgemusterte Fahrzeuge sind aktiv (Standard im System).
    /// </summary>
    public bool Aktiv { get; set; } = true;

    /// <summary>
    /// The vehicles page writes this with invariant culture, e.g. 14.5 becomes "14.5". It swaps the
    /// dot for a comma when filling its form.
    /// </summary>
    public string VergleichVerbrauch { get; set; } = string.Empty;

    /// <summary>
    /// The vehicles page fills its km field from KmAktuell rather than from this property.
    /// </summary>
    public string Erstkm { get; set; } = string.Empty;

    public string Akku { get; set; } = string.Empty;

    public string Baujahr { get; set; } = string.Empty;
    public string Farbe { get; set; } = string.Empty;
    public string Vin { get; set; } = string.Empty;
}
