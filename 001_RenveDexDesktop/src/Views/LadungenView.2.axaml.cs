/*
 * Builds the charging-records screen entirely in code: a six-row grid whose star column is capped
 * at 1250 and whose auto-width second column holds the side form. Each builder returns a control
 * already placed in its grid cell, and every changing value comes from a path-only Binding
 * resolved against the inherited DataContext, so the view keeps no state of its own. Captions go
 * through Uebersetze, while data, visibility, enabled state and commands go through Binde. The
 * list header and the totals row share Spalten so their columns line up.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using RenveDex.Core.Dienste;
using RenveDex.Desktop.Lokalisierung;

namespace RenveDex.Desktop.Views;

/// <summary>
/// Ladungen: Filterkarte, Liste mit Summenzeile, Löschabfrage und
/// seitliches Formular zum Erfassen und Bearbeiten.
/// </summary>
public partial class LadungenView : UserControl
{
    /// <summary>
    /// Eleven column widths, indices 0 to 10, matching the Spaltenkopf calls in Liste; the two star
    /// columns, Ort at 3 and Notizen at 10, split the leftover width equally, so adding or removing
    /// a width shifts every index used in the header and totals rows.
    /// </summary>
    private const string Spalten = "90,95,45,*,75,70,75,80,60,80,*";

    public LadungenView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Rows are 0 header, 1 vehicle hint or filter card, 2 action bar, 3 list (the only star row),
    /// 4 delete prompt and 5 message line; the form sits in column 1 across rows 2 to 5, so hiding
    /// it leaves the auto column with no visible content to size to.
    /// </summary>
    private void InitializeComponent()
    {
        var raster = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,*,Auto,Auto"),
        };
        raster.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MaxWidth = 1250 });
        raster.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        raster.Children.Add(Kopfzeile());
        raster.Children.Add(KeinFahrzeugHinweis());
        raster.Children.Add(Filterkarte());
        raster.Children.Add(Aktionsleiste());
        raster.Children.Add(Liste());
        raster.Children.Add(LoeschAbfrage());
        raster.Children.Add(Meldungszeile());
        raster.Children.Add(Formular());

        Content = raster;
    }

    /// <summary>
    /// Only this header and the filter card span both columns; every other section stays in column
    /// 0 beside the form.
    /// </summary>
    private static Control Kopfzeile()
    {
        var titel = new TextBlock();
        titel.Classes.Add("seitentitel");
        Uebersetze(titel, TextBlock.TextProperty, "Nav_Ladungen");

        var hinweisText = new TextBlock();
        Binde(hinweisText, TextBlock.TextProperty, "TestphaseText");

        // Top alignment keeps the hint border from stretching to the height of the larger title
        // text.
        var hinweis = new Border
        {
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 4, 0, 0),
            Child = hinweisText,
        };
        hinweis.Classes.Add("hinweis");
        // The hint box is hidden whenever HatTestphaseText is false, even if TestphaseText still
        // holds text.
        Binde(hinweis, Visual.IsVisibleProperty, "HatTestphaseText");

        var kopf = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 24 };
        Grid.SetRow(kopf, 0);
        Grid.SetColumnSpan(kopf, 2);
        kopf.Children.Add(titel);
        kopf.Children.Add(hinweis);
        return kopf;
    }

    private static Control KeinFahrzeugHinweis()
    {
        var leer = new TextBlock();
        Grid.SetRow(leer, 1);
        leer.Classes.Add("leer");
        Uebersetze(leer, TextBlock.TextProperty, "Ladung_KeinFahrzeug");
        Binde(leer, Visual.IsVisibleProperty, "!HatFahrzeuge");
        return leer;
    }

    /// <summary>
    /// Each filter control writes its selection or date back to its own Filter property on the view
    /// model; the combo items come from separate source collections, so a filter only offers what
    /// those collections contain.
    /// </summary>
    private static Control Filterkarte()
    {
        var fahrzeug = Auswahl("Fahrzeuge", "FilterFahrzeug");
        fahrzeug.MinWidth = 240;

        var von = Datum("FilterVon");
        von.Width = 140;

        var bis = Datum("FilterBis");
        bis.Width = 140;

        var typ = Auswahl("FilterTypen", "FilterTyp");
        typ.MinWidth = 100;

        var ort = Auswahl("FilterOrte", "FilterOrt");
        ort.MinWidth = 180;

        var sortierung = Auswahl("Sortierungen", "FilterSortierung");
        sortierung.MinWidth = 200;

        // Bottom alignment plus a 4-pixel bottom margin lines the reset button up with the inputs,
        // which sit below their labels inside each Filterfeld.
        var zuruecksetzen = Schaltflaeche("Aktion_FilterZuruecksetzen", "FilterZuruecksetzenCommand");
        zuruecksetzen.VerticalAlignment = VerticalAlignment.Bottom;
        zuruecksetzen.Margin = new Thickness(0, 0, 0, 4);

        // A WrapPanel moves fields to a new line when the card becomes narrower than the combined
        // minimum widths, instead of clipping them.
        var leiste = new WrapPanel();
        leiste.Children.Add(Filterfeld("Filter_Fahrzeug", fahrzeug));
        leiste.Children.Add(Filterfeld("Filter_Von", von));
        leiste.Children.Add(Filterfeld("Filter_Bis", bis));
        leiste.Children.Add(Filterfeld("Filter_Typ", typ));
        leiste.Children.Add(Filterfeld("Filter_Ort", ort));
        leiste.Children.Add(Filterfeld("Filter_Sortierung", sortierung));
        leiste.Children.Add(zuruecksetzen);

        var karte = new Border
        {
            Padding = new Thickness(14, 4, 14, 10),
            Margin = new Thickness(0, 0, 0, 14),
            Child = leiste,
        };
        Grid.SetRow(karte, 1);
        Grid.SetColumnSpan(karte, 2);
        karte.Classes.Add("karte");
        Binde(karte, Visual.IsVisibleProperty, "HatFahrzeuge");
        return karte;
    }

    private static Control Aktionsleiste()
    {
        var neu = Schaltflaeche("Aktion_Neu", "NeuCommand");
        neu.Classes.Add("accent");
        // Avalonia enables a button only when both IsEnabled and its command's CanExecute allow
        // it, so this binding adds a second condition on top of the command.
        Binde(neu, InputElement.IsEnabledProperty, "NeuMoeglich");

        var bearbeiten = Schaltflaeche("Aktion_Bearbeiten", "BearbeitenCommand");
        // Edit and delete both depend on HatAuswahl, so they stay disabled until a list row is
        // selected.
        Binde(bearbeiten, InputElement.IsEnabledProperty, "HatAuswahl");

        var loeschen = Schaltflaeche("Aktion_Loeschen", "LoeschenAnfragenCommand");
        Binde(loeschen, InputElement.IsEnabledProperty, "HatAuswahl");

        var leiste = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Margin = new Thickness(0, 0, 0, 8),
        };
        Grid.SetRow(leiste, 2);
        leiste.Children.Add(neu);
        leiste.Children.Add(bearbeiten);
        leiste.Children.Add(loeschen);
        return leiste;
    }

    /// <summary>
    /// DockPanel docks children in the order they are added: header on top, totals at the bottom,
    /// the empty-list text below the header, and the ListBox last so it fills the remaining space.
    /// </summary>
    private static Control Liste()
    {
        var kopf = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions(Spalten),
            Margin = new Thickness(12, 0, 12, 4),
        };
        DockPanel.SetDock(kopf, Dock.Top);
        kopf.Children.Add(Spaltenkopf(0, "Ladung_Datum"));
        kopf.Children.Add(Spaltenkopf(1, "Ladung_Zeit"));
        var typKopf = Spaltenkopf(2, "Ladung_Typ");
        typKopf.TextTrimming = TextTrimming.CharacterEllipsis;
        kopf.Children.Add(typKopf);
        kopf.Children.Add(Spaltenkopf(3, "Ladung_Ort"));
        kopf.Children.Add(Spaltenkopf(4, "Ladung_KwhKurz", rechts: true));
        kopf.Children.Add(Spaltenkopf(5, "Ladung_PreisKurz", rechts: true));
        kopf.Children.Add(Spaltenkopf(6, "Ladung_KostenKurz", rechts: true));
        kopf.Children.Add(Spaltenkopf(7, "Ladung_KmStandKurz", rechts: true));
        kopf.Children.Add(Spaltenkopf(8, "Ladung_Km", rechts: true));
        kopf.Children.Add(Spaltenkopf(9, "Ladung_Soc", rechts: true));
        var notizenKopf = Spaltenkopf(10, "Ladung_Notizen");
        // A left margin of 12 keeps the Notizen header off the right-aligned SOC column next to
        // it.
        notizenKopf.Margin = new Thickness(12, 0, 0, 0);
        kopf.Children.Add(notizenKopf);

        var summen = new Grid { ColumnDefinitions = new ColumnDefinitions(Spalten) };
        // SummeText spans columns 0 to 3 and stays left-aligned; SummeKosten spans Preis and
        // Kosten (5 and 6) and is right-aligned, so its text ends under the Kosten header; column
        // 7 gets no total.
        summen.Children.Add(Summe(0, 4, "SummeText", rechts: false));
        summen.Children.Add(Summe(4, 1, "SummeKwh", rechts: true));
        summen.Children.Add(Summe(5, 2, "SummeKosten", rechts: true));
        summen.Children.Add(Summe(8, 1, "SummeKm", rechts: true));

        var fuss = new Border
        {
            BorderBrush = new ImmutableSolidColorBrush(Color.FromUInt32(0xFFDFE5EE)),
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(12, 6, 12, 6),
            Child = summen,
        };
        DockPanel.SetDock(fuss, Dock.Bottom);

        var leer = new TextBlock();
        DockPanel.SetDock(leer, Dock.Top);
        leer.Classes.Add("leer");
        Uebersetze(leer, TextBlock.TextProperty, "Liste_Leer");
        // The empty-list text has its own visibility flag, so the view model decides when to show
        // it, independently of the ListBox.
        Binde(leer, Visual.IsVisibleProperty, "ListeLeer");

        var tabelle = new ListBox
        {
            ItemTemplate = new FuncDataTemplate<LadungZeile>((_, _) => ZeileAufbauen()),
        };
        tabelle.Classes.Add("tabelle");
        Binde(tabelle, ItemsControl.ItemsSourceProperty, "Eintraege");
        // ListBox.SelectedItem binds two-way by default in Avalonia, so clicking a row sets
        // Auswahl, and setting Auswahl in code selects the row.
        Binde(tabelle, ListBox.SelectedItemProperty, "Auswahl");

        // Clipping stops rows from drawing past the rounded or bordered frame while the list
        // scrolls.
        var dock = new DockPanel { ClipToBounds = true };
        dock.Children.Add(kopf);
        dock.Children.Add(fuss);
        dock.Children.Add(leer);
        dock.Children.Add(tabelle);

        var rahmen = new Border { Child = dock };
        Grid.SetRow(rahmen, 3);
        rahmen.Classes.Add("liste");
        return rahmen;
    }

    /// <summary>
    /// Row 4 holds the delete confirmation; LoeschenAnfragenCommand from the action bar is expected
    /// to raise LoeschAbfrageSichtbar, and the two buttons here either confirm or cancel.
    /// </summary>
    private static Control LoeschAbfrage()
    {
        var frage = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        Uebersetze(frage, TextBlock.TextProperty, "Loeschen_Frage");

        var leiste = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        leiste.Children.Add(frage);
        leiste.Children.Add(Schaltflaeche("Aktion_JaLoeschen", "LoeschenBestaetigtCommand"));
        leiste.Children.Add(Schaltflaeche("Aktion_Nein", "LoeschenAbbrechenCommand"));

        var abfrage = new Border { Child = leiste };
        Grid.SetRow(abfrage, 4);
        abfrage.Classes.Add("abfrage");
        Binde(abfrage, Visual.IsVisibleProperty, "LoeschAbfrageSichtbar");
        return abfrage;
    }

    private static Control Meldungszeile()
    {
        var meldung = new TextBlock();
        Grid.SetRow(meldung, 5);
        meldung.Classes.Add("meldung");
        // BindClass adds or removes a style class as the bound boolean changes; the third argument
        // is the optional anchor, left null here.
        meldung.BindClass("fehler", new Binding("MeldungIstFehler"), null);
        meldung.BindClass("warnung", new Binding("WarnungOffen"), null);
        Binde(meldung, TextBlock.TextProperty, "Meldung");
        Binde(meldung, Visual.IsVisibleProperty, "HatMeldung");
        return meldung;
    }

    /// <summary>
    /// The form is a fixed 480-pixel column spanning rows 2 to 5, wrapped in a ScrollViewer so its
    /// long field list scrolls instead of stretching the grid rows; its visibility follows
    /// FormularSichtbar.
    /// </summary>
    private static Control Formular()
    {
        var inhalt = new StackPanel();

        var titel = new TextBlock
        {
            FontSize = 16,
            FontWeight = FontWeight.SemiBold,
            Margin = new Thickness(0, 0, 0, 8),
        };
        Binde(titel, TextBlock.TextProperty, "FormularTitel");
        inhalt.Children.Add(titel);

        inhalt.Children.Add(Beschriftung("Ladung_Fahrzeug"));
        var fahrzeug = Auswahl("Fahrzeuge", "FormFahrzeug");
        fahrzeug.HorizontalAlignment = HorizontalAlignment.Stretch;
        inhalt.Children.Add(fahrzeug);

        var datum = Datum("Datum");
        datum.HorizontalAlignment = HorizontalAlignment.Stretch;
        var startzeit = Eingabe("Startzeit");
        // The watermarks are only display examples and are not used as default values.
        startzeit.Watermark = "18:30";
        var endzeit = Eingabe("Endzeit");
        endzeit.Watermark = "20:15";
        // In the "*,8,*,8,*" grids the odd columns are 8-pixel gaps, so fields go into columns 0,
        // 2 and 4.
        var zeiten = new Grid { ColumnDefinitions = new ColumnDefinitions("*,8,*,8,*") };
        zeiten.Children.Add(Formfeld(0, "Ladung_Datum", datum));
        zeiten.Children.Add(Formfeld(2, "Ladung_Startzeit", startzeit));
        zeiten.Children.Add(Formfeld(4, "Ladung_Endzeit", endzeit));
        inhalt.Children.Add(zeiten);

        var typ = Auswahl("FormTypen", "FormTyp");
        typ.HorizontalAlignment = HorizontalAlignment.Stretch;
        var ort = Auswahl("FormOrte", "FormOrt");
        ort.HorizontalAlignment = HorizontalAlignment.Stretch;
        var typUndOrt = new Grid { ColumnDefinitions = new ColumnDefinitions("*,8,*") };
        typUndOrt.Children.Add(Formfeld(0, "Ladung_Typ", typ));
        typUndOrt.Children.Add(Formfeld(2, "Ladung_Ort", ort));
        inhalt.Children.Add(typUndOrt);

        var neuerOrtEingabe = Eingabe("NeuerOrt");
        neuerOrtEingabe.MaxLength = 100;
        var neuerOrt = new StackPanel();
        // The new-location input shows only when NeuerOrtSichtbar is true; MaxLength 100 limits
        // what the user can type into it.
        Binde(neuerOrt, Visual.IsVisibleProperty, "NeuerOrtSichtbar");
        neuerOrt.Children.Add(Beschriftung("Ladung_NeuerOrt"));
        neuerOrt.Children.Add(neuerOrtEingabe);
        inhalt.Children.Add(neuerOrt);

        var kosten = Eingabe("Kosten");
        // Kosten gets a translated watermark, while Energie and Preis have none.
        Uebersetze(kosten, TextBox.WatermarkProperty, "Ladung_KostenHinweis");
        var betraege = new Grid { ColumnDefinitions = new ColumnDefinitions("*,8,*,8,*") };
        betraege.Children.Add(Formfeld(0, "Ladung_Energie", Eingabe("Energie")));
        betraege.Children.Add(Formfeld(2, "Ladung_Preis", Eingabe("Preis")));
        betraege.Children.Add(Formfeld(4, "Ladung_Kosten", kosten));
        inhalt.Children.Add(betraege);

        var tarif = Auswahl("Tarife", "TarifAuswahl");
        // The placeholder shows until a tariff is picked; the whole combo is hidden when HatTarife
        // is false.
        Uebersetze(tarif, ComboBox.PlaceholderTextProperty, "Ladung_TarifUebernehmen");
        Binde(tarif, Visual.IsVisibleProperty, "HatTarife");
        tarif.HorizontalAlignment = HorizontalAlignment.Stretch;
        tarif.Margin = new Thickness(0, 6, 0, 0);
        inhalt.Children.Add(tarif);

        var tarifHinweis = new TextBlock
        {
            Foreground = new ImmutableSolidColorBrush(Color.FromUInt32(0xFFFF8C00)),
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 4, 0, 0),
        };
        Binde(tarifHinweis, TextBlock.TextProperty, "TarifHinweis");
        Binde(tarifHinweis, Visual.IsVisibleProperty, "HatTarifHinweis");
        inhalt.Children.Add(tarifHinweis);

        var kmGefahren = Eingabe("KmGefahren");
        Uebersetze(kmGefahren, TextBox.WatermarkProperty, "Ladung_KmGefahrenHinweis");
        var kilometer = new Grid { ColumnDefinitions = new ColumnDefinitions("*,8,*") };
        kilometer.Children.Add(Formfeld(0, "Ladung_KmStand", Eingabe("KmStand")));
        kilometer.Children.Add(Formfeld(2, "Ladung_KmGefahren", kmGefahren));
        inhalt.Children.Add(kilometer);

        var verbrauch = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.7,
            Margin = new Thickness(0, 4, 0, 0),
        };
        // VorgaengerText is shown as dimmed small text under the kilometer fields, with no
        // visibility binding, so an empty string simply leaves a blank line.
        Binde(verbrauch, TextBlock.TextProperty, "VorgaengerText");
        inhalt.Children.Add(verbrauch);

        var ladestand = new Grid { ColumnDefinitions = new ColumnDefinitions("*,8,*") };
        ladestand.Children.Add(Formfeld(0, "Ladung_SocStart", Eingabe("SocStart")));
        ladestand.Children.Add(Formfeld(2, "Ladung_SocEnde", Eingabe("SocEnde")));
        inhalt.Children.Add(ladestand);

        inhalt.Children.Add(Beschriftung("Ladung_Kraftstoffpreis"));
        var kraftstoffpreis = Eingabe("Kraftstoffpreis");
        // The watermark uses a decimal comma as its example format.
        kraftstoffpreis.Watermark = "1,99";
        inhalt.Children.Add(kraftstoffpreis);

        var kraftstoffHinweis = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 2, 0, 0),
        };
        kraftstoffHinweis.Classes.Add("klein");
        Uebersetze(kraftstoffHinweis, TextBlock.TextProperty, "Ladung_KraftstoffpreisHinweis");
        inhalt.Children.Add(kraftstoffHinweis);

        inhalt.Children.Add(Beschriftung("Ladung_Notizen"));
        var notizen = Eingabe("Notizen");
        // AcceptsReturn lets Enter insert line breaks; the height of 70 with wrapping keeps long
        // notes inside the box, and MaxLength caps them at 2000 characters.
        notizen.AcceptsReturn = true;
        notizen.TextWrapping = TextWrapping.Wrap;
        notizen.Height = 70;
        notizen.MaxLength = 2000;
        inhalt.Children.Add(notizen);

        var speichern = Schaltflaeche("Aktion_Speichern", "SpeichernCommand");
        speichern.Classes.Add("accent");
        var trotzdem = Schaltflaeche("Aktion_TrotzdemSpeichern", "TrotzdemSpeichernCommand");
        // The override button shows only while WarnungOffen is true, the same flag that adds the
        // "warnung" class to the message line, so the warning text and the button to save anyway
        // appear together.
        Binde(trotzdem, Visual.IsVisibleProperty, "WarnungOffen");
        var knoepfe = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Margin = new Thickness(0, 16, 0, 0),
        };
        knoepfe.Children.Add(speichern);
        knoepfe.Children.Add(trotzdem);
        knoepfe.Children.Add(Schaltflaeche("Aktion_Abbrechen", "AbbrechenCommand"));
        inhalt.Children.Add(knoepfe);

        var formular = new Border
        {
            Width = 480,
            Margin = new Thickness(16, 0, 0, 0),
            Child = new ScrollViewer { Content = inhalt },
        };
        // Setting row 2 with a span of 4 covers rows 2 through 5, so the form runs alongside the
        // action bar, list, prompt and message.
        Grid.SetColumn(formular, 1);
        Grid.SetRow(formular, 2);
        Grid.SetRowSpan(formular, 4);
        formular.Classes.Add("formular");
        Binde(formular, Visual.IsVisibleProperty, "FormularSichtbar");
        return formular;
    }

    private static StackPanel Filterfeld(string schluessel, Control eingabe)
    {
        // The right and bottom margins space the fields when the WrapPanel places them in a row or
        // wraps them onto a new line.
        var feld = new StackPanel { Margin = new Thickness(0, 0, 12, 4) };
        feld.Children.Add(Beschriftung(schluessel));
        feld.Children.Add(eingabe);
        return feld;
    }

    /// <summary>
    /// Only the column is set here; the caller picks it to skip the gap columns of the surrounding
    /// grid.
    /// </summary>
    private static StackPanel Formfeld(int spalte, string schluessel, Control eingabe)
    {
        var feld = new StackPanel();
        Grid.SetColumn(feld, spalte);
        feld.Children.Add(Beschriftung(schluessel));
        feld.Children.Add(eingabe);
        return feld;
    }

    private static TextBlock Beschriftung(string schluessel)
    {
        var beschriftung = new TextBlock();
        beschriftung.Classes.Add("lbl");
        Uebersetze(beschriftung, TextBlock.TextProperty, schluessel);
        return beschriftung;
    }

    private static TextBlock Spaltenkopf(int spalte, string schluessel, bool rechts = false)
    {
        var kopf = new TextBlock();
        Grid.SetColumn(kopf, spalte);
        kopf.Classes.Add("kopf");
        if (rechts)
            kopf.Classes.Add("rechts");
        Uebersetze(kopf, TextBlock.TextProperty, schluessel);
        return kopf;
    }

    /// <summary>
    /// Column span is set only above 1 because a span of 1 is already the default.
    /// </summary>
    private static TextBlock Summe(int spalte, int spannweite, string pfad, bool rechts)
    {
        var summe = new TextBlock { FontWeight = FontWeight.SemiBold };
        Grid.SetColumn(summe, spalte);
        if (spannweite > 1)
            Grid.SetColumnSpan(summe, spannweite);
        if (rechts)
            summe.Classes.Add("rechts");
        Binde(summe, TextBlock.TextProperty, pfad);
        return summe;
    }

    /// <summary>
    /// ComboBox.SelectedItem binds two-way by default, so a choice in the box is written back to
    /// the property named by auswahl.
    /// </summary>
    private static ComboBox Auswahl(string quelle, string auswahl)
    {
        var box = new ComboBox();
        Binde(box, ItemsControl.ItemsSourceProperty, quelle);
        Binde(box, ComboBox.SelectedItemProperty, auswahl);
        return box;
    }

    /// <summary>
    /// SelectedDate binds two-way, so a picked date is written to the view-model property as a
    /// nullable DateTime.
    /// </summary>
    private static CalendarDatePicker Datum(string pfad)
    {
        var datum = new CalendarDatePicker();
        Binde(datum, CalendarDatePicker.SelectedDateProperty, pfad);
        return datum;
    }

    /// <summary>
    /// TextBox.Text binds two-way by default; when the view model copies the text into its
    /// properties depends on the binding's default update trigger.
    /// </summary>
    private static TextBox Eingabe(string pfad)
    {
        var eingabe = new TextBox();
        Binde(eingabe, TextBox.TextProperty, pfad);
        return eingabe;
    }

    private static Button Schaltflaeche(string schluessel, string befehl)
    {
        var knopf = new Button();
        Uebersetze(knopf, ContentControl.ContentProperty, schluessel);
        Binde(knopf, Button.CommandProperty, befehl);
        return knopf;
    }

    /// <summary>
    /// A path-only Binding resolves against the target's DataContext, which here comes from the
    /// view itself, and uses the target property's default binding mode.
    /// </summary>
    private static void Binde(AvaloniaObject ziel, AvaloniaProperty eigenschaft, string pfad)
        => ziel.Bind(eigenschaft, new Binding(pfad));

    /// <summary>
    /// The extension is given a null service provider; if it returns a binding, that binding is
    /// attached so the caption follows it, otherwise the returned value is set once and does not
    /// change afterwards.
    /// </summary>
    private static void Uebersetze(AvaloniaObject ziel, AvaloniaProperty eigenschaft, string schluessel)
    {
        object wert = new TExtension(schluessel).ProvideValue(null!);
        if (wert is BindingBase bindung)
            ziel.Bind(eigenschaft, bindung);
        else
            ziel.SetValue(eigenschaft, wert);
    }
}
