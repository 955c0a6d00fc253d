using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using nsoftware.IPWorksEncrypt;
using nsoftware.Sys.Internal.Public;

namespace XmlEncryption {
  /// <summary>
  /// Each operation reads and rewrites state on the shared settings object (the MIME container, the
  /// stored header text, the flags i and frq), so calls sharing one settings instance must not
  /// overlap.
  /// </summary>
  internal sealed class SmimeMessage {
  
    private event SystemCrypto.CryptGetSignerCertificateCallbackDelegate SignerCertificateCallback;

    private SmimeSettings settings = null;
    public SmimeMessage(SmimeSettings smime) {
      settings = smime;
    }
    
    protected internal void Initialize() {
    }
    
    /// <summary>
    /// Reads the stream in 64 KB chunks until VF returns zero or less; an IOException is rethrown
    /// wrapped in ArchiveException.
    /// </summary>
    public static byte[] ReadAllBytes(ByteStream x) {
      ByteBuffer4 c = new ByteBuffer4();
      int r = 0;
      //read the message into a buffer
      byte[] buffer = new byte[65536];
      try {
        while ((r = x.VF(buffer)) > 0) {
          c.f(buffer, 0, r);
        }
      } catch (IOException ex) {
        throw new ArchiveException(ex);
      }
      return c.n();
    }
    
    /// <summary>
    /// Same contract as ReadAllBytes, but reads through the awaitable Vu.
    /// </summary>
    public static async Task<byte[]> ReadAllBytesAsync(ByteStream x) {
      ByteBuffer4 c = new ByteBuffer4();
      int r = 0;
      //read the message into a buffer
      byte[] buffer = new byte[65536];
      try {
        while ((r = await x.Vu(buffer)) > 0) {
          c.f(buffer, 0, r);
        }
      } catch (IOException ex) {
        throw new ArchiveException(ex);
      }
      return c.n();
    }
    
    protected internal void Shutdown() {
    }
        
    // Get the message into xstreamMessage and headers into headers before calling 
    public void EncryptMessage(ByteStream xstreamMessage, ByteStream xstreamResult, EntryList headers, EntryList outHeaders) {
      
      //check for a recipient cert
      EnsureRecipientCertificate();
      
      // Add "Content-Type" header when no headers were supplied.
      EntryList mimeHeaders2 = headers.Clone() as EntryList;
      // Defaults apply only when the caller supplied no headers at all; the list is cloned first
      // so the caller's list is left unchanged.
      if (mimeHeaders2.S() == 0) {
        mimeHeaders2.Add(new Header("Content-Type","text/plain; charset=\"iso-8859-1\""));
        mimeHeaders2.Add(new Header("Content-Transfer-Encoding", "8bit"));
      }
      
      //get the message to bytes for conversion to PKCS7
      byte[] messageBytes = new ByteBuffer4().Q(StringUtils.nU(settings.kk(mimeHeaders2))).Q(Constants.s).Q(SmimeMessage.ReadAllBytes(xstreamMessage)).n();
      
      //convert the message to PKCS7
      byte[] binResult = EncryptBytes(messageBytes);
      //wipe the temp message
      settings.kd(messageBytes);
      messageBytes = null;
      
      //package result with headers
      settings.fsi = settings.kk(mimeHeaders2); //store for use in ExtractData()
      // The caller's output header list is replaced, not appended to.
      outHeaders.Clear();
      outHeaders.Add(new Header("MIME-Version", "1.0"));

      outHeaders.Add(new Header("Content-Type", "application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\""));

      // The frm flag must decide both this header and the body encoding at the end of the method,
      // or the declared transfer encoding will not match the bytes written.
      if (settings.frm) outHeaders.Add(new Header("Content-Transfer-Encoding", "base64"));
      outHeaders.Add(new Header("Content-Disposition", "attachment; filename=\"smime.p7m\""));
      
      // send the headers now if required
      if (settings.frq) {
        // When frq is set, the headers go inline ahead of the body and the list is emptied so the
        // caller does not emit them a second time.
        xstreamResult.Vq(settings.kk(outHeaders) + "\r\n\r\n");
        outHeaders.Clear();
      }
      
      if (settings.frm) xstreamResult.Vq(StringUtils.d(binResult, 0, binResult.Length));
      else xstreamResult.Vq(binResult);
    }

