/*
 * Declares a plain enum with four diagram kinds.
 */
namespace RenveDex.Desktop.Design;

/// <summary>
/// Members get implicit values 0 to 3 in declared order.
/// </summary>
public enum DiagrammArt { Linie, Treppe, Balken, ZweiAchsen }
