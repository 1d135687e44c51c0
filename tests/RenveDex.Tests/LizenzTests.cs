/*
 * Tests the licence service with ECDSA P-256 keys. A key has the form base64 of the JSON, a dot,
 * then base64 of the SHA-256 signature over those JSON bytes. Forged keys are refused and nothing
 * is stored; a key written straight into the settings is rejected again when read. A key signed by
 * a pair made in the test, and checked against that pair's public key, is accepted after trimming.
 * It reads back as licence data and can then be removed.
 */
using System.Security.Cryptography;
using System.Text;
using RenveDex.Core.Lizenz;

namespace RenveDex.Tests;

// No key valid for the real public key is made here; the positive case uses a key pair of its own.
public class LizenzTests
{
    const string Daten = """{"Name":"Erika Muster","Email":"erika@example.org","Ausgestellt":"2024-05-01"}""";

    /// <summary>
    /// Builds a key in the format above from the JSON and a signing key.
    /// </summary>
    static string Signiert(ECDsa schluessel, string json)
    {
        var daten = Encoding.UTF8.GetBytes(json);
        return Convert.ToBase64String(daten) + "." + Convert.ToBase64String(schluessel.SignData(daten, HashAlgorithmName.SHA256));
    }

    /// <summary>
    /// Cases: empty text, text that is not base64, genuine data without a valid signature, and a
    /// correct signature by a foreign key.
    /// </summary>
    public static TheoryData<string> Gefaelscht()
    {
        using var fremd = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        return new()
        {
            "",
            "kein.Schluessel",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(Daten)) + ".AAAA",
            Signiert(fremd, Daten), // well formed, but signed with another key
        };
    }

    /// <summary>
    /// DisableDiscoveryEnumeration makes the cases build when the theory runs instead of at
    /// discovery, so the foreign key is made each run.
    /// </summary>
    [Theory]
    [MemberData(nameof(Gefaelscht), DisableDiscoveryEnumeration = true)]
    public void Gefaelschter_Schluessel_wird_abgelehnt(string schluessel)
    {
        using var t = new TestDb();
        var dienst = new LizenzDienst(t.Kontext, LizenzPruefer.Standard());
        Fehler("Fehler_Lizenz_Ungueltig", dienst.Aktivieren(schluessel));
        // A refused key leaves no settings row.
        Assert.Null(t.Lesen(db => db.Einstellungen.Find(LizenzDienst.KeyLizenz)));
        Assert.False(dienst.IstLizenziert());
        // a key put straight into the settings is checked again when read
        t.Lesen(db => { db.Add(new Einstellung { Schluessel = LizenzDienst.KeyLizenz, Wert = schluessel }); return db.SaveChanges(); });
        Assert.False(dienst.IstLizenziert());
    }

    [Fact]
    public void Mit_Testschluessel_signiert_wird_gespeichert_und_entfernt()
    {
        using var t = new TestDb();
        using var paar = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        // The checker is built from the test pair's public key in SubjectPublicKeyInfo form
        // instead of the program's own key.
        var dienst = new LizenzDienst(t.Kontext, new LizenzPruefer(paar.ExportSubjectPublicKeyInfo()));

        // Spaces around the key are trimmed before it is checked.
        Assert.True(dienst.Aktivieren(" " + Signiert(paar, Daten) + " ").Ok);
        Assert.Equal(new LizenzDaten("Erika Muster", "erika@example.org", new DateOnly(2024, 5, 1)), dienst.Aktuell());
        dienst.Entfernen();
        Assert.False(dienst.IstLizenziert());
        Assert.Null(t.Lesen(db => db.Einstellungen.Find(LizenzDienst.KeyLizenz)));
    }
}
