/*
 * Builds the outbound S/MIME stream chain for one message part. O wraps the caller's stream in
 * optional logging, optional base64 decoding and a tA source, then adds compression before or
 * after signing, a detached or opaque signature, and encryption. After each layer it rewrites
 * outerHeaders with the MIME headers of the new outer part. The setters store the flags,
 * algorithms and certificates that O and bn read, so they must be called before O, and b resets
 * them. tu is a pass-through stream that copies what is read through it, plus a header, to a tz
 * logger under a prefix.
 */
#pragma warning disable 1591

using System;
using System.Text;
using System.Security.Cryptography;

namespace ibe160C
{
    internal sealed class tE:Jt
    {
		private bool multipartFlag = false;
		private bool compressRequested = false;
		private bool detachedSignature = true;
		private bool encryptRequested = false;
		private bool encryptOption = false;
		private bool signOption1 = true;
		private bool signOption2 = true;
		private bool signOption3 = false;
        private bool signRequested = false;
		private bool compressBeforeSign = false;
		private bool signOption4 = true;
        private bool certOption = true;
        private bool decodeBase64Input = false;        
		private String encryptionHash = "sha256";
        private String encryptionSetting1 = "";
		private String encryptionSetting2 = "";
		private bool signOption5 = false;
		private String outerHeaders = "";
		private String encryptionAlgorithm = "";
		/// <summary>
		/// Key length in bits for AES or RC2, set by T(String); 0 means the algorithm name carried
		/// no length.
		/// </summary>
		private int keyLength = 0;
        private String signingHashAlgorithm = "";
        private EngineArrayList recipientCerts = new EngineArrayList();
		/// <summary>
		/// Holds up to two signer certificates: index 0 is set by n(CertificateObject) and index 1
		/// by S(CertificateObject). This list object is only cleared by b(), while recipientCerts
		/// is replaced with a new list.
		/// </summary>
		private EngineArrayList signerCerts = new EngineArrayList();
		private int signingMode = 0;
		/// <summary>
		/// The tA around the input. S() reads its result and the four-argument T forwards to it.
		/// After compress-before-sign it is replaced by a tA over the compressed stream, so the
		/// signer reads the compressed part.
		/// </summary>
		private tA sourceStream = null;
        private tz messageLogger = null;

		internal tE(Object x):base(x)
		{
		}
		/// <summary>
		/// Restores the settings to their field initializer values so the object can be reused for
		/// another message; decodeBase64Input is not reset here.
		/// </summary>
		public void b() {
			multipartFlag = false;
			compressRequested = false;
			detachedSignature = true;
			encryptRequested = false;
			encryptOption = false;
			signOption1 = true;
			signOption2 = true;
			signOption3 = false;
            signRequested = false;
			compressBeforeSign = false;
			signOption4 = true;
			certOption = true;
			encryptionHash = "sha256";
            encryptionSetting1 = "";
			encryptionSetting2 = "";
			signOption5 = false;
			outerHeaders = "";
			encryptionAlgorithm = "";
			keyLength = 0;
			signingHashAlgorithm = "";
            recipientCerts = new EngineArrayList();
            signerCerts.Clear();
            sourceStream = null;
            messageLogger = null;
		}

		/// <summary>
		/// Valid only after O has created sourceStream; before that the call throws a
		/// NullReferenceException.
		/// </summary>
		public byte[] S() {
			return sourceStream.r();
		}

		public EngineArrayList n() {
			return recipientCerts;
		}

		public void b(EngineArrayList recipCert) {
			recipientCerts = recipCert;
		}

		public CertificateObject T() {
			return signerCerts.j() > 0 ? (CertificateObject)signerCerts.T(0) : null;
		}

		public CertificateObject F() {
			return signerCerts.j() > 1 ? (CertificateObject)signerCerts.T(1) : null;
		}

		/// <summary>
		/// Puts the certificate at index 1, first padding the list with nulls to two entries, so an
		/// empty list becomes [null, cert]. A null argument is ignored.
		/// </summary>
		public void S(CertificateObject senderCert) {
			if (senderCert != null) {
				while (signerCerts.j() < 2) {
					signerCerts.Add(null);
				}
				signerCerts.x(senderCert, 1);
			}
		}

		/// <summary>
		/// Puts the certificate at index 0, appending when the list is empty and replacing the
		/// first entry otherwise; null is ignored.
		/// </summary>
		public void n(CertificateObject senderCert) {
			if (senderCert != null) {
				if (signerCerts.j() == 0) signerCerts.Add(senderCert); else signerCerts.x(senderCert, 0);
			}
		}

