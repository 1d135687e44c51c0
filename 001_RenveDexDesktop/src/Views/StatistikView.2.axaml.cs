/*
 * Builds, in code, the visual for one row of a key-figure table: the template calls
 * ErstelleKennzahlZeile for each KennzahlZeile, which binds a label and seven value cells by
 * property name inside a styled Border.
 */
using RenveDex.Desktop.ViewModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;

namespace RenveDex.Desktop.Views;

public partial class StatistikView : UserControl
{
    /// <summary>
    /// Order here sets column order, and each name is a binding path on the row's data context.
    /// </summary>
    private static readonly string[] WertSpalten =
    {
        "Ladungen",
        "Kwh",
        "Kosten",
        "EurProKwh",
        "Km",
        "Verbrauch",
        "EurPro100"
    };

    public static FuncDataTemplate<KennzahlZeile> KennzahlZeilenVorlage { get; } =
        new FuncDataTemplate<KennzahlZeile>((_, _) => ErstelleKennzahlZeile());

    private static Control ErstelleKennzahlZeile()
    {
        // Column 0 is 120 wide for the label; the seven star columns match WertSpalten, so adding
        // a name needs another "*".
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("120,*,*,*,*,*,*,*")
        };
        // Sets class "summe" while Summe is true, so styles can mark total rows.
        grid.BindClass("summe", new Binding("Summe"), null);

        var bezeichnung = new TextBlock();
        Grid.SetColumn(bezeichnung, 0);
        bezeichnung.Bind(TextBlock.TextProperty, new Binding("Bezeichnung"));
        grid.Children.Add(bezeichnung);

        for (var i = 0; i < WertSpalten.Length; i++)
        {
            var zelle = new TextBlock();
            // Offset by one because column 0 holds the label.
            Grid.SetColumn(zelle, i + 1);
            zelle.Classes.Add("rechts");
            zelle.Bind(TextBlock.TextProperty, new Binding(WertSpalten[i]));
            grid.Children.Add(zelle);
        }

        var rahmen = new Border
        {
            Padding = new Thickness(8, 3, 8, 3),
            Child = grid
        };
        // The class "zeile" lets styles target every row border.
        rahmen.Classes.Add("zeile");
        return rahmen;
    }
}
