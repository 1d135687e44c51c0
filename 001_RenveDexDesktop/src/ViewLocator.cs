/*
 * Resolves a view for any ViewModelBase by name. It swaps "ViewModel" for "View" in the full type
 * name, creates that type, and shows a TextBlock naming the type when none exists.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop;

public sealed class ViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        if (param is null)
            return null;

        // Every occurrence is replaced, including in the namespace, so
        // RenveDex.Desktop.ViewModels.MainWindowViewModel becomes
        // RenveDex.Desktop.Views.MainWindowView.
        var name = param.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        var type = Type.GetType(name);

        // The found view needs a public parameterless constructor for Activator.CreateInstance.
        return type != null ? (Control)Activator.CreateInstance(type)! : new TextBlock { Text = "View nicht gefunden: " + name };
    }

    public bool Match(object? data) => data is ViewModelBase;
}