		/// <summary>
		/// Takes the name from ContentEncryptionAlgorithms.H. When Pb.fq accepts it with AES or
		/// RC2, CBC and the stored key length are appended, so keyLength 192 adds CBC192.
		/// </summary>
		public String y() {
			String ea = ContentEncryptionAlgorithms.H(encryptionAlgorithm);
			if (!Pb.Dp(ea) && (Pb.fq(ea, "AES") || Pb.fq(ea, "RC2"))) {
				ea += "CBC" + keyLength;
			}
			return ea;
		}

		/// <summary>
		/// Upper-cases and normalizes the name, then derives keyLength from the known name or OID
		/// forms: RC2CBC64 gives 64, AESCBC256 gives 256, and any other form gives 0. The name is
		/// then converted by ContentEncryptionAlgorithms.d and stored.
		/// </summary>
		public void T(String bca) {
			bca = bca.ToUpper();
			encryptionAlgorithm = Pb.e(bca);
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
			else {
				keyLength = 0;
			}

			encryptionAlgorithm = ContentEncryptionAlgorithms.d(encryptionAlgorithm);

			// After conversion, these two identifiers default to a 128-bit key when the supplied
			// name carried no length.
			if ((encryptionAlgorithm.Equals("1.2.840.113549.3.2") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) && keyLength == 0) {
				keyLength = 128;
			}
		}

		public bool o() {
			return encryptOption;
		}

		public void F(bool value) {
			this.encryptOption = value;
		}

        public void y(bool value) {
            this.decodeBase64Input = value; 
        }

		public void o(String value) {
			encryptionHash = value;
		}

		public void m(String es) {
			encryptionSetting1 = es;
		}

		public void w(String cs) {
			encryptionSetting2 = cs;
		}

		public void d(bool value) {
			multipartFlag = value;
		}

		public void r(bool value) {
			detachedSignature = value;
		}

		public void i(bool value) {
			signOption1 = value;
		}

		public void A(bool value) {
			signOption2 = value;
		}

		public void K(bool value) {
			this.signOption3 = value;
		}

		/// <summary>
		/// Must be a name GetHashValue accepts before bn runs or O signs with hashValue 0;
		/// otherwise EdiEngineException 194 is thrown, and the empty default is not accepted.
		/// </summary>
		public void P(String acn) {
			signingHashAlgorithm = acn;
		}

		public void T(String srcPartHeader, String attachFilepath, String attachCT, String attachCTE) {
			sourceStream.o(srcPartHeader, attachFilepath, attachCT, attachCTE);
		}

		public String m() {
			return outerHeaders;
		}

		public bool w() {
			return compressBeforeSign;
		}

		public void Z(bool value) {
			compressBeforeSign = value;
		}

		/// <summary>
		/// A logger set here makes d() report whether logging is active, and O inserts a tu layer
		/// after each stage when it is.
		/// </summary>
		public void bg(tz mof) {
			messageLogger = mof;
		}

		public bool d() {
			return messageLogger != null ? messageLogger.hV() : false;
		}

		public bool r() {
			return signOption4;
		}

		public void bb(bool v) {
			signOption4 = v;
		}

		public void bQ(bool v) {
			certOption = v;
		}

		public bool i() {
			return certOption;
		}

		public void bS(bool v) {
			signOption5 = v;
		}

		public bool A() {
			return signOption5;
		}

