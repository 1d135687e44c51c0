/*
 * Pressing Escape in the window calls Handle on the view model's CloseInteraction, if one is set.
 */
using Avalonia.Controls;
using Avalonia.Input;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();

        // Keys already handled by a child control, such as a focused input, never reach OnKeyDown.
        AddHandler(KeyDownEvent, OnKeyDown, handledEventsToo: false);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape)
            return;

        if (DataContext is MainWindowViewModel { CloseInteraction: { } interaction })
            interaction.Handle();
    }
}
