/*
 * Builds four shared brush pairs once, when the class is first used. Neu wraps each packed colour
 * value in an immutable solid brush, so every caller reads the same Paar instance and none can
 * change it.
 */
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace RenveDex.Desktop.Design;

/// <summary>
/// Farbpaare der Symbol-Chips: heller Hintergrund und kräftige Linie.
/// </summary>
public static class ChipFarben
{
    public sealed record Paar(IBrush Hintergrund, IBrush Linie);

    public static Paar Blau { get; } = Neu(0xFFE3EDFF, 0xFF1D4ED8);
    public static Paar Orange { get; } = Neu(0xFFFFEDD5, 0xFFC2410C);
    public static Paar Gruen { get; } = Neu(0xFFDCFCE7, 0xFF15803D);
    public static Paar Lila { get; } = Neu(0xFFEDE9FE, 0xFF6D28D9);

    private static Paar Neu(uint hintergrund, uint linie) =>
        new(new ImmutableSolidColorBrush(hintergrund), new ImmutableSolidColorBrush(linie));
}
