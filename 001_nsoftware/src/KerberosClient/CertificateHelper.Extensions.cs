using System;
using System.Security.Cryptography;
using IPWorks.KeyChecks;

namespace KerberosClient {
	internal partial class CertificateHelper {
		/// <summary>
		/// Turns a DER sequence of general names into one comma-joined string, prefixing each name
		/// with a tag for its type number. Type 0 gets no prefix, while types 3, 5 and any above 8
		/// throw. Entries whose Name is null are skipped and add no comma. Example: two DNS names
		/// "a.test" and "b.test" give "dns:a.test,dns:b.test". FormatRequestedExtensions uses this
		/// to print a subject alternative name extension as text.
		/// </summary>
		public static string DecodeSubjectAltNames(byte[] e) {
			AsnSequence sequence;
			string result;
			int index;
			AccessDescription entry;
			string value;

			sequence = new AsnSequence();
			sequence.Decode(e);
			result = "";
			for (index = 0; index < sequence.GetCount(); index++) {
				entry = (AccessDescription)sequence.GetItem(index);
				if (entry.Name != null) {
					// The separator is written before the type switch, so an unsupported type
					// throws after the comma is already appended and the partial string is
					// discarded with the exception.
					if (result.Length > 0) {
						result += ",";
					}
					switch (entry.NameType) {
						case 0:
							break;
						case 1:
							result += "email:";
							break;
						case 2:
							result += "dns:";
							break;
						case 4:
							result += "dirname:";
							break;
						case 6:
							result += "uri:";
							break;
						case 7:
							result += "ip:";
							break;
						case 8:
							result += "rid:";
							break;
						default:
							throw new MailException("SubjectAltName type is not supported.");
					}
					value = entry.Name;
					result = result + value;
				}
			}
			return result;
		}

		public static CsrRequestAttribute CreateExtensionRequestAttribute(string e) {
			AsnSequence names;
			ExtensionItem item;
			SignatureAlgorithmAsn extensions;

			names = ParseSubjectAltNames(e);
			item = new ExtensionItem();
			item.ExtensionId.Oid = "2.5.29.17";
			item.ExtensionValue.Value = names.Encode();
			// Leaving the criticality flag absent makes ReadExtensions and ToExtensionInfoList
			// report this extension as non-critical.
			item.Critical.IsPresent = false;
			extensions = new SignatureAlgorithmAsn();
			extensions.AddItem(item);
			// Builds the PKCS#9 extension-request attribute with an extension list holding one
			// subject alternative name extension as its single value.
			return new CsrRequestAttribute {
				AttributeType = {
					Oid = "1.2.840.113549.1.9.14"
				},
				AttributeValues = {
					Value = extensions.Encode()
				}
			};
		}

		/// <summary>
		/// Rounds the bit length of the unsigned integer in e up to a whole number of bytes, so key
		/// sizes print as multiples of 8. Example: a 1021-bit modulus gives (1021 + 7) / 8 * 8 =
		/// 1024, and a 2048-bit value stays 2048.
		/// </summary>
		public static int GetPaddedBitLength(byte[] e) {
			return (new AsnInteger(1, e).GetBitLength() + 7) / 8 * 8;
		}

		/// <summary>
		/// Reports the key size shown in the CSR dump. RSA uses the modulus and DSA uses the prime
		/// P from the algorithm parameters, both rounded by GetPaddedBitLength. For keys held as
		/// ExtensionBuilder, the size comes from the curve. The curve OID is taken from the
		/// parameters, found by matching explicit parameters to a known curve, or, when parameters
		/// are absent, read from the algorithm OID itself. Any other key type yields 0.
		/// </summary>
		public static int GetPublicKeyBitLength(PublicKeyInfoAsn e) {
			DsaAlgorithmParamsAsn key;
			string curveOid;
			DsaAlgorithmParamsAsn parameters;

			key = e.PublicKey;
			if ((object)key is RsaPublicKeyValue) {
				return GetPaddedBitLength(((RsaPublicKeyValue)key).Modulus.Value);
			}
			if ((object)key is DsaPublicKeyValue) {
				DsaParametersAsn dsaParameters = new DsaParametersAsn();
				// The DSA domain values sit in the algorithm parameters, not in the key value, so
				// they are re-encoded and decoded as DsaParametersAsn to reach P.
				dsaParameters.Decode(e.Algorithm.Parameters.Encode());
				return GetPaddedBitLength(dsaParameters.P.Value);
			}
			if ((object)key is ExtensionBuilder) {
				parameters = e.Algorithm.Parameters;
				if (parameters.IsPresent) {
					if ((object)parameters is ObjectIdentifier) {
						curveOid = ((ObjectIdentifier)parameters).Oid;
					} else {
						curveOid = EcParams.GetCurveOid(EcCurveHelper.FindCurve(ToCurveParameters(parameters.Value)));
					}
				} else {
					parameters = e.Algorithm.AlgorithmOid;
					curveOid = ((ObjectIdentifier)parameters).Oid;
				}
				return EcParams.GetCurveBitLength(EcParams.GetCurveId(curveOid));
			}
			return 0;
		}

		/// <summary>
		/// Maps the algorithm OID to the key algorithm name. Both RSA OIDs give the same name and
		/// the four 1.3.101.x OIDs all give "EdDSA". An unlisted OID returns an empty string rather
		/// than an error.
		/// </summary>
		public static string GetKeyAlgorithmName(PublicKeyInfoAsn e) {
			string oid;

			oid = e.Algorithm.AlgorithmOid.Oid;
			if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) {
				return "RSA_RSA";
			}
			if (oid.Equals("1.2.840.10040.4.1")) {
				return "X957_DSA";
			}
			if (oid.Equals("1.2.840.10045.2.1")) {
				return "IdEcPublicKey";
			}
			if (oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111") || oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
				return "EdDSA";
			}
			return "";
		}

