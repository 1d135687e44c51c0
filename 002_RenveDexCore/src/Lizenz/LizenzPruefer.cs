using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace RenveDex.Core.Lizenz;

/// <summary>Daten einer gültigen Lizenz.</summary>
public sealed record LizenzDaten(string Name, string Email, DateOnly Ausgestellt);

/// <summary>
/// Prüft einen Lizenzschlüssel: "Daten.Signatur", beide Base64; die Daten sind JSON mit Name,
/// Email und Ausgestellt, die Signatur ECDSA P-256 mit SHA-256 über die Datenbytes.
/// </summary>
public sealed class LizenzPruefer
{
    private readonly byte[] _oeffentlicherSchluessel;

    public LizenzPruefer(byte[] oeffentlicherSchluessel) => _oeffentlicherSchluessel = oeffentlicherSchluessel;

    /// <summary>Prüfer mit dem Schlüssel aus <see cref="OeffentlicherSchluessel"/>.</summary>
    public static LizenzPruefer Standard() => new(Convert.FromBase64String(OeffentlicherSchluessel.Wert));

    /// <summary>Die Lizenzdaten, wenn die Signatur stimmt; sonst null.</summary>
    public LizenzDaten? Pruefen(string? schluessel)
    {
        var teile = (schluessel ?? "").Trim().Split('.');
        if (teile.Length != 2) return null;
        try
        {
            var daten = Convert.FromBase64String(teile[0]);
            var signatur = Convert.FromBase64String(teile[1]);
            using var ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(_oeffentlicherSchluessel, out _);
            if (!ecdsa.VerifyData(daten, signatur, HashAlgorithmName.SHA256)) return null;
            var lizenz = JsonSerializer.Deserialize<LizenzDaten>(Encoding.UTF8.GetString(daten));
            return lizenz is { Name.Length: > 0 } ? lizenz : null;
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException or JsonException)
        {
            return null;
        }
    }
}
