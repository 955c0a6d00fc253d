/*
 * Verifies PKCS7 signed messages that arrive in chunks. A message is either a multipart body,
 * where a boundary separates the signed content from a detached signature, or a single signed blob
 * that may be PEM or Base64 wrapped. The constructor reads micalg and boundary from the content
 * type and chooses the digests. ProcessChunk or ProcessChunkAsync then digest the signed content
 * as it streams and forward it to contentSink, while in blob mode they feed the parser.
 * CompleteAsync must run last: it flushes buffered data, parses the detached signature, finishes
 * the digests and runs VerifySignersAsync, whose result fills the fields the getters return.
 * VerifyDataAsync checks an in-memory message on its own.
 */
using System;
using System.Threading.Tasks;

namespace XmlEncryption
{
  /// <summary>
  /// Holds state for one message: boundaryState only moves forward and pending, workBuffer and the
  /// digests are never reset, so each message needs a new instance.
  /// </summary>
  internal sealed class SignedMimeVerifier  : Gv 
  {
    #region Public Members

    /// <summary>
    /// Receives every digested content range, through BR from ProcessChunk and Bx from the async
    /// paths; the last argument is true only for the final content write of a multipart body and
    /// for the flush in CompleteAsync.
    /// </summary>
    private EEN contentSink = null;
    /// <summary>
    /// Constructed with this instance; in blob mode ProcessChunk feeds it, and in multipart mode
    /// CompleteAsync hands it only the detached signature.
    /// </summary>
    private CompressedData parser = null;
    /// <summary>
    /// Tail of the previous joined chunk that parser.O did not consume; it is placed in front of
    /// the next chunk so no byte is lost between calls.
    /// </summary>
    private byte[] pending = new byte[0];
    /// <summary>
    /// Set from the result's Content, which VerifySignerInfoAsync fills with the computed digest
    /// for the signer's hash algorithm, not with the message body.
    /// </summary>
    private byte[] content = new byte[0];
    /// <summary>
    /// Raw signature part gathered in boundaryState 4 and decoded in CompleteAsync; it stays empty
    /// when the closing boundary never arrives.
    /// </summary>
    private byte[] detachedSignature = new byte[0];
    /// <summary>
    /// Boundary line including its leading "--"; an empty value selects blob mode, a non-empty one
    /// selects the multipart state machine in ProcessChunk.
    /// </summary>
    private byte[] boundary = new byte[0];
    private CertificateRef signerCert = null;
    /// <summary>
    /// Caller-supplied candidates, always searched with fstrict true, so entries whose ni() is "*"
    /// can serve as a fallback in FindCertificate.
    /// </summary>
    private EntryList signerCerts = null;
    /// <summary>
    /// Rebuilt by ExtractCertificates on every VerifySignersAsync call, before the signer checks,
    /// so it is filled even when verification later fails.
    /// </summary>
    private EntryList embeddedCerts = null;
    /// <summary>
    /// The six hash fields stay null unless the constructor creates them; UpdateDigests skips null
    /// ones and FinishDigest returns null for them.
    /// </summary>
    private System.Security.Cryptography.HashAlgorithm md5Hash = null;
    private System.Security.Cryptography.HashAlgorithm sha1Hash = null;
    private System.Security.Cryptography.HashAlgorithm sha256Hash = null;
    private System.Security.Cryptography.HashAlgorithm sha384Hash = null;
    private System.Security.Cryptography.HashAlgorithm sha512Hash = null;
    private System.Security.Cryptography.HashAlgorithm sha224Hash = null;
    /// <summary>
    /// Collects multipart input across calls until the marker the current boundaryState is waiting
    /// for shows up.
    /// </summary>
    private ByteBuffer4 workBuffer = new ByteBuffer4();
    /// <summary>
    /// 0 seeks the opening boundary, 1 the end of the content headers, 2 streams the signed
    /// content, 3 seeks the end of the signature headers, 4 collects the signature, and 5 means
    /// done, after which input is ignored.
    /// </summary>
    private int boundaryState = 0;
    /// <summary>
    /// Embedded certificates listed after the signer's own; the shown code only ever adds to it, so
    /// trying several signers adds to the same list.
    /// </summary>
    private EntryList matchedCerts = new EntryList();
    /// <summary>
    /// Base64 sniffing runs on the first blob chunk only; the flag is cleared after that check or
    /// when PEM input forces decoding.
    /// </summary>
    private bool detectBase64 = true;
    /// <summary>
    /// Once created it is never cleared, so every later chunk goes through it.
    /// </summary>
    private EkG base64Decoder = null;
    /// <summary>
    /// Used only in blob mode; CompleteAsync sends whatever pemCutter.I() still returns through
    /// ProcessChunkAsync.
    /// </summary>
    private EkA pemCutter = new EkA();
    /// <summary>
    /// ProcessEncapsulatedAsync keeps this count below the 65536-byte buffer size by forwarding as
    /// soon as the total would reach it.
    /// </summary>
    private int encapsulatedLength = 0;
    private byte[] encapsulatedBuffer = new byte[65536];
    private string hashAlgorithm = "";
    private string smimeCapabilities = "";
    private string signingTime = "";
    /// <summary>
    /// Applies only to multipart content in state 2, before digesting.
    /// </summary>
    private bool normalizeNewlines = false;
    private bool requirePss = false;
    private bool skipVerification = false;
    private bool validateChain = false;
    private string signatureAlgorithm = "";
    /// <summary>
    /// Optional receiver of certificate and error reports; skipVerification also requires it to be
    /// set.
    /// </summary>
    private EEb errorServer = null;
    /// <summary>
    /// When set, CompleteAsync takes the content from this stream instead of flushing
    /// encapsulatedBuffer.
    /// </summary>
    private ByteStream contentReader = null;
    /// <summary>
    /// Null turns off all logging, because Log checks it first.
    /// </summary>
    private ILogger logger = null;

    /// <summary>
    /// Same as the five-argument constructor with emptyMessage false.
    /// </summary>
    internal SignedMimeVerifier(EEb errorServer, EEN packetizer, EntryList toRecipients, string contentType)  : this(errorServer, packetizer, toRecipients, contentType, false)
    {
    }
    
    /// <summary>
    /// Parses contentType once; a boundary switches the instance to multipart mode. Example:
    /// micalg=sha-256 with boundary=b1 stores "--b1" and creates only the SHA-256 hash. Without
    /// micalg, or with emptyMessage true, every hash is created so whatever algorithm a signer uses
    /// can be checked later.
    /// </summary>
    internal SignedMimeVerifier(EEb errorServer, EEN packetizer, EntryList toRecipients, string contentType, bool emptyMessage) 
    {
      this.errorServer = errorServer;
      this.contentSink = packetizer;
      this.signerCerts = toRecipients;
      this.parser = new CompressedData(this);

      try 
      {
     
        // Single-element arrays act as out parameters for ParseContentType.
        string[] ct = new string[]{""};
        string[] msgbound = new string[]{""};
        ParseContentType(contentType, ct, msgbound);
        if ((msgbound[0] != null) && (msgbound[0].Length > 0)) 
        {
          // MIME boundary lines begin with "--", so the stored value matches the line as it
          // appears in the body and ProcessChunk can search for it directly.
          this.boundary = StringUtils.nJ("--" + msgbound[0]);
          Log(this.logger,1,"VERIFY","Input message boundary: " + msgbound[0]);
        }

        // Create message digest object
        if (emptyMessage) 
        {
          // Clearing the algorithm sends the chain below to its last branch, which creates every
          // digest.
          ct[0] = "";
        }

        // Each branch tests the micalg value with StringUtils.si against a dashed and an undashed
        // spelling; only the first match creates a digest, so exactly one hash is computed.
        if (StringUtils.si(ct[0],"sha1") || StringUtils.si(ct[0],"sha-1")) 
        {
          this.sha1Hash = CryptoHelper.a("sha1");
        }
        else if (StringUtils.si(ct[0],"md5")) 
        {
          this.md5Hash = CryptoHelper.a("md5");
        }
        else if (StringUtils.si(ct[0],"sha-256") || StringUtils.si(ct[0],"sha256")) 
        {
          this.sha256Hash = CryptoHelper.a("sha-256");
        }
        else if (StringUtils.si(ct[0],"sha-384") || StringUtils.si(ct[0],"sha384")) 
        {
          this.sha384Hash = CryptoHelper.a("sha-384");
        }
        else if (StringUtils.si(ct[0],"sha-512") || StringUtils.si(ct[0],"sha512")) 
        {
          this.sha512Hash = CryptoHelper.a("sha-512");
        }
        else if (StringUtils.si(ct[0],"sha-224") || StringUtils.si(ct[0],"sha224")) 
        {
          this.sha224Hash = CryptoHelper.a("sha-224");
        }
        else 
        {
          // No recognised micalg: all hashes are created. MD5 and SHA-224 failures are swallowed
          // and leave those fields null, while a CryptographicException for the others becomes
          // ArchiveException 10220 below.
          this.sha1Hash = CryptoHelper.a("sha1");
          try 
          {
            this.md5Hash = CryptoHelper.a("md5");
          }
          catch (Exception)
          {
            // we just want md5 to fail quietly here.
          }
          this.sha256Hash = CryptoHelper.a("sha-256");
          this.sha384Hash = CryptoHelper.a("sha-384");
          this.sha512Hash = CryptoHelper.a("sha-512");
          try 
          {
            this.sha224Hash = CryptoHelper.a("sha-224");
          }
          catch (Exception)
          {
            // we just want sha-224 to fail quietly here.
          }
        }
      }
      catch(System.Security.Cryptography.CryptographicException ce) 
      {
        throw new ArchiveException(10220,ce.Message);
      }
    }

