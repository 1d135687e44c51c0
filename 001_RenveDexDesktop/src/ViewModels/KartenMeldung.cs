using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Hinweis/Fehler-Kasten, der einen Text anzeigt, bis er geschlossen wird.
/// </summary>
public sealed partial class KartenMeldung : ObservableObject
{
    /// <summary>Der aktuelle Text; <c>null</c> blendet den Kasten aus.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HatText))]
    private string? _text;

    /// <summary>Markiert eine Fehlermeldung.</summary>
    [ObservableProperty]
    private bool _istFehler;

    /// <summary>Ob ein Text zur Anzeige vorliegt.</summary>
    public bool HatText => !string.IsNullOrEmpty(Text);

    /// <summary>Zeigt einen Text an; <paramref name="fehler"/> kennzeichnet ihn als Fehler.</summary>
    public void Zeige(string text, bool fehler)
    {
        // An empty string hides the box just like null, since HatText checks for both.
        Text = text;
        // Always overwritten, so an earlier error flag never carries over to an info message.
        IstFehler = fehler;
    }

    /// <summary>Blendet den Kasten aus.</summary>
    [RelayCommand]
    public void Schliessen() => Text = null;
}
