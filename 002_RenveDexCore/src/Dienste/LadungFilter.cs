namespace RenveDex.Core.Dienste;

/// <summary>
/// Filterkriterien zur Suche nach Lade-Ereignissen (Kapitel 6.2). Ein Feld ist
/// jeweils optional; alle aktiven Kriterien werden mit UND verknüpft.
/// </summary>
public sealed record LadungFilter(
    int FahrzeugId,
    DateOnly? Von = null,
    DateOnly? Bis = null,
    int? LadeTypId = null,
    int? LadeOrtId = null,
    LadungSortierung Sortierung = LadungSortierung.DatumAbsteigend);