    /// <summary>
    /// Empty until CompleteAsync succeeds; afterwards it holds the computed digest, as described on
    /// the content field.
    /// </summary>
    public byte[] GetContent() 
    { 
      return this.content; 
    }

    public CertificateRef GetSignerCertificate() 
    { 
      return this.signerCert; 
    }

    /// <summary>
    /// Must be set before CompleteAsync or VerifyDataAsync, the only paths that read it.
    /// </summary>
    public void SetSignerCerts(EntryList value) 
    { 
      this.signerCerts = value; 
    }

    public EntryList GetEmbeddedCerts() 
    { 
      return this.embeddedCerts; 
    }

    public EntryList GetMatchedCerts() 
    { 
      return this.matchedCerts; 
    }

    /// <summary>
    /// Dashed name such as "sha-256" chosen in VerifySignerInfoAsync.
    /// </summary>
    public string GetHashAlgorithm() 
    { 
      return this.hashAlgorithm; 
    }

    /// <summary>
    /// Returns signatureAlgorithm, filled from Av.o of the signer's signature algorithm identifier,
    /// whatever the method name says.
    /// </summary>
    public string GetContentType() 
    { 
      return this.signatureAlgorithm; 
    }

    /// <summary>
    /// Comma-separated list without duplicates, built by ParseSmimeCapabilities; empty when the
    /// attribute is absent.
    /// </summary>
    public string GetSmimeCapabilities() 
    { 
      return this.smimeCapabilities; 
    }

    /// <summary>
    /// Set only when the signing-time attribute is present and converts without error.
    /// </summary>
    public string GetSigningTime() 
    { 
      return this.signingTime; 
    }

    /// <summary>
    /// Only affects multipart mode; the digest then covers the normalized bytes.
    /// </summary>
    public void SetNormalizeNewlines(bool value) 
    { 
      this.normalizeNewlines = value; 
    }

    /// <summary>
    /// When set, VerifySignerInfoAsync rejects any signer whose signature algorithm is not
    /// RSASSA-PSS.
    /// </summary>
    public void SetRequirePss(bool value) 
    { 
      this.requirePss = value; 
    }

    /// <summary>
    /// Read in 64 KiB pieces by CompleteAsync, each piece digested and forwarded.
    /// </summary>
    public void SetContentReader(ByteStream value) 
    { 
      this.contentReader = value; 
    }

    public void SetLogger(ILogger value) 
    { 
      this.logger = value; 
    }

    /// <summary>
    /// Honoured only when errorServer is non-null; VerifySignersAsync then only reports signer
    /// certificates and returns an empty result.
    /// </summary>
    public void SetSkipVerification(bool value) 
    { 
      this.skipVerification = value; 
    }

    /// <summary>
    /// Enables the revocation step in VerifySignerInfoAsync, which can fail verification with code
    /// 280.
    /// </summary>
    public void SetValidateChain(bool value) 
    { 
      this.validateChain = value; 
    }

    /// <summary>
    /// The range read is first up to first + count. Multipart mode always returns 0 and keeps its
    /// progress in workBuffer and boundaryState. Blob mode returns how many bytes of pending plus
    /// new data parser.O consumed.
    /// </summary>
    public int ProcessChunk(byte[] arrData, int first, int count) 
    {
      try 
      {
        // cutting off data at the end of the message if specified
        if (this.boundary.Length != 0) 
        {
          int b;
          int n;
          byte[] toWrite;
          int tw;
          
          b = 0; // current index in the work buffer
          // n is the exclusive end of the caller's range; each stage passes first..n to workBuffer
          // and then sets first to n, so stages reached later in the same call pass an empty range
          // and never add the chunk twice.
          n = first + count;

          // each stage that completes falls through to the next one
          if (this.boundaryState == 0)
          {
            // searching for the opening boundary
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(this.boundary);
            if (b < 0) return 0;
            // The length passed covers the boundary and the two line-ending bytes after it.
            // Example: boundary "--b1" (4 bytes) found at b = 30 gives 36.
            this.workBuffer.n(0,b + this.boundary.Length + 2);
            this.boundaryState = 1;
          }
          if (this.boundaryState == 1)
          {
            // searching for the end of the signed part's headers
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(Constants.akb);
            if (b < 0)
            {
              // No header end yet: if EkY.p on the buffered bytes with false fails, the state
              // moves to 2 without cutting anything, so from the next call those bytes are
              // streamed as content; otherwise the call waits in state 1 for more data.
              if (!EkY.p(this.workBuffer.n(),false)) this.boundaryState = 2;
              return 0;
            }
            // Headers join the digested and forwarded content only if EkY.p with true holds and
            // ByteBuffer4.r gives the boundary a position not before b; when the test fails
            // nothing is cut and state 2 streams those bytes as content anyway.
            if (EkY.p(this.workBuffer.n(),true) && ByteBuffer4.r(this.workBuffer.n(),this.boundary) >= b)
            {
              // The length b + akb.Length keeps the separator together with the headers.
              toWrite = this.workBuffer.d(0,b + Constants.akb.Length);
              this.workBuffer.n(0,b + Constants.akb.Length);
              UpdateDigests(toWrite);
              this.contentSink.BR(toWrite,0,toWrite.Length,false);
            }
            this.boundaryState = 2;
          }
          if (this.boundaryState == 2)
          {
            // passing the signed content on until the next boundary
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(this.boundary);
            if (b < 0)
            {
              // flush everything that cannot belong to the boundary line
              if (this.workBuffer.k() > (this.boundary.Length + 2)) 
              {
                // Up to boundary.Length + 2 bytes are held back because they may be the CRLF
                // before a boundary that is split across chunks. Example: a 10-byte boundary and
                // 50 buffered bytes flush 38 and keep 12.
                toWrite = this.workBuffer.d(0,this.workBuffer.k() - (this.boundary.Length + 2));
                // tw is taken before normalization, so the raw byte count is what gets cut from
                // workBuffer even when normalizing changes the length.
                tw = toWrite.Length;
                // Normalizing comes before digesting, so the digest and the forwarded bytes match.
                if (this.normalizeNewlines) 
                {
                  toWrite = NormalizeLineEndings(toWrite);
                }
                UpdateDigests(toWrite);
                this.workBuffer.n(0,tw);
                this.contentSink.BR(toWrite,0,toWrite.Length,false);
              }
              return 0;
            }
            // When b is 0 or 1 there is no room for the CRLF, so nothing is forwarded or cut, no
            // final write happens, and state 3 begins with the boundary still buffered.
            if (b > 1)
            {
              // the CRLF before the boundary is not part of the content
              toWrite = this.workBuffer.d(0,b - 2);
              if (this.normalizeNewlines) 
              {
                toWrite = NormalizeLineEndings(toWrite);
              }
              UpdateDigests(toWrite);
              // Cuts through the boundary and its two trailing bytes so state 3 starts at the
              // signature part's headers.
              this.workBuffer.n(0,b + this.boundary.Length + 2);
              // true marks the last content write of the message.
              this.contentSink.BR(toWrite,0,toWrite.Length,true);
            }
            this.boundaryState = 3;
          }
          if (this.boundaryState == 3)
          {
            // searching for the end of the signature part's headers
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(Constants.akb);
            if (b < 0) return 0;
            // b + 4 is passed, so the four bytes at the header end are not kept with the
            // signature.
            this.workBuffer.n(0,b + 4);
            this.boundaryState = 4;
          }
          if (this.boundaryState == 4)
          {
            // collecting the signature until the closing boundary
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(this.boundary);
            if (b >= 0)
            {
              // Everything before the closing boundary, trailing line ending included, becomes the
              // signature text; DecodeSignature later inspects its bytes.
              this.detachedSignature = this.workBuffer.d(0,b);
              this.boundaryState = 5;
            }
          }
          // Multipart mode never reports consumed bytes.
          return 0;
        }

        // in pkcs7 signature cutting off the unnecessary pem encoding
        if (this.pemCutter.p(arrData, first, count)) 
        {
          // using the new buffer and the new data, which was pem decoded
          arrData = this.pemCutter.S();
          // the first will also be reset to 0
          first = this.pemCutter.k();
          // the new count is stored in the cutter
          count = this.pemCutter.d();
          // exit if all data was removed
          if (count == 0) 
          {
            return 0;
          }

          if (this.logger != null) 
          {
            if (this.pemCutter.p()) 
            {
              Log(this.logger,1,"INFO","Input message PEM encoded");
            }
          }

          // PEM is always base64 if isBase64 was not specified.
          if (this.base64Decoder == null && this.pemCutter.p()) 
          {
            // Decoding is forced only if no decoder exists yet, so a decoder from an earlier chunk
            // is kept.
            this.detectBase64 = false;
            this.base64Decoder = new EkG();
          }
        }

        // check for base64 decoding
        if (this.detectBase64) 
        {
          // Only the first chunk is sniffed; a message whose first chunk fails EkY.p is never
          // decoded later.
          if (EkY.p(arrData, first, count)) 
          {
            Log(this.logger,1, "INFO","Input message Base64 encoded");
            this.base64Decoder = new EkG();
          }

          this.detectBase64 = false;
        }

        // base64 decode the message if detected or if globally determined to be set.
        if (this.base64Decoder != null) 
        {
          // The decoded array replaces the input and the range restarts at 0.
          arrData = this.base64Decoder.S(arrData, first, count);
          first = 0;
          count = arrData.Length;
        }

        // Combining unused and new data chunks 
        byte[] b1;
        int yz;
        // Example: 10 pending bytes and a 100-byte chunk form 110 bytes; if parser.O returns 90,
        // the last 20 become the new pending.
        b1 = new byte[this.pending.Length + count];
        System.Array.Copy(this.pending, 0, b1, 0, this.pending.Length); 
        System.Array.Copy(arrData, first, b1, this.pending.Length, count);
        yz = this.parser.O(b1,0);

        // Parsing new unused data chunk
        this.pending = new byte[b1.Length - yz];
        System.Array.Copy(b1, yz, this.pending, 0, b1.Length - yz);

        // The count includes bytes that were pending from earlier calls, so it can exceed count.
        return yz;

      } 
      catch (Exception e) 
      {
        // ResponseException and Ekv pass through unchanged; ArchiveException codes 447 and 304
        // keep their codes, and any other failure is reported as 10196.
        if (e is ResponseException)
        {
          throw (ResponseException)e;
        }
        if(e is Ekv)
        {
          throw (Ekv)e;
        }
        if (e is ArchiveException && ((ArchiveException)e).H() == 447)
          throw new TransferException(e, 447, "Missing data.");
        if (e is ArchiveException && ((ArchiveException)e).H() == 304)
          throw new TransferException(e, 304, ArchiveException.k(e));
        else 
        {
          throw new TransferException(e,10196,"Signature is not a correct PKCS7 signature.");
        }
      }
    }

