namespace RenveDex.Desktop.Views {
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Data;
    using Avalonia.Media;

    public partial class LadungenView : UserControl
    {
        private static Control ZeileAufbauen()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("90,95,45,*,75,70,75,80,60,80,*")
            };

            grid.Children.Add(ErstelleSpalte(0, "Datum", "{0:dd.MM.yyyy}", false));
            grid.Children.Add(ErstelleSpalte(1, "ZeitText", null, false));

            var bahnhoefe = ErstelleSpalte(2, "TypKuerzel", null, false);
            bahnhoefe.FontWeight = FontWeight.SemiBold;
            grid.Children.Add(bahnhoefe);

            var station = ErstelleSpalte(3, "OrtName", null, false);
            station.TextTrimming = TextTrimming.CharacterEllipsis;
            grid.Children.Add(station);

            grid.Children.Add(ErstelleSpalte(4, "EnergieKwh", "{0:N2}", true));
            grid.Children.Add(ErstelleSpalte(5, "PreisKwh", "{0:N3}", true));
            grid.Children.Add(ErstelleSpalte(6, "Gesamtkosten", "{0:N2} €", true));
            grid.Children.Add(ErstelleSpalte(7, "KmStand", "{0:N0}", true));
            grid.Children.Add(ErstelleSpalte(8, "KmGefahren", "{0:N0}", true));
            grid.Children.Add(ErstelleSpalte(9, "SocText", null, true));

            var notiz = ErstelleSpalte(10, "NotizKurz", null, false);
            notiz.Bind(ToolTip.TipProperty, new Binding("Notizen"));
            notiz.Margin = new Thickness(12, 0, 0, 0);
            notiz.TextTrimming = TextTrimming.CharacterEllipsis;
            notiz.Opacity = 0.8;
            grid.Children.Add(notiz);

            return grid;
        }

        private static TextBlock ErstelleSpalte(int spalte, string pfad, string format, bool rechts)
        {
            var textBlock = new TextBlock();
            Grid.SetColumn(textBlock, spalte);
            if (rechts)
            {
                textBlock.Classes.Add("rechts");
            }

            var binding = new Binding(pfad);
            if (format != null)
            {
                binding.StringFormat = format;
            }
            textBlock.Bind(TextBlock.TextProperty, binding);
            return textBlock;
        }
    }
}
