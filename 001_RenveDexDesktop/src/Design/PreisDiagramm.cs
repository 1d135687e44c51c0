/*
 * Draws a price chart straight onto the control and shows the tip of the point nearest the
 * pointer. Render works out the plot area from the current size and scales values to a maximum
 * with a tenth of headroom. It then draws the grid and labels, followed by either bars or line
 * series. XPos and YPos turn a 0..1 position and a value into pixels. The pointer handlers keep
 * _tipPunkt and touch the tooltip only when the nearest point changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.Design;

/// <summary>
/// Zeichnet DiagrammPunkte an ihrer X-Lage (0..1): Reihe A blau, Reihe B orange, als Linie,
/// Treppe, Balken oder auf zwei Achsen (A links, B rechts). Der Tip eines Punkts erscheint
/// unter dem Zeiger.
/// </summary>
public sealed class PreisDiagramm : Control
{
    public static readonly StyledProperty<IReadOnlyList<DiagrammPunkt>?> PunkteProperty =
        AvaloniaProperty.Register<PreisDiagramm, IReadOnlyList<DiagrammPunkt>?>(nameof(Punkte));
    public static readonly StyledProperty<IReadOnlyList<AchsenMarke>?> MarkenProperty =
        AvaloniaProperty.Register<PreisDiagramm, IReadOnlyList<AchsenMarke>?>(nameof(Marken));
    public static readonly StyledProperty<DiagrammArt> ArtProperty =
        AvaloniaProperty.Register<PreisDiagramm, DiagrammArt>(nameof(Art));

    static PreisDiagramm() => AffectsRender<PreisDiagramm>(PunkteProperty, MarkenProperty, ArtProperty);

    public IReadOnlyList<DiagrammPunkt>? Punkte { get => GetValue(PunkteProperty); set => SetValue(PunkteProperty, value); }
    public IReadOnlyList<AchsenMarke>? Marken { get => GetValue(MarkenProperty); set => SetValue(MarkenProperty, value); }
    public DiagrammArt Art { get => GetValue(ArtProperty); set => SetValue(ArtProperty, value); }

    private static readonly IBrush FarbeA = new ImmutableSolidColorBrush(0xFF2563EB);
    private static readonly IBrush FarbeB = new ImmutableSolidColorBrush(0xFFF59E0B);
    private static readonly IBrush Grau = new ImmutableSolidColorBrush(0xFF6B7280);
    private static readonly IPen Raster = new ImmutablePen(0xFFE5E9F0);

    /// <summary>
    /// The point whose tip is open, compared by reference in OnPointerMoved; null while no tip is
    /// shown.
    /// </summary>
    private DiagrammPunkt? _tipPunkt;

    /// <summary>
    /// Leaves 52 px at the left for axis labels, 20 px above and 24 px below for the X labels. The
    /// right margin is 52 px only when a second axis needs labels there, else 12 px. The area is
    /// recomputed from Bounds on every use.
    /// </summary>
    private Rect Flaeche => new Rect(Bounds.Size).Deflate(new Thickness(52, 20, Art == DiagrammArt.ZweiAchsen ? 52 : 12, 24));

    public override void Render(DrawingContext dc)
    {
        // The transparent fill makes the whole area take the pointer for the tips.
        dc.FillRectangle(Brushes.Transparent, new Rect(Bounds.Size));
        var punkte = Punkte;
        var f = Flaeche;
        // With no points, or a plot area shrunk to nothing, only the transparent fill is drawn;
        // the pointer handlers still receive events.
        if (punkte is null || punkte.Count == 0 || f.Width <= 0 || f.Height <= 0) return;

        var zwei = Art == DiagrammArt.ZweiAchsen;
        // Without two axes, A and B share the left axis.
        var maxA = Hoechst(punkte.Select(p => p.A).Concat(zwei ? [] : punkte.Select(p => p.B)));
        var maxB = zwei ? Hoechst(punkte.Select(p => p.B)) : maxA;
        // Draws five grid lines at 0, ¼, ½, ¾ and the full height. With maxA 11, the left labels
        // read 0, 2.75, 5.50, 8.25 and 11.00, formatted with two decimals in Texte.Kultur.
        for (var i = 0; i <= 4; i++)
        {
            var y = f.Bottom - f.Height * i / 4;
            dc.DrawLine(Raster, new Point(f.Left, y), new Point(f.Right, y));
            Text(dc, (maxA * i / 4).ToString("N2", Texte.Kultur), new Point(f.Left - 6, y), 1, 0.5, zwei ? FarbeA : Grau);
            if (zwei) Text(dc, (maxB * i / 4).ToString("N2", Texte.Kultur), new Point(f.Right + 6, y), 0, 0.5, FarbeB);
        }
        foreach (var p in punkte.Where(p => p.Beschriftung.Length > 0))
            Text(dc, p.Beschriftung, new Point(XPos(p.X), f.Bottom + 4), 0.5, 0, Grau);
        foreach (var m in Marken ?? [])
        {
            dc.DrawLine(Raster, new Point(XPos(m.X), f.Top), new Point(XPos(m.X), f.Bottom + 3));
            Text(dc, m.Text, new Point(XPos(m.X), f.Bottom + 4), 0.5, 0, Grau);
        }

        if (Art == DiagrammArt.Balken)
        {
            // Each bar takes 30 % of one point's share of the width, capped at 36 px: 600 px over
            // 10 points gives 18 px.
            var breite = Math.Min(36, f.Width / punkte.Count * 0.3);
            foreach (var p in punkte)
            {
                var x = XPos(p.X);
                // Bar A sits left of the point and bar B right of it, each 1 px away. Both are
                // scaled to maxA, which covers both series when there is no second axis. The
                // smaller top coordinate belongs to the taller bar, and the Oben text goes 3 px
                // above it.
                var oben = Math.Min(Balken(dc, p.A, maxA, x - breite - 1, breite, FarbeA, p.Gestrichelt),
                                    Balken(dc, p.B, maxA, x + 1, breite, FarbeB, p.Gestrichelt));
                if (p.Oben.Length > 0) Text(dc, p.Oben, new Point(x, oben - 3), 0.5, 1, Grau);
            }
            return;
        }
        // Only series A lets a point override its marker colour; series B always uses its own
        // colour.
        Reihe(dc, punkte, p => p.A, maxA, FarbeA, true);
        Reihe(dc, punkte, p => p.B, maxB, FarbeB, false);
    }

    /// <summary>
    /// Maps 0..1 onto the plot area: with Left 52 and Width 400, 0.5 lands at 252.
    /// </summary>
    private double XPos(double x) => Flaeche.Left + x * Flaeche.Width;

    /// <summary>
    /// A value equal to max reaches the top edge and 0 the bottom edge; max comes from Hoechst and
    /// is always positive.
    /// </summary>
    private double YPos(double wert, double max) => Flaeche.Bottom - wert / max * Flaeche.Height;

    /// <summary>Highest value plus a tenth of headroom; 1 when no value exists.</summary>
    private static double Hoechst(IEnumerable<double?> werte) =>
        werte.Max() is > 0 and var m ? m * 1.1 : 1;

    /// <summary>Draws one series; a point without a value breaks the line.</summary>
    private void Reihe(DrawingContext dc, IReadOnlyList<DiagrammPunkt> punkte, Func<DiagrammPunkt, double?> wert,
                       double max, IBrush farbe, bool punktFarbe)
    {
        var linie = new Pen(farbe, 2);
        Point? vorher = null;
        foreach (var p in punkte)
        {
            // A missing value clears the previous point, so the line breaks here and starts again
            // at the next point that has a value.
            if (wert(p) is not { } w) { vorher = null; continue; }
            var jetzt = new Point(XPos(p.X), YPos(w, max));
            if (vorher is { } v)
            {
                // A step keeps the old height up to the new X, then goes straight up or down.
                if (Art == DiagrammArt.Treppe)
                {
                    dc.DrawLine(linie, v, new Point(jetzt.X, v.Y));
                    dc.DrawLine(linie, new Point(jetzt.X, v.Y), jetzt);
                }
                else dc.DrawLine(linie, v, jetzt);
            }
            vorher = jetzt;
        }
        foreach (var p in punkte)
        {
            if (wert(p) is not { } w) continue;
            var fuellung = punktFarbe ? p.PunktFarbe ?? farbe : farbe;
            // A dashed mark is hollow with a dashed ring.
            dc.DrawEllipse(p.Gestrichelt ? Brushes.White : fuellung,
                new Pen(fuellung, 1.5, p.Gestrichelt ? new DashStyle([2, 2], 0) : null),
                new Point(XPos(p.X), YPos(w, max)), 3.5, 3.5);
        }
    }

    /// <summary>Draws one bar and returns its top edge.</summary>
    private double Balken(DrawingContext dc, double? wert, double max, double links, double breite, IBrush farbe, bool gestrichelt)
    {
        // A missing value draws nothing and returns the bottom edge, so the Math.Min in Render
        // takes the other bar's top.
        if (wert is not { } w) return Flaeche.Bottom;
        var oben = YPos(w, max);
        dc.DrawRectangle(gestrichelt ? null : farbe, gestrichelt ? new Pen(farbe, 1.5, new DashStyle([3, 2], 0)) : null,
            new Rect(links, oben, breite, Flaeche.Bottom - oben));
        return oben;
    }

    /// <summary>Draws text whose anchor point sits at the fraction (ax, ay) of its size.</summary>
    private static void Text(DrawingContext dc, string text, Point punkt, double ax, double ay, IBrush farbe)
    {
        var t = new FormattedText(text, Texte.Kultur, FlowDirection.LeftToRight, Typeface.Default, 11, farbe);
        // Shifts the text by the anchor fractions. (1, 0.5) right-aligns and vertically centres,
        // as for the left axis labels; (0.5, 0) centres the text below the point.
        dc.DrawText(t, new Point(punkt.X - t.Width * ax, punkt.Y - t.Height * ay));
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var x = e.GetPosition(this).X;
        var naechster = Punkte?.MinBy(p => Math.Abs(XPos(p.X) - x));
        // A point is too far when it is more than half a point's share of the width away, but
        // never less than 12 px: 400 px over 10 points allows 20 px.
        if (naechster is not null && Math.Abs(XPos(naechster.X) - x) > Math.Max(12, Flaeche.Width / Punkte!.Count / 2))
            naechster = null;
        if (ReferenceEquals(naechster, _tipPunkt)) return;
        // Closing first lets the tip open again at the pointer for the new point.
        _tipPunkt = naechster;
        ToolTip.SetIsOpen(this, false);
        ToolTip.SetTip(this, naechster?.Tip);
        ToolTip.SetIsOpen(this, naechster is not null);
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        // Clearing the point lets the tip open again when the pointer returns to the same point.
        _tipPunkt = null;
        ToolTip.SetIsOpen(this, false);
    }
}
