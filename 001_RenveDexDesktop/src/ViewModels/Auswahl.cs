/*
 * Pairs a value with its label; ToString yields only the label.
 */
namespace RenveDex.Desktop.ViewModels;

public sealed record Auswahl<T>(T Wert, string Text) { public override string ToString() => Text; }
