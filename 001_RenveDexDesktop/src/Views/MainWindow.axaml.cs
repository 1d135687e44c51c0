/*
 * Code-behind for an Avalonia window whose layout comes from paired axaml markup.
 */
using Avalonia.Controls;

namespace RenveDex.Desktop.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        // Builds the markup's controls; they don't exist before this call.
        InitializeComponent();
    }
}