		/// <summary>
		/// Picks a key factory for the algorithm name e: a fixed named provider when
		/// FipsMode.IsEnabled returns true, otherwise the default. Any failure, including an
		/// unsupported name, is rethrown as CryptographicException carrying only the original
		/// message, so callers catch one exception type.
		/// </summary>
		public static CryptoProviderFactory CreateAsymmetricAlgorithm(string e) {
			try {
				if (FipsMode.IsEnabled()) {
					return CryptoProviderFactory.GetInstance(e, "BCFIPS");
				}
				return CryptoProviderFactory.GetDefaultInstance(e);
			} catch (Exception exception) {
				throw new CryptographicException(exception.Message);
			}
		}

		/// <summary>
		/// Turns public key info into a key object. RSA and DSA go through
		/// CreateAsymmetricAlgorithm, using parameters built from the unsigned integers. Keys held
		/// as ExtensionBuilder are split by curve OID: the four 1.3.101.x curves are built from the
		/// raw key bytes, and other curves unwrap the bit string into a point that EcParams splits
		/// into X and Y. Every failure inside a branch becomes MailException 280 "Could not
		/// validate key data.", and an unknown key type gives 280 "Unrecognized public key format."
		/// </summary>
		public static AsymmetricKeyBase ConvertPublicKey(PublicKeyInfoAsn e) {
			AsymmetricKeyBase result;
			DsaAlgorithmParamsAsn key;
			CryptoProviderFactory factory;
			AsnInteger modulus;
			AsnInteger exponent;
			DsaParametersAsn dsaParameters;
			AsnInteger y;
			AsnInteger p;
			AsnInteger q;
			AsnInteger g;
			IKeyParameters keyParameters;
			string curveOid;
			DsaAlgorithmParamsAsn parameters;
			int curveId;
			EdCurveId edCurve;
			EcCurveData curveData;
			byte[] point;
			EcParams ecParams;
			string message;

			result = null;
			key = e.PublicKey;
			if ((object)key is RsaPublicKeyValue) {
				try {
					factory = CreateAsymmetricAlgorithm("RSA");
					modulus = new AsnInteger(1, ((RsaPublicKeyValue)key).Modulus.Value);
					exponent = new AsnInteger(1, ((RsaPublicKeyValue)key).Exponent.Value);
					result = factory.GeneratePublic(new RsaPublicKeyParameters(modulus, exponent));
				} catch (Exception exception) {
					message = "Could not validate key data.";
					throw new MailException(280, message);
				}
			} else if ((object)key is DsaPublicKeyValue) {
				try {
					dsaParameters = new DsaParametersAsn();
					dsaParameters.Decode(e.Algorithm.Parameters.Encode());
					y = new AsnInteger(1, ((DsaPublicKeyValue)key).Value);
					p = new AsnInteger(1, dsaParameters.P.Value);
					q = new AsnInteger(1, dsaParameters.Q.Value);
					g = new AsnInteger(1, dsaParameters.G.Value);
					keyParameters = new DsaPublicKeyParameters(y, p, q, g);
					result = CreateAsymmetricAlgorithm("DSA").GeneratePublic(keyParameters);
				} catch (Exception exception) {
					message = "Could not validate key data.";
					throw new MailException(280, message);
				}
			} else if ((object)key is ExtensionBuilder) {
				try {
					curveOid = "";
					parameters = e.Algorithm.Parameters;
					if (parameters.IsPresent) {
						if ((object)parameters is ObjectIdentifier) {
							curveOid = ((ObjectIdentifier)parameters).Oid;
						} else {
							curveOid = EcParams.GetCurveOid(EcCurveHelper.FindCurve(ToCurveParameters(parameters.Value)));
						}
					}
					// With no parameters, the algorithm OID names the curve, which is how the
					// 1.3.101.x keys reach the check below.
					if (!parameters.IsPresent) {
						parameters = e.Algorithm.AlgorithmOid;
						curveOid = ((ObjectIdentifier)parameters).Oid;
					}
					curveId = EcParams.GetCurveId(curveOid);
					if (curveOid.Equals("1.3.101.112") || curveOid.Equals("1.3.101.113") || curveOid.Equals("1.3.101.110") || curveOid.Equals("1.3.101.111")) {
						edCurve = new EdCurveId(curveId);
						result = new EdKey(((ExtensionBuilder)key).Value, edCurve);
					} else {
						// The point must be set on EcParams after SetCurve, so that X and Y are
						// read relative to that curve.
						curveData = EcCurveHelper.GetCurveData(curveId);
						point = SecureRandomSource.UnwrapBitString(((ExtensionBuilder)key).Value);
						ecParams = new EcParams();
						ecParams.SetCurve(curveOid);
						ecParams.SetPublicPoint(point);
						result = new EcPublicKey(new AsnInteger(1, ecParams.X), new AsnInteger(1, ecParams.Y), curveData, curveOid);
					}
				} catch (Exception exception) {
					message = "Could not validate key data.";
					throw new MailException(280, message);
				}
			} else {
				throw new MailException(280, "Unrecognized public key format.");
			}
			return result;
		}

		/// <summary>
		/// Wraps the DER of the key info in a PEM block labelled PUBLIC KEY.
		/// ParseCertificateRequest builds its Certificate from this text.
		/// </summary>
		public static string ToPemPublicKey(PublicKeyInfoAsn e) {
			return TextUtil.ToText(TextUtil.ToPem(e.Encode(), "PUBLIC KEY"));
		}

