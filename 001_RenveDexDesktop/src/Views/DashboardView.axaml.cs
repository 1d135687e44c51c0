/*
 * Avalonia user control code-behind whose only logic loads its markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace RenveDex.Desktop.Views;

public partial class DashboardView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the control tree from the paired AXAML.
    /// </summary>
    public DashboardView() => InitializeComponent();
}
