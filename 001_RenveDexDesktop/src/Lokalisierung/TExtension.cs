/*
 * Lets XAML write {T Key} to insert the localized text for that key, which is fetched once when
 * the markup is evaluated.
 */
using System;
using Avalonia.Markup.Xaml;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.Lokalisierung;

/// <summary>
/// XAML-Markup-Erweiterung: {T Schluessel}.
/// </summary>
public sealed class TExtension : MarkupExtension
{
    public TExtension(string schluessel) => Schluessel = schluessel;

    public string Schluessel { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => Texte.Get(Schluessel);
}
