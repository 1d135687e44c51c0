using Avalonia.Media;

namespace RenveDex.Desktop.Design;

/// <summary>
/// Symbole als Pfad-Geometrie aus SVG-Pfaddaten (24×24-Raster).
/// </summary>
public static class Symbole
{
    public static Geometry Get(string pfadDaten) => Geometry.Parse(pfadDaten);
}