    /// <summary>
    /// Mirrors ProcessChunk step for step, awaiting contentSink.Bx where ProcessChunk calls BR; a
    /// change to either method has to be made to both to keep the sync and async paths alike.
    /// </summary>
    public async Task<int> ProcessChunkAsync(byte[] arrData, int first, int count) 
    {
      try 
      {
        // cutting off data at the end of the message if specified
        if (this.boundary.Length != 0) 
        {
          int b;
          int n;
          byte[] toWrite;
          int tw;
          
          b = 0; // current index in the work buffer
          n = first + count;

          // each stage that completes falls through to the next one
          if (this.boundaryState == 0)
          {
            // searching for the opening boundary
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(this.boundary);
            if (b < 0) return 0;
            this.workBuffer.n(0,b + this.boundary.Length + 2);
            this.boundaryState = 1;
          }
          if (this.boundaryState == 1)
          {
            // searching for the end of the signed part's headers
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(Constants.akb);
            if (b < 0)
            {
              if (!EkY.p(this.workBuffer.n(),false)) this.boundaryState = 2;
              return 0;
            }
            if (EkY.p(this.workBuffer.n(),true) && ByteBuffer4.r(this.workBuffer.n(),this.boundary) >= b)
            {
              toWrite = this.workBuffer.d(0,b + Constants.akb.Length);
              this.workBuffer.n(0,b + Constants.akb.Length);
              UpdateDigests(toWrite);
              await this.contentSink.Bx(toWrite,0,toWrite.Length,false);
            }
            this.boundaryState = 2;
          }
          if (this.boundaryState == 2)
          {
            // passing the signed content on until the next boundary
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(this.boundary);
            if (b < 0)
            {
              // flush everything that cannot belong to the boundary line
              if (this.workBuffer.k() > (this.boundary.Length + 2)) 
              {
                toWrite = this.workBuffer.d(0,this.workBuffer.k() - (this.boundary.Length + 2));
                tw = toWrite.Length;
                if (this.normalizeNewlines) 
                {
                  toWrite = NormalizeLineEndings(toWrite);
                }
                UpdateDigests(toWrite);
                this.workBuffer.n(0,tw);
                await this.contentSink.Bx(toWrite,0,toWrite.Length,false);
              }
              return 0;
            }
            if (b > 1)
            {
              // the CRLF before the boundary is not part of the content
              toWrite = this.workBuffer.d(0,b - 2);
              if (this.normalizeNewlines) 
              {
                toWrite = NormalizeLineEndings(toWrite);
              }
              UpdateDigests(toWrite);
              this.workBuffer.n(0,b + this.boundary.Length + 2);
              await this.contentSink.Bx(toWrite,0,toWrite.Length,true);
            }
            this.boundaryState = 3;
          }
          if (this.boundaryState == 3)
          {
            // searching for the end of the signature part's headers
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(Constants.akb);
            if (b < 0) return 0;
            this.workBuffer.n(0,b + 4);
            this.boundaryState = 4;
          }
          if (this.boundaryState == 4)
          {
            // collecting the signature until the closing boundary
            this.workBuffer.f(arrData,first,n);
            first = n;
            b = this.workBuffer.e(this.boundary);
            if (b >= 0)
            {
              this.detachedSignature = this.workBuffer.d(0,b);
              this.boundaryState = 5;
            }
          }
          return 0;
        }

        // in pkcs7 signature cutting off the unnecessary pem encoding
        if (this.pemCutter.p(arrData, first, count)) 
        {
          // using the new buffer and the new data, which was pem decoded
          arrData = this.pemCutter.S();
          // the first will also be reset to 0
          first = this.pemCutter.k();
          // the new count is stored in the cutter
          count = this.pemCutter.d();
          // exit if all data was removed
          if (count == 0) 
          {
            return 0;
          }

          if (this.logger != null) 
          {
            if (this.pemCutter.p()) 
            {
              Log(this.logger,1,"INFO","Input message PEM encoded");
            }
          }

          // PEM is always base64 if isBase64 was not specified.
          if (this.base64Decoder == null && this.pemCutter.p()) 
          {
            this.detectBase64 = false;
            this.base64Decoder = new EkG();
          }
        }

        // check for base64 decoding
        if (this.detectBase64) 
        {
          if (EkY.p(arrData, first, count)) 
          {
            Log(this.logger,1, "INFO","Input message Base64 encoded");
            this.base64Decoder = new EkG();
          }

          this.detectBase64 = false;
        }

        // base64 decode the message if detected or if globally determined to be set.
        if (this.base64Decoder != null) 
        {
          arrData = this.base64Decoder.S(arrData, first, count);
          first = 0;
          count = arrData.Length;
        }

        // Combining unused and new data chunks 
        byte[] b1;
        int yz;
        b1 = new byte[this.pending.Length + count];
        System.Array.Copy(this.pending, 0, b1, 0, this.pending.Length); 
        System.Array.Copy(arrData, first, b1, this.pending.Length, count);
        yz = this.parser.O(b1,0);

        // Parsing new unused data chunk
        this.pending = new byte[b1.Length - yz];
        System.Array.Copy(b1, yz, this.pending, 0, b1.Length - yz);

        return yz;

      } 
      catch (Exception e) 
      {
        if (e is ResponseException)
        {
          throw (ResponseException)e;
        }
        if(e is Ekv)
        {
          throw (Ekv)e;
        }
        if (e is ArchiveException && ((ArchiveException)e).H() == 447)
          throw new TransferException(e, 447, "Missing data.");
        if (e is ArchiveException && ((ArchiveException)e).H() == 304)
          throw new TransferException(e, 304, ArchiveException.k(e));
        else 
        {
          throw new TransferException(e,10196,"Signature is not a correct PKCS7 signature.");
        }
      }
    }

    // METHODS

    // CMS SIGNED DATA EXTRACTION 

