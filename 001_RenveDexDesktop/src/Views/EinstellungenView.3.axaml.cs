/*
 * Builds two static Avalonia data templates for the settings view. ZeilenVorlage lays out one row
 * as a four-column grid bound to named properties of the row object. HinweisVorlage renders the
 * item itself as wrapped orange text. Each template's factory ignores both arguments and builds
 * fresh controls every time a template is applied.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace RenveDex.Desktop.Views;

public partial class EinstellungenView : UserControl
{
    /// <summary>
    /// Bindings resolve by property name at runtime, so any row object exposing Name, Zeit,
    /// Groesse and Pfad fills the columns; a missing property leaves its cell empty.
    /// </summary>
    public static FuncDataTemplate<object> ZeilenVorlage { get; } = new((_, _) =>
    {
        // The first three columns are fixed at 400, 130 and 80 units, and the star column takes
        // whatever width remains. The path text is therefore the only one squeezed on narrow
        // windows.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("400,130,80,*") };

        var name = new TextBlock();
        Grid.SetColumn(name, 0);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        grid.Children.Add(name);

        var datum = new TextBlock { Opacity = 0.7 };
        Grid.SetColumn(datum, 1);
        datum.Bind(TextBlock.TextProperty, new Binding("Zeit"));
        grid.Children.Add(datum);

        var groesse = new TextBlock { Opacity = 0.7 };
        groesse.Classes.Add("rechts");
        Grid.SetColumn(groesse, 2);
        groesse.Bind(TextBlock.TextProperty, new Binding("Groesse"));
        grid.Children.Add(groesse);

        // Because the star column's width is bounded by the grid, long paths are cut with an
        // ellipsis instead of overflowing.
        var pfad = new TextBlock
        {
            Opacity = 0.6,
            FontSize = 12,
            Margin = new Thickness(16, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(pfad, 3);
        pfad.Bind(TextBlock.TextProperty, new Binding("Pfad"));
        grid.Children.Add(pfad);

        return grid;
    });

    public static FuncDataTemplate<object> HinweisVorlage { get; } = new((_, _) =>
    {
        var text = new TextBlock
        {
            Foreground = Brushes.DarkOrange,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        // A path-less Binding targets the DataContext itself, so the whole item is shown through
        // its text conversion.
        text.Bind(TextBlock.TextProperty, new Binding());
        return text;
    });
}
