/*
 * Verifies S/MIME signed data that arrives in chunks, either as a multipart message with a
 * detached signature part or as an encoded PKCS7 blob that embeds the content. The constructor
 * reads the Content-Type header text for micalg and boundary and creates the needed hash objects.
 * processBuf or processBufAsync then takes each chunk: it digests the signed content and writes it
 * to the ContentWriter, and it either parses BER bytes through the shared Cerlist or, for
 * multipart input, collects the signature part. processFinalAsync must come last: it flushes
 * buffered data, finishes the digests, checks the signer against a matching certificate and stores
 * the results read by the getters. verifySignature performs the same check in one call for content
 * and signature held in memory.
 */
namespace lorrezo{
  using System;
  using System.Globalization;
  using System.Threading.Tasks;
	using System.Security.Cryptography;
	
	using nsoftware.IPWorksEncrypt;

  /// <summary>
  /// Holds per-message streaming state that no shown method resets, such as detachState, fBERBuf
  /// and fCertStore, so one instance serves one message; setters must run before processFinalAsync
  /// reads their fields.
  /// </summary>
  internal sealed class IPWorksEncryptSMIMEVerifier : SMIMEVerifier {
    /// <summary>
    /// Delegates with detached false, so the micalg value found in the headers decides which hashes
    /// get created.
    /// </summary>
    internal IPWorksEncryptSMIMEVerifier(SMIMEComponent parent, ContentWriter output, ItemList signerCerts, String boundaryString)
      : this(parent, output, signerCerts, boundaryString, false)
    {
    }

    private ContentWriter fOutput = null;
    private Cerlist fCerlist = null;
    /// <summary>
    /// Bytes of a BER item not yet complete; they are kept across processBuf calls and placed
    /// before the next chunk's input.
    /// </summary>
    private byte[] fBERBuf = new byte[0];
    private byte[] fMessageDigest = new byte[0];
    private byte[] fDetachedSignature = new byte[0];
    /// <summary>
    /// The delimiter "--" plus the boundary parameter; it stays empty for non-multipart input, and
    /// that emptiness selects the PKCS7 path in processBuf.
    /// </summary>
    private byte[] fInputBoundary = new byte[0];
    private PKCertificate fCertificate = null;
    private ItemList fSignerCerts = null;
    private ItemList fCerts = null;
    /// <summary>
    /// Each hash object is null unless the constructor created it; updateDigests skips null ones
    /// and finishDigest returns null for them.
    /// </summary>
    private HashAlgorithm fMD5 = null;
    private HashAlgorithm fSHA1 = null;
    private HashAlgorithm fSHA256 = null;
    private HashAlgorithm fSHA384 = null;
    private HashAlgorithm fSHA512 = null;
    private HashAlgorithm fSHA224 = null;
    /// <summary>
    /// Rolling buffer for multipart input: bytes not yet classified as content, headers or
    /// signature wait here across calls.
    /// </summary>
    private ByteBuffer fIncStream = new ByteBuffer();
    /// <summary>
    /// Multipart parse position: 0 before the first delimiter, 1 in the first part's headers, 2 in
    /// signed content, 3 in the signature part's headers, 4 in the signature body, 5 after the
    /// signature is captured.
    /// </summary>
    private int detachState = 0;
    /// <summary>
    /// Certificates listed after the signer in the signed data; filled by
    /// verifyMessageDigestFromSignerInfo and returned as is by getCertChain.
    /// </summary>
    private ItemList fCertStore = new ItemList();
    /// <summary>
    /// True until the first non-PEM chunk has been sniffed for Base64; PEM detection clears it
    /// early because PEM output is already Base64 text.
    /// </summary>
    private bool fFirstBlock = true;
    private SMIMEB64Decoder fB64Decoder = null;
    private SMIMEPEMDecoder fPEMDecoder = new SMIMEPEMDecoder();
    /// <summary>
    /// Encapsulated content is collected in fContentBuf, up to 65536 bytes, before it is digested
    /// and written; fContentBufLen counts the bytes held.
    /// </summary>
    private int fContentBufLen = 0;
    private byte[] fContentBuf = new byte[65536];
    private String fDigestAlgorithm = "";
    private String fEncryptionCapabilities = "";
    private String fSigningTime = "";
    /// <summary>
    /// When set, bare LF line endings in multipart content are widened to CRLF before digesting and
    /// writing.
    /// </summary>
    private bool fDetachLFToCRLF = false;
    private bool fRequirePSS = false;
    /// <summary>
    /// When a parent is present, makes verifySignatureInternal only report signer certificates
    /// instead of verifying.
    /// </summary>
    private bool fDetached = false;
    private bool fVerifyCertChain = false;
    private String fSigningAlgorithm = "";
    private SMIMEComponent fParent = null;
    /// <summary>
    /// External content read at the end of processFinalAsync and digested in place of embedded
    /// content.
    /// </summary>
    private ContentReader fDetachedContent = null;
    private DebugLogger fDebugger = null;

    /// <summary>
    /// Parses boundaryString as header text and sets up the digests; when detached is true the
    /// micalg value is ignored and every hash is created, so whichever digest the signer names has
    /// been computed.
    /// </summary>
    internal IPWorksEncryptSMIMEVerifier(SMIMEComponent parent, ContentWriter output, ItemList signerCerts, String boundaryString, bool detached)
    {
      fParent = parent;

      fOutput = output;
      fSignerCerts = signerCerts;
      // The Cerlist gets this verifier as its owner; verifySignature instead builds one with no
      // owner.
      fCerlist = new Cerlist((SMIMEVerifier)this);
      
      try{
        // One-element arrays act as out parameters for readHeaders.
        String[] alg = {""};
        String[] joinedBoundary = {""};

        readHeaders(boundaryString, alg, joinedBoundary);

        // A boundary parameter means multipart input; the stored delimiter is "--" plus the
        // boundary, e.g. boundary abc gives the bytes of "--abc".
        if (joinedBoundary[0] != null && joinedBoundary[0].Length > 0) {
          fInputBoundary = Utilities.getBytes("--" + joinedBoundary[0]);
          logMessage(fDebugger, 1, "VERIFY", "Input message boundary: " + joinedBoundary[0]);
        }

        if (detached) {
          alg[0] = "";
        }

        // When micalg names one hash, only that hash is created; names match without regard to
        // case and with or without a hyphen, e.g. SHA-256 or sha256.
        if (Utilities.caseInsensitiveCompare(alg[0], "sha1") ||
          Utilities.caseInsensitiveCompare(alg[0], "sha-1")) {
          fSHA1 = OpenSSL.newHash("sha1");
        }
        else if (Utilities.caseInsensitiveCompare(alg[0], "md5")) {
          fMD5 = OpenSSL.newHash("md5");
        }
        else if (Utilities.caseInsensitiveCompare(alg[0], "sha-256") ||
            Utilities.caseInsensitiveCompare(alg[0], "sha256")) {
          fSHA256 = OpenSSL.newHash("sha-256");
        }
        else if (Utilities.caseInsensitiveCompare(alg[0], "sha-384") ||
            Utilities.caseInsensitiveCompare(alg[0], "sha384")) {
          fSHA384 = OpenSSL.newHash("sha-384");
        }
        else if (Utilities.caseInsensitiveCompare(alg[0], "sha-512") ||
            Utilities.caseInsensitiveCompare(alg[0], "sha512")) {
          fSHA512 = OpenSSL.newHash("sha-512");
        }
        else if (Utilities.caseInsensitiveCompare(alg[0], "sha-224") ||
            Utilities.caseInsensitiveCompare(alg[0], "sha224")) {
          fSHA224 = OpenSSL.newHash("sha-224");
        }
        else {
          // For unknown or absent micalg all hashes are created so any digest algorithm in the
          // signer info can be checked; failures creating MD5 or SHA-224 are ignored and leave
          // those fields null, while the other four must succeed.
          fSHA1 = OpenSSL.newHash("sha1");
          try {
            fMD5 = OpenSSL.newHash("md5");
          }
          catch (Exception) {}
          fSHA256 = OpenSSL.newHash("sha-256");
          fSHA384 = OpenSSL.newHash("sha-384");
          fSHA512 = OpenSSL.newHash("sha-512");
          try {
            fSHA224 = OpenSSL.newHash("sha-224");
          }
          catch (Exception) {}
        }
      }
      catch (CryptographicException cryptoEx) {
        // Hash creation failures surface as error 10220.
        throw new EIPWorksEncryptError(10220, cryptoEx.Message);
      }
    }

    /// <summary>
    /// Digest chosen for the signer's algorithm, set by processFinalAsync; empty until then.
    /// </summary>
    public byte[] getMessageDigest() {
      return fMessageDigest;
    }

    public PKCertificate getSigningCertificate() {
      return fCertificate;
    }

