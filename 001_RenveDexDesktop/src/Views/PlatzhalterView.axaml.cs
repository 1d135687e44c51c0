/*
 * Avalonia user control code-behind whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace RenveDex.Desktop.Views;

public partial class PlatzhalterView : UserControl
{
    public PlatzhalterView() => InitializeComponent();
}
