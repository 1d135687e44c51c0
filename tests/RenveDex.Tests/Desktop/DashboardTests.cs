/*
 * Builds the dashboard view model over a real service with today fixed at 2026-05-20. It checks
 * the formatted texts, then checks that changing the period reloads the figures.
 */
using Avalonia.Headless.XUnit;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public class DashboardTests
{
    [AvaloniaFact]
    public void Zeigt_Kennzahlen_und_Monate_des_Fahrzeugs_und_laedt_beim_Zeitraumwechsel_neu()
    {
        using var t = new TestDb();
        using (var db = t.Kontext())
        {
            var f = new Fahrzeug { Kennzeichen = "B-EV 1", Marke = "Tesla", Modell = "Model 3" };
            f.LadeVorgaenge.Add(new LadeVorgang { Datum = new(2026, 4, 10), EnergieKwh = 20, Gesamtkosten = 8, KmGefahren = 100 });
            f.LadeVorgaenge.Add(new LadeVorgang { Datum = new(2026, 5, 5), EnergieKwh = 30, Gesamtkosten = 12, KmGefahren = 200, AkkuSocEnde = 80 });
            db.Fahrzeuge.Add(f);
            db.SaveChanges();
        }

        var vm = new DashboardViewModel(new DashboardDienst(t.Kontext), Einstellungen.Standard, () => new DateOnly(2026, 5, 20));

        Assert.Equal("B-EV 1", vm.Fahrzeug?.Kennzeichen);
        Assert.Equal("80 %", vm.Fahrzeug?.SocText);
        Assert.Equal("30,0 kWh", vm.Kennzahlen[0].Wert);
        // May's 30 kWh against April's 20 kWh is a rise of 50 %.
        Assert.Equal("▲ 50 % zum Vormonat", vm.Kennzahlen[0].Trend);
        // Months without charges show an empty text rather than "0".
        Assert.Equal(["", "", "", "20", "30", "", "", "", "", "", "", ""], vm.Monate.Select(m => m.Wert));
        // May has more energy than April, so it gets the full bar height; June lies after today.
        Assert.True(vm.Monate[4].Aktuell && vm.Monate[5].Zukunft && vm.Monate[4].Hoehe == DashboardViewModel.MaxBalkenHoehe);
        Assert.True(vm.HatErsparnis && vm.HatLadungen);
        Assert.Equal(2, vm.LetzteLadungen.Count);

        vm.Zeitraum = vm.Zeitraeume.Single(z => z.Wert == Zeitraum.Jahr);

        // The year sums both charges, 20 + 30 kWh, and has no previous month to compare against.
        Assert.Equal("50,0 kWh", vm.Kennzahlen[0].Wert);
        Assert.False(vm.Kennzahlen[0].HatTrend);
    }
}
