/*
 * Seeds three charges for one vehicle, one in 2025 and two in May 2026. It then builds the
 * statistics view model with a clock fixed at 15 June 2026. The view model must pick the current
 * year, list the years newest first, sum the year and the whole fleet, and flag the current month
 * and the months still to come. Choosing 2025 switches all figures and clears those flags. Every
 * price view must yield points, as many as its raw points.
 */
using Avalonia.Headless.XUnit;
using RenveDex.Core.Dienste;
using RenveDex.Core.Fachlogik;
using RenveDex.Core.Modelle;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public class StatistikTests
{
    [AvaloniaFact]
    public void Zeigt_die_Zahlen_des_gewaehlten_Jahres_und_laedt_jede_Preisansicht()
    {
        using var t = new TestDb();
        using (var db = t.Kontext())
        {
            var f = new Fahrzeug { Kennzeichen = "B-EV 1", Marke = "VW", Modell = "ID.3" };
            LadeVorgang L(int j, int m, int d, decimal kwh, decimal eur, int km) => new()
            { Fahrzeug = f, Datum = new DateOnly(j, m, d), EnergieKwh = kwh, Gesamtkosten = eur, KmGefahren = km, KraftstoffpreisEurL = 1.8m };
            db.LadeVorgaenge.AddRange(L(2025, 3, 10, 20, 6, 600), L(2026, 5, 1, 30, 9, 500), L(2026, 5, 20, 10, 5, 400));
            db.SaveChanges();
        }

        var vm = new StatistikViewModel(new StatistikDienst(t.Kontext), new FahrzeugDienst(t.Kontext), Einstellungen.Standard,
            () => new DateOnly(2026, 6, 15), new PreisentwicklungDienst(t.Kontext));

        Assert.Equal(2026, vm.Jahr);
        Assert.Equal([2026, 2025], vm.Jahre);
        // 30 + 10 kWh = "40,0" and 500 + 400 km = "900", formatted with a decimal comma; the 2025
        // charge is left out.
        Assert.Equal(("2", "40,0", "900"), (vm.JahrSumme!.Ladungen, vm.JahrSumme.Kwh, vm.JahrSumme.Km));
        // Month rows start at index 0, so index 4 is May, which holds both 2026 charges.
        Assert.Equal("2", vm.MonatsZeilen[4].Ladungen);
        // Index 5 is June, the month of the fixed date; index 6, July, lies in the future.
        Assert.True(vm.KwhBalken[5].Aktuell);
        Assert.True(vm.KmBalken[6].Zukunft);
        Assert.Equal("3", vm.FlotteSumme!.Ladungen);

        vm.Jahr = 2025;
        Assert.Equal(("1", "20,0"), (vm.JahrSumme!.Ladungen, vm.MonatsZeilen[2].Kwh));
        // 2025 lies entirely in the past, so no bar is current or future.
        Assert.DoesNotContain(vm.KwhBalken, b => b.Aktuell || b.Zukunft);

        foreach (var ansicht in vm.PreisAnsichten)
        {
            vm.PreisAnsicht = ansicht;
            Assert.True(vm.HatPreise, ansicht.Text);
            Assert.NotEmpty(vm.PreisPunkte!);
            Assert.Equal(vm.PreisPunkte!.Count, vm.RohPunkte!.Count);
        }
    }
}
