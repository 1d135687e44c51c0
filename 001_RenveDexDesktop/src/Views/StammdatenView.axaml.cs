/*
 * Code-behind for an Avalonia user control; construction simply loads the XAML-defined content.
 */
using Avalonia.Controls;

namespace RenveDex.Desktop.Views;

public partial class StammdatenView : UserControl
{
    public StammdatenView() => InitializeComponent();
}
