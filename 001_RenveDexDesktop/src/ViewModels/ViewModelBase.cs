using CommunityToolkit.Mvvm.ComponentModel;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Basis aller ViewModels.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
}
