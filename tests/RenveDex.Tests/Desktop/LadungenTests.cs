/*
 * Enters charges through the charge page view model for one seeded vehicle, with a charge service
 * whose licence check returns false. A plain entry is saved with its computed cost. An entry whose
 * state of charge falls only opens a warning, and it is stored only after TrotzdemSpeichern.
 */
using RenveDex.Core.Dienste;
using RenveDex.Core.Modelle;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public class LadungenTests
{
    [Fact]
    public void Ladung_aus_dem_Formular_wird_mit_Kosten_gespeichert_Warnung_braucht_Trotzdem_speichern()
    {
        using var t = new TestDb();
        using (var db = t.Kontext())
        {
            db.Fahrzeuge.Add(new Fahrzeug { Kennzeichen = "B-EV 1", Marke = "VW", Modell = "ID.3", AkkuKapazitaetKwh = 58 });
            db.SaveChanges();
        }
        var vm = new LadungenViewModel(new LadeDienst(t.Kontext, () => false), new FahrzeugDienst(t.Kontext),
            new StammdatenDienst(t.Kontext), false);

        Assert.True(vm.NeuMoeglich);
        vm.NeuCommand.Execute(null);
        vm.NeuerOrt = "Zuhause";
        vm.Startzeit = "18:30";
        vm.Energie = "30";
        vm.Preis = "0,40";
        // The cost is computed as soon as energy and price are set: 30 kWh × 0,40 €/kWh = 12, with
        // the price read using a decimal comma.
        Assert.Equal("12", vm.Kosten);
        vm.SpeichernCommand.Execute(null);
        Assert.False(vm.MeldungIstFehler);
        Assert.Equal(12.00m, Assert.Single(vm.Eintraege).Gesamtkosten);

        vm.NeuCommand.Execute(null);
        vm.Energie = "20";
        vm.SocStart = "80";
        vm.SocEnde = "20";
        vm.SpeichernCommand.Execute(null);
        // State of charge from 80 down to 20 raises a warning, so nothing is stored until it is
        // confirmed.
        Assert.True(vm.WarnungOffen);
        Assert.Single(vm.Eintraege);
        vm.TrotzdemSpeichernCommand.Execute(null);
        Assert.False(vm.FormularSichtbar);
        Assert.Equal(2, vm.Eintraege.Count);
    }
}