		/// <summary>
		/// Collects extensions from every attribute whose type is the extension-request OID,
		/// reading only the first value of each. That value is walked child by child until GetChild
		/// throws, so the first missing index ends the list rather than raising an error. Several
		/// such attributes append to the same list in order, and other attributes are left to
		/// FormatUnknownExtensions.
		/// </summary>
		public static SignatureAlgorithmAsn ReadExtensions(IPublicKeyCollection e) {
			SignatureAlgorithmAsn extensions;
			int index;
			CsrRequestAttribute attribute;
			Asn1Detector reader;
			int position;
			Asn1Detector entry;
			string oid;
			Asn1Detector value;
			Asn1Detector critical;
			ExtensionItem item;

			extensions = new SignatureAlgorithmAsn();
			for (index = 0; index < e.GetCount(); index++) {
				attribute = (CsrRequestAttribute)e.GetItem(index);
				if (attribute.AttributeType.Oid.Equals("1.2.840.113549.1.9.14")) {
					reader = new Asn1Detector(attribute.AttributeValues.GetItem(0).Value);
					position = 0;
					entry = null;
					while (true) {
						try {
							entry = reader.GetChild(position);
						} catch (Exception exception) {
							break;
						}
						// An entry has either two children (OID and value) or three, with the
						// criticality flag in the middle. Asking for child 2 first decides which
						// layout applies: if that fails, child 1 is the value and critical stays
						// null.
						oid = entry.GetOidString(0);
						critical = null;
						try {
							value = entry.GetChild(2);
							critical = entry.GetChild(1);
						} catch (Exception exception) {
							value = entry.GetChild(1);
						}
						item = new ExtensionItem();
						item.ExtensionId.Oid = oid;
						item.ExtensionValue.Value = value.Content;
						// The criticality flag, when present, sits between the OID and the value;
						// without it the extension is recorded as non-critical.
						item.Critical.IsPresent = critical != null;
						if (critical != null) {
							item.Critical.Value = critical.Content;
						}
						extensions.AddItem(item);
						position++;
					}
				}
			}
			return extensions;
		}

		/// <summary>
		/// Lists every attribute other than the extension request as an OID line under indent e.
		/// Each is followed by a hex dump of its first value, indented four more spaces with
		/// AesBlockSize bytes per line. Returns an empty string when no such attribute exists.
		/// </summary>
		public static string FormatUnknownExtensions(string e, IPublicKeyCollection o) {
			string result;
			int index;
			CsrRequestAttribute attribute;
			string oid;

			result = "";
			for (index = 0; index < o.GetCount(); index++) {
				attribute = (CsrRequestAttribute)o.GetItem(index);
				oid = attribute.AttributeType.Oid;
				if (!oid.Equals("1.2.840.113549.1.9.14")) {
					result = result + e + oid + ":\n";
					result += FormatHexDump(attribute.AttributeValues.GetItem(0).Value, e + "    ", ":", false, AesBlockSize, "\n");
				}
			}
			return result;
		}

		/// <summary>
		/// Flattens the extension list into NamedBlob entries of OID, value bytes and a critical
		/// flag. The flag is true only when the criticality value is present and its first byte is
		/// non-zero, so a present flag whose first byte is 0 reads as false.
		/// </summary>
		public static ObjectList ToExtensionInfoList(SignatureAlgorithmAsn e) {
			ObjectList list;
			int index;
			ExtensionItem item;

			list = new ObjectList();
			for (index = 0; index < e.GetCount(); index++) {
				item = (ExtensionItem)e.GetItem(index);
				list.Add(new NamedBlob(item.ExtensionId.Oid, item.ExtensionValue.Value, item.Critical.HasValue() && item.Critical.Value[0] != 0));
			}
			return list;
		}