    public async Task CompleteAsync() 
    { 
      // Order matters: leftover pemCutter data goes through the chunk path first, then buffered
      // encapsulated content is digested, then the detached signature is parsed, then
      // contentReader data is digested. Only after all of that are the digests finished.
      try 
      {
        byte[] arrData = this.pemCutter.I();

        if (arrData != null) 
        {
          await this.ProcessChunkAsync(arrData, 0, arrData.Length);
        }

        // flush the buffered encapsulated content when no content reader is set
        if (this.encapsulatedLength > 0 && this.contentReader == null) 
        {
          UpdateDigests(this.encapsulatedBuffer, 0, this.encapsulatedLength); 
          await this.contentSink.Bx(this.encapsulatedBuffer,0,this.encapsulatedLength,true);
        }
        // Verify detached signature if present
        if (this.boundary.Length != 0) 
        {
          Log(this.logger,3,"VERIFY","Detach message signature:  (" + this.detachedSignature.Length + ") " + StringUtils.nT(this.detachedSignature));
          // The decoded signature is what parser.e parses; in multipart mode the digests cover
          // only the streamed content part, never the signature.
          this.detachedSignature = DecodeSignature(this.detachedSignature);
          this.parser.e(this.detachedSignature);
        }
        // Pass them to the downcalling layer to be verified
        if (this.contentReader != null) 
        {
          byte[] arrChunk;
          int yz;
          arrChunk = new byte[65536];
          // Reads until Vu returns 0 or less; every piece is forwarded with false, so this loop
          // never makes the final write.
          while ((yz = await this.contentReader.Vu(arrChunk)) > 0)
          {
            UpdateDigests(arrChunk, 0, yz);
            await this.contentSink.Bx(arrChunk,0,yz,false);
          }
          arrChunk = null;
        }

        SignerParams aq;
        // Each digest is finished exactly once here; hashes that were never created pass null
        // through.
        aq = await this.VerifySignersAsync(this.parser, this.errorServer,
                          this.FinishDigest(this.md5Hash),
                          this.FinishDigest(this.sha1Hash),
                          this.FinishDigest(this.sha256Hash),
                          this.FinishDigest(this.sha384Hash),
                          this.FinishDigest(this.sha512Hash),
                          this.FinishDigest(this.sha224Hash)
                         );

        // Copies the result out for the getters: Title is the hash name, Content the computed
        // digest, Location the capabilities, Comment the signature algorithm name and Label the
        // signing time.
        this.hashAlgorithm = aq.Title;
        this.content   = aq.Content;
        this.signerCert = aq.Certificate;
        this.smimeCapabilities = aq.Location;
        this.signatureAlgorithm   = aq.Comment;
        this.signingTime   = aq.Label;
      }
      catch (Exception sz) 
      {
        // ArchiveException keeps the values of H() and Y(); anything else becomes code 10196.
        if (sz is ArchiveException) 
        {  
          ArchiveException sy = (ArchiveException)sz;
          throw new TransferException(sy,
                        sy.H(),
                        sy.Y());
        }
        throw new TransferException(sz,10196,ArchiveException.k(sz));
      }
    }

    /// <summary>
    /// Verifies a complete signature held in rawData. With detached true, contentBytes must already
    /// be the digest, because it is passed as the hash for every algorithm; otherwise contentBytes
    /// is hashed with all six algorithms. It also rebuilds embeddedCerts and may add to
    /// matchedCerts on this instance.
    /// </summary>
    public async Task<SignerParams> VerifyDataAsync(byte[] contentBytes, byte[] rawData, bool detached)
    {
      try 
      {
        CompressedData packetizer;

        // Built with null instead of this instance, so the streaming parser's state is left alone.
        packetizer = new CompressedData(null);
        packetizer.e(rawData);
        
        // If contentBytes unspecified, and this is pkcs7 signed data take the encapsulated content
        if (contentBytes == null && packetizer.S is pU)
        {
          pU p1;
          p1 = (pU)packetizer.S;
          // Only encapsulated content of type pT is taken; otherwise contentBytes stays null.
          if (p1.eem.S is pT)
          {
            contentBytes = ((pT)p1.eem.S).Y();
          }
          p1 = null;
        }
        SignerParams jHash;
        if (detached)
        {
          // the given bytes are used as the hash for every algorithm
          jHash = await this.VerifySignersAsync(packetizer, this.errorServer, contentBytes, contentBytes, contentBytes, contentBytes, contentBytes, contentBytes);
        }
        else
        {
          // compute every supported hash of the content
          jHash = await this.VerifySignersAsync(packetizer, this.errorServer,
                      Gx.Q("md5",    contentBytes),
                      Gx.Q("sha1",   contentBytes),
                      Gx.Q("sha-256",contentBytes),
                      Gx.Q("sha-384",contentBytes),
                      Gx.Q("sha-512",contentBytes),
                      Gx.Q("sha-224", contentBytes));
         }
        return jHash;
      }
      catch (Exception ex) 
      {
        if (ex is ArchiveException) 
        {
          ArchiveException  exx = (ArchiveException)ex;
          throw new TransferException(exx,
                        exx.H(),
                        exx.Y());
        }
        else 
        {
          throw new TransferException(ex,10196,ArchiveException.k(ex));
        }
      }
    }
           
    /// <summary>
    /// Checks the parsed structure, then verifies one signer or tries several in turn; each
    /// computed hash argument may be null when that hash was not created.
    /// </summary>
    private async Task<SignerParams> VerifySignersAsync(CompressedData packetizer,
                                     EEb errorServer,
                                     byte[] computedHashFromPkgExtMD,
                                     byte[] computedHashFromPkgExtSha1,
                                     byte[] computedHashFromPkgExtSha256,
                                     byte[] computedHashFromPkgExtSha384,
                                     byte[] computedHashFromPkgExtSha512,
                                     byte[] computedHashFromPkgExtSha224)
    {
      pU var_pkSignedData;
      TransferException szBadSignatureException;
      // An incompletely parsed structure fails with code 447 before any other check.
      if (!packetizer.cpp)
      {
        throw new TransferException(447,"No more data.");
      }
      if (!(packetizer.edy.Y is pU))
      {
        throw new TransferException(10196,"Signature is not a correct PKCS7 signature.");
      }
      var_pkSignedData = (pU)packetizer.edy.Y;
      // Extracted before the signer count checks, so the certificates are available even when a
      // later check fails.
      this.embeddedCerts = this.ExtractCertificates(var_pkSignedData);
      // At least one SignerInfo is required; several are allowed and tried below.
      if (!(var_pkSignedData.een.Y() > 0)) 
      {
        throw new TransferException(10196,"Message was signed by multiple signers, or none.");
      }
      // Exactly one digest algorithm must be listed, because VerifySignerInfoAsync compares every
      // signer against entry 0.
      if (!(var_pkSignedData.eel.Y() == 1)) 
      {
        throw new TransferException(10196,"Signed message contained multiple message digests, or else none.");
      }

      // when verification is skipped, only report the signer certificates
      if (this.skipVerification && errorServer != null) 
      {
        // The skip also needs errorServer; with errorServer null, full verification runs even when
        // skipping was requested.
        this.FireCertStoreEvents(var_pkSignedData);
        return new SignerParams();
      }
      else 
      {
        // logging failures do not stop the verification
        try 
        {
          SignedMimeVerifier.LogCertificates(this.logger,"VERIFY",var_pkSignedData);
          
          SignedMimeVerifier.LogSignerInfos(this.logger,"VERIFY",var_pkSignedData);
        }
        catch (Exception) 
        {
        }
        if (var_pkSignedData.een.Y() == 1)
        {
          SignerParams e;
          e = await this.VerifySignerInfoAsync(packetizer,
                                0,
                                errorServer,
                                computedHashFromPkgExtMD,
                                computedHashFromPkgExtSha1,
                                computedHashFromPkgExtSha256,
                                computedHashFromPkgExtSha384,
                                computedHashFromPkgExtSha512,
                                computedHashFromPkgExtSha224
                                );
          return e;
        }
        else
        {
          // try each signer in turn; report the first signer's failure if none verifies
          int n;
          // Example with three signers: index 0 fails and index 1 passes, so index 1's result is
          // returned. If all fail, index 0's exception is thrown. Catching only TransferException
          // is enough, since VerifySignerInfoAsync turns every failure into one.
          szBadSignatureException=null;
          n = 0;
    
          while ((n < var_pkSignedData.een.Y() ))

          {
            try 
            {
              SignerParams e;
              e = await this.VerifySignerInfoAsync(packetizer,
                                    n,
                                    errorServer,
                                    computedHashFromPkgExtMD,
                                    computedHashFromPkgExtSha1,
                                    computedHashFromPkgExtSha256,
                                    computedHashFromPkgExtSha384,
                                    computedHashFromPkgExtSha512,
                                    computedHashFromPkgExtSha224
                                    );
              return e;
            }
            catch (TransferException cdl)
            {
              if (n == 0) szBadSignatureException = cdl;
            }
            n++;
          }
          throw szBadSignatureException;
        }
      }    
    }

    /// <summary>
    /// Reports each signer's issuer, serial number, key identifier and certificate to errorServer.P
    /// without checking any signature. Only embeddedCerts is searched, with fstrict false. certData
    /// starts as Constants.ajx and is replaced by cert.nk() when a match is found.
    /// </summary>
    private void FireCertStoreEvents(pU pkSignedData)
    {
      string issuer;
      string serialNumber;
      byte[] certData = Constants.ajx;
      byte[] keyId;
      for (int i = 0; i < pkSignedData.een.Y(); i++)
      {
        pm signerInfo;
        signerInfo = (pm)pkSignedData.een.m(i);
        issuer = KeyFormatter.c(signerInfo.eei.k.k);
        serialNumber = StringUtils.nT(signerInfo.eei.edr.cpl);
        keyId = signerInfo.p.cpl;
        ArchiveException[] error = new ArchiveException[1];
        CertificateRef cert;
        cert = FindCertificate(issuer, serialNumber, keyId, this.embeddedCerts, false, this.logger, error);
        if (error[0] != null) throw error[0];
        if (cert != null) certData = cert.nk();
        if (this.errorServer != null) this.errorServer.P(issuer, serialNumber, StringUtils.nT(keyId), certData);
      }
    }

    // STATIC CMS SECURITY CHECKS 

