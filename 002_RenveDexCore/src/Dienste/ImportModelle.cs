/*
 * Sealed positional records hold imported vehicles, charge types, charging locations and tariffs
 * as immutable values with value equality, and nullable members mark values that may be missing.
 */
namespace RenveDex.Core.Dienste;

public sealed record ImportFahrzeug(
    int Id,
    string Kennzeichen,
    string Marke,
    string Modell,
    int? Baujahr,
    decimal? AkkuKwh,
    int Erstkilometerstand,
    string Farbe,
    string? Vin);

public sealed record ImportLadeTyp(
    int Id,
    string Kuerzel,
    string Bezeichnung,
    decimal? MaxLeistungKw,
    string Stromtyp);

public sealed record ImportLadeOrt(
    int Id,
    string Bezeichnung,
    string? Adresse,
    string? Plz,
    string? Ort,
    double? Latitude,
    double? Longitude,
    string? Betreiber,
    string? TarifInfo,
    string OrtTyp);

/// <summary>
/// Nothing in this record ties LadeOrtId to an existing ImportLadeOrt or requires GueltigAb to fall
/// before GueltigBis.
/// </summary>
public sealed record ImportTarif(
    int Id,
    int LadeOrtId,
    DateOnly GueltigAb,
    DateOnly? GueltigBis,
    decimal PreisKwh,
    string? Beschreibung);
