namespace RenveDex.Desktop.Views {
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Data;
    using Avalonia.Media;

    public partial class LadungenView : UserControl
    {
        private static Control ErstelleLadungZeile()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("90,95,45,*,75,70,75,80,60,80,*")
            };

            grid.Children.Add(ErstelleSpalte(0, "DatumAnzeige", "{0:dd.MM.yyyy}", false));
            grid.Children.Add(ErstelleSpalte(1, "ZeitAnzeige", null, false));

            var bahnhoefe = ErstelleSpalte(2, "BahnhoefeAnzeige", null, false);
            bahnhoefe.FontWeight = FontWeight.SemiBold;
            grid.Children.Add(bahnhoefe);

            var station = ErstelleSpalte(3, "StationAnzeige", null, false);
            station.TextTrimming = TextTrimming.CharacterEllipsis;
            grid.Children.Add(station);

            grid.Children.Add(ErstelleSpalte(4, "KmAnzeige", "{0:N2}", true));
            grid.Children.Add(ErstelleSpalte(5, "EnergieAnzeige", "{0:N3}", true));
            grid.Children.Add(ErstelleSpalte(6, "KostenEurAnzeige", "{0:N2} €", true));
            grid.Children.Add(ErstelleSpalte(7, "SocStart", "{0:N0}", true));
            grid.Children.Add(ErstelleSpalte(8, "SocStop", "{0:N0}", true));
            grid.Children.Add(ErstelleSpalte(9, "Vorzeichen", null, true));

            var notiz = ErstelleSpalte(10, "Notiz", null, false);
            notiz.Bind(ToolTip.TipProperty, new Binding("Notiz"));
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
