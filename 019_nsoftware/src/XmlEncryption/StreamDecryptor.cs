/*
 * Decrypts ciphertext that begins with an IV, either piece by piece from strings given to
 * ProcessInput or ProcessInputAsync, or in one pass through DecryptStreamAsync. Initialize must
 * run first, because it records the algorithm, builds the AES, DES or 3DES cipher object with the
 * key and sets ivLength. Incremental input goes through an ArmorStream into pendingInput, after
 * which ProcessPending takes the first ivLength bytes as the IV and feeds the rest to the cipher;
 * Finish or FinishAsync ends the run with last set to true. Decrypted bytes go to the writer's
 * HandleText when a writer was given, and to outputSink otherwise.
 */
using System;

namespace XmlEncryption {
  internal sealed class StreamDecryptor : CipherAlgorithmBase {
    private NamespaceScopeWriter writer;
    
    private Digest3Provider desCipher;
    
    private AesTransform aesCipher;
    
    private SessionRequest tripleDesCipher;
    
    /// <summary>
    /// The number of IV bytes expected before the ciphertext, set in Initialize: 16 for AES, 12 for
    /// AES GCM, and 8 for DES and 3DES.
    /// </summary>
    private int ivLength;
    
    /// <summary>
    /// Holds 0 while IV bytes are still being gathered into ivData, and 1 once the IV is set and
    /// every further byte goes to the cipher.
    /// </summary>
    private int state;
    
    private ByteBuffer2 pendingInput = new ByteBuffer2();
    
    private ByteBuffer2 ivData = new ByteBuffer2();
    
    /// <summary>
    /// Decrypted text kept only for the final log line; AppendResult fills it at a single log
    /// level.
    /// </summary>
    private ByteBuffer3 resultText = new ByteBuffer3();
    
    private ByteBuffer4 outputSink = new ByteBuffer4();
    
    public StreamDecryptor(): base(null, new Object()) {
    }
    
    public void Initialize(NamespaceScopeWriter writer, ByteBuffer2 key, string algorithm) {
      this.writer = writer;
      outputSink.Y();
      if ((writer != null)) {
        l(((SignatureUtilities) (writer)).k());
      }
      Algorithm.v(algorithm);
      ivData.U();
      resultText.xF();
      r("Starting to decrypt data.");
      r(Be("Algorithm: {0}.", algorithm));
      this.state = 0;
      // The order of the branches matters: AES names are tested first, then the DES check, and any
      // other name falls to the 3DES branch.
      if (IsAes()) {
        aesCipher = new AesTransform(null, new Object());
        // keySize starts at 128 and is raised when Z holds for AES192 or AES256; a GCM name takes
        // the same path, then switches to a 12-byte IV and an auth tag length of 128.
        int keySize = 128;
        if (Z(Algorithm.xw(), "AES192")) {
          keySize = 192;
        }
        if (Z(Algorithm.xw(), "AES256")) {
          keySize = 256;
        }
        aesCipher.SetPaddingMode(4);
        aesCipher.SetKeySize(keySize);
        aesCipher.SetKeyData(key.m());
        ivLength = 16;
        if (IsAesGcm()) {
          ivLength = 12;
          aesCipher.SetIncludeAuthTag(true);
          aesCipher.SetAuthTagLength(128);
          aesCipher.SetCipherMode(6);
        }
      }
      else if (SignatureUtilities.j(Algorithm.xw(), "DES")) {
        // DES throws when Constants.x is true, while 3DES throws when Argon2Engine.nx() is false;
        // every later method that picks a cipher repeats the same checks.
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        desCipher = new Digest3Provider(null, new Object());
        desCipher.SetPaddingMode(4);
        desCipher.SetKeyData(key.m());
        ivLength = 8;
      }
      else {
        if (!(Argon2Engine.nx())) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        tripleDesCipher = new SessionRequest(null, new Object());
        tripleDesCipher.SetPaddingMode(4);
        tripleDesCipher.SetKeyData(key.m());
        ivLength = 8;
      }
    }
    
    public override async System.Threading.Tasks.Task ProcessInputAsync(string input) {
      // Each input string is decoded through an ArmorStream before its bytes join pendingInput,
      // and last stays false here, so only Finish passes true to the cipher.
      ArmorStream decoder = new ArmorStream(null, akk);
      decoder.k(StringUtils.nJ(input));
      decoder.Q(1);
      await decoder.v();
      pendingInput.a(decoder.b());
      await ProcessPendingAsync(false);
    }
    
    public override void ProcessInput(string input) {
      ArmorStream decoder = new ArmorStream(null, akk);
      decoder.k(StringUtils.nJ(input));
      decoder.Q(1);
      decoder.o();
      pendingInput.a(decoder.b());
      ProcessPending(false);
    }
    
