using System;
using System.IO;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;

namespace ibe160C {
  /// <summary>
  /// OpenPGP engine (over BouncyCastle): signs, encrypts, decrypts and verifies the data set with
  /// T(); the result is read with i(). Its keys (OpenPgpKey) sit in three lists: P() own secret keys (to
  /// sign and to decrypt with), j() keys to encrypt to, A() keys to check signatures with.
  /// </summary>
  internal sealed class OpenPgpEngine : um {
    private zY events;
    private EngineArrayList keys = new EngineArrayList(), recipientKeys = new EngineArrayList(), signerKeys = new EngineArrayList();
    private byte[] input = um.X, output = um.X, detachedSignature = null;
    private bool armor, oldPackets, detached, autoSelectDsaHash;
    private int logLevel = 1;
    private string compression, cipher, hash;

    public OpenPgpEngine(object owner, object context) : base(context) {
      events = owner as zY;
      NN();
    }

    /// <summary>Resets keys, data and settings to their defaults.</summary>
    public void NN() {
      keys.Clear();
      recipientKeys.Clear();
      signerKeys.Clear();
      input = um.X;
      output = um.X;
      detachedSignature = null;
      armor = oldPackets = detached = false;
      autoSelectDsaHash = true;
      compression = "zip";
      cipher = "aes128";
      hash = "sha256";
    }

    public void DD(int level) { logLevel = level; }
    public EngineArrayList P() { return keys; }
    public EngineArrayList j() { return recipientKeys; }
    public EngineArrayList A() { return signerKeys; }
    public void e(bool value) { armor = value; }
    // Whether old-format packets are allowed; BouncyCastle reads both formats, so it is only kept.
    public void l(bool value) { oldPackets = value; }
    public void o(string value) { compression = value.ToLower(); }
    public void v(string value) { cipher = value.ToLower(); }
    public void Z(string value) { hash = value.ToLower(); }
    public void U(bool value) { detached = value; }
    public void T(byte[] value) { input = (value == null ? um.X : value); }
    public byte[] i() { return output; }

    protected internal override string cs(qz setting) {
      if (setting.w("AutoSelectDSASignatureHashAlgorithm")) {
        if (setting.r()) return "" + autoSelectDsaHash;
        autoSelectDsaHash = setting.x();
      } else if (setting.w("DetachedSignatureData")) {
        if (setting.r()) return detachedSignature == null ? "" : Pb.Dj(Pb.o(8, detachedSignature));
        detachedSignature = Pb.DG(setting.j());
      } else {
        return base.cs(setting);
      }
      return "";
    }

    private void Status(string message) {
      if (events != null) events.kI(message);
      if (events != null && logLevel >= 2) events.Ec(message, 2);
    }

    private static OpenPgpKey First(EngineArrayList list, string message) {
      if (list.j() == 0) throw new EdiEngineException(665, message);
      return (OpenPgpKey)list.T(0);
    }

    /// <summary>Sign (NH): a detached signature of the data, or a signed message.</summary>
    public void NH() {
      Status("Signing data.");
      MemoryStream target = new MemoryStream();
      PgpSignatureGenerator signer = Signer();
      if (detached) {
        signer.Update(input, 0, input.Length);
        signer.Generate().Encode(target);
      } else {
        WriteMessage(target, signer);
      }
      output = Armored(target.ToArray());
    }

    /// <summary>Encrypt (Nd) to every key of j().</summary>
    public void Nd() {
      Status("Encrypting data.");
      Encrypt(null);
    }

    /// <summary>Sign and encrypt (Nm): a signed message, encrypted to every key of j().</summary>
    public void Nm() {
      Status("Signing and encrypting data.");
      Encrypt(Signer());
    }

    private void Encrypt(PgpSignatureGenerator signer) {
      if (recipientKeys.j() == 0) throw new EdiEngineException(665, "No recipient key has been specified.");
      MemoryStream inner = new MemoryStream();
      WriteMessage(inner, signer);
      byte[] body = inner.ToArray();
      PgpEncryptedDataGenerator generator = new PgpEncryptedDataGenerator(CipherTag(), true, new Org.BouncyCastle.Security.SecureRandom());
      foreach (OpenPgpKey key in recipientKeys) generator.AddMethod(key.EncryptionKey());
      MemoryStream target = new MemoryStream();
      using (Stream encrypted = generator.Open(target, body.Length)) encrypted.Write(body, 0, body.Length);
      output = Armored(target.ToArray());
    }

