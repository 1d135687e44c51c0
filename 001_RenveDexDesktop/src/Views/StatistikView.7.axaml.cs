/*
 * Builds the statistics view's summary cards in code and provides panel templates for laying them
 * out. KartenVorlage makes a fresh card for each KpiKarte item through ErstelleKarte, and that
 * card's controls bind by name to the item's Titel, SymbolFarbe, Icon, ChipHintergrund, Wert and
 * Unter properties. Look and spacing come mostly from style classes added to the controls and from
 * the TextGedaempft resource.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using RenveDex.Desktop.ViewModels;
using Path = Avalonia.Controls.Shapes.Path;

namespace RenveDex.Desktop.Views;

/// <summary>
/// Statistik-Ansicht: Zusammenfassungskarten mit Titel, Symbol, Wert und Beschriftung.
/// </summary>
public partial class StatistikView : UserControl
{
    /// <summary>
    /// Builds a new card per item; bindings resolve against each card's KpiKarte data
    /// context.
    /// </summary>
    public static readonly FuncDataTemplate<KpiKarte> KartenVorlage =
        new((_, _) => ErstelleKarte());

    /// <summary>
    /// UniformGrid splits the width into 12 equal cells and fills them row by row, so a 13th item
    /// starts a second row.
    /// </summary>
    public static readonly FuncTemplate<Panel?> ErstesRasterPanel =
        new(() => new UniformGrid { Columns = 12 });

    /// <summary>
    /// Same layout as the first grid; each Build call runs the lambda again, so the two templates
    /// never share a panel instance.
    /// </summary>
    public static readonly FuncTemplate<Panel?> ZweitesRasterPanel =
        new(() => new UniformGrid { Columns = 12 });

    public static readonly FuncTemplate<Panel?> ZeilenPanel =
        new(() => new StackPanel { Orientation = Orientation.Horizontal });

    public static readonly FuncTemplate<Panel?> EngesZeilenPanel =
        new(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 });

    private static Control ErstelleKarte()
    {
        var titel = new TextBlock
        {
            FontSize = 13,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap
        };
        titel.Bind(TextBlock.TextProperty, new Binding("Titel"));
        // The foreground follows the TextGedaempft resource as found from the title's place in the
        // tree, so it updates whenever that resource changes.
        titel.Bind(TextBlock.ForegroundProperty, titel.GetResourceObservable("TextGedaempft"));

        var symbol = new Path { StrokeThickness = 2.2 };
        symbol.Classes.Add("symbol");
        symbol.Bind(Shape.StrokeProperty, new Binding("SymbolFarbe"));
        symbol.Bind(Path.DataProperty, new Binding("Icon"));

        // The icon geometry is drawn in a 24 by 24 space; the Viewbox scales it to 18 by 18, a
        // factor of 0.75, so the 2.2 stroke renders at about 1.65.
        var leinwand = new Canvas { Width = 24, Height = 24 };
        leinwand.Children.Add(symbol);

        var chip = new Border
        {
            Child = new Viewbox { Width = 18, Height = 18, Child = leinwand }
        };
        // Column 1 is the Auto column, so the chip keeps its own width at the right while the
        // title fills the star column and wraps.
        Grid.SetColumn(chip, 1);
        chip.Classes.Add("chip");
        chip.Classes.Add("klein");
        chip.Bind(Border.BackgroundProperty, new Binding("ChipHintergrund"));

        var kopf = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        kopf.Children.Add(titel);
        kopf.Children.Add(chip);

        var wert = new TextBlock { FontSize = 26, TextWrapping = TextWrapping.Wrap };
        wert.Classes.Add("zahl");
        wert.Bind(TextBlock.TextProperty, new Binding("Wert"));

        var beschriftung = new TextBlock { TextWrapping = TextWrapping.Wrap };
        beschriftung.Classes.Add("klein");
        beschriftung.Bind(TextBlock.TextProperty, new Binding("Unter"));

        var inhalt = new StackPanel { Spacing = 6 };
        inhalt.Children.Add(kopf);
        inhalt.Children.Add(wert);
        inhalt.Children.Add(beschriftung);

        // The right margin of 18 is taken from inside each card's slot, which keeps adjacent cards
        // apart.
        var karte = new Border
        {
            Margin = new Thickness(0, 0, 18, 0),
            Child = inhalt
        };
        karte.Classes.Add("karte");
        karte.Classes.Add("heben");
        return karte;
    }
}
