/*
 * Exposes one fixed public key as a constant string built from two joined literals.
 */
namespace RenveDex.Core.Lizenz;

public static class OeffentlicherSchluessel
{
    // Komplettes X.509 SubjectPublicKeyInfo im DER-Format, Base64-kodiert.
    public const string Wert =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEVjH/X/87rcoOjMZSqIgMCA6VESNf" +
        "QR6b10mnFMpNpsKc0Z0EuMHYrMAtccsC/J811JP+LO3HSs0PXC0EIEYeWA==";
}
