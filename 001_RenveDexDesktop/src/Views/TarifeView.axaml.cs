/*
 * Avalonia user control whose code-behind only loads its markup-defined layout.
 */
using Avalonia.Controls;
using RenveDex.Desktop.Lokalisierung;

namespace RenveDex.Desktop.Views;

public partial class TarifeView : UserControl
{
    /// <summary>
    /// Without InitializeComponent, the controls declared in the markup are never created.
    /// </summary>
    public TarifeView() => InitializeComponent();
}