    // sign will take a message and use the signing certificate to sign it
    public void SignMessage(ByteStream xstreamMessage, ByteStream xstreamResult, EntryList mimeHeaders, EntryList outHeaders) {
      
      //Will throw if the signing certificate is not available.
      EnsureSigningCertificate();

      // Create the content type mime message.
      IMimeContainer mime = settings.fsq;
      mime.Ev(5);
      
      // The container is reset to exactly two parts: part 0 holds the content and part 1 the
      // signature. Every Ek(0) and Ek(1) call below relies on this.
      mime.Y("");
      mime.nv().Clear();
      mime.nv().Add(new MimePart2());
      mime.nv().Add(new MimePart2());
      
      // Add a "Content-Type" header when no headers were supplied.
      EntryList mime2TypeHeaders = mimeHeaders.Clone() as EntryList;
      if (mime2TypeHeaders.S() == 0) {
        mime.Ek(0).SetEncodingIndex(0); //type of content of part 1 is text
        mime.Ek(0).SetContentType("text/plain");
        mime.Ek(0).ParseContentTypeParameters("charset=\"iso-8859-1\"");
      }
      else {
        //Used when the mime headers are provided.
        mime.Ek(0).SetEncodingIndex(3);
        // In this branch the header text comes from settings.J(); the supplied list only decides
        // which branch runs.
        mime.Ek(0).SetHeaderText(settings.J());
      }

      // Captured before signing, so it reflects part 0's headers as configured above.
      settings.fsi = mime.Ek(0).GetHeaderText();  //store for use in ExtractData()

      byte[] binResult;
      
      byte[] mimeBytes;
      // i selects a cleartext multipart/signed message with a detached signature; otherwise the
      // content is wrapped in opaque signed-data.
      if (settings.i) {
        //additional mime part used when signing
        mime.ED("boundary");

        //add the special micalg param for the content type
        string micalgStr = "";
        // micalg is derived from the digest OID. An OID not listed here leaves the parameter out
        // of the Content-Type.
        if (settings.C.Equals("1.3.14.3.2.26")) micalgStr = "; micalg=sha1";
        else if (settings.C.Equals("1.2.840.113549.2.5")) micalgStr = "; micalg=md5";
        else if (settings.C.Equals("2.16.840.1.101.3.4.2.1")) micalgStr = "; micalg=sha-256";
        else if (settings.C.Equals("2.16.840.1.101.3.4.2.2")) micalgStr = "; micalg=sha-384";
        else if (settings.C.Equals("2.16.840.1.101.3.4.2.3")) micalgStr = "; micalg=sha-512";
        else if (settings.C.Equals("2.16.840.1.101.3.4.2.4")) micalgStr = "; micalg=sha-224";

        mime.G("multipart/signed; protocol=\"application/pkcs7-signature\"" + micalgStr);
        mime.Ek(0).SetData(SmimeMessage.ReadAllBytes(xstreamMessage));
        // Part 1 gets fixed data only so that the container serializes both parts. That serialized
        // tail is cut off further down and replaced by the real signature.
        mime.Ek(1).SetData(Constants.ajx);

        //set the transfer encoding of the signature part
        if (settings.P) mime.Ek(1).SetEncodingIndex(4);
        else mime.Ek(1).SetEncodingIndex(2);

        mime.Ek(1).SetContentType("application/pkcs7-signature");
        mime.Ek(1).ParseContentTypeParameters("name=\"smime.p7s\"");
        mime.Ek(1).SetDisposition("attachment; filename=\"smime.p7s\"");

        //get the bytes for signing (including the additional mime headers)
        mime.Ev(4);

        ByteBuffer4 messageStream = new ByteBuffer4();
        messageStream.n(mime.nG());

        byte[] boundaryBytes = StringUtils.nU(mime.ns());
        // The signed bytes are part 0 exactly as serialized, from just after the first boundary
        // line's CRLF up to the CRLF that precedes the next "--boundary". Example: boundary of 10
        // chars found at 40 gives idx = 52; next boundary at 300 gives idx2 = 296, so bytes
        // 52..295 are signed.
        int idx = messageStream.e(boundaryBytes) + mime.ns().Length + 2;
        int idx2 = messageStream.T(boundaryBytes, idx) - 2 - 2; //-2 for last boundary's leading dashes
        mimeBytes = messageStream.d(idx, idx2);
      }
      else {
        //get the bytes for signing
        mimeBytes = new ByteBuffer4().Q(StringUtils.nU(mime.Ek(0).GetHeaderText())).Q(Constants.s).Q(SmimeMessage.ReadAllBytes(xstreamMessage)).n();
      }
      
      //store for use in SaveOutput()
      settings.kd(mimeBytes);
      
      // Coverage OIDs are passed only when frn agrees with the digest OID in C; any other
      // combination passes null.
      byte[] coverageOids = null;
      if (settings.frn == 1 && settings.C.Equals("1.3.14.3.2.26")) coverageOids = settings.fso;
      else if (settings.frn == 2 && settings.C.Equals("1.2.840.113549.2.5")) coverageOids = settings.fso;
      else if (settings.frn == 4 && settings.C.Equals("2.16.840.1.101.3.4.2.1")) coverageOids = settings.fso;
      else if (settings.frn == 5 && settings.C.Equals("2.16.840.1.101.3.4.2.2")) coverageOids = settings.fso;
      else if (settings.frn == 6 && settings.C.Equals("2.16.840.1.101.3.4.2.3")) coverageOids = settings.fso;
      else if (settings.frn == 3 && settings.C.Equals("2.16.840.1.101.3.4.2.4")) coverageOids = settings.fso;
      
      // i is passed through, so a cleartext request yields a detached signature.
      binResult = nsoftware.Sys.Internal.Public.SystemCrypto.SignMessageCore(mimeBytes, coverageOids, settings.fsr.kd(), settings.frp, StringUtils.nU(settings.C), settings.i);
      
      if(settings.i) {
        //if signing, put it back into a mimemessage
        ByteBuffer4 result = new ByteBuffer4();
        // add the message body verbatim, without looking at it as a string because CRLF occurs 4 times and not just twice
        // CRLFCRLF, corrupting the file.
        result.n(mime.nG());
        // The trimmed length equals the closing delimiter "\r\n--" + boundary + "--\r\n", which is
        // the boundary length plus 8. With a 20-char boundary, 28 bytes are dropped. The signature
        // and a fresh closing delimiter are then appended.
        result.f(mime.nG().Length - mime.ns().Length - 8); //8 accounts for the leading boundary dashes, the trailing boundary dashes, and the two CRLFs
        // Raw bytes when P is set, base64 text otherwise, matching the encoding index chosen for
        // part 1 earlier.
        result.Q(((settings.P) ? binResult : StringUtils.d(binResult, 0, binResult.Length)));
        result.Q(StringUtils.nU("\r\n--" + mime.ns() + "--\r\n"));
        if (settings.frq) {
          string body = mime.nO();
          xstreamResult.Vq(body);
          // Pads so that exactly one blank line separates the inline headers from the body,
          // whatever the header text already ends with.
          if (!(body.EndsWith("\r\n\r\n", StringComparison.Ordinal))) {
            if (body.EndsWith("\r\n", StringComparison.Ordinal))
              xstreamResult.Vq("\r\n");
            else
              xstreamResult.Vq("\r\n\r\n");
          }
        }
        else
          settings.m(mime.nO());
        xstreamResult.Vq(result.n());
      }
      else {
        //package result with headers
        outHeaders.Clear();
        outHeaders.Add(new Header("MIME-Version", "1.0"));

        outHeaders.Add(new Header("Content-Type", "application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\""));

        if (settings.frm) outHeaders.Add(new Header("Content-Transfer-Encoding", "base64"));
        outHeaders.Add(new Header("Content-Disposition", "attachment; filename=\"smime.p7m\""));

        // send the headers now if required
        if (settings.frq) {
          xstreamResult.Vq(StringUtils.nU(settings.e(outHeaders)));
          xstreamResult.Vq("\r\n\r\n");
          outHeaders.Clear();
        }

        if (settings.frm) xstreamResult.Vq(StringUtils.d(binResult, 0, binResult.Length));
        else xstreamResult.Vq(binResult);
      }
    }
    