    /// <summary>
    /// Candidate certificates searched before those embedded in the signature.
    /// </summary>
    public void setSignerCerts(ItemList signerCerts) {
      fSignerCerts = signerCerts;
    }

    public ItemList getCerts() {
      return fCerts;
    }

    /// <summary>
    /// Returns the list filled during verification itself, so later verification calls change what
    /// callers hold.
    /// </summary>
    public ItemList getCertChain() {
      return fCertStore;
    }

    public String getDigestAlgorithm() {
      return fDigestAlgorithm;
    }

    public String getSigningAlgorithm() {
      return fSigningAlgorithm;
    }

    public String getEncryptionCapabilities() {
      return fEncryptionCapabilities;
    }

    public String getSigningTime() {
      return fSigningTime;
    }

    public void setDetachLFToCRLF(bool detachLFToCRLF) {
      fDetachLFToCRLF = detachLFToCRLF;
    }

    public void setRequirePSS(bool requirePSS) {
      fRequirePSS = requirePSS;
    }

    public void setDetachedContent(ContentReader detachedContent) {
      fDetachedContent = detachedContent;
    }

    public void setDebugger(DebugLogger debugger) {
      fDebugger = debugger;
    }

    public void setDetached(bool detached) {
      fDetached = detached;
    }

    public void setVerifyCertChain(bool verifyCertChain) {
      fVerifyCertChain = verifyCertChain;
    }

    /// <summary>
    /// Consumes one chunk. For multipart input it advances the detachState machine and always
    /// returns 0; otherwise it strips PEM and Base64 layers, joins the bytes with any leftover
    /// partial BER item and returns how many bytes of that joined buffer Cerlist parsed.
    /// </summary>
    public int processBuf(byte[] inBuf, int inOffset, int inCount) {
      try
      {
        int index, endIndex;
        byte[] bufToPass;
        int size;
        if(fInputBoundary.Length != 0){
          index = 0;
          endIndex = inOffset + inCount;

          // Cases fall through with goto so one chunk can cross several states; a state that finds
          // its marker moves on at once, and one that does not breaks to wait for more input.
          switch(detachState) {
            case 0:      // prefix
              // The chunk is appended here; setting inOffset to endIndex marks it as taken before
              // any goto reaches a later case.
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(fInputBoundary);

              if(index<0) {
                break;
              }
              // Drops the preamble, the delimiter and the two bytes after it, the CRLF ending the
              // delimiter line.
              fIncStream.removeData(0,index+fInputBoundary.Length+2);
              detachState = 1;

              goto case 1;
            case 1:      // part headers
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              // Looks for the end of the first part's headers.
              index = fIncStream.indexOf(ByteConstants.HeaderEnd);
              if (index<0) {
                // When no header end is found, the state still moves to 2 if SMIMEUtil.endsWith
                // returns false for the buffer, so those bytes are then handled as content.
                if (!SMIMEUtil.endsWith(fIncStream.getContents(), false)) 
                  detachState = 2;
                break;
              }
              // Headers are passed on only when the next delimiter is at or after the header end;
              // they are digested and written like content because they belong to the signed part.
              if (SMIMEUtil.endsWith(fIncStream.getContents(), true) &&
                (ByteBuffer.find(fIncStream.getContents(), fInputBoundary) >= index)) {
                bufToPass = fIncStream.getSubBuffer(0, index + ByteConstants.HeaderEnd.Length);
                fIncStream.removeData(0, index + ByteConstants.HeaderEnd.Length);
                addToDigests(bufToPass);
                fOutput.write(bufToPass, 0, bufToPass.Length, false);
              }
              detachState = 2;

              goto case 2;
            case 2:
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(fInputBoundary);
              if (index<0) {
                // Holds back the delimiter length plus 2 bytes so a delimiter split across chunks,
                // with the CRLF before it, is never emitted as content. Example: with delimiter
                // "--abc" (5 bytes) and 12 buffered bytes, 5 bytes are released and 7 kept.
                if (fIncStream.getSize()>(fInputBoundary.Length+2)) {
                  bufToPass = fIncStream.getSubBuffer(0, fIncStream.getSize()-(fInputBoundary.Length+2));
                  size = bufToPass.Length;
                  if (fDetachLFToCRLF) {
                    bufToPass = convertLFtoCRLF(bufToPass);
                  }
                  addToDigests(bufToPass);
                  // size is the length before LF conversion, so exactly the released input bytes
                  // are removed even when conversion made the output longer.
                  fIncStream.removeData(0, size);
                  fOutput.write(bufToPass, 0, bufToPass.Length, false);
                }
                break;
              }
              // The two bytes before the delimiter are its leading CRLF and are left out of the
              // content; this last content chunk is written with the final flag true. An index of
              // 0 or 1 writes nothing.
              if (index>1) {
                bufToPass = fIncStream.getSubBuffer(0, index-2);
                if (fDetachLFToCRLF) {
                  bufToPass = convertLFtoCRLF(bufToPass);
                }
                addToDigests(bufToPass);
                // Removes the content, the CRLF, the delimiter and the two bytes after it in one
                // step.
                fIncStream.removeData(0, index+fInputBoundary.Length+2);
                fOutput.write(bufToPass, 0, bufToPass.Length, true);
              }

              detachState = 3;
              goto case 3;

            case 3:
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(ByteConstants.HeaderEnd);
              if (index<0) {
                break;
              }
              
              // Removes through index + 4, the end of the signature part's headers.
              fIncStream.removeData(0, index + 4);
              detachState = 4;

              goto case 4;

            case 4:
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(fInputBoundary);
              if (index>=0) {
                // Everything before the next delimiter, including the line break before it, is
                // kept as the raw signature, which processFinalAsync later passes through
                // decodeSignature.
                fDetachedSignature = fIncStream.getSubBuffer(0, index);
                detachState = 5;
              }
              break;
            case 5:
              // After the signature is captured, any further input such as an epilogue is ignored.
              break;
          }
          // The multipart path parses nothing with Cerlist here, so it reports 0 bytes.
          return 0;
        }
        else{
          // When convert returns true, its output replaces the chunk; a zero count ends the call
          // with 0.
          if (fPEMDecoder.convert(inBuf, inOffset, inCount)) {
            inBuf = fPEMDecoder.getBytes();
            inOffset = fPEMDecoder.getOffset();
            inCount = fPEMDecoder.getCount();

            if (inCount==0) return 0;

            if (fPEMDecoder.pemEncoded()) {
              logMessage(fDebugger, 1, "INFO", "Input message PEM encoded");
            }
            // PEM output is Base64 text, so a Base64 decoder is attached once and the first-block
            // sniff below is skipped.
            if (fB64Decoder==null && fPEMDecoder.pemEncoded()) {
              fFirstBlock = false;
              fB64Decoder = new SMIMEB64Decoder();
            }
          }
        }

        // Only the first chunk is sniffed; if it looks like Base64, every later chunk goes through
        // the same decoder.
        if (fFirstBlock) {
          if (SMIMEUtil.base64Encoded(inBuf, inOffset, inCount)) {
            logMessage(fDebugger, 1, "INFO", "Input message Base64 encoded");
            fB64Decoder = new SMIMEB64Decoder();

          }
          fFirstBlock = false;
        }
        if (fB64Decoder!=null) {
          inBuf = fB64Decoder.convert(inBuf, inOffset, inCount);
          inOffset = 0;
          inCount = inBuf.Length;
        }

        // Combine any incomplete BER items into a buffer
        byte[] tempbuf = new byte[fBERBuf.Length + inCount];
        Array.Copy(fBERBuf, 0, tempbuf, 0, fBERBuf.Length);
        Array.Copy(inBuf, inOffset, tempbuf, fBERBuf.Length, inCount);

        // Pull out all complete BER items
        int processedIndex = fCerlist.parse(tempbuf, 0);

        // Store any remaining BER items for processing in another call
        fBERBuf = new byte[tempbuf.Length - processedIndex];
        // Example: 10 leftover bytes plus 100 new ones give 110; if parse consumes 80, the last 30
        // are kept for the next call.
        Array.Copy(tempbuf, processedIndex, fBERBuf, 0, tempbuf.Length - processedIndex);

        // The count covers leftover bytes from earlier calls too, so it can exceed inCount.
        return processedIndex;
      }
      catch (Exception ex)
      {
        // Known SMIME errors pass through, and codes 447 and 304 keep their code in an
        // IPWorksEncryptSMIMEError; any other failure is reported as 10196, an incorrect PKCS7
        // signature.
        if(ex is IPWorksEncryptError) throw (IPWorksEncryptError)ex;
        else if(ex is SMIMEProcessingError) throw (SMIMEProcessingError)ex;
        else if(ex is EIPWorksEncryptError && ((EIPWorksEncryptError)ex).getCode() == 447)
          throw new IPWorksEncryptSMIMEError(ex, 447, "Missing data.");
        else if(ex is EIPWorksEncryptError && ((EIPWorksEncryptError)ex).getCode() == 304)
          throw new IPWorksEncryptSMIMEError(ex, 304, EIPWorksEncryptError.messageOf(ex));
        else
          throw new IPWorksEncryptSMIMEError(ex, 10196, "Signature is not a correct PKCS7 signature.");
      }
    }

