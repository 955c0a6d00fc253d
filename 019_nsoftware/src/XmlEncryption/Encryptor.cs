/*
 * Encrypts a byte or text stream with AES, AES-GCM, DES or 3DES and hands the result on as encoded
 * text. Initialize must run first: it stores the algorithm, makes a random-length IV, builds the
 * one matching cipher object and loads pending with the IV. Each EncryptText/EncryptBytes call
 * then feeds a chunk through EncryptChunk, which converts only whole three-byte groups. Finish
 * sends the last, final chunk so the cipher can flush and the remainder is encoded. Text goes to
 * the writer when one was given, otherwise it collects in outputText.
 */
using System;
using System.Threading.Tasks;


namespace XmlEncryption {
  internal sealed class Encryptor : CipherAlgorithmBase {
    private NamespaceScopeWriter writer;
    private Digest3Provider desCipher;
    private AesTransform aesCipher;
    private SessionRequest tripleDesCipher;
    /// <summary>
    /// Holds cipher bytes between calls; besides the new ciphertext, chunks only take a multiple of
    /// three of its count, until the final call.
    /// </summary>
    private ByteBuffer2 pending = new ByteBuffer2();
    private ByteBuffer3 resultLog = new ByteBuffer3();
    /// <summary>
    /// Gathers the encoded text when Initialize received a null writer.
    /// </summary>
    private ByteBuffer3 outputText = new ByteBuffer3();

