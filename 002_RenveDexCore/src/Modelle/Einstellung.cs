namespace RenveDex.Core.Modelle;

/// <summary>
/// Eine gespeicherte Einstellung (Schlüssel und Wert).
/// </summary>
public class Einstellung
{
    public string Schluessel { get; set; } = "";
    public string Wert { get; set; } = "";
}