    /// <summary>
    /// Same steps as processBuf with output writes awaited; the two must be changed together so the
    /// sync and async paths parse input alike.
    /// </summary>
    public async Task<int> processBufAsync(byte[] inBuf, int inOffset, int inCount)
    {
      try
      {
        int index, endIndex;
        byte[] bufToPass;
        int size;
        if(fInputBoundary.Length != 0){
          index = 0;
          endIndex = inOffset + inCount;

          switch(detachState) {
            case 0:      // prefix
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(fInputBoundary);

              if(index<0) {
                break;
              }
              fIncStream.removeData(0,index+fInputBoundary.Length+2);
              detachState = 1;

              goto case 1;
            case 1:      // part headers
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(ByteConstants.HeaderEnd);
              if (index<0) {
                if (!SMIMEUtil.endsWith(fIncStream.getContents(), false)) 
                  detachState = 2;
                break;
              }
              if (SMIMEUtil.endsWith(fIncStream.getContents(), true) &&
                (ByteBuffer.find(fIncStream.getContents(), fInputBoundary) >= index)) {
                bufToPass = fIncStream.getSubBuffer(0, index + ByteConstants.HeaderEnd.Length);
                fIncStream.removeData(0, index + ByteConstants.HeaderEnd.Length);
                addToDigests(bufToPass);
                await fOutput.writeAsync(bufToPass, 0, bufToPass.Length, false);
              }
              detachState = 2;

              goto case 2;
            case 2:
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(fInputBoundary);
              if (index<0) {
                if (fIncStream.getSize()>(fInputBoundary.Length+2)) {
                  bufToPass = fIncStream.getSubBuffer(0, fIncStream.getSize()-(fInputBoundary.Length+2));
                  size = bufToPass.Length;
                  if (fDetachLFToCRLF) {
                    bufToPass = convertLFtoCRLF(bufToPass);
                  }
                  addToDigests(bufToPass);
                  fIncStream.removeData(0, size);
                  await fOutput.writeAsync(bufToPass, 0, bufToPass.Length, false);
                }
                break;
              }
              if (index>1) {
                bufToPass = fIncStream.getSubBuffer(0, index-2);
                if (fDetachLFToCRLF) {
                  bufToPass = convertLFtoCRLF(bufToPass);
                }
                addToDigests(bufToPass);
                fIncStream.removeData(0, index+fInputBoundary.Length+2);
                await fOutput.writeAsync(bufToPass, 0, bufToPass.Length, true);
              }

              detachState = 3;
              goto case 3;

            case 3:
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(ByteConstants.HeaderEnd);
              if (index<0) {
                break;
              }
              
              fIncStream.removeData(0, index + 4);
              detachState = 4;

              goto case 4;

            case 4:
              fIncStream.write(inBuf, inOffset, endIndex);
              inOffset = endIndex;

              index = fIncStream.indexOf(fInputBoundary);
              if (index>=0) {
                fDetachedSignature = fIncStream.getSubBuffer(0, index);
                detachState = 5;
              }
              break;
            case 5:
              break;
          }
          return 0;
        }
        else{
          if (fPEMDecoder.convert(inBuf, inOffset, inCount)) {
            inBuf = fPEMDecoder.getBytes();
            inOffset = fPEMDecoder.getOffset();
            inCount = fPEMDecoder.getCount();

            if (inCount==0) return 0;

            if (fPEMDecoder.pemEncoded()) {
              logMessage(fDebugger, 1, "INFO", "Input message PEM encoded");
            }
            if (fB64Decoder==null && fPEMDecoder.pemEncoded()) {
              fFirstBlock = false;
              fB64Decoder = new SMIMEB64Decoder();
            }
          }
        }

        if (fFirstBlock) {
          if (SMIMEUtil.base64Encoded(inBuf, inOffset, inCount)) {
            logMessage(fDebugger, 1, "INFO", "Input message Base64 encoded");
            fB64Decoder = new SMIMEB64Decoder();

          }
          fFirstBlock = false;
        }
        if (fB64Decoder!=null) {
          inBuf = fB64Decoder.convert(inBuf, inOffset, inCount);
          inOffset = 0;
          inCount = inBuf.Length;
        }

        // Combine any incomplete BER items into a buffer
        byte[] tempbuf = new byte[fBERBuf.Length + inCount];
        Array.Copy(fBERBuf, 0, tempbuf, 0, fBERBuf.Length);
        Array.Copy(inBuf, inOffset, tempbuf, fBERBuf.Length, inCount);

        // Pull out all complete BER items
        int processedIndex = fCerlist.parse(tempbuf, 0);

        // Store any remaining BER items for processing in another call
        fBERBuf = new byte[tempbuf.Length - processedIndex];
        Array.Copy(tempbuf, processedIndex, fBERBuf, 0, tempbuf.Length - processedIndex);

        return processedIndex;
      }
      catch (Exception ex)
      {
        if(ex is IPWorksEncryptError) throw (IPWorksEncryptError)ex;
        else if(ex is SMIMEProcessingError) throw (SMIMEProcessingError)ex;
        else if(ex is EIPWorksEncryptError && ((EIPWorksEncryptError)ex).getCode() == 447)
          throw new IPWorksEncryptSMIMEError(ex, 447, "Missing data.");
        else if(ex is EIPWorksEncryptError && ((EIPWorksEncryptError)ex).getCode() == 304)
          throw new IPWorksEncryptSMIMEError(ex, 304, EIPWorksEncryptError.messageOf(ex));
        else
          throw new IPWorksEncryptSMIMEError(ex, 10196, "Signature is not a correct PKCS7 signature.");
      }
    }

    /// <summary>
    /// Ends the stream. Order matters: PEM leftovers, buffered encapsulated content, the multipart
    /// signature and detached content must all reach the digests before finishDigest closes them,
    /// and results are stored only if verification does not throw.
    /// </summary>
    public async Task processFinalAsync() {
      try
      {
        // Bytes the PEM decoder still holds go through the normal chunk path.
        byte[] remainingData = fPEMDecoder.flush();
        if (remainingData != null) {
          await processBufAsync(remainingData, 0, remainingData.Length);
        }

        // Flushes the tail of encapsulated content with the final flag; this is skipped when
        // detached content is supplied, because that content is digested instead.
        if (fContentBufLen > 0 && fDetachedContent == null) {
          updateDigests(fContentBuf, 0, fContentBufLen);
          await fOutput.writeAsync(fContentBuf, 0, fContentBufLen, true);
        }

        if (fInputBoundary.Length != 0) {
          logMessage(fDebugger, 3, "VERIFY", "Detach message signature:  (" + fDetachedSignature.Length.ToString() + ") " + Utilities.toHex(fDetachedSignature));
          // The collected signature part is decoded and parsed only now, since during streaming it
          // was just gathered.
          fDetachedSignature = decodeSignature(fDetachedSignature);
          fCerlist.write(fDetachedSignature);
        }

        if (fDetachedContent != null) {
          // Detached content is read in 65536-byte blocks until readAsync returns 0; each block is
          // digested and written.
          byte[] readBuf = new byte[65536];
          int readCount;
          while ((readCount = await fDetachedContent.readAsync(readBuf)) > 0) {
            updateDigests(readBuf, 0, readCount);
            await fOutput.writeAsync(readBuf, 0, readCount, false);
          }
        }

        // Each finishDigest yields the finished hash, or null for a hash that was not created;
        // verifySignatureInternal picks the one the signer names.
        SMIMEVerifyResultsInfo verifyResults = verifySignatureInternal(fCerlist, fParent,
          finishDigest(fMD5), finishDigest(fSHA1), finishDigest(fSHA256), finishDigest(fSHA384), finishDigest(fSHA512), finishDigest(fSHA224));

        fDigestAlgorithm = verifyResults.digestAlgorithm;
        fMessageDigest = verifyResults.digest;
        fCertificate = verifyResults.signer;
        fEncryptionCapabilities = verifyResults.encryptionCapabilities;
        fSigningAlgorithm = verifyResults.signingAlgorithm;
        fSigningTime = verifyResults.signingTime;
      }
      catch (Exception ex)
      {
        // Library errors keep their code and message; anything else becomes 10196.
        if (ex is EIPWorksEncryptError) {
          EIPWorksEncryptError ourEx = (EIPWorksEncryptError)ex;
          throw new IPWorksEncryptSMIMEError((Exception)ourEx, ourEx.getCode(), ourEx.getMessage());
        }
        throw new IPWorksEncryptSMIMEError(ex, 10196, EIPWorksEncryptError.messageOf(ex));
      }
    }

