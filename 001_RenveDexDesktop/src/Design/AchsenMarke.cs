namespace RenveDex.Desktop.Design;

/// <summary>
/// Beschriftete Position auf der X-Achse.
/// </summary>
public sealed record AchsenMarke(double X, string Text);