		/// <summary>
		/// Writes the "Requested Extension" section under indent e, with headings four spaces
		/// deeper and values eight spaces deeper. Known OIDs get a readable heading and the rest
		/// print their OID. Subject alternative names are decoded to text by DecodeSubjectAltNames
		/// and skip the hex dump through continue, while all others are dumped as hex. An empty
		/// list yields an empty string, so the heading disappears too.
		/// </summary>
		public static string FormatRequestedExtensions(string e, ObjectList o) {
			string result;
			string nameIndent;
			string valueIndent;
			int index;
			NamedBlob extension;

			if (o.Count == 0) {
				return "";
			}
			result = e + "Requested Extension:\n";
			nameIndent = e + "    ";
			valueIndent = e + "        ";
			for (index = 0; index < o.Count; index++) {
				extension = (NamedBlob)o[index];
				if (extension.GetName().Equals("2.5.29.14")) {
					result = result + nameIndent + "X509v3 Subject Key Identifier:\n";
				} else if (extension.GetName().Equals("2.5.29.15")) {
					result = result + nameIndent + "X509v3 Key Usage:\n";
				} else if (extension.GetName().Equals("2.5.29.17")) {
					result = result + nameIndent + "X509 Subject Alternative Name:\n";
					result = result + valueIndent + DecodeSubjectAltNames(extension.GetData()) + "\n";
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
				result += FormatHexDump(extension.GetData(), valueIndent, ":", false, AesBlockSize, "\n");
			}
			return result;
		}

		/// <summary>
		/// Decodes a DER list of OIDs into dotted strings joined by ", ". Null or empty input
		/// returns an empty string without decoding. ParseObjectIdentifiers builds the same list
		/// from such text, so "1.2.3, 1.2.4" round-trips.
		/// </summary>
		public static string FormatObjectIdentifiers(byte[] e) {
			string result;
			ObjectIdentifierList list;
			int index;

			if (e == null || e.Length == 0) {
				return "";
			}
			result = "";
			list = new ObjectIdentifierList();
			list.Decode(e);
			for (index = 0; index < list.GetCount(); index++) {
				result = result + (result.Length > 0 ? ", " : "") + ((ObjectIdentifier)list.GetItem(index)).Oid;
			}
			return result;
		}

		/// <summary>
		/// Splits e on commas, trims each part and encodes all parts as one OID list in input
		/// order.
		/// </summary>
		public static byte[] ParseObjectIdentifiers(string e) {
			ObjectIdentifierList list;
			ObjectIdentifier identifier;

			list = new ObjectIdentifierList();
			foreach (string part in TextUtil.Split(e, ",")) {
				string oid = part.Trim();
				identifier = new ObjectIdentifier();
				identifier.Oid = oid;
				list.AddItem(identifier);
			}
			return list.Encode();
		}

		/// <summary>
		/// Reads a key usage bit string: its decoded content bytes go through TextUtil.ToInt, and
		/// only the bits in ByteMask are kept. Null or empty input means no usages and returns 0.
		/// </summary>
		public static int ReadKeyUsageBits(byte[] e) {
			ExtensionBuilder bitString;

			if (e == null || e.Length == 0) {
				return 0;
			}
			bitString = new ExtensionBuilder();
			bitString.Decode(e);
			return TextUtil.ToInt(bitString.Value, 0, bitString.Value.Length) & ByteMask;
		}

		/// <summary>
		/// Builds a usage mask from comma-separated names, compared case-insensitively with
		/// KeyUsageNames. The same index in KeyUsageBits supplies the bit, so the two arrays must
		/// stay parallel. Unknown names are ignored, and repeated names change nothing because bits
		/// are combined with OR.
		/// </summary>
		public static int ParseKeyUsageNames(string e) {
			int usage;

			usage = 0;
			foreach (string part in TextUtil.Split(e, ",")) {
				string name = part.Trim();
				for (int index = 0; index < KeyUsageNames.Length; index++) {
					if (TextUtil.EqualsIgnoreCase(name, KeyUsageNames[index])) {
						usage |= KeyUsageBits[index];
					}
				}
			}
			return usage;
		}

		/// <summary>
		/// Names each entry of KeyUsageBits whose bits are all set in e, in array order, joined
		/// with ", ". Each entry's bits are cleared from e after its check. Whatever remains at the
		/// end has no name and is appended as "Other Purposes: " with a hex value. Zero returns an
		/// empty string.
		/// </summary>
		public static string FormatKeyUsage(int e) {
			string result;
			int index;
			int remaining;

			if (e == 0) {
				return "";
			}
			result = "";
			for (index = 0; index < KeyUsageBits.Length; index++) {
				if ((e & KeyUsageBits[index]) == KeyUsageBits[index]) {
					if (result.Length > 0) {
						result += ", ";
					}
					result += KeyUsageNames[index];
				}
				e &= ~KeyUsageBits[index];
			}
			if (e != 0) {
				if (result.Length > 0) {
					result += ", ";
				}
				remaining = e;
				result = result + "Other Purposes: " + TextUtil.ToHex(remaining, 4);
			}
			return result;
		}

		/// <summary>
		/// Reads the whole file named by e in 64 KiB chunks into one growing buffer. A path that
		/// PlatformHelper rejects returns PlatformInfo.EmptyBytes without opening anything. An
		/// error while opening or reading becomes MailException 305 naming the path. The finally
		/// block closes the stream on every path and ignores errors from that close.
		/// </summary>
		public static byte[] ReadAllBytesFromFile(string e) {
			FilePath path;
			ByteBuffer buffer;
			byte[] chunk;
			int count;
			FileInputStream stream;

			path = new FilePath(e);
			if (!PlatformHelper.IsValidPath(e)) {
				return PlatformInfo.EmptyBytes;
			}
			buffer = new ByteBuffer();
			chunk = new byte[65536];
			count = 0;
			stream = null;
			try {
				stream = new FileInputStream(path);
				while ((count = stream.Read(chunk)) > 0) {
					buffer.AppendRange(chunk, 0, count);
				}
				stream.Close();
			} catch (Exception exception) {
				throw new MailException(305, "Could not read file (" + path.GetPath() + ").");
			} finally {
				if (stream != null) {
					try {
						stream.Close();
					} catch (Exception exception) {
					}
				}
			}
			return buffer.ToArray();
		}

		/// <summary>
		/// Loads and checks a certificate signing request and returns it as a Certificate flagged
		/// as a request. e is either a file path or the request text itself. The bytes come from a
		/// "NEW CERTIFICATE REQUEST" PEM block, then a "CERTIFICATE REQUEST" block, and otherwise
		/// from e directly. The signature is verified before any fields are copied. When o is a
		/// non-empty array, o[0] receives a readable dump.
		/// </summary>
		public static Certificate ParseCertificateRequest(string e, string[] o) {
			Certificate certificate;
			byte[] requestData;
			CertificateRequestAsn request;
			ObjectList extensions;
			Asn1Detector reader;
			byte[] requestInfoData;
			byte[] signedData;
			CertificateSigner signer;
			object publicKey;
			string hashAlgorithm;
			byte[] hash;
			string message;
			string template;

			certificate = null;
			if (PlatformHelper.IsValidPath(e)) {
				try {
					e = TextUtil.BytesToString(ReadAllBytesFromFile(e));
				} catch (Exception exception) {
					throw new MailException(303, "Failed to open CSR file. (Error: " + MailException.GetMessage(exception) + ")");
				}
			}
			requestData = DecodePemBlock(e, "NEW CERTIFICATE REQUEST");
			if (requestData == null) {
				requestData = DecodePemBlock(e, "CERTIFICATE REQUEST");
			}
			if (requestData == null) {
				requestData = TextUtil.ToBytes(e);
			}
			request = new CertificateRequestAsn();
			try {
				request.Decode(requestData);
			} catch (Exception exception) {
				message = "Failed to parse CSR ASN.1 data. (Error: " + MailException.GetMessage(exception) + ")";
				throw new MailException(0, message);
			}
			// The signature is checked over the encoded request info. The first child of the
			// request is taken, and a second reader skips one element in it. The slice from offset
			// 0 to that reader position therefore holds exactly one complete element for hashing.
			try {
				reader = new Asn1Detector(requestData);
				requestInfoData = reader.GetChildBytes(0);
				reader = new Asn1Detector(requestInfoData);
				reader.Skip(1);
				signedData = TextUtil.SubArray(requestInfoData, 0, reader.GetPosition());
				signer = new CertificateSigner();
				publicKey = ToDotNetPublicKeyParameters(request.RequestInfo.SubjectPublicKeyInfo);
				hashAlgorithm = MapSignatureHashAlgorithm(request.SignatureAlgorithm.AlgorithmOid.Oid);
				hash = CertificateSigner.ComputeHash(hashAlgorithm, signedData);
				if (publicKey is RSAParameters) {
					signer.ImportRsaParameters((RSAParameters)publicKey);
					// The signature field is a bit string, so it is unwrapped to raw bytes before
					// being checked against the precomputed hash.
					if (!signer.VerifyRsaHash(SecureRandomSource.UnwrapBitString(request.Signature.Value), hash, hashAlgorithm)) {
						throw new Exception("Verify Failed.");
					}
				} else if (publicKey is DSAParameters) {
					signer.ImportDsaParameters((DSAParameters)publicKey);
					if (!signer.VerifyDsaHash(SecureRandomSource.UnwrapBitString(request.Signature.Value), hash, hashAlgorithm)) {
						throw new Exception("Verify Failed.");
					}
				}
			} catch (Exception exception) {
				message = "Failed to verify CSR signature. (Error: " + MailException.GetMessage(exception) + ")";
				throw new MailException(0, message);
			}
			certificate = new Certificate(TextUtil.ToBytes(ToPemPublicKey(request.RequestInfo.SubjectPublicKeyInfo)));
			certificate.GetCertData().SetIsCertificateRequest(true);
			certificate.GetCertData().SetVersion("" + request.RequestInfo.Version.Number);
			certificate.GetCertData().SetSignatureAlgorithm(OidToAlgorithmName(request.SignatureAlgorithm.AlgorithmOid.Oid));
			certificate.GetCertData().SetSubject(GetSubjectString(request.RequestInfo.Subject.Names));
			certificate.GetCertData().SetSubjectDisplayName(FormatSubjectNames(request.RequestInfo.Subject.Names, true));
			// Extensions are read once and reused both for the certificate data and for the dump
			// below.
			extensions = ToExtensionInfoList(ReadExtensions(request.RequestInfo.Attributes));
			certificate.GetCertData().SetExtensions(extensions);
			if (o != null && o.Length != 0) {
				// The template holds placeholders {0} to {5}, filled by the chained Replace calls.
				// They are the version in decimal and hex, the subject, the key algorithm with its
				// OID, the key size from GetPublicKeyBitLength, and the signature algorithm with
				// its OID. The signature itself is dumped as hex at the end.
				template = "Certificate Request:\n    Data:\n        Version: {0} (0x{1})\n        Subject: {2}\n        Subject Public Key Info:\n            Public Key Algorithm: {3}\n                Public-Key: ({4} bit)\n" + FormatPublicKeyDump(request.RequestInfo.SubjectPublicKeyInfo, "                ", AesBlockSize, "\n") + "        Attributes:\n" + FormatRequestedExtensions("        ", extensions) + FormatUnknownExtensions("        ", request.RequestInfo.Attributes) + "    Signature Algorithm: {5}\n" + FormatHexDump(request.Signature.Value, "         ", ":", false, AesBlockSize, "\n");
				o[0] = template.Replace("{0}", "" + request.RequestInfo.Version.Number).Replace("{1}", TextUtil.ToHexString(request.RequestInfo.Version.Number)).Replace("{2}", certificate.GetSubject()).Replace("{3}", certificate.GetKeyAlgorithm() + " (" + request.RequestInfo.SubjectPublicKeyInfo.Algorithm.AlgorithmOid.Oid + ")").Replace("{4}", "" + GetPublicKeyBitLength(request.RequestInfo.SubjectPublicKeyInfo)).Replace("{5}", certificate.GetSignatureAlgorithm() + " (" + request.SignatureAlgorithm.AlgorithmOid.Oid + ")");
			}
			return certificate;
		}

		/// <summary>
		/// Renders bytes as two hex digits each, every pair followed by separator, and starts each
		/// line with the indent o. A line break goes between lines only while bytes remain, and one
		/// final lineBreak always ends the text. Example: bytes 0A 1B 2C with indent "  ",
		/// separator ":", 2 per line and "\n" give "  0a:1b:\n  2c:\n". Empty input returns just
		/// lineBreak. bytesPerLine must be positive, since the modulo throws on zero.
		/// </summary>
		public static string FormatHexDump(byte[] e, string o, string separator, bool upperCase, int bytesPerLine, string lineBreak) {
			System.Text.StringBuilder builder;
			int index;
			char[] digits;

			builder = new System.Text.StringBuilder();
			index = 0;
			digits = upperCase ? new[] {
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'A',
				'B',
				'C',
				'D',
				'E',
				'F'
			} : new[] {
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'a',
				'b',
				'c',
				'd',
				'e',
				'f'
			};
			while (index < e.Length) {
				if (index % bytesPerLine == 0) {
					builder.Append(o);
				}
				// The first digit comes from the high four bits shifted down to an index from 0 to
				// 15.
				builder.Append(digits[(e[index] & 0xF0) >> 4]);
				builder.Append(digits[e[index] & CurveBrainpoolP320R1]);
				builder.Append(separator);
				index++;
				if (index % bytesPerLine == 0 && index < e.Length) {
					builder.Append(lineBreak);
				}
			}
			builder.Append(lineBreak);
			return "" + builder;
		}

		/// <summary>
		/// Dumps the key fields under indent o. RSA shows the modulus as hex and the exponent in
		/// decimal and hex; DSA shows the public value and P, Q, G from the algorithm parameters.
		/// Any other key prints its raw value under "Data:" with AesBlockSize bytes per line and
		/// "\n", not the given arguments. A failure in the RSA or DSA branch appends "Error."
		/// instead of throwing, so the CSR dump still completes.
		/// </summary>
		public static string FormatPublicKeyDump(PublicKeyInfoAsn e, string o, int bytesPerLine, string lineBreak) {
			System.Text.StringBuilder builder;
			DsaAlgorithmParamsAsn key;
			AsnInteger exponent;
			DsaParametersAsn dsaParameters;

			builder = new System.Text.StringBuilder();
			key = e.PublicKey;
			if ((object)key is RsaPublicKeyValue) {
				try {
					builder.Append(o + "Modulus:\n");
					builder.Append(FormatHexDump(((RsaPublicKeyValue)key).Modulus.Value, o + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(o + "Exponent: ");
					exponent = new AsnInteger(1, ((RsaPublicKeyValue)key).Exponent.Value);
					builder.Append(exponent.GetLongValue() + " (0x");
					builder.Append(TextUtil.ToHexString(exponent.GetLongValue()));
					builder.Append(")\n");
				} catch (Exception exception) {
					builder.Append(o + "Error.");
				}
			} else if ((object)key is DsaPublicKeyValue) {
				try {
					dsaParameters = new DsaParametersAsn();
					dsaParameters.Decode(e.Algorithm.Parameters.Encode());
					builder.Append(o + "pub:\n");
					builder.Append(FormatHexDump(((DsaPublicKeyValue)key).Value, o + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(o + "P:\n");
					builder.Append(FormatHexDump(dsaParameters.P.Value, o + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(o + "Q:\n");
					builder.Append(FormatHexDump(dsaParameters.Q.Value, o + "    ", ":", false, bytesPerLine, lineBreak));
					builder.Append(o + "G:\n");
					builder.Append(FormatHexDump(dsaParameters.G.Value, o + "    ", ":", false, bytesPerLine, lineBreak));
				} catch (Exception exception) {
					builder.Append(o + "Error.");
				}
			} else {
				builder.Append(o + "Data:\n");
				builder.Append(FormatHexDump(key.Value, o + "    ", ":", false, AesBlockSize, "\n"));
			}
			return "" + builder;
		}

		/// <summary>
		/// Converts the key to the .NET RSAParameters or DSAParameters struct, returned boxed so
		/// ParseCertificateRequest can test it with is. The byte arrays are assigned as they stand,
		/// without the AsnInteger conversion used elsewhere. Any other key type throws
		/// MailException 0 "Failed to parse public key."
		/// </summary>
		public static object ToDotNetPublicKeyParameters(PublicKeyInfoAsn e) {
			DsaAlgorithmParamsAsn key;
			RSAParameters rsaParameters;
			DsaParametersAsn dsaParameters;
			DSAParameters dsaKey;

			key = e.PublicKey;
			if ((object)key is RsaPublicKeyValue) {
				try {
					rsaParameters = new RSAParameters();
					rsaParameters.Modulus = ((RsaPublicKeyValue)key).Modulus.Value;
					rsaParameters.Exponent = ((RsaPublicKeyValue)key).Exponent.Value;
					return rsaParameters;
				} catch (Exception exception) {
					throw new MailException(0, "Failed to parse RSA public key.");
				}
			}
			if ((object)key is DsaPublicKeyValue) {
				try {
					dsaParameters = new DsaParametersAsn();
					dsaParameters.Decode(e.Algorithm.Parameters.Encode());
					dsaKey = new DSAParameters();
					dsaKey.Y = ((DsaPublicKeyValue)key).Value;
					dsaKey.P = dsaParameters.P.Value;
					dsaKey.Q = dsaParameters.Q.Value;
					dsaKey.G = dsaParameters.G.Value;
				} catch (Exception exception) {
					throw new MailException(0, "Failed to parse DSA public key.");
				}
				return dsaKey;
			}
			throw new MailException(0, "Failed to parse public key.");
		}

		/// <summary>
		/// Maps a signature algorithm OID to the hash name used by ComputeHash and the verify
		/// calls. Six listed OIDs map to four hash names, and any other OID throws MailException 0
		/// naming it.
		/// </summary>
		public static string MapSignatureHashAlgorithm(string e) {
			if (e.Equals("1.2.840.10040.4.3")) {
				return "SHA1";
			}
			if (e.Equals("2.16.840.1.101.3.4.3.2")) {
				return "SHA256";
			}
			if (e.Equals("1.2.840.113549.1.1.5")) {
				return "SHA1";
			}
			if (e.Equals("1.2.840.113549.1.1.11")) {
				return "SHA256";
			}
			if (e.Equals("1.2.840.113549.1.1.12")) {
				return "SHA384";
			}
			if (e.Equals("1.2.840.113549.1.1.13")) {
				return "SHA512";
			}
			throw new MailException(0, "Unknown signature Hash algorithm: " + e + ".");
		}

		/// <summary>
		/// Encrypts the DER private key o under password e and returns the encoded encrypted-key
		/// info. A random salt of AesBlockSize bytes and 2048 iterations of the "hmacsha1" PRF
		/// derive key and IV in one call, and the output is split in that order. Example: with
		/// keyLength 32, derived bytes 0 to 31 are the key and the next ivLength bytes are the IV.
		/// The salt, count and IV go into the BuildPbes2Parameters result so the derivation can be
		/// repeated.
		/// </summary>
		public static byte[] EncryptPkcs8PrivateKey(string e, byte[] o) {
			byte[] salt;
			string cipherOid;
			int keyLength;
			int ivLength;
			int iterations;
			string prf;
			byte[] key;
			byte[] iv;
			byte[] derived;
			ByteWriter writer;
			EncryptedKeyInfo info;
			string message;

			salt = CertificateSigner.GenerateRandomBytes(AesBlockSize);
			cipherOid = "2.16.840.1.101.3.4.1.42";
			keyLength = 32;
			ivLength = AesBlockSize;
			iterations = 2048;
			prf = "hmacsha1";
			key = new byte[keyLength];
			iv = new byte[ivLength];
			// A failure during derivation becomes MailException 9999 carrying the original
			// message.
			try {
				derived = CertificateSigner.DeriveKey(prf, TextUtil.GetPasswordBytes(e), salt, iterations, key.Length + iv.Length);
			} catch (Exception exception) {
				message = exception.Message;
				throw new MailException(9999, message);
			}
			ArrayHelper.Copy(derived, 0, key, 0, key.Length);
			ArrayHelper.Copy(derived, key.Length, iv, 0, iv.Length);
			info = new EncryptedKeyInfo();
			info.EncryptionAlgorithm.AlgorithmId = "1.2.840.113549.1.5.13";
			info.EncryptionAlgorithm.Parameters = BuildPbes2Parameters(cipherOid, "1.2.840.113549.2.7", salt, iterations, iv);
			info.EncryptedData = EncryptKeyData(o, cipherOid, key, iv);
			writer = new ByteWriter();
			info.WriteTo(writer);
			return writer.ToArray();
		}

		/// <summary>
		/// Re-exports private key text e as PEM: RSA for KeyType 1, DSA for KeyType 2, and an empty
		/// string for every other type. Components missing from the key stay null in the parameter
		/// struct. With an empty password o, the plain PEM is returned. Otherwise the PEM is
		/// unwrapped to DER and passed to EncryptTraditionalKey under the same label.
		/// </summary>
		public static string ExportPrivateKeyPem(string e, string o) {
			CryptoKey key;
			RsaKeyData rsaKey;
			RSAParameters rsaParameters;
			DsaKeyData dsaKey;
			DSAParameters dsaParameters;

			key = new CryptoKey();
			DecodePrivateKeyText(key, e);
			if (key.KeyType == 1) {
				rsaKey = (RsaKeyData)BuildKeyFromBlob(key, "");
				rsaParameters = new RSAParameters();
				rsaParameters.Exponent = rsaKey.Exponent == null ? null : rsaKey.Exponent.ToByteArray();
				rsaParameters.Modulus = rsaKey.Modulus == null ? null : rsaKey.Modulus.ToByteArray();
				rsaParameters.D = rsaKey.D == null ? null : rsaKey.D.ToByteArray();
				rsaParameters.DP = rsaKey.DP == null ? null : rsaKey.DP.ToByteArray();
				rsaParameters.DQ = rsaKey.DQ == null ? null : rsaKey.DQ.ToByteArray();
				rsaParameters.P = rsaKey.P == null ? null : rsaKey.P.ToByteArray();
				rsaParameters.Q = rsaKey.Q == null ? null : rsaKey.Q.ToByteArray();
				rsaParameters.InverseQ = rsaKey.InverseQ == null ? null : rsaKey.InverseQ.ToByteArray();
				if (TextUtil.IsNullOrEmpty(o)) {
					return RsaToPem(rsaParameters);
				}
				return TextUtil.BytesToString(EncryptTraditionalKey(TextUtil.FromPem(TextUtil.ToBytes(RsaToPem(rsaParameters)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", o));
			}
			if (key.KeyType == 2) {
				dsaKey = (DsaKeyData)BuildKeyFromBlob(key, "");
				dsaParameters = new DSAParameters();
				dsaParameters.P = dsaKey.P == null ? null : dsaKey.P.ToByteArray();
				dsaParameters.Q = dsaKey.Q == null ? null : dsaKey.Q.ToByteArray();
				dsaParameters.G = dsaKey.G == null ? null : dsaKey.G.ToByteArray();
				dsaParameters.X = dsaKey.X == null ? null : dsaKey.X.ToByteArray();
				dsaParameters.Y = dsaKey.Y == null ? null : dsaKey.Y.ToByteArray();
				if (TextUtil.IsNullOrEmpty(o)) {
					return DsaToPem(dsaParameters);
				}
				return TextUtil.BytesToString(EncryptTraditionalKey(TextUtil.FromPem(TextUtil.ToBytes(DsaToPem(dsaParameters)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", o));
			}
			return "";
		}

		/// <summary>
		/// Takes the PEM block labelled PRIVATE KEY from e. Without a password it is rewrapped
		/// under the same label; otherwise it is encrypted by EncryptPkcs8PrivateKey and wrapped as
		/// ENCRYPTED PRIVATE KEY.
		/// </summary>
		public static string ExportEncryptedPkcs8Pem(string e, string o) {
			byte[] keyData;

			keyData = TextUtil.FromPem(TextUtil.ToBytes(e), "PRIVATE KEY");
			if (TextUtil.IsNullOrEmpty(o)) {
				return TextUtil.BytesToString(TextUtil.ToPem(keyData, "PRIVATE KEY"));
			}
			return TextUtil.BytesToString(TextUtil.ToPem(EncryptPkcs8PrivateKey(o, keyData), "ENCRYPTED PRIVATE KEY"));
		}

		/// <summary>
		/// Builds the public key info by normalizing the RSA or DSA parameters, exporting the key
		/// as public PEM and decoding its DER. The normalization passes fields of e by ref, so the
		/// caller's key object holds the normalized values afterwards.
		/// </summary>
		public static PublicKeyInfoAsn GetPublicKeyFromKeyBlob(CryptoKey e) {
			PublicKeyInfoAsn info;
			byte[] keyData;

			info = new PublicKeyInfoAsn();
			if (e.HasRsaKey()) {
				SecureRandomSource.NormalizeRsa(ref e.RsaParameters);
			}
			if (e.HasDsaKey()) {
				SecureRandomSource.NormalizeDsa(ref e.DsaParameters);
			}
			keyData = TextUtil.FromPem(TextUtil.ToBytes(ExportPublicPkcs8(e)), "PUBLIC KEY");
			info.Decode(keyData);
			return info;
		}

		/// <summary>
		/// Encodes the key info as PUBLIC KEY PEM and loads it into e through ParsePemKey, the
		/// reverse direction of GetPublicKeyFromKeyBlob.
		/// </summary>
		public static void SetPublicKeyPem(CryptoKey e, PublicKeyInfoAsn o) {
			string pem;

			pem = TextUtil.ToText(TextUtil.ToPem(o.Encode(), "PUBLIC KEY"));
			ParsePemKey(e, pem);
		}

		/// <summary>
		/// Decodes e with DecodePrivateKeyText into a fresh CryptoKey, then builds the key object
		/// through BuildKeyFromBlob with an empty second argument.
		/// </summary>
		public static AsymmetricKey ParsePrivateKeyPem(string e) {
			CryptoKey key;

			key = new CryptoKey();
			DecodePrivateKeyText(key, e);
			return BuildKeyFromBlob(key, "");
		}

		/// <summary>
		/// Same steps as ParsePrivateKeyPem, except that e is decoded with DecodePublicKeyText.
		/// </summary>
		public static AsymmetricKey ParsePrivateKeyBase64(string e) {
			CryptoKey key;

			key = new CryptoKey();
			DecodePublicKeyText(key, e);
			return BuildKeyFromBlob(key, "");
		}

		/// <summary>
		/// Same steps as ParsePrivateKeyPem.
		/// </summary>
		public static AsymmetricKey ParsePrivateKeyPemText(string e) {
			CryptoKey key;

			key = new CryptoKey();
			DecodePrivateKeyText(key, e);
			return BuildKeyFromBlob(key, "");
		}

		/// <summary>
		/// Same steps as ParsePrivateKeyBase64.
		/// </summary>
		public static AsymmetricKey ParsePrivateKeyDer(string e) {
			CryptoKey key;

			key = new CryptoKey();
			DecodePublicKeyText(key, e);
			return BuildKeyFromBlob(key, "");
		}

		/// <summary>
		/// Creates the key object for e.KeyType: 1 gives RSA, 2 gives DSA, 3 gives EcCurveHelper
		/// and 4 gives EdKeyData, and any other type returns null. o is passed to each key's
		/// Initialize or constructor. RSA and DSA copy only components that are non-null and
		/// non-empty, so a public-only key leaves its private fields unset.
		/// </summary>
		public static AsymmetricKey BuildKeyFromBlob(CryptoKey e, string o) {
			AsymmetricKey result;
			RsaKeyData rsaKey;
			EcCurveHelper ecKey;
			string comment;
			DsaKeyData dsaKey;

			result = null;
			if (e.KeyType == 1) {
				rsaKey = new RsaKeyData();
				if (e.RsaParameters.Modulus != null && e.RsaParameters.Modulus.Length != 0) {
					rsaKey.Modulus = new AsnInteger(1, e.RsaParameters.Modulus);
				}
				if (e.RsaParameters.Exponent != null && e.RsaParameters.Exponent.Length != 0) {
					rsaKey.Exponent = new AsnInteger(1, e.RsaParameters.Exponent);
				}
				if (e.RsaParameters.D != null && e.RsaParameters.D.Length != 0) {
					rsaKey.D = new AsnInteger(1, e.RsaParameters.D);
				}
				if (e.RsaParameters.P != null && e.RsaParameters.P.Length != 0) {
					rsaKey.P = new AsnInteger(1, e.RsaParameters.P);
				}
				if (e.RsaParameters.Q != null && e.RsaParameters.Q.Length != 0) {
					rsaKey.Q = new AsnInteger(1, e.RsaParameters.Q);
				}
				if (e.RsaParameters.DP != null && e.RsaParameters.DP.Length != 0) {
					rsaKey.DP = new AsnInteger(1, e.RsaParameters.DP);
				}
				if (e.RsaParameters.DQ != null && e.RsaParameters.DQ.Length != 0) {
					rsaKey.DQ = new AsnInteger(1, e.RsaParameters.DQ);
				}
				if (e.RsaParameters.InverseQ != null && e.RsaParameters.InverseQ.Length != 0) {
					rsaKey.InverseQ = new AsnInteger(1, e.RsaParameters.InverseQ);
				}
				rsaKey.Initialize(o);
				result = rsaKey;
			} else if (e.KeyType == 3) {
				ecKey = new EcCurveHelper();
				ecKey.CurveName = e.EcKey.CurveName;
				// When only the private part is present, the public part is computed first and
				// stored back in e.EcKey. The returned key then has both halves, and the caller's
				// CryptoKey changes too.
				if (e.EcKey.HasPrivateKey() && !e.EcKey.HasPublicKey()) {
					e.EcKey.ComputePublicKey();
				}
				if (e.EcKey.HasPublicKey()) {
					ecKey.PublicX = new AsnInteger(1, e.EcKey.X);
					ecKey.PublicY = new AsnInteger(1, e.EcKey.Y);
				}
				if (e.EcKey.HasPrivateKey()) {
					ecKey.PrivateD = new AsnInteger(1, e.EcKey.D);
				}
				ecKey.Initialize(o);
				result = ecKey;
			} else if (e.KeyType == 4) {
				// The comment property is optional, and a missing one becomes an empty string.
				comment = (string)PlatformHelper.DictionaryGet(e.Properties, "comment");
				if (e.EdKey.HasPrivateKey() && !e.EdKey.HasPublicKey()) {
					e.EdKey.ComputePublicKey();
				}
				result = new EdKeyData(e.EdKey.CurveName, e.EdKey.PublicKey, e.EdKey.PrivateKey, comment == null ? "" : comment, o);
			} else if (e.KeyType == 2) {
				dsaKey = new DsaKeyData();
				if (e.DsaParameters.P != null && e.DsaParameters.P.Length != 0) {
					dsaKey.P = new AsnInteger(1, e.DsaParameters.P);
				}
				if (e.DsaParameters.Q != null && e.DsaParameters.Q.Length != 0) {
					dsaKey.Q = new AsnInteger(1, e.DsaParameters.Q);
				}
				if (e.DsaParameters.G != null && e.DsaParameters.G.Length != 0) {
					dsaKey.G = new AsnInteger(1, e.DsaParameters.G);
				}
				if (e.DsaParameters.Y != null && e.DsaParameters.Y.Length != 0) {
					dsaKey.Y = new AsnInteger(1, e.DsaParameters.Y);
				}
				if (e.DsaParameters.X != null && e.DsaParameters.X.Length != 0) {
					dsaKey.X = new AsnInteger(1, e.DsaParameters.X);
				}
				dsaKey.Initialize(o);
				result = dsaKey;
			}
			return result;
		}
	}
}
