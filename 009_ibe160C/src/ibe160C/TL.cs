/*
 * Decrypts an S/MIME enveloped-data message that arrives in chunks. b strips any part header,
 * detects and undoes base64, and feeds the bytes to a CmsContentInfoParser, keeping unconsumed
 * bytes in pending. f takes encrypted content bytes, and its first call runs InitDecryptor, which
 * picks the matching recipient info, unwraps the content key with RSA and builds the symmetric
 * decryptor. f buffers ciphertext, and DecryptBlocks writes whole blocks to output while holding
 * back the last block. H must be called at the end of input to flush the buffers and write the
 * final padded block.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Security.Cryptography;

namespace ibe160C
{
	internal sealed class tl : PE
	{
		private Kt component = null;
		private tJ output = null;
		private EngineArrayList certificates = new EngineArrayList();
		private CmsContentInfoParser parser = null;
		private ICryptoTransform decryptor = null;
		/// <summary>
		/// Maps attribute OIDs to the short labels MatchIssuer uses when it builds the issuer DN
		/// string; filled in the constructor.
		/// </summary>
		protected internal Hashtable bmt = new Hashtable();
		/// <summary>
		/// remainder holds the ciphertext block kept back from TransformBlock so that H can pass it
		/// to TransformFinalBlock; remainderLength counts its valid bytes.
		/// </summary>
		private int remainderLength = 0;
		private byte[] remainder = null;
		/// <summary>
		/// Bytes the parser did not consume on the previous b call; they are put in front of the
		/// next chunk.
		/// </summary>
		private byte[] pending = new byte[0];
		private int bufferedLength = 0;
		/// <summary>
		/// Ciphertext collects here until a chunk would fill the 65536 bytes, which limits how
		/// often DecryptBlocks runs.
		/// </summary>
		private byte[] buffer = new byte[65536];
		/// <summary>
		/// Stays true until base64 detection has run once, or until the header parser has already
		/// decided the encoding.
		/// </summary>
		private bool checkEncoding = true;
		private ByteBuffer headBuffer = new ByteBuffer();
		private string encryptionAlgorithm = null;
		private string recipientCertAlt = "";
		private string keyEncryptionAlgorithm = null;
		private IncrementalBase64Decoder decoder = null;
		private tY headerParser = new tY();
		private string recipientCert = "";
		private bool useKeyDecrypt = true;
		/// <summary>
		/// When PKCS#1 v1.5 key unwrapping fails, a random key of the algorithm's length is used
		/// instead of throwing, and usedRandomKey records that this happened.
		/// </summary>
		private bool randomKeyOnFailure = true;
		private bool usedRandomKey = false;
		private bool requireOaep = false;
		private ByteBuffer blockBuffer = new ByteBuffer();

		/// <summary>
		/// Needs a certificate for which pb() is true and at least one of recipientCert,
		/// recipientCertAlt or the certificate's xa() value; otherwise it throws code 222 or 201.
		/// </summary>
		internal tl(Kt component, tJ output, CertificateObject cert, string recipientCert, string recipientCertAlt, bool useKeyDecrypt) 
		{
			this.component = component;
			this.output = output;
			this.certificates.Clear();
			this.certificates.Add(cert);
			this.parser = new CmsContentInfoParser(this);	
			this.recipientCert = recipientCert;
			this.recipientCertAlt = recipientCertAlt;
			this.useKeyDecrypt = useKeyDecrypt;
			randomKeyOnFailure = true;
			usedRandomKey = false;

			// Labels registered here replace OIDs in the issuer DN shown in the component event
			// and in error details.
			wx.M(bmt, "1.2.840.113549.1.9.1", "E");
			wx.M(bmt, "2.5.4.3", "CN");
			wx.M(bmt, "2.5.4.6", "C");
			wx.M(bmt, "2.5.4.7", "L");
			wx.M(bmt, "2.5.4.8", "S");
			wx.M(bmt, "2.5.4.9", "STREET");
			wx.M(bmt, "2.5.4.10", "O");
			wx.M(bmt, "2.5.4.11", "OU");
			wx.M(bmt, "2.5.4.12", "T");
			wx.M(bmt, "2.5.4.17", "PostalCode");

			if (!(cert != null && cert.pb())) {
				throw new EdiEngineException(222, "No digital id was specified.");
			}

			string rid = cert.xa();

			if ((recipientCert == null || recipientCert.Length == 0) && (recipientCertAlt == null || recipientCertAlt.Length == 0) && (rid == null || rid.Length == 0)) {
				throw new EdiEngineException(201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
			}
		}
		/// <summary>
		/// Adds another candidate certificate. The fallback search in InitDecryptor tries the
		/// candidates in insertion order, so they must be added before the first f call.
		/// </summary>
		public void b(CertificateObject cert) {
			certificates.Add(cert);
		}

		public String A() {
			return encryptionAlgorithm;
		}

		public String w() {
			return keyEncryptionAlgorithm;
		}

		/// <summary>
		/// Changing the fallback policy also clears the random-key flag.
		/// </summary>
		public void U(bool value) {
			this.randomKeyOnFailure = value;
			usedRandomKey = false;
		}

		public bool m() {
			return usedRandomKey;
		}

		public void F(bool value) {
			requireOaep = value;
		}

		/// <summary>
		/// Returns how many bytes the parser consumed from pending plus the new data, not from this
		/// chunk alone. It returns 0 while the header parser or the 512-byte detection buffer is
		/// still collecting input.
		/// </summary>
		public int b(byte[] data, int offset, int count) {

			// Once the header parser reports a complete header, input continues with the bytes
			// after it. A header for which w() is true turns on decoding and skips detection.
			if (headerParser.F(data, offset, count)) {
				data = headerParser.x();
				offset = headerParser.e();
				count = headerParser.C();
				if (count == 0) return 0;
				
				if ((decoder == null) && headerParser.w()) {
					checkEncoding = false;
					decoder = new IncrementalBase64Decoder();
				}
			}

			// Without a header decision, the first 512 bytes are collected and tested by tC.K.
			// Shorter input waits for more data or for H.
			if (checkEncoding) {
				if (headBuffer != null) {
					headBuffer.o(data, offset, count);
					if (headBuffer.U() < 512) return 0;
					else {
						data = headBuffer.S();
						offset = 0;
						count = data.Length;
						headBuffer = null;
					}
				}
				if (tC.K(data, offset, count)) {
					decoder = new IncrementalBase64Decoder();
				}
				checkEncoding = false;
			}

			// Decoded bytes replace the chunk, so offset and count refer to the decoder output
			// from here on.
			if (decoder != null) {
				data = decoder.b(data, offset, count);
				offset = 0;
				count = data.Length;
			};

			// The parser reads pending and the new data as one array, and what it leaves becomes
			// the next pending. For example, 10 pending bytes plus 100 new with 90 consumed leaves
			// 20.
			byte[] combined = new byte[pending.Length + count];
			EngineClock.t(pending, 0, combined, 0, pending.Length);
			EngineClock.t(data, offset, combined, pending.Length, count);

			int bytesRead = parser.g(combined, 0);
			pending = new byte[combined.Length - bytesRead];
			EngineClock.t(combined, bytesRead, pending, 0, combined.Length - bytesRead);

			return bytesRead;
		}

		/// <summary>
		/// Appends content bytes to buffer. When the buffered bytes plus the new chunk would reach
		/// the buffer size, both are merged and decrypted at once and the buffer is emptied; for
		/// example, 65000 buffered plus 1000 new decrypts 66000 bytes.
		/// </summary>
		public void f(byte[] data, int offset, int count) {
			if (decryptor == null) {
				InitDecryptor();
			}

			if (bufferedLength + count >= buffer.Length) {
				byte[] temp = new byte[bufferedLength + count];
				EngineClock.t(buffer, 0, temp, 0, bufferedLength);
				EngineClock.t(data, offset, temp, bufferedLength, count);
				DecryptBlocks(temp, 0, temp.Length);
				bufferedLength = 0;
			}
			else {
				EngineClock.t(data, offset, buffer, bufferedLength, count);
				bufferedLength += count;
			}
		}

		/// <summary>
		/// Walks the issuer RDNs, decoding values as UTF-16BE when the tag is 30 and with Pb.Dj
		/// otherwise. It returns true when every value of at least one RDN occurs as a substring of
		/// the recipient string. It also prepends each attribute to dn[0] as label=value, so the
		/// string lists attributes in reverse order, with OIDs replaced by labels from names.
		/// </summary>
		private static bool MatchIssuer(string recipeint, IssuerAndSerialNumber sd, Hashtable names, string[] dn) {
			bool foundDN = false;
			EngineArrayList rdns = sd.x.v.adt;
			for (int j = 0; j < rdns.j(); j++) {
				RelativeDistinguishedName rdn = (RelativeDistinguishedName)rdns.T(j);
				EngineArrayList tavs = rdn.adt;
				bool allMatch = tavs.j() > 0;
				for (int k = 0; k < tavs.j(); k++) {
					AttributeTypeAndValue tav = (AttributeTypeAndValue)tavs.T(k);
					String oid = tav.D.p;

					String val = "";
					if (tav.b.ado == 30) {
						val = Pb.fR(tav.b.adp, "UTF-16BE");
					}
					else {
						val = Pb.Dj(tav.b.adp);
					}

					if (!(recipeint.IndexOf(val) > -1)) {
						allMatch = false;
					}

					if (wx.M(names, oid) != null) {
						oid = (string)wx.M(names, oid);
					}
					dn[0] = oid + "=" + val + (dn[0].Length > 0 ? ", " + dn[0] : dn[0]);
				}
				foundDN |= allMatch;
			}

			return foundDN;
		}

		/// <summary>
		/// Picks the recipient identity in this order: recipientCert, then recipientCertAlt, then
		/// the supplied certificates, which must offer a serial number or a subject key id. It then
		/// checks the envelope, extracts the IV, selects a recipient info, unwraps the content key
		/// and creates the decryptor. Any failure is rethrown as tt 192 with the message and the
		/// inner code.
		/// </summary>
		private void InitDecryptor() {
			String cn = "";
			byte[] sn = null;
			byte[] rid = null;
			CertificateObject recip;

			try {
				if (this.recipientCert != null && this.recipientCert.Length > 0) {
					recip = new CertificateObject(7, this.recipientCert, "", "*");
					cn = recip.pI();
					sn = Pb.DG(recip.xa());
					rid = recip.pY();
				}
				else if (this.recipientCertAlt != null && this.recipientCertAlt.Length > 0) {
					recip = new CertificateObject(6, this.recipientCertAlt, "", "*");
					cn = recip.pI();
					sn = Pb.DG(recip.xa());
					rid = recip.pY();
				} else {
					bool snNoMatch = true;
					bool ridNoMatch = true;
					for (int i = 0; i < this.certificates.j(); i++) {
						recip = (CertificateObject)this.certificates.T(i);
						if (snNoMatch) snNoMatch = Pb.Dp(recip.xa());
						if (ridNoMatch) ridNoMatch = recip.pY() == null || recip.pY().Length == 0;
					}
					if (snNoMatch && ridNoMatch) {
						throw new EdiEngineException(201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
					}
				}

				// parser.e must already hold parsed enveloped data, so this succeeds only once the
				// parser has reached the encrypted content.
				if (!(parser.e.x is CmsEnvelopedData)) {
					throw new EdiEngineException(193, "Data is not encrypted data!");
				}

				CmsEnvelopedData envelopedData = (CmsEnvelopedData)parser.e.x;
				if (envelopedData.v.x.p.Equals("1.2.840.113549.1.7.1") == false) {
					throw new EdiEngineException(193, "Unrecognized encrypted content type.");
				}

				encryptionAlgorithm = envelopedData.v.bdg.X.p;
				// Only the listed content-encryption OIDs pass, and each maps to a cipher in the
				// selection further down.
				if (!(encryptionAlgorithm.Equals("1.2.840.113549.3.2") || encryptionAlgorithm.Equals("1.2.840.113549.3.4") || encryptionAlgorithm.Equals("1.3.14.3.2.7") || encryptionAlgorithm.Equals("1.2.840.113549.3.7") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))) {
					throw new EdiEngineException(194, "Unrecognized encryption algorithm.");
				}
				Asn1Value algorithmParams = envelopedData.v.bdg.bdf;
				byte[] iv = null;
				
				int keyLenInBits = 0;
				// For the 3DES, DES and AES OIDs the parameter octets are the IV itself. For RC2
				// they are a structure holding the IV and the key bits. The RC4 OID leaves the IV
				// null.
				if (encryptionAlgorithm.Equals("1.2.840.113549.3.7") || encryptionAlgorithm.Equals("1.3.14.3.2.7") || encryptionAlgorithm.StartsWith("2.16.840.1.101.3.4.1")) {
					iv = algorithmParams.adp;
				}
				else if (encryptionAlgorithm.Equals("1.2.840.113549.3.2")) {
					Rc2CbcParameters rc2IV = new Rc2CbcParameters();
					byte[] rc2ParamData = algorithmParams.C();
					rc2IV.x(rc2ParamData);
					iv = rc2IV.M.adp;
					keyLenInBits = rc2IV.b();
				}

				// AES needs a 16-byte IV and the other block ciphers an 8-byte one; RC4 is exempt
				// from the check.
				if (encryptionAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && iv.Length != 16) {
					throw new EdiEngineException(192, "Length of initialization vector must be 16.");
				}
				else if (!encryptionAlgorithm.Equals("1.2.840.113549.3.4") && !encryptionAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && iv.Length != 8) {
					throw new EdiEngineException(192, "Length of initialization vector must be 8.");
				}

				if (envelopedData.a.m() == 0) {
					throw new EdiEngineException(192, "No RecipientInfos specified!");
				}

				CmsKeyTransRecipientInfo keyTransRID = null;
				int macthedRidIndex = -1;
				int keyIndex = -1;
				String errDetails = "";
				// Recipient infos are tried in order against the preloaded serial, then the
				// preloaded subject key id, then every supplied certificate by serial and by key
				// id. A serial match also needs the issuer to match, while a key id match is
				// enough on its own.
				for (int i = 0; i < envelopedData.a.m(); i++) {
					CmsKeyTransRecipientInfo ri = (CmsKeyTransRecipientInfo)envelopedData.a.r(i);
					byte[] targetSN = ri.x.M.adp;
					byte[] subjectKeyId = ri.a.adp;

					byte[] normalizedSN = new EA(1, targetSN).N();
					// The hex serial is left-padded to an even length, so ABC becomes 0ABC and
					// reads as whole bytes.
					String sTargetSN = new EA(1, targetSN).HL(16).ToUpper();
					sTargetSN = sTargetSN.Length % 2 == 1 ? "0" + sTargetSN : sTargetSN;

					String[] dn = { "" };
					bool snMatched = false;
					bool dnMatched = false;
					bool ridMatched = false;
					if (sn != null && CJ.bw(normalizedSN, sn)) {
						snMatched = true;
						dnMatched = MatchIssuer(cn, ((CmsKeyTransRecipientInfo)envelopedData.a.r(i)).x, this.bmt, dn);
						macthedRidIndex = i;
						// A match on the preloaded identity takes the private key from the last
						// certificate in the list.
						keyIndex = certificates.j()-1;
					} else if (rid!=null && rid.Length>0 && b(subjectKeyId, rid)) {
						ridMatched=true;
						macthedRidIndex = i;
						keyIndex = certificates.j()-1;
					} else {
						for (int j = 0; j < this.certificates.j(); j++) {
							CertificateObject rcp = (CertificateObject)this.certificates.T(j);

							String recipientSN = rcp.xa();
							// Supplied serials are padded the same way. A candidate whose serial
							// matches but whose issuer does not is remembered, and the search
							// continues.
							recipientSN = recipientSN.Length % 2 == 1 ? "0" + recipientSN : recipientSN;
							if (!Pb.Dp(recipientSN)) {
								sn = Pb.DG(recipientSN);
								if (CJ.bw(normalizedSN, sn)) {
									snMatched = true;
									macthedRidIndex = i;
									keyIndex = j;
									cn = rcp.pI();
									dnMatched = MatchIssuer(cn, ((CmsKeyTransRecipientInfo)envelopedData.a.r(i)).x, this.bmt, dn);
									if (dnMatched) break;
								}
							}

							byte[] recipientRid = rcp.pY();
							if (recipientRid!=null && recipientRid.Length>0) {
								if (b(subjectKeyId, recipientRid)) {
									ridMatched=true;
									macthedRidIndex = i;
									keyIndex = j;
									cn = rcp.pI();
									break;
								}
							}
						}
					}

					// If no DN has been built yet, it is built with the current cn so the event
					// and error text always show the issuer.
					if (Pb.Dp(dn[0])) {
						dnMatched = MatchIssuer(cn, ((CmsKeyTransRecipientInfo)envelopedData.a.r(i)).x, this.bmt, dn);
					}

					// The component is told about every recipient info examined, with its issuer,
					// serial and content algorithm.
					if (this.component != null) {
						this.component.ch(dn[0], sTargetSN, encryptionAlgorithm);
					}

					// && binds tighter than ||, so this accepts a serial plus issuer match, or a
					// key id match.
					if (snMatched && dnMatched || ridMatched) {
						keyTransRID = (CmsKeyTransRecipientInfo)envelopedData.a.r(i);
						break;
					} else {
						errDetails += "\r\nRecipient SerialNumber: " + sTargetSN + ";  ";
						errDetails += "Recipient Issuer: " + dn[0] + "";
					}
				}

				// If no recipient fully matched, the last one whose serial or key id matched is
				// used anyway.
				if (keyTransRID == null && macthedRidIndex != -1) {
					keyTransRID = (CmsKeyTransRecipientInfo)envelopedData.a.r(macthedRidIndex);
				}
				
				// With no match at all, the list of acceptable recipients goes to the component's
				// error event, and the thrown exception carries a short message.
				if (keyTransRID == null) {
					String errMessage = "This certificate cannot be used to decrypt this message. The message can " +
						"be decrypted with one of the following certificates:" + errDetails;
					if (component != null) {
						component.FireError(201, errMessage);
					}
					throw new EdiEngineException(201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
				}

				byte[] encKey = keyTransRID.m.adp;

				CertificateObject keyInfo = (CertificateObject)certificates.T(keyIndex);
				byte[] decryptKey = null;

				keyEncryptionAlgorithm = CmsOidNames.v(keyTransRID.F.X.p);

				bool useOAEP;
				// The key-transport OID decides the padding: one OID selects PKCS#1 v1.5, the
				// other OAEP, and any other is rejected.
				if (keyTransRID.F.X.p.Equals("1.2.840.113549.1.1.1")) {
					useOAEP = false;
				}
				else if (keyTransRID.F.X.p.Equals("1.2.840.113549.1.1.7")) {
					useOAEP = true;
				}
				else {
					throw new EdiEngineException(194, "Unrecognized secret key encryption algorithm (OID: " + keyTransRID.F.X.p + "). Please use RSA.");
				}

				// This path handles every OAEP message and every message when useKeyDecrypt is
				// off; th.j is used only for v1.5 with useKeyDecrypt on.
				if (!(useKeyDecrypt && !useOAEP)) {
					System.Security.Cryptography.RSAParameters rsaParams = (System.Security.Cryptography.RSAParameters)CJ.F(keyInfo);
					byte[] label = null; String hashName = null; String maskHashName = null;
                    if (useOAEP)
                    {
						// The OAEP hash, mask hash and a non-empty label are read when present;
						// missing ones stay null for CryptoFactory.Q.
						RsaOaepParameters oaepParams = (RsaOaepParameters)keyTransRID.F.bdf;
						if (oaepParams != null) {
							if (oaepParams.e != null) {
								hashName = CmsOidNames.w(oaepParams.e.X.p);
							}

							if (oaepParams.r != null) {
								maskHashName = CmsOidNames.w(oaepParams.r.X.X.p);
							}

							if (oaepParams.D != null && oaepParams.D.bdf != null && oaepParams.D.bdf.adp != null && oaepParams.D.bdf.adp.Length > 0) {
								label = oaepParams.D.bdf.adp;
							}
						}
					}
					else if (this.requireOaep) {
						throw new EdiEngineException(192, "S/MIME message was not encrypted with RSAES-OAEP.");
					}
					try {						
						decryptKey = CryptoFactory.Q(rsaParams, encKey, useOAEP, label, hashName, maskHashName);
					}
                    catch (Exception ex)
                    {
                        // When a v1.5 unwrap fails and the fallback is on, a random key of
                        // CmsOidNames.b bits is generated, so 128 bits gives 16 bytes, and
                        // decryption goes on. A negative length or an OAEP failure is rethrown.
                        if (!useOAEP && this.randomKeyOnFailure)
                        {
                            int keylen = CmsOidNames.b(encryptionAlgorithm);
                            if (keylen < 0)
                                throw ex;

                            decryptKey = new byte[keylen / 8];
                            CryptoFactory.G(decryptKey);
                            usedRandomKey = true;
                        }
                        else
                            throw ex;
                    }
				}
				else {
					// As on the other path, requireOaep rejects a v1.5 message before any key is
					// unwrapped.
					if (this.requireOaep) throw new EdiEngineException(192, "S/MIME message was not encrypted with RSAES-OAEP.");
                    
					try {
						decryptKey = th.j(encKey, keyInfo.xL(), keyInfo.xT());
					}
					catch (Exception ex) 
					{
                        // Same random-key fallback as the RSA-parameters path.
                        if (!useOAEP && this.randomKeyOnFailure)
                        {
                            int keylen = CmsOidNames.b(encryptionAlgorithm);
                            if (keylen < 0)
                                throw ex;

                            decryptKey = new byte[keylen / 8];
                            CryptoFactory.G(decryptKey);
                            usedRandomKey = true;
                        }
                        else
                            throw ex;
					}
				}

				// The content OID chooses the cipher, and PKCS7 padding is set so that
				// TransformFinalBlock in H removes the padding.
				SymmetricAlgorithm sa = null;
				if (encryptionAlgorithm.Equals("1.2.840.113549.3.7")) {
					sa = CryptoFactory.Q("3des");
				}
				else if (encryptionAlgorithm.Equals("1.2.840.113549.3.2")) {
					sa = CryptoFactory.Q("rc2");
				}
				else if (encryptionAlgorithm.Equals("1.3.14.3.2.7")) {
					sa = CryptoFactory.Q("des");
				}
				else if (encryptionAlgorithm.Equals("1.2.840.113549.3.4")) {
					sa = CryptoFactory.Q("rc4");
				}
				else if (encryptionAlgorithm.StartsWith("2.16.840.1.101.3.4.1")) {
					sa = CryptoFactory.Q("aes");
				}

				CryptoFactory.t(sa, PaddingMode.PKCS7);
				decryptor = sa.CreateDecryptor(decryptKey, iv);
				// Sized to one input block, the most DecryptBlocks ever holds back.
				remainder = new byte[decryptor.InputBlockSize];
			} catch (Exception ex) {
				String msg = "Unable to decrypt message: " + EdiEngineException.G(ex);
				if (ex is EdiEngineException) {
					msg = msg + " (Code " + ((EdiEngineException)ex).U() + ")";
				}

				throw new tt(192, msg);
			}
		}

		/// <summary>
		/// Sends leftover header-parser bytes and any data still in the detection buffer through b,
		/// and decrypts what remains in buffer. It then requires the parser to report completion
		/// before writing the final block with the end flag set.
		/// </summary>
		public void H() {
			byte[] q = headerParser.F();
			if (q != null) this.b(q, 0, q.Length);

			if (checkEncoding && headBuffer != null && headBuffer.U() > 0) {
				byte[] data = headBuffer.S();
				headBuffer = null;
				this.b(data, 0, data.Length);
			}

			if (bufferedLength > 0) {
				DecryptBlocks(buffer, 0, bufferedLength);
			}

			if (!parser.G) {
				throw new tt(447, "No more data.");
			}

			byte[] data2 = um.X;
			try {
				// If the final block fails after a random key was used, the error is suppressed
				// and um.X is written instead; otherwise the failure becomes tt 192.
				data2 = decryptor.TransformFinalBlock(remainder, 0, remainderLength);
			}
			catch (Exception) {
				if (!usedRandomKey) throw new tt(192, "Could not decode message.");
			}
			output.Y(data2, 0, data2.Length, true);
		}

		/// <summary>
		/// Joins the held-back remainder with the new data and keeps back the trailing partial
		/// block, or a full block when the total is a multiple of the block size, so a block is
		/// always left for TransformFinalBlock. For example, with block size 16, 40 bytes keep 8
		/// and decrypt 32, and 48 bytes keep 16 and decrypt 32.
		/// </summary>
		private void DecryptBlocks(byte[] data, int offset, int count) {
			blockBuffer.x();
			blockBuffer.o(this.remainder, 0, remainderLength);
			blockBuffer.o(data, offset, offset + count);
			remainderLength = blockBuffer.U() % decryptor.InputBlockSize;
			remainderLength = remainderLength > 0 ? remainderLength : decryptor.InputBlockSize;
			int eLess = blockBuffer.U() - remainderLength;
			EngineClock.t(blockBuffer.S(), eLess, this.remainder, 0, remainderLength);

			byte[] dec = new byte[eLess];
			int decs = 0;
			try {
				decs = decryptor.TransformBlock(blockBuffer.S(), 0, eLess, dec, 0);
			} catch (Exception ex) {
				throw new tt(220, "Unknown crypto error: " + EdiEngineException.G(ex));
			}
			output.Y(dec, 0, decs, false);
		}

		/// <summary>
		/// Byte-wise equality in which two nulls are equal and a single null is not; used for
		/// subject key id matching.
		/// </summary>
		public static bool b(byte[] r, byte[] rid) {
			if (r == null && rid == null ) return true;
			if (r == null || rid == null) return false;
			if (r.Length != rid.Length) return false;
			for (int i = 0; i < r.Length; i++) {
				if (r[i] != rid[i]) return false;
			}
			return true;
		}
	}

}

#pragma warning restore 1591
