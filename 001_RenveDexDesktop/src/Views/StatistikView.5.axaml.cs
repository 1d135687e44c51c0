/*
 * Binds the statistics view model from the service container, points the Strings resource's
 * Refresh command at it, and relays messenger notifications to the shell's parked flag and the
 * window's Topmost state.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RenveDex.Desktop.Core;
using RenveDex.Desktop.Messages;
using RenveDex.Desktop.Services;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop.Views;

public partial class StatistikView : UserControl
{
    public StatistikView()
    {
        InitializeComponent();
        DataContext = App.Services!.GetRequiredService<StatistikViewModel>();

        // When the resource is missing or is not a Translation, no Refresh command is attached.
        var translations = this.FindResource("Strings") as Core.Translation;
        if (translations is not null)
        {
            translations.Refresh = new RelayCommand(() =>
                ((StatistikViewModel)DataContext!).Refresh());
        }

        App.Messenger.Register<IsParkedChanged>(this, (o, e) =>
        {
            var shell = App.Services!.GetRequiredService<MainWindowViewModel>();
            shell.IsParked = e.IsParked;
        });
        App.Messenger.Register<ToggleAlwaysOnTop>(this, (o, e) =>
        {
            // VisualRoot is not a Window until the control sits inside one, so until then the
            // toggle message is ignored.
            if (VisualRoot is Window win)
            {
                win.Topmost = !win.Topmost;
            }
        });
    }
}