		/// <summary>
		/// Builds the chain innermost first, so the returned stream is the outermost layer:
		/// encryption over compress-after-sign over the signature over compress-before-sign over
		/// the source. forWrite decides whether the outermost layer is base64 encoded. forEver
		/// records whether the current layer is the last one before the output. With signing on, a
		/// hashValue of 0 is taken from signingHashAlgorithm.
		/// </summary>
		public EngineStream O(EngineStream s, bool encReg, bool compOrig, bool signReg, String partHeader, bool forWrite, int hashValue) {
			EngineStream strm = s;
			bool forEver = forWrite;

			encryptRequested = encReg;
			compressRequested = compOrig;
			signRequested = signReg;

			if (signReg && hashValue == 0) {
				hashValue = GetHashValue(signingHashAlgorithm);
			}

            // Raw input is logged before any base64 decoding, so the log shows the data as
            // supplied.
            if (d()) strm = new tu(strm, messageLogger, ".input", partHeader);

            // Decoding happens only when the part header declares base64 transfer encoding,
            // compared case-insensitively.
            if (decodeBase64Input)
            {
                if (partHeader.ToLower().Contains("content-transfer-encoding: base64"))
                    strm = new Base64EncodingStream(strm);
            }

			// sourceStream receives partHeader and hashValue and sits beneath every later layer.
			sourceStream = new tA(strm, partHeader, hashValue);
			strm = sourceStream;

		
			// The compressed output becomes the new sourceStream, so the signature below covers
			// the compressed part. It is base64 encoded only when forWrite is set and no sign or
			// encrypt layer follows.
			if (compOrig && compressBeforeSign) 
			{
				strm = new Kr(strm, outerHeaders);
				forEver = forWrite && !encReg && !signReg;
				outerHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
				outerHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
				outerHeaders += "Content-Transfer-Encoding: " + (forEver ? "base64" : "binary") + "\r\n\r\n";
				if (forEver) strm = new Base64EncodingStream(strm);
                if (d()) strm = new tu(strm, messageLogger, ".compress", outerHeaders);
				sourceStream = new tA(strm, outerHeaders, hashValue);
			}

			if (signReg) {
				String hashName = GetHashName(hashValue);
				// The signed layer is base64 encoded only when writing, not encrypting, and no
				// compression layer follows. For example, forWrite with compOrig set and
				// compressBeforeSign false leaves it binary for the compressor.
				forEver = forWrite && !encReg && (!compOrig || compressBeforeSign);
				// Detached signing emits multipart/signed with a new boundary and a micalg taken
				// from GetHashName. The other branch emits an opaque signed-data part.
				if (detachedSignature) {
					String boundry = CreateBoundary();
					strm = new KS(sourceStream, boundry, multipartFlag, signOption1, signOption2, signOption3, hashValue, signerCerts, signOption4, certOption, signOption5);
					((KS)strm).e(signingMode != 0);

					outerHeaders = "MIME-Version: 1.0\r\n";
					outerHeaders += "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg="
						+ hashName + "; boundary=\"" + boundry + "\"\r\n\r\n";
				}
				else {
					strm = new tm(sourceStream, signOption1, signOption2, signOption3, hashValue, signerCerts, signOption4, certOption, signOption5);

					outerHeaders = "Mime-Version: 1.0\r\n";
					outerHeaders += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
					if (forEver) {
						outerHeaders += "Content-Transfer-Encoding: base64\r\n";
					}
					outerHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
					if (forEver) strm = new Base64EncodingStream(strm);
				}

                if (d()) strm = new tu(strm, messageLogger, ".sign", outerHeaders);
			}

			// Compress-after-sign wraps everything built so far, including the signature, and its
			// headers replace the signed ones. Its base64 depends only on forWrite and on whether
			// encryption follows.
			if (compOrig && !compressBeforeSign) {
				strm = new Kr(strm, outerHeaders);
				forEver = forWrite && !encReg;
				outerHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
				outerHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
				outerHeaders += "Content-Transfer-Encoding: " + (forEver ? "base64" : "binary") + "\r\n\r\n";
				if (forEver) strm = new Base64EncodingStream(strm);
                if (d()) strm = new tu(strm, messageLogger, ".compress", outerHeaders);
			}

			// Encryption is always the outermost layer. Each recipient certificate is converted
			// with pm() into bytes for tI, and the output is base64 encoded whenever forWrite is
			// set. An empty recipient list gives tI a zero-length array.
			if (encReg) {
				byte[][] certs = new byte[recipientCerts.j()][];
				for (int j = 0; j < recipientCerts.j(); j++) {
					certs[j] = ((CertificateObject)recipientCerts.q(j)).pm();
				}
				strm = new tI(strm, outerHeaders, certs, recipientCerts.j(), encryptionAlgorithm, keyLength, encryptOption, certOption, encryptionHash, encryptionSetting1, encryptionSetting2);

				outerHeaders = "Mime-Version: 1.0\r\n";
				outerHeaders += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
				if (forWrite) {
					outerHeaders += "Content-Transfer-Encoding: base64\r\n";
				}
				outerHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
				if (forWrite) strm = new Base64EncodingStream(strm);
                if (d()) strm = new tu(strm, messageLogger, ".encrypt", outerHeaders);
			}

			return strm;
		}

		/// <summary>
		/// Hashes the buffer with the configured signing hash and passes the digest and signer
		/// settings to KS.J. A CryptographicException is rethrown wrapped in EdiEngineException,
		/// and an unknown hash name already throws 194 from GetHashValue.
		/// </summary>
		public byte[] bn(byte[] b) {
			try {
				int ejHashValue = GetHashValue(signingHashAlgorithm);
				byte[] signData = RunningHash.P(GetHashName(ejHashValue), b);
				return KS.J(signData, signerCerts, ejHashValue, signOption1, signOption2, signOption3, signOption4, certOption, signOption5);
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				throw new EdiEngineException(ex);
			}
		}

