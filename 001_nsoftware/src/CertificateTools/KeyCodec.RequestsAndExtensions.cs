/*
 * Converts between X.509 and PKCS structures and the library's key objects. It also renders
 * certificate-request data as text. ParseCertificateRequest is the main path: it reads a request
 * from a file path or from text, then verifies the signature with ToNativeKeyParameters,
 * MapSignatureOidToHash and CryptoFacade. It then rebuilds the requested extensions with
 * ParseRequestedExtensions and ToExtensionList, and can print a report assembled from
 * FormatExtensions, FormatAttributes, FormatPublicKeyDetails and FormatHexBlock. The other methods
 * move keys between KeyStore, PEM text, PKCS#8 and the RSA, DSA, EC and EdDSA key blob types.
 * KeyStore.KeyType selects the branch: 1 is RSA, 2 is DSA, 3 is EC and 4 is EdDSA.
 */
using Asn1Support;

using CertificateTools;


namespace CertificateTools {
	internal partial class KeyCodec {

		/// <summary>
		/// Decodes a GeneralNames structure into a comma-separated list of prefixed values, such as
		/// "dns:X,ip:Y". Entries whose NameValue is null are skipped and add no comma. Type 0 is
		/// appended with no prefix. Types 3 and 5, and any type not listed, throw NativeException
		/// and abort the whole list.
		/// </summary>
		public static string FormatSubjectAltNames(byte[] data) {
			GeneralNames names = new GeneralNames(); names.Decode(data); string result = "";
			for (int i = 0; i < names.GetCount(); i++) {
				GeneralName name = (GeneralName)names.GetItem(i);
				if (name.NameValue != null) {
					// The comma is added before the type check, so a throwing entry leaves nothing
					// partly written that a caller could see.
					if (result.Length > 0)
						result += ",";
					switch (name.NameType) {
						case 1: result += "email:"; break;
						case 2: result += "dns:"; break;
						case 4: result += "dirname:"; break;
						case 6: result += "uri:"; break;
						case 7: result += "ip:"; break;
						case 8: result += "rid:"; break;
						default: throw new NativeException("SubjectAltName type is not supported.");
						case 0: break;
					}
					result += name.NameValue;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a PKCS #9 extensionRequest attribute (1.2.840.113549.1.9.14) for a certificate
		/// request from a comma-style alternative-name string. ParseRequestedExtensions later reads
		/// this same attribute shape back.
		/// </summary>
		public static AttributeEntry CreateExtensionRequestAttribute(string altNames) {
			GeneralNames names = ParseSubjectAltNames(altNames);
			// The names go in one subject alternative name extension of an extension list.
			ExtensionEntry extension = new ExtensionEntry(); extension.ExtensionId.Oid = "2.5.29.17"; extension.ExtensionValue.Data = names.Encode();
			ExtensionBuilder extensions = new ExtensionBuilder(); extensions.Add(extension);
			// The attribute carries one value: the DER-encoded extension list.
			return new AttributeEntry { AttributeType = { Oid = "1.2.840.113549.1.9.14" }, AttributeValues = { Data = extensions.Encode() } };
		}

		/// <summary>
		/// Rounds the bit length of an unsigned big-endian integer up to a whole number of bytes,
		/// given in bits. A 2047-bit value gives (2047+7)/8*8 = 2048, a 2048-bit value also gives
		/// 2048, and a 2049-bit value gives 2056.
		/// </summary>
		public static int RoundUpToByteBits(byte[] data) { return (new BigIntValue(1, data).BitLength() + 7) / 8 * 8; }

		/// <summary>
		/// Reports the key size for the key kind held by the public key element. RSA uses the
		/// modulus, and DSA uses the P parameter. A KeyUsageExtension element goes through the
		/// curve table. Any other element yields 0.
		/// </summary>
		public static int GetKeySizeInBits(SubjectPublicKey key) {
			Asn1StringElement element = key.PublicKeyElement; if (element is RsaPublicKeyElement)
				return RoundUpToByteBits(((RsaPublicKeyElement)element).Modulus.Data);
			if (element is DsaPublicKeyElement) {
				// DSA parameters live in the algorithm identifier, not in the key bits, so they
				// are re-encoded and decoded as DsaAlgorithmParams.
				DsaAlgorithmParams dsaParams = new DsaAlgorithmParams(); dsaParams.Decode(key.AlgorithmInfo.Parameters.Encode());
				return RoundUpToByteBits(dsaParams.P.Data);
			}
			if (element is KeyUsageExtension) {
				Asn1StringElement parameters = key.AlgorithmInfo.Parameters;
				string curveOid;
				// The curve OID comes from the parameters when they are present: either directly
				// from an EcAlgorithmId, or via ReadEcPrivateKey and the curve registry. When the
				// parameters are absent, the algorithm identifier itself is read as the curve OID.
				if (parameters.IsPresent) {
					if (parameters is EcAlgorithmId)
						curveOid = ((EcAlgorithmId)parameters).Oid;
					else
						curveOid = CurveParameters.GetCurveOid(CurveRegistry.FromParameters(ReadEcPrivateKey(parameters.Data)));
				} else { parameters = key.AlgorithmInfo.Algorithm; curveOid = ((EcAlgorithmId)parameters).Oid; }
				return CurveParameters.GetKeySize(CurveParameters.GetCurveId(curveOid));
			}
			return 0;
		}
		public static string GetKeyTypeName(SubjectPublicKey key) {
			string oid = key.AlgorithmInfo.Algorithm.Oid;
			if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10"))
				return "RSA_RSA";
			if (oid.Equals("1.2.840.10040.4.1"))
				return "X957_DSA";
			if (oid.Equals("1.2.840.10045.2.1"))
				return "IdEcPublicKey";
			else if (oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111") || oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))
				return "EdDSA";
			return "";
		}

		/// <summary>
		/// Returns a KeyFactory, using the named FIPS provider when ByteConstants.FipsMode is set.
		/// Any lookup failure is rethrown as CryptographicException carrying only the original
		/// message.
		/// </summary>
		public static KeyFactory CreateProvider(string algorithm) {
			try {
				if (ByteConstants.FipsMode)
					return KeyFactory.GetInstance(algorithm, "BCFIPS");
				else
					return KeyFactory.GetInstance(algorithm);
			} catch (System.Exception ex) {
				throw new System.Security.Cryptography.CryptographicException(ex.Message);
			}
		}

		/// <summary>
		/// Turns a decoded SubjectPublicKey into an AsymmetricKey, taking the RSA, DSA or curve
		/// path by the type of the key element. Every failure inside a branch becomes
		/// NativeException 280 with a generic message. An element of any other type also gets code
		/// 280, with its own message.
		/// </summary>
		public static AsymmetricKey ImportPublicKey(SubjectPublicKey key) {
			AsymmetricKey result = null;
			Asn1StringElement element = key.PublicKeyElement;
			if (element is RsaPublicKeyElement) {
				try {
					KeyFactory factory = CreateProvider("RSA");
					// The sign argument 1 makes the modulus and exponent bytes positive, so a
					// leading high bit is not read as negative.
					BigIntValue modulus = new BigIntValue(1, ((RsaPublicKeyElement)element).Modulus.Data);
					BigIntValue exponent = new BigIntValue(1, ((RsaPublicKeyElement)element).Exponent.Data);
					result = factory.GeneratePublic(new RsaPublicKeySpec(modulus, exponent));
				} catch (System.Exception) {
					string message = "Could not validate key data.";
					throw new NativeException(280, message);
				}
			} else if (element is DsaPublicKeyElement) {
				try {
					DsaAlgorithmParams dsaParams = new DsaAlgorithmParams();
					dsaParams.Decode(key.AlgorithmInfo.Parameters.Encode());
					// For DSA, Y is the whole key element, while P, Q and G come from the
					// algorithm parameters.
					BigIntValue y = new BigIntValue(1, ((DsaPublicKeyElement)element).Data);
					BigIntValue p = new BigIntValue(1, dsaParams.P.Data);
					BigIntValue q = new BigIntValue(1, dsaParams.Q.Data);
					BigIntValue g = new BigIntValue(1, dsaParams.G.Data);
					IKeyParameters spec = new DsaPublicKeySpec(y, p, q, g);
					result = CreateProvider("DSA").GeneratePublic(spec);
				} catch (System.Exception) {
					string message = "Could not validate key data.";
					throw new NativeException(280, message);
				}
			} else if (element is KeyUsageExtension) {
				try {
					// The curve OID starts empty. It is replaced either from the parameters or,
					// when they are absent, from the algorithm identifier, the same order
					// GetKeySizeInBits uses.
					string curveOid = "";
					Asn1StringElement parameters = key.AlgorithmInfo.Parameters;
					if (parameters.IsPresent) {
						if (parameters is EcAlgorithmId)
							curveOid = ((EcAlgorithmId)parameters).Oid;
						else
							curveOid = CurveParameters.GetCurveOid(CurveRegistry.FromParameters(ReadEcPrivateKey(parameters.Data)));
					}
					if (!parameters.IsPresent) { parameters = key.AlgorithmInfo.Algorithm; curveOid = ((EcAlgorithmId)parameters).Oid; }
					int curveId = CurveParameters.GetCurveId(curveOid);
					// Edwards and Montgomery OIDs keep the raw key bytes as the public key. Every
					// other curve decodes the bytes as a point into X and Y and pairs that point
					// with the registry's domain parameters for the curve.
					if (curveOid.Equals("1.3.101.112") || curveOid.Equals("1.3.101.113") || curveOid.Equals("1.3.101.110") || curveOid.Equals("1.3.101.111")) {
						EdAlgorithmInfo edInfo = new EdAlgorithmInfo(curveId);
						result = new EdPublicKey(element.Data, edInfo);
					} else {
						EcDomainParameters domain = CurveRegistry.GetDomainParameters(curveId);
						byte[] point = BigNumberConverter.Normalize(element.Data);
						CurveParameters curve = new CurveParameters(); curve.SetCurve(curveOid);
						curve.DecodePoint(point); result = new EcPublicKey(new EcPoint(new BigIntValue(1, curve.X), new BigIntValue(1, curve.Y)), domain);
					}
				} catch (System.Exception) {
					string message = "Could not validate key data.";
					throw new NativeException(280, message);
				}
			} else { throw new NativeException(280, "Unrecognized public key format."); }
			return result;
		}

		/// <summary>
		/// Wraps the DER SubjectPublicKeyInfo in a PEM "PUBLIC KEY" block and returns it as ASCII
		/// text.
		/// </summary>
		public static string ExportPublicKeyPem(SubjectPublicKey key) {
			return StringUtil.BytesToAscii(StringUtil.PemEncode(key.Encode(), "PUBLIC KEY"));
		}

		/// <summary>
		/// Collects the extensions from every extensionRequest attribute into one ExtensionBuilder.
		/// Only the first value of each attribute is read. Each extension is taken as a sequence
		/// whose first child is the OID.
		/// </summary>
		public static ExtensionBuilder ParseRequestedExtensions(ExtensionSet attributes) {
			ExtensionBuilder result = new ExtensionBuilder();
			for (int i = 0; i < attributes.GetCount(); i++) {
				AttributeEntry attribute = (AttributeEntry)attributes.GetItem(i);
				if (attribute.AttributeType.Oid.Equals("1.2.840.113549.1.9.14")) {
					DerWriter reader = new DerWriter(attribute.AttributeValues.GetItem(0).Data);
					int index = 0; DerWriter extension = null;
					while (true) {
						// The loop ends at the first index where GetChild throws, so a malformed
						// child stops reading quietly instead of failing.
						try { extension = reader.GetChild(index); } catch (System.Exception) { break; }
						string oid = extension.GetOidString(0); DerWriter value = extension.GetChild(1); DerWriter critical = null;
						// With three children, child 1 is the optional critical flag and child 2 the value.
						try { value = extension.GetChild(2); critical = extension.GetChild(1); } catch (System.Exception) { }
						ExtensionEntry entry = new ExtensionEntry();
						entry.ExtensionId.Oid = oid; entry.ExtensionValue.Data = value.Content;
						// Critical is marked present only when the request carries the flag.
						entry.Critical.IsPresent = false; if (critical != null) entry.Critical.Data = critical.Content; result.Add(entry); index++;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Lists every attribute except extensionRequest, which FormatExtensions prints instead.
		/// Each one is shown as its OID followed by a hex dump of its first value, indented four
		/// more spaces.
		/// </summary>
		public static string FormatAttributes(string indent, ExtensionSet attributes) {
			string result = "";
			for (int i = 0; i < attributes.GetCount(); i++) {
				AttributeEntry attribute = (AttributeEntry)attributes.GetItem(i);
				string oid = attribute.AttributeType.Oid;
				if (!oid.Equals("1.2.840.113549.1.9.14")) {
					result = result + indent + oid + ":\n";
					result += FormatHexBlock(attribute.AttributeValues.GetItem(0).Data, indent + "    ", ":", false, BlockSize, "\n");
				}
			}
			return result;
		}

		/// <summary>
		/// Converts extension entries into Envelope objects. An extension counts as critical only
		/// when its Critical field has data and the first byte is nonzero, so an absent flag means
		/// not critical.
		/// </summary>
		public static Asn1Support.ObjectList ToExtensionList(ExtensionBuilder extensions) {
			Asn1Support.ObjectList result = new Asn1Support.ObjectList();
			for (int i = 0; i < extensions.GetCount(); i++) {
				ExtensionEntry entry = (ExtensionEntry)extensions.GetItem(i);
				result.Add(new Envelope(entry.ExtensionId.Oid, entry.ExtensionValue.Data,
					entry.Critical.HasData() && entry.Critical.Data[0] != 0));
			}
			return result;
		}

		/// <summary>
		/// Prints the "Requested Extension" section. An empty list gives an empty string, so no
		/// header is printed. Known OIDs get a readable label followed by a hex dump. Unknown OIDs
		/// use the OID itself as the label.
		/// </summary>
		public static string FormatExtensions(string indent, Asn1Support.ObjectList extensions) {
			if (extensions.Count == 0) return "";
			string result = indent + "Requested Extension:\n";
			string nameIndent = indent + "    ", valueIndent = indent + "        ";
			for (int i = 0; i < extensions.Count; i++) {
				Envelope extension = (Envelope)extensions[i];
				if (extension.GetName().Equals("2.5.29.14")) {
					result = result + nameIndent + "X509v3 Subject Key Identifier:\n";
				} else if (extension.GetName().Equals("2.5.29.15")) {
					result = result + nameIndent + "X509v3 Key Usage:\n";
				} else if (extension.GetName().Equals("2.5.29.17")) {
					result = result + nameIndent + "X509 Subject Alternative Name:\n";
					// Subject alternative names are printed as decoded text, and continue skips
					// the hex dump the other extensions get.
					result = result + valueIndent + FormatSubjectAltNames(extension.GetData()) + "\n";
					continue;
				} else if (extension.GetName().Equals("2.5.29.19")) {
					result = result + nameIndent + "X509v3 Basic Constraints:\n";
				} else if (extension.GetName().Equals("2.5.29.31")) {
					result = result + nameIndent + "X509v3 CRL Distribution Points:\n";
				} else if (extension.GetName().Equals("2.5.29.32")) {
					result = result + nameIndent + "X509v3 Certificate Policies:\n";
				} else if (extension.GetName().Equals("2.5.29.35")) {
					result = result + nameIndent + "X509v3 Authority Key Identifier:\n";
				} else if (extension.GetName().Equals("2.5.29.37")) {
					result = result + nameIndent + "X509v3 Extended Key Usage:\n";
				} else {
					result = result + nameIndent + extension.GetName() + ":\n";
				}
				result += FormatHexBlock(extension.GetData(), valueIndent, ":", false, BlockSize, "\n");
			}
			return result;
		}

		/// <summary>
		/// Decodes a DER list of OIDs and joins them with ", ". Null or empty input gives an empty
		/// string without decoding.
		/// </summary>
		public static string FormatOidList(byte[] data) {
			if (data == null || data.Length == 0)
				return "";
			string result = ""; OidCollection oids = new OidCollection(); oids.Decode(data);
			for (int i = 0; i < oids.GetCount(); i++) {
				result = result + (result.Length > 0 ? ", " : "") + ((EcAlgorithmId)oids.GetItem(i)).Oid;
			}
			return result;
		}

		/// <summary>
		/// Inverse of FormatOidList: splits on commas, trims each part, and encodes the parts as an
		/// OID list.
		/// </summary>
		public static byte[] EncodeOidList(string list) {
			OidCollection oids = new OidCollection();
			foreach (string part in StringUtil.Split(list, ",")) {
				string value = part.Trim();
				EcAlgorithmId oid = new EcAlgorithmId(); oid.Oid = value;
				oids.Add(oid);
			}
			return oids.Encode();
		}

		/// <summary>
		/// Decodes a key usage bit string and reads its data bytes as an integer, masked with
		/// ByteMask. Null or empty input gives 0.
		/// </summary>
		public static int DecodeKeyUsageBits(byte[] data) {
			if (data == null || data.Length == 0)
				return 0;
			KeyUsageExtension usage = new KeyUsageExtension(); usage.Decode(data);
			return StringUtil.ToInt(usage.Data, 0, usage.Data.Length) & ByteMask;
		}

		/// <summary>
		/// Splits on commas and matches each trimmed name, ignoring case, against KeyUsageNames. It
		/// ORs in the entry at the same index of KeyUsageBitValues, so the two arrays must stay
		/// aligned. Unknown names are ignored, and repeated names change nothing.
		/// </summary>
		public static int ParseKeyUsageNames(string names) {
			int result = 0;
			foreach (string part in StringUtil.Split(names, ",")) {
				string name = part.Trim();
				for (int i = 0; i < KeyUsageNames.Length; i++) {
					if (StringUtil.EqualsIgnoreCase(name, KeyUsageNames[i]))
						result |= KeyUsageBitValues[i];
				}
			}
			return result;
		}

		/// <summary>
		/// Lists the name of every bit value fully set in usage. Each matched value is cleared as
		/// it is printed, so whatever is left at the end is shown in hex as "Other Purposes". Zero
		/// gives an empty string.
		/// </summary>
		public static string FormatKeyUsageNames(int usage) {
			if (usage == 0)
				return "";
			string result = "";
			for (int i = 0; i < KeyUsageBitValues.Length; i++) {
				if ((usage & KeyUsageBitValues[i]) == KeyUsageBitValues[i]) {
					if (result.Length > 0)
						result += ", ";
					result += KeyUsageNames[i];
				}
				// Bits are cleared even when a value does not match, so a partly set multi-bit
				// value also drops out of the remainder.
				usage &= ~KeyUsageBitValues[i];
			}
			if (usage != 0) {
				if (result.Length > 0)
					result += ", ";
				result = result + "Other Purposes: " + StringUtil.ToHex(usage, 4);
			}
			return result;
		}

		/// <summary>
		/// Reads a whole file in 64 KiB chunks into a growing buffer. A missing file returns
		/// ByteConstants.Empty instead of throwing. Any read failure becomes NativeException 305
		/// naming the path.
		/// </summary>
		public static byte[] ReadFileBytes(string path) {
			ExpiryInfo file = new ExpiryInfo(path);
			if (!ThreadWaiter.FileExists(path)) return ByteConstants.Empty;
			ByteBuffer2 buffer = new ByteBuffer2(); byte[] chunk = new byte[65536];
			int read = 0; FileReadStream stream = null;
			try {
				stream = new FileReadStream(file);
				while ((read = stream.ReadInto(chunk)) > 0) {
					buffer.Write(chunk, 0, read);
				}
				stream.Close();
			} catch (System.Exception) {
				throw new NativeException(305, "Could not read file (" + file.GetPath() + ").");
			} finally {
				// The close in finally runs even after the normal close, and its errors are
				// swallowed, so a second close cannot hide the original exception.
				if (stream != null) {
					try { stream.Close(); } catch (System.Exception) { }
				}
			}
			return buffer.ToArray();
		}

		/// <summary>
		/// The csr argument is treated as a path when such a file exists, and as request text
		/// otherwise. When output has at least one slot, a text report is written to output[0]. A
		/// read failure gives code 303. Decode and verify failures give code 0, each with its own
		/// message.
		/// </summary>
		public static Certificate2 ParseCertificateRequest(string csr, string[] output) { Certificate2 certificate = null;
			if (ThreadWaiter.FileExists(csr)) {
				try { csr = StringUtil.BytesToString(ReadFileBytes(csr)); } catch (System.Exception ex) { throw new NativeException(303, "Failed to open CSR file. (Error: " + NativeException.GetMessage(ex) + ")"); }
			}
			// Remove PEM boundaries and decode.
			byte[] requestData = GetPemBlock(csr, "NEW CERTIFICATE REQUEST");
			// The older "NEW CERTIFICATE REQUEST" label is tried first, then "CERTIFICATE
			// REQUEST". When neither is found, the string bytes are decoded directly as DER.
			if (requestData == null)
				requestData = GetPemBlock(csr, "CERTIFICATE REQUEST");
			if (requestData == null) requestData = StringUtil.ToBytes(csr);
			CertificateRequest2 request = new CertificateRequest2();
			try {
				request.Decode(requestData);
			} catch (System.Exception ex) {
				throw new NativeException(0, "Failed to parse CSR ASN.1 data. (Error: " + NativeException.GetMessage(ex) + ")");
			}
			// Verify the CSR based on the public key.
			try {
				DerWriter reader = new DerWriter(requestData);
				// The signed bytes are taken from the raw encoding of the request's first element:
				// the prefix up to the reader position after skipping one element.
				byte[] requestInfo = reader.GetRaw(0);
				reader = new DerWriter(requestInfo);
				reader.Skip(1);
				byte[] signedData = StringUtil.SubArray(requestInfo, 0, reader.GetPosition());
				CryptoFacade crypto = new CryptoFacade();
				// Only RSA and DSA keys can be verified here. For any other key type,
				// ToNativeKeyParameters throws, and the catch below reports that as a signature
				// verification failure.
				object keyParameters = ToNativeKeyParameters(request.RequestInfo.SubjectPublicKey);
				string hashName = MapSignatureOidToHash(request.SignatureAlgorithm.Algorithm.Oid);
				byte[] hash = CryptoFacade.ComputeHash(hashName, signedData);
				if (keyParameters is System.Security.Cryptography.RSAParameters) {
					crypto.ImportRsaParameters((System.Security.Cryptography.RSAParameters)keyParameters);
					if (!(crypto.VerifyRsa(BigNumberConverter.Normalize(request.Signature.Data), hash, hashName))) throw new System.Exception("Verify Failed.");
				} else if (keyParameters is System.Security.Cryptography.DSAParameters) {
					crypto.ImportDsaParameters((System.Security.Cryptography.DSAParameters)keyParameters);
					if (!(crypto.VerifyDsa(BigNumberConverter.Normalize(request.Signature.Data), hash, hashName))) throw new System.Exception("Verify Failed.");
				}
			} catch (System.Exception ex) {
				throw new NativeException(0, "Failed to verify CSR signature. (Error: " + NativeException.GetMessage(ex) + ")");
			}
			// Parse the requested extensions into a certificate extensions collection.
			certificate = new Certificate2(StringUtil.ToBytes(ExportPublicKeyPem(request.RequestInfo.SubjectPublicKey)));
			certificate.GetHandle().SetIsRequest(true);
			certificate.GetHandle().SetVersion(request.RequestInfo.Version.IntValue.ToString() ?? "");
			certificate.GetHandle().SetSignatureAlgorithm(GetSignatureAlgorithmName(request.SignatureAlgorithm.Algorithm.Oid));
			certificate.GetHandle().SetSubject(EncodeBase64Compact(request.RequestInfo.Subject.Name));
			certificate.GetHandle().SetSubjectEncoded(EncodeBase64Flag(request.RequestInfo.Subject.Name, true));
			Asn1Support.ObjectList extensions = ToExtensionList(ParseRequestedExtensions(request.RequestInfo.Attributes));
			certificate.GetHandle().SetExtensions(extensions);
			// Format the validated CSR data.
			if (output != null && output.Length != 0) {
				// The placeholders {0} to {5} are filled by string replacement below, so the
				// report text must not contain those markers elsewhere.
				string text = "Certificate Request:\n    Data:\n        Version: {0} (0x{1})\n"
					+ "        Subject: {2}\n        Subject Public Key Info:\n            Public Key Algorithm: {3}\n"
					+ "                Public-Key: ({4} bit)\n" + FormatPublicKeyDetails(request.RequestInfo.SubjectPublicKey, "                ", BlockSize, "\n")
					+ "        Attributes:\n" + FormatExtensions("        ", extensions) + FormatAttributes("        ", request.RequestInfo.Attributes)
					+ "    Signature Algorithm: {5}\n" + FormatHexBlock(request.Signature.Data, "         ", ":", false, BlockSize, "\n");
				output[0] = text.Replace("{0}", "" + request.RequestInfo.Version.IntValue).Replace("{1}", StringUtil.ToHexString(request.RequestInfo.Version.IntValue))
						.Replace("{2}", certificate.GetIdentifier()).Replace("{3}", certificate.GetKeyAlgorithmOid()
								+ " (" + request.RequestInfo.SubjectPublicKey.AlgorithmInfo.Algorithm.Oid + ")")
						.Replace("{4}", "" + GetKeySizeInBits(request.RequestInfo.SubjectPublicKey)).Replace("{5}", certificate.GetSignatureHashName()
								   + " (" + request.SignatureAlgorithm.Algorithm.Oid + ")");
			}
			return certificate;
		}

		/// <summary>
		/// Writes each byte as two hex digits followed by separator. The indent starts each line,
		/// and lineBreak goes between full lines and once at the end. With bytesPerLine 2 and three
		/// bytes the result is: indent, pair, separator, pair, separator, lineBreak, indent, pair,
		/// separator, lineBreak. Empty data gives just lineBreak. bytesPerLine is a modulus
		/// divisor, so it must not be zero.
		/// </summary>
		public static string FormatHexBlock(byte[] data, string indent, string separator, bool upperCase, int bytesPerLine, string lineBreak) {
			System.Text.StringBuilder builder = new System.Text.StringBuilder(); int index = 0;
			char[] digits = upperCase ? new char[] {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'} : new char[] {'0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f'};
			while (index < data.Length) {
				if (index % bytesPerLine == 0) builder.Append(indent);
				builder.Append(digits[(data[index] & 0xF0) >> 4]);
				builder.Append(digits[data[index] & CurveBrainpoolP320R1]);
				builder.Append(separator);
				index++;
				// The index < data.Length test stops a second line break when the data ends
				// exactly on a line boundary.
				if (index % bytesPerLine == 0 && index < data.Length) builder.Append(lineBreak);
			}
			builder.Append(lineBreak);
			return builder.ToString();
		}

		/// <summary>
		/// Prints the key fields. RSA shows the modulus as hex and the exponent in decimal and hex.
		/// DSA shows pub, P, Q and G. Other key types dump the raw key bits using BlockSize and
		/// "\n" instead of the bytesPerLine and lineBreak arguments. A parse failure inside the RSA
		/// or DSA branch appends "Error." in place of the rest.
		/// </summary>
		public static string FormatPublicKeyDetails(SubjectPublicKey key, string indent, int bytesPerLine, string lineBreak) {
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			Asn1StringElement element = key.PublicKeyElement;
			if (element is RsaPublicKeyElement) {
				try {
					builder.Append(indent + "Modulus:\n");
					builder.Append(FormatHexBlock(((RsaPublicKeyElement)element).Modulus.Data, indent + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(indent + "Exponent: ");
					BigIntValue exponent = new BigIntValue(1, ((RsaPublicKeyElement)element).Exponent.Data);
					builder.Append(exponent.GetIntValue().ToString() + " (0x"); builder.Append(StringUtil.ToHexString(exponent.GetIntValue()));
					builder.Append(")\n");
				} catch (System.Exception) {
					builder.Append(indent + "Error.");
				}
			} else if (element is DsaPublicKeyElement) {
				try {
					DsaAlgorithmParams dsaParams = new DsaAlgorithmParams();
					dsaParams.Decode(key.AlgorithmInfo.Parameters.Encode());
					builder.Append(indent + "pub:\n");
					builder.Append(FormatHexBlock(((DsaPublicKeyElement)element).Data, indent + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(indent + "P:\n");
					builder.Append(FormatHexBlock(dsaParams.P.Data, indent + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(indent + "Q:\n");
					builder.Append(FormatHexBlock(dsaParams.Q.Data, indent + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(indent + "G:\n");
					builder.Append(FormatHexBlock(dsaParams.G.Data, indent + "    ", ":", false, bytesPerLine, lineBreak));
				} catch (System.Exception) {
					builder.Append(indent + "Error.");
				}
			} else {
				builder.Append(indent + "Data:\n");
				builder.Append(FormatHexBlock(element.Data, indent + "    ", ":", false, BlockSize, "\n"));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Copies RSA or DSA public key bytes into the platform RSAParameters or DSAParameters
		/// structures for CryptoFacade. Any other key type, or a parse failure, throws
		/// NativeException 0.
		/// </summary>
		public static object ToNativeKeyParameters(SubjectPublicKey key) {
			Asn1StringElement element = key.PublicKeyElement; object result;
			if (element is RsaPublicKeyElement) {
				try {
					result = new System.Security.Cryptography.RSAParameters {
						Modulus = ((RsaPublicKeyElement)element).Modulus.Data, Exponent = ((RsaPublicKeyElement)element).Exponent.Data
					};
				} catch (System.Exception) {
					throw new NativeException(0, "Failed to parse RSA public key.");
				}
			} else if (element is DsaPublicKeyElement) {
				try {
					DsaAlgorithmParams dsaParams = new DsaAlgorithmParams();
					dsaParams.Decode(key.AlgorithmInfo.Parameters.Encode());
					result = new System.Security.Cryptography.DSAParameters {
						Y = ((DsaPublicKeyElement)element).Data, P = dsaParams.P.Data, Q = dsaParams.Q.Data,
						G = dsaParams.G.Data
					};
				} catch (System.Exception) {
					throw new NativeException(0, "Failed to parse DSA public key.");
				}
			} else {
				throw new NativeException(0, "Failed to parse public key.");
			}
			return result;
		}

		/// <summary>
		/// Maps the DSA and RSA signature OIDs listed here to hash names. Any other OID, including
		/// curve signatures, throws NativeException 0.
		/// </summary>
		public static string MapSignatureOidToHash(string oid) {
			if (oid.Equals("1.2.840.10040.4.3")) return "SHA1";
			if (oid.Equals("2.16.840.1.101.3.4.3.2")) return "SHA256";
			if (oid.Equals("1.2.840.113549.1.1.5")) return "SHA1";
			if (oid.Equals("1.2.840.113549.1.1.11")) return "SHA256";
			if (oid.Equals("1.2.840.113549.1.1.12")) return "SHA384";
			if (oid.Equals("1.2.840.113549.1.1.13")) return "SHA512";
			throw new NativeException(0, "Unknown signature Hash algorithm: " + oid + ".");
		}

		/// <summary>
		/// Encrypts a PKCS#8 private key under PBES2 (1.2.840.113549.1.5.13). It uses a random salt
		/// of BlockSize bytes and runs PBKDF2 for 2048 iterations to produce 32 + BlockSize bytes.
		/// The first 32 bytes become the cipher key and the next BlockSize bytes the IV.
		/// </summary>
		public static byte[] EncryptPrivateKeyPkcs8(string password, byte[] privateKey) {
			byte[] salt = CryptoFacade.GetRandomBytes(BlockSize);
			string cipherOid = "2.16.840.1.101.3.4.1.42";
			int keyLength = 32, ivLength = BlockSize, iterations = 2048; string prf = "hmacsha1";
			byte[] key = new byte[keyLength], iv = new byte[ivLength];
			byte[] derived; AsnBuilder builder;
			try {
				derived = CryptoFacade.DerivePbkdf2Key(prf, StringUtil.GetPasswordBytes(password), salt, iterations, key.Length + iv.Length);
			} catch (System.Exception ex) {
				throw new NativeException(9999, ex.Message);
			}
			ArrayUtil.Copy(derived, 0, key, 0, key.Length);
			ArrayUtil.Copy(derived, key.Length, iv, 0, iv.Length);
			EncryptedContentInfo info = new EncryptedContentInfo();
			info.Algorithm.Oid = "1.2.840.113549.1.5.13";
			// The PRF OID written here must name the same HMAC as the "hmacsha1" used for
			// derivation. The iterations and IV written here must also match, so a reader can
			// derive the same key and IV again.
			info.Algorithm.Parameters = CreatePbeParameters(cipherOid, "1.2.840.113549.2.7", salt, iterations, iv);
			info.EncryptedData = EncryptPrivateKey(privateKey, cipherOid, key, iv); builder = new AsnBuilder();
			info.EncodeTo(builder); return builder.GetEncoded();
		}

		/// <summary>
		/// Re-exports a PEM private key as RSA or DSA traditional PEM, encrypting it with
		/// EncryptPemKey when a password is given. A null or empty password gives plain PEM. Key
		/// types other than 1 and 2 give an empty string.
		/// </summary>
		public static string ExportPrivateKeyPem(string pem, string password) {
			KeyStore store = new KeyStore(); ImportPrivateKeyPem(store, pem);
			if (store.KeyType == 1) {
				RsaKeyBlob rsaKey = (RsaKeyBlob)CreateAsymmetricKey(store, "");
				System.Security.Cryptography.RSAParameters rsaParams = new System.Security.Cryptography.RSAParameters();
				// Absent big integers become null arrays rather than empty ones, so the PEM writer
				// sees a missing field.
				rsaParams.Exponent = (rsaKey.Exponent == null) ? null : rsaKey.Exponent.ToUnsignedByteArray();
				rsaParams.Modulus = (rsaKey.Modulus == null) ? null : rsaKey.Modulus.ToUnsignedByteArray();
				rsaParams.D = (rsaKey.D == null) ? null : rsaKey.D.ToUnsignedByteArray();
				rsaParams.DP = (rsaKey.DP == null) ? null : rsaKey.DP.ToUnsignedByteArray();
				rsaParams.DQ = (rsaKey.DQ == null) ? null : rsaKey.DQ.ToUnsignedByteArray();
				rsaParams.P = (rsaKey.P == null) ? null : rsaKey.P.ToUnsignedByteArray();
				rsaParams.Q = (rsaKey.Q == null) ? null : rsaKey.Q.ToUnsignedByteArray();
				rsaParams.InverseQ = (rsaKey.InverseQ == null) ? null : rsaKey.InverseQ.ToUnsignedByteArray();
				if (StringUtil.IsNullOrEmpty(password))
					return RsaToPem(rsaParams);
				else
					return StringUtil.BytesToString(EncryptPemKey(StringUtil.PemDecode(StringUtil.ToBytes(RsaToPem(rsaParams)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", password));
			} else if (store.KeyType == 2) {
				DsaKeyBlob dsaKey = (DsaKeyBlob)CreateAsymmetricKey(store, "");
				System.Security.Cryptography.DSAParameters dsaParams = new System.Security.Cryptography.DSAParameters();
				dsaParams.P = (dsaKey.P == null) ? null : dsaKey.P.ToUnsignedByteArray();
				dsaParams.Q = (dsaKey.Q == null) ? null : dsaKey.Q.ToUnsignedByteArray();
				dsaParams.G = (dsaKey.G == null) ? null : dsaKey.G.ToUnsignedByteArray();
				dsaParams.X = (dsaKey.X == null) ? null : dsaKey.X.ToUnsignedByteArray();
				dsaParams.Y = (dsaKey.Y == null) ? null : dsaKey.Y.ToUnsignedByteArray();
				if (StringUtil.IsNullOrEmpty(password))
					return DsaToPem(dsaParams);
				else
					return StringUtil.BytesToString(EncryptPemKey(StringUtil.PemDecode(StringUtil.ToBytes(DsaToPem(dsaParams)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", password));
			} else
				return "";
		}

		/// <summary>
		/// Re-wraps a PKCS#8 "PRIVATE KEY" block, either unchanged or encrypted through
		/// EncryptPrivateKeyPkcs8 as "ENCRYPTED PRIVATE KEY".
		/// </summary>
		public static string ConvertPkcs8Pem(string pem, string password) {
			byte[] privateKey = StringUtil.PemDecode(StringUtil.ToBytes(pem), "PRIVATE KEY");
			if (StringUtil.IsNullOrEmpty(password))
				return StringUtil.BytesToString(StringUtil.PemEncode(privateKey, "PRIVATE KEY"));
			else
				return StringUtil.BytesToString(StringUtil.PemEncode(EncryptPrivateKeyPkcs8(password, privateKey), "ENCRYPTED PRIVATE KEY"));
		}

		/// <summary>
		/// Builds a SubjectPublicKey from a store by exporting it as PEM and decoding the "PUBLIC
		/// KEY" block. RSA and DSA key data are normalized in place first, so the store itself is
		/// changed.
		/// </summary>
		public static SubjectPublicKey LoadPublicKey(KeyStore store) {
			SubjectPublicKey result = new SubjectPublicKey();
			if (store.IsRsa()) BigNumberConverter.NormalizeRsa(ref store.RsaKey);
			if (store.IsDsa()) BigNumberConverter.NormalizeDsa(ref store.DsaKey);
			byte[] encoded = StringUtil.PemDecode(StringUtil.ToBytes(ExportPkcs8Unprotected(store)), "PUBLIC KEY");
			result.Decode(encoded);
			return result;
		}

		/// <summary>
		/// Loads a public key into the store by encoding it as a PEM "PUBLIC KEY" block and passing
		/// that text to ImportPrivateKeyText.
		/// </summary>
		public static void WritePublicKey(KeyStore store, SubjectPublicKey key) {
			string pem = StringUtil.BytesToAscii(StringUtil.PemEncode(key.Encode(), "PUBLIC KEY"));
			ImportPrivateKeyText(store, pem);
		}

		/// <summary>
		/// Imports PEM text into a new KeyStore and wraps it with no password.
		/// </summary>
		public static AsymmetricKeyBase ParsePemPrivateKey(string pem) {
			KeyStore store = new KeyStore(); ImportPrivateKeyPem(store, pem);
			return CreateAsymmetricKey(store, "");
		}

		/// <summary>
		/// Same steps as ParsePemPrivateKey, but it imports through ImportPublicKeyPem.
		/// </summary>
		public static AsymmetricKeyBase ParseEncodedPrivateKey(string pem) {
			KeyStore store = new KeyStore(); ImportPublicKeyPem(store, pem);
			return CreateAsymmetricKey(store, "");
		}

		/// <summary>
		/// Same steps as ParsePemPrivateKey.
		/// </summary>
		public static AsymmetricKeyBase ReadPemPrivateKey(string pem) {
			KeyStore store = new KeyStore(); ImportPrivateKeyPem(store, pem);
			return CreateAsymmetricKey(store, "");
		}

		/// <summary>
		/// Same steps as ParseEncodedPrivateKey.
		/// </summary>
		public static AsymmetricKeyBase ReadEncodedPrivateKey(string pem) {
			KeyStore store = new KeyStore(); ImportPublicKeyPem(store, pem);
			return CreateAsymmetricKey(store, "");
		}

		/// <summary>
		/// Builds the key blob for the store's KeyType: 1 is RSA, 2 is DSA, 3 is EC and 4 is EdDSA.
		/// Any other type returns null. Null or empty byte arrays leave the matching big integer
		/// unset, and every set value is read as unsigned.
		/// </summary>
		public static AsymmetricKeyBase CreateAsymmetricKey(KeyStore store, string password) {
			AsymmetricKeyBase result = null;
			if (store.KeyType == 1) {
				RsaKeyBlob rsaKey = new RsaKeyBlob();
				if (store.RsaKey.Modulus != null && store.RsaKey.Modulus.Length > 0)
					rsaKey.Modulus = new BigIntValue(1, store.RsaKey.Modulus);
				if (store.RsaKey.Exponent != null && store.RsaKey.Exponent.Length > 0)
					rsaKey.Exponent = new BigIntValue(1, store.RsaKey.Exponent);
				if (store.RsaKey.D != null && store.RsaKey.D.Length > 0)
					rsaKey.D = new BigIntValue(1, store.RsaKey.D);
				if (store.RsaKey.P != null && store.RsaKey.P.Length > 0)
					rsaKey.P = new BigIntValue(1, store.RsaKey.P);
				if (store.RsaKey.Q != null && store.RsaKey.Q.Length > 0)
					rsaKey.Q = new BigIntValue(1, store.RsaKey.Q);
				if (store.RsaKey.DP != null && store.RsaKey.DP.Length > 0)
					rsaKey.DP = new BigIntValue(1, store.RsaKey.DP);
				if (store.RsaKey.DQ != null && store.RsaKey.DQ.Length > 0)
					rsaKey.DQ = new BigIntValue(1, store.RsaKey.DQ);
				if (store.RsaKey.InverseQ != null && store.RsaKey.InverseQ.Length > 0)
					rsaKey.InverseQ = new BigIntValue(1, store.RsaKey.InverseQ);
				rsaKey.SetPassword(password); result = rsaKey;
			} else if (store.KeyType == 3) {
				CurveRegistry ecKey = new CurveRegistry();
				ecKey.CurveName = store.EcdsaKey.CurveName;
				// When only the private key is held, the public point is computed first, and the
				// store itself is changed. The same applies to EdDSA below.
				if (store.EcdsaKey.HasPrivateKey() && !store.EcdsaKey.HasPublicKey())
					store.EcdsaKey.ComputePublicKey();
				if (store.EcdsaKey.HasPublicKey()) {
					ecKey.PublicX = new BigIntValue(1, store.EcdsaKey.X);
					ecKey.PublicY = new BigIntValue(1, store.EcdsaKey.Y);
				}
				if (store.EcdsaKey.HasPrivateKey()) {
					ecKey.PrivateValue = new BigIntValue(1, store.EcdsaKey.PrivateKey);
				}
				ecKey.SetPassword(password); result = ecKey;
			} else if (store.KeyType == 4) {
				// The EdDSA comment comes from the store's properties, and a missing one becomes
				// an empty string.
				string comment = (string)ThreadWaiter.GetValue(store.Properties, "comment");
				if (store.EdDsaKey.HasPrivateKey() && !store.EdDsaKey.HasPublicKey())
					store.EdDsaKey.ComputePublicKey();
				result = new EdKeyBlob(store.EdDsaKey.CurveName, store.EdDsaKey.PublicKey, store.EdDsaKey.PrivateKey,
					comment == null ? "" : comment, password);
			} else if (store.KeyType == 2) {
				DsaKeyBlob dsaKey = new DsaKeyBlob();
				if (store.DsaKey.P != null && store.DsaKey.P.Length > 0)
					dsaKey.P = new BigIntValue(1, store.DsaKey.P);
				if (store.DsaKey.Q != null && store.DsaKey.Q.Length > 0)
					dsaKey.Q = new BigIntValue(1, store.DsaKey.Q);
				if (store.DsaKey.G != null && store.DsaKey.G.Length > 0)
					dsaKey.G = new BigIntValue(1, store.DsaKey.G);
				if (store.DsaKey.Y != null && store.DsaKey.Y.Length > 0)
					dsaKey.Y = new BigIntValue(1, store.DsaKey.Y);
				if (store.DsaKey.X != null && store.DsaKey.X.Length > 0)
					dsaKey.X = new BigIntValue(1, store.DsaKey.X);
				dsaKey.SetPassword(password); result = dsaKey;
			}
			return result;
		}

	}
}