    private PgpSignatureGenerator Signer() {
      OpenPgpKey key = First(keys, "No key to sign with has been specified.");
      PgpSecretKey secret = key.SigningKey();
      PgpSignatureGenerator signer = new PgpSignatureGenerator(secret.PublicKey.Algorithm, HashTag(secret.PublicKey));
      signer.InitSign(PgpSignature.BinaryDocument, key.Open(secret));
      return signer;
    }

    /// <summary>Writes the data as a literal packet, compressed, with one-pass signature and signature when signed.</summary>
    private void WriteMessage(Stream target, PgpSignatureGenerator signer) {
      CompressionAlgorithmTag tag = CompressionTag();
      PgpCompressedDataGenerator compressor = (tag == CompressionAlgorithmTag.Uncompressed ? null : new PgpCompressedDataGenerator(tag));
      Stream output = (compressor == null ? target : compressor.Open(target));
      if (signer != null) signer.GenerateOnePassVersion(false).Encode(output);
      PgpLiteralDataGenerator literal = new PgpLiteralDataGenerator();
      using (Stream data = literal.Open(output, PgpLiteralData.Binary, "", input.Length, DateTime.UtcNow)) data.Write(input, 0, input.Length);
      if (signer != null) {
        signer.Update(input, 0, input.Length);
        signer.Generate().Encode(output);
      }
      if (compressor != null) compressor.Close();
    }

    /// <summary>ASCII armour with CRLF line ends when asked for; else the binary packets.</summary>
    private byte[] Armored(byte[] packets) {
      if (!armor) return packets;
      MemoryStream target = new MemoryStream();
      using (ArmoredOutputStream armored = new ArmoredOutputStream(target)) armored.Write(packets, 0, packets.Length);
      return Pb.DS(Pb.Dj(target.ToArray()).Replace("\r\n", "\n").Replace("\n", "\r\n"));
    }

    /// <summary>Decrypt (y) with a secret key of P()'s keyring; a signed message is verified on the way.</summary>
    public void y() {
      Status("Decrypting data.");
      PgpObjectFactory factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(new MemoryStream(input)));
      PgpEncryptedDataList list = null;
      for (PgpObject item = factory.NextPgpObject(); item != null && list == null; item = (list == null ? factory.NextPgpObject() : null)) list = item as PgpEncryptedDataList;
      if (list == null) throw new EdiEngineException(665, "The data is not PGP encrypted data.");
      OpenPgpKey key = First(keys, "No key to decrypt with has been specified.");
      PgpSecretKeyRingBundle ring = key.SecretRing();
      foreach (PgpEncryptedData item in list.GetEncryptedDataObjects()) {
        PgpPublicKeyEncryptedData data = item as PgpPublicKeyEncryptedData;
        PgpSecretKey secret = (data == null ? null : ring.GetSecretKey(data.KeyId));
        if (secret == null) continue;
        PgpPrivateKey privateKey = key.Open(secret);
        if (events != null) events.Es(OpenPgpKey.UserOf(ring.GetSecretKeyRing(data.KeyId).GetPublicKey()), data.KeyId.ToString("X16"));
        output = ReadMessage(data.GetDataStream(privateKey));
        if (data.IsIntegrityProtected() && !data.Verify()) throw new EdiEngineException(665, "The message failed its integrity check.");
        return;
      }
      throw new EdiEngineException(665, "No secret key found to decrypt the message.");
    }

    private byte[] ReadMessage(Stream packets) {
      PgpObjectFactory factory = new PgpObjectFactory(packets);
      PgpObject item = factory.NextPgpObject();
      if (item is PgpCompressedData) {
        factory = new PgpObjectFactory(((PgpCompressedData)item).GetDataStream());
        item = factory.NextPgpObject();
      }
      PgpOnePassSignature onePass = null;
      string signerUser = "";
      if (item is PgpOnePassSignatureList) {
        onePass = ((PgpOnePassSignatureList)item)[0];
        onePass.InitVerify(SignerKey(onePass.KeyId, out signerUser));
        item = factory.NextPgpObject();
      }
      PgpLiteralData literal = item as PgpLiteralData;
      if (literal == null) throw new EdiEngineException(665, "No literal data found in the message.");
      MemoryStream data = new MemoryStream();
      literal.GetInputStream().CopyTo(data);
      byte[] result = data.ToArray();
      if (onePass != null) {
        onePass.Update(result);
        PgpSignature signature = ((PgpSignatureList)factory.NextPgpObject())[0];
        if (!onePass.Verify(signature)) throw new EdiEngineException(665, "The signature is not valid.");
        Signed(signerUser, signature);
      }
      return result;
    }

