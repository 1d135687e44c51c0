using Avalonia;
using Avalonia.Headless;
using RenveDex.Core.Daten;

[assembly: AvaloniaTestApplication(typeof(RenveDex.Tests.TestUmgebung))]
// Texte.Kultur is static, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenveDex.Tests;

/// <summary>Avalonia ohne Bildschirm (für [AvaloniaFact]) und eine Datenbank je Test in einer Temp-Datei.</summary>
public sealed class TestUmgebung : IDisposable
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<RenveDex.Desktop.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public string Pfad { get; } = Path.Combine(Path.GetTempPath(), $"renvedex-test-{Guid.NewGuid():N}.db");

    public TestUmgebung() => Status = DatenbankDienst.Initialisieren(Pfad);

    public DatenbankStatus Status { get; }

    public ChargeLogDbContext Kontext() => ChargeLogDbContext.FuerDatei(Pfad);

    public void Dispose()
    {
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(Pfad);
    }
}
