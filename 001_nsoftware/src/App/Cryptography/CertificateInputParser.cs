/*
 * Identifies and loads certificate and key material from raw bytes, checks certificate chains, and
 * tests certificate signature algorithms against a policy. ParseKeyInput empties the store and
 * then tries formats in a fixed order: PEM blocks first, then binary structures (after an optional
 * base64 decode), then text formats. The first format that parses adds StoreEntry objects and ends
 * the call, and one-element output arrays report the format found and whether the input was a file
 * path. VerifyCertificateChainCore runs the validity period, trust chain, OCSP and CRL checks in
 * turn, then the host name and signature algorithm checks; CheckCrlRevocation fetches lists
 * through SendHttpRequest, and SplitCertificates breaks trusted-certificate text into single
 * certificates for both. Results come back as a status code plus one-element message arrays.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;
using System.Globalization;

using Filtering;

namespace App.Cryptography {
	partial class CertificateInputParser {
		/// <summary>
		/// isFile and format act as optional one-element output slots. Only index 0 is written, so
		/// null skips them. The store is filled in place and nothing is returned; when every format
		/// fails, the store ends up empty and only the log says so.
		/// </summary>
		public static void ParseKeyInput(Pkcs12Store store, byte[] data, string password, StringHolder log, bool[] isFile, int[] format) {
			// The store is emptied before parsing, so entries from an earlier call never mix with
			// this input, even when nothing parses.
			store.ClearAll();
			bool isData = true;
			// Both output slots are reset first so that an early return never leaves a value from
			// an earlier call behind.
			if (isFile != null) {
				isFile[0] = false;
			}
			if (format != null) {
				format[0] = 0;
			}
			// Only inputs under 1024 bytes are tested as a path. Larger inputs are always treated
			// as content.
			if (data.Length < 1024) {
				string path = DeviceInfoCodec._pHC(data);
				if (new FileChecker(path)._8qf()) {
					if (log != null) {
						log._MX("Input data is in file format.\r\n");
					}
					// The bytes are replaced with what _xNe returns for the path. isData becomes
					// false, which switches every later format code to its file variant (for PEM,
					// 6 instead of 7).
					data = _xNe(path);
					if (isFile != null) {
						isFile[0] = true;
					}
					isData = false;
				}
			}
			// text is the string form of the final bytes. The PEM, XML, PPK, JWK, OpenSSH and
			// SECURITY KEY attempts all read it, while the binary attempts use data.
			string text = DeviceInfoCodec._Y4F(data);
			ObjectList certificates = new ObjectList();
			ObjectList keys = new ObjectList();
			ObjectList pemTags = new ObjectList();
			ObjectList pemHeaders = new ObjectList();
			ObjectList pemBodies = new ObjectList();
			// _tWE fills three parallel lists, where index i of each gives one block's tag, header
			// table and body. If it returns false, parsing falls through to the non-PEM attempts.
			if (_tWE(text, pemTags, pemHeaders, pemBodies)) {
				if (log != null) {
					log._MX("Parsed PEM input data successfully.\r\n");
				}
				// These remember the most recent certificate and the most recent private key of
				// the PKCS8, RSA, DSA or EC kinds. SSH and OpenSSH private keys never set
				// lastPrivateKey.
				CertificateEntry lastCertificate = null;
				KeyContainer lastPrivateKey = null;
				for (int i = 0; i < pemTags.Count; i++) {
					KeyContainer key = new KeyContainer();
					string tag = (string) pemTags[i];
					Hashtable headers = (Hashtable) pemHeaders[i];
					byte[] body = (byte[]) pemBodies[i];
					if (log != null) {
						log._MX("current tag: " + tag + "\r\n");
					}
					// A PKCS7 block stores the whole input as its encoded data, not only this
					// block's body.
					if (tag.Equals("PKCS7")) {
						Pkcs7Entry pkcs7 = new Pkcs7Entry();
						pkcs7._8pH(body);
						if (format != null) {
							format[0] = isData ? P7bDataFormat : P7bFileFormat;
						}
						StoreEntry entry = new StoreEntry();
						entry.ChainEntry = pkcs7;
						entry.EncodedData = data;
						store.AddEntry(entry);
					}
					else if (tag.Equals("CERTIFICATE")) {
						// Each certificate block replaces lastCertificate, so with several
						// certificates only the last one can be paired with a key below.
						CertificateEntry certificate = new CertificateEntry(body);
						if (format != null) {
							format[0] = isData ? 7 : 6;
						}
						StoreEntry entry = new StoreEntry();
						entry.TrustedEntry = certificate;
						entry.EncodedData = DeviceInfoCodec._VRc(body, "CERTIFICATE");
						store.AddEntry(entry);
						lastCertificate = certificate;
					}
					else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
						_EoG(key, body, password);
						if (format != null) {
							format[0] = isData ? 7 : 6;
						}
						StoreEntry entry = new StoreEntry();
						entry.KeyEntry = key;
						entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
						store.AddEntry(entry);
					}
					else if (tag.Equals("SSH2 PUBLIC KEY")) {
						_srf(key, body);
						if (format != null) {
							format[0] = isData ? 7 : 6;
						}
						StoreEntry entry = new StoreEntry();
						entry.KeyEntry = key;
						entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
						// Public-key entries also keep the block body through _1kB as their
						// public-key PEM, alongside the encoded data that every key entry gets
						// from _djE.
						entry.KeyEntry.SetPublicKeyPem(DeviceInfoCodec._1kB(body));
						store.AddEntry(entry);
					}
					else if (tag.Equals("OPENSSH PRIVATE KEY")) {
						_WrA(key, body, password);
						if (format != null) {
							format[0] = isData ? 7 : 6;
						}
						StoreEntry entry = new StoreEntry();
						entry.KeyEntry = key;
						entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
						store.AddEntry(entry);
					}
					else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
						_JRe(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
						if (format != null) {
							format[0] = isData ? 7 : 6;
						}
						StoreEntry entry = new StoreEntry();
						entry.KeyEntry = key;
						entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
						store.AddEntry(entry);
						lastPrivateKey = key;
					}
					else if (tag.Equals("PUBLIC KEY")) {
						_wGH(key, DeviceInfoCodec._Y4F(DeviceInfoCodec._VRc(body, "PUBLIC KEY")));
						if (format != null) {
							format[0] = isData ? 7 : 6;
						}
						StoreEntry entry = new StoreEntry();
						entry.KeyEntry = key;
						entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
						entry.KeyEntry.SetPublicKeyPem(DeviceInfoCodec._1kB(body));
						store.AddEntry(entry);
					}
					else {
						// Legacy blocks may carry a DEK-Info header with a cipher name and a
						// second field. Without that header, cipherName and iv stay null when they
						// are passed to _2XA.
						string cipherName = null;
						byte[] iv = null;
						if (headers != null && HeaderLookup._0EB(headers, "DEK-Info") != null) {
							string[] dekInfo = DeviceInfoCodec._gKC((string) HeaderLookup._0EB(headers, "DEK-Info"), ",", true);
							cipherName = dekInfo[0];
							iv = DeviceInfoCodec._hhc(8, DeviceInfoCodec._uUe(dekInfo[1]));
						}
						// RSA, DSA and EC private blocks are first run through _2XA with the
						// DEK-Info values and then loaded with the kind number 1, 2 or 3. All
						// three become lastPrivateKey.
						if (tag.Equals("RSA PRIVATE KEY")) {
							body = _2XA(body, password, cipherName, iv, false);
							_wWE(key, 1, body);
							if (format != null) {
								format[0] = isData ? 7 : 6;
							}
							StoreEntry entry = new StoreEntry();
							entry.KeyEntry = key;
							entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
							store.AddEntry(entry);
							lastPrivateKey = key;
						}
						else if (tag.Equals("DSA PRIVATE KEY")) {
							body = _2XA(body, password, cipherName, iv, false);
							_wWE(key, 2, body);
							if (format != null) {
								format[0] = isData ? 7 : 6;
							}
							StoreEntry entry = new StoreEntry();
							entry.KeyEntry = key;
							entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
							store.AddEntry(entry);
							lastPrivateKey = key;
						}
						else if (tag.Equals("EC PRIVATE KEY")) {
							body = _2XA(body, password, cipherName, iv, false);
							_wWE(key, 3, body);
							if (format != null) {
								format[0] = isData ? 7 : 6;
							}
							StoreEntry entry = new StoreEntry();
							entry.KeyEntry = key;
							entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
							store.AddEntry(entry);
							lastPrivateKey = key;
						}
						else if (tag.Equals("RSA PUBLIC KEY")) {
							_wGH(key, DeviceInfoCodec._Y4F(DeviceInfoCodec._VRc(body, "RSA PUBLIC KEY")));
							if (format != null) {
								format[0] = isData ? 7 : 6;
							}
							StoreEntry entry = new StoreEntry();
							entry.KeyEntry = key;
							entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
							entry.KeyEntry.SetPublicKeyPem(DeviceInfoCodec._1kB(body));
							store.AddEntry(entry);
						}
						else if (tag.Equals("DSA PUBLIC KEY")) {
							_wGH(key, DeviceInfoCodec._Y4F(DeviceInfoCodec._VRc(body, "DSA PUBLIC KEY")));
							if (format != null) {
								format[0] = isData ? 7 : 6;
							}
							StoreEntry entry = new StoreEntry();
							entry.KeyEntry = key;
							entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
							entry.KeyEntry.SetPublicKeyPem(DeviceInfoCodec._1kB(body));
							store.AddEntry(entry);
						}
						else if (tag.Equals("EC PUBLIC KEY")) {
							_wGH(key, DeviceInfoCodec._Y4F(DeviceInfoCodec._VRc(body, "EC PUBLIC KEY")));
							if (format != null) {
								format[0] = isData ? 7 : 6;
							}
							StoreEntry entry = new StoreEntry();
							entry.KeyEntry = key;
							entry.EncodedData = DeviceInfoCodec._w6c(_djE(key));
							entry.KeyEntry.SetPublicKeyPem(DeviceInfoCodec._1kB(body));
							store.AddEntry(entry);
						}
						else if (tag.Equals("SECURITY KEY")) {
							SecurityKeyEntry securityKey = new SecurityKeyEntry();
							securityKey._RPf(text, password);
							if (format != null) {
								format[0] = SecurityKeyFormat;
							}
							StoreEntry entry = new StoreEntry();
							entry.SecretEntry = securityKey;
							entry.EncodedData = data;
							store.AddEntry(entry);
						}
						else if (log != null) {
							log._MX("Unknown PEM tag (" + tag + ") was ignored.\r\n");
						}
					}
				}
				// The pairing step runs only when the input has exactly two blocks and those are a
				// certificate and a private key. The bytes built by _KMc from the certificate,
				// password and key are then handed to _uZd along with the store.
				if (pemTags.Count == 2 && lastCertificate != null && lastPrivateKey != null) {
					byte[] pfxData = _KMc(lastCertificate._bTH._SoE, password, lastPrivateKey, null);
					_uZd(store, pfxData, password);
					if (format != null) {
						format[0] = isData ? 7 : 6;
					}
				}
				else if (lastCertificate != null && lastPrivateKey != null && store.LinkKeyToCertificate() && format != null) {
					format[0] = isData ? 7 : 6;
				}
				// Once PEM parsing succeeds, the call ends here even if every tag was unknown and
				// no entry was added.
				return;
			}
			// Base64 text is decoded first so that the binary attempts below see the raw
			// structure. Otherwise data keeps the original bytes.
			if (IsBase64String(text)) {
				data = DeviceInfoCodec._ueH(text);
			}
			// The binary formats are tried in the order PFX, X.509, PKCS7, BCFKS, and the first
			// success returns. Each failure is logged and the next one is tried.
			if (BinaryFormatDetector._9Tc(data, true)) {
				try {
					Pkcs12Entry pfx = new Pkcs12Entry();
					pfx.LoadFromPkcs12(data, password);
					if (format != null) {
						format[0] = isData ? 3 : 2;
					}
					StoreEntry pfxEntry = new StoreEntry();
					pfxEntry.CertEntry = pfx;
					pfxEntry.EncodedData = data;
					store.AddEntry(pfxEntry);
					if (log != null) {
						log._MX("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (log != null) {
						log._MX("Parsing ASN.1 input data as PFX certificate failed: " + AtomException._UUF(ex) + "\r\n");
					}
					// An AtomException with code 500 ends the whole call here. The PFX format (3,
					// or 2 for a file) is recorded and no entry is added, so none of the later
					// formats are tried.
					if (ex is AtomException && ((AtomException) ex)._qzc() == 500) {
						if (format != null) {
							format[0] = isData ? 3 : 2;
						}
						return;
					}
				}
				// A failure here is logged only, and parsing continues with the next format.
				try {
					CertificateEntry certificate = new CertificateEntry(data);
					if (format != null) {
						format[0] = isData ? 7 : 6;
					}
					StoreEntry certificateEntry = new StoreEntry();
					certificateEntry.TrustedEntry = certificate;
					certificateEntry.EncodedData = DeviceInfoCodec._VRc(data, "CERTIFICATE");
					store.AddEntry(certificateEntry);
					if (log != null) {
						log._MX("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (log != null) {
						log._MX("Parsing ASN.1 input data as X509 certificate failed: " + AtomException._UUF(ex) + "\r\n");
					}
				}
				// Unlike the PEM PKCS7 case, the encoded data here is the decoded binary rather
				// than the original input.
				try {
					Pkcs7Entry pkcs7 = new Pkcs7Entry();
					pkcs7._8pH(data);
					if (format != null) {
						format[0] = isData ? P7bDataFormat : P7bFileFormat;
					}
					StoreEntry pkcs7Entry = new StoreEntry();
					pkcs7Entry.ChainEntry = pkcs7;
					pkcs7Entry.EncodedData = data;
					store.AddEntry(pkcs7Entry);
					if (log != null) {
						log._MX("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (log != null) {
						log._MX("Parsing ASN.1 input data as P7B certificate failed: " + AtomException._UUF(ex) + "\r\n");
					}
				}
				// BCFKS has its own format constants. Its success message reuses the PFX wording.
				try {
					BcfksEntry bcfks = new BcfksEntry();
					bcfks._vNf(data, password);
					if (format != null) {
						format[0] = isData ? BcfksDataFormat : BcfksFileFormat;
					}
					StoreEntry bcfksEntry = new StoreEntry();
					bcfksEntry.Pkcs12Entry = bcfks;
					bcfksEntry.EncodedData = data;
					store.AddEntry(bcfksEntry);
					if (log != null) {
						log._MX("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (log != null) {
						log._MX("Parsing ASN.1 input data as BCFKS certificate failed: " + AtomException._UUF(ex) + "\r\n");
					}
				}
			}
			// The format is written before any entries are added. If _pRf succeeds but finds
			// nothing, the call still ends with the XML format and an empty store.
			try {
				_pRf(text, certificates, keys);
				if (format != null) {
					format[0] = isData ? XmlDataFormat : XmlFileFormat;
				}
				for (int c = 0; c < certificates.Count; c++) {
					StoreEntry xmlCertificate = new StoreEntry();
					xmlCertificate.TrustedEntry = (CertificateEntry) certificates[c];
					xmlCertificate.EncodedData = DeviceInfoCodec._VRc(xmlCertificate.TrustedEntry._KPA(), "CERTIFICATE");
					store.AddEntry(xmlCertificate);
				}
				for (int k = 0; k < keys.Count; k++) {
					StoreEntry xmlKey = new StoreEntry();
					xmlKey.KeyEntry = (KeyContainer) keys[k];
					xmlKey.EncodedData = DeviceInfoCodec._w6c(_djE(xmlKey.KeyEntry));
					store.AddEntry(xmlKey);
				}
				if (log != null) {
					log._MX("Successfully parsed ASCII input data as XML.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (log != null) {
					log._MX("Parsing input data as XML failed: " + AtomException._UUF(ex) + "\r\n");
				}
			}
			// PPK parsing is given the text and the password. Only an exception moves on to JWK.
			try {
				KeyContainer ppkKey = new KeyContainer();
				_2QH(ppkKey, text, password);
				if (format != null) {
					format[0] = isData ? PpkDataFormat : PpkFileFormat;
				}
				StoreEntry ppkEntry = new StoreEntry();
				ppkEntry.KeyEntry = ppkKey;
				ppkEntry.EncodedData = DeviceInfoCodec._w6c(_djE(ppkKey));
				store.AddEntry(ppkEntry);
				if (log != null) {
					log._MX("Successfully parsed ASCII input data as PPK.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (log != null) {
					log._MX("Parsing input data as PPK failed: " + AtomException._UUF(ex) + "\r\n");
				}
				// A failure whose message equals PpkErrorMessage ends the call with the PPK format
				// recorded and no entry added. Any other PPK error moves on to JWK.
				if (AtomException._UUF(ex).Equals(PpkErrorMessage)) {
					if (format != null) {
						format[0] = isData ? PpkDataFormat : PpkFileFormat;
					}
					if (log != null) {
						log._MX("Parsing PPK failed: " + PpkErrorMessage + "\r\n");
					}
					return;
				}
			}
			// JWK parsing reads the text and ignores the password.
			try {
				KeyContainer jwkKey = new KeyContainer();
				_wPc(jwkKey, text);
				if (format != null) {
					format[0] = isData ? JwkDataFormat : JwkFileFormat;
				}
				StoreEntry jwkEntry = new StoreEntry();
				jwkEntry.KeyEntry = jwkKey;
				jwkEntry.EncodedData = DeviceInfoCodec._w6c(_djE(jwkKey));
				store.AddEntry(jwkEntry);
				if (log != null) {
					log._MX("Successfully parsed ASCII input data as JWK.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (log != null) {
					log._MX("Parsing input data as JWK failed: " + AtomException._UUF(ex) + "\r\n");
				}
			}
			// For a one-line public key, the second space-separated field is stored through _w6c
			// as the public-key PEM. This happens only when at least two fields exist.
			try {
				KeyContainer sshKey = new KeyContainer();
				_W7F(sshKey, text);
				if (format != null) {
					format[0] = isData ? SshPublicKeyFileFormat : SshPublicKeyDataFormat;
				}
				StoreEntry sshEntry = new StoreEntry();
				sshEntry.KeyEntry = sshKey;
				sshEntry.EncodedData = DeviceInfoCodec._w6c(_djE(sshKey));
				string[] fields = DeviceInfoCodec._5dF(text, " ", true, false);
				if (fields.Length >= 2) {
					sshEntry.KeyEntry.SetPublicKeyPem(DeviceInfoCodec._w6c(fields[1]));
				}
				store.AddEntry(sshEntry);
				if (log != null) {
					log._MX("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (log != null) {
					log._MX("Parsing input data as OpenSSH public key failed: " + AtomException._UUF(ex) + "\r\n");
				}
			}
			// The last attempt passes the raw bytes rather than the text to _srf, the same reader
			// used for SSH2 PUBLIC KEY bodies.
			try {
				KeyContainer rawKey = new KeyContainer();
				_srf(rawKey, data);
				if (format != null) {
					format[0] = isData ? SshPublicKeyFileFormat : SshPublicKeyDataFormat;
				}
				StoreEntry rawEntry = new StoreEntry();
				rawEntry.KeyEntry = rawKey;
				rawEntry.EncodedData = DeviceInfoCodec._w6c(_djE(rawKey));
				store.AddEntry(rawEntry);
				if (log != null) {
					log._MX("Successfully parsed ASCII input data as SSH public key without header.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (log != null) {
					log._MX("Parsing input data as SSH public key without header failed: " + AtomException._UUF(ex) + "\r\n");
				}
			}
			// Reaching this point means no format matched. The store stays empty, and format is 0
			// unless an earlier branch set it.
			if (log != null) {
				log._MX("All attempts to parse the input data failed.\n");
			}
		}

		/// <summary>
		/// Accepts a string only when its non-whitespace characters form whole groups of four from
		/// the base64 alphabet, with at most two trailing '='. Example: "QUJD" counts 4 and returns
		/// true, "QUI=" counts 4 and returns true, and "abc" counts 3 and returns false.
		/// </summary>
		public static bool IsBase64String(string value) {
			int pos = 0;
			int length = value.Length;
			char c = ' ';
			// If _9Ab moves pos to the end, there is nothing to count and the result is false.
			pos = _9Ab(value, pos);
			if (pos >= length) {
				return false;
			}
			int count = 0;
			while (pos < length) {
				c = value[pos];
				if (c == '/' || c == '+' || (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) {
					pos++;
					count++;
				}
				else if (c == ' ' || c == '\t' || c == '\r' || c == '\n') {
					while (pos < length && (c == ' ' || c == '\t' || c == '\r' || c == '\n')) {
						pos++;
						if (pos < length) {
							c = value[pos];
						}
					}
				}
				else if (c == '=') {
					pos++;
					count++;
					if (pos < length && value[pos] == '=') {
						pos++;
						count++;
					}
					break;
				}
				else {
					return false;
				}
			}
			pos = _9Ab(value, pos);
			// Both '=' characters are counted, so "QQ==" gives 4 and passes, while "QQ=" gives 3
			// and fails.
			return pos >= length && count > 0 && count % 4 == 0;
		}

		/// <summary>
		/// Maps the format codes written by ParseKeyInput to names. Most names cover a pair of
		/// codes, such as 6 and 7 for PEM or 2 and 3 for PFX. Codes with no case here, such as 20,
		/// return "Unknown".
		/// </summary>
		public static string GetFormatName(int format) {
			switch (format) {
				case 0: {
					return "User";
				}
				case 1: {
					return "Machine";
				}
				case 2:
				case 3: {
					return "PFX";
				}
				case 4:
				case 5: {
					return "JKS";
				}
				case 6:
				case 7: {
					return "PEM";
				}
				case 8:
				case 9: {
					return "Public Key";
				}
				case 11:
				case 12: {
					return "P7B";
				}
				case 10:
				case 13: {
					return "SSH Public Key";
				}
				case 14:
				case 15: {
					return "PPK";
				}
				case 16:
				case 17: {
					return "XML";
				}
				case 18:
				case 19: {
					return "JWK";
				}
				case 21:
				case 22: {
					return "BCFKS";
				}
				case 99: {
					return "Auto";
				}
				default: {
					return "Unknown";
				}
			}
		}

		/// <summary>
		/// Splits text at each "-----BEGIN CERTIFICATE-----" marker, so each piece starts with a
		/// marker. Text before the first marker becomes its own piece. Example: "A" followed by two
		/// marked certificates gives three pieces, the first being "A".
		/// </summary>
		public static string[] SplitCertificates(string value) {
			StringListBuilder parts = new StringListBuilder();
			int start = 0;
			int index = 0;
			while (true) {
				index = value.IndexOf("-----BEGIN CERTIFICATE-----", index, StringComparison.Ordinal);
				// A marker found at start itself (such as position 0) produces no empty piece. The
				// search just moves one character on.
				if (index > start) {
					parts._s1h(DeviceInfoCodec._Y4h(value, start, index));
					start = index;
				}
				else if (index < 0) {
					if (start < 0) {
						break;
					}
					parts._s1h(DeviceInfoCodec._7Hf(value, start));
					break;
				}
				// The search resumes one character past the last match, so the same marker is
				// never found twice.
				index++;
			}
			return parts._Telrira();
		}

		/// <summary>
		/// The method is GET when body is null and POST otherwise. headers is a flat list of
		/// name/value pairs at even and odd indexes. A name that matches Content-Type through _RCd
		/// sets ContentType instead of being added as a header.
		/// </summary>
		static byte[] SendHttpRequest(string url, ObjectList headers, byte[] body) {
			HttpWebRequest request = null;
			HttpWebResponse response = null;
			MemoryStream output = new MemoryStream();
			try {
				request = (HttpWebRequest) WebRequest.Create(url);
				request.Method = body == null ? "GET" : "POST";
				request.AllowAutoRedirect = true;
				if (headers != null) {
					for (int i = 0; i < headers._iaC(); i += 2) {
						if (DeviceInfoCodec._RCd((string) headers._9fc(i), "Content-Type")) {
							request.ContentType = (string) headers._9fc(i + 1);
						}
						else {
							request.Headers.Add((string) headers._9fc(i), (string) headers._9fc(i + 1));
						}
					}
				}
				if (body != null) {
					request.GetRequestStream().Write(body, 0, body.Length);
				}
				response = (HttpWebResponse) request.GetResponse();
				// Only a 200 OK response is read, in 4096-byte chunks. Any other status returns an
				// empty array.
				if (response.StatusCode == HttpStatusCode.OK) {
					Stream stream = response.GetResponseStream();
					byte[] buffer = new byte[4096];
					int read = stream.Read(buffer, 0, buffer.Length);
					while (read > 0) {
						output.Write(buffer, 0, read);
						read = stream.Read(buffer, 0, buffer.Length);
					}
				}
			}
			catch {
			}
			finally {
				if (response != null) {
					response.Close();
				}
			}
			// Any exception is swallowed, so callers see an empty or partly filled array and must
			// treat an empty result as no response.
			return output.ToArray();
		}

		/// <summary>
		/// Runs the full check with no revocation flags and the validator option set to true.
		/// </summary>
		public static uint VerifyCertificateChain(DataEntry certificate, ObjectList chain, string trustedCertificates, string chainPolicy, int flags, string hostName, string allowedSignatureAlgorithms, string[] errors, string[] statusMessage) {
			return VerifyCertificateChainWithFlags(certificate, chain, trustedCertificates, chainPolicy, flags, hostName, allowedSignatureAlgorithms, errors, statusMessage, 0);
		}

		/// <summary>
		/// Same as the core check with the validator option fixed to true.
		/// </summary>
		public static uint VerifyCertificateChainWithFlags(DataEntry certificate, ObjectList chain, string trustedCertificates, string chainPolicy, int flags, string hostName, string allowedSignatureAlgorithms, string[] errors, string[] statusMessage, int revocationFlags) {
			return VerifyCertificateChainCore(certificate, chain, trustedCertificates, chainPolicy, flags, hostName, allowedSignatureAlgorithms, errors, statusMessage, revocationFlags, true);
		}

		/// <summary>
		/// statusMessage must have at least one slot because index 0 is written first. errors is
		/// written only when an unexpected exception occurs. The result starts as
		/// GroupSizeMapper._92C, and later steps replace it with a failure code.
		/// </summary>
		public static uint VerifyCertificateChainCore(DataEntry certificate, ObjectList chain, string trustedCertificates, string chainPolicy, int flags, string hostName, string allowedSignatureAlgorithms, string[] errors, string[] statusMessage, int revocationFlags, bool validatorOption) {
			uint status = GroupSizeMapper._92C;
			statusMessage[0] = "OK";
			// Flag bit 1 skips the validity-period test. A failure here keeps the trust and
			// revocation checks from running, because they require status to still be _92C.
			if ((flags & 1) == 0 && certificate._wQA() != 0) {
				statusMessage[0] = "A required certificate is not within its validity period.";
				status = GroupSizeMapper._GYC;
			}
			// The chain strings are joined with CRLF. This joined text is used only when the chain
			// has more than one element.
			string chainText = "";
			for (int i = 0; i < chain.Count; i++) {
				if (chainText.Length > 0) {
					chainText += "\r\n";
				}
				chainText += (string) chain[i];
			}
			try {
				ChainValidator validator = new ChainValidator();
				validator._42F(validatorOption);
				DataEntry chainEntry = certificate;
				// With a single-element chain, the certificate itself is validated. With more, a
				// DataEntry of kind 9 is built from the joined text, using the certificate's _UGB
				// value.
				if (chain.Count > 1 && chainText.Length > 0) {
					chainEntry = new DataEntry(9, chainText, "", certificate._UGB());
				}
				// The trusted-certificate text is split into single certificates and given to the
				// validator before validation runs.
				if (status == GroupSizeMapper._92C) {
					if (!DeviceInfoCodec._BtF(trustedCertificates)) {
						string[] trusted = SplitCertificates(trustedCertificates);
						ObjectList trustedList = new ObjectList();
						for (int j = 0; j < trusted.Length; j++) {
							DataEntry trustedEntry = new DataEntry(7, trusted[j], "", "*");
							trustedList.Add(trustedEntry);
						}
						validator._bRe(trustedList);
					}
					// Any nonzero result from _8QF marks the chain as untrusted, but the
					// revocation checks still run and may replace this status.
					if (validator._8QF(chainEntry, chainPolicy, flags) != 0) {
						status = GroupSizeMapper._OAd;
						statusMessage[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
					}
					try {
						// Bits 4 and 8 turn on OCSP, and bit 8 also makes it mandatory. Bits 1 and
						// 2 turn on CRL checks, and bit 2 makes only the leaf's check mandatory.
						if ((revocationFlags & 4) != 0 || (revocationFlags & 8) != 0) {
							bool ocspRequired = (revocationFlags & 8) != 0;
							CheckOcspStatus(certificate, chainEntry, chain, trustedCertificates, ocspRequired);
						}
						// Chain members from index 1 on are checked with required set to false, so
						// their missing or unreachable lists never fail the call.
						if ((revocationFlags & 1) != 0 || (revocationFlags & 2) != 0) {
							bool crlRequired = (revocationFlags & 2) != 0;
							CheckCrlRevocation(certificate, 0, chainEntry, chain, trustedCertificates, crlRequired);
							for (int k = 1; k < chain.Count; k++) {
								CheckCrlRevocation(new DataEntry(9, (string) chain[k], "", "*"), k, chainEntry, chain, trustedCertificates, false);
							}
							if (!DeviceInfoCodec._BtF(trustedCertificates)) {
								string[] trustedForCrl = SplitCertificates(trustedCertificates);
								// Trusted certificates are checked from index 1 on, so the first
								// trusted certificate is never CRL-checked.
								for (int m = 1; m < trustedForCrl.Length; m++) {
									CheckCrlRevocation(new DataEntry(9, trustedForCrl[m], "", "*"), m, chainEntry, chain, trustedCertificates, false);
								}
							}
						}
					}
					catch (AtomException ex) {
						status = (uint) ex._qzc();
						statusMessage[0] = ex._2FB();
					}
				}
			}
			catch (Exception ex) {
				errors[0] = "Error verifying certificate chain: " + AtomException._UUF(ex);
				status = 275u;
			}
			// The host name check runs only when everything so far passed and a name was given. It
			// fails only when neither _cBD with the _UGB value nor _tIG with the _t1d value
			// accepts the name.
			if (status == GroupSizeMapper._92C && !DeviceInfoCodec._BtF(hostName) && !GroupSizeMapper._cBD(certificate._UGB(), hostName) && !GroupSizeMapper._tIG(certificate._t1d(), hostName)) {
				status = 275u;
				statusMessage[0] = "Server name does not match server certificate";
			}
			// The signature algorithm check runs whatever the earlier status was. Its 280u result
			// replaces any earlier status and message.
			if (!DeviceInfoCodec._BtF(allowedSignatureAlgorithms) && certificate != null && certificate._K1d() != null) {
				string algorithm = certificate._K1d().Trim();
				bool allowed = true;
				if (DeviceInfoCodec._RCd(algorithm, "sha1RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha1", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "DATA_STRUCTURE")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha1", "dsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "dsa-with-sha256")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha256", "dsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_MD5")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "md5", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_MD5RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "md5", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_SHA1RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha1", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_SHA256RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha256", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_SHA384RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha384", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_SHA512RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha512", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "RSA_SHA224RSA")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha224", "rsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "ECDSA_SHA1")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha1", "ecdsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "ECDSA_SHA224")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha224", "ecdsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "ECDSA_SHA256")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha256", "ecdsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "ECDSA_SHA384")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha384", "ecdsa");
				}
				else if (DeviceInfoCodec._RCd(algorithm, "ECDSA_SHA512")) {
					allowed = IsSignatureAlgorithmAllowed(allowedSignatureAlgorithms, "sha512", "ecdsa");
				}
				else {
					statusMessage[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
					return 280u;
				}
				if (!allowed) {
					statusMessage[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + allowedSignatureAlgorithms;
					return 280u;
				}
			}
			return status;
		}

        /// <summary>
        /// Returns false for a soft failure (no lists, no response, no issuer) when required is
        /// false, and throws when it is true. A bad list signature or a revoked serial always
        /// throws. Returns true after every http(s) list has been checked.
        /// </summary>
        public static bool CheckCrlRevocation(DataEntry certificate, int index, DataEntry chainEntry, ObjectList chain, string trustedCertificates, bool required) {
            ObjectList crlUrls = certificate._K4e();
            // _K4e gives the certificate's list URLs. An empty list means there is nothing to
            // check.
            if (crlUrls.Count == 0) {
                if (required) {
                    throw new AtomException(280, "CRL check failed: CRL is not supported by the certificate.");
                }
                return false;
            }

            for (int i = 0; i < crlUrls.Count; i++) {
                string url = ((string) crlUrls[i]).Trim();
                // Only http and https URLs are fetched. Other schemes are skipped silently, so a
                // certificate with only such URLs returns true.
                if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal)) {
                    CrlInfo crl = new CrlInfo();
                    byte[] response = SendHttpRequest(url, null, null);
                    // An empty response ends the check at this URL, and any later URLs are not
                    // tried.
                    if (response == null || response.Length == 0) {
                        if (required) {
                            throw new AtomException(280, "Failed to get a valid response from the CRL server: " + url);
                        }
                        return false;
                    }
                    crl._yTd(response);
                    DataEntry issuer = null;
                    // The issuer is looked up in the chain starting at this certificate's own
                    // index. The list's _n5G must equal the _nMb form of a candidate's _UGB value.
                    if (chain.Count > 1) {
                        DataEntry[] chainCertificates = chainEntry._K0A();
                        for (int j = index; j < chainCertificates.Length; j++) {
                            DataEntry candidate = chainCertificates[j];
                            string issuerName = _nMb(candidate._UGB());
                            if (crl._n5G.Equals(issuerName)) {
                                issuer = new DataEntry(7, candidate._wbh(), "", "*");
                                break;
                            }
                        }
                    }
                    // The trusted certificates are searched only when the chain gave no match.
                    if (issuer == null && !DeviceInfoCodec._BtF(trustedCertificates)) {
                        string[] trusted = SplitCertificates(trustedCertificates);
                        for (int k = 0; k < trusted.Length; k++) {
                            DataEntry trustedCertificate = new DataEntry(7, trusted[k], "", "*");
                            string trustedName = _nMb(trustedCertificate._UGB());
                            if (crl._n5G.Equals(trustedName)) {
                                issuer = trustedCertificate;
                                break;
                            }
                        }
                    }
                    if (issuer == null) {
                        if (required) {
                            throw new AtomException(280, "CRL check failed: the CRL issuer certificate was not found: " + url);
                        }
                        return false;
                    }
                    // A list whose signature does not verify against the issuer fails even when
                    // required is false.
                    if (!_7vg(crl._Hqg, crl._VED, crl._neB, issuer)) {
                        throw new AtomException(280, "Server CRL cert signature mismatched.");
                    }
                    // The certificate's serial from _q0D is converted once through _waE and then
                    // compared with _2Ag against each listed serial. A match throws with the
                    // matching entry of _6g.
                    if (crl._5ng.Count != 0) {
                        byte[] serial = DeviceInfoCodec._waE(certificate._q0D());
                        for (int r = 0; r < crl._5ng.Count; r++) {
                            if (_2Ag((byte[]) crl._5ng[r], serial)) {
                                throw new AtomException(280, "The certificate was revoked. The revocation date is: " + crl._6g[r]?.ToString());
                            }
                        }
                    }
                }
            }
            return true;
        }

		/// <summary>
		/// Returns true when a single "hash-signature" entry in the comma-separated list matches
		/// both parts, with "all" matching any value. Example: with "sha256-rsa, all-ecdsa", the
		/// pair sha1/ecdsa matches the second entry, while sha1/rsa matches neither and gives
		/// false.
		/// </summary>
		static bool IsSignatureAlgorithmAllowed(string allowedAlgorithms, string hash, string signature) {
			string[] entries = DeviceInfoCodec._5dF(allowedAlgorithms, ",", true, true);
			bool hashAllowed = false;
			bool signatureAllowed = false;
			for (int i = 0; i < entries.Length; i++) {
				string[] parts = DeviceInfoCodec._5dF(entries[i], "-", true, true);
				// Entries that do not split into exactly two parts on '-' are ignored.
				if (parts.Length == 2) {
					string hashName = parts[0].Trim().ToLower(CultureInfo.InvariantCulture);
					string signatureName = parts[1].Trim().ToLower(CultureInfo.InvariantCulture);
					// Both flags are reset for each entry, so the hash and the signature must
					// match within the same entry, not across different ones.
					hashAllowed = false;
					signatureAllowed = false;
					if (!hashAllowed) {
						if (hashName.Equals("none") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("md5") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("sha1") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("sha224") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("sha256") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("sha384") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("sha512") && hashName.Equals(hash)) {
							hashAllowed = true;
						}
						else if (hashName.Equals("all")) {
							hashAllowed = true;
						}
					}
					if (!signatureAllowed) {
						if (signatureName.Equals("anonymous") && signatureName.Equals(signature)) {
							signatureAllowed = true;
						}
						else if (signatureName.Equals("rsa") && signatureName.Equals(signature)) {
							signatureAllowed = true;
						}
						else if (signatureName.Equals("dsa") && signatureName.Equals(signature)) {
							signatureAllowed = true;
						}
						else if (signatureName.Equals("ecdsa") && signatureName.Equals(signature)) {
							signatureAllowed = true;
						}
						else if (signatureName.Equals("all")) {
							signatureAllowed = true;
						}
					}
					// The first entry that matches both parts stops the loop. Otherwise the flags
					// from the last two-part entry decide the result, and at least one of them is
					// false.
					if (hashAllowed & signatureAllowed) {
						break;
					}
				}
			}
			return hashAllowed & signatureAllowed;
		}
	}
}
