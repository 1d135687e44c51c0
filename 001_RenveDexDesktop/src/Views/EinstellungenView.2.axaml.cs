using Avalonia.Controls;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop.Views;

/// <summary>
/// Die Einstellungen-Ansicht: Lizenz, Rechenwerte und Sprache, Darstellung,
/// Datensicherung mit Wiederherstellung, CSV-Export, Import, Updates,
/// Handbücher, rechtliche Hinweise und Programminformationen.
/// </summary>
public partial class EinstellungenView : UserControl
{
    public EinstellungenView()
    {
        // Loads the markup, whose compiled bindings expect an EinstellungenViewModel as
        // DataContext.
        InitializeComponent();
    }
}