    /// <summary>
    /// One-shot check of in-memory data: all six hashes are computed over content, and with a null
    /// parent no events fire and the detached short-circuit is skipped. Results are returned rather
    /// than stored in the getter fields, though fCerts and fCertStore are still updated.
    /// </summary>
    public SMIMEVerifyResultsInfo verifySignature(byte[] content, byte[] signature){
      try
      {
        // The signature goes to a fresh Cerlist with no owning verifier.
        Cerlist resultsCerlist = new Cerlist((SMIMEVerifier)null);
        resultsCerlist.write(signature);
        return verifySignatureInternal(
          resultsCerlist, null,
          HashUtil.hash("md5", content), HashUtil.hash("sha1", content), HashUtil.hash("sha-256", content),
          HashUtil.hash("sha-384", content), HashUtil.hash("sha-512", content), HashUtil.hash("sha-224", content)
          );
      }
      catch (Exception ex)
      {
        if (ex is EIPWorksEncryptError) {
          EIPWorksEncryptError ourEx = (EIPWorksEncryptError)ex;
          throw new IPWorksEncryptSMIMEError((Exception)ourEx, ourEx.getCode(), ourEx.getMessage());
        }
        else throw new IPWorksEncryptSMIMEError(ex, 10196, EIPWorksEncryptError.messageOf(ex));
      }
    }

    /// <summary>
    /// Checks the parsed structure before any signer work: parsed data must be present, the root
    /// must be SignedData, and there must be at least one signer info and exactly one digest
    /// algorithm. It also replaces fCerts with the embedded certificates, which later lookups and
    /// chain building use.
    /// </summary>
    private SMIMEVerifyResultsInfo verifySignatureInternal(
      Cerlist cerlist,
      SMIMEComponent parent,
      byte[] contentMD5,
      byte[] contentSHA1,
      byte[] contentSHA256,
      byte[] contentSHA384,
      byte[] contentSHA512,
      byte[] contentSHA224
        )
    {
      if (!cerlist.moreData)
        throw new IPWorksEncryptSMIMEError(447, "No more data.");

      if (!(cerlist.root.value is SignedData))
        throw new IPWorksEncryptSMIMEError(10196, "Signature is not a correct PKCS7 signature.");

      SignedData signData = (SignedData)cerlist.root.value;
      fCerts = getCertsFromSignedData(signData);
      // Only an empty signer list fails here; several signers are handled below.
      if (!(signData.signerInfos.count() > 0))
        throw new IPWorksEncryptSMIMEError(10196, "Message was signed by multiple signers, or none.");

      if (!(signData.digestAlgorithms.count() == 1))
        throw new IPWorksEncryptSMIMEError(10196, "Signed message contained multiple message digests, or else none.");

      IPWorksEncryptSMIMEError saveException;
      SMIMEVerifyResultsInfo results;
		  // Detached mode with a parent only reports each signer's certificate through events and
		  // returns empty results without checking the signature.
		  if (fDetached && parent != null) {
			  getSignerCertificates(signData);
			  results = new SMIMEVerifyResultsInfo();
		  }
		  else {
        // Debug dumps are best-effort: any exception while logging them is swallowed, so it cannot
        // stop verification.
        try{
          debugWriteCertInfoFromCertificates(fDebugger, "VERIFY", signData);
          debugWriteCertInfoFromSignature(fDebugger, "VERIFY", signData);
        }catch(Exception){}
			  if (signData.signerInfos.count() == 1) {
				  results = verifyMessageDigestFromSignerInfo(cerlist, 0, parent, contentMD5, contentSHA1, contentSHA256, contentSHA384, contentSHA512, contentSHA224);
			  }
			  else {
				  saveException = null;
				  // With several signers, the first one that verifies wins; if all fail, the error
				  // from signer 0 is thrown, not the one from the last signer tried.
				  for (int certIndex = 0; certIndex < signData.signerInfos.count(); certIndex++) {
					  try {
						  return verifyMessageDigestFromSignerInfo(cerlist, certIndex, parent, contentMD5, contentSHA1, contentSHA256, contentSHA384, contentSHA512, contentSHA224);
					  }
					  catch (IPWorksEncryptSMIMEError tException) {
              if (certIndex == 0)
						    saveException = tException;
					  }
				  }
				  throw saveException;
			  }
		  }
		  return results;
    }

    /// <summary>
    /// For each signer info, finds the matching embedded certificate and fires SignerCertInfo with
    /// issuer, serial, key identifier and certificate bytes; the bytes stay empty until a signer
    /// has matched.
    /// </summary>
    private void getSignerCertificates(SignedData signData) {
      String issuer, serialNumber;
      byte[] certBytes = ByteConstants.Empty;
      byte[] subjectKeyId;
      for (int signerIndex = 0; signerIndex < signData.signerInfos.count(); signerIndex++) {
        SignerInfo signInfo = (SignerInfo)signData.signerInfos.get(signerIndex);
        issuer = CertificateUtil.nameToString(signInfo.issuerAndSerialNumber.name.rdnSequence);
        serialNumber = Utilities.toHex(signInfo.issuerAndSerialNumber.serialNumber.value);
        subjectKeyId = signInfo.subjectKeyIdentifier.value;
        EIPWorksEncryptError[] dataEx = new EIPWorksEncryptError[1];
        PKCertificate signer = matchCertificate(issuer, serialNumber, subjectKeyId, fCerts, false, fDebugger, dataEx);
        if (dataEx[0] != null) throw dataEx[0];
        if (signer != null) certBytes = signer.toBytes();
        if (fParent != null) fParent.FireSignerCertInfo(issuer, serialNumber, Utilities.toHex(subjectKeyId), certBytes);
      }
    }

    /// <summary>
    /// Dumps each embedded certificate at level 2 and above; plain and extended certificate choices
    /// are printed in full, and any other choice only gets the BEGIN and END lines.
    /// </summary>
    public static void debugWriteCertInfoFromCertificates(DebugLogger logger, String category, SignedData signData) {
      if (!(logger != null && logger.getLevel() >= 2) || !logger.isEnabled()) return;
      logMessage(logger, 2, category, "Certificate count: " + signData.certificates.count().ToString());
      for (int certIndex = 0; certIndex < signData.certificates.count(); certIndex++) {
        CertificateChoice cert = (CertificateChoice)signData.certificates.get(certIndex);
        logMessage(logger, 2, category, "-----BEGIN Certificate " + certIndex.ToString() + "-----");
        if (cert.certificate != null) {
          logMessage(logger, 2, category, "CertInfoType Certificate");
          debugWriteCertificate(logger, category, cert.certificate);
        }
        else if (cert.extendedCertificate != null) {
          logMessage(logger, 2, category, "CertInfoType ExtendedCertificate");
          ExtendedCertificate extCert = cert.extendedCertificate;
          logMessage(logger, 2, category, "CMSVersion      : " + extCert.info.version.value.ToString());
          debugWriteCertificate(logger, category, extCert.info.certificate);
          logMessage(logger, 2, category, "UnauthAttributes: " + Utilities.toHex(extCert.info.attributes.value));
          logMessage(logger, 2, category, "SignatureAlg    : " + extCert.signatureAlgorithm.algorithm.value + " (" + CertificateUtil.algorithmName(extCert.signatureAlgorithm.algorithm.value) + ")");
          logMessage(logger, 2, category, "SignatureVal    : (" + extCert.signature.value.Length.ToString() + " bytes) " + Utilities.toHex(extCert.signature.value));
        }
        logMessage(logger, 2, category, "-----END Certificate " + certIndex.ToString() + "-----");
      }
    }

    /// <summary>
    /// Prints the TBS fields of one certificate; the optional unique IDs and extensions appear only
    /// when present.
    /// </summary>
    private static void debugWriteCertificate(DebugLogger logger, String category, Certificate cert) {
      if (!(logger != null && logger.getLevel() >= 2) || !logger.isEnabled()) return;
      TBSCertificate tbs = cert.tbsCertificate;
      logMessage(logger, 2, category, "Version          : " + ((ASNInteger)tbs.version.value).value.ToString());
      logMessage(logger, 2, category, "Issuer           : " + CertificateUtil.RFC1779Encode(CertificateUtil.nameToString(tbs.issuer.rdnSequence)));
      logMessage(logger, 2, category, "SerialNumber     : " + Utilities.toHex(tbs.serialNumber.value));
      logMessage(logger, 2, category, "Subject          : " + CertificateUtil.nameToString(tbs.subject.rdnSequence));
      logMessage(logger, 2, category, "ValidityFrom     : " + tbs.validity.notBefore.format());
      logMessage(logger, 2, category, "ValidityTo       : " + tbs.validity.notAfter.format());
      logMessage(logger, 2, category, "PublicKeyAlg     : " + tbs.subjectPublicKeyInfo.algorithm.algorithm.value + CertificateUtil.convertOIDToName(tbs.subjectPublicKeyInfo.algorithm.algorithm.value));
      if (tbs.issuerUniqueID.isPresent()) logMessage(logger, 2, category, "IssuerUniqueID   : " + Utilities.toHex(tbs.issuerUniqueID.value));
      if (tbs.subjectUniqueID.isPresent()) logMessage(logger, 2, category, "SubjectUniqueID  : " + Utilities.toHex(tbs.subjectUniqueID.value));
      if (tbs.extensions.isPresent()) logMessage(logger, 2, category, "Extensions       : " + Utilities.toHex(tbs.extensions.value));
      logMessage(logger, 2, category, "SignatureAlg     : " + cert.signatureAlgorithm.algorithm.value + " (" + CertificateUtil.algorithmName(cert.signatureAlgorithm.algorithm.value) + ")");
      logMessage(logger, 2, category, "SignatureVal     : (" + cert.signatureValue.value.Length.ToString() + " bytes) " + Utilities.toHex(cert.signatureValue.value));
    }

