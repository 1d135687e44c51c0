/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop.Views;

public partial class StatistikView : UserControl
{
    public StatistikView()
    {
        // Without this call none of the markup's controls are created.
        InitializeComponent();
    }
}