    /// <summary>Verify (NG) the detached signature (DetachedSignatureData) of the data.</summary>
    public void NG() {
      Status("Verifying signature.");
      if (detachedSignature == null) throw new EdiEngineException(665, "No detached signature has been specified.");
      PgpObjectFactory factory = new PgpObjectFactory(PgpUtilities.GetDecoderStream(new MemoryStream(detachedSignature)));
      PgpObject item = factory.NextPgpObject();
      if (item is PgpCompressedData) item = new PgpObjectFactory(((PgpCompressedData)item).GetDataStream()).NextPgpObject();
      PgpSignatureList list = item as PgpSignatureList;
      if (list == null) throw new EdiEngineException(665, "The detached signature holds no signature.");
      PgpSignature signature = list[0];
      string signerUser;
      signature.InitVerify(SignerKey(signature.KeyId, out signerUser));
      signature.Update(input);
      if (!signature.Verify()) throw new EdiEngineException(665, "The signature is not valid.");
      Signed(signerUser, signature);
      output = input;
    }

    private void Signed(string signerUser, PgpSignature signature) {
      if (events != null) events.cY(signerUser, signature.KeyId.ToString("X16"), signature.HashAlgorithm.ToString().ToLower());
    }

    private PgpPublicKey SignerKey(long keyId, out string user) {
      foreach (OpenPgpKey key in signerKeys) {
        PgpPublicKeyRingBundle ring = key.PublicRing();
        PgpPublicKey found = ring.GetPublicKey(keyId);
        if (found == null) continue;
        user = OpenPgpKey.UserOf(ring.GetPublicKeyRing(keyId).GetPublicKey());
        return found;
      }
      throw new EdiEngineException(665, "No public key found to verify the signature (key id " + keyId.ToString("X16") + ").");
    }

    private HashAlgorithmTag HashTag(PgpPublicKey key) {
      // DSA keys take the hash their q fits when automatic selection is on (160 bits: SHA-1).
      if (autoSelectDsaHash && key.Algorithm == PublicKeyAlgorithmTag.Dsa) {
        int bits = ((DsaPublicBcpgKey)key.PublicKeyPacket.Key).Q.BitLength;
        return bits <= 160 ? HashAlgorithmTag.Sha1 : (bits <= 224 ? HashAlgorithmTag.Sha224 : HashAlgorithmTag.Sha256);
      }
      switch (hash) {
        case "md5": return HashAlgorithmTag.MD5;
        case "sha1": return HashAlgorithmTag.Sha1;
        case "sha224": return HashAlgorithmTag.Sha224;
        case "sha256": return HashAlgorithmTag.Sha256;
        case "sha384": return HashAlgorithmTag.Sha384;
        case "sha512": return HashAlgorithmTag.Sha512;
        case "ripemd160": return HashAlgorithmTag.RipeMD160;
      }
      throw new EdiEngineException(665, "Unknown signing algorithm: " + hash);
    }

    private SymmetricKeyAlgorithmTag CipherTag() {
      switch (cipher) {
        case "3des": case "tripledes": return SymmetricKeyAlgorithmTag.TripleDes;
        case "cast5": return SymmetricKeyAlgorithmTag.Cast5;
        case "blowfish": return SymmetricKeyAlgorithmTag.Blowfish;
        case "aes128": return SymmetricKeyAlgorithmTag.Aes128;
        case "aes192": return SymmetricKeyAlgorithmTag.Aes192;
        case "aes256": return SymmetricKeyAlgorithmTag.Aes256;
        case "twofish": return SymmetricKeyAlgorithmTag.Twofish;
        case "idea": return SymmetricKeyAlgorithmTag.Idea;
      }
      throw new EdiEngineException(665, "Unknown encrypting algorithm: " + cipher);
    }

    private CompressionAlgorithmTag CompressionTag() {
      switch (compression) {
        case "zip": return CompressionAlgorithmTag.Zip;
        case "zlib": return CompressionAlgorithmTag.ZLib;
        case "bzip2": return CompressionAlgorithmTag.BZip2;
        case "none": case "uncompressed": return CompressionAlgorithmTag.Uncompressed;
      }
      throw new EdiEngineException(665, "Unknown compression method: " + compression);
    }
  }
}
