/*
 * Starts the desktop application. It loads the XAML and resources, then, under a classic desktop
 * lifetime, prepares the database, applies the saved language to every culture setting, runs an
 * automatic backup, reads the license and builds the main window with its view model. The database
 * path is passed to the settings, license and view-model code through a factory that opens a new
 * context on each call. A failed backup is logged and does not stop startup.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using RenveDex.Core.Daten;
using RenveDex.Core.Dienste;
using RenveDex.Core.Lizenz;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.Dienste;
using RenveDex.Desktop.ViewModels;
using RenveDex.Desktop.Views;
using Serilog;

namespace RenveDex.Desktop;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        LadeRessourcenUndStile();
    }

    /// <summary>
    ///     Startvorgang in sicherer Reihenfolge: Datenbank -> Kultur aus Einstellungen ->
    ///     Auto-Sicherung -> Lizenz -> Hauptfenster.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The matching validators are copied into a list first, because removing items while
            // enumerating the live collection would throw.
            var entf = BindingPlugins.DataValidators.OfType<DataAnnotationsValidationPlugin>()
                                                    .ToList();
            foreach (var p in entf)
                BindingPlugins.DataValidators.Remove(p);

            var pfad = AppPfade.DatenbankDatei;
            var status = DatenbankDienst.Initialisieren(pfad);
            Log.Information("Datenbank bereit: {Pfad} ({Fahrzeuge} Fahrzeuge, {Ladungen} Ladungen)",
                status.Pfad, status.Fahrzeuge, status.Ladungen);
            LogKopf();
            // Runs after Initialisieren because the language is read from the settings stored in
            // that database.
            var kultur = KulturSetzen(pfad);
            var sicherung = new SicherungsDienst(pfad, AppPfade.SicherungOrdner);
            try
            {
                // A null result means no backup file was written, so nothing is logged.
                var datei = sicherung.AutoSicherung(DateTime.Now);
                if (datei != null) Log.Information("Automatische Sicherung: {Datei}", datei);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Automatische Sicherung fehlgeschlagen");
            }

            var fenster = new MainWindow();
            var lizenzDienst = new LizenzDienst(() => Kontext(pfad), LizenzPruefer.Standard());
            var lizenz = lizenzDienst.Aktuell();
            Log.Information("Lizenz: {Status}", lizenz != null ? "lizenziert fuer " + lizenz.Name : "Testversion");
            // The file dialog gets the window through a lambda, so it looks it up only when it is
            // used.
            fenster.DataContext = new MainWindowViewModel(status, () => Kontext(pfad), Entwickler.Aktiv,
                sicherung,
                new AvaloniaDateiDialog(() => fenster), lizenzDienst,
                new UpdateDienst("https://updates.example/renvedex/updates-test"));
            desktop.MainWindow = fenster;
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static ChargeLogDbContext Kontext(string pfad) => ChargeLogDbContext.FuerDatei(pfad);

    private static void LogKopf()
    {
        if (Entwickler.Aktiv) Log.Warning("Entwicklermodus aktiv (ZALLEVO_DEV=1) - Testphase aufgehoben");
    }

    private static CultureInfo KulturSetzen(string pfad)
    {
        var kultur = EinstellungenDienst.KulturFuer(new EinstellungenDienst(
            () => Kontext(pfad)).Laden().Sprache);
        // Sets the UI and formatting cultures for the current thread and as defaults for new
        // threads, alongside Texte.Kultur.
        Texte.Kultur = kultur;
        CultureInfo.CurrentUICulture = kultur;
        CultureInfo.CurrentCulture = kultur;
        CultureInfo.DefaultThreadCurrentUICulture = kultur;
        CultureInfo.DefaultThreadCurrentCulture = kultur;
        return kultur;
    }
}
