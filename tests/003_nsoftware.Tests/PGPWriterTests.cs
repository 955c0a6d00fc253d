using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Bcpg.Sig;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Xunit;

// PGPKeyring and PGPWriter engines (Core.KeyringComponent, Core.PgpFileWriter, which the components create): a
// BouncyCastle key imported, a message encrypted and signed with it, opened and verified by BouncyCastle.
public class PGPWriterTests
{
    static PgpKeyPair Pair()
    {
        var gen = new RsaKeyPairGenerator();
        gen.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new SecureRandom(), 1024, 12));
        return new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, gen.GenerateKeyPair(), DateTime.UtcNow.AddMinutes(-1));
    }

    // A signing primary key with an encryption subkey, each marked by its key flags.
    static PgpSecretKeyRing MakeKey(string passphrase)
    {
        var signFlags = new PgpSignatureSubpacketGenerator();
        signFlags.SetKeyFlags(false, KeyFlags.SignData | KeyFlags.CertifyOther);
        var encryptFlags = new PgpSignatureSubpacketGenerator();
        encryptFlags.SetKeyFlags(false, KeyFlags.EncryptComms | KeyFlags.EncryptStorage);
        var ring = new PgpKeyRingGenerator(PgpSignature.PositiveCertification, Pair(), "Alice <alice@example.org>",
            SymmetricKeyAlgorithmTag.Aes256, passphrase.ToCharArray(), true, signFlags.Generate(), null, new SecureRandom());
        ring.AddSubKey(Pair(), encryptFlags.Generate(), null);
        return ring.GenerateSecretKeyRing();
    }

    static Core.KeyringComponent Import(PgpSecretKeyRing key)
    {
        var keyring = new Core.KeyringComponent(null, null);
        keyring.ImportBytes(key.GetEncoded());
        return keyring;
    }

    [Fact]
    public void EncryptsAndSignsForAnImportedKey()
    {
        PgpSecretKeyRing key = MakeKey("s3cret");
        var keyring = Import(key);
        long subkeyId = key.GetPublicKeys().Cast<PgpPublicKey>().Last().KeyId;
        Assert.Equal(key.GetPublicKey().KeyId.ToString("X16"), keyring.GetPublicKeys().GetKeyAt(0).LongKeyId);
        Assert.Equal(subkeyId.ToString("X16"), keyring.GetPublicKeys().GetKeyAt(1).LongKeyId);
        Assert.Equal("Alice <alice@example.org>", keyring.GetPublicKeys().GetKeyAt(1).UserNameProperty);
        keyring.GetPublicKeys().GetKeyAt(0).Passphrase = "s3cret";
        keyring.GetPublicKeys().GetKeyAt(1).Passphrase = "s3cret";

        var writer = new Core.PgpFileWriter(null, null);
        writer.SetEncryptingKeys(keyring.GetPublicKeys());
        writer.SetSigningKeys(keyring.GetPublicKeys());
        writer.SetArmor(true);
        writer.SetCompress(true);
        writer.SetFilename("note.txt");
        writer.SetInputData(Encoding.UTF8.GetBytes("hello from the PGP writer"));
        writer.EncryptAndSign();
        byte[] message = writer.GetOutputBytes();
        Assert.StartsWith("-----BEGIN PGP MESSAGE-----", Encoding.ASCII.GetString(message));

        var factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(new MemoryStream(message)));
        var encrypted = (PgpPublicKeyEncryptedData)((PgpEncryptedDataList)factory.NextPgpObject()).GetEncryptedDataObjects().Cast<object>().Single();
        // Only the subkey is flagged for encryption; only the primary key signs.
        Assert.Equal(subkeyId, encrypted.KeyId);
        var inner = new PgpObjectFactory(encrypted.GetDataStream(key.GetSecretKey(subkeyId).ExtractPrivateKey("s3cret".ToCharArray())));
        var plain = new PgpObjectFactory(((PgpCompressedData)inner.NextPgpObject()).GetDataStream());
        var opsList = (PgpOnePassSignatureList)plain.NextPgpObject();
        Assert.Equal(1, opsList.Count);
        var ops = opsList[0];
        var literal = (PgpLiteralData)plain.NextPgpObject();
        Assert.Equal("note.txt", literal.FileName);
        byte[] content = new MemoryStream().Also(m => literal.GetInputStream().CopyTo(m)).ToArray();
        Assert.Equal("hello from the PGP writer", Encoding.UTF8.GetString(content));
        ops.InitVerify(key.GetPublicKey());
        ops.Update(content);
        Assert.True(ops.Verify(((PgpSignatureList)plain.NextPgpObject())[0]));
        Assert.True(encrypted.Verify());
    }

    [Fact]
    public void KeyringSavesWhatItLoadedAndWriterRefusesAWrongPassphrase()
    {
        PgpSecretKeyRing key = MakeKey("right");
        var keyring = Import(key);
        var reread = new PgpPublicKeyRing(PgpUtilities.GetDecoderStream(new MemoryStream(keyring.ExportBytes(false))));
        Assert.Equal(key.GetPublicKey().GetEncoded(), reread.GetPublicKey().GetEncoded());
        var secret = new PgpSecretKeyRing(PgpUtilities.GetDecoderStream(new MemoryStream(keyring.ExportBytes(true))));
        Assert.NotNull(secret.GetSecretKey().ExtractPrivateKey("right".ToCharArray()));

        keyring.GetPublicKeys().GetKeyAt(0).Passphrase = "wrong";
        var writer = new Core.PgpFileWriter(null, null);
        writer.SetSigningKeys(keyring.GetPublicKeys());
        writer.SetInputData(new byte[] { 1, 2, 3 });
        var error = Assert.ThrowsAny<Exception>(() => writer.Sign(false));
        Assert.Contains("passphrase", error.ToString());

        // The components check the licence before reaching their engines, and it refuses.
        Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.PGPKeyring().ImportBytes(key.GetEncoded()));
        Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.PGPWriter().Encrypt());
    }
}

public class PGPWriterPassphraseTests
{
    [Fact]
    public void EncryptsForAPassphrase()
    {
        var writer = new Core.PgpFileWriter(null, null);
        writer.SetPassphrase("open sesame");
        writer.SetSymmetricKeyAlgorithm("AES256");
        writer.SetInputData(Encoding.UTF8.GetBytes("for passphrase holders"));
        writer.Encrypt();

        var list = (PgpEncryptedDataList)new PgpObjectFactory(writer.GetOutputBytes()).NextPgpObject();
        var encrypted = (PgpPbeEncryptedData)list[0];
        var literal = (PgpLiteralData)new PgpObjectFactory(encrypted.GetDataStream("open sesame".ToCharArray())).NextPgpObject();
        Assert.Equal("for passphrase holders", new StreamReader(literal.GetInputStream()).ReadToEnd());
        Assert.True(encrypted.Verify());
    }
}

static class StreamExtensions
{
    public static T Also<T>(this T value, Action<T> action) { action(value); return value; }
}
