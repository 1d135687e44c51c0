/*
 * Drives the vehicle page view model through its commands as the form would: New, fill the fields,
 * Save. A valid plate closes the form, then lists and selects the new vehicle with its battery
 * text "58" stored as 58 kWh.
 */
using RenveDex.Core.Dienste;
using RenveDex.Core.Ressourcen;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public class FahrzeugeTests
{
    [Fact]
    public void Neues_Fahrzeug_wird_gespeichert_und_doppeltes_Kennzeichen_abgelehnt()
    {
        using var t = new TestDb();
        var vm = new FahrzeugeViewModel(new FahrzeugDienst(t.Kontext));

        void Anlegen(string kennzeichen)
        {
            vm.NeuCommand.Execute(null);
            vm.Kennzeichen = kennzeichen;
            vm.Marke = "VW";
            vm.Modell = "ID.3";
            vm.Akku = "58";
            vm.SpeichernCommand.Execute(null);
        }

        Anlegen("B-EV 100");
        Assert.False(vm.FormularSichtbar);
        Assert.Equal("B-EV 100", Assert.Single(vm.Eintraege).Kennzeichen);
        Assert.Same(vm.Eintraege[0], vm.Auswahl);
        Assert.Equal(58m, vm.Auswahl!.AkkuKwh);

        // The same plate saved again keeps the form open and shows the duplicate-plate error text,
        // and the list still holds one vehicle.
        Anlegen("B-EV 100");
        Assert.True(vm.FormularSichtbar);
        Assert.True(vm.MeldungIstFehler);
        Assert.Equal(Texte.Get("Fehler_Kennzeichen_Doppelt"), vm.Meldung);
        Assert.Single(vm.Eintraege);
    }
}
