/*
 * Avalonia user control whose code-behind only loads its XAML layout.
 */
using Avalonia.Controls;

namespace RenveDex.Desktop.Views;

public partial class StatistikView : UserControl
{
    /// <summary>
    /// Without InitializeComponent the markup is never loaded and the control shows nothing.
    /// </summary>
    public StatistikView() => InitializeComponent();
}
