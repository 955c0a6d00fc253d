/*
 * Turns user-supplied key and certificate bytes into entries of a CertificateSource, checks PPK
 * key text, and verifies certificate chains into numeric status codes with messages. ParseKeyInput
 * tries formats in a fixed order (PEM, then ASN.1 containers, XML, PPK, JWK and two SSH public key
 * forms) and stops at the first that yields entries. Single-element arrays such as isFile,
 * formatIndex, errors and statusMessage act as out parameters that callers read after the call.
 * VerifyChain and VerifyChainWithOptions funnel into VerifyChainCore, which checks validity, chain
 * trust, revocation, host name and signature algorithm in that order. The async entry points only
 * start state machines that hold the same arguments.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Buffers;
#pragma warning disable 1591
namespace TlsHandshake {
	
	/// <summary>
	/// A collection of functions relating to parsing a certificate, and verifying a certificate chain.
	/// </summary>
	internal partial class ChainValidator {
		
		/// <summary>
		/// Reads the header lines and the public and private sections of a PuTTY key file and checks that they are complete.
		/// </summary>
		public static bool IsValidPpkFile(string text, System.Collections.Hashtable headers, System.Collections.Hashtable sections) {
			// Scans the text line by line and records every "name: value" line in headers, so
			// headers and sections are filled even when the method returns false.
			int position = 0;
			int length = text.Length;
			string[] line = new string[] {
				""
			};
			// Lines without a colon are skipped, including base64 lines not consumed by a
			// Public-Lines or Private-Lines count.
			while (position < length) {
				position = ReadLine(text, position, line);
				line[0] = line[0].Trim();
				if (line[0].Contains(":")) {
					int colon = line[0].IndexOf(":", StringComparison.Ordinal);
					string name = ByteArrayUtil.Substring(line[0], 0, colon).Trim();
					string value = ByteArrayUtil.SubstringFrom(line[0], colon + 1).Trim();
					DictionaryHelper.Put(headers, name, value);
					// The value is the number of following lines that form the section;
					// Int32.Parse throws on a non-numeric count. Those lines are consumed here,
					// trimmed and joined with no separator, so the outer loop never sees them.
					if (name.Equals("Public-Lines")) {
						int publicLineCount = Int32.Parse(value);
						string publicData = "";
						for (int index = 0; index < publicLineCount; index++) {
							position = ReadLine(text, position, line);
							line[0] = line[0].Trim();
							publicData += line[0];
						}
						DictionaryHelper.Put(sections, "Public", publicData);
					}
					if (name.Equals("Private-Lines")) {
						int privateLineCount = Int32.Parse(value);
						string privateData = "";
						for (int index = 0; index < privateLineCount; index++) {
							position = ReadLine(text, position, line);
							line[0] = line[0].Trim();
							privateData += line[0];
						}
						DictionaryHelper.Put(sections, "Private", privateData);
					}
				}
			}
			// Version 3 headers take priority, so a version 1 or 2 header is looked at only when
			// no version 3 header was read.
			if (headers.ContainsKey("PuTTY-User-Key-File-3")) {
				// Every version needs these five headers; a missing one rejects the file before
				// the key type is examined.
				if (!headers.ContainsKey("Encryption") || !headers.ContainsKey("Comment") || !headers.ContainsKey("Public-Lines") || !headers.ContainsKey("Private-Lines") || !headers.ContainsKey("Private-MAC")) {
					return false;
				}
				string keyType = (string)DictionaryHelper.Get(headers, "PuTTY-User-Key-File-3");
				// The header value is the key type; "ssh-dsa" is accepted next to the
				// SshDssKeyType constant.
				if (!keyType.Equals(SshRsaKeyType) && !keyType.Equals("ssh-dsa") && !keyType.Equals(SshDssKeyType) && !keyType.Equals(SshEd25519KeyType) && !keyType.Equals(SshEd448KeyType) && !keyType.Equals(EcdsaNistP256KeyType) && !keyType.Equals(EcdsaNistP384KeyType) && !keyType.Equals(EcdsaNistP521KeyType)) {
					return false;
				}
				string encryption = (string)DictionaryHelper.Get(headers, "Encryption");
				// An encrypted version 3 file also needs the key-derivation header and all four
				// Argon2 parameters; any encryption other than "aes256-cbc" or "none" falls
				// through to the final false.
				if (encryption.Equals("aes256-cbc")) {
					return headers.ContainsKey("Key-Derivation") && headers.ContainsKey("Argon2-Memory") && headers.ContainsKey("Argon2-Passes") && headers.ContainsKey("Argon2-Parallelism") && headers.ContainsKey("Argon2-Salt");
				} else if (encryption.Equals("none")) {
					return true;
				}
			}
			else if (headers.ContainsKey("PuTTY-User-Key-File-1") || headers.ContainsKey("PuTTY-User-Key-File-2")) {
				// Versions 1 and 2 need the same five headers as version 3 but no key-derivation
				// parameters.
				if (!headers.ContainsKey("Encryption") || !headers.ContainsKey("Comment") || !headers.ContainsKey("Public-Lines") || !headers.ContainsKey("Private-Lines") || !headers.ContainsKey("Private-MAC")) {
					return false;
				}
				// When both version headers are present, the version 1 value supplies the key
				// type.
				string keyType = headers.ContainsKey("PuTTY-User-Key-File-1") ? (string)DictionaryHelper.Get(headers, "PuTTY-User-Key-File-1") : (string)DictionaryHelper.Get(headers, "PuTTY-User-Key-File-2");
				if (!keyType.Equals(SshRsaKeyType) && !keyType.Equals("ssh-dsa") && !keyType.Equals(SshDssKeyType) && !keyType.Equals(SshEd25519KeyType) && !keyType.Equals(SshEd448KeyType) && !keyType.Equals(EcdsaNistP256KeyType) && !keyType.Equals(EcdsaNistP384KeyType) && !keyType.Equals(EcdsaNistP521KeyType)) {
					return false;
				}
				string encryption = (string)DictionaryHelper.Get(headers, "Encryption");
				if (encryption.Equals("aes256-cbc") || encryption.Equals("none")) {
					return true;
				}
			}
			// Reached when no version header exists or the encryption name is not one of the
			// accepted values.
			return false;
		}
		
		/// <summary>
		/// Variant of the ParseKeyInput method which doesn't return information about the data.
		/// </summary>
		/// <param name="source">certificate source to populate.</param>
		/// <param name="data">The certificate data.</param>
		/// <param name="password">optional password for encrypted data.</param>
		public static void ParseKeyData(CertificateSource source, byte[] data, string password) {
			// Passes null for logger, isFile and formatIndex, so only source is filled.
			ParseKeyInput(source, data, password, null, null, null);
		}
		
		/// <summary>
		/// Parse certificate(s) and keys from user-supplied byte data, in various formats.
		/// </summary>
		/// <remarks>
		/// The data may also be the name of an existing file, in which case the file is read.
		/// The formats tried are PEM, ASN.1 (PFX, X509, P7B, BCFKS), XML, PPK, JWK, OpenSSH public key
		/// and SSH public key without header. Parsing stops at the first format that succeeds.
		/// </remarks>
		/// <param name="source">certificate source to populate.</param>
		/// <param name="data">data or file name to parse.</param>
		/// <param name="password">optional password used when the input data is encrypted.</param>
		/// <param name="logger">optional logger receiving progress messages.</param>
		/// <param name="isFile">optional; receives whether the data was read from a file.</param>
		/// <param name="formatIndex">optional; receives the index of the format that was parsed.</param>
		public static void ParseKeyInput(CertificateSource source, byte[] data, string password, IParseLogger logger, bool[] isFile, int[] formatIndex) {
			// Clearing first means every call, including the nested one below that rebuilds a PFX,
			// replaces whatever entries the source held.
			source.Clear();
			// isBlob stays true unless the bytes turn out to name an existing file, and it picks
			// the odd or even member of each format pair (7 for PEM given directly, 6 for PEM read
			// from a file).
			bool isBlob = true;
			if (isFile != null) {
				isFile[0] = false;
			}
			if (formatIndex != null) {
				formatIndex[0] = 0;
			}
			// Only inputs shorter than 1024 bytes are tried as a file path; larger inputs are
			// always treated as the data itself.
			if (data.Length < 1024) {
				string path = ByteArrayUtil.ToPathString(data);
				Buffers.FileEntry file = new Buffers.FileEntry(path);
				if (file.Exists()) {
					if (logger != null) {
						logger.Log("Input data is in file format.\r\n");
					}
					data = ReadFileBytes(path);
					if (isFile != null) {
						isFile[0] = true;
					}
					isBlob = false;
				}
			}
			// The text form feeds PEM, XML, PPK, JWK and OpenSSH parsing, while data may later be
			// replaced by its base64-decoded bytes for the binary attempts.
			string text = ByteArrayUtil.ToText(data);
			ObjectList xmlCertificates = new ObjectList();
			ObjectList xmlKeys = new ObjectList();
			ObjectList pemTags = new ObjectList();
			ObjectList pemHeaders = new ObjectList();
			ObjectList pemBodies = new ObjectList();
			// When PEM parsing succeeds, the method returns after the tag loop and never tries the
			// other formats, even if no tag was recognised.
			if (ParsePem(text, pemTags, pemHeaders, pemBodies)) {
				if (logger != null) {
					logger.Log("Parsed PEM input data successfully.\r\n");
				}
				// These remember the last certificate and the last private key seen, so that a
				// single certificate with its key can be merged into one PFX after the loop.
				CertificateParser certificate = null;
				KeyMaterial privateKey = null;
				// pemTags, pemHeaders and pemBodies are parallel lists, and a fresh KeyMaterial is
				// created for each block.
				for (int index = 0; index < pemTags.Count; index++) {
					KeyMaterial key = new KeyMaterial();
					string tag = (string)pemTags[index];
					System.Collections.Hashtable headers = (System.Collections.Hashtable)pemHeaders[index];
					byte[] body = (byte[])pemBodies[index];
					if (logger != null) {
						logger.Log("current tag: " + tag + "\r\n");
					}
					// PKCS7 blocks keep the whole input as entry data, not only the decoded block.
					if (tag.Equals("PKCS7")) {
						Pkcs7Container container = new Pkcs7Container();
						container.Parse(body);
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? Pkcs7BinaryFormat : Pkcs7FileFormat;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.CollectionEntry = container;
						entry.Data = data;
						source.AddEntry(entry);
					}
					else if (tag.Equals("CERTIFICATE")) {
						CertificateParser parsed = new CertificateParser(body);
						if (formatIndex != null) {
							// Certificates are stored with their body re-wrapped as PEM text.
							formatIndex[0] = isBlob ? 7 : 6;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.Certificate = parsed;
						entry.Data = ByteArrayUtil.ToPem(body, "CERTIFICATE");
						source.AddEntry(entry);
						certificate = parsed;
					}
					else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
						ParseSsh2PrivateKey(key, body, password);
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? 7 : 6;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.Key = key;
						entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
						source.AddEntry(entry);
					}
					else if (tag.Equals("SSH2 PUBLIC KEY")) {
						ParseSshPublicKeyBlob(key, body);
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? 7 : 6;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.Key = key;
						entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
						// Public key entries also keep a copy of the decoded body as the key's
						// original data; private key entries do not.
						entry.Key.SetOriginalData(ByteArrayUtil.Copy(body));
						source.AddEntry(entry);
					}
					else if (tag.Equals("OPENSSH PRIVATE KEY")) {
						ParseOpenSshPrivateKey(key, body, password);
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? 7 : 6;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.Key = key;
						entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
						source.AddEntry(entry);
					}
					else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
						// The last argument marks the encrypted PKCS#8 variant, for which the
						// password is used.
						ParsePkcs8PrivateKey(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? 7 : 6;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.Key = key;
						entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
						source.AddEntry(entry);
						// Only private key tags set privateKey; public key tags leave it
						// unchanged.
						privateKey = key;
					}
					else if (tag.Equals("PUBLIC KEY")) {
						ParsePublicKey(key, ByteArrayUtil.ToText(ByteArrayUtil.ToPem(body, "PUBLIC KEY")));
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? 7 : 6;
						}
						CertificateEntry entry = new CertificateEntry();
						entry.Key = key;
						entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
						entry.Key.SetOriginalData(ByteArrayUtil.Copy(body));
						source.AddEntry(entry);
					}
					else {
						// Legacy RSA, DSA and EC private key blocks may carry a DEK-Info header of
						// the form "cipher,hex IV"; without it cipher and iv stay null.
						string cipher = null;
						byte[] iv = null;
						if (headers != null && DictionaryHelper.Get(headers, "DEK-Info") != null) {
							string[] dekInfo = ByteArrayUtil.Split((string)DictionaryHelper.Get(headers, "DEK-Info"), ",", true);
							cipher = dekInfo[0];
							iv = ByteArrayUtil.Resize(8, ByteArrayUtil.FromHex(dekInfo[1]));
						}
						if (tag.Equals("RSA PRIVATE KEY")) {
							body = DecryptPemBody(body, password, cipher, iv, false);
							// The number passed selects the key kind: 1 for RSA, 2 for DSA, 3 for
							// EC, matching the tags tested here.
							ParsePrivateKey(key, 1, body);
							if (formatIndex != null) {
								formatIndex[0] = isBlob ? 7 : 6;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.Key = key;
							entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
							source.AddEntry(entry);
							privateKey = key;
						}
						else if (tag.Equals("DSA PRIVATE KEY")) {
							body = DecryptPemBody(body, password, cipher, iv, false);
							ParsePrivateKey(key, 2, body);
							if (formatIndex != null) {
								formatIndex[0] = isBlob ? 7 : 6;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.Key = key;
							entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
							source.AddEntry(entry);
							privateKey = key;
						}
						else if (tag.Equals("EC PRIVATE KEY")) {
							body = DecryptPemBody(body, password, cipher, iv, false);
							ParsePrivateKey(key, 3, body);
							if (formatIndex != null) {
								formatIndex[0] = isBlob ? 7 : 6;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.Key = key;
							entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
							source.AddEntry(entry);
							privateKey = key;
						}
						else if (tag.Equals("RSA PUBLIC KEY")) {
							ParsePublicKey(key, ByteArrayUtil.ToText(ByteArrayUtil.ToPem(body, "RSA PUBLIC KEY")));
							if (formatIndex != null) {
								formatIndex[0] = isBlob ? 7 : 6;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.Key = key;
							entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
							entry.Key.SetOriginalData(ByteArrayUtil.Copy(body));
							source.AddEntry(entry);
						}
						else if (tag.Equals("DSA PUBLIC KEY")) {
							ParsePublicKey(key, ByteArrayUtil.ToText(ByteArrayUtil.ToPem(body, "DSA PUBLIC KEY")));
							if (formatIndex != null) {
								formatIndex[0] = isBlob ? 7 : 6;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.Key = key;
							entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
							entry.Key.SetOriginalData(ByteArrayUtil.Copy(body));
							source.AddEntry(entry);
						}
						else if (tag.Equals("EC PUBLIC KEY")) {
							ParsePublicKey(key, ByteArrayUtil.ToText(ByteArrayUtil.ToPem(body, "EC PUBLIC KEY")));
							if (formatIndex != null) {
								formatIndex[0] = isBlob ? 7 : 6;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.Key = key;
							entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
							entry.Key.SetOriginalData(ByteArrayUtil.Copy(body));
							source.AddEntry(entry);
						}
						else if (tag.Equals("SECURITY KEY")) {
							SecurityKeyData securityKey = new SecurityKeyData();
							// The security key parser receives the whole input text and password,
							// not the decoded block.
							securityKey.Parse(text, password);
							if (formatIndex != null) {
								formatIndex[0] = SecurityKeyFormat;
							}
							CertificateEntry entry = new CertificateEntry();
							entry.EncodedEntry = securityKey;
							entry.Data = data;
							source.AddEntry(entry);
						}
						else if (logger != null) {
							logger.Log("Unknown PEM tag (" + tag + ") was ignored.\r\n");
						}
					}
				}
				// Exactly two blocks, one certificate and one private key, are rebuilt as a PFX
				// and parsed again; the nested call clears the source, so the PFX entry replaces
				// the two separate entries.
				if (pemTags.Count == 2 && certificate != null && privateKey != null) {
					byte[] pfx = BuildPfx(certificate.RawData.Value, password, privateKey, null);
					ParseKeyData(source, pfx, password);
					if (formatIndex != null) {
						formatIndex[0] = isBlob ? 7 : 6;
					}
				}
				else if (certificate != null && privateKey != null && source.LinkKeysToCertificates() && formatIndex != null) {
					formatIndex[0] = isBlob ? 7 : 6;
				}
				return;
			}
			// Base64 text is decoded so that a DER container supplied as base64 can still be
			// detected as ASN.1 below.
			if (IsBase64String(text)) {
				data = ByteArrayUtil.FromBase64(text);
			}
			// The ASN.1 attempts run in order PFX, X509, P7B, BCFKS; each failure is logged and
			// the next is tried.
			if (Asn1Node.IsAsn1(data, true)) {
				try {
					PfxContainer pfx = new PfxContainer();
					pfx.Load(data, password);
					if (formatIndex != null) {
						formatIndex[0] = isBlob ? 3 : 2;
					}
					CertificateEntry entry = new CertificateEntry();
					entry.StoreEntry = pfx;
					entry.Data = data;
					source.AddEntry(entry);
					if (logger != null) {
						logger.Log("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (logger != null) {
						logger.Log("Parsing ASN.1 input data as PFX certificate failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
					}
					// A HandshakeException with code 500 from the PFX load ends parsing with the
					// PFX format reported and no entry added, so the remaining ASN.1 formats are
					// not tried.
					if (ex is HandshakeException handshakeError && handshakeError.GetCode() == 500) {
						if (formatIndex != null) {
							formatIndex[0] = isBlob ? 3 : 2;
						}
						return;
					}
				}
				try {
					CertificateParser parsed = new CertificateParser(data);
					if (formatIndex != null) {
						formatIndex[0] = isBlob ? 7 : 6;
					}
					CertificateEntry entry = new CertificateEntry();
					entry.Certificate = parsed;
					entry.Data = ByteArrayUtil.ToPem(data, "CERTIFICATE");
					source.AddEntry(entry);
					if (logger != null) {
						logger.Log("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (logger != null) {
						logger.Log("Parsing ASN.1 input data as X509 certificate failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
					}
				}
				try {
					Pkcs7Container container = new Pkcs7Container();
					container.Parse(data);
					if (formatIndex != null) {
						formatIndex[0] = isBlob ? Pkcs7BinaryFormat : Pkcs7FileFormat;
					}
					CertificateEntry entry = new CertificateEntry();
					entry.CollectionEntry = container;
					entry.Data = data;
					source.AddEntry(entry);
					if (logger != null) {
						logger.Log("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (logger != null) {
						logger.Log("Parsing ASN.1 input data as P7B certificate failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
					}
				}
				try {
					BcfksContainer bcfks = new BcfksContainer();
					bcfks.Load(data, password);
					if (formatIndex != null) {
						formatIndex[0] = isBlob ? BcfksBinaryFormat : BcfksFileFormat;
					}
					CertificateEntry entry = new CertificateEntry();
					entry.FileEntry = bcfks;
					entry.Data = data;
					source.AddEntry(entry);
					if (logger != null) {
						logger.Log("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
					}
					return;
				}
				catch (Exception ex) {
					if (logger != null) {
						logger.Log("Parsing ASN.1 input data as BCFKS certificate failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
					}
				}
			}
			// XML is tried even after every ASN.1 attempt fails, and reaching it does not depend
			// on the input being ASN.1.
			try {
				ParseXml(text, xmlCertificates, xmlKeys);
				if (formatIndex != null) {
					formatIndex[0] = isBlob ? XmlBinaryFormat : XmlFileFormat;
				}
				// Each XML certificate becomes one entry and each XML key becomes another, so one
				// XML input can add several entries.
				for (int index = 0; index < xmlCertificates.Count; index++) {
					CertificateEntry entry = new CertificateEntry();
					entry.Certificate = (CertificateParser)xmlCertificates[index];
					entry.Data = ByteArrayUtil.ToPem(entry.Certificate.GetEncoded(), "CERTIFICATE");
					source.AddEntry(entry);
				}
				for (int index = 0; index < xmlKeys.Count; index++) {
					CertificateEntry entry = new CertificateEntry();
					entry.Key = (KeyMaterial)xmlKeys[index];
					entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(entry.Key));
					source.AddEntry(entry);
				}
				if (logger != null) {
					logger.Log("Successfully parsed ASCII input data as XML.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (logger != null) {
					logger.Log("Parsing input data as XML failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
				}
			}
			try {
				KeyMaterial key = new KeyMaterial();
				ParsePpk(key, text, password);
				if (formatIndex != null) {
					formatIndex[0] = isBlob ? PpkBinaryFormat : PpkFileFormat;
				}
				CertificateEntry entry = new CertificateEntry();
				entry.Key = key;
				entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
				source.AddEntry(entry);
				if (logger != null) {
					logger.Log("Successfully parsed ASCII input data as PPK.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (logger != null) {
					logger.Log("Parsing input data as PPK failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
				}
				// This particular PPK failure message ends parsing with the PPK format reported,
				// so JWK and SSH parsing are skipped.
				if (HandshakeException.FormatMessage(ex).Equals(PpkParseFailureMessage)) {
					if (formatIndex != null) {
						formatIndex[0] = isBlob ? PpkBinaryFormat : PpkFileFormat;
					}
					if (logger != null) {
						logger.Log("Parsing PPK failed: " + PpkParseFailureMessage + "\r\n");
					}
					return;
				}
			}
			try {
				KeyMaterial key = new KeyMaterial();
				ParseJwk(key, text);
				if (formatIndex != null) {
					formatIndex[0] = isBlob ? JwkBinaryFormat : JwkFileFormat;
				}
				CertificateEntry entry = new CertificateEntry();
				entry.Key = key;
				entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
				source.AddEntry(entry);
				if (logger != null) {
					logger.Log("Successfully parsed ASCII input data as JWK.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (logger != null) {
					logger.Log("Parsing input data as JWK failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
				}
			}
			// Both SSH public key attempts report the same format pair as each other.
			try {
				KeyMaterial key = new KeyMaterial();
				ParseOpenSshPublicKey(key, text);
				if (formatIndex != null) {
					formatIndex[0] = isBlob ? OpenSshPublicKeyFormat : SshPublicKeyRawFormat;
				}
				CertificateEntry entry = new CertificateEntry();
				entry.Key = key;
				entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
				// The second space-separated token, normally the base64 key blob of an OpenSSH
				// public key line, is kept as the original data.
				string[] tokens = ByteArrayUtil.SplitTokens(text, " ", true, false);
				if (tokens.Length >= 2) {
					entry.Key.SetOriginalData(ByteArrayUtil.ToBytes(tokens[1]));
				}
				source.AddEntry(entry);
				if (logger != null) {
					logger.Log("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (logger != null) {
					logger.Log("Parsing input data as OpenSSH public key failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
				}
			}
			// This attempt reads data, which is the base64-decoded bytes when the input text was
			// valid base64.
			try {
				KeyMaterial key = new KeyMaterial();
				ParseSshPublicKeyBlob(key, data);
				if (formatIndex != null) {
					formatIndex[0] = isBlob ? OpenSshPublicKeyFormat : SshPublicKeyRawFormat;
				}
				CertificateEntry entry = new CertificateEntry();
				entry.Key = key;
				entry.Data = ByteArrayUtil.ToBytes(ExportKeyText(key));
				source.AddEntry(entry);
				if (logger != null) {
					logger.Log("Successfully parsed ASCII input data as SSH public key without header.\r\n");
				}
				return;
			}
			catch (Exception ex) {
				if (logger != null) {
					logger.Log("Parsing input data as SSH public key without header failed: " + HandshakeException.FormatMessage(ex) + "\r\n");
				}
			}
			// Failing every format throws nothing; the source is simply left empty after the
			// earlier Clear.
			if (logger != null) {
				logger.Log("All attempts to parse the input data failed.\n");
			}
		}
		
		/// <summary>
		/// Used to determine if the input data has been Base64 Encoded.
		/// </summary>
		/// <remarks>
		/// Leading and trailing whitespace is ignored, and whitespace is allowed between groups of base64 characters.
		/// At most two '=' padding characters may follow the data, and the number of characters must be a multiple of four.
		/// </remarks>
		/// <param name="data">data to be tested</param>
		/// <returns>Function returns <c>true</c> if and only if the data is a properly formed Base-64 encoded string.</returns>
		public static bool IsBase64String(string data) {
			// For "QUJD\r\nRA==" the loops count 4 characters, skip the line break, count 2 more
			// and add 2 padding characters, giving 8, which is a multiple of 4, so the result is
			// true.
			int position = 0;
			int length = data.Length;
			char current = ' ';
			// Empty or whitespace-only input returns false.
			position = SkipWhitespace(data, position);
			if (position >= length) {
				return false;
			}
			int count = 0;
			while (true) {
				// Consumes one run of base64 alphabet characters, leaving current on the first
				// character outside the alphabet.
				while (position < length) {
					current = data[position];
					if (current == '/' || current == '+' || current >= '0' && current <= '9' || current >= 'a' && current <= 'z' || current >= 'A' && current <= 'Z') {
						position++;
						count++;
					}
					else {
						break;
					}
				}
				if (position >= length) {
					break;
				}
				// A whitespace run between groups is skipped and scanning resumes; whitespace that
				// reaches the end finishes the scan.
				if (current == ' ' || current == '\t' || current == '\r' || current == '\n') {
					while (position < length && (current == ' ' || current == '\t' || current == '\r' || current == '\n')) {
						position++;
						if (position < length) {
							current = data[position];
						}
					}
					if (position < length) {
						continue;
					}
					break;
				}
				// At most two '=' are consumed, and only at the point where the data stops; any
				// other character returns false.
				if (current == '=') {
					position++;
					count++;
					if (position < length && data[position] == '=') {
						position++;
						count++;
					}
				}
				else {
					return false;
				}
				break;
			}
			// Only whitespace may follow the padding, so "QQ==QQ==" fails because the text after
			// the padding is not whitespace.
			position = SkipWhitespace(data, position);
			return position >= length && count > 0 && count % 4 == 0;
		}
		
		/// <summary>
		/// Formats the given CertStore type as a string.
		/// </summary>
		public static string GetFormatName(int format) {
			// Most formats come in pairs: the odd value is used for data given directly and the
			// even one for data read from a file, for example 7 and 6 both give "PEM". Values 20
			// and anything not listed give "Unknown".
			switch (format) {
				case 0: return "User";
				case 1: return "Machine";
				case 2:
				case 3: return "PFX";
				case 4:
				case 5: return "JKS";
				case 6:
				case 7: return "PEM";
				case 8:
				case 9: return "Public Key";
				case 10:
				case 13: return "SSH Public Key";
				case 11:
				case 12: return "P7B";
				case 14:
				case 15: return "PPK";
				case 16:
				case 17: return "XML";
				case 18:
				case 19: return "JWK";
				case 21:
				case 22: return "BCFKS";
				case 99: return "Auto";
				default: return "Unknown";
			}
		}
		
		/// <summary>
		/// Used to split a single PEM-encoded string into an array of strings representing individual certificates.
		/// </summary>
		/// <param name="text">input string</param>
		/// <returns>array containing a separate PEM-encoded object in each entry.</returns>
		public static string[] SplitCertificateChain(string text) {
			CertificateListBuilder list = new CertificateListBuilder();
			// start marks the beginning of the piece being collected, and next is the search
			// position for the following certificate marker.
			int start = 0;
			int next = 0;
			while (true) {
				next = text.IndexOf("-----BEGIN CERTIFICATE-----", next, StringComparison.Ordinal);
				// A marker found after start closes the piece before it; a marker exactly at start
				// (the first character of the text) is not a split point.
				if (next > start) {
					list.Add(ByteArrayUtil.Substring(text, start, next));
					start = next;
				}
				else if (next < 0) {
					// When no further marker exists, the rest of the text from start becomes the
					// last piece, which is the whole text when no marker is found.
					if (start >= 0) {
						list.Add(ByteArrayUtil.SubstringFrom(text, start));
					}
					break;
				}
				// Advancing past the marker just found keeps IndexOf from matching the same marker
				// again.
				next++;
			}
			return list.ToArray();
		}
		
		[AsyncStateMachine(typeof(ChainValidator.HttpFetchStateMachine))]
		private static Task<byte[]> ReadKeyBytesAsync(string url, ObjectList headers, byte[] body) {
			// The arguments are copied into the state machine's fields, and State -1 marks it as
			// not yet started.
			ChainValidator.HttpFetchStateMachine stateMachine = default(ChainValidator.HttpFetchStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder<byte[]>.Create();
			stateMachine.Url = url;
			stateMachine.Headers = headers;
			stateMachine.Body = body;
			stateMachine.State = -1;
			// Start runs the state machine synchronously until its first incomplete await; the
			// returned task completes when the state machine finishes.
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}
		
		/// <summary>
		/// Performs certificate chain verification without revocation checks.
		/// </summary>
		public static uint VerifyChain(Certificate certificate, ObjectList chain, string trustedRoots, string policy, int flags, string hostName, string signatureAlgorithms, string[] errors, string[] statusMessage) {
			// A revocationMode of 0 sets none of the OCSP or CRL bits, so no revocation check
			// runs.
			return VerifyChainWithOptions(certificate, chain, trustedRoots, policy, flags, hostName, signatureAlgorithms, errors, statusMessage, 0);
		}
		
		/// <summary>
		/// Performs certificate chain verification, considering the revocation options specified by the user.
		/// </summary>
		public static uint VerifyChainWithOptions(Certificate certificate, ObjectList chain, string trustedRoots, string policy, int flags, string hostName, string signatureAlgorithms, string[] errors, string[] statusMessage, int revocationMode) {
			// Passes true as authorityMode, which VerifyChainCore hands to
			// CertificateAuthorities.SetMode.
			return VerifyChainCore(certificate, chain, trustedRoots, policy, flags, hostName, signatureAlgorithms, errors, statusMessage, revocationMode, true);
		}
		
		[AsyncStateMachine(typeof(ChainValidator.ChainBuildStateMachine))]
		public static Task<uint> VerifyChainWithOptionsAsync(Certificate certificate, ObjectList chain, string trustedRoots, string policy, int flags, string hostName, string signatureAlgorithms, string[] errors, string[] statusMessage, int revocationMode) {
			// Each argument is stored in the state machine field assigned here, and those are the
			// values it reads; the field names do not all match the parameters they receive.
			ChainValidator.ChainBuildStateMachine stateMachine = default(ChainValidator.ChainBuildStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder<uint>.Create();
			stateMachine.Certificate = certificate;
			stateMachine.Chain = chain;
			stateMachine.Purpose = trustedRoots;
			stateMachine.Policy = policy;
			stateMachine.Flags = flags;
			stateMachine.Scope = hostName;
			stateMachine.Name = signatureAlgorithms;
			stateMachine.Roots = errors;
			stateMachine.Usages = statusMessage;
			stateMachine.Mode = revocationMode;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}
		
		public static uint VerifyChainCore(Certificate certificate, ObjectList chain, string trustedRoots, string policy, int flags, string hostName, string signatureAlgorithms, string[] errors, string[] statusMessage, int revocationMode, bool authorityMode) {
			// status begins as Ok and statusMessage[0] as "OK", and later checks overwrite both;
			// errors[0] is set only when an unexpected exception occurs.
			uint status = ChainStatusCodes.Ok;
			statusMessage[0] = "OK";
			// Bit 1 of flags skips the validity-period check; a failure here leaves status not Ok,
			// which skips chain building and revocation checks below.
			if ((flags & 1) == 0 && certificate.GetValidityStatus() != 0) {
				statusMessage[0] = "A required certificate is not within its validity period.";
				status = ChainStatusCodes.NotTimeValid;
			}
			// The chain entries are strings joined with CRLF; when the chain has more than one
			// entry, the joined text is loaded as a single certificate object used as the
			// chain-building target.
			string chainText = "";
			for (int index = 0; index < chain.Count; index++) {
				if (chainText.Length > 0) {
					chainText += "\r\n";
				}
				chainText += (string)chain[index];
			}
			try {
				CertificateAuthorities authorities = new CertificateAuthorities();
				authorities.SetMode(authorityMode);
				Certificate target = certificate;
				if (chain.Count > 1 && chainText.Length > 0) {
					target = new Certificate(9, chainText, "", certificate.GetSubject());
				}
				if (status == ChainStatusCodes.Ok) {
					if (!ByteArrayUtil.IsNullOrEmpty(trustedRoots)) {
						string[] rootTexts = SplitCertificateChain(trustedRoots);
						ObjectList roots = new ObjectList();
						for (int index = 0; index < rootTexts.Length; index++) {
							Certificate root = new Certificate(7, rootTexts[index], "", "*");
							roots.Add(root);
						}
						authorities.AddTrustedRoots(roots);
					}
					// A nonzero result from BuildChain marks the root as untrusted, but the
					// revocation checks still run and may overwrite this status.
					if (authorities.BuildChain(target, policy, flags) != 0) {
						status = ChainStatusCodes.UntrustedRoot;
						statusMessage[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
					}
					try {
						// Bits 4 and 8 of revocationMode enable OCSP, with 8 making it strict;
						// bits 1 and 2 enable CRL checks, with 2 making them strict.
						if ((revocationMode & 4) != 0 || (revocationMode & 8) != 0) {
							bool ocspStrict = (revocationMode & 8) != 0;
							CheckOcsp(certificate, target, chain, trustedRoots, ocspStrict);
						}
						if ((revocationMode & 1) != 0 || (revocationMode & 2) != 0) {
							bool crlStrict = (revocationMode & 2) != 0;
							// Only the leaf certificate at index 0 is CRL-checked with the strict
							// setting; the other chain entries are always checked non-strictly.
							CheckCrl(certificate, 0, target, chain, trustedRoots, crlStrict);
							for (int index = 1; index < chain.Count; index++) {
								CheckCrl(new Certificate(9, (string)chain[index], "", "*"), index, target, chain, trustedRoots, false);
							}
							if (!ByteArrayUtil.IsNullOrEmpty(trustedRoots)) {
								string[] rootTexts = SplitCertificateChain(trustedRoots);
								// Trusted roots are CRL-checked from index 1, so the first root in
								// the list is not checked.
								for (int index = 1; index < rootTexts.Length; index++) {
									CheckCrl(new Certificate(9, rootTexts[index], "", "*"), index, target, chain, trustedRoots, false);
								}
							}
						}
					}
					catch (HandshakeException ex) {
						// A HandshakeException from a revocation check supplies both the status
						// code and the message text.
						status = (uint)ex.GetCode();
						statusMessage[0] = ex.GetMessageText();
					}
				}
			}
			catch (Exception ex) {
				// Any other failure, including one from loading the chain or trusted roots, sets
				// status 275 and fills errors[0] rather than statusMessage[0].
				errors[0] = "Error verifying certificate chain: " + HandshakeException.FormatMessage(ex);
				status = 275;
			}
			// The host name is compared only when every earlier check passed; it must match the
			// subject or one of the subject alternative names, otherwise status becomes 275.
			if (status == ChainStatusCodes.Ok && !ByteArrayUtil.IsNullOrEmpty(hostName) && !ChainStatusCodes.MatchesSubject(certificate.GetSubject(), hostName) && !ChainStatusCodes.MatchesAltName(certificate.GetSubjectAltNames(), hostName)) {
				status = 275;
				statusMessage[0] = "Server name does not match server certificate";
			}
			// The signature algorithm check runs whatever the earlier status is, and a rejection
			// returns 280 in place of it.
			if (!ByteArrayUtil.IsNullOrEmpty(signatureAlgorithms) && certificate != null && certificate.GetSignatureAlgorithm() != null) {
				string algorithm = certificate.GetSignatureAlgorithm().Trim();
				bool allowed = true;
				// Each recognised algorithm name maps to a hash and key-type pair that
				// MatchesAlgorithmPolicy checks against the signatureAlgorithms list; for example
				// "RSA_SHA256RSA" checks "sha256" with "rsa".
				if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "sha1RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "DATA_STRUCTURE")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "dsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "dsa-with-sha256")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha256", "dsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_MD5")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "md5", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_MD5RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "md5", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_SHA1RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_SHA256RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha256", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_SHA384RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha384", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_SHA512RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha512", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "RSA_SHA224RSA")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha224", "rsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA1")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "ecdsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA224")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha224", "ecdsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA256")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha256", "ecdsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA384")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha384", "ecdsa");
				}
				else if (ByteArrayUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA512")) {
					allowed = MatchesAlgorithmPolicy(signatureAlgorithms, "sha512", "ecdsa");
				}
				else {
					// A name not in this list is rejected with 280 even if the signatureAlgorithms
					// list would have allowed it.
					statusMessage[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
					return 280;
				}
				// The rejection message includes the caller's full signatureAlgorithms list.
				if (!allowed) {
					statusMessage[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + signatureAlgorithms;
					return 280;
				}
			}
			// Reached only when the signature algorithm is allowed or no algorithm list was given.
			return status;
		}
		
		[AsyncStateMachine(typeof(ChainValidator.ChainValidationStateMachine))]
		public static Task<uint> VerifyChainCoreAsync(Certificate certificate, ObjectList chain, string trustedRoots, string policy, int flags, string hostName, string signatureAlgorithms, string[] errors, string[] statusMessage, int revocationMode, bool authorityMode) {
			// The arguments are copied into the state machine's fields as assigned here, several
			// of which have names unlike their parameters, and State -1 marks it as not yet
			// started before Start runs it.
			ChainValidator.ChainValidationStateMachine stateMachine = default(ChainValidator.ChainValidationStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder<uint>.Create();
			stateMachine.Certificate = certificate;
			stateMachine.Errors = chain;
			stateMachine.HostName = trustedRoots;
			stateMachine.Policy = policy;
			stateMachine.ValidationFlags = flags;
			stateMachine.ServerName = hostName;
			stateMachine.SignatureAlgorithms = signatureAlgorithms;
			stateMachine.ErrorMessages = errors;
			stateMachine.StatusMessages = statusMessage;
			stateMachine.PolicyFlags = revocationMode;
			stateMachine.CheckRevocation = authorityMode;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}
	}
}
