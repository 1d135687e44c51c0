using Avalonia.Controls;

namespace RenveDex.Desktop.Views;

/// <summary>
/// Inhalt für den Menüpunkt Ladeorte.
/// </summary>
public partial class LadeOrteView : UserControl
{
    /// <summary>
    /// Loads the markup; its compiled bindings expect a LadeOrteViewModel DataContext.
    /// </summary>
    public LadeOrteView() => InitializeComponent();
}
