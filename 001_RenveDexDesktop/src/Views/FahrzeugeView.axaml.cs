/*
 * Avalonia user control whose constructor builds its layout from paired markup.
 */
using Avalonia.Controls;

using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop.Views;

public partial class FahrzeugeView : UserControl
{
    public FahrzeugeView()
    {
        // Without this call, the view shows none of its markup.
        InitializeComponent();
    }
}