    /*
     * Methods
     */
    public Encryptor() :
      base(null, new object()) {
    }
    public void Initialize(NamespaceScopeWriter writer, ByteBuffer2 key, string algorithm) {
      ByteBuffer3 iv = new ByteBuffer3();
      this.writer = writer;
      // The algorithm is stored before CreateIv and the IsAes checks below, since those branch on
      // it.
      base.Algorithm.v(algorithm);
      CreateIv(algorithm, iv);
      outputText.xF();
      resultLog.xF();
      if (writer != null) {
        l(((SignatureUtilities)writer).k());
      }
      r("Starting to encrypt data.");
      r(Be("Algorithm: {0}.", algorithm));
      if (IsAes()) {
        aesCipher = new AesTransform(null, new object());
        // Key size defaults to 128 bits and is replaced by 192 or 256 according to the stored
        // algorithm; the two checks are independent, so the later match wins.
        int keySize = 128;
        if (Z(base.Algorithm.xw(), "AES192")) {
          keySize = 192;
        }
        if (Z(base.Algorithm.xw(), "AES256")) {
          keySize = 256;
        }
        aesCipher.SetKeySize(keySize);
        aesCipher.SetKeyData(key.m());
        aesCipher.SetKeyBuffer(iv.xg());
        // GCM runs on the AES object with a 128-bit authentication tag added to the output.
        if (IsAesGcm()) {
          aesCipher.SetIncludeAuthTag(true);
          aesCipher.SetAuthTagLength(128);
          aesCipher.SetCipherMode(6);
        }
      } else if (SignatureUtilities.j(base.Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        desCipher = new Digest3Provider(null, new object());
        desCipher.SetKeyData(key.m());
        desCipher.SetKeyBuffer(iv.xg());
      } else {
        if (!Argon2Engine.nx()) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        tripleDesCipher = new SessionRequest(null, new object());
        tripleDesCipher.SetKeyData(key.m());
        tripleDesCipher.SetKeyBuffer(iv.xg());
      }
      // Runs last, after the cipher was given the same IV bytes, passing pending the IV and its
      // count.
      pending.Y(iv.xg(), iv.xu());
    }
    public async Task EncryptTextAsync(string text) {
      await EncryptChunkAsync(StringUtils.nJ(text), false).ConfigureAwait(false);
    }
    public void EncryptText(string text) {
      EncryptChunk(StringUtils.nJ(text), false);
    }
    public async Task EncryptBytesAsync(byte[] data) {
      await EncryptChunkAsync(data, false).ConfigureAwait(false);
    }
    /// <summary>
    /// When writeKey is true the cipher's GetKeyOrIv value is written to the output before the
    /// encrypted stream.
    /// </summary>
    public async Task EncryptStreamAsync(ByteStream input, ByteStream output, bool writeKey) {
      if (IsAes()) {
        if (writeKey)
          output.Vq(aesCipher.GetKeyOrIv());

        await aesCipher.SetInputStreamAsync(input).ConfigureAwait(false);
        await aesCipher.SetOutputStreamAsync(output).ConfigureAwait(false);
        await aesCipher.EncryptStreamAsync().ConfigureAwait(false);
      } else if (SignatureUtilities.j(base.Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        if (writeKey)
          output.Vq(desCipher.GetKeyOrIv());

        await desCipher.SetInputStreamAsync(input).ConfigureAwait(false);
        await desCipher.SetOutputStreamAsync(output).ConfigureAwait(false);
        await desCipher.EncryptStreamAsync().ConfigureAwait(false);
      } else {
        if (!Argon2Engine.nx()) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        if (writeKey)
          output.Vq(tripleDesCipher.GetKeyOrIv());

        await tripleDesCipher.SetInputStreamAsync(input).ConfigureAwait(false);
        await tripleDesCipher.SetOutputStreamAsync(output).ConfigureAwait(false);
        await tripleDesCipher.EncryptStreamAsync().ConfigureAwait(false);
      }
    }
    public async Task FinishAsync() {
      // Passes Constants.ajx with final set, so the cipher can emit its closing block and every
      // byte left in pending is encoded.
      await EncryptChunkAsync(Constants.ajx, true).ConfigureAwait(false);
      r("Encrypting finished.");
      base.v(Be("Encrypt result: {0}", resultLog.xw()));
      // Cleared after reporting so a later run starts with an empty result log.
      resultLog.xF();
    }
    public void Finish() {
      EncryptChunk(Constants.ajx, true);
      r("Encrypting finished.");
      base.v(Be("Encrypt result: {0}", resultLog.xw()));
      resultLog.xF();
    }

    /*
     * Private methods
     */
    private async Task EncryptChunkAsync(byte[] data, bool final) {
      byte[] encrypted = null;
      if (IsAes()) {
        encrypted = await aesCipher.EncryptBufferAsync(data, final).ConfigureAwait(false);
      } else if (SignatureUtilities.j(base.Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        encrypted = await desCipher.EncryptBufferAsync(data, final).ConfigureAwait(false);
      } else {
        if (!Argon2Engine.nx()) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        encrypted = await tripleDesCipher.EncryptBufferAsync(data, final).ConfigureAwait(false);
      }
      if (encrypted.Length != 0) {
        pending.a(encrypted);
        // Rounds down to a multiple of three: a value of 10 gives 9, leaving one byte behind; a
        // final call takes all 10.
        int count = pending.v() / 3 * 3;
        ByteBuffer3 text = new ByteBuffer3();
        ByteBuffer2 chunk = new ByteBuffer2();
        if (final) {
          count = pending.v();
        }
        chunk.Y(pending.m(), count);
        text.v(StringUtils.nK(StringUtils.H(chunk.m(), false)));
        Bh(pending, count);
        LogResult(text.xw());
        // Each chunk of text is written straight away, or appended to outputText when there is no
        // writer.
        if (writer != null) {
          writer.t(0, text.xw());
        } else {
          outputText.k(text.xw());
        }
      }
    }
    /// <summary>
    /// Throws the FIPS exceptions on every call, not just in Initialize, so switching mode mid-run
    /// stops DES or 3DES work.
    /// </summary>
    private void EncryptChunk(byte[] data, bool final) {
      byte[] encrypted = null;
      if (IsAes()) {
        encrypted = aesCipher.EncryptBuffer(data, final);
      } else if (SignatureUtilities.j(base.Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        encrypted = desCipher.EncryptBuffer(data, final);
      } else {
        if (!Argon2Engine.nx()) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        encrypted = tripleDesCipher.EncryptBuffer(data, final);
      }
      // An empty result from the cipher leaves pending and the output untouched.
      if (encrypted.Length != 0) {
        pending.a(encrypted);
        int count = pending.v() / 3 * 3;
        ByteBuffer3 text = new ByteBuffer3();
        ByteBuffer2 chunk = new ByteBuffer2();
        if (final) {
          count = pending.v();
        }
        chunk.Y(pending.m(), count);
        text.v(StringUtils.nK(StringUtils.H(chunk.m(), false)));
        Bh(pending, count);
        LogResult(text.xw());
        if (writer != null) {
          writer.t(0, text.xw());
        } else {
          outputText.k(text.xw());
        }
      }
    }
    private void LogResult(string text) {
      // Text is kept only when k() is non-null and its iF() value equals 3.
      if (this.k() != null && this.k().iF() == 3) {
        resultLog.k(text);
      }
    }
    /// <summary>
    /// Lengths are set in bits, then divided by 8: AES gives 16 bytes, DES and 3DES 8, and GCM,
    /// checked last so it overrides AES, 12.
    /// </summary>
    private void CreateIv(string algorithm, ByteBuffer3 iv) {
      int length = 0;
      if (IsAes()) {
        length = 128;
      }
      if (SignatureUtilities.j(algorithm, "DES") || SignatureUtilities.j(algorithm, "3DES")) {
        length = 64;
      }
      if (IsAesGcm()) {
        length = 96;
      }
      // An algorithm matching none of the tests keeps length 0.
      length /= 8;
      iv.xF();
      BufferCipher.S(iv, length);
    }
  }
}
