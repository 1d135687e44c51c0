/*
 * Builds the application's whole light look in code. It forces the light theme variant, installs a
 * blue accent ramp and a small named palette as resources, registers the view locator and the
 * Fluent theme, and then appends many class-based styles to the application's style list. Each
 * Stil call wraps a selector and its setters into one Style and adds it in call order, so a later
 * style wins over an earlier one wherever both set the same property. Small static helpers turn
 * ARGB numbers into brushes, CSS-like strings into transforms, and stop lists into gradients.
 * Hover motion is keyed to an ancestor with the class fx, and every moving element gets a base
 * transform plus a transition so the change animates.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using System.Linq;
using RenveDex.Core;
using Path = Avalonia.Controls.Shapes.Path;

namespace RenveDex.Desktop;

public partial class App : Application
{
    /// <summary>
    /// Shared shadow for cards, lists and forms. It starts with an inset 1px white line along the
    /// top as a highlight, then adds three outer shadows of growing offset and blur. The last one
    /// has spread -14, which shrinks it so a shadow 16px down and 30px blurred shows mostly below
    /// the element, not at its sides. Colors are #AARRGGBB, so #0F101828 is a dark color at alpha
    /// 0x0F, about 6%.
    /// </summary>
    private const string KartenSchatten = "inset 0 1 0 0 #FFFFFFFF, 0 1 2 0 #0F101828, 0 6 14 0 #12101828, 0 16 30 -14 #4D1A2942";

    /// <summary>
    /// Order inside matters: Ressource looks entries up while the styles are being built, so
    /// Resources has to be assigned before the first Stil call that uses it.
    /// </summary>
    private void LadeRessourcenUndStile()
    {
        // Pins the light variant whatever the system setting is, so the Fluent theme uses its
        // light palette beneath the colors defined here.
        RequestedThemeVariant = ThemeVariant.Light;

        var ressourcen = new ResourceDictionary();
        // The Fluent theme derives its accent brushes from these SystemAccentColor keys. Defining
        // them here replaces the platform accent with an opaque blue ramp: Light1 to Light3 are
        // lighter than the base and Dark1 to Dark3 are darker.
        ressourcen.Add("SystemAccentColor", Color.FromUInt32(0xFF2563EB));
        ressourcen.Add("SystemAccentColorLight1", Color.FromUInt32(0xFF3B82F6));
        ressourcen.Add("SystemAccentColorLight2", Color.FromUInt32(0xFF60A5FA));
        ressourcen.Add("SystemAccentColorLight3", Color.FromUInt32(0xFF93C5FD));
        ressourcen.Add("SystemAccentColorDark1", Color.FromUInt32(0xFF1D4ED8));
        ressourcen.Add("SystemAccentColorDark2", Color.FromUInt32(0xFF1E40AF));
        ressourcen.Add("SystemAccentColorDark3", Color.FromUInt32(0xFF1E3A8A));
        // A deferred entry stores a factory instead of a value, and the dictionary calls it when
        // the key is first looked up. For keys used by styles, that lookup happens during the
        // Ressource calls below.
        ressourcen.AddDeferred("FormularHintergrund", ErzeugeFormularHintergrund);
        ressourcen.AddDeferred("Navy", ErzeugeNavy);
        ressourcen.AddDeferred("TextGedaempft", ErzeugeTextGedaempft);
        ressourcen.AddDeferred("Akzent", ErzeugeAkzent);
        ressourcen.AddDeferred("KarteVerlauf", ErzeugeKarteVerlauf);
        // Has to come before any style is built, because Ressource searches the application's
        // resources and would not find these keys earlier.
        Resources = ressourcen;

        // Registered as an application-wide data template, so it is consulted when content needs a
        // template.
        DataTemplates.Add(new ViewLocator());
        // Added before the styles below, so they can override the theme's look for the same
        // controls and states.
        Styles.Add(new FluentTheme());

        // Texte
        Stil(x => x.OfType<TextBlock>().Class("seitentitel"),
            new Setter(TextBlock.FontSizeProperty, 26d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
            new Setter(TextBlock.ForegroundProperty, Ressource("Navy")),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 0, 12)));
        Stil(x => x.OfType<TextBlock>().Class("untertitel"),
            new Setter(TextBlock.FontSizeProperty, 13d),
            new Setter(TextBlock.ForegroundProperty, Ressource("TextGedaempft")));
        Stil(x => x.OfType<TextBlock>().Class("lbl"),
            new Setter(TextBlock.FontSizeProperty, 12d),
            new Setter(TextBlock.ForegroundProperty, Ressource("TextGedaempft")),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 6, 0, 2)));
        // Ressource resolves each key once, when the style is built, and the setter keeps the
        // brush itself. Replacing the resource later does not restyle these texts.
        Stil(x => x.OfType<TextBlock>().Class("kopf"),
            new Setter(TextBlock.FontSizeProperty, 12d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            new Setter(TextBlock.ForegroundProperty, Ressource("TextGedaempft")));
        // Aligns text only within the block's own width, so it shows only when the block is wider
        // than its text, for example when it is stretched in a column.
        Stil(x => x.OfType<TextBlock>().Class("rechts"),
            new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
        // Placeholder text for empty states, inset 8px at the sides and 16px above and below.
        Stil(x => x.OfType<TextBlock>().Class("leer"),
            new Setter(TextBlock.ForegroundProperty, Ressource("TextGedaempft")),
            new Setter(Layoutable.MarginProperty, new Thickness(8, 16, 8, 16)));
        Stil(x => x.OfType<TextBlock>().Class("klein"),
            new Setter(TextBlock.FontSizeProperty, 12d),
            new Setter(TextBlock.ForegroundProperty, Ressource("TextGedaempft")));
        Stil(x => x.OfType<TextBlock>().Class("zahl"),
            new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
            new Setter(TextBlock.ForegroundProperty, Ressource("Navy")));
        Stil(x => x.OfType<TextBlock>().Class("kartentitel"),
            new Setter(TextBlock.FontSizeProperty, 15d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            new Setter(TextBlock.ForegroundProperty, Ressource("Navy")));

        // Karten und Chips
        Stil(x => x.OfType<Border>().Class("karte"),
            new Setter(Border.BackgroundProperty, Ressource("KarteVerlauf")),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFFDFE5EE)),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(14)),
            new Setter(Decorator.PaddingProperty, new Thickness(18)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse(KartenSchatten)));
        // Opt-in lift for cards that carry both karte and heben. The zero translate gives the
        // transition a start transform of the same kind as the hover value, so the 280ms ease-out
        // can interpolate between them instead of jumping.
        Stil(x => x.OfType<Border>().Class("karte").Class("heben"),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(0px)")),
            new Setter(Animatable.TransitionsProperty, RenderUebergang(280, new CubicEaseOut())));
        // Applies only when some ancestor has the class fx, so toggling that class turns this
        // hover motion on or off for everything below it. The card rises 6px and its shadow
        // deepens; the last layer is offset 34 with spread -22 to keep it under the card.
        Stil(x => x.Class("fx").Descendant().OfType<Border>().Class("karte").Class("heben").Class(":pointerover"),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(-6px)")),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("inset 0 1 0 0 #FFFFFFFF, 0 2 4 0 #14101828, 0 18 32 0 #24101828, 0 34 52 -22 #801A2942")));
        // The chip's rotate-then-scale list has the same operations in the same order as its hover
        // value, so the 350ms transition blends angle and scale. The inset top highlight and inset
        // bottom shade make the square look raised.
        Stil(x => x.OfType<Border>().Class("chip"),
            new Setter(Layoutable.WidthProperty, 46d),
            new Setter(Layoutable.HeightProperty, 46d),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("inset 0 1 0 0 #B3FFFFFF, inset 0 -3 0 0 #1A000000, 0 4 8 0 #1F101828")),
            new Setter(Visual.RenderTransformProperty, Transformation("rotate(0deg) scale(1)")),
            new Setter(Animatable.TransitionsProperty, RenderUebergang(350, new CubicEaseOut())));
        // Size variants added after the base chip rule, so where both match, their size and radius
        // win: klein is 36px with radius 10, and gross is 56px with radius 14.
        Stil(x => x.OfType<Border>().Class("chip").Class("klein"),
            new Setter(Layoutable.WidthProperty, 36d),
            new Setter(Layoutable.HeightProperty, 36d),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(10)));
        Stil(x => x.OfType<Border>().Class("chip").Class("gross"),
            new Setter(Layoutable.WidthProperty, 56d),
            new Setter(Layoutable.HeightProperty, 56d),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(14)));
        // Hovering a lifting card under fx also tilts every chip inside it by -8 degrees and
        // scales it by 8%. A 46px chip then looks about 49.7px wide, but its layout size stays 46
        // because only the render transform changes.
        Stil(x => x.Class("fx").Descendant().OfType<Border>().Class("karte").Class("heben").Class(":pointerover")
                   .Descendant().OfType<Border>().Class("chip"),
            new Setter(Visual.RenderTransformProperty, Transformation("rotate(-8deg) scale(1.08)")));
        // Round caps and joins make the 2px icon strokes end and bend smoothly. The stroke color
        // comes from context rules, such as the nav ones below.
        Stil(x => x.OfType<Path>().Class("symbol"),
            new Setter(Shape.StrokeThicknessProperty, 2d),
            new Setter(Shape.StrokeLineCapProperty, PenLineCap.Round),
            new Setter(Shape.StrokeJoinProperty, PenLineJoin.Round));
        // Left alignment keeps a badge as wide as its text instead of stretching it across its
        // parent.
        Stil(x => x.OfType<Border>().Class("badge"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFEEF1F6)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
            new Setter(Decorator.PaddingProperty, new Thickness(9, 3, 9, 3)),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
        Stil(x => x.OfType<Border>().Class("badge").Descendant().OfType<TextBlock>(),
            new Setter(TextBlock.FontSizeProperty, 12d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            new Setter(TextBlock.ForegroundProperty, Pinsel(0xFF374151)));

        // Formulare und Meldungen
        Stil(x => x.OfType<Border>().Class("formular"),
            new Setter(Border.BackgroundProperty, Ressource("KarteVerlauf")),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFFDFE5EE)),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(14)),
            new Setter(Decorator.PaddingProperty, new Thickness(16, 16, 4, 16)),
            new Setter(Visual.ClipToBoundsProperty, true),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse(KartenSchatten)));
        // Matches only a StackPanel that is the direct content of a ScrollViewer, which is itself
        // the direct child of a formular border. The form keeps only 4px of right padding so the
        // scroll bar sits near the edge, and this 16px right margin keeps the fields clear of it.
        // ClipToBounds in the rule above keeps scrolled content inside the rounded frame.
        Stil(x => x.OfType<Border>().Class("formular").Child().OfType<ScrollViewer>().Child().OfType<StackPanel>(),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 16, 0)));
        // Red tint at alpha 0x30, about 19% opacity, so the background behind it shows through. It
        // has 12 by 8 padding and an 8px gap above.
        Stil(x => x.OfType<Border>().Class("abfrage"),
            new Setter(Border.BackgroundProperty, Pinsel(0x30DC143C)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
            new Setter(Decorator.PaddingProperty, new Thickness(12, 8, 12, 8)),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 8, 0, 0)));
        // Green by default. The fehler and warnung rules added after it replace only the color and
        // keep the wrapping and margin.
        Stil(x => x.OfType<TextBlock>().Class("meldung"),
            new Setter(TextBlock.ForegroundProperty, Pinsel(0xFF15803D)),
            new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 8, 0, 0)));
        Stil(x => x.OfType<TextBlock>().Class("meldung").Class("fehler"),
            new Setter(TextBlock.ForegroundProperty, Pinsel(0xFFDC2626)));
        Stil(x => x.OfType<TextBlock>().Class("meldung").Class("warnung"),
            new Setter(TextBlock.ForegroundProperty, Pinsel(0xFFC2410C)));
        Stil(x => x.OfType<Border>().Class("meldungbox"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFDCFCE7)),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFF86EFAC)),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(10)),
            new Setter(Decorator.PaddingProperty, new Thickness(14, 8, 6, 8)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 4 10 0 #14101828")));
        // Text inside a message box takes dark green. The fehler rules after it swap the
        // background, border and text to reds, and because they come later they win on a box that
        // has both classes.
        Stil(x => x.OfType<Border>().Class("meldungbox").Descendant().OfType<TextBlock>(),
            new Setter(TextBlock.ForegroundProperty, Pinsel(0xFF14532D)));
        Stil(x => x.OfType<Border>().Class("meldungbox").Class("fehler"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFFEE2E2)),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFFFCA5A5)));
        Stil(x => x.OfType<Border>().Class("meldungbox").Class("fehler").Descendant().OfType<TextBlock>(),
            new Setter(TextBlock.ForegroundProperty, Pinsel(0xFF7F1D1D)));
        // Warm note frame with a thin, slightly darker border and less vertical padding than the
        // message box.
        Stil(x => x.OfType<Border>().Class("hinweis"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFFFF1DC)),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFFFDE0B5)),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
            new Setter(Decorator.PaddingProperty, new Thickness(12, 6, 12, 6)));

        // Schaltflaechen
        Stil(x => x.OfType<Button>(),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)));
        // Accent buttons draw a 3px darker-blue bottom border as a ledge under a top-to-bottom
        // blue gradient. The zero translate and the 120ms transition let the hover and press
        // shifts animate.
        Stil(x => x.OfType<Button>().Class("accent"),
            new Setter(TemplatedControl.ForegroundProperty, Pinsel(0xFFFFFFFF)),
            new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
            new Setter(TemplatedControl.BorderBrushProperty, Pinsel(0xFF1E40AF)),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 3)),
            new Setter(TemplatedControl.BackgroundProperty, Senkrecht((0, 0xFF3B82F6), (1, 0xFF2563EB))),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(0px)")),
            new Setter(Animatable.TransitionsProperty, RenderUebergang(120)));
        // Vorlage targets the template's content presenter because the Fluent button paints its
        // pointer-over, pressed and disabled colors there. Setting the button's own Background
        // would not show in those states. Here hover keeps white text and uses a lighter gradient.
        Stil(x => Vorlage(x.OfType<Button>().Class("accent").Class(":pointerover")),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)),
            new Setter(ContentPresenter.BorderBrushProperty, Pinsel(0xFF1E40AF)),
            new Setter(ContentPresenter.BackgroundProperty, Senkrecht((0, 0xFF60A5FA), (1, 0xFF2F6FEF))));
        // A 1px hover lift, only under an fx ancestor. The pressed rule is added after it, so
        // while the button is pressed the 2px downward shift wins over this lift.
        Stil(x => x.Class("fx").Descendant().OfType<Button>().Class("accent").Class(":pointerover"),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(-1px)")));
        Stil(x => Vorlage(x.OfType<Button>().Class("accent").Class(":pressed")),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xFF1D4ED8)),
            new Setter(ContentPresenter.BorderBrushProperty, Pinsel(0xFF1E40AF)));
        // A press looks like a key pushed in: the whole button moves 2px down while the bottom
        // ledge thins from 3px to 1px. This rule has no fx condition, so it applies even when
        // hover motion is off.
        Stil(x => x.OfType<Button>().Class("accent").Class(":pressed"),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(2px)")),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
        // Disabled accent buttons turn slate grey with near-white text and a grey ledge, replacing
        // the blue gradient.
        Stil(x => Vorlage(x.OfType<Button>().Class("accent").Class(":disabled")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xFFCBD5E1)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFF8FAFC)),
            new Setter(ContentPresenter.BorderBrushProperty, Pinsel(0xFF94A3B8)));

        // Navigation
        Stil(x => x.OfType<ListBox>().Class("nav"),
            new Setter(TemplatedControl.BackgroundProperty, Pinsel(0x00FFFFFF)));
        // Nav items sit 12px in from the list edges and show a hand cursor. They carry a zero
        // horizontal translate plus a 200ms transition, which the fx hover rule below animates to
        // 4px to the right.
        Stil(x => x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>(),
            new Setter(Layoutable.MarginProperty, new Thickness(12, 2, 12, 2)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 10, 12, 10)),
            new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
            new Setter(Visual.RenderTransformProperty, Transformation("translateX(0px)")),
            new Setter(Animatable.TransitionsProperty, RenderUebergang(200)));
        // Text is white at alpha 0xD1, about 82%, on a transparent rounded presenter. Hover and
        // press add white overlays at alpha 0x14 and 0x24, roughly 8% and 14%.
        Stil(x => Vorlage(x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>()),
            new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(10)),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xD1FFFFFF)));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":pointerover")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x14FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":pressed")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x24FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)));
        Stil(x => x.Class("fx").Descendant().OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":pointerover"),
            new Setter(Visual.RenderTransformProperty, Transformation("translateX(4px)")));
        // Selected items get a blue gradient and full white text. The selected-and-hovered rule
        // after it uses a slightly lighter gradient and, being added later, wins when both states
        // hold.
        Stil(x => Vorlage(x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":selected")),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)),
            new Setter(ContentPresenter.BackgroundProperty, Senkrecht((0, 0xFF2F6FE8), (1, 0xFF2056C7))));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":selected").Class(":pointerover")),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)),
            new Setter(ContentPresenter.BackgroundProperty, Senkrecht((0, 0xFF3B7BF0), (1, 0xFF2560D4))));
        Stil(x => x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":selected"),
            new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));
        // Icon paths in nav items use the same muted white as the text and switch to full white
        // when their item is hovered or selected, so the icon follows the label.
        Stil(x => x.OfType<ListBox>().Class("nav").Descendant().OfType<Path>().Class("symbol"),
            new Setter(Shape.StrokeProperty, Pinsel(0xD1FFFFFF)));
        Stil(x => Selectors.Or(
                x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":pointerover").Descendant().OfType<Path>().Class("symbol"),
                x.OfType<ListBox>().Class("nav").Descendant().OfType<ListBoxItem>().Class(":selected").Descendant().OfType<Path>().Class("symbol")),
            new Setter(Shape.StrokeProperty, Pinsel(0xFFFFFFFF)));
        // A plain button styled like a nav item: same padding and corner radius, transparent,
        // borderless, muted white text and a hand cursor. Its hover and press overlays below
        // repeat the nav item values, but it gets no sideways shift.
        Stil(x => x.OfType<Button>().Class("navhilfe"),
            new Setter(TemplatedControl.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(TemplatedControl.ForegroundProperty, Pinsel(0xD1FFFFFF)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 10, 12, 10)),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(10)),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
            new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        Stil(x => Vorlage(x.OfType<Button>().Class("navhilfe").Class(":pointerover")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x14FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)));
        Stil(x => Vorlage(x.OfType<Button>().Class("navhilfe").Class(":pressed")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x24FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFFFFFFFF)));

        // Hilfetexte
        Stil(x => x.OfType<TextBlock>().Class("hilfe"),
            new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
            new Setter(TextBlock.FontSizeProperty, 13d),
            new Setter(TextBlock.LineHeightProperty, 20d),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 3, 0, 3)));
        // Headings inside help text are larger, semibold and navy, with a 14px gap above to
        // separate sections. The punkt rule below indents bullet lines by 8px.
        Stil(x => x.OfType<TextBlock>().Class("hilfe").Class("ueberschrift"),
            new Setter(TextBlock.FontSizeProperty, 14d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            new Setter(TextBlock.ForegroundProperty, Ressource("Navy")),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 14, 0, 2)));
        Stil(x => x.OfType<TextBlock>().Class("hilfe").Class("punkt"),
            new Setter(Layoutable.MarginProperty, new Thickness(8, 2, 0, 2)));

        // Segmentauswahl
        Stil(x => x.OfType<Border>().Class("seg"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFDFE5EE)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(10)),
            new Setter(Decorator.PaddingProperty, new Thickness(4)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("inset 0 2 4 0 #1F101828")));
        // The seg border is a recessed grey track with an inset shadow. A seg list clears its own
        // background and padding, leaving the look to its items and to whatever is behind it.
        Stil(x => x.OfType<ListBox>().Class("seg"),
            new Setter(TemplatedControl.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(0)));
        Stil(x => x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>(),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 7, 14, 7)),
            new Setter(Layoutable.MarginProperty, new Thickness(0)),
            new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        // Unselected segments are transparent with dark grey text. Hover adds a 60% white wash
        // (alpha 0x99) and press an 80% one (alpha 0xCC).
        Stil(x => Vorlage(x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>()),
            new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(7)),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFF374151)));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>().Class(":pointerover")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x99FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFF1A2942)));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>().Class(":pressed")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xCCFFFFFF)));
        // The selected segment turns solid white with dark navy text whether or not it is hovered,
        // so it stands out from the grey track as the chosen option.
        Stil(x => Selectors.Or(
                Vorlage(x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>().Class(":selected")),
                Vorlage(x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>().Class(":selected").Class(":pointerover"))),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xFFFFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFF1A2942)));
        Stil(x => x.OfType<ListBox>().Class("seg").Descendant().OfType<ListBoxItem>().Class(":selected"),
            new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

        // Kacheln
        Stil(x => x.OfType<ListBox>().Class("kacheln"),
            new Setter(TemplatedControl.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(0)));
        // Tiles have no padding, with an 18px gap to the right and 12px below. The rule after this
        // one clears every presenter state, so the item's own chrome never paints over the tile's
        // border.
        Stil(x => x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>(),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 8, 18, 12)),
            new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        // One Or selector covers the normal, hover, pressed, selected and selected-hover states,
        // so the list item highlight appears in none of them. Selection is shown only through the
        // kachel border below.
        Stil(x => Selectors.Or(
                Vorlage(x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>()),
                Vorlage(x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>().Class(":pointerover")),
                Vorlage(x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>().Class(":pressed")),
                Vorlage(x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>().Class(":selected")),
                Vorlage(x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>().Class(":selected").Class(":pointerover"))),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFF1F2937)));
        // The selected tile's kachel border turns blue and 2px thick. The middle shadow has no
        // offset or blur and spread 4, which draws a flat 4px ring around the tile; the last
        // shadow adds a blue glow underneath.
        Stil(x => x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>().Class(":selected").Descendant().OfType<Border>().Class("kachel"),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFF2563EB)),
            new Setter(Border.BorderThicknessProperty, new Thickness(2)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("inset 0 1 0 0 #FFFFFFFF, 0 0 0 4 #1F2563EB, 0 16 30 -12 #732563EB")));
        // The neueladung button inside a tile is hidden by default and is shown only inside
        // selected tiles.
        Stil(x => x.OfType<ListBox>().Class("kacheln").Descendant().OfType<Button>().Class("neueladung"),
            new Setter(Visual.IsVisibleProperty, false),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 4, 0, 0)));
        Stil(x => x.OfType<ListBox>().Class("kacheln").Descendant().OfType<ListBoxItem>().Class(":selected").Descendant().OfType<Button>().Class("neueladung"),
            new Setter(Visual.IsVisibleProperty, true));

        // Akkuanzeige
        Stil(x => x.OfType<ProgressBar>().Class("akku"),
            new Setter(Layoutable.HeightProperty, 16d),
            new Setter(Layoutable.MinHeightProperty, 16d),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)),
            new Setter(TemplatedControl.BackgroundProperty, Senkrecht((0, 0xFFD6DCE6), (0.6, 0xFFEEF1F6), (1, 0xFFD6DCE6))),
            new Setter(TemplatedControl.ForegroundProperty, Senkrecht((0, 0xFF86EFAC), (0.45, 0xFF22C55E), (1, 0xFF15803D))));
        // Level variants replace only the fill gradient, amber for mittel and red for niedrig,
        // each running light to dark from top to bottom. The track and the size stay from the base
        // rule.
        Stil(x => x.OfType<ProgressBar>().Class("akku").Class("mittel"),
            new Setter(TemplatedControl.ForegroundProperty, Senkrecht((0, 0xFFFCD34D), (0.45, 0xFFF59E0B), (1, 0xFFB45309))));
        Stil(x => x.OfType<ProgressBar>().Class("akku").Class("niedrig"),
            new Setter(TemplatedControl.ForegroundProperty, Senkrecht((0, 0xFFFCA5A5), (0.45, 0xFFEF4444), (1, 0xFFB91C1C))));
        // The fill is the template part named PART_Indicator, so its corner radius has to be set
        // through the template. A radius of 8 on a 16px bar rounds both ends fully.
        Stil(x => x.OfType<ProgressBar>().Class("akku").Template().OfType<Border>().Name("PART_Indicator"),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(8)));

        // Saeulendiagramm
        Stil(x => x.OfType<Grid>().Class("spalte"),
            new Setter(Panel.BackgroundProperty, Pinsel(0x00FFFFFF)));
        // The transparent spalte background above makes the whole column cell hit-testable,
        // because Avalonia does not hit-test panels without a background; :pointerover then fires
        // anywhere in the column. Bars and value labels share a zero translate and a 250ms
        // ease-out transition, so the hover rule below lifts both smoothly.
        Stil(x => Selectors.Or(
                x.OfType<Panel>().Class("bar3d"),
                x.OfType<TextBlock>().Class("wert")),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(0px)")),
            new Setter(Animatable.TransitionsProperty, RenderUebergang(250, new CubicEaseOut())));
        Stil(x => x.OfType<TextBlock>().Class("wert"),
            new Setter(TextBlock.FontSizeProperty, 11d),
            new Setter(TextBlock.ForegroundProperty, Ressource("TextGedaempft")),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
        // A bar3d panel fakes depth with three borders: front gets a left-to-right gradient, oben
        // is a light top face and seite is a dark side face. The aktuell and zukunft rules that
        // follow recolor all three faces, orange and grey.
        Stil(x => x.OfType<Panel>().Class("bar3d").Descendant().OfType<Border>().Class("front"),
            new Setter(Border.BackgroundProperty, Waagrecht((0, 0xFF60A5FA), (1, 0xFF3B82F6))));
        Stil(x => x.OfType<Panel>().Class("bar3d").Descendant().OfType<Border>().Class("oben"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFBFDBFE)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Descendant().OfType<Border>().Class("seite"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFF1D4ED8)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("aktuell").Descendant().OfType<Border>().Class("front"),
            new Setter(Border.BackgroundProperty, Waagrecht((0, 0xFFFB923C), (1, 0xFFF97316))));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("aktuell").Descendant().OfType<Border>().Class("oben"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFFED7AA)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("aktuell").Descendant().OfType<Border>().Class("seite"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFC2410C)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("zukunft").Descendant().OfType<Border>().Class("front"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFD6DCE6)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("zukunft").Descendant().OfType<Border>().Class("oben"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFE5E9F0)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("zukunft").Descendant().OfType<Border>().Class("seite"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFBFC7D4)));
        // Hovering a column under fx raises its bar and its value label together by 6px. The next
        // rule also darkens and bolds the label.
        Stil(x => Selectors.Or(
                x.Class("fx").Descendant().OfType<Grid>().Class("spalte").Class(":pointerover").Descendant().OfType<Panel>().Class("bar3d"),
                x.Class("fx").Descendant().OfType<Grid>().Class("spalte").Class(":pointerover").Descendant().OfType<TextBlock>().Class("wert")),
            new Setter(Visual.RenderTransformProperty, Transformation("translateY(-6px)")));
        Stil(x => x.Class("fx").Descendant().OfType<Grid>().Class("spalte").Class(":pointerover").Descendant().OfType<TextBlock>().Class("wert"),
            new Setter(TextBlock.ForegroundProperty, Ressource("Navy")),
            new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));

        // Zeilen
        Stil(x => x.OfType<Border>().Class("zeile"),
            new Setter(Decorator.PaddingProperty, new Thickness(8, 5, 8, 5)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(6)),
            new Setter(Border.BackgroundProperty, Pinsel(0x00FFFFFF)),
            new Setter(Border.BorderBrushProperty, Pinsel(0x00FFFFFF)),
            new Setter(Border.BorderThicknessProperty, new Thickness(3, 0, 0, 0)));
        // The base rule gives each row a transparent 3px left border, so hovering under fx only
        // recolors it into a blue stripe and tints the background, without shifting the row's
        // content.
        Stil(x => x.Class("fx").Descendant().OfType<Border>().Class("zeile").Class(":pointerover"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFEEF4FF)),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFF2563EB)));

        // Kilometer-Saeulen
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Descendant().OfType<Border>().Class("front"),
            new Setter(Border.BackgroundProperty, Waagrecht((0, 0xFF34D399), (1, 0xFF10B981))));
        // Green km bars need their own aktuell and zukunft rules below. The km face rules come
        // after the general aktuell and zukunft rules, so without the repeats a bar with both km
        // and aktuell would stay green.
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Descendant().OfType<Border>().Class("oben"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFA7F3D0)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Descendant().OfType<Border>().Class("seite"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFF047857)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Class("aktuell").Descendant().OfType<Border>().Class("front"),
            new Setter(Border.BackgroundProperty, Waagrecht((0, 0xFFFB923C), (1, 0xFFF97316))));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Class("aktuell").Descendant().OfType<Border>().Class("oben"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFFED7AA)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Class("aktuell").Descendant().OfType<Border>().Class("seite"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFC2410C)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Class("zukunft").Descendant().OfType<Border>().Class("front"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFD6DCE6)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Class("zukunft").Descendant().OfType<Border>().Class("oben"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFE5E9F0)));
        Stil(x => x.OfType<Panel>().Class("bar3d").Class("km").Class("zukunft").Descendant().OfType<Border>().Class("seite"),
            new Setter(Border.BackgroundProperty, Pinsel(0xFFBFC7D4)));

        // Balken
        Stil(x => x.OfType<Border>().Class("balken"),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(0, 7, 7, 0)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 2 4 0 #1F101828")),
            new Setter(Border.BackgroundProperty, Senkrecht((0, 0xFF93C5FD), (0.5, 0xFF3B82F6), (1, 0xFF1D4ED8))));
        // These variants only swap the gradient, green for km and amber for verbrenner. The square
        // left and rounded right corners (radius 0,7,7,0) and the shadow stay from the base balken
        // rule.
        Stil(x => x.OfType<Border>().Class("balken").Class("km"),
            new Setter(Border.BackgroundProperty, Senkrecht((0, 0xFFA7F3D0), (0.5, 0xFF10B981), (1, 0xFF047857))));
        Stil(x => x.OfType<Border>().Class("balken").Class("verbrenner"),
            new Setter(Border.BackgroundProperty, Senkrecht((0, 0xFFFCD34D), (0.5, 0xFFF59E0B), (1, 0xFFB45309))));

        // Listen und Tabellen
        Stil(x => x.OfType<Border>().Class("liste"),
            new Setter(Border.BackgroundProperty, Ressource("KarteVerlauf")),
            new Setter(Border.BorderBrushProperty, Pinsel(0xFFDFE5EE)),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(14)),
            new Setter(Decorator.PaddingProperty, new Thickness(8, 12, 8, 8)),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse(KartenSchatten)));
        Stil(x => x.OfType<ListBox>().Class("tabelle"),
            new Setter(TemplatedControl.BackgroundProperty, Pinsel(0x00FFFFFF)));
        Stil(x => x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>(),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(9, 7, 9, 7)),
            new Setter(Layoutable.MarginProperty, new Thickness(0, 1, 0, 1)));
        // Table rows keep a transparent 3px left border on the presenter, so the hover and
        // selected rules below can paint a stripe there without moving the row content.
        Stil(x => Vorlage(x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>()),
            new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(8)),
            new Setter(ContentPresenter.BorderThicknessProperty, new Thickness(3, 0, 0, 0)),
            new Setter(ContentPresenter.BorderBrushProperty, Pinsel(0x00FFFFFF)),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0x00FFFFFF)));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>().Class(":pointerover")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xFFEEF4FF)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFF1F2937)));
        // Here the fx condition sits before the list, so only the stripe color depends on fx; the
        // plain hover rule above tints the background either way.
        Stil(x => Vorlage(x.Class("fx").Descendant().OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>().Class(":pointerover")),
            new Setter(ContentPresenter.BorderBrushProperty, Pinsel(0xFF93C5FD)));
        Stil(x => Vorlage(x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>().Class(":pressed")),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xFFDBE7FF)));
        // Selected rows keep a light blue fill, a solid blue stripe and dark text whether they are
        // hovered or focused, so these combined states show the same look.
        Stil(x => Selectors.Or(
                Vorlage(x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>().Class(":selected")),
                Vorlage(x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>().Class(":selected").Class(":pointerover")),
                Vorlage(x.OfType<ListBox>().Class("tabelle").Descendant().OfType<ListBoxItem>().Class(":selected").Class(":focus"))),
            new Setter(ContentPresenter.BackgroundProperty, Pinsel(0xFFDBE7FF)),
            new Setter(ContentPresenter.BorderBrushProperty, Pinsel(0xFF2563EB)),
            new Setter(ContentPresenter.ForegroundProperty, Pinsel(0xFF1A2942)));

        // Sonstiges
        Stil(x => x.OfType<TabItem>(),
            new Setter(TemplatedControl.FontSizeProperty, 15d));
        // Every text inside a summe grid, at any depth, is semibold.
        Stil(x => x.OfType<Grid>().Class("summe").Descendant().OfType<TextBlock>(),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold));
        // Dims text to half opacity while keeping its color.
        Stil(x => x.OfType<TextBlock>().Class("inaktiv"),
            new Setter(Visual.OpacityProperty, 0.5));
    }

    /// <summary>
    /// Builds one Style from a selector factory and its setters and appends it to the application's
    /// styles. The Style constructor calls the factory with no parent selector, so each lambda's x
    /// starts a fresh selector chain. Call order is style order, which decides which rule wins when
    /// two match the same property.
    /// </summary>
    private void Stil(Func<Selector?, Selector> selektor, params SetterBase[] setter)
    {
        var stil = new Style(selektor);
        foreach (var s in setter)
            stil.Setters.Add(s);
        Styles.Add(stil);
    }

    /// <summary>
    /// Resolves the key through the application's resources at the moment of the call and returns
    /// the value itself, not a live reference. For a deferred entry, this lookup is what builds it.
    /// </summary>
    private object? Ressource(string schluessel) => this.FindResource(schluessel);

    /// <summary>
    /// Extends a selector into the control's template, down to the ContentPresenter named
    /// PART_ContentPresenter. That is the part the Fluent button and list item templates color in
    /// their states.
    /// </summary>
    private static Selector Vorlage(Selector selektor) =>
        selektor.Template().OfType<ContentPresenter>().Name("PART_ContentPresenter");

    /// <summary>
    /// Reads the number as 0xAARRGGBB, so 0x00FFFFFF is fully transparent and 0xFF2563EB is opaque.
    /// The immutable brush can be shared by every setter that gets it.
    /// </summary>
    private static IBrush Pinsel(uint farbe) => new ImmutableSolidColorBrush(farbe);

    /// <summary>
    /// Parses CSS-like transform text, such as translateY(-6px) or rotate(-8deg) scale(1.08), into
    /// transform operations, which TransformOperationsTransition can interpolate.
    /// </summary>
    private static ITransform Transformation(string text) => TransformOperations.Parse(text);

    /// <summary>
    /// Builds a transition collection that animates only RenderTransform over the given time; for
    /// example, 280 gives 0.28 seconds. With no easing, the transition's default curve applies.
    /// Each call makes a new collection, so no two styles share one.
    /// </summary>
    private static Transitions RenderUebergang(int millisekunden, Easing? easing = null)
    {
        var uebergang = new TransformOperationsTransition
        {
            Property = Visual.RenderTransformProperty,
            Duration = TimeSpan.FromMilliseconds(millisekunden)
        };
        if (easing != null)
            uebergang.Easing = easing;
        return new Transitions { uebergang };
    }

    /// <summary>
    /// Vertical gradient from the top edge (0,0) to the bottom edge (0,1) in relative units, so it
    /// stretches to the element's height.
    /// </summary>
    private static LinearGradientBrush Senkrecht(params (double Offset, uint Farbe)[] stopps) =>
        Verlauf(new RelativePoint(0, 0, RelativeUnit.Relative), new RelativePoint(0, 1, RelativeUnit.Relative), stopps);

    /// <summary>
    /// Horizontal gradient across the middle, from the left edge (0,0.5) to the right edge (1,0.5).
    /// </summary>
    private static LinearGradientBrush Waagrecht(params (double Offset, uint Farbe)[] stopps) =>
        Verlauf(new RelativePoint(0, 0.5, RelativeUnit.Relative), new RelativePoint(1, 0.5, RelativeUnit.Relative), stopps);

    /// <summary>
    /// Adds the stops in the order given, with offsets from 0 to 1. For example, (0, 0xFF3B82F6)
    /// and (1, 0xFF2563EB) fade from the lighter blue at the start point to the darker blue at the
    /// end point.
    /// </summary>
    private static LinearGradientBrush Verlauf(RelativePoint start, RelativePoint ende, (double Offset, uint Farbe)[] stopps)
    {
        var pinsel = new LinearGradientBrush { StartPoint = start, EndPoint = ende };
        foreach (var (offset, farbe) in stopps)
            pinsel.GradientStops.Add(new GradientStop(Color.FromUInt32(farbe), offset));
        return pinsel;
    }

    // Factories of the deferred palette entries: navy headings, muted grey text, blue accent, and
    // the white-to-blue-grey gradients of cards and forms.
    private static object? ErzeugeNavy(IServiceProvider? _) => Pinsel(0xFF1A2942);

    /// <summary>
    /// Each factory ignores the service provider the dictionary passes in and returns a new brush
    /// whenever it is called.
    /// </summary>
    private static object? ErzeugeTextGedaempft(IServiceProvider? _) => Pinsel(0xFF6B7280);

    private static object? ErzeugeAkzent(IServiceProvider? _) => Pinsel(0xFF2563EB);

    private static object? ErzeugeKarteVerlauf(IServiceProvider? _) => Senkrecht((0, 0xFFFFFFFF), (1, 0xFFF6F8FC));

    private static object? ErzeugeFormularHintergrund(IServiceProvider? _) => Senkrecht((0, 0xFFFFFFFF), (1, 0xFFEEF4FF));
}
