namespace RenveDex.Desktop;

/// <summary>Entwickler-Schalter für lokale Testdaten.</summary>
public static class Entwickler
{
    /// <summary>Für lokale tägliche Entwicklungsarbeit auf true setzen (öffnet Testfenster mit Testdaten).</summary>
    public static bool Aktiv => false;
}
