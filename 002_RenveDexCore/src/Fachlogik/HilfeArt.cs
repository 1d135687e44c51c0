namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Art eines Hilfeabschnitts.
/// </summary>
public enum HilfeArt { Absatz, Ueberschrift, Punkt }
