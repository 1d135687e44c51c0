/*
 * Exercises the place, charge type and tariff editors of the master-data view model, each through
 * New, field entry and Save. Each test pairs one accepted save with one refused save. A refused
 * save keeps the form open, sets the error text and leaves the list as it was. Saving a place also
 * refreshes the places that the tariff editor offers, which the tariff test relies on.
 */
using RenveDex.Core.Dienste;
using RenveDex.Core.Modelle;
using RenveDex.Desktop.ViewModels;

namespace RenveDex.Tests.Desktop;

public class StammdatenTests
{
    [Fact]
    public void Ladeort_speichern_laedt_Tarif_Orte_neu_und_Koordinate_im_falschen_Format_wird_abgewiesen()
    {
        using var t = new TestDb();
        var vm = new StammdatenViewModel(new StammdatenDienst(t.Kontext));
        var orte = vm.LadeOrte;

        orte.NeuCommand.Execute(null);
        orte.Bezeichnung = "Garage";
        // "52,5" is read with a decimal comma and stored as 52.5.
        orte.Latitude = "52,5";
        orte.SpeichernCommand.Execute(null);
        Assert.Equal(52.5, Assert.Single(orte.Eintraege).Latitude);
        // No type was picked in the form, and the saved place comes back as Oeffentlich.
        Assert.Equal(OrtTyp.Oeffentlich, orte.Auswahl!.OrtTyp);
        // The tariff editor sees the new place without any reload by the test.
        Assert.Equal("Garage", Assert.Single(vm.Tarife.Orte).Bezeichnung);

        orte.NeuCommand.Execute(null);
        orte.Bezeichnung = "Büro";
        // The degree sign makes the longitude text fail to parse, so the save stops with the
        // longitude message.
        orte.Longitude = "13°";
        orte.SpeichernCommand.Execute(null);
        Assert.True(orte.MeldungIstFehler);
        Assert.Equal("Der Längengrad ist keine gültige Zahl.", orte.Meldung);
        Assert.True(orte.FormularSichtbar);
        Assert.Single(orte.Eintraege);
    }

    [Fact]
    public void Ladetyp_speichern_und_doppeltes_Kuerzel_wird_abgewiesen()
    {
        using var t = new TestDb();
        var typen = new StammdatenViewModel(new StammdatenDienst(t.Kontext)).LadeTypen;

        typen.NeuCommand.Execute(null);
        // "hpc" is typed in lower case and comes back as "HPC"; Stromtypen[1] is the entry that
        // ends up stored as DC.
        typen.Kuerzel = "hpc";
        typen.Bezeichnung = "Hochleistung";
        typen.MaxLeistung = "350";
        typen.Stromtyp = typen.Stromtypen[1];
        typen.SpeichernCommand.Execute(null);
        // Four seeded types plus the new one.
        Assert.Equal(5, typen.Eintraege.Count);
        Assert.Equal(("HPC", 350m, Stromtyp.DC), (typen.Auswahl!.Kuerzel, typen.Auswahl.MaxLeistungKw, typen.Auswahl.Stromtyp));

        typen.NeuCommand.Execute(null);
        // "wb" is refused although it differs in case from the seeded WB, so the clash check
        // ignores case.
        typen.Kuerzel = "wb";
        typen.Bezeichnung = "Zweite Wallbox";
        typen.SpeichernCommand.Execute(null);
        Assert.True(typen.MeldungIstFehler);
        Assert.Equal("Dieses Kürzel ist bereits vergeben.", typen.Meldung);
        Assert.Equal(5, typen.Eintraege.Count);
    }

    [Fact]
    public void Tarif_speichern_und_Ende_vor_Beginn_wird_abgewiesen()
    {
        using var t = new TestDb();
        var vm = new StammdatenViewModel(new StammdatenDienst(t.Kontext));
        // The tariff below never picks a place, yet it is stored for Garage, the only place on
        // offer.
        vm.LadeOrte.NeuCommand.Execute(null);
        vm.LadeOrte.Bezeichnung = "Garage";
        vm.LadeOrte.SpeichernCommand.Execute(null);
        var tarife = vm.Tarife;

        tarife.NeuCommand.Execute(null);
        // The form takes DateTime values, and the stored tariff holds them as DateOnly.
        tarife.GueltigAb = new DateTime(2025, 1, 1);
        tarife.Preis = "0,32";
        tarife.SpeichernCommand.Execute(null);
        var tarif = Assert.Single(tarife.Eintraege);
        Assert.Equal(("Garage", new DateOnly(2025, 1, 1), 0.32m), (tarif.LadeOrt!.Bezeichnung, tarif.GueltigAb, tarif.PreisKwh));

        tarife.NeuCommand.Execute(null);
        tarife.GueltigAb = new DateTime(2025, 6, 1);
        // The end falls one day before the start, so the save is refused and the single earlier
        // tariff stays.
        tarife.GueltigBis = new DateTime(2025, 5, 31);
        tarife.Preis = "0,35";
        tarife.SpeichernCommand.Execute(null);
        Assert.True(tarife.MeldungIstFehler);
        Assert.Equal("Das Ende darf nicht vor dem Beginn liegen.", tarife.Meldung);
        Assert.Single(tarife.Eintraege);
    }
}
