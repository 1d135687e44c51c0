using Avalonia.Media;

namespace RenveDex.Desktop.Design;

/// <summary>
/// Ein Messpunkt mit dazu passender X-Achsen-Beschriftung.
/// </summary>
public sealed record DiagrammPunkt(
    double X, double? A, double? B,
    string Beschriftung, string Tip,
    bool Gestrichelt = false, IBrush? PunktFarbe = null, string Oben = "");