    /// <summary>
    /// Dumps each signer info: the key identifier when it is non-empty, otherwise issuer and
    /// serial; then the digest algorithm, signed attributes, signature algorithm with PSS
    /// parameters, signature and unsigned attributes.
    /// </summary>
    public static void debugWriteCertInfoFromSignature(DebugLogger logger, String category, SignedData signData) {
      if (!(logger != null && logger.getLevel() >= 2) || !logger.isEnabled()) return;
      logMessage(logger, 2, category, "SignerInfo count : " + signData.signerInfos.count().ToString());
      for (int signerIndex = 0; signerIndex < signData.signerInfos.count(); signerIndex++) {
        SignerInfo signInfo = (SignerInfo)signData.signerInfos.get(signerIndex);
        logMessage(logger, 2, category, "-----BEGIN SignerInfo " + signerIndex.ToString() + "-----");
        logMessage(logger, 2, category, "CMSVersion   : " + signInfo.version.value.ToString());
        if (signInfo.subjectKeyIdentifier.value.Length != 0) {
          logMessage(logger, 2, category, "SubjectKeyIdentifier : " + Utilities.toHex(signInfo.subjectKeyIdentifier.value));
        }
        else {
          logMessage(logger, 2, category, "Issuer       : " + CertificateUtil.nameToString(signInfo.issuerAndSerialNumber.name.rdnSequence));
          logMessage(logger, 2, category, "SerialNumber : " + Utilities.toHex(signInfo.issuerAndSerialNumber.serialNumber.value));
        }
        logMessage(logger, 2, category, "DigestAlg    : " + signInfo.digestAlgorithm.algorithm.value + " (" + AlgorithmUtil.hashNameByOid(signInfo.digestAlgorithm.algorithm.value) + ")");
        if (signInfo.authenticatedAttributes.isPresent()) {
          for (int attrIndex = 0; attrIndex < signInfo.authenticatedAttributes.count(); attrIndex++) {
            CMSAttribute attr = (CMSAttribute)signInfo.authenticatedAttributes.get(attrIndex);
            // Only the first value of each attribute is shown.
            ASNItem attrValue = attr.values.get(0);
            // The message digest attribute is decoded as an OCTET STRING so the digest itself
            // prints as hex; other attributes print their raw encoding.
            if (attr.type.value.Equals("1.2.840.113549.1.9.4")) {
              OctetString signedDigest = new OctetString();
              signedDigest.decode(attrValue.getEncoded());
              logMessage(logger, 2, category, "Signed digest: " + Utilities.toHex(signedDigest.value));
            }
            else {
              logMessage(logger, 2, category, "SignedAttr " + attrIndex.ToString() + " : (" + attr.type.value + ") " + Utilities.toHex(attrValue.getEncoded()));
            }
          }
        }
        logMessage(logger, 2, category, "SignatureAlg : " + signInfo.digestEncryptionAlgorithm.algorithm.value + " (" + CertificateUtil.algorithmName(signInfo.digestEncryptionAlgorithm.algorithm.value) + ") ");
        if (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.10")) {
          RSASSAPSSParams pssParams = (RSASSAPSSParams)signInfo.digestEncryptionAlgorithm.parameters;
          logMessage(logger, 2, category, "PSS sigAlgorithm:     " + pssParams.hashAlgorithm.algorithm.value);
          logMessage(logger, 2, category, "PSS maskGenAlgorithm: " + pssParams.maskGenAlgorithm.identifier.algorithm.value);
          logMessage(logger, 2, category, "PSS saltLength:       " + pssParams.saltLength.value.ToString());
        }
        logMessage(logger, 2, category, "SignatureVal : (" + signInfo.encryptedDigest.value.Length.ToString() + " bytes) " + Utilities.toHex(signInfo.encryptedDigest.value));
        if (signInfo.ubribemexatedAttributes.isPresent()) {
          logMessage(logger, 2, category, "UnsignedAttrs:  (" + signInfo.ubribemexatedAttributes.value.Length.ToString() + " bytes) " + Utilities.toHex(signInfo.ubribemexatedAttributes.value));
        }
        logMessage(logger, 2, category, "-----END SignerInfo " + signerIndex.ToString() + "-----");
      }
    }

    /// <summary>
    /// Verifies one signer info against the precomputed content digests and returns its algorithm,
    /// digest, signer certificate, capabilities and signing time. Steps run in order: algorithm
    /// checks, issuer string, certificate lookup, optional chain check, digest selection, signed
    /// attribute checks and then the signature check; any failure throws.
    /// </summary>
    private SMIMEVerifyResultsInfo verifyMessageDigestFromSignerInfo(Cerlist cerlist, int signerIndex, SMIMEComponent parent, byte[] contentMD5, byte[] contentSHA1, byte[] contentSHA256, byte[] contentSHA384, byte[] contentSHA512, byte[] contentSHA224) {

      try
      {
        SMIMEVerifyResultsInfo result = new SMIMEVerifyResultsInfo();

        SignedData signedData = (SignedData)cerlist.root.value;
        AlgorithmIdentifier digestInfoAlg = (AlgorithmIdentifier)signedData.digestAlgorithms.get(0);

        SignerInfo signInfo = (SignerInfo)signedData.signerInfos.get(signerIndex);

        // The signer's digest algorithm must equal the single algorithm listed in SignedData.
        if (!signInfo.digestAlgorithm.algorithm.value.Equals(digestInfoAlg.algorithm.value))
        {
          throw new IPWorksEncryptSMIMEError(10220, "Mismatch in message digest algorithm information.");
        }
        result.signingAlgorithm = AlgorithmUtil.signatureAlgorithmName(signInfo.digestEncryptionAlgorithm.algorithm.value);

        // For the PSS OID the salt length comes from the PSS parameters; other algorithms pass -1.
        // With fRequirePSS set, a non-PSS signer fails with error 10192.
        bool encryptedPSS = signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.10");
        int saltLength = -1;
        if (encryptedPSS) {
          RSASSAPSSParams pssParams = (RSASSAPSSParams) signInfo.digestEncryptionAlgorithm.parameters;
          saltLength = pssParams.saltLength.value;
        }
        else if (fRequirePSS) {
          throw new EIPWorksEncryptError(10192, "S/MIME message was not signed with RSASSA-PSS.");
        }

        // Signature algorithm OIDs outside this list are rejected before any key work; PSS is
        // accepted through encryptedPSS.
        if (!(
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.1"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.4"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.5"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.11"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.12"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.13"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.113549.1.1.14"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.10045.2.1"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.10045.4.1"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.10045.4.3.1"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.10045.4.3.2"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.10045.4.3.3"))||
              (signInfo.digestEncryptionAlgorithm.algorithm.value.Equals("1.2.840.10045.4.3.4"))||
				  encryptedPSS))
        {
          throw new IPWorksEncryptSMIMEError(10220, "Message digest was encrypted with unknown algorithm: " + signInfo.digestEncryptionAlgorithm.algorithm.value);
        }

        byte[] serialNumberBytes = signInfo.issuerAndSerialNumber.serialNumber.value;
        // The serial is uppercase hex, the form used in the error text and events below.
        String signerSerialNumber = Utilities.toHex(serialNumberBytes).ToUpper(CultureInfo.InvariantCulture);
        byte[] signature = signInfo.encryptedDigest.value;