    public static void LogCertificates(ILogger log, string source, pU pkSignedData)
    {
      // Does nothing unless the logger exists, RV() is at least 2 and Ri() is true. Each
      // certificate is logged as a plain certificate (H) or an extended one (S); an entry with
      // neither gets only its BEGIN and END lines.
      if ((log != null) && (log.RV() >= 2) && log.Ri()) 
      {
        SignedMimeVerifier.Log(log,2,source,"Certificate count: " + pkSignedData.I.Y());
        for (int i = 0; i < pkSignedData.I.Y(); i++)
        {
          pk cert;
          cert = (pk)pkSignedData.I.m(i);
          SignedMimeVerifier.Log(log,2,source,"-----BEGIN Certificate " + i + "-----");
          if (cert.H != null)
          {
            SignedMimeVerifier.Log(log,2,source,"CertInfoType Certificate");
            SignedMimeVerifier.LogCertificate(log,source,cert.H);
          }
          else if (cert.S != null) // ExtendedCertificateAndCertificate
          {
            SignedMimeVerifier.Log(log,2,source,"CertInfoType ExtendedCertificate");
            BuildAddressRequest etc;
            etc = cert.S;
            SignedMimeVerifier.Log(log,2,source,"CMSVersion      : " + etc.Y.Y.k);
            SignedMimeVerifier.LogCertificate(log,source,etc.Y.S);
            SignedMimeVerifier.Log(log,2,source,"UnauthAttributes: " + StringUtils.nT(etc.Y.p.cpl));
            SignedMimeVerifier.Log(log,2,source,"SignatureAlg    : " + etc.p.k.H + " (" + KeyFormatter.PE(etc.p.k.H) + ")");
            SignedMimeVerifier.Log(log,2,source,"SignatureVal    : (" + etc.e.cpl.Length + " bytes) " + StringUtils.nT(etc.e.cpl));
          }
          Log(log,2,source,"-----END Certificate " + i + "-----");
        }
      }
    }

    /// <summary>
    /// Uses the same gate as LogCertificates; unique IDs and extensions are logged only when their
    /// Y() check holds.
    /// </summary>
    private static void LogCertificate(ILogger log, string source, CC cert)
    {
      if ((log != null) && (log.RV() >= 2) && log.Ri())
      {
        CA x1;
        x1 = cert.H;
        SignedMimeVerifier.Log(log,2,source,"Version          : " + ((Cw)x1.S.Y).k);
        SignedMimeVerifier.Log(log,2,source,"Issuer           : " + KeyFormatter.PS(KeyFormatter.c(x1.eea.k)));
        SignedMimeVerifier.Log(log,2,source,"SerialNumber     : " + StringUtils.nT(x1.Y.cpl));
        SignedMimeVerifier.Log(log,2,source,"Subject          : " + KeyFormatter.c(x1.n.k));
        SignedMimeVerifier.Log(log,2,source,"ValidityFrom     : " + x1.B.Y.o());
        SignedMimeVerifier.Log(log,2,source,"ValidityTo       : " + x1.B.n.o());
        SignedMimeVerifier.Log(log,2,source,"PublicKeyAlg     : " + x1.eeb.Y.k.H + KeyFormatter.PD(x1.eeb.Y.k.H));
        if (x1.H.Y()) SignedMimeVerifier.Log(log,2,source,"IssuerUniqueID   : " + StringUtils.nT(x1.H.cpl));
        if (x1.P.Y()) SignedMimeVerifier.Log(log,2,source,"SubjectUniqueID  : " + StringUtils.nT(x1.P.cpl));
        if (x1.eec.Y()) SignedMimeVerifier.Log(log,2,source,"Extensions       : " + StringUtils.nT(x1.eec.cpl));
        SignedMimeVerifier.Log(log,2,source,"SignatureAlg     : " + cert.B.k.H + " (" + KeyFormatter.PE(cert.B.k.H) + ")");
        SignedMimeVerifier.Log(log,2,source,"SignatureVal     : (" + cert.S.cpl.Length + " bytes) " + StringUtils.nT(cert.S.cpl));
      }
    }

