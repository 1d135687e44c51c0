/*
 * Builds the main window view model over a fresh test database with real services and checks its
 * navigation and its help panel. Selecting each navigation entry in turn must create the page view
 * models in the order listed. Once open, the help panel stays open across page changes and
 * switches its headings to the selected page. Runs as an AvaloniaFact on the headless app that
 * TestDb configures.
 */
using Avalonia.Headless.XUnit;
using RenveDex.Core.Dienste;
using RenveDex.Core.Lizenz;
using RenveDex.Desktop;
using RenveDex.Desktop.Dienste;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public class HauptfensterTests
{
    [AvaloniaFact]
    public void Navigation_erzeugt_jede_Seite_und_Hilfe_folgt_der_Seite()
    {
        using var t = new TestDb();
        var vm = new MainWindowViewModel(t.Status, t.Kontext, false, new SicherungsDienst(t.Pfad, t.Ordner),
            new AvaloniaDateiDialog(() => null!), new LizenzDienst(t.Kontext, LizenzPruefer.Standard()),
            new UpdateDienst(AppKonfiguration.UpdateUrl));

        Assert.IsType<DashboardViewModel>(vm.AktuelleSeite);
        // Select is lazy, so each selection happens only when Assert.Equal enumerates the
        // sequence: set the entry, then read the type of the page it produced.
        var seiten = vm.Navigation.Select(n => { vm.AusgewaehlteNavigation = n; return vm.AktuelleSeite!.GetType(); });
        Assert.Equal([typeof(DashboardViewModel), typeof(LadungenViewModel), typeof(FahrzeugeViewModel),
            typeof(StatistikViewModel), typeof(StammdatenViewModel), typeof(EinstellungenViewModel)], seiten);

        vm.HilfeUmschaltenCommand.Execute(null);
        Assert.True(vm.HilfeOffen);
        // The enumeration above left the sixth entry selected, so the help opens on the
        // Einstellungen heading.
        Assert.Contains(vm.HilfeZeilen, z => z.IstUeberschrift && z.Text == "Einstellungen");
        // Index 2 is the Fahrzeuge entry in the order checked above.
        vm.AusgewaehlteNavigation = vm.Navigation[2];
        Assert.True(vm.HilfeOffen);
        Assert.Contains(vm.HilfeZeilen, z => z.IstUeberschrift && z.Text == "Fahrzeuge");
        vm.HilfeUmschaltenCommand.Execute(null);
        Assert.False(vm.HilfeOffen);
    }
}