        String signerIssuerX500Principal = "";
        ItemList signerIssuerX500PrincipalRDNs = signInfo.issuerAndSerialNumber.name.rdnSequence.rdns;
        // Rebuilds the issuer name as "Type=Value" pairs joined by ", " in RDN order;
        // matchCertificate compares it after RFC1779Encode.
        for (int tCertCount = 0; tCertCount < signerIssuerX500PrincipalRDNs.Count; tCertCount++)
        {
          RelativeDistinguishedName currentRDN = (RelativeDistinguishedName) signerIssuerX500PrincipalRDNs[tCertCount];
          ItemList RDNs = currentRDN.attributes;
          for (int y = 0; y < RDNs.Count; y++)
          {
            AttributeTypeValue currentAttribute = (AttributeTypeValue)RDNs[y];
            String RDNName = currentAttribute.type.value;
            String RDNValue = "";

            // Tag 30 values are read as UTF-16BE, tag 12 as UTF-8, and any other tag as Latin-1.
            if (currentAttribute.value.tag == 30)         RDNValue = Utilities.getStringFromBytes(currentAttribute.value.value, "UTF-16BE");
            else if (currentAttribute.value.tag == 12)    RDNValue = Utilities.utf8Decode(currentAttribute.value.value);
            else                                          RDNValue = Utilities.latin1Decode(currentAttribute.value.value);

            // A value containing a comma is quoted so it does not split the name, e.g. Doe, J
            // becomes "Doe, J".
            if (RDNValue.IndexOf(",", StringComparison.Ordinal) > -1) RDNValue = "\"" + RDNValue + "\"";

            // Type OIDs that have a short name in the map are replaced by it; others stay as
            // dotted OIDs.
            if (CertificateUtil.getShortNameOidMap(RDNName) != null)
              RDNName = CertificateUtil.getShortNameOidMap(RDNName);

            signerIssuerX500Principal += ((signerIssuerX500Principal.Length > 0) ? ", " : "") + RDNName + "=" + RDNValue;
          }
        }

        byte[] signerSubjectKeyId = signInfo.subjectKeyIdentifier.value;
        EIPWorksEncryptError[] dataEx = new EIPWorksEncryptError[1];

        debugLog(fDebugger, "VERIFY", 1, "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + ((fSignerCerts == null) ? 0 : fSignerCerts.Count).ToString());
        // Search order: supplied signer certificates first, including the wildcard store lookup;
        // embedded certificates are searched only when none were supplied.
        PKCertificate signer = matchCertificate(signerIssuerX500Principal, signerSerialNumber, signerSubjectKeyId, fSignerCerts, true, fDebugger, dataEx);
			  if (signer == null && (fSignerCerts == null || fSignerCerts.Count == 0)) {
				  // look in certificates
          debugLog(fDebugger, "VERIFY", 1, "Attempting to find a matching certificate in signature (" +
            CertificateUtil.RFC1779Encode(signerIssuerX500Principal) + ")");
          signer = matchCertificate(signerIssuerX500Principal, signerSerialNumber, signerSubjectKeyId, fCerts, false, fDebugger, dataEx);
			  }

        // The event fires before the not-found check, so listeners see the signer identity even
        // when no certificate matched, with empty bytes.
        if (parent != null) {
          byte[] bytes = Utilities.copyBytes(signer == null ? ByteConstants.Empty : signer.getEncoded());
          parent.FireSignerCertInfo(signerIssuerX500Principal, signerSerialNumber, Utilities.toHex(signerSubjectKeyId).ToUpper(CultureInfo.InvariantCulture), bytes);			
        }

        // A last pass over the signer certificates; with a null or empty list, matchCertificate
        // returns null at once.
        if (signer == null) {
          debugLog(fDebugger, "VERIFY", 1, "Could not find certificate in signature, check SignerCerts again");
          signer = matchCertificate(signerIssuerX500Principal, signerSerialNumber, signerSubjectKeyId, fSignerCerts, true, fDebugger, dataEx);
        }

        // Error precedence: a lookup error from the store search first, then 10201 when signer
        // certificates were given, 10198 when none were given and none are embedded, else 10201.
        if (signer == null) {
				  // throw the exception from matchCertificate here if any since it is more informative
				  if (dataEx[0] != null)
					  throw dataEx[0];
				  else if (fSignerCerts != null && fSignerCerts.Count > 0)
					  throw new IPWorksEncryptSMIMEError(10201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + signerSerialNumber + ".");
				  else if (fCerts == null || fCerts.Count == 0)
					  throw new IPWorksEncryptSMIMEError(10198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + signerSerialNumber + ".");
				  else 
					  throw new IPWorksEncryptSMIMEError(10201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + signerSerialNumber + ".");
        }

        debugLog(fDebugger, "VERIFY", 1, "Matched Issuer      : " + CertificateUtil.RFC1779Encode(signerIssuerX500Principal));
        debugLog(fDebugger, "VERIFY", 1, "Matched SerialNumber: " + Utilities.toHex(signInfo.issuerAndSerialNumber.serialNumber.value));

        bool matched = false;
		    // Certificates after the signer's entry in the embedded list, found by serial, are
		    // appended to fCertStore. Example: embedded A, S, B, C with signer S adds B and C; a
		    // signer missing from the list adds nothing. Entries are not cleared between calls.
		    for (int tCertCount = 0; tCertCount < fCerts.Count; tCertCount++) {
          PKCertificate matchingCert = (PKCertificate) fCerts[tCertCount];
				  if (matched) fCertStore.Add(matchingCert);
				  if (matchingCert.getSerialNumber().Equals(signer.getSerialNumber())) matched = true;
			  }
        // The chain check is opt-in: the collected certificates go as Base64 strings to
        // certificateVerify; a message is passed to the parent as error 280, and a non-success
        // code throws 280.
        if (fVerifyCertChain){
          String[] out_message = new String[1];
          String[] out_result = new String[1];
          ItemList certStrings = new ItemList();
          for(int i = 0; i < fCertStore.Count; i++) {
            certStrings.Add(Utilities.base64Encode(((PKCertificate)fCertStore[i]).getRawData()));
          }

          uint _certChainResult = CertificateUtil.certificateVerify(signer, certStrings, "", "", 0, null, null, out_message, out_result);
          if (parent != null && !Utilities.isBlank(out_message[0])) {
            parent.FireError(280, out_message[0]);
          }
          if(!(_certChainResult == CertVerifyCodes.SUCCESS)) throw new EIPWorksEncryptError(280, out_result[0]);
        }

        // The signer certificate is decoded again as ASN.1 to reach its public key and key
        // algorithm.
        Certificate signerCert = new Certificate();
        signerCert.decode(signer.getEncoded());
        ASNItem publicKey = signerCert.tbsCertificate.subjectPublicKeyInfo.subjectPublicKey;

        // Picks the precomputed digest for the signer's algorithm; it is null when that hash was
        // not created, as when micalg named a different hash.
        String shortName = AlgorithmUtil.hashShortName(digestInfoAlg.algorithm.value);
        if (shortName.Equals("md5")) {
          result.digestAlgorithm = "md5";
          result.digest = contentMD5;
        }
        else if (shortName.Equals("sha1")) {
          result.digestAlgorithm = "sha1";
          result.digest = contentSHA1;
        }
        else if (shortName.Equals("sha256")) {
          result.digestAlgorithm = "sha-256";
          result.digest = contentSHA256;
        }
        else if (shortName.Equals("sha384")) {
          result.digestAlgorithm = "sha-384";
          result.digest = contentSHA384;
        }
        else if (shortName.Equals("sha512")) {
          result.digestAlgorithm = "sha-512";
          result.digest = contentSHA512;
        }
        else if (shortName.Equals("sha224")) {
          result.digestAlgorithm = "sha-224";
          result.digest = contentSHA224;
        }
        else {
          throw new IPWorksEncryptSMIMEError(10196, "Unsupported hash algorithm: " + digestInfoAlg.algorithm.value);
        }

        byte[] contentDigest = Utilities.cloneBytes(result.digest);
        debugLog(fDebugger, "VERIFY", 2, "Computed hash: " + Utilities.toHex(contentDigest));

        byte[] messageDigest = null;
        // Without signed attributes, the signature covers the content digest itself; with them, it
        // covers a hash of the attributes, and the content digest must instead equal their message
        // digest attribute.
        if (!signInfo.authenticatedAttributes.hasValue) {
          messageDigest = contentDigest;
        }
        else {
          byte[] digestCopy = signInfo.authenticatedAttributes.getEncoded();
          // The attributes are stored with an implicit context tag; setting the first byte to
          // 0x31, the SET tag, makes the hash cover the SET encoding the signer hashed.
          digestCopy[0] = (byte)0x31;
          messageDigest = digest(digestCopy, digestInfoAlg.algorithm.value);

          bool matched2 = false;
          for (int intIndex = 0; intIndex < signInfo.authenticatedAttributes.count(); intIndex++)
          {
            CMSAttribute attrCont = (CMSAttribute)signInfo.authenticatedAttributes.get(intIndex);

            // Exactly one value is required, and a digest that differs from the computed one fails
            // at once.
            if (attrCont.type.value.Equals("1.2.840.113549.1.9.4"))
            {
              ASNSet attrData = attrCont.values;
              if (!(attrData.count() == 1)) {
                throw new IPWorksEncryptSMIMEError(10196, "Could not find Message Digest in authenticatedAttributes.");
              }

              ASNItem data = attrData.get(0);
              OctetString MD = new OctetString();
              MD.decode(data.getEncoded());

              if (!byteArraysEqual(MD.value, contentDigest))
              {
                throw new IPWorksEncryptSMIMEError(10196, "Message digest mismatch in signature.");
              }
              matched2 = true;
            }
            else if (attrCont.type.value.Equals("1.2.840.113549.1.9.15"))
            {
              // For the capabilities attribute, the first value is reduced to a comma list of
              // names by debugObtainCertRDN.
              ASNSet attrData = attrCont.values;
              if (attrData.count() >= 1)
              {
                ASNItem data = attrData.get(0);
                result.encryptionCapabilities = debugObtainCertRDN(data.value);
              }
            }
            else if (attrCont.type.value.Equals("1.2.840.113549.1.9.5"))
            {
              // For the signing time attribute, a value that cannot be formatted raises error
              // event 10192 and a debug line but does not fail verification.
              ASNSet attrData = attrCont.values;
              if (attrData.count() >= 1)
              {
                ASNItem data = attrData.get(0);
                ASNTime utct = new ASNTime();
                utct.decode(data.getEncoded());
                try {
                  result.signingTime = utct.format();
                } catch (EIPWorksEncryptError svEx) {
                  if (parent != null) parent.FireError(10192, svEx.getMessage());
                  debugLog(fDebugger, "VERIFY", 1, svEx.getMessage());
                }
              }
            }
          }

			    // Signed attributes that lack a message digest are rejected, since nothing would
			    // then tie the signature to the content.
			    if (!matched2)
				    throw new IPWorksEncryptSMIMEError(10196, "Unable to find message digest in signature.");
        }

        Object rsaPublicParameters = null;
        // The key type is taken from the algorithm in the certificate's subject public key info. An
        // EC public key OID means the public key is read as an EC point on the curve named in the key
        // parameters; otherwise it is read as an RSA modulus and exponent.
        if (signerCert.tbsCertificate.subjectPublicKeyInfo.algorithm.algorithm.value.Equals("1.2.840.10045.2.1")) {
          ECKeyParams crv = new ECKeyParams();
          crv.setCurveOid(((ObjectIdentifier)signerCert.tbsCertificate.subjectPublicKeyInfo.algorithm.parameters).value);
          crv.setPublicPoint(publicKey.value);
          rsaPublicParameters = crv;
        }
        else {
          RSAParameters rp = new RSAParameters();
          rp.Exponent = ((RSAPublicKey)publicKey).publicExponent.value;
          rp.Modulus = ((RSAPublicKey)publicKey).modulus.value;
          rsaPublicParameters = rp;
        }

        // Verification is tried with the final argument true, then with false only if that fails;
        // success in either attempt is accepted. The same hash name goes in both hash arguments.
        bool verified = OpenSSL.verify(
          rsaPublicParameters,
          signature,
          messageDigest,
          shortName,
          encryptedPSS,
          shortName,
          saltLength,
          true
				  );

        if (!verified) {
          verified = OpenSSL.verify(
            rsaPublicParameters,
            signature,
            messageDigest,
            shortName,
            encryptedPSS,
            shortName,
            saltLength,
            false
					  );
        }

        // Only a signature that fails both attempts reaches this error.
        if (!verified) {
          throw new IPWorksEncryptSMIMEError(10196, "Signature is not valid!");
        }

        result.signer = signer;
        debugLog(fDebugger, "VERIFY", 2, "Matched SignerInfo index: " + signerIndex.ToString());

        return result;
      }
      catch (System.Exception e)
      {
        // Library errors keep their code and message; anything else becomes 10196.
        if (e is EIPWorksEncryptError) {
          EIPWorksEncryptError ourEx = (EIPWorksEncryptError)e;
          throw new IPWorksEncryptSMIMEError((Exception)ourEx, ourEx.getCode(), ourEx.getMessage());
        }
        throw new IPWorksEncryptSMIMEError(e, 10196, EIPWorksEncryptError.messageOf(e));
      }
    }

