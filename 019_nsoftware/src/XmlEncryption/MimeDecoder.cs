/*
 * Builds an S/MIME output pipeline by stacking ByteStream wrappers over an input stream. The
 * setters store options, and then WrapStream layers the streams in a fixed order: optional logging
 * and transfer-encoding, a MessageBodyStream, compression if requested before signing, the
 * signature, compression if requested after signing, and encryption. Base64 and logging wrappers
 * are added between these layers as the options require. Each layer replaces mimeHeaders with the
 * headers of the new outermost part, so GetMimeHeaders is only meaningful after WrapStream.
 * LoggingStream passes reads through unchanged, logging its headers once when built and then every
 * byte that is read.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace XmlEncryption {
internal sealed class SmimeMessageEncoder: BaseEncoder {
    /// <summary>
    /// Defaults used by WrapStream unless a setter changes them; encrypting, signing and
    /// signDetached are overwritten from the WrapStream arguments on every call.
    /// </summary>
    bool includeCertificates = false; bool signing = false; bool detachedSignature = true; bool encrypting = false; bool useOaepPadding = false;
    bool includeSignedAttributes = true; bool includeContentType = true; bool includeSigningTime = false; bool signDetached = false; bool compressBeforeSigning = false;
    bool includeCapabilities = true; bool decodeTransferEncoding = false; string digestAlgorithm = "sha256"; string encryptionKeyId = ""; string encryptionPassword = "";
    string contentTypeOid = "1.2.840.113549.1.7.1"; string signatureOid = ""; bool includeSignatureHeaders = false; string mimeHeaders = ""; string encryptionAlgorithm = "";
    /// <summary>
    /// keyLength is derived by SetEncryptionAlgorithm, not set directly; 0 means no length was
    /// recognised for the algorithm.
    /// </summary>
    int keyLength = 0; string signingHashName = ""; EntryList recipients = new EntryList(); EntryList signers = new EntryList(); int chunkSize = 0;
    int blockSize = 0; int requestReceipts = 0; MessageBodyStream bodyStream = null; ILogger logger = null;
    internal SmimeMessageEncoder(object c): base(c) {
        
    }
    public void SetRecipients(EntryList param) { recipients = param; }
    /// <summary>
    /// A null certificate is ignored. The list is padded with null entries up to two items, so an
    /// empty list becomes [null, param] and the secondary signer always sits at index 1.
    /// </summary>
    public void SetSecondarySigner(CertificateRef param) {
        if (param != null) {
            while (signers.Count < 2) signers.Add((object)null);
            signers.Set(param, 1);
        }
    }
    /// <summary>
    /// A null certificate is ignored; an empty list gets the certificate appended, otherwise index
    /// 0 is overwritten and any secondary signer is kept.
    /// </summary>
    public void SetPrimarySigner(CertificateRef param) {
        if (param != null) {
            if (signers.Count == 0) signers.Add(param); else signers.Set(param, 0);
        }
    }
    /// <summary>
    /// Replaces the whole list, discarding any signers set through SetPrimarySigner or
    /// SetSecondarySigner.
    /// </summary>
    public void SetSigners(EntryList param) { signers = param; }
    public void SetChunkSize(int param) { chunkSize = param; }
    public void SetBlockSize(int param) { blockSize = param; }
    public void SetContentTypeOid(string param) { contentTypeOid = param; }
    public void SetRequestReceipts(int param) { requestReceipts = param; }
    /// <summary>
    /// The name is upper-cased with the invariant culture and normalised, and a key length is
    /// chosen from either a name or an OID. The value is then converted to an OID, which is what
    /// EncryptingStream and the GCM check in WrapStream compare against.
    /// </summary>
    public void SetEncryptionAlgorithm(string param)
    {
        param = param.ToUpper(CultureInfo.InvariantCulture);
        encryptionAlgorithm = StringUtils.NormalizeAlgorithmName(param);
        if (encryptionAlgorithm.Equals("RC2CBC40")) {
            keyLength = 40;
        }
        else if (encryptionAlgorithm.Equals("RC2CBC64")) {
            keyLength = 64;
        }
        else if (encryptionAlgorithm.Equals("RC2CBC128")) {
            keyLength = 128;
        }
        else if (encryptionAlgorithm.Equals("AESCBC128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) {
            keyLength = 128;
        }
        else if (encryptionAlgorithm.Equals("AESCBC192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22")) {
            keyLength = 192;
        }
        else if (encryptionAlgorithm.Equals("AESCBC256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42")) {
            keyLength = 256;
        }
        else if (encryptionAlgorithm.Equals("AESGCM") || encryptionAlgorithm.Equals("AESGCM128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.6")) {
            keyLength = 128;
        }
        else if (encryptionAlgorithm.Equals("AESGCM192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.26")) {
            keyLength = 192;
        }
        else if (encryptionAlgorithm.Equals("AESGCM256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.46")) {
            keyLength = 256;
        }
        else
        {
            // Unrecognised names leave keyLength at 0, which the OID check below may still raise
            // to 128.
            keyLength = 0;
        }
        // From here on encryptionAlgorithm holds the OID form of the name.
        encryptionAlgorithm = AlgorithmOids.NameToOid(encryptionAlgorithm);
        // If a bare algorithm name mapped to one of these two OIDs without matching a sized name
        // above, 128 bits is assumed; for example an AES-CBC-128 OID given directly is already
        // 128.
        if ((encryptionAlgorithm.Equals("1.2.840.113549.3.2") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) && keyLength == 0) {
            keyLength = 128;
        }
    }
    public void SetUseOaepPadding(bool param) { useOaepPadding = param; }
    public void SetDecodeTransferEncoding(bool param) { decodeTransferEncoding = param; }
    public void SetDigestAlgorithm(string param) { digestAlgorithm = param; }
    public void SetEncryptionKeyId(string param) { encryptionKeyId = param; }
    public void SetEncryptionPassword(string param) { encryptionPassword = param; }
    public void SetIncludeCertificates(bool param) { includeCertificates = param; }
    public void SetDetachedSignature(bool param) { detachedSignature = param; }
    public void SetIncludeSignedAttributes(bool param) { includeSignedAttributes = param; }
    public void SetIncludeContentType(bool param) { includeContentType = param; }
    public void SetIncludeSigningTime(bool param) { includeSigningTime = param; }
    public void SetSigningHashName(string param) { signingHashName = param; }
    public string GetMimeHeaders() { return mimeHeaders; }
    public void SetCompressBeforeSigning(bool param) { compressBeforeSigning = param; }
    public void SetLogger(ILogger param) { logger = param; }
    public bool IsLogging() { return logger != null && logger.IsEnabled(); }
    public void SetIncludeCapabilities(bool param) { includeCapabilities = param; }
    public void SetIncludeSignatureHeaders(bool param) { this.includeSignatureHeaders = param; }
    public void SetSignatureOid(string param) { signatureOid = param; }
    /// <summary>
    /// Returns the outermost stream; reading it yields the encoded message body, whose headers are
    /// then available from GetMimeHeaders. The signing flag adds a compression layer, and
    /// signDetached adds the signature layer.
    /// </summary>
    public ByteStream WrapStream(ByteStream param, bool encrypting, bool signing, bool signDetached, 
        string eoheaders, bool eoEncodeOutput, int eohashAlg) {
        if (!StringUtils.IsNullOrEmpty(eoheaders)) LogInfo(logger, 2, "Input headers: " + eoheaders);

        bool osEncode = eoEncodeOutput;
        this.encrypting = encrypting;
        this.signing = signing;
        this.signDetached = signDetached;
        // A hash id of 0 means the caller chose none, so it is looked up from signingHashName;
        // HashNameToId throws ArchiveException for a name it does not know.
        if (signDetached && eohashAlg == 0) {
            eohashAlg = HashNameToId(signingHashName);
        }

        if (this.IsLogging()) param = new LoggingStream(param, logger, ".input", eoheaders);
        // The header test is a case-insensitive substring match on the exact text
        // "content-transfer-encoding: base64" or "quoted-printable", so extra spaces around the
        // colon will not match.
        if (decodeTransferEncoding) {
            if (eoheaders.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64")) 
                param = new Base64EncodingStream(param);
            else if (eoheaders.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable")) 
                param = new QuotedPrintableEncodeStream(param);
            
        }

        // bodyStream is the stream the signature layer reads, so it is rebuilt below when
        // compression comes first.
        bodyStream = new MessageBodyStream(param, eoheaders, eohashAlg);
        ByteStream beginStream = bodyStream;
        // Reset so headers from an earlier call do not carry over; if no layer is enabled the
        // result stays empty.
        mimeHeaders = "";
        // Compressing first: the compressed part is Base64-encoded only when no signature or
        // encryption layer will wrap it later, because those layers carry their own encoding.
        if (signing && compressBeforeSigning) {
            LogInfo(logger, 2, "Compression enabled");
            LogInfo(logger, 1, "Beginning compression");
            beginStream = new CompressedDataStream(beginStream, mimeHeaders, logger);
            osEncode = eoEncodeOutput && !signDetached && !encrypting;
            mimeHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
            mimeHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
            mimeHeaders = mimeHeaders + "Content-Transfer-Encoding: " + (osEncode ? "base64" : "binary") + "\r\n\r\n";
            if (osEncode) beginStream = new Base64EncodingStream(beginStream);
            if (this.IsLogging()) beginStream = new LoggingStream(beginStream, logger, ".compress", mimeHeaders);
            // Wrapping the compressed stream in a new MessageBodyStream makes the signature cover
            // the compressed part and its headers rather than the raw input.
            bodyStream = new MessageBodyStream(beginStream, mimeHeaders, eohashAlg);
        }
        if (signDetached) {
            string hashAlgName = HashIdToMicalg(eohashAlg);
            // Encode only when this is the outermost layer. For example, with output encoding on,
            // no encryption, signing true and compressBeforeSigning false, this is false because
            // compression will follow.
            osEncode = eoEncodeOutput && !encrypting && !(signing && !compressBeforeSigning);
            LogInfo(logger, 1, "Beginning signing");
            if (detachedSignature) {
                LogInfo(logger, 2, "Signature detached");
                // The boundary separates the signed content from the signature part in the
                // multipart/signed body.
                string boundary = GenerateBoundary();
                LogInfo(logger, 2, "Generated boundary: " + boundary);
                beginStream = new DetachedSignatureStream(bodyStream, boundary, includeCertificates, includeSignedAttributes, includeContentType, includeSigningTime, eohashAlg, signers, includeCapabilities, this.includeSignatureHeaders, chunkSize);
                
                ((DetachedSignatureStream)beginStream).SetContentTypeOid(contentTypeOid);
                ((DetachedSignatureStream)beginStream).SetRequestReceipt(requestReceipts != 0);
                ((DetachedSignatureStream)beginStream).SetSignatureOid(signatureOid);
                // The detached branch adds no Base64 layer; the headers describe a multipart body
                // whose micalg comes from the hash id.
                mimeHeaders = "MIME-Version: 1.0\r\n";
                mimeHeaders = mimeHeaders + "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + hashAlgName + "; boundary=\"" + boundary + "\"\r\n\r\n";
            }
            else {
                LogInfo(logger, 2, "Signature non-detached");
                beginStream = new SigningStream(bodyStream, includeSignedAttributes, includeContentType, includeSigningTime, eohashAlg, signers, includeCapabilities, this.includeSignatureHeaders, chunkSize, contentTypeOid, logger);
                mimeHeaders = "MIME-Version: 1.0\r\n";
                mimeHeaders += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
                if (osEncode) {
                    mimeHeaders += "Content-Transfer-Encoding: base64\r\n";
                }
                mimeHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                if (osEncode) beginStream = new Base64EncodingStream(beginStream);
            }
            // The logging wrapper sits outside the Base64 layer, so it records the encoded bytes.
            if (this.IsLogging()) beginStream = new LoggingStream(beginStream, logger, ".sign", mimeHeaders);
        }
        // Compressing after signing: the compression stream receives the signature headers, or an
        // empty string when no signature layer was added.
        if (signing && !compressBeforeSigning) {
            LogInfo(logger, 2, "Compression enabled");
            LogInfo(logger, 1, "Beginning compression");
            beginStream = new CompressedDataStream(beginStream, mimeHeaders, logger);
            // Encrypting would wrap this part, so Base64 is applied here only when no encryption
            // follows.
            osEncode = eoEncodeOutput && !encrypting;
            mimeHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
            mimeHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
            mimeHeaders = mimeHeaders + "Content-Transfer-Encoding: " + (osEncode ? "base64" : "binary") + "\r\n\r\n";
            if (osEncode) beginStream = new Base64EncodingStream(beginStream);
            if (this.IsLogging()) beginStream = new LoggingStream(beginStream, logger, ".compress", mimeHeaders);
        }
        if (encrypting) {
            LogInfo(logger, 1, "Beginning encryption");
            // The encryption layer takes the current inner headers, the recipient list and its
            // count, and the key length and OID prepared by SetEncryptionAlgorithm.
            beginStream = new EncryptingStream(beginStream, mimeHeaders, recipients, recipients.Count, encryptionAlgorithm, keyLength, useOaepPadding, digestAlgorithm, encryptionKeyId, encryptionPassword, blockSize, logger);
            mimeHeaders = "MIME-Version: 1.0\r\n";
            mimeHeaders += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
            if (eoEncodeOutput) {
                mimeHeaders += "Content-Transfer-Encoding: base64\r\n";
            }
            mimeHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
            // These three are the GCM OIDs matched in SetEncryptionAlgorithm, so authenticated
            // encryption is labelled authEnveloped-data instead.
            if (encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.46") {
                mimeHeaders = mimeHeaders.Replace("smime-type=enveloped-data", "smime-type=authEnveloped-data");
            }
            // As the outermost layer, encryption is Base64-encoded whenever output encoding is
            // requested.
            if (eoEncodeOutput) beginStream = new Base64EncodingStream(beginStream);
            if (this.IsLogging()) beginStream = new LoggingStream(beginStream, logger, ".encrypt", mimeHeaders);
        }
        return beginStream;
    }
    /// <summary>
    /// Names are compared case-insensitively and OIDs exactly. Only the hyphenated SHA-2 names
    /// match, so "SHA-256" gives 4 and "sha256" throws. The ids run from 1 to 6, with SHA-224 as 3.
    /// </summary>
    static int HashNameToId(string param) {
        int hashAlg = 0;
        if (param.ToLower(CultureInfo.InvariantCulture).Equals("sha1") || 
            param.ToLower(CultureInfo.InvariantCulture).Equals("sha-1") || param.Equals("1.3.14.3.2.26")) {
            hashAlg = 1;
        }
        else if (param.ToLower(CultureInfo.InvariantCulture).Equals("md5") || param.Equals("1.2.840.113549.2.5")) {
            hashAlg = 2;
        }
        else if (param.ToLower(CultureInfo.InvariantCulture).Equals("sha-256") || param.Equals("2.16.840.1.101.3.4.2.1")) {
            hashAlg = 4;
        }
        else if (param.ToLower(CultureInfo.InvariantCulture).Equals("sha-384") || param.Equals("2.16.840.1.101.3.4.2.2")) {
            hashAlg = 5;
        }
        else if (param.ToLower(CultureInfo.InvariantCulture).Equals("sha-512") || param.Equals("2.16.840.1.101.3.4.2.3")) {
            hashAlg = 6;
        }
        else if (param.ToLower(CultureInfo.InvariantCulture).Equals("sha-224") || param.Equals("2.16.840.1.101.3.4.2.4")) {
            hashAlg = 3;
        }
        else {
            throw new ArchiveException(10194, "Unrecognized hash algorithm.");
        }
        return hashAlg;
    }

    /// <summary>
    /// Inverse of HashNameToId for the micalg header; any id outside 1–6 gives an empty string.
    /// </summary>
    static string HashIdToMicalg(int param) {
        string hashAlg = "";
        if (param == 1) {
            hashAlg = "sha1";
        }
        else if (param == 2) {
            hashAlg = "md5";
        }
        else if (param == 4) {
            hashAlg = "sha-256";
        }
        else if (param == 5) {
            hashAlg = "sha-384";
        }
        else if (param == 6) {
            hashAlg = "sha-512";
        }
        else if (param == 3) {
            hashAlg = "sha-224";
        }
        return hashAlg;
    }
    /// <summary>
    /// The input is the bytes of this instance's hash code, so repeated calls on the same encoder
    /// give the same boundary. Exceptions from the algorithm and mode setters are swallowed, and
    /// the computed result is hex-encoded behind the "boundary" prefix.
    /// </summary>
    private string GenerateBoundary() {
        byte[] tmpData = StringUtils.IntToBytes(GetHashCode());
        ArmorStream armor = new ArmorStream(null, new object());
        armor.SetInput(tmpData);
        try {
            armor.SetAlgorithm(1);
            armor.SetMode(2);
        }
        catch (ArchiveException ) {
        }
        return "boundary" + StringUtils.ToHex(armor.ComputeResult());
    }
    /// <summary>
    /// Writes only when a logger exists, is enabled, and its level is at least param2; this class
    /// uses 1 for stage starts and 2 for details.
    /// </summary>
    private static void LogInfo(ILogger param, int param2, string param3) {
        if (param != null && param.GetLogLevel() >= param2 && param.IsEnabled()) {
            param.Log(param2, param3, "INFO");
        }
    }

        
}

/// <summary>
/// A read-only pass-through that copies every byte read from the inner stream to the logger under a
/// fixed suffix.
/// </summary>
internal sealed class LoggingStream : ByteStream {
    string suffix = "";
    ILogger logger = null;
    ByteStream inner = null;
    /// <summary>
    /// A is the inner stream, b the logger, f the suffix (null becomes empty) and g the headers,
    /// which are logged immediately so they come before any data.
    /// </summary>
    public LoggingStream(ByteStream a, ILogger b, string f, string g) {
        inner = a;
        logger = b;
        if (f == null) f = "";
        suffix = f;
        LogHeaders(g);
    }
    public override Int32 Available() { return inner.Available(); }
    /// <summary>
    /// The end-of-stream value -1 is passed through without logging; any other value is logged as a
    /// single byte.
    /// </summary>
    public override Int32 ReadByte() {
        int value = inner.ReadByte();
        if (value != -1) {
            byte[] data = new byte[1]{(byte) (value & 0xFF)};
            LogData(data, 0, 1);
        }
        return value;
    }
    /// <summary>
    /// Only the bytes actually read are logged, using the count returned by the inner stream rather
    /// than the requested count.
    /// </summary>
    public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
        count = inner.Read(buffer, offset, count);
        if (count > 0) {
            LogData(buffer, offset, count);
        }
        return count;
    }
#pragma warning disable 1998
    public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
        count = await inner.ReadAsync(buffer, offset, count, cancellationToken);
        if (count > 0) {
            LogData(buffer, offset, count);
        }

        return count;
    }
#pragma warning restore 1998
    public override void Flush() { inner.Flush(); }
    /// <summary>
    /// Ensures the logged headers end in a blank line: "A\r\n" becomes "A\r\n\r\n" and "A" gets
    /// both line breaks added. Null or empty headers log nothing.
    /// </summary>
    private void LogHeaders(string a)
    {
        string s = a;
        if (logger != null && logger.IsEnabled()) {
            if (s == null || s.Length == 0) return;
            if (!s.EndsWith("\r\n\r\n", StringComparison.Ordinal)) {
                if (s.EndsWith("\r\n", StringComparison.Ordinal)) {
                    s += "\r\n";
                }
                else {
                    s += "\r\n\r\n";
                }
            }
            byte[] bytes = StringUtils.GetBytes(s);
            logger.Write(suffix, bytes, 0 /* pos */, bytes.Length);
        }

    }
    /// <summary>
    /// Logs the given slice of the buffer only while the logger is present and enabled.
    /// </summary>
    private void LogData(byte[] a, int b, int f)
    {
        if (logger != null && logger.IsEnabled()) {
            logger.Write(suffix, a, b, f);
        }

    }


}
}
