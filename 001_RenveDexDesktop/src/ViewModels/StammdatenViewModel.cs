using RenveDex.Core.Dienste;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Stammdaten: Ladeorte, Ladegerät-Typen und Tarife — drei Bereiche in
/// einer Seite.</summary>
public sealed class StammdatenViewModel : ViewModelBase
{
    /// <summary>
    /// All three sections share one service instance. Only the tariffs depend on the locations,
    /// hence the single callback below.
    /// </summary>
    public StammdatenViewModel(StammdatenDienst dienst)
    {
        LadeOrte = new LadeOrteViewModel(dienst);
        LadeTypen = new LadeTypenViewModel(dienst);
        Tarife = new TarifeViewModel(dienst);
        // nach Änderungen an den Ladeorten laden die Tarife ihre Orte neu
        LadeOrte.NachAenderung = Tarife.OrteNeuLaden;
    }

    public LadeOrteViewModel LadeOrte { get; }
    public LadeTypenViewModel LadeTypen { get; }
    public TarifeViewModel Tarife { get; }
}