    /// <summary>
    /// Copies each embedded certificate choice into a PKCertificate in list order; an extended
    /// certificate contributes its inner certificate, and an empty choice is skipped with error
    /// event 10196.
    /// </summary>
    private ItemList getCertsFromSignedData(SignedData signData) {
      ItemList arrayCerts = new ItemList();
      for(int i = 0; i < signData.certificates.count(); i++) {
        CertificateChoice cert = (CertificateChoice)signData.certificates.get(i);
        if(cert.certificate!=null) {
          arrayCerts.Add(new PKCertificate(cert.certificate.getEncoded()));
        }
        else if(cert.extendedCertificate!=null) {
          arrayCerts.Add(new PKCertificate(cert.extendedCertificate.info.certificate.getEncoded()));
        }
        else{
          if (fParent != null) {
            fParent.FireError(10196, "Signed content contained an empty certificate.");
          }
        }
      }
      return arrayCerts;
    }

    /// <summary>
    /// Returns the first certificate in lookInCertStore whose issuer and serial match, or whose
    /// subject key identifier matches a non-empty expected one; returns null for a null or empty
    /// store. dataEx is an out slot for an error raised by the wildcard lookup.
    /// </summary>
    private PKCertificate matchCertificate(String expectedIssuer, String expectedSerial, byte[] expectedSubjectKeyId, ItemList lookInCertStore, bool checkDetailedMessage, DebugLogger dbLogger, EIPWorksEncryptError[] dataEx)
    {
      if(lookInCertStore==null||lookInCertStore.Count==0)return null; 
      PKCertificate foundCertificate = null;
      // Both sides of the issuer test pass through RFC1779Encode, so the comparison sees one form.
      expectedIssuer = CertificateUtil.RFC1779Encode(expectedIssuer);
      for (int tKeyIndex = 0; tKeyIndex < lookInCertStore.Count; tKeyIndex++) {
        PKCertificate tSigningCert = (PKCertificate) lookInCertStore[tKeyIndex];
        if (dbLogger != null && dbLogger.getLevel() >= 2 && dbLogger.isEnabled())
        {
          FormatBuilder certLogLine = new FormatBuilder();
          certLogLine.format("SignerCert issuer: %s, serialNumber: %s\r\n", new object[]{CertificateUtil.RFC1779Encode(tSigningCert.getIssuerDN()), tSigningCert.getSerialNumber()});
          certLogLine.append("SignerInfo issuer: %s, serialNumber: %s", new object[]{CertificateUtil.RFC1779Encode(expectedIssuer), expectedSerial});
          logMessage(dbLogger, 2, "VERIFY", certLogLine.text());
        }

        String tempSerialNumber = tSigningCert.getSerialNumber();
        // An odd-length hex serial gets a leading 0 so fromHex sees whole bytes, e.g. ABC becomes
        // 0ABC; CertificateUtil.isEqual then compares the byte values.
        tempSerialNumber = ((tempSerialNumber.Length % 2 == 1) ? "0" + tempSerialNumber : tempSerialNumber);
        // A match needs issuer and serial together, or a subject key identifier equal to the
        // expected one when that identifier is non-empty.
        if (tSigningCert != null && 
          (
          ((CertificateUtil.RFC1779Encode(tSigningCert.getIssuerDN()).Equals(expectedIssuer)) &&
          CertificateUtil.isEqual(Utilities.fromHex(expectedSerial), Utilities.fromHex(tempSerialNumber)))
          ||
          (expectedSubjectKeyId != null && expectedSubjectKeyId.Length != 0 && (byteArraysEqual(tSigningCert.getSubjectKeyIdentifier(), expectedSubjectKeyId)))
          )
          )
        {
          foundCertificate = tSigningCert;
          break;
        }
      }
      // Second pass, only when asked: a certificate whose subject is "*" triggers
      // lookupCertificate with the expected issuer and serial. If that throws, error 10201 is
      // stored in dataEx and null is returned; otherwise that certificate object is returned.
      if (checkDetailedMessage && foundCertificate == null) {
        for (int tKeyIndex = 0; tKeyIndex < lookInCertStore.Count; tKeyIndex++) {
          PKCertificate tSigningCert = (PKCertificate) lookInCertStore[tKeyIndex];
          if (tSigningCert != null && tSigningCert.getSubjectDN().Equals("*")) {
            try {
              tSigningCert.lookupCertificate(expectedIssuer, expectedSerial);
            }catch (Exception) {
              dataEx[0] = new IPWorksEncryptSMIMEError(10201, ("The certificate was not found in the specified store. The expected certificate's serial number is: " + expectedSerial + "."));
              return null;
            }
            foundCertificate = tSigningCert;
            break;
          }
        }
      }

      return foundCertificate;
    }

