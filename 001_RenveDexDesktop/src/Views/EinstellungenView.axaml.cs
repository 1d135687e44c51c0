/*
 * Avalonia user control whose content comes entirely from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace RenveDex.Desktop.Views;

public partial class EinstellungenView : UserControl
{
    public EinstellungenView()
    {
        // Loads the paired XAML; the child controls exist only after this call.
        InitializeComponent();
    }
}