    // Signs the supplied message data and then encrypts the signed result.
    public void SignThenEncrypt(ByteStream xstreamMessage, ByteStream xstreamResult, EntryList mimeHeaders, EntryList outHeaders) {
      
      // Let cleartext signing = settings.i variable.
      bool cleartextSign = settings.i;

      // Need to stop headers for the message from going to hooks when signing. The signed object is just memory 
      // stream.
      bool saveHeaders = settings.frq;
      // Because frq is forced off, the signed part's headers stay in this list and are then handed
      // to EncryptMessage as the headers of the content being encrypted.
      EntryList signedHeaders = new EntryList();
      
      System.IO.MemoryStream signedMemoryStream = new System.IO.MemoryStream();
      // The finally restores i and frq even if signing throws, so the caller's settings are never
      // left altered.
      try {       
        // Need to sign and not with cleartext at first.
        settings.i = false;
        // Inline headers would otherwise be written into the memory stream rather than kept in
        // signedHeaders.
        settings.frq = false;

        // Signed data is dumped into memory.
        this.SignMessage(xstreamMessage, signedMemoryStream, mimeHeaders, signedHeaders);
        
      }
      finally {
        // Restore the original settings.
        settings.i = cleartextSign;
        settings.frq = saveHeaders;
      }
      
      //wrap the result with a MIME message header for compatibility
      settings.fsi = "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
      if (settings.frm) settings.fsi += "Content-Transfer-Encoding: base64\r\n";
      settings.fsi += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n";
      
      // Rewind the signed data and use it as the content input stream.
      signedMemoryStream.Position = 0;
      // The memory stream was rewound above; without that, EncryptMessage would read from the end
      // and encrypt nothing.
      EncryptMessage(signedMemoryStream, xstreamResult, signedHeaders, outHeaders);
    }
    
