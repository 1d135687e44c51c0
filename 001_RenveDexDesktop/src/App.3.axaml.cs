/*
 * Runs the desktop start-up once Avalonia is initialised. It prepares the app folders, takes a
 * backup, migrates the standard database, discovers KAL channels and, unless the sensor mode is
 * Nur_Manuell, registers a sensor adapter and sets up the pump base. The shared context and the
 * pump result then feed the main window's view model. When Entwickler.Aktiv is true, a second
 * window backed by a separate test database opens beside it. The order matters: the backup
 * precedes Migrate, and migration finishes before any view model touches ctx.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using System.Linq;
using Avalonia.Markup.Xaml;
using RenveDex.Core.Daten;
using RenveDex.Core.Waermepumpe;
using RenveDex.Desktop.ViewModels;
using RenveDex.Desktop.Views;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace RenveDex.Desktop;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        // Drops Avalonia's DataAnnotations validator from the binding pipeline, so bindings
        // themselves do not validate data-annotation attributes.
        BindingPlugins.DataValidators.RemoveAll(x => x is DataAnnotationsValidationPlugin);

        AppPfade.Sicherstellen();
        // Runs before Migrate, so the pre-migration database is captured even if a migration fails
        // or changes the schema.
        BackupHandler.BackupVorMigrationen();

        // Standard-DB anlegen und migrieren
        var ctx = ChargeLogDbContext.FuerStandardDb();
        // Applies pending EF Core migrations synchronously, before any window or view model can
        // query ctx.
        ctx.Database.Migrate();
        Log.Information("Datenbank bereit: {Pfad}", AppPfade.StandardDbPfad);

        // Sensor-Adapter verdrahten (erster möglicher KAL-Kanal)
        WaermepumpenErgebnis? pumpenErgebnis = null;
        // Passes a delegate rather than a settings snapshot, so the provider loads sensor settings
        // itself whenever it calls it.
        var provider = new KalFuehler.KalSensorProvider(() => AppEinstellungen.Laden().Sensoren);
        var verfuegbareKanaele = provider.Discover().Select(k => k.Kanal).ToList();
        Log.Information("ads-zallevo: {Anzahl} Kanal(e) entdeckt", verfuegbareKanaele.Count);

        // In Nur_Manuell mode no adapter is registered and pumpenErgebnis stays null, and that
        // null reaches both view models.
        if (AppEinstellungen.Laden().Sensoren.Modus != SensorQuelle.Nur_Manuell)
        {
            var adapter = new KalFuehlerAdapter();
            WertErfassung.SetSensorQuelleAdapter(adapter);
            pumpenErgebnis = WaermepumpenErkennung.PumpenbasisAufsetzen(
                ctx,
                EffektiveSensoren.KalKanalIndex(verfuegbareKanaele),
                AppEinstellungen.Laden().Sensoren.Pumpe);
            // Both warnings are only logged, so start-up continues with whatever base was set up.
            if (pumpenErgebnis.PrimaerWarnungKeinSensor)
                Log.Warning(WertErfassung.PrimaerKeinSensorText);
            if (pumpenErgebnis.PrimaerWarnungMehrere)
                Log.Warning(WertErfassung.PrimaerMehrereSensorenText);
        }

        // Only the classic desktop lifetime is handled, so any other lifetime gets no window.
        switch (ApplicationLifetime)
        {
            case IClassicDesktopStyleApplicationLifetime desktop:
                var fenster = new MainWindow
                {
                    DataContext = new MainWindowViewModel(ctx, AppPfade.StandardDbPfad, AppPfade.StandardDbPfad, pumpenErgebnis),
                };
                if (Entwickler.Aktiv)
                {
                    // zweites Fenster mit Testdaten - parallel zur echten Datenbank
                    var pfad = Path.Combine(AppPfade.DatenOrdner, "testdaten.db");
                    var testFenster = new MainWindow
                    {
                        Title = "zalleVo ChargeLog - Testumgebung",
                        Position = new Avalonia.PixelPoint(30, 30),
                        Opacity = 0.92,
                    };
                    // The test view model gets a factory for a context on testdaten.db, while the
                    // main one shares the migrated ctx.
                    testFenster.DataContext = new MainWindowViewModel(
                        () => ChargeLogDbContext.FuerDatei(pfad),
                        AppPfade.StandardDbPfad,
                        pfad,
                        pumpenErgebnis);
                    // The test import starts when the main window opens, and its boolean result is
                    // discarded.
                    fenster.Opened += (_, _) =>
                        _ = testFenster.DataContext is MainWindowViewModel vm && vm.DatenNachTestdatenImportieren();
                    // Closing the main window also closes the test window, so the test window
                    // never outlives it.
                    fenster.Closed += (_, _) => testFenster.Close();
                    testFenster.Show();
                }
                desktop.MainWindow = fenster;
                break;
        }

        base.OnFrameworkInitializationCompleted();
    }
}
