/*
 * Builds in code a row template that shows a KennzahlZeile's values as equal-width text cells with
 * the rechts class, each bound by property name. The column list and the cell bindings both come
 * from ZeilenWerte, so they stay in step.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Desktop.Views;

public partial class StatistikView : UserControl
{
    private static readonly string[] ZeilenWerte =
    {
        "Ladungen",
        "Kwh",
        "Kosten",
        "EurProKwh",
        "Km",
        "Verbrauch",
        "EurPro100"
    };

    /// <summary>The value cells of a row without label, for the fleet table.</summary>
    public static FuncDataTemplate<KennzahlZeile> WerteVorlage { get; } = new((_, _) => BuildStatistikZeile());

    private static Control BuildStatistikZeile()
    {
        var grid = new Grid();

        // Column 0 is zero pixels wide and keeps the label's place empty, so value i lands in
        // column i + 1, and seven values give eight columns.
        var spalten = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(0, GridUnitType.Pixel))
        };
        for (var i = 0; i < ZeilenWerte.Length; i++)
            spalten.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
        grid.ColumnDefinitions = spalten;

        // Rows whose Summe is true get the summe class, which marks the highlighted total row.
        grid.BindClass("summe", new Binding("Summe"), null!);

        for (var i = 0; i < ZeilenWerte.Length; i++)
        {
            var zelle = new TextBlock();
            grid.Children.Add(zelle);
            Grid.SetColumn(zelle, i + 1);
            zelle.Classes.Add("rechts");
            zelle.Bind(TextBlock.TextProperty, new Binding(ZeilenWerte[i]));
        }

        return grid;
    }
}