    /// <summary>
    /// The signer is identified by key identifier when one is present, otherwise by issuer and
    /// serial. Only the first value of each signed attribute is logged, and the message-digest
    /// value is passed through an Ix first so the digest bytes are shown.
    /// </summary>
    public static void LogSignerInfos(ILogger log, string source, pU pkSignedData)
    {
      if ((log != null) && (log.RV() >= 2) && log.Ri()) 
      {
        SignedMimeVerifier.Log(log,2,source,"SignerInfo count : " + pkSignedData.een.Y());
        for (int i = 0; i < pkSignedData.een.Y(); i++)
        {
          pm var_PKCS7SignerInfo;
          var_PKCS7SignerInfo = (pm)pkSignedData.een.m(i);
          SignedMimeVerifier.Log(log,2,source,"-----BEGIN SignerInfo " + i + "-----");
          SignedMimeVerifier.Log(log,2,source,"CMSVersion   : " + var_PKCS7SignerInfo.K.k);
          // SignerIdentifier            
          if (var_PKCS7SignerInfo.p.cpl.Length != 0)
          {
            SignedMimeVerifier.Log(log,2,source,"SubjectKeyIdentifier : " + StringUtils.nT(var_PKCS7SignerInfo.p.cpl));
          }
          else 
          {
            SignedMimeVerifier.Log(log,2,source,"Issuer       : " + KeyFormatter.c(var_PKCS7SignerInfo.eei.k.k));
            SignedMimeVerifier.Log(log,2,source,"SerialNumber : " + StringUtils.nT(var_PKCS7SignerInfo.eei.edr.cpl));
          }
          SignedMimeVerifier.Log(log,2,source,"DigestAlg    : " + var_PKCS7SignerInfo.B.k.H + " (" + Av.m(var_PKCS7SignerInfo.B.k.H) + ")");
          if (((oJ)var_PKCS7SignerInfo.S).Y()) 
          {
            // there are signed attributes
            for (int j = 0; j < var_PKCS7SignerInfo.S.Y(); j++) 
            {
              Ar attrib;
              attrib = (Ar)var_PKCS7SignerInfo.S.m(j);
              oJ attvalaa;
              attvalaa = attrib.W.m(0);
              if (attrib.t.H.Equals("1.2.840.113549.1.9.4")) 
              {
                Ix md;
                md = new Ix();
                md.e(attvalaa.n());
                SignedMimeVerifier.Log(log,2,source,"Signed digest: " + StringUtils.nT(md.cpl));

              }
              else 
              {
                SignedMimeVerifier.Log(log,2,source,"SignedAttr " + j + " : (" + attrib.t.H + ") " + StringUtils.nT(attvalaa.n()));
              }
            }
          }
          SignedMimeVerifier.Log(log,2,source,"SignatureAlg : " + var_PKCS7SignerInfo.R.k.H + " (" + KeyFormatter.PE(var_PKCS7SignerInfo.R.k.H) + ") ");
          // Now, for RSASSA-PSS, there are many parameters relating to the digital signature..
          if (var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.10")) 
          {
            Ch p;
            p = (Ch)var_PKCS7SignerInfo.R.S;
            SignedMimeVerifier.Log(log,2,source,"PSS sigAlgorithm:     " + p.S.k.H);
            SignedMimeVerifier.Log(log,2,source,"PSS maskGenAlgorithm: " + p.eef.S.k.H);
            SignedMimeVerifier.Log(log,2,source,"PSS saltLength:       " + p.p.k);
          }
          SignedMimeVerifier.Log(log,2,source,"SignatureVal : (" + var_PKCS7SignerInfo.eej.cpl.Length + " bytes) " + StringUtils.nT(var_PKCS7SignerInfo.eej.cpl));
          if (var_PKCS7SignerInfo.eek.Y()) 
          {
            SignedMimeVerifier.Log(log,2,source,"UnsignedAttrs:  (" + var_PKCS7SignerInfo.eek.cpl.Length + " bytes) " + StringUtils.nT(var_PKCS7SignerInfo.eek.cpl));
          }
          SignedMimeVerifier.Log(log,2,source,"-----END SignerInfo " + i + "-----");
        }
      }
    }
 
    /// <summary>
    /// Verifies the signer info at the given index of the signed data block. 
    /// </summary>
    private async Task<SignerParams> VerifySignerInfoAsync(CompressedData packetizer,
                                  int n,
                                  EEb errorServer,
                                  byte[] computedHashFromPkgExtMD,
                                  byte[] computedHashFromPkgExtSha1,
                                  byte[] computedHashFromPkgExtSha256,
                                  byte[] computedHashFromPkgExtSha384,
                                  byte[] computedHashFromPkgExtSha512,
                                  byte[] computedHashFromPkgExtSha224)
    {
      // Runs the checks in a fixed order: digest algorithm agreement, signature algorithm,
      // certificate lookup, optional revocation check, digest selection, signed attributes, and
      // finally the signature itself. Every failure leaves as a TransferException, which
      // VerifySignersAsync relies on when trying several signers.
      try 
      {
        SignerParams jHash;
        jHash = new SignerParams();
        pU PKSignedData;
        pw hA;
        pm var_PKCS7SignerInfo;
        PKSignedData = (pU)packetizer.edy.Y;
        hA = (pw)PKSignedData.eel.m(0);
        var_PKCS7SignerInfo = (pm)PKSignedData.een.m(n);
        // The signer's digest algorithm must equal hA, because the computed digest is chosen from
        // hA below.
        if (!(var_PKCS7SignerInfo.B.k.H.Equals(hA.k.H)))
        {
          throw new TransferException(10220,"Mismatch in message digest algorithm information.");
        }
        jHash.Comment = Av.o(var_PKCS7SignerInfo.R.k.H);
        // Only PSS supplies a salt length; otherwise saltLength stays -1 when it is passed to
        // NJ.w.
        Boolean fPSS = var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.10");
        int saltLength=-1;
        if (fPSS)
        {
          Ch p;
          p = (Ch)var_PKCS7SignerInfo.R.S;
          saltLength = p.p.k;
        }
        else if (this.requirePss) 
        {
          // If explicit PSS check is desired, fail it.
          throw new ArchiveException(10192,"S/MIME message was not signed with RSASSA-PSS.");
        }
        // Accepts a fixed list of signature algorithm identifiers plus PSS; anything else fails
        // with 10220 naming the identifier.
        if
        (!(
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.1") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.4") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.5") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.11") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.12") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.13") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.113549.1.1.14") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.10045.2.1") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.10045.4.1") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.10045.4.3.1") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.10045.4.3.2") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.10045.4.3.3") ||
          var_PKCS7SignerInfo.R.k.H.Equals("1.2.840.10045.4.3.4") ||
          fPSS))
        {
          throw new TransferException(10220,"Message digest was encrypted with unknown algorithm: " + var_PKCS7SignerInfo.R.k.H);
        }
        byte[] decodedSignerInfoSerial;
        String szSerialNum;
        byte[] decodedSignature;
        String szIssuer;
        byte[] decodedSignerInfoKeyId;
        decodedSignerInfoSerial = var_PKCS7SignerInfo.eei.edr.cpl;
        // Uppercased with the invariant culture, so errorServer and the error messages get one
        // consistent form.
        szSerialNum = StringUtils.nT(decodedSignerInfoSerial).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        decodedSignature = var_PKCS7SignerInfo.eej.cpl;
        szIssuer = KeyFormatter.c(var_PKCS7SignerInfo.eei.k.k);
        decodedSignerInfoKeyId = var_PKCS7SignerInfo.p.cpl;

        ArchiveException[] y = new ArchiveException[1];

        CertificateRef vz;

        // Look in the certificates bundled in the SignerCertificates parameter
        SignedMimeVerifier.Log(this.logger, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + ((this.signerCerts == null) ? 0 : this.signerCerts.Count));
        // Lookup order: SignerCerts first (strict), the embedded certificates only when no
        // SignerCerts were given, then SignerCerts again if still unmatched. Supplying SignerCerts
        // therefore keeps embedded certificates out of the match.
        vz = FindCertificate(szIssuer, szSerialNum, decodedSignerInfoKeyId, this.signerCerts, true, this.logger,y);
        if ((vz == null) && ((this.signerCerts == null) || (this.signerCerts.Count == 0)))
        {
          SignedMimeVerifier.Log(this.logger, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + KeyFormatter.PS(szIssuer) + ")");
          vz = FindCertificate(szIssuer, szSerialNum, decodedSignerInfoKeyId, this.embeddedCerts, false, this.logger, y);
        }

        // pass the signer certificate to the cert store event
        if (errorServer != null)
        {
          byte[] certData;
          // With no match, Constants.ajx is reported instead; the event fires before the
          // missing-certificate errors below.
          certData = StringUtils.d(vz == null ? Constants.ajx : vz.nP());
          errorServer.P(szIssuer, szSerialNum, StringUtils.nT(decodedSignerInfoKeyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), certData);
          certData = null;
        }

        if (vz == null)
        {
          SignedMimeVerifier.Log(this.logger, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
          vz = FindCertificate(szIssuer, szSerialNum, decodedSignerInfoKeyId, this.signerCerts, true, this.logger, y);
        }
        // A lookup exception stored in y wins. Otherwise the code is 10201 when SignerCerts were
        // given, 10198 when there are neither SignerCerts nor embedded certificates, and 10201
        // when only embedded ones exist. Example: no SignerCerts and two non-matching embedded
        // certificates give 10201 "Could not find...".
        if (vz == null) 
        {
          if (y[0] != null) throw y[0];
          if ((this.signerCerts != null) && (this.signerCerts.Count > 0))
          { // This means that certs were provided, just not the right one found.
            throw new TransferException(10201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + szSerialNum + ".");
          }
          else if ((this.embeddedCerts == null) || (this.embeddedCerts.Count == 0))
          { // Return indicating that a certificate was not supplied. There was also no certificate material in the signature
            throw new TransferException(10198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + szSerialNum + ".");
          }
          else
          { // no cert found in signer certs, the signing cert was not provided
            throw new TransferException(10201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + szSerialNum + ".");
          }
        }
        SignedMimeVerifier.Log(this.logger, 1, "VERIFY", "Matched Issuer      : " + KeyFormatter.PS(szIssuer));
        SignedMimeVerifier.Log(this.logger, 1, "VERIFY", "Matched SerialNumber: " + StringUtils.nT(var_PKCS7SignerInfo.eei.edr.cpl));

        // collect the embedded certificates that follow the signer's certificate
        Boolean fFoundit;
        fFoundit = false;
        // Certificates after the signer's own, compared by kx(), go into matchedCerts. Example:
        // embedded [A, B, C] with signer B adds only C; a signer found only in SignerCerts adds
        // nothing.
        for (int q = 0; q < this.embeddedCerts.Count; q++)
        {
          CertificateRef var_cert;
          var_cert = (CertificateRef)this.embeddedCerts[q];
          if (fFoundit) this.matchedCerts.Add(var_cert);
          if (var_cert.kx().Equals(vz.kx())) fFoundit = true;
        }
        // check for revocation if requested
        if (this.validateChain)
        {
          string[] requestUrl;
          string[] responseText;
          string urlList;
          uint ret;
          requestUrl = new string[1];
          responseText = new string[1];
          urlList = "";
          // urlList holds each matched certificate's ns() value, passed through StringUtils.nK, on
          // its own line ending in CRLF.
          for (int urlListIndex=0; urlListIndex < this.matchedCerts.Count; urlListIndex++) 
          {
            // add the urls to the url list
            urlList += StringUtils.nK(((CertificateRef)this.matchedCerts[urlListIndex]).ns()) + "\r\n";
          }

          // A request URL for which StringUtils.ny is false is reported as error 280. Any return
          // other than EmptyMarker.I fails verification with 280 and the response text.
          ret = await KeyFormatter.w(vz, urlList, "", "", 0, requestUrl, responseText);
          if (errorServer != null)
          {
            if (!StringUtils.ny(requestUrl[0])) 
            {
              errorServer.FireError(280, requestUrl[0]);
            }
          }
          if (ret != EmptyMarker.I) 
          {
            throw new ArchiveException(280, responseText[0]);
          }
          requestUrl = null;
          responseText = null;
          urlList = null;
        }
        
        // Get the message digest info
        String digestAlgOid;
        
        // The value Av.k gives for the digest identifier is matched against undashed names, while
        // Title gets the dashed spelling; the matching precomputed digest becomes Content.
        digestAlgOid = Av.k(hA.k.H);
        if (digestAlgOid.Equals("md5"))  
        {
          jHash.Title = "md5";
          jHash.Content = computedHashFromPkgExtMD;
        }
        else if (digestAlgOid.Equals("sha1"))
        {
          jHash.Title = "sha1";
          jHash.Content = computedHashFromPkgExtSha1;
        }
        else if (digestAlgOid.Equals("sha256"))
        {
          jHash.Title = "sha-256";
          jHash.Content = computedHashFromPkgExtSha256;
        }
        else if (digestAlgOid.Equals("sha384"))
        {
          jHash.Title = "sha-384";
          jHash.Content = computedHashFromPkgExtSha384;
        }
        else if (digestAlgOid.Equals("sha512"))
        {
          jHash.Title = "sha-512";
          jHash.Content = computedHashFromPkgExtSha512;
        }
        else if (digestAlgOid.Equals("sha224"))
        {
          jHash.Title = "sha-224";
          jHash.Content = computedHashFromPkgExtSha224;
        }
        else
        {
          throw new TransferException(10196,"Unsupported hash algorithm: " + hA.k.H);
        }

        byte[] myShaDigest;
        byte[] toEncrypt;

        // Despite the name, this is the computed digest for whichever algorithm was selected
        // above.
        myShaDigest = StringUtils.b(jHash.Content);
        SignedMimeVerifier.Log(this.logger, 2, "VERIFY", "Computed hash: " + StringUtils.nT(myShaDigest));

        toEncrypt = null;

        // Without signed attributes the signature covers the content digest directly. With them,
        // it covers the digest of the re-tagged attribute encoding, and the message-digest
        // attribute must then equal the content digest.
        if (!var_PKCS7SignerInfo.S.cpn)  //no auth attributes
        {
          toEncrypt = myShaDigest;
        }
        else
        {
          byte[] authAttributesEncoded;
          authAttributesEncoded = var_PKCS7SignerInfo.S.n();
          // RFC2630 section 5.4 requires that the 0xa0 IMPLICIT tag on authenticated attrs
          // be replaced by the EXPLICIT set value to generate the digest to sign.
          authAttributesEncoded[0] = 0x31;
          // The attributes are digested with the same algorithm hA that the signer declared.
          toEncrypt = SignedMimeVerifier.ComputeDigest(authAttributesEncoded,hA.k.H);
          bool digestFound;
          digestFound = false;
          for (int soa = 0; soa < var_PKCS7SignerInfo.S.Y(); soa++)
          {
            // check the msg-digest attrib against myShaDigest (else the signed value isn't valid)
            if (((Ar)var_PKCS7SignerInfo.S.m(soa)).t.H.Equals("1.2.840.113549.1.9.4"))
            {
              Ab valA;
              valA = ((Ar)var_PKCS7SignerInfo.S.m(soa)).W;
              // The message-digest attribute must carry exactly one value.
              if (!(valA.Y() == 1))
              {
                throw new TransferException(10196,"Could not find Message Digest in authenticatedAttributes.");
              }
              oJ var_PKCS7Value;
              var_PKCS7Value = valA.m(0);
              Ix inSig;
              inSig = new Ix();
              inSig.e(var_PKCS7Value.n());
              byte[] inSigO;
              inSigO = inSig.cpl;
              if (!SignedMimeVerifier.BytesEqual(inSigO,myShaDigest))
              {
                throw new TransferException(10196,"Message digest mismatch in signature.");
              }
              digestFound = true;
              valA = null;
              var_PKCS7Value = null;
              inSig = null;

            }
            else if (((Ar)var_PKCS7SignerInfo.S.m(soa)).t.H.Equals("1.2.840.113549.1.9.15")) 
            {
              // S/MIME capabilities
              Ab valA;
              valA = ((Ar)var_PKCS7SignerInfo.S.m(soa)).W;
              // Capabilities and signing time are optional and read from the first value only; an
              // empty value set is skipped.
              if (!(valA.Y() < 1)) 
              {
                oJ var_PKCS7Value;
                var_PKCS7Value = valA.m(0);
                jHash.Location = SignedMimeVerifier.ParseSmimeCapabilities(var_PKCS7Value.cpl);
                var_PKCS7Value = null;
              }
              valA = null;
            }
            else if (((Ar)var_PKCS7SignerInfo.S.m(soa)).t.H.Equals("1.2.840.113549.1.9.5"))
            {
              // handle the signing time, if present
              Ab valA;
              valA = ((Ar)var_PKCS7SignerInfo.S.m(soa)).W;
              if (!(valA.Y() < 1)) 
              {
                oJ var_PKCS7Value;
                var_PKCS7Value = valA.m(0);
                Im etim;
                etim = new Im();
                etim.e(var_PKCS7Value.n());
                try
                {
                  // A signing time that cannot be converted is reported and logged but does not
                  // fail verification.
                  jHash.Label = etim.o();
                }
                catch (ArchiveException eo)
                {
                  // report it and continue
                  if (errorServer != null) errorServer.FireError(10192,eo.Y());
                  SignedMimeVerifier.Log(this.logger,1,"VERIFY",eo.Y());
                }
                var_PKCS7Value = null;
                etim = null;
              }
              valA =  null;
            }
          } // end for each signed attribute
          // With signed attributes present, a missing message-digest attribute is fatal even if
          // the signature would pass.
          if (!digestFound)
          {
            throw new TransferException(10196,"Unable to find message digest in signature.");
          }
          authAttributesEncoded = null;
        } // end if has authenticated attributes

        bool fIsSignatureValid;
        
        // NJ.w runs with true first and, only if that fails, again with false; success in either
        // call is accepted.
        fIsSignatureValid = NJ.w(vz,decodedSignature,toEncrypt, digestAlgOid, fPSS, saltLength, true);
        if (!fIsSignatureValid)
        {
          fIsSignatureValid = NJ.w(vz,decodedSignature, toEncrypt, digestAlgOid, fPSS, saltLength, false);
        }
        if (!(fIsSignatureValid))
        {
          throw new TransferException(10196,"Signature is not valid.");
        }
        // The certificate is recorded only after every check has passed.
        jHash.Certificate = vz;
        SignedMimeVerifier.Log(this.logger, 2, "VERIFY", "Matched SignerInfo index: " + n);
        return (jHash);
      } // End processing signers
      catch (Exception ex) 
      {
        if (ex is ArchiveException)
        {
          ArchiveException exi;
          exi = (ArchiveException)ex;
          throw new TransferException(exi,
                        exi.H(),
                        exi.Y());
        }
        else 
        {  
          throw new TransferException(ex,10196,ArchiveException.k(ex));
        }
      }
    }

    // CMS AUXILIARY
    private EntryList ExtractCertificates(pU PKSignedData)
    {
      // Entries in neither form are reported through FireError and skipped, so the list can be
      // shorter than the certificate count in the signature.
      EntryList al;
      al = new EntryList();
      for (int a = 0; a < PKSignedData.I.Y(); a++)
      {
        pk pkC;
        pkC = (pk)PKSignedData.I.m(a);
        if (pkC.H !=  null) 
        {
          al.Add(new CertificateRef(pkC.H.n()));
        }
        else if (pkC.S != null)
        {
          al.Add(new CertificateRef(pkC.S.Y.S.n()));
        }
        else 
        {
          if (this.errorServer != null)
          {
            this.errorServer.FireError(10196,"Signed content contained an empty certificate.");
          }
        }
      }
      return al;
    }


    /// <summary>
    /// Returns the first candidate matching by issuer and serial or by key identifier. With fstrict
    /// set and no match, the first candidate whose ni() is "*" is tried with E(p, n); if that
    /// throws, exceptOut[0] gets a 10201 error and null is returned. A null or empty list returns
    /// null at once, and exceptOut is written on no other path.
    /// </summary>
    private CertificateRef FindCertificate(string p, string n, byte[] keyId, EntryList personCertificates, bool fstrict, ILogger log, ArchiveException[] exceptOut) 
    {
      if ((personCertificates == null) || (personCertificates.Count == 0)) 
      {
        return null;
      }
      CertificateRef personCertificate;
      personCertificate = null;
      // Passed through KeyFormatter.PS, as each candidate's issuer is below, so both sides are
      // compared in the same form.
      p = KeyFormatter.PS(p);

      for (int h = 0; h < personCertificates.Count; h++)
      {
        CertificateRef personCert;
        personCert = (CertificateRef)personCertificates[h];
        if (log != null && log.RV() >= 2 && log.Ri())
        {
          ByteBuffer3 s11;
          s11 = new ByteBuffer3();
          s11.c("SignerCert issuer: %s, serialNumber: %s\r\n", new object[] {
           KeyFormatter.PS(personCert.ne()),
           personCert.kx()});
          s11.p("SignerInfo issuer: %s, serialNumber: %s",new object[] {
           KeyFormatter.PS(p),
           n});
          Log(log,2,"VERIFY",s11.xw());
        }
        // pad to an even # of digits
        string l;
        l = personCert.kx();
        // Example: kx() "ABC" becomes "0ABC"; both serials then go through StringUtils.nE before
        // KeyFormatter.Yu compares them.
        l = ((l.Length % 2 == 1) ? "0" + l : l);

        // Operator precedence groups this as (issuer and serial match) or (non-empty key
        // identifier equals nv()), so a key identifier alone is enough.
        if ((personCert != null) &&
            (KeyFormatter.PS(personCert.ne()).Equals(p) && KeyFormatter.Yu(StringUtils.nE(n),StringUtils.nE(l)) ||
             ((keyId != null) && (keyId.Length != 0) && SignedMimeVerifier.BytesEqual(personCert.nv(),keyId))
            ))
        { // we found the cert we're looking for
          personCertificate = personCert;
          break;
        }
       }

      // ok, so we didn't find it in the supplied list, but what about when they just wanted to use the first cert
      if (fstrict && personCertificate == null) 
      {
        for (int j11 = 0; j11 < personCertificates.Count; j11++)
        {
          CertificateRef personCert;
          personCert = (CertificateRef)personCertificates[j11];
          if (personCert != null && personCert.ni().Equals("*")) 
          {
            try 
            {
              personCert.E(p,n);
            }
            catch (Exception)
            {
              // store the exception away first
              exceptOut[0] = new TransferException(10201,"The certificate was not found in the specified store. The expected certificate's serial number is: " + n + ".");
              return null;
            }
            personCertificate = personCert;
            break;
          }
        }
      }
      return personCertificate;
    }

    /// <summary>
    /// Walks the elements one by one, taking kC() + S() as each element's full size, and stops at
    /// the first element whose tag lacks bit 16 or that runs past the end. Each element's
    /// identifier from kw() goes through KeyFormatter.PD, duplicates are dropped and the rest
    /// joined with commas. Example: elements naming X, Y, X give "X,Y"; empty input gives "".
    /// </summary>
    private static string ParseSmimeCapabilities(byte[] b)
    {
      EntryList vec = new EntryList();
      byte[] next;
      while (b.Length != 0)
      {
        // get the tlv 
        Qv var_dataTLV;
        var_dataTLV = new Qv(b);
        var_dataTLV.kd();
        if ((var_dataTLV.d() & 16) != 16)
        {
          // next element is not a sequence
          break;
        }
        if ((var_dataTLV.kC() + var_dataTLV.S()) > b.Length)
        {
          // not all bytes are there
          break;
        }
        next = new byte[var_dataTLV.kC() + var_dataTLV.S()];
        byte[] remain;
        remain = new byte[b.Length - next.Length];
        System.Array.Copy(b,0,next,0,next.Length);
        System.Array.Copy(b,next.Length,remain,0,remain.Length);
        // and pull it out of the original.
        b = remain;
        // decode the element
        var_dataTLV = new Qv(next);
        var_dataTLV.v();
        String cap;
        cap = var_dataTLV.kw();
        String q;
        q = KeyFormatter.PD(cap); // convert capabilities oid to a string

        // add it to the list of capabilities to return
        Boolean bn;
        bn = false;
        for (int j = 0; j < vec.Count; j++)
        {
          if (vec[j].Equals(q))
          {
            bn = true;
            break;
          }
        }
        if (!bn) vec.Add(q);
      }
      string va;
      va = "";
      for (int k = 0; k < vec.Count; k++)
      {
        if (k == 0) va += vec[k]?.ToString();
        else va = va + "," + vec[k]?.ToString();
      }
      return va;
    }

    /// <summary>
    /// Once the buffered count plus count reaches 65536, the buffer and the new bytes are joined,
    /// digested, forwarded with false and the count reset to 0. Otherwise the bytes are copied in,
    /// which always fits because the count stays below 65536. Example: 65000 buffered plus 1000 new
    /// forwards 66000 bytes. CompleteAsync flushes the remainder.
    /// </summary>
    public async Task ProcessEncapsulatedAsync(byte[] arrData, int first, int count)
    {
      if ((this.encapsulatedLength+count) >= this.encapsulatedBuffer.Length) 
      {
        byte[] b1; 
        b1 = new byte[this.encapsulatedLength+count];
        System.Array.Copy(this.encapsulatedBuffer,0,b1,0,this.encapsulatedLength);
        System.Array.Copy(arrData,first,b1,this.encapsulatedLength,count);
        UpdateDigests(b1,0,b1.Length);

        if (this.logger != null && this.logger.RV() >= 3) SignedMimeVerifier.Log(this.logger,3,"VERIFY","Encapsulated content : " + StringUtils.nT(b1));
        await this.contentSink.Bx(b1, 0, b1.Length, false);
        this.encapsulatedLength = 0;
        b1 = null;
      }
      else 
      {
        System.Array.Copy(arrData,first,this.encapsulatedBuffer,this.encapsulatedLength,count);
        this.encapsulatedLength += count;
      }
    }
    
    /// <summary>
    /// HeaderUtil.Y parses the header text. For each Content-Type header, the parameters after the
    /// first ';' supply micalg and boundary, through HeaderParameter.M, for whichever is still
    /// empty, and the loop stops once both are set. A ';' at index 0 is ignored.
    /// </summary>
    private void ParseContentType(string strContentType, string[] strAlg, string[] strBoundary)
    {
      strAlg[0] = strBoundary[0] = ""; // init output parameters

      // mime decode contenttype header
      EntryList cttHeaders;
      cttHeaders = new EntryList();
      HeaderUtil.Y(cttHeaders, strContentType);

      for (int i = 0; i < cttHeaders.Count; i++) 
      {
        Header ctHeader;
        ctHeader = (Header)cttHeaders[i];
        if (ctHeader.o("Content-Type")) 
        {
          if (strAlg[0].Length <= 0 || strBoundary[0].Length <= 0) 
          {
            string cH;
            cH = ctHeader.S();
            int d;
            d = cH.IndexOf(';');
            if (d > 0)
            {
              EntryList parameters;
              parameters = HeaderParameter.Q(StringUtils.sf(cH, d + 1).Trim());
              if (!(strAlg[0].Length > 0)) strAlg[0] = HeaderParameter.M(parameters,"micalg");
              if (!(strBoundary[0].Length > 0)) strBoundary[0] = HeaderParameter.M(parameters,"boundary");
            }
          }

          if (strAlg[0].Length > 0 && strBoundary[0].Length > 0) 
          {
            // done.
            break;
          }
        }
      }
    }

    /// <summary>
    /// Two nulls are equal and a single null is not; otherwise the lengths and then every byte must
    /// agree.
    /// </summary>
    public static Boolean BytesEqual(byte[] a, byte[] b)
    {
      if (a == null && b == null) return true;
      else if (a == null || b == null) return false;
      if (!(a.Length == b.Length)) return false;
      for (int i = 0; i < a.Length; i++) if (!(a[i] == b[i])) return false;
      return true;
    }
    
    // CRYPTOGRAPHIC METHODS
    private static byte[] ComputeDigest(byte[] block, string algid)
    {
      // The result of Av.m for the identifier is the algorithm argument to Gx.Q; a
      // CryptographicException is rewrapped as an ArchiveException, which VerifySignerInfoAsync
      // then converts.
      try 
      {
        return Gx.Q(Av.m(algid), block);
      }
      catch (System.Security.Cryptography.CryptographicException ce)
      {
        throw new ArchiveException(ce);
      }
    }

    private static byte[] DecodeSignature(byte[] b)
    {
      // Checks up to the first 5000 bytes. If each lies between 0x2b and 0x7a or is a space, CR,
      // LF or tab, the input goes to StringUtils.J; the first byte outside that set sends it to
      // StringUtils.b instead. Example: 0x30 then 0x82 goes to StringUtils.b at the 0x82. Bytes
      // after 5000 are never checked.
      int m = 5000;
      if (b.Length < 5000) 
      {
        m = b.Length;
      }

      for (int i = 0; i < m; i++)
      {
        if (!(b[i] >= 0x2b || b[i] == 0x20 || b[i] == 0xd || b[i] == 0xa || b[i] == 0x9) || b[i] > 0x7a) 
        {
          return StringUtils.b(b);
        }
      }

      return StringUtils.J(b);
    }

    // Updates the hashes of all cryptographic algorithms with a chunk of data
    private void UpdateDigests(byte[] chunk)
    {
      UpdateDigests(chunk,0,chunk.Length);
    }

    /// <summary>
    /// Every created hash receives the same range, so they all stay in step. Every caller shown
    /// passes first as 0, so the copy TransformBlock writes into arrData at offset 0 covers the
    /// same bytes. Any failure becomes ArchiveException 10220.
    /// </summary>
    private void UpdateDigests(byte[] arrData, int first, int count)
    {
      try 
      {
        if (this.md5Hash != null) 
          this.md5Hash.TransformBlock(arrData, first, count, arrData, 0);
        if (this.sha1Hash != null) 
          this.sha1Hash.TransformBlock(arrData, first, count, arrData, 0);
        if (this.sha256Hash != null) 
          this.sha256Hash.TransformBlock(arrData, first, count, arrData, 0);
        if (this.sha384Hash != null) 
          this.sha384Hash.TransformBlock(arrData, first, count, arrData, 0);
        if (this.sha512Hash != null)
          this.sha512Hash.TransformBlock(arrData, first, count, arrData, 0);
        if (this.sha224Hash != null)
          this.sha224Hash.TransformBlock(arrData, first, count, arrData, 0);
      }
      catch (Exception) 
      {
        throw new ArchiveException(10220,"Unable to calculate message digest.");
      }
    }

    /// <summary>
    /// Closes the hash with an empty final block and then reads the value through CryptoHelper.W;
    /// CompleteAsync calls it once per hash.
    /// </summary>
    private byte[] FinishDigest(System.Security.Cryptography.HashAlgorithm ha)
    {
      if (ha == null) return null;
      // Complete the hash and retrieve the hash value
      try 
      {
        byte[] temp;
        temp = new byte[0];
        ha.TransformFinalBlock(temp, 0, 0);
      }
      catch (Exception) 
      {
        throw new ArchiveException(10220,("Unable to calculate message digest."));
      }
      return CryptoHelper.W(ha);
    }

    /// <summary>
    /// Every Constants.aka sequence is replaced by Constants.s first, then any remaining CR CR LF
    /// is replaced as well; null or empty input comes back unchanged.
    /// </summary>
    private static byte[] NormalizeLineEndings(byte[] arr)
    {
      if (arr == null || arr.Length == 0) return arr;
      // 0x0D0D0A
      ByteBuffer4 s;
      s = new ByteBuffer4();
      s.n(arr);
      s.G(Constants.aka,Constants.s);
      s.G(new byte[]{0xd, 0xd, 0xa}, Constants.s);
      return s.n();
    }

    /// <summary>
    /// Writes only when log is non-null, its RV() is at least l and Ri() is true, so every caller
    /// can call it with a null logger.
    /// </summary>
    private static void Log(ILogger log, int l, string source, string msg)
    {
      if ((log != null) && (log.RV() >= l) && log.Ri())
      {
        log.q(l,msg,source);
      }
    }
    #endregion
  }
}
