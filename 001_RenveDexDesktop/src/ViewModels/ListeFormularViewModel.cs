using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RenveDex.Core.Dienste;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.ViewModels;

/// <summary>
/// Gemeinsame Grundlage für Stammdaten-Tabs, die eine Liste und ein daneben
/// erscheinendes Bearbeitungsformular besitzen (Barrierefreiheit §8.3.4: die
/// Liste bleibt immer sichtbar, das Formular steht als Nachbar daneben, nicht
/// als modaler Dialog).
/// </summary>
public abstract partial class ListeFormularViewModel<T> : ViewModelBase where T : class
{
    /// <summary>
    /// Formularkopf je Modus — wird in <see cref="Neu"/> bzw.
    /// <see cref="Bearbeiten"/> gesetzt.
    /// </summary>
    [ObservableProperty] private string _formularTitel = "";

    /// <summary>Ausgewählter Listeneintrag (bindet an die Listenspalte).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HatAuswahl))]
    private T? _auswahl;

    /// <summary>Bearbeitungsformular darunter sichtbar.</summary>
    [ObservableProperty] private bool _formularSichtbar;

    /// <summary>Lösch-Rückfrage darunter sichtbar.</summary>
    [ObservableProperty] private bool _loeschAbfrageSichtbar;

    /// <summary>Status- oder Fehlermeldung.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HatMeldung))]
    private string? _meldung;

    [ObservableProperty] private bool _meldungIstFehler;

    /// <summary>
    /// Warnungs-Rückfrage unter dem Formular sichtbar — Barrierefreiheit §8.3.8:
    /// eine bloße Warnung verlangt eine kurze Bestätigung statt stiller Sicherung.
    /// </summary>
    [ObservableProperty] private bool _warnungOffen;

    /// <summary>Textschlüssel für den Formularkopf beim Neuanlegen.</summary>
    protected abstract string TitelNeuSchluessel { get; }

    /// <summary>Textschlüssel für den Formularkopf beim Bearbeiten.</summary>
    protected abstract string TitelBearbeitenSchluessel { get; }

    protected abstract System.Collections.Generic.IEnumerable<T> LadeListe();

    protected abstract int IdVon(T eintrag);

    protected abstract void FormularLeeren();

    protected abstract void FormularFuellen(T eintrag);

    protected abstract Ergebnis SpeichernIntern(int id);

    protected abstract Ergebnis LoeschenIntern(int id);

    /// <summary>Ein Listeneintrag ist ausgewählt.</summary>
    public bool HatAuswahl => Auswahl != null;

    public bool ListeLeer => Eintraege.Count == 0;

    /// <summary>Während „Trotzdem speichern“ gesetzt: Warnungen sind bestätigt.</summary>
    protected bool WarnungenBestaetigt { get; private set; }

    /// <summary>Meldungstext vorhanden?</summary>
    public bool HatMeldung => !string.IsNullOrEmpty(Meldung);

    /// <summary>Id des bearbeiteten Eintrags; 0 beim Neuanlegen.</summary>
    protected int BearbeiteteId { get; private set; }

    /// <summary>Wird nach erfolgreichem Speichern oder Löschen aufgerufen.</summary>
    public System.Action? NachAenderung { get; set; }

    /// <summary>Liste neu aus der Datenbank laden.</summary>
    public void Aktualisieren(int? auswaehlenId = null)
    {
        // An explicit id takes precedence over the current selection. The id is read before the
        // list is rebuilt; if it is missing from the new list, Auswahl becomes null.
        int? merken = auswaehlenId ?? (Auswahl is null ? (int?)null : IdVon(Auswahl));
        Eintraege.Clear();
        foreach (var eintrag in LadeListe()) Eintraege.Add(eintrag);
        Auswahl = merken is { } m
            ? System.Linq.Enumerable.FirstOrDefault(Eintraege, e => IdVon(e) == m)
            : null;
        // ListeLeer is computed from the collection and gets no change notification of its own, so
        // it is raised by hand after each reload.
        OnPropertyChanged(nameof(ListeLeer));
        NachAktualisieren();
    }

