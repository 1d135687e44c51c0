namespace RenveDex.Core.Fachlogik;

/// <summary>
/// Bloecke einer Seite: "## " am Zeilenanfang = Ueberschrift, "•" am Zeilenanfang = Listenpunkt; Rest = Absatz.
/// </summary>
public sealed record HilfeZeile(string Text, HilfeArt Art)
{
    public bool IstUeberschrift => Art == HilfeArt.Ueberschrift;
    public bool IstPunkt => Art == HilfeArt.Punkt;
}

public static class HilfeText
{
    // Macht aus dem Seitentext eine Liste anzeigbarer Bloecke. Reine Darstellungslogik
    // (kein Datenzugriff).
    public static IReadOnlyList<HilfeZeile> Zerlegen(string? text)
    {
        var zeilen = new List<HilfeZeile>();
        // Null text gives an empty list.
        foreach (var roh in (text ?? "").Replace("\r\n", "\n").Split('\n'))
        {
            // Trimming comes before the checks, so an indented "## " is still a heading and blank
            // lines are dropped.
            var zeile = roh.Trim();
            if (zeile.Length == 0) continue;
            // Only "## " with the space makes a heading; "##Text" stays a paragraph. Bullet lines
            // keep their "•" in the text.
            if (zeile.StartsWith("## ", StringComparison.Ordinal))
                zeilen.Add(new HilfeZeile(zeile[3..].Trim(), HilfeArt.Ueberschrift));
            else if (zeile.StartsWith('•'))
                zeilen.Add(new HilfeZeile(zeile, HilfeArt.Punkt));
            else
                zeilen.Add(new HilfeZeile(zeile, HilfeArt.Absatz));
        }
        return zeilen;
    }
}
