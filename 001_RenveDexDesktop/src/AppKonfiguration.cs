namespace RenveDex.Desktop;

/// Konfiguration der Desktop-App.
public static class AppKonfiguration
{
    /// Standard-Release-Feed für Updates.
    public const string UpdateUrl = "https://updates.example/renvedex/updates-test";

    /// Link zum Kauf. Leer: noch kein Link hinterlegt.
    public const string KaufUrl = "";
}
