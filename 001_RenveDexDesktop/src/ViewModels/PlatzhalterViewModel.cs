using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>Noch nicht fertiger Bereich mit Hinweis auf die Phase.</summary>
public sealed class PlatzhalterViewModel : ViewModelBase
{
    public PlatzhalterViewModel(string titelSchluessel, int phase)
    {
        Titel = Texte.Get(titelSchluessel);
        // The Platzhalter_Hinweis text receives the phase number as format argument {0}.
        Hinweis = string.Format(Texte.Get("Platzhalter_Hinweis"), phase);
    }

    public string Titel { get; }
    public string Hinweis { get; }
}
