/*
 * Immutable records carry display data for large tiles, KPI cards, vehicle tiles and month bars;
 * computed properties turn a path string into geometry via Symbole.Get and take brushes from a
 * ChipFarben pair.
 */
using Avalonia.Media;
using RenveDex.Desktop.Design;

namespace RenveDex.Desktop.ViewModels;

public sealed record GrossKachel(string Titel, string Wert, string Unter, string Symbol, ChipFarben.Paar Farbe)
{
	public Avalonia.Media.Geometry Icon => Symbole.Get(Symbol);
	public IBrush ChipHintergrund => Farbe.Hintergrund;
	public IBrush SymbolFarbe => Farbe.Linie;
}

public sealed record KpiKarte(string Titel, string Wert, string Unter, string Trend, string Symbol = "M13,2 L4,14 H11 L10,22 L19,10 H12 Z", ChipFarben.Paar? Farbe = null)
{
	public bool HatTrend => Trend.Length > 0;
	public Avalonia.Media.Geometry Icon => Symbole.Get(Symbol);
	/// <summary>
	/// Without an explicit pair, a KPI card falls back to the blue chip colours.
	/// </summary>
	public IBrush ChipHintergrund => (Farbe ?? ChipFarben.Blau).Hintergrund;
	public IBrush SymbolFarbe => (Farbe ?? ChipFarben.Blau).Linie;
}

public sealed record FahrzeugKachel(int Id, string Kennzeichen, string Bezeichnung, string KmText, int Soc, bool HatSoc,
	string SocText, string LadungText)
{
	/// <summary>
	/// The charge bands split at 30 and 60, so 45 is medium and 60 is full.
	/// </summary>
	public bool SocVoll => Soc >= 60;
	public bool SocMittel => Soc >= 30 && Soc < 60;
	public bool SocNiedrig => Soc < 30;
	public Avalonia.Media.Geometry Icon => Symbole.Get("M5,17 H19 M6,17 L7.5,11 H16.5 L18,17 M7,17 V19 M17,17 V19");
}

public sealed record MonatsBalken(string Monat, double Hoehe, string Wert, bool Aktuell, bool Zukunft, string Tip = "")
{
	/// <summary>
	/// Adds a fixed 6 to the bar height, so 40 gives 46.
	/// </summary>
	public double Hoehe3d => Hoehe + 6;
}