    public async System.Threading.Tasks.Task DecryptStreamAsync(ByteStream input, ByteStream output) {
      // The IV is the first ivLength bytes of the stream, and a short read throws before any
      // cipher is touched; as in SetIv, the IV goes to SetKeyBuffer.
      byte[] iv = new byte[ivLength];
      int read = await input.Vu(iv);
      if ((read != iv.Length)) {
        throw new ArchiveException("Cannot read IV");
      }
      if (IsAes()) {
        aesCipher.SetKeyBuffer(iv);
        await aesCipher.SetInputStreamAsync(input);
        await aesCipher.SetOutputStreamAsync(output);
        await aesCipher.DecryptStreamAsync();
      }
      else if (SignatureUtilities.j(Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        desCipher.SetKeyBuffer(iv);
        await desCipher.SetInputStreamAsync(input);
        await desCipher.SetOutputStreamAsync(output);
        await desCipher.DecryptStreamAsync();
      }
      else {
        if (!(Argon2Engine.nx())) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        tripleDesCipher.SetKeyBuffer(iv);
        await tripleDesCipher.SetInputStreamAsync(input);
        await tripleDesCipher.SetOutputStreamAsync(output);
        await tripleDesCipher.DecryptStreamAsync();
      }
    }
    
    public override async System.Threading.Tasks.Task FinishAsync() {
      await ProcessPendingAsync(true);
      r("Decrypting finished.");
      v(Be("Decrypt result: {0}", resultText.xw()));
    }
    
    public override void Finish() {
      ProcessPending(true);
      r("Decrypting finished.");
      v(Be("Decrypt result: {0}", resultText.xw()));
    }
    
    private void ProcessPending(bool last) {
      int count = pendingInput.v();
      ByteBuffer2 chunk = new ByteBuffer2();
      chunk.Y(pendingInput.m(), count);
      Bh(pendingInput, count);
      switch (state) {
        case 0:
          // needed is the smaller of chunk.v() and the IV bytes still missing; with ivLength 16,
          // ivData.v() at 10 and chunk.v() at 20, it is 6, so the IV completes and the remaining
          // 14 bytes are transformed in the same call.
          int needed = (chunk.v() > (ivLength - ivData.v())) ? (ivLength - ivData.v()) : chunk.v();
          if ((needed > 0)) {
            ivData.c(chunk.m(), needed);
            Bh(chunk, needed);
          }
          // Until ivData.v() reaches ivLength, nothing is transformed and state stays 0, even on
          // the last call.
          if ((ivData.v() == ivLength)) {
            SetIv(ivData.m());
            state = 1;
            TransformBlock(chunk.m(), last);
          }
          
          break;
        case 1:
          TransformBlock(chunk.m(), last);
          break;
      }
    }
    
    private async System.Threading.Tasks.Task ProcessPendingAsync(bool last) {
      int count = pendingInput.v();
      ByteBuffer2 chunk = new ByteBuffer2();
      chunk.Y(pendingInput.m(), count);
      Bh(pendingInput, count);
      // Follows the same steps as ProcessPending but awaits the transform, so the two methods must
      // change together.
      int currentState = state;
      switch (currentState) {
        case 0:
          int needed = (chunk.v() > (ivLength - ivData.v())) ? (ivLength - ivData.v()) : chunk.v();
          if ((needed > 0)) {
            ivData.c(chunk.m(), needed);
            Bh(chunk, needed);
          }
          if ((ivData.v() == ivLength)) {
            SetIv(ivData.m());
            state = 1;
            await TransformBlockAsync(chunk.m(), last);
          }
          
          break;
        case 1:
          await TransformBlockAsync(chunk.m(), last);
          break;
      }
    }
    
    private void SetIv(byte[] iv) {
      if (IsAes()) {
        aesCipher.SetKeyBuffer(iv);
      }
      else if (SignatureUtilities.j(Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        desCipher.SetKeyBuffer(iv);
      }
      else {
        if (!(Argon2Engine.nx())) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        tripleDesCipher.SetKeyBuffer(iv);
      }
    }
    
    private void TransformBlock(byte[] data, bool last) {
      byte[] result = null;
      if (IsAes()) {
        result = aesCipher.DecryptBuffer(data, last);
      }
      else if (SignatureUtilities.j(Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        result = desCipher.DecryptBuffer(data, last);
      }
      else {
        if (!(Argon2Engine.nx())) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        result = tripleDesCipher.DecryptBuffer(data, last);
      }
      // Empty results are skipped, so neither the writer nor outputSink ever receives zero-length
      // output.
      if ((result.Length != 0)) {
        AppendResult(result);
        if ((writer != null)) {
          writer.HandleText(0, StringUtils.nP(result));
        }
        else {
          outputSink.Q(result);
        }
      }
    }
    
    private async System.Threading.Tasks.Task TransformBlockAsync(byte[] data, bool last) {
      byte[] result = null;
      if (IsAes()) {
        result = await aesCipher.DecryptBufferAsync(data, last);
      }
      else if (SignatureUtilities.j(Algorithm.xw(), "DES")) {
        if (Constants.x) throw new ArchiveException("DES is not supported in FIPS compliant mode.");
        result = await desCipher.DecryptBufferAsync(data, last);
      }
      else {
        if (!(Argon2Engine.nx())) throw new ArchiveException("3DES is not supported in FIPS compliant mode.");
        result = await tripleDesCipher.DecryptBufferAsync(data, last);
      }
      if ((result.Length != 0)) {
        AppendResult(result);
        if ((writer != null)) {
          writer.HandleText(0, StringUtils.nP(result));
        }
        else {
          outputSink.Q(result);
        }
      }
    }
    
    private void AppendResult(byte[] data) {
      // Text is collected only when k() is non-null and its LogLevel2() is 3, so at other levels
      // the Finish log line shows an empty result.
      if (((k() != null) 
            && (k().LogLevel2() == 3))) {
        resultText.k(StringUtils.nP(data));
      }
    }
  }
}