		/// <summary>
		/// Maps a hash name or OID to the code used by the signers: sha1 1, md5 2, sha-224 3,
		/// sha-256 4, sha-384 5, sha-512 6. Names compare case-insensitively and OIDs exactly. Only
		/// sha1 and sha256 also accept the undashed form, so sha384 throws.
		/// </summary>
		private static int GetHashValue(String P) {
			int bbk = 0;
			if (P.ToLower().Equals("sha1") || P.ToLower().Equals("sha-1") || P.Equals("1.3.14.3.2.26")) {
				bbk = 1;
			}
			else if (P.ToLower().Equals("md5") || P.Equals("1.2.840.113549.2.5")) {
				bbk = 2;
			}
			else if (P.ToLower().Equals("sha-256") || P.ToLower().Equals("sha256") || P.Equals("2.16.840.1.101.3.4.2.1")) {
				bbk = 4;
			}
			else if (P.ToLower().Equals("sha-384") || P.Equals("2.16.840.1.101.3.4.2.2")) {
				bbk = 5;
			}
			
			else if (P.ToLower().Equals("sha-512") || P.Equals("2.16.840.1.101.3.4.2.3")) {
				bbk = 6;
			}
			else if (P.ToLower().Equals("sha-224") || P.Equals("2.16.840.1.101.3.4.2.4")) {
				bbk = 3;
			}			
			else {
				throw new EdiEngineException(194, "Unrecognized hash algorithm.");
			}
			return bbk;
		}

		/// <summary>
		/// Reverse of GetHashValue, giving the dashed form used in micalg and RunningHash.P except
		/// for sha1 and md5; an unknown code gives an empty string.
		/// </summary>
		private static string GetHashName(int hashValue)
		{
			String hashName = "";
			if (hashValue == 1)
			{
				hashName = "sha1";
			}
			else if (hashValue == 2)
			{
				hashName = "md5";
			}
			else if (hashValue == 4)
			{
				hashName = "sha-256";
			}
			else if (hashValue == 5)
			{
				hashName = "sha-384";
			}
			else if (hashValue == 6)
			{
				hashName = "sha-512";
			}
			else if (hashValue == 3)
			{
				hashName = "sha-224";
			}

			return hashName;
		}

		/// <summary>
		/// Derives the boundary from this object's hash code through Pb.n and DataCodec and
		/// prefixes it with boundary. An EdiEngineException from C or KX is ignored, and whatever
		/// byteArray then holds is used.
		/// </summary>
		private String CreateBoundary() {
			byte[] b = Pb.n(this.GetHashCode());
			DataCodec byteArray = new DataCodec(null, new object());
			byteArray.m(b);
			try {
				byteArray.C(1);
				byteArray.KX(2);
			}
			catch (EdiEngineException) {
			}
			return "boundary" + Pb.Dx(byteArray.T());
		}
    }

    /// <summary>
    /// Read-through stream that forwards to inner. While logger.hV() is true it copies the header
    /// and every byte read to the logger under prefix.
    /// </summary>
    internal sealed class tu : EngineStream {
		private String prefix = "";
		private tz logger = null;
        private EngineStream inner = null;

		public tu(EngineStream s, tz logger, String prefix, String header) {
			inner = s;
			this.logger = logger;
			// A null prefix is stored as empty.
			if (prefix == null) prefix = "";
			this.prefix = prefix;
			WriteHeader(header);
		}

		public override int EQ() {
			return inner.EQ();
		}

		/// <summary>
		/// Single-byte read; -1 marks end of data and is not logged.
		/// </summary>
		public override int Ep() {
			int b = inner.Ep();
			if (b != -1) {
				byte[] b2 = new byte[]{(byte)(b & 0xFF)};
				WriteData(b2, 0, 1);
			}
			return b;
		}

		/// <summary>
		/// Logs exactly the bytes the inner read returned, starting at offset a; zero or negative
		/// counts are not logged.
		/// </summary>
		public override int k(byte[] b, int a, int l) {
			l = inner.k(b, a, l);
			if (l > 0) {
                WriteData(b, a, l);
			}
			return l;
		}

		public override void EV() {
			inner.EV();
		}

		/// <summary>
		/// Null or empty headers are skipped. Other headers are padded to end with a blank line:
		/// one ending in a single CRLF gets one more and one ending in none gets two, so the logged
		/// header is always separated from the data.
		/// </summary>
		private void WriteHeader(String header) {
            if (logger != null && logger.hV())
            {                
                if (header == null || header.Length == 0) return;
				if (!header.EndsWith("\r\n\r\n")) {
					if (header.EndsWith("\r\n")) {
						header += "\r\n";
					}
					else {
						header += "\r\n\r\n";
					}
				}
				byte[] data = Pb.Dy(header);
				logger.J(prefix, data, 0, data.Length);
			}
		}

		private void WriteData(byte[] data, int pos, int avail) {
            if (logger != null && logger.hV())
            {
				logger.J(prefix, data, pos, avail);
			}
		}
	}
}

#pragma warning restore 1591
