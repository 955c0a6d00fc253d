using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using SBPGPEntities;
using SBPGPExceptions;
using Xunit;

// The PGP packet layer (SBPGPEntities) on messages BouncyCastle encrypts: the session-key packets read and the
// session key decrypted (TElPGPS2K, OpenPGP CFB), which then opens the message.
public class PgpEntityTests
{
    static byte[] Encrypt(byte[] content, Action<PgpEncryptedDataGenerator> addMethod)
    {
        var gen = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, new SecureRandom());
        addMethod(gen);
        var outer = new MemoryStream();
        using (var enc = gen.Open(outer, new byte[4096]))
        using (var lit = new PgpLiteralDataGenerator().Open(enc, PgpLiteralData.Binary, "a.txt", content.Length, DateTime.UtcNow))
            lit.Write(content, 0, content.Length);
        return outer.ToArray();
    }

    [Fact]
    public void PassphraseMessageOpensWithItsSessionKey()
    {
        // Two passphrases: the session key is random and each SKESK carries it encrypted (OpenPGP CFB) under its S2K key.
        byte[] message = Encrypt(Encoding.UTF8.GetBytes("hello pgp"), g =>
        {
            g.AddMethod("s3cret".ToCharArray(), HashAlgorithmTag.Sha256);
            g.AddMethod("other".ToCharArray(), HashAlgorithmTag.Sha256);
        });
        var input = new MemoryStream(message);
        var skesk = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
        skesk.LoadFromStream(input);
        Assert.Equal(9, skesk.SymmetricAlgorithm);
        Assert.Equal(3, skesk.S2K.S2KType);
        Assert.Equal(8, skesk.S2K.HashAlgorithm);
        byte[] key = skesk.DecryptSessionKey("s3cret", out int alg);
        Assert.Equal(9, alg);
        Assert.Equal(32, key.Length);
        new TElPGPSymmetricKeyEncryptedSessionKeyEntity().LoadFromStream(input); // the second passphrase's packet

        // The rest is the integrity-protected data packet: OpenPGP CFB under the key, prefix check bytes, literal packet.
        var seipd = new DataPacket();
        seipd.LoadFromStream(input);
        Assert.Equal(1, seipd.FBuffer[0]);
        byte[] body = seipd.FBuffer.Skip(1).ToArray();
        SBSymmetricCrypto.TElSymmetricCrypto cfb = null;
        SBPGPUtils.__Global.SymmetricInitialize(alg, ref cfb, key, new byte[16]);
        byte[] plain = new byte[body.Length];
        int size = plain.Length;
        cfb.Decrypt(body, 0, body.Length, ref plain, 0, ref size);
        Assert.Equal(plain[14], plain[16]);
        var literal = (PgpLiteralData)new PgpObjectFactory(plain.Skip(18).ToArray()).NextPgpObject();
        Assert.Equal("hello pgp", Encoding.UTF8.GetString(Streams(literal.GetInputStream())));

        byte[] wrong = skesk.DecryptSessionKey("wrong", out alg);
        Assert.NotEqual(key, wrong);
    }

    static PgpKeyPair RsaKey()
    {
        var kpg = new RsaKeyPairGenerator();
        kpg.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new SecureRandom(), 1024, 25));
        return new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, kpg.GenerateKeyPair(), DateTime.UtcNow);
    }

    [Fact]
    public void KeyPacketsReadAndWriteBack()
    {
        var key = RsaKey();
        var secret = new PgpSecretKey(PgpSignature.DefaultCertification, key, "a@example.org", SymmetricKeyAlgorithmTag.Aes256,
            "pw".ToCharArray(), true, null, null, new SecureRandom());
        byte[] encoded = secret.GetEncoded();
        var entity = new TElPGPSecretKeyEntity();
        entity.LoadFromStream(new MemoryStream(encoded));
        Assert.Equal(4, entity.Version);
        Assert.Equal(1, entity.PublicKeyAlgorithm);
        Assert.Equal(key.PublicKey.CreationTime, entity.Timestamp);
        var n = ((RsaKeyParameters)key.PublicKey.GetKey()).Modulus;
        Assert.Equal(n, new BigInteger(1, entity[0].Skip(2).ToArray()));
        Assert.Equal(254, entity.S2KUsage);
        Assert.Equal(9, entity.SymmetricAlgorithm);
        Assert.Equal(3, entity.S2K.S2KType);
        Assert.Equal(16, entity.IV.Length);
        var saved = new MemoryStream();
        entity.Save(saved, null);
        Assert.Equal(encoded.Take((int)saved.Length), saved.ToArray());

        var pub = new TElPGPPublicKeyEntity();
        pub.AssignFromSecret(entity);
        pub.OldPacket = true;
        saved = new MemoryStream();
        pub.Save(saved, null);
        Assert.Equal(secret.PublicKey.GetEncoded().Take((int)saved.Length), saved.ToArray());
    }

    [Fact]
    public void PublicKeySessionPacketNamesTheRecipient()
    {
        var key = RsaKey();
        byte[] message = Encrypt(new byte[] { 1, 2, 3 }, g => g.AddMethod(key.PublicKey));
        var pkesk = new TElPGPPublicKeyEncryptedSessionKeyEntity();
        pkesk.LoadFromStream(new MemoryStream(message));
        Assert.Equal(3, pkesk.Version);
        Assert.Equal(1, pkesk.PublicKeyAlgorithm);
        Assert.Equal(key.KeyId, BitConverter.ToInt64(Enumerable.Reverse(pkesk.KeyID).ToArray(), 0));
        var saved = new MemoryStream();
        pkesk.Save(saved, null);
        Assert.Equal(message.Take((int)saved.Length), saved.ToArray());
    }

    [Fact]
    public void OnePassSignaturePacketReadAndWritten()
    {
        var key = RsaKey();
        var gen = new PgpSignatureGenerator(PublicKeyAlgorithmTag.RsaGeneral, HashAlgorithmTag.Sha256);
        gen.InitSign(PgpSignature.BinaryDocument, key.PrivateKey);
        var entity = new TElPGPOnePassSignatureEntity();
        entity.LoadFromStream(new MemoryStream(gen.GenerateOnePassVersion(false).GetEncoded()));
        Assert.Equal(3, entity.Version);
        Assert.Equal(0, entity.SignatureClass);
        Assert.Equal(8, entity.HashAlgorithm);
        Assert.Equal(key.KeyId, BitConverter.ToInt64(Enumerable.Reverse(entity.KeyID).ToArray(), 0));
        entity.Nested = 0; // another one-pass signature follows
        var saved = new MemoryStream();
        entity.Save(saved, null);
        Assert.Equal(gen.GenerateOnePassVersion(true).GetEncoded(), saved.ToArray());
    }

    [Fact]
    public void CorruptedSessionPacketIsRejected()
    {
        byte[] message = Encrypt(new byte[] { 1 }, g => g.AddMethod("pw".ToCharArray(), HashAlgorithmTag.Sha1));
        message[2] = 7; // the SKESK version byte (old-format header: tag, one length byte)
        var skesk = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
        Assert.Throws<EElPGPInvalidPacketException>(() => skesk.LoadFromStream(new MemoryStream(message)));
        Assert.Throws<EElPGPInvalidPacketTypeException>(() => new TElPGPPublicKeyEncryptedSessionKeyEntity().LoadFromStream(new MemoryStream(Encrypt(new byte[] { 1 }, g => g.AddMethod("pw".ToCharArray(), HashAlgorithmTag.Sha1)))));
    }

    class DataPacket : TElPGPEntity { public DataPacket() { FPacketType = 18; } }

    static byte[] Streams(Stream s) { var m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }
}