    /// <summary>Für den DataGrid-Datenkontext.</summary>
    public ObservableCollection<T> Eintraege { get; } = [];

    /// <summary>
    /// Nach dem Neuladen — ein Verfeinern, das in der Basisfunktion nichts tut.
    /// </summary>
    protected virtual void NachAktualisieren() {}

    protected void ZeigeMeldung(string text, bool fehler)
    {
        Meldung = text;
        MeldungIstFehler = fehler;
        WarnungOffen = false;
    }

    protected void ZeigeFehler(Ergebnis e)
    {
        var text = string.Join(System.Environment.NewLine, e.Meldungen);
        // Only warnings get the introductory hint line in front of the messages.
        if (e.NurWarnungen)
            text = Texte.Get("Warnung_Hinweis") + System.Environment.NewLine + text;
        ZeigeMeldung(text, true);
        // This must come after ZeigeMeldung, which clears WarnungOffen. Only a result that holds
        // nothing but warnings opens the "save anyway" prompt; real errors leave it closed.
        WarnungOffen = e.NurWarnungen;
    }

    [RelayCommand]
    private void Neu()
    {
        // An id of 0 tells SpeichernIntern to create a new entry.
        BearbeiteteId = 0;
        FormularLeeren();
        FormularTitel = Texte.Get(TitelNeuSchluessel);
        LoeschAbfrageSichtbar = false;
        Meldung = null;
        WarnungOffen = false;
        FormularSichtbar = true;
    }

    [RelayCommand]
    private void Bearbeiten()
    {
        if (Auswahl is null) return;
        BearbeiteteId = IdVon(Auswahl);
        FormularFuellen(Auswahl);
        FormularTitel = Texte.Get(TitelBearbeitenSchluessel);
        LoeschAbfrageSichtbar = false;
        Meldung = null;
        WarnungOffen = false;
        FormularSichtbar = true;
    }

    [RelayCommand]
    private void Speichern()
    {
        var ergebnis = SpeichernIntern(BearbeiteteId);
        if (!ergebnis.Ok)
        {
            ZeigeFehler(ergebnis);
            return;
        }
        FormularSichtbar = false;
        // ergebnis.Id selects the saved entry again, including the new id of a freshly created
        // one. The success message follows the reload so that it is what remains shown.
        Aktualisieren(ergebnis.Id);
        ZeigeMeldung(Texte.Get("Meldung_Gespeichert"), false);
        NachAenderung?.Invoke();
    }

    [RelayCommand]
    private void TrotzdemSpeichern()
    {
        // This flag is true only while this one save runs. The finally block clears it even if
        // SpeichernIntern throws, so a later normal save still stops at warnings.
        WarnungenBestaetigt = true;
        try
        {
            Speichern();
        }
        finally
        {
            WarnungenBestaetigt = false;
        }
    }

    [RelayCommand]
    private void Abbrechen()
    {
        FormularSichtbar = false;
        Meldung = null;
        WarnungOffen = false;
    }

    [RelayCommand]
    private void LoeschenAnfragen()
    {
        if (Auswahl is not null) LoeschAbfrageSichtbar = true;
    }

    [RelayCommand]
    private void LoeschenAbbrechen()
    {
        LoeschAbfrageSichtbar = false;
    }

    [RelayCommand]
    private void LoeschenBestaetigt()
    {
        // The prompt closes even when the selection has vanished in the meantime.
        LoeschAbfrageSichtbar = false;
        if (Auswahl is null) return;
        var ergebnis = LoeschenIntern(IdVon(Auswahl));
        if (!ergebnis.Ok)
        {
            ZeigeFehler(ergebnis);
            return;
        }
        FormularSichtbar = false;
        // No id is passed, so the deleted entry's id is looked up, not found, and the selection
        // ends up empty.
        Aktualisieren();
        ZeigeMeldung(Texte.Get("Meldung_Geloescht"), false);
        NachAenderung?.Invoke();
    }
}
