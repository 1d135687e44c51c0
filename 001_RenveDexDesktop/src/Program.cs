/*
 * Entry point of the process. It runs the Velopack hooks first, then configures Serilog to write
 * daily rolling files in the log folder, keeping 30 of them. It then runs Avalonia with the
 * classic desktop lifetime, which blocks until shutdown. It returns 0 on a normal exit and 1 if an
 * exception escapes, and flushes the log in either case.
 */
using Avalonia;
using Serilog;
using Serilog.Events;
using RenveDex.Core.Daten;
using Velopack;

namespace RenveDex.Desktop;

static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        // Muss ganz am Anfang laufen (Velopack-Hooks fuer Install/Update/Uninstall)
        VelopackApp.Build().Run();

        // Called before the logger is built, because the file sink writes under
        // AppPfade.LogOrdner.
        AppPfade.Sicherstellen();
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.File(Path.Combine(AppPfade.LogOrdner, "chargelog-.log"),
                rollingInterval: RollingInterval.Day, retainedFileCountLimit: 30,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
            .CreateLogger();
        try
        {
            Log.Information("Start zalleVo ChargeLog {Version}", typeof(Program).Assembly.GetName().Version);
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
            Log.Information("Programmende");
            return 0;
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Unbehandelter Fehler - Programm beendet");
            return 1;
        }
        finally
        {
            // Flushes buffered log events before the process exits, on both the success and the
            // failure path.
            Log.CloseAndFlush();
        }
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
