using System;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Xunit;

// PGPKeyManager engine (Core.KeyManager, which the PGPKeyManager component creates; the component checks the licence,
// which refuses): a BouncyCastle key imported, its self-certification checked, a new user certified and the passphrase
// changed; BouncyCastle verifies the new certification and opens the key with the new passphrase.
public class PGPKeyManagerTests
{
    class Sink : Core.IKeyPassphraseEvents
    {
        public int Prompts;
        public void FireError(int ErrorCode, string Description) { }
        public void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip) { Prompts++; Passphrase[0] = "old"; }
        public void FireNotification(string EventID, string EventParam) { }
    }

    [Fact]
    public void CertifiesAUserAndChangesThePassphrase()
    {
        PgpSecretKeyRing key = PGPReaderTests.MakeKey("old");
        var sink = new Sink();
        var engine = new Core.KeyManager(sink, new object());
        engine.ImportBytes(key.GetEncoded());
        engine.SetSigningKey(engine.GetKey());
        Assert.True(engine.Verify(0));
        engine.CreateUser("Carol <carol@example.org>");
        engine.SignUser(1, "", "SHA256", false, 3);
        Assert.Equal(1, sink.Prompts);
        Assert.True(engine.Verify(engine.GetSignatures().Count - 1));
        Assert.False(engine.CheckPassphrase("wrong"));
        Assert.ThrowsAny<Exception>(() => engine.ChangePassphrase2("wrong", "new"));
        engine.ChangePassphrase2("old", "new");

        var ring = new PgpSecretKeyRing(engine.ExportBytes(true));
        Assert.NotNull(ring.GetSecretKey().ExtractPrivateKey("new".ToCharArray()));
        PgpPublicKey pub = ring.GetPublicKey();
        PgpSignature cert = pub.GetSignaturesForId("Carol <carol@example.org>").Cast<PgpSignature>().Single();
        cert.InitVerify(pub);
        Assert.True(cert.VerifyCertification("Carol <carol@example.org>", pub));
        Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.PGPKeyManager().ImportBytes(key.GetEncoded()));
    }

    [Fact]
    public void GeneratesAnEcdsaKeyWithAnRsaSubkey()
    {
        var engine = new Core.KeyManager(null, new object());
        engine.GeneratePair(4, "Eve <eve@example.org>", 0, "", "pw");
        var ring = new PgpSecretKeyRing(engine.ExportBytes(true));
        var keys = ring.GetSecretKeys().Cast<PgpSecretKey>().ToArray();
        Assert.Equal(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.ECDsa, keys[0].PublicKey.Algorithm);
        Assert.Equal(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaEncrypt, keys[1].PublicKey.Algorithm);
        Assert.All(keys, k => Assert.NotNull(k.ExtractPrivateKey("pw".ToCharArray())));
        PgpSignature cert = keys[0].PublicKey.GetSignaturesForId("Eve <eve@example.org>").Cast<PgpSignature>().Single();
        cert.InitVerify(keys[0].PublicKey);
        Assert.True(cert.VerifyCertification("Eve <eve@example.org>", keys[0].PublicKey));
        // The keyring writes subkey bindings with the public keys (secret ones only when asked to).
        var pub = new PgpPublicKeyRing(engine.ExportBytes(false)).GetPublicKeys().Cast<PgpPublicKey>().ToArray();
        PgpSignature binding = pub[1].GetSignatures().Cast<PgpSignature>().Single();
        binding.InitVerify(pub[0]);
        Assert.True(binding.VerifyCertification(pub[0], pub[1]));
    }
}
