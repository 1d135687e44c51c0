using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenveDex.Core.Modelle;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Basis-ViewModel für einfache Listen-Formular-Seiten wie
/// Fahrzeuge und Ladeorte: links eine
/// Liste mit Neu / Bearbeiten / Löschen, rechts ein Formular auf derselben Ebene,
/// Löschabfrage als Ebenenwechsel. Die Daten liefert
/// <c>Laden</c> (entnehmen aus der Datenschicht und uebernehmen).
/// </summary>
/// <typeparam name="TEintrag">Listeneintrag, Identitaet ueber <c>Gleich</c>.</typeparam>
public abstract partial class ListeFormularViewModel<TEintrag> : ObservableObject
{
    /// <summary>
    /// Listeneintraege.
    /// </summary>
    public ObservableCollection<TEintrag> Eintraege { get; } = new();

    /// <summary>
    /// Aktuell im Formular bearbeiteter Eintrag. Null = neuer Eintrag.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(BearbeitenCommand), nameof(LoeschenAnfragenCommand), nameof(LoeschenBestaetigtCommand))]
    private TEintrag? _auswahl;

    /// <summary>
    /// Wahr, solange die Liste leer ist.
    /// </summary>
    public bool ListeLeer => Eintraege.Count == 0;

    /// <summary>
    /// Wahr, solange ein Eintrag ausgewaehlt ist.
    /// </summary>
    public bool HatAuswahl => Auswahl is not null;

    /// <summary>
    /// Anzahl der Eintraege.
    /// </summary>
    public int AnzahlEintraege => Eintraege.Count;

    [ObservableProperty]
    private string _meldung = string.Empty;

    [ObservableProperty]
    private bool _meldungIstFehler;

    /// <summary>
    /// Wahr, solange eine Meldung vorliegt.
    /// </summary>
    public bool HatMeldung => !string.IsNullOrEmpty(Meldung);

    /// <summary>
    /// Wahr, solange das Editorformular sichtbar ist.
    /// </summary>
    [ObservableProperty]
    private bool _formularSichtbar;

    [ObservableProperty]
    private string _formularTitel = string.Empty;

    /// <summary>
    /// Wahr, solange die Löschabfrage sichtbar ist.
    /// </summary>
    [ObservableProperty]
    private bool _loeschAbfrageSichtbar;

    /// <summary>
    /// Laedt aus der Datenschicht und uebernimmt die Entitaeten.
    /// </summary>
    protected abstract void Laden();

    protected void MeldungSetzen(string text, bool fehler = false)
    {
        // An empty text hides the status line through HatMeldung.
        Meldung = text;
        MeldungIstFehler = fehler;
    }

    /// <summary>
    /// HatAuswahl is computed, so its change has to be raised here. The attribute above only
    /// refreshes the commands.
    /// </summary>
    partial void OnAuswahlChanged(TEintrag? value) => OnPropertyChanged(nameof(HatAuswahl));

    partial void OnMeldungChanged(string value) => OnPropertyChanged(nameof(HatMeldung));

    /// <summary>
    /// The CanExecute checks of New, Edit and Delete read FormularSichtbar, so they are
    /// re-evaluated whenever the form opens or closes.
    /// </summary>
    partial void OnFormularSichtbarChanged(bool value)
    {
        NeuCommand.NotifyCanExecuteChanged();
        BearbeitenCommand.NotifyCanExecuteChanged();
        LoeschenAnfragenCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// This also guards the confirmed delete. Edit and delete therefore run only with a selection
    /// and a closed form, which the null-forgiving reads of Auswahl rely on.
    /// </summary>
    protected bool KannBearbeiten() => !FormularSichtbar && HatAuswahl;

    private bool KannNeu() => !FormularSichtbar;

    [RelayCommand(CanExecute = nameof(KannNeu))]
    private void OnNeu() => Neu();

    [RelayCommand(CanExecute = nameof(KannBearbeiten))]
    private void Bearbeiten()
    {
        // Never null here, because KannBearbeiten requires HatAuswahl.
        var ausgewaehlt = Auswahl!;
        Formular(ausgewaehlt);
        FormularTitel = "Bearbeiten";
        FormularSichtbar = true;
    }

    /// <summary>
    /// KannSpeichern is re-checked only when a subclass notifies SpeichernCommand, e.g. when its
    /// required field changes.
    /// </summary>
    [RelayCommand(CanExecute = nameof(KannSpeichern))]
    private void OnSpeichern() => Speichern();

    [RelayCommand]
    private void Abbrechen()
    {
        // Only hides the form. Field values and Auswahl stay, so after a cancelled new entry
        // nothing is selected.
        FormularSichtbar = false;
    }

    [RelayCommand(CanExecute = nameof(KannBearbeiten))]
    private void LoeschenAnfragen()
    {
        LoeschAbfrageSichtbar = true;
    }

    [RelayCommand(CanExecute = nameof(KannBearbeiten))]
    private void OnLoeschenBestaetigt() => LoeschenBestaetigt();

    [RelayCommand]
    private void LoeschenAbbrechen()
    {
        LoeschAbfrageSichtbar = false;
    }

    /// <summary>
    /// Leert das Formular fuer einen neuen Eintrag.
    /// </summary>
    protected abstract void Neu();

    /// <summary>
    /// Speichert den Formularinhalt.
    /// </summary>
    protected abstract void Speichern();

    /// <summary>
    /// Loescht den ausgewaehlten Eintrag.
    /// </summary>
    protected abstract void LoeschenBestaetigt();

    /// <summary>
    /// Wahr, solange das Formular gespeichert werden kann.
    /// </summary>
    protected virtual bool KannSpeichern() => true;

    /// <summary>
    /// Blendet das Editorformular in den Neu-Modus ein.
    /// </summary>
    protected void FormularNeu()
    {
        // A null Auswahl marks the next save as an insert. Subclasses create a fresh entry in
        // Speichern when it is null.
        Auswahl = default;
        FormularTitel = "Neuer Eintrag";
        FormularSichtbar = true;
    }

    /// <summary>
    /// Laedt die Liste aus der Datenschicht neu und bereinigt die Auswahl.
    /// </summary>
    protected void OberflaecheDatenNeuLaden()
    {
        Laden();

        // Laden fills the list with the entries the data layer returns, so the selection is
        // matched through Gleich. It is kept if an equal entry still exists and cleared if not,
        // e.g. after a delete.
        if (Auswahl is not null && !Eintraege.Any(e => Gleich(e, Auswahl)))
        {
            Auswahl = default;
        }

        // These values derive from Eintraege and raise no change notification of their own.
        OnPropertyChanged(nameof(ListeLeer));
        OnPropertyChanged(nameof(AnzahlEintraege));
        // These commands are refreshed even when Auswahl did not change, because the list contents
        // did.
        BearbeitenCommand.NotifyCanExecuteChanged();
        LoeschenAnfragenCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Identitaet: stabile Id bevorzugt.
    /// </summary>
    protected abstract bool Gleich(TEintrag a, TEintrag b);

    /// <summary>
    /// Formular mit den Werten eines Eintrags fuellen.
    /// </summary>
    protected abstract void Formular(TEintrag eintrag);
}
