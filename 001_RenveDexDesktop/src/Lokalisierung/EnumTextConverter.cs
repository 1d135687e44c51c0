/*
 * Turns enum values into localized text by looking up the key made of the enum's type name, an
 * underscore and the value's name. Other values pass through unchanged, and converting back
 * throws.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using RenveDex.Core.Ressourcen;

namespace RenveDex.Desktop.Lokalisierung;

/// <summary>
/// Zeigt Enum-Werte als Text per Schluessel-Konvention <c>{TypName}_{Wert}</c>.
/// </summary>
public sealed class EnumTextConverter : IValueConverter
{
    public static readonly EnumTextConverter Instanz = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is Enum e ? Texte.Get(e.GetType().Name + "_" + e) : value;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
