/*
 * Streams a signed-data message built around the source's content. The constructor encodes the
 * envelope once with a zero-filled hash to obtain the header. Reads then return that header, then
 * the source content in chunks, each wrapped as an OCTET STRING. Last comes a trailer from a
 * second encoding that uses the real hash, taken from the source once it is drained. Refill and
 * RefillAsync advance the same state field, 0 then 1 then 3 then 4, and fill one shared buffer.
 */
using System.Threading;
using System.Threading.Tasks;
using ipworksencrypt_secureblackbox.System;

using nsoftware.IPWorksEncryptSecureBlackbox;
namespace XmlEncryption {
  internal sealed class SigningStream : ByteStream {
    private bool signerFlag;
    private bool includeCertificates;
    private bool signerAttributeFlag;
    private bool includeChain;
    private MessageBodyStream input = null;
    private int hashAlgorithm = 0;
    private int signerMode = 0;
    private string contentType = "1.2.840.113549.1.7.1";
    private bool signerExtraFlag = false;
    private int bufferLength = 0;
    private byte[] buffer = null;
    private byte[] header = null;
    private byte[] trailer = null;
    private int bufferPosition = 0;
    /// <summary>
    /// Read phase: 0 header next, 1 content, 3 trailer next, 4 finished.
    /// </summary>
    private int state = 0;
    private EntryList certificates = null;
    private ILogger logger = null;
    internal SigningStream(MessageBodyStream source, bool signerFlag, bool includeCertificates, bool includeChain, int hashAlgorithm, EntryList certificates, bool signerAttributeFlag, bool signerExtraFlag, int signerMode, string contentType, ILogger logger) {
      input = source;
      this.signerFlag = signerFlag;
      this.includeCertificates = includeCertificates;
      this.includeChain = includeChain;
      this.hashAlgorithm = hashAlgorithm;
      this.certificates = certificates;
      this.signerAttributeFlag = signerAttributeFlag;
      this.signerExtraFlag = signerExtraFlag;
      this.signerMode = signerMode;
      this.contentType = contentType;
      this.logger = logger;
      // Only the length of this zero-filled array matters to the first encoding; for an algorithm
      // value not listed it stays null.
      byte[] placeholder = null;
      if (hashAlgorithm == 1) {
        placeholder = new byte[20];
      }
      else if (hashAlgorithm == 2) {
        placeholder = new byte[16];
      }
      else if (hashAlgorithm == 4) {
        placeholder = new byte[32];
      }
      else if (hashAlgorithm == 5) {
        placeholder = new byte[48];
      }
      else if (hashAlgorithm == 6) {
        placeholder = new byte[64];
      }
      else if (hashAlgorithm == 3) {
        placeholder = new byte[28];
      }
      this.BuildEnvelope(placeholder);
    }
    public override int ReadByte() {
      // Refill leaves bufferLength at 0 once finished, which is how end of stream shows here.
      if (!(this.bufferPosition < bufferLength)) {
        this.Refill();
        if (bufferLength == 0) {
          return -1;
        }

      }

      return buffer[this.bufferPosition++] & 255;
    }
    public override int Read(byte[] target) {
      return this.Read(target, 0, target.Length);
    }
    public override async Task<int> ReadAsync(byte[] target) {
      return await ReadAsync(target, 0, target.Length, CancellationToken.None);
    }
    /// <summary>
    /// Keeps refilling until count bytes are copied or the stream is finished, returning 0, not -1,
    /// at end.
    /// </summary>
    public override int Read(byte[] target, int offset, int count) {
      int total = 0;
      while (total < count) {
        if (!(this.bufferPosition < bufferLength)) {
          this.Refill();
        }

        if (!(bufferLength > 0)) {
          break;
        }

        int chunk = System.Math.Min(count - total, bufferLength - this.bufferPosition);
        System.Array.Copy(buffer, this.bufferPosition, target, offset + total, chunk);
        total += chunk;
        this.bufferPosition += chunk;
      }

      return total;
    }
    public override async Task<int> ReadAsync(byte[] target, int offset, int count, CancellationToken cancellationToken) {
      int total = 0;
      while (total < count) {
        if (this.bufferPosition >= bufferLength) {
          await RefillAsync();
        }

        if (bufferLength > 0) {
          int chunk = System.Math.Min(count - total, bufferLength - this.bufferPosition);
          System.Array.Copy(buffer, this.bufferPosition, target, offset + total, chunk);
          total += chunk;
          this.bufferPosition += chunk;
        }
        else {
          break;
        }
      }

      return total;
    }
    /// <summary>
    /// Counts what is left in the current buffer plus what the source reports, never below 0;
    /// header and trailer bytes not yet built are not included.
    /// </summary>
    public override int BytesAvailable() {
      int available = bufferLength - this.bufferPosition + input.BytesAvailable();
      return available > 0 ? available : 0;
    }
    public override void Flush() {
      input.Flush();
    }
    private void Refill() {
      // Resetting both first means state 4 leaves an empty buffer, which the readers treat as end
      // of stream.
      bufferLength = this.bufferPosition = 0;
      if (state == 0) {
        buffer = StringUtils.b(header);
        bufferLength = buffer.Length;
        state = 1;
        return;
      }

      if (state == 1) {
        // Each chunk of up to 65536 bytes gets its own OCTET STRING header; the 6 extra bytes
        // cover the tag plus up to five length bytes.
        buffer = new byte[65536];
        bufferLength = input.Read(buffer);
        if (bufferLength > 0) {
          byte[] chunk = new byte[bufferLength + 6];
          int headerLength = WriteOctetStringHeader(chunk, bufferLength);
          System.Array.Copy(buffer, 0, chunk, headerLength, bufferLength);
          buffer = chunk;
          bufferLength += headerLength;
          return;
        }

        // A read of 0 or less falls through to state 3 in the same call, so the trailer follows
        // the last chunk without an empty read in between.
        state = 3;
      }

      if (state == 3) {
        byte[] hash = null;
        if (hashAlgorithm != 0) {
          // The source supplies the digest only after all content has passed through it; with
          // algorithm 0 the envelope is rebuilt with a null hash.
          hash = input.S();
        }

        // Only the trailer of this second encoding is emitted, because its header was already sent
        // in state 0.
        this.BuildEnvelope(hash);
        buffer = StringUtils.b(trailer);
        bufferLength = buffer.Length;
        state = 4;
        Log(logger, 1, "Signing complete", "INFO");
      }
    }
    private async Task RefillAsync() {
      bufferLength = this.bufferPosition = 0;
      if (state == 0) {
        buffer = StringUtils.b(header);
        bufferLength = buffer.Length;
        state = 1;
        return;
      }

      if (state == 1) {
        buffer = new byte[65536];
        bufferLength = await input.ReadAsync(buffer);
        if (bufferLength > 0) {
          byte[] chunk = new byte[bufferLength + 6];
          int headerLength = WriteOctetStringHeader(chunk, bufferLength);
          System.Array.Copy(buffer, 0, chunk, headerLength, bufferLength);
          buffer = chunk;
          bufferLength += headerLength;
          return;
        }

        state = 3;
      }

      if (state == 3) {
        byte[] hash = null;
        if (hashAlgorithm != 0) {
          hash = input.S();
        }

        this.BuildEnvelope(hash);
        buffer = StringUtils.b(trailer);
        bufferLength = buffer.Length;
        state = 4;
        Log(logger, 1, "Signing complete", "INFO");
      }
    }
    private void BuildEnvelope(byte[] hash) {
      // header is null only during the constructor, so the first call is the draft and later calls
      // are final.
      bool isFinal = header != null;
      EncodedContent encoded = CreateSignedData(null, hash, signerFlag, this.includeCertificates, includeChain, hashAlgorithm, certificates, signerAttributeFlag, signerExtraFlag, signerMode, contentType, isFinal, null, null, logger);
      header = StringUtils.m(encoded.n, 0, encoded.p);
      trailer = StringUtils.m(encoded.n, encoded.p, encoded.n.Length - encoded.p);
    }
    private static EncodedContent CreateSignedData(byte[] content, byte[] hash, bool signerFlag, bool includeCertificates, bool includeChain, int hashAlgorithm, EntryList certificates, bool signerAttributeFlag, bool signerExtraFlag, int signerMode, string contentType, bool isFinal, rw signedExtras, rw unsignedExtras, ILogger logger) {
      pw algorithm = DetachedSignatureStream.f(hashAlgorithm);
      pU signedData = new pU();
      signedData.B.k = 1;
      signedData.eel.Y((oJ) algorithm);
      signedData.eem.H.H = contentType;
      // BuildEnvelope always passes null here, so this class takes the first branch and sends the
      // content itself between header and trailer.
      if (content == null) {
        signedData.eem.edy.Y = new AlgorithmParameters();
      }
      else {
        signedData.eem.edy.Y = new Ix(content);
      }

      signedData.eem.edy.l(true);
      signedData.I.l(includeCertificates);
      // The algorithm is logged on the draft pass and certificates on the final pass, so each
      // message appears once per stream.
      if (!isFinal)Log(logger, 1, "Using signature hash algorithm: " + algorithm.k.H + " (" + Av.m(algorithm.k.H) + ")", "SIGN");
      pE certificateSet = new pE();
      CompressedData contentInfo;
      EncodedContent result;
      // One signer entry is added per certificate; with an empty list none is added.
      for (int index = 0; index < certificates.Count; index++) {
        CertificateRef certificate = (CertificateRef) certificates[index];
        if (isFinal)Log(logger, 1, "Signing with certificate \"" + KeyFormatter.PS(certificate.ne()) + "\"", "SIGN");
        CC key = DetachedSignatureStream.k(certificate);
        // Certificates go into certificateSet only when included, and that set replaces
        // signedData.I after the loop.
        if (includeCertificates)DetachedSignatureStream.Q(certificateSet, certificate, key, includeChain);
        signedData.een.Y((oJ) DetachedSignatureStream.p(hash, algorithm, signerFlag, key, certificate, signerAttributeFlag, signerExtraFlag, signerMode, "", signedExtras, unsignedExtras));
      }

      if (includeCertificates)signedData.I = certificateSet;
      SignedMimeVerifier.LogCertificates(logger, "SIGN", signedData);
      SignedMimeVerifier.LogSignerInfos(logger, "SIGN", signedData);
      contentInfo = new CompressedData();
      contentInfo.H.H = "1.2.840.113549.1.7.2";
      contentInfo.edy.Y = signedData;
      result = contentInfo.k();
      return result;
    }
    /// <summary>
    /// Writes tag 4 and a definite length: the short form below 128, otherwise 128 plus the byte
    /// count followed by big-endian length bytes. For 100 it writes 04 64 and returns 2. For 65536
    /// it writes 04 83 01 00 00 and returns 5.
    /// </summary>
    private static int WriteOctetStringHeader(byte[] target, int length) {
      int offset = 0;
      target[offset++] = 4;
      if (length < 128) {
        target[offset++] = (byte) length;
      }
      else {
        int byteCount = 0;
        for (int j = 0; j < 4; j++) {
          if (length >> 8 * j != 0) {
            byteCount = j + 1;
          }
        }

        target[offset++] = (byte) (byteCount | 128);
        for (int o = byteCount; o > 0; o--) {
          target[offset++] = (byte) (length >> 8 * o - 8 & 255);
        }

      }

      return offset;
    }
    /// <summary>
    /// Writes nothing when logger is null or either check on it fails.
    /// </summary>
    private static void Log(ILogger logger, int level, string message, string category) {
      if (logger != null && logger.RV() >= level && logger.Ri()) {
        logger.q(level, message, category);
      }
    }
  }
}
