using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Xunit;

// PGPReader engine (Core.PgpReaderComponent, which the PGPReader component creates, with the component as its event sink):
// its TElPGPReader begins DecryptAndVerify with the unit's refusing licence check; behind it, the reader's own steps
// (processing units pumped by Synchronize, the finish event, the signatures checked against the hashing pool) read
// messages made by the PGPWriter engine and by BouncyCastle.
public class PGPReaderTests
{
    class Sink : Core.IDecryptionEvents2
    {
        public string KeyPassphrase, KeyIDs, Signers, File;
        public int KeyPrompts;
        public void FireError(int ErrorCode, string Description) { }
        public void FireEncryptionInfo(string KeyIDs, int EncryptedProtection, bool PassphraseUsed) { this.KeyIDs = KeyIDs; }
        public void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip) { File = Filename; }
        public void FireFileExtractionFinish(string Filename, string Timestamp) { }
        public void FirePassphraseNeeded(string[] Passphrase, bool[] Skip) { }
        public void FireSigned(string KeyIDs, int SignatureType) { Signers = KeyIDs; }
        public void FireMultipleFilesFound(string TarFilename, bool[] Proceed) { }
        public void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip) { KeyPrompts++; Passphrase[0] = KeyPassphrase; }
        public void FireProgress(long Current, long Total, bool[] Cancel) { }
    }

    internal static PgpSecretKeyRing MakeKey(string passphrase)
    {
        var gen = new RsaKeyPairGenerator();
        gen.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new SecureRandom(), 1024, 12));
        var pair = new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, gen.GenerateKeyPair(), DateTime.UtcNow.AddMinutes(-1));
        return new PgpKeyRingGenerator(PgpSignature.PositiveCertification, pair, "Bob <bob@example.org>", SymmetricKeyAlgorithmTag.Aes256,
            passphrase.ToCharArray(), true, null, null, new SecureRandom()).GenerateSecretKeyRing();
    }

    static Core.PgpKeyCollection Keys(PgpSecretKeyRing key)
    {
        var keyring = new Core.KeyringComponent(null, null);
        keyring.ImportBytes(key.GetEncoded());
        return keyring.GetPublicKeys();
    }

    // DecryptAndVerify after its licence check: the reader's steps, driven as it drives them.
    static void Read(Core.PgpReaderComponent engine, byte[] message)
    {
        engine.PrepareReader();
        Pgp.TElPGPReader r = engine.FPGPReader;
        r.FSourceStream = new MemoryStream(message);
        r.FBytesLeft = message.Length;
        r.FProcessingUnits.Add(r.CreateProcessingUnit());
        do
            r.Synchronize();
        while (!((SBPGPStreams.TElPGPProcessingUnit)r.FProcessingUnits[r.FProcessingUnits.Count - 1]).Finished);
        r.FOnFileExtractionFinish(r, r.FLastExtractedFilename, r.FLastExtractedTimestamp);
        var sigs = new List<SBPGPKeys.TElPGPSignature>();
        var vals = new List<SBPGPStreams.TSBPGPSignatureValidity>();
        for (int i = 0; i < r.FSignatures.Count; i++)
        {
            var sig = (SBPGPKeys.TElPGPSignature)r.FSignatures[i];
            sigs.Add(sig);
            var pool = sig.IsTextSignature ? r.FTextHashingPool : r.FHashingPool;
            vals.Add(r.VerifySignature(sig, pool[pool.GetContextByAlgorithm(sig.HashAlgorithm, sig.Salt)]));
        }
        if (sigs.Count > 0)
        {
            r.FOnSigned(r, sigs.ConvertAll(s => s.SignerKeyID()).ToArray(), SBPGPUtils.TSBPGPSignatureType.stNormal);
            r.FOnSignatures(r, sigs.ToArray(), vals.ToArray());
        }
    }

    [Fact]
    public void ReadsWhatTheWriterEngineEncryptedAndSigned()
    {
        PgpSecretKeyRing key = MakeKey("s3cret");
        string keyId = key.GetPublicKey().KeyId.ToString("X16");
        var writerKeys = Keys(key);
        writerKeys.GetKeyAt(0).Passphrase = "s3cret";
        var writer = new Core.PgpFileWriter(null, null);
        writer.SetEncryptingKeys(writerKeys);
        writer.SetSigningKeys(writerKeys);
        writer.SetArmor(true);
        writer.SetCompress(true);
        writer.SetFilename("note.txt");
        writer.SetInputData(Encoding.UTF8.GetBytes("read me back"));
        writer.EncryptAndSign();

        var sink = new Sink { KeyPassphrase = "s3cret" };
        var engine = new Core.PgpReaderComponent(sink, new object());
        engine.SetDecryptingKeys(Keys(key));
        engine.SetVerifyingKeys(Keys(key));
        engine.SetInputBytes(writer.GetOutputBytes());
        Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.DecryptAndVerify());

        Read(engine, writer.GetOutputBytes());
        Assert.Equal("read me back", Encoding.UTF8.GetString(engine.GetOutputBytes()));
        Assert.Equal("note.txt", sink.File);
        Assert.Equal(1, sink.KeyPrompts);
        Assert.Equal(keyId, sink.KeyIDs);
        Assert.Equal(keyId, sink.Signers);
        Assert.True(engine.IsProtected && engine.IsCompressed);
        Assert.Single(engine.SignatureResults);
        Assert.Equal(0, engine.SignatureResults[0].Validity);
        Assert.Equal(keyId, engine.SignatureResults[0].GetSignerKeyId());
    }

    [Fact]
    public void ChecksAClearTextSignatureOfTheWriterEngine()
    {
        PgpSecretKeyRing key = MakeKey("c");
        var keys = Keys(key);
        keys.GetKeyAt(0).Passphrase = "c";
        var writer = new Core.PgpFileWriter(null, null);
        writer.SetSigningKeys(keys);
        writer.SetInputData(Encoding.UTF8.GetBytes("- dashed line\nsecond line  \n"));
        writer.ClearTextSign();
        string signed = Encoding.UTF8.GetString(writer.GetOutputBytes());

        foreach (var (text, validity) in new[] { (signed, 0), (signed.Replace("second", "Second"), 2) })
        {
            var sink = new Sink();
            var engine = new Core.PgpReaderComponent(sink, new object());
            engine.SetVerifyingKeys(Keys(key));
            Read(engine, Encoding.UTF8.GetBytes(text));
            Assert.StartsWith("- dashed line\r\n", Encoding.UTF8.GetString(engine.GetOutputBytes()));
            Assert.Equal(key.GetPublicKey().KeyId.ToString("X16"), sink.Signers);
            Assert.Equal(validity, engine.SignatureResults[0].Validity);
        }
    }

    [Fact]
    public void ReadsABouncyCastlePassphraseMessageAndRefusesAWrongPassphrase()
    {
        PgpSecretKeyRing key = MakeKey("k");
        byte[] data = new byte[5000];
        new Random(7).NextBytes(data);
        var message = new MemoryStream();
        var enc = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes128, true, new SecureRandom());
        enc.AddMethod("open sesame".ToCharArray(), HashAlgorithmTag.Sha256);
        using (Stream encOut = enc.Open(message, new byte[1024]))
        using (Stream zipOut = new PgpCompressedDataGenerator(CompressionAlgorithmTag.Zip).Open(encOut))
        {
            var signer = new PgpSignatureGenerator(PublicKeyAlgorithmTag.RsaGeneral, HashAlgorithmTag.Sha256);
            signer.InitSign(PgpSignature.BinaryDocument, key.GetSecretKey().ExtractPrivateKey("k".ToCharArray()));
            signer.GenerateOnePassVersion(false).Encode(zipOut);
            using (Stream litOut = new PgpLiteralDataGenerator().Open(zipOut, PgpLiteralData.Binary, "bc.bin", DateTime.UtcNow, new byte[512]))
                litOut.Write(data, 0, data.Length);
            signer.Update(data);
            signer.Generate().Encode(zipOut);
        }

        var engine = new Core.PgpReaderComponent(new Sink(), new object());
        engine.SetVerifyingKeys(Keys(key));
        engine.SetPassphrase("open sesame");
        Read(engine, message.ToArray());
        Assert.Equal(data, engine.GetOutputBytes());
        Assert.Equal(0, engine.SignatureResults[0].Validity);

        var sink = new Sink();
        engine = new Core.PgpReaderComponent(sink, new object());
        engine.SetPassphrase("wrong");
        Assert.Throws<SBPGPExceptions.EElPGPReaderException>(() => Read(engine, message.ToArray()));
        Assert.Null(sink.File);
        Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.PGPReader().DecryptAndVerify());
    }
}