    /// <summary>
    /// Requires the signing certificate because its store location (fsr) is where the decryption
    /// key is looked up.
    /// </summary>
    public void DecryptMessage(ByteStream xstreamMessage, ByteStream xstreamResult, EntryList mimeHeaders, EntryList outHeaders) {
      // Decrypts a message.
      EnsureSigningCertificate();

      byte[] message = SmimeMessage.ReadAllBytes(xstreamMessage);

      System.IO.MemoryStream digest = new System.IO.MemoryStream();

      // NormalizeContent chooses the conversion by whether the input looks like base64 text or
      // binary.
      this.DecryptBytes(NormalizeContent(message), digest);

      settings.kd(message);

      this.WriteDecodedContent(digest.ToArray(), xstreamResult);
    }
    
    // Verifies a signed message and extracts its content.
    public void VerifyMessage(ByteStream xstreamMessage, ByteStream xstreamResult, EntryList mimeHeaders, EntryList outHeaders) {
      int digestLengthRef = 0;
      nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA verifyPara = default(nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA);
      uint signerIndex = 0;
      IntPtr phSignerCert = System.IntPtr.Zero;  //place holder for signer cert
      IMimeContainer mime = settings.fsq;
      // The provider handle is released in the finally block on every path.
      nsoftware.Sys.Internal.Public.SMIMECryptProv cspHandle = new nsoftware.Sys.Internal.Public.SMIMECryptProv(settings.fsj, 0xF0000000u); //CRYPT_VERIFYCONTEXT
      byte[] messageBytes = SmimeMessage.ReadAllBytes(xstreamMessage);
      try {                
        verifyPara = new nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA();
        verifyPara.cbSize = System.Runtime.InteropServices.Marshal.SizeOf<nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA>(verifyPara);
        verifyPara.dwMsgAndCertEncodingType = 0x00010001;
        verifyPara.hCryptProv = cspHandle.Deref();
        // A signer certificate callback is supplied only when a signer certificate is configured.
        if (HasSignerCertificate()) {
          verifyPara.pfnGetSignerCertificate = SignerCertificateCallback;
          verifyPara.pvGetArg = settings.fss.kd();
        } else {
           // An empty reference replaces null so that the later fss.kd() and fss.ku() calls have
           // an object to act on.
           settings.fss = new CertificateRef(); //initialize empty to avoid null refs
          verifyPara.pfnGetSignerCertificate = null;
          verifyPara.pvGetArg = System.IntPtr.Zero;
        }
        phSignerCert = settings.fss.kd();
        
        //Read the mimeMessage.
        mime.Ev(5);
        mime.p(messageBytes);
        
        //Set the content type of the message.
        mime.T(settings.J());
        mime.Ev(2);
        
        //If we don't have multiple mime parts the message is compatible with PKCS#7 
        //without changing the message, so extract the encapsulated data. Otherwise 
        //we have to store the PKCS#7 back into the mime message manually, so we
        //reconstitute the mime message.
        if (!(mime.nu() > 1)) {
          
          // A single part means opaque signed-data, verified directly. More than one part means a
          // detached signature, verified against part 0 in the branch below. Only input whose
          // first 5000 bytes all fall in the text range is passed through Base64Encode.
          messageBytes = SmimeMessage.EncodeIfNeeded(messageBytes);
          
          // This is a two-call pattern. The first call only reports the required output length in
          // digestLengthRef; the second fills the buffer and may lower the length, which is why
          // the result is then copied to exactly digestLengthRef bytes.
          if (!nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref verifyPara, signerIndex, messageBytes, ref digestLengthRef, phSignerCert)) {
            throw new ArchiveException(RtlLib.GetLastError(), RtlLib.FormatLastError());
          }
          byte[] temp = new byte[digestLengthRef];
          if (!nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref verifyPara, signerIndex, messageBytes, temp, digestLengthRef, phSignerCert)) {
            throw new ArchiveException(RtlLib.GetLastError(), RtlLib.FormatLastError());
          }
          
          messageBytes = new byte[digestLengthRef];
          System.Array.Copy(temp, 0, messageBytes, 0, digestLengthRef);
          //Store for use in SaveOutput().
          settings.kd(messageBytes);

          this.WriteDecodedContent(messageBytes, xstreamResult);
        } else {
          
          //Store header info.
          byte[] mimeAssembly = new ByteBuffer4().n(StringUtils.nU(mime.Ek(0).GetHeaderText())).Q(Constants.s).Q(mime.Ew(0)).n();
          // The detached signature covers part 0's header text, the separator and part 0's data,
          // rebuilt in the same layout used when signing.
          digestLengthRef =  mimeAssembly.Length;
          
          byte[] signatureBytes = mime.Ek(1).GetData();
          
          if (!nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyDetachedMessageSignature(ref verifyPara, signerIndex, signatureBytes, mimeAssembly, digestLengthRef, phSignerCert)) {
            throw new ArchiveException(RtlLib.GetLastError(), RtlLib.FormatLastError());
          }
          
          messageBytes = new byte[digestLengthRef];
          System.Array.Copy(mimeAssembly, 0, messageBytes, 0, digestLengthRef);
          
          //Store for use in SaveOutput().
          settings.kd(messageBytes);

          this.WriteDecodedContent(messageBytes, xstreamResult);
        }
        // Records the signer certificate handle so callers can inspect who signed.
        settings.fss.ku(phSignerCert);
      } finally {
        cspHandle.Release();
        
        //remove certificate from memory when done, unless the settings hold it.
        if (phSignerCert != IntPtr.Zero && phSignerCert != settings.fss.kd()) {
          WinSSL.CertFreeCertificateContext(phSignerCert);
        }
      }
    }
    
    // Decrypts a message and then verifies the signature of its content.
    public void DecryptAndVerifyMessage(ByteStream xstreamMessage, ByteStream xstreamResult, EntryList mimeHeaders, EntryList outHeaders) {
      //decrypt
      MemoryOutputStream unsignedContents = new MemoryOutputStream();
      EntryList unsignedHeaders = new EntryList();
      this.DecryptMessage(xstreamMessage, unsignedContents, mimeHeaders, unsignedHeaders);

      //verify the decrypted content
      ByteSource signedContents = new ByteSource(unsignedContents.c());
      this.VerifyMessage(signedContents, xstreamResult, unsignedHeaders, outHeaders);
    }
    
    private byte[] EncryptBytes(byte[] plainBytes) {
      nsoftware.Sys.Internal.Public.SMIMECryptProv cspHandle = new nsoftware.Sys.Internal.Public.SMIMECryptProv(settings.fsj);
      
      // The array is sized for every recipient entry; entries without certificate bytes keep a
      // zero handle.
      nint[] certContext = new nint[settings.fsg.S()];
      int certCount = 0;
      //convert the recip certs to native handles
      for (int itor = 0; itor < settings.fsg.S(); itor++) {
        if (((CertificateRef)settings.fsg.G(itor)).nk() != null && ((CertificateRef)settings.fsg.G(itor)).nk().Length != 0) {
          byte[] bytes = ((CertificateRef)settings.fsg.G(itor)).nk();
          ByteBuffer4 bs = new ByteBuffer4().n(bytes);
          // When PEM armor is present, only the text between the BEGIN and END markers is kept.
          byte[] delim = StringUtils.nU("-----BEGIN CERTIFICATE-----");
          int start = bs.e(delim);
          if (start != -1) {
            byte[] endDelim = StringUtils.nU("-----END CERTIFICATE-----");
            int end = bs.e(endDelim);
            if (end != -1) {
              bytes = bs.d(start+delim.Length, end);
            }
          }
          // Certificate bytes with no byte above 127 are treated as text and go through
          // Base64Encode before the context is created.
          if (!SmimeMessage.ContainsHighBytes(bytes)) {
            bytes = SmimeMessage.Base64Encode(bytes);
          }
          
          certContext[itor] = nsoftware.Sys.Internal.Public.WinSSL.CertCreateCertificateContext(0x00010001, bytes, bytes.Length);
        
          // A failure to build any one recipient context aborts the whole encryption with error
          // 10280 and the system error code in hex.
          if (certContext[itor] == IntPtr.Zero) {
            // Raise generic wrong cert
            throw new ArchiveException(10280, " Error " + RtlLib.GetLastError().ToString("x") + ".");
          }
          certCount++;
        }
        else {
           certContext[itor] = System.IntPtr.Zero;
        }
      }
      
      return SystemCrypto.EncryptData(StringUtils.nU(settings.x), plainBytes, certContext, settings.s, cspHandle);
    }
    
    // Decrypts PKCS#7 enveloped data into the given stream.
    private void DecryptBytes(byte[] encrypted, Stream messageStream) {
      
      CertificateStore sysStore = new CertificateStore();
        
      sysStore.C(settings.fsr.e(), settings.fsr.f(), settings.fsr.d());
      
      IntPtr storeHandle = sysStore.Y();
      if (storeHandle == System.IntPtr.Zero) {
        throw new ArchiveException(271, "Error opening certificate store.");
      }
      
      try {
        byte[] plainBytes = nsoftware.Sys.Internal.Public.SystemCrypto.DecryptData(encrypted, storeHandle);
        messageStream.Write(plainBytes, 0, plainBytes.Length);
      } finally {
        sysStore.Bz();
      }
    }
    
    // Determines whether or not a byte array contains any bytes greater than 127.
    internal static bool ContainsHighBytes(byte[] bytes) {
      for (int bytecheck = 0; bytecheck < bytes.Length; bytecheck++) {
        if (bytes[bytecheck] > 127) return true;
      }
      
      return false;
    }
    
    // Checks at most the first 5000 bytes; binary data is returned unchanged.
    internal static byte[] EncodeIfNeeded(byte[] bytes) {
      // Only the first 5000 bytes are examined, so a long input is classified by its start.
      int verifyCheckLen = 5000;
      if (bytes.Length < 5000) {
        verifyCheckLen = bytes.Length;
      }
      for (int itor = 0; itor < verifyCheckLen; itor++) {
        // Check each byte to determine whether it is printable ascii-[43..122]
        if (bytes[itor] < 43 && bytes[itor] != 32 && bytes[itor] != 13 && bytes[itor] != 10 && bytes[itor] != 9 || bytes[itor] > 122) {
          // The range 43..122 spans the base64 alphabet, from '+' (43) to 'z' (122); space, tab,
          // CR and LF are allowed as line breaks. Any other byte, such as 0x82 (130), marks the
          // input as binary.
          return bytes;
        }
      }
      
      return SmimeMessage.Base64Encode(bytes);
    }
    
    internal static byte[] Base64Encode(byte[] bytes) {
      ArmorStream hexBytes = new ArmorStream(null, new Object());
      
      hexBytes.k(bytes);
      hexBytes.Q(1);
      hexBytes.nO(1);
      
      return hexBytes.b();
    }
    
    private void EnsureSigningCertificate() {
      // If the signing certificate is null, then this will fail. We don't want to throw until it is 
      //a problem.
      if (settings.fsr.kd() == System.IntPtr.Zero) {
        // Thrown only when the operation needs it, not when the settings are built.
        throw new ArchiveException(10222, "The digital id could not be found.");
      }
    }
    
    /// <summary>
    /// Only the first recipient entry's certificate bytes are checked.
    /// </summary>
    private void EnsureRecipientCertificate() {
      if (((CertificateRef)settings.fsg.G(0)).nk() == null) {
        throw new ArchiveException(10199, "The encryption certificate(s) could not be found.");
      }
    }
    
    private bool HasSignerCertificate() {
      if (settings.fss == null || settings.fss.kd() == System.IntPtr.Zero) {
        return false;
      } else {
        return true;
      }
    }
    
    // Writes the content that follows the headers to the stream and stores the headers.
    private void WriteDecodedContent(byte[] decryptedBytes, Stream plainMessage) {
      // Splits the decoded bytes at the 4-byte separator Constants.akb. Found at p, the body
      // starts at p + 4 and the stored header text is bytes 0..p+1. Example: p = 30 gives headers
      // 0..31 and a body from 34.
      ByteBuffer4 plainBytes = new ByteBuffer4();
      plainBytes.n(decryptedBytes);
      int tempIndex = plainBytes.e(Constants.akb);
      
      // When no separator is found, no header text is stored and the whole input becomes the body.
      tempIndex = (tempIndex == -1) ?0:(tempIndex+4);
      
      if (tempIndex >= 2) settings.m(StringUtils.nK(plainBytes.d(0, tempIndex-2)));

      byte[] t = plainBytes.nk(tempIndex);
      
      // An empty body whose header part ContentChecker.p does not accept means the input had no
      // real headers, so all of it is written as text.
      if (t.Length == 0 && !ContentChecker.p(plainBytes.d(0, tempIndex-2), true)) {
        t = plainBytes.n(); //interpret the message as nothing more than a text stream
        settings.m(""); //there are no headers
      }
      
      plainMessage.Write(t, 0, t.Length);
    }
    
    // Normalizes the encrypted content depending on whether it is binary or text.
    internal static byte[] NormalizeContent(byte[] bytes) {
      // Uses the same 5000-byte text test as EncodeIfNeeded: binary goes through StringUtils.b,
      // text through StringUtils.J.
      int verifyCheckLen = 5000;
      if (bytes.Length < 5000) {
        verifyCheckLen = bytes.Length;
      }
      for (int itor = 0; itor < verifyCheckLen; itor++) {
        // Check each byte to determine whether it is printable ascii-[43..122]
        if (bytes[itor] < 43 && bytes[itor] != 32 && bytes[itor] != 13 && bytes[itor] != 10 && bytes[itor] != 9 || bytes[itor] > 122) {
          return StringUtils.b(bytes);
        }
      }
      return StringUtils.J(bytes);
    }

  } // /class
} // /namespace