    /// <summary>
    /// Walks the concatenated ASN.1 items in data, reads the first OID of each, converts it to a
    /// name and joins the distinct names with commas in first-seen order. Example: items with OIDs
    /// X, Y, X give nameX,nameY.
    /// </summary>
    private static String debugObtainCertRDN(byte[] data) {
      ItemList attributeAndValues = new ItemList();
      while (data.Length != 0) {
        ASNReader reader = new ASNReader(data);
        reader.readHeader();
        // Stops at the first item whose tag lacks bit 16, which a SEQUENCE tag has, or at one
        // longer than the bytes left.
        if((reader.getTag() & 16) != 16) {
          break;
        }

        if(reader.getLength() + reader.getHeaderLength() > data.Length) {
          break;
        }

        // Splits off the current item; the remaining bytes become data for the next pass of the
        // loop.
        byte[] tempData = new byte[reader.getLength() + reader.getHeaderLength()];
        byte[] tempData2 = new byte[data.Length - tempData.Length];

        Array.Copy(data, 0, tempData, 0, tempData.Length);
        Array.Copy(data, tempData.Length, tempData2, 0, tempData2.Length);
        data = tempData2;
        reader = new ASNReader(tempData);
        reader.next();

        String currentOID = reader.readOID();
        String currentOIDName = CertificateUtil.convertOIDToName(currentOID);

        bool matched = false;
        for (int x = 0; x < attributeAndValues.Count; x++) {
          if (attributeAndValues[x].Equals(currentOIDName)) {
            matched = true;
            break;
          }
        }
        if (!matched) attributeAndValues.Add(currentOIDName);
      }
      String issuer = "";
      for (int x = 0; x < attributeAndValues.Count; x++) {
        if (x == 0) issuer += attributeAndValues[x]?.ToString();
        else issuer += ("," + attributeAndValues[x]?.ToString());
      }
      return issuer;
    }

    /// <summary>
    /// Collects content in fContentBuf and flushes once the held bytes plus the new count reach
    /// 65536: the combined bytes are digested and written with final false, and the buffer is
    /// emptied. Example: 65000 held plus 1000 new writes 66000 bytes at once, while 100 held plus
    /// 1000 new just appends. processFinalAsync writes whatever remains.
    /// </summary>
    public async Task writeContentAsync(byte[] buf, int offset, int count) {
      // Using >= keeps the append branch strictly below the buffer size, so the copy in the else
      // branch always fits.
      if (fContentBufLen + count >= fContentBuf.Length) {
        byte[] content = new byte[fContentBufLen + count];
        Array.Copy(fContentBuf, 0, content, 0, fContentBufLen);
        Array.Copy(buf, offset, content, fContentBufLen, count);
        updateDigests(content, 0, content.Length);
        if (fDebugger != null && fDebugger.getLevel() >= 3)
          logMessage(fDebugger, 3, "VERIFY", "Encapsulated content : " + Utilities.toHex(content));
        await fOutput.writeAsync(content, 0, content.Length, false);
        fContentBufLen = 0;
      }
      else {
        Array.Copy(buf, offset, fContentBuf, fContentBufLen, count);
        fContentBufLen += count;
      }
    }

    /// <summary>
    /// Scans parsed headers for Content-Type and takes micalg and boundary from its parameters,
    /// keeping the first non-empty value of each and stopping once both are set. A Content-Type
    /// with no ';', or with ';' at index 0, yields neither.
    /// </summary>
    private void readHeaders(String headerText, String[] alg, String[] boundary) {
      alg[0] = boundary[0] = "";
      ItemList headers = new ItemList();
      HeaderParser.parse(headers, headerText);
      for (int i = 0; i < headers.Count; i++) {
        MIMEHeader header = (MIMEHeader)headers[i];
        if (header.isNamed("Content-Type")) {
          if (alg[0].Length <= 0 || boundary[0].Length <= 0) {
            String value = header.getValue();
            int paramIndex = value.IndexOf(';');
            if (paramIndex > 0) {
              ItemList parameters = ParamParser.parse(Utilities.substring(value, paramIndex + 1).Trim());
              if (alg[0].Length <= 0) alg[0] = ParamParser.getParam(parameters, "micalg");
              if (boundary[0].Length <= 0) boundary[0] = ParamParser.getParam(parameters, "boundary");
            }
          }
          if (alg[0].Length > 0 && boundary[0].Length > 0) {
            return;
          }
        }
      }
    }

    /// <summary>
    /// Equal when both are null, or when both have the same length and bytes; a single null gives
    /// false.
    /// </summary>
    public static bool byteArraysEqual(byte[] arr1, byte[] arr2) {
      if ((arr1==null) && (arr2==null)) return true;
      if ((arr1==null) || (arr2==null)) return false;
      if (arr1.Length != arr2.Length) return false;
      for(int i = 0; i<arr1.Length; i++) if(arr1[i] != arr2[i]) return false;
      return true;
    }

    /// <summary>
    /// Hashes buf with the algorithm named by the OID; crypto failures become EIPWorksEncryptError.
    /// </summary>
    private static byte[] digest(byte[] buf, String digestAlgorithmOID) {
      try{
        return HashUtil.hash(AlgorithmUtil.hashNameByOid(digestAlgorithmOID), buf);
      }catch(CryptographicException ex){
        throw new EIPWorksEncryptError((Exception)ex);
      }
    }

    /// <summary>
    /// Returns the signature Base64-decoded when its first 5000 bytes, or all of them if fewer,
    /// look like Base64 text; otherwise it returns a raw copy. Bytes 43 through 122 count as text,
    /// plus space, tab, CR and LF; e.g. a DER byte 0x82 (130) exceeds 122 and keeps the data raw.
    /// </summary>
    private static byte[] decodeSignature(byte[] signature) {
      int checkLength = 5000;
      if (signature.Length < 5000) {
        checkLength = signature.Length;
      }
      for (int i = 0; i < checkLength; i++) {
        if (!(signature[i] >= 43 || signature[i] == 32 || signature[i] == 13 || signature[i] == 10 || signature[i] == 9) || signature[i] > 122) {
          return Utilities.cloneBytes(signature);
        }
      }
      return Utilities.base64Decode(signature);
    }

    private void addToDigests(byte[] buf) {
      updateDigests(buf, 0, buf.Length);
    }

    /// <summary>
    /// Feeds the same bytes to every hash that exists, so any one of them can be chosen later; any
    /// failure becomes error 10220.
    /// </summary>
    private void updateDigests(byte[] buf, int offset, int count) {
      try {
        if (fMD5 != null) {
          fMD5.TransformBlock(buf, offset, count, buf, 0);
        }
        if (fSHA1 != null) {
          fSHA1.TransformBlock(buf, offset, count, buf, 0);
        }
        if (fSHA256 != null) {
          fSHA256.TransformBlock(buf, offset, count, buf, 0);
        }
        if (fSHA384 != null) {
          fSHA384.TransformBlock(buf, offset, count, buf, 0);
        }
        if (fSHA512 != null) {
          fSHA512.TransformBlock(buf, offset, count, buf, 0);
        }
        if (fSHA224 != null) {
          fSHA224.TransformBlock(buf, offset, count, buf, 0);
        }
      }
      catch (Exception) {
        throw new EIPWorksEncryptError(10220, "Unable to calculate message digest.");
      }
    }

    /// <summary>
    /// Closes the hash with an empty final block and returns its value, or null when the hash was
    /// never created; processFinalAsync calls it only after all input has been digested.
    /// </summary>
    private byte[] finishDigest(HashAlgorithm hash) {
      if (hash == null) return null;
      try {
        byte[] empty = new byte[0];
        hash.TransformFinalBlock(empty, 0, 0);
      }
      catch (Exception) {
        throw new EIPWorksEncryptError(10220, "Unable to calculate message digest.");
      }
      return OpenSSL.getHashValue(hash);
    }

    /// <summary>
    /// LF becomes CRLF first, then each resulting CR CR LF becomes CRLF, so existing CRLF pairs are
    /// not doubled; e.g. a CR LF b LF turns into a CR LF b CR LF.
    /// </summary>
    private static byte[] convertLFtoCRLF(byte[] buf) {
      if (buf == null || buf.Length == 0) return buf;
      ByteBuffer converted = new ByteBuffer();
      converted.setData(buf);
      converted.replace(ByteConstants.LF, ByteConstants.CRLF);
      byte[] doubledCR = new byte[3];
      doubledCR[0] = 13;
      doubledCR[1] = 13;
      doubledCR[2] = 10;
      converted.replace(doubledCR, ByteConstants.CRLF);
      return converted.getContents();
    }

    /// <summary>
    /// Logs only when a logger exists, is enabled and has a level at least the message level.
    /// </summary>
    private static void logMessage(DebugLogger logger, int level, String category, String message) {
      if (logger != null && logger.getLevel() >= level && logger.isEnabled()) {
        logger.log(level, message, category);
      }
    }

    /// <summary>
    /// Same as logMessage, with the arguments in another order.
    /// </summary>
    private static void debugLog(DebugLogger logger, String category, int level, String message) {
      logMessage(logger, level, category, message);
    }
  }
}
