/*
 * Talks to a KMIP key-management server over HTTP. It can register certificates and keys, generate
 * keys and certificates, list and remove server objects, and run sign, verify, encrypt and decrypt
 * with keys held on the server. Every public operation follows the same order: ConfigureConnection
 * validates the connection settings and builds the encoder, BeginRequest opens a batch with
 * password credentials, client calls queue operations, and SendRequest encodes and posts the
 * batch. Replies come back through the transport's OnGetResponse event into HandleGetResponse, and
 * the Handle*Completed methods store results in shared fields such as uniqueIdentifiers,
 * resultData, objectState and lastError. Operations read those fields right after SendRequest, so
 * they rely on the handlers having run during that call. Named settings are also exposed as
 * strings through CT and E, and the nested Wb class builds instances.
 */
using System;

namespace sbx200x
{
	/// <summary>
	/// Component whose state lives in protected fields reached through short-named getter and
	/// setter pairs. The client and transport it owns are wired to its handlers in the constructor
	/// and released in NR.
	/// </summary>
	[kr("KMIPClient", 4866, "")]
	public class rHB : dk
	{
		/// <summary>
		/// Assigned only when the constructor's owner argument is an rHj; otherwise it stays null.
		/// </summary>
		protected rHj ownerComponent;
		/// <summary>
		/// Shared by every operation, and each operation starts a fresh batch on it through
		/// BeginRequest. The handlers below are subscribed to its completion events.
		/// </summary>
		protected SBKMIPClient.TElKMIPClient client;
		/// <summary>
		/// Posts encoded request batches; its OnGetResponse event is the only place in this class
		/// where replies enter.
		/// </summary>
		protected SBKMIPTransports.TElKMIPHTTPTransport transport;
		/// <summary>
		/// Rebuilt by every ConfigureConnection call from encoderType and null before the first
		/// call, so SendRequest and HandleGetResponse depend on ConfigureConnection having run
		/// earlier in the operation.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;
		protected string host;
		protected int port;
		protected string userName;
		protected string password;
		/// <summary>
		/// Chooses the wire encoding in ConfigureConnection: 1 selects XML, 2 selects JSON, and any
		/// other value selects TTLV. The setter g accepts only 0 to 2.
		/// </summary>
		protected int encoderType;
		/// <summary>
		/// Each file name pairs with the stream of the same role below. The checks reject a pair
		/// where both are given or neither is.
		/// </summary>
		protected string inputFile;
		protected string dataFile;
		protected string outputFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream dataStream;
		protected System.IO.Stream outputStream;
		/// <summary>
		/// Replaced only through qV, which releases the previous instance. AddPinned and
		/// GenerateCertFromPinned read it and fail through kB.g when it is null.
		/// </summary>
		protected Bv pinnedCertificate;
		/// <summary>
		/// Replaced only through qq. GenerateCertFromRequest requires it to be set.
		/// </summary>
		protected Bs pinnedRequest;
		/// <summary>
		/// Cleared at the start of each SendRequest. It is set by a non-200 HTTP status, by an
		/// exception while sending, or by any handler whose ResultStatus is not 0. Every operation
		/// checks it after sending.
		/// </summary>
		protected string lastError;
		/// <summary>
		/// Reassigned by the register, create, create-key-pair, certify and locate handlers. Slot 0
		/// holds a new object's id; after a key pair is created, slot 0 holds the private key id
		/// and slot 1 the public key id.
		/// </summary>
		protected string[] uniqueIdentifiers;
		/// <summary>
		/// Output of Sign, Encrypt and Decrypt. Each of these operations resets it to empty first.
		/// The encrypt and decrypt handlers then append every chunk's data, while the sign handler
		/// replaces it.
		/// </summary>
		protected byte[] resultData;
		/// <summary>
		/// Taken from each chunk's reply and passed into the next chunk's Sign, Encrypt or Decrypt
		/// call. It is reset to empty before the first chunk.
		/// </summary>
		protected byte[] correlationValue;
		/// <summary>
		/// Set to 1 by the constructor and by Verify before sending. The verify handler overwrites
		/// it with 0, 2 or 4, so a value of 1 after Verify means no verify reply was handled.
		/// </summary>
		protected int signatureValidationResult;
		/// <summary>
		/// Appended to by HandleGetAttributesCompleted only while collectingObjects is true.
		/// GetList clears it before it starts.
		/// </summary>
		protected rHy objects;
		/// <summary>
		/// Reset by every successful GetAttributes reply, then filled from the State attribute if
		/// the reply carries one. Remove reads it to decide whether a deactivation date is needed.
		/// </summary>
		protected int objectState;
		/// <summary>
		/// Tells Remove whether to modify an existing deactivation date or add a new one.
		/// </summary>
		protected bool hasDeactivationDate;
		/// <summary>
		/// True only inside GetList's attributes batch, so attribute replies from Remove never add
		/// entries to objects.
		/// </summary>
		protected bool collectingObjects;
		protected int majorProtocolVersion;
		protected int minorProtocolVersion;
		/// <summary>
		/// Passed unchanged, together with offsetItems, to every Locate call. Both default to 0.
		/// </summary>
		protected int maximumItems;
		protected int offsetItems;
		protected string hashAlgorithm;
		protected byte[] ivCounterNonce;
		protected string blockCipherMode;
		protected string paddingMethod;
		protected int tagLength;
		/// <summary>
		/// Becomes true the first time qm runs and is never reset. From then on Encrypt and Decrypt
		/// send the last value set in randomIV; before that, no RandomIV is sent.
		/// </summary>
		protected bool randomIVAssigned;
		protected bool randomIV;
		protected string curve;
		/// <summary>
		/// When greater than 0, Sign, Encrypt and Decrypt split the input into chunks of this many
		/// bytes, each sent as its own request. At 0 the whole input goes in one request.
		/// </summary>
		protected int blockSize;
		protected string tempPath;
		/// <summary>
		/// These settings objects are created in the constructor, applied to the transport's HTTP
		/// client by yL.F in every ConfigureConnection, and released in NR.
		/// </summary>
		protected ud tlsSettings;
		protected ua socketSettings;
		protected dg proxySettings;
		protected zN externalCrypto;

		/// <summary>
		/// Attribute name built from the bytes of SB_OBJPROP_ID. It carries objectName on every
		/// create, register and certify template, and the attributes handler matches on it to read
		/// the name back.
		/// </summary>
		private static string ObjectIdName
		{
			get { return SBUtils.__Global.StringOfBytes((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID); }
		}

		/// <summary>
		/// Boxes the reference so kB.s can take it by ref as an object, then casts the result back
		/// into the caller's variable. A value of another type left by kB.s would make the cast
		/// throw.
		/// </summary>
		private static void ReleaseObject<T>(ref T value) where T : class
		{
			object boxed = value;
			kB.s(ref boxed);
			value = (T)boxed;
		}

		/// <summary>
		/// When kB.u(fileName) holds, the whole stream is read. Otherwise the file is opened
		/// through dj.u, read in full, and released in finally even if the read throws.
		/// </summary>
		private static byte[] ReadAllData(string fileName, System.IO.Stream stream)
		{
			if (kB.u(fileName))
				return SBStreams.__Global.StreamReadAll(stream);
			System.IO.Stream fileStream = dj.u(fileName);
			try
			{
				return SBStreams.__Global.StreamReadAll(fileStream);
			}
			finally
			{
				ReleaseObject(ref fileStream);
			}
		}

		/// <summary>
		/// The checks run in order: a missing source is reported first, then a conflicting pair,
		/// and the existence test runs only for a file name that passed the first two.
		/// </summary>
		private void CheckInputSource()
		{
			if (kB.u(inputFile) && inputStream == null)
				kB.g(0x100002, "Neither input filename nor an input stream have been provided");
			if (!kB.u(inputFile) && inputStream != null)
				kB.g(0x100002, "Either input filename or input stream should be specified, but not both");
			if (!kB.u(inputFile) && !System.IO.File.Exists(inputFile))
				kB.g(0x1400002, "The input file does not exist");
		}

		/// <summary>
		/// Same either-or rule as the input check. There is no existence test, because
		/// WriteResultData opens the target through dj.t.
		/// </summary>
		private void CheckOutputTarget()
		{
			if (kB.u(outputFile) && outputStream == null)
				kB.g(0x100002, "Neither output filename nor output stream have been provided");
			if (!kB.u(outputFile) && outputStream != null)
				kB.g(0x100002, "Either output filename or output stream should be specified, but not both");
		}

		/// <summary>
		/// A null array counts as length 0, so null plus null gives an empty array rather than
		/// null. For example, a 3-byte and a 2-byte array give 5 bytes, with the second copied
		/// starting at index 3.
		/// </summary>
		private static byte[] AppendBytes(byte[] first, byte[] second)
		{
			int firstLength = first != null ? first.Length : 0;
			int secondLength = second != null ? second.Length : 0;
			byte[] combined = new byte[firstLength + secondLength];
			if (firstLength > 0)
				System.Array.Copy(first, 0, combined, 0, firstLength);
			if (secondLength > 0)
				System.Array.Copy(second, 0, combined, firstLength, secondLength);
			return combined;
		}

		/// <summary>
		/// Runs once, after every chunk has succeeded, so partial output is never written. It
		/// targets outputFile unless kB.u(outputFile) holds, and outputStream otherwise.
		/// </summary>
		private void WriteResultData()
		{
			if (!kB.u(outputFile))
			{
				System.IO.Stream fileStream = dj.t(outputFile);
				try
				{
					SBStreams.__Global.StreamWrite(fileStream, resultData);
				}
				finally
				{
					ReleaseObject(ref fileStream);
				}
			}
			else
				SBStreams.__Global.StreamWrite(outputStream, resultData);
		}

		/// <summary>
		/// Runs one Locate batch and copies its ids into the shared list. The copy is needed
		/// because the next locate handler reassigns uniqueIdentifiers. A failed batch goes to kB.g
		/// before any ids are added.
		/// </summary>
		private void CollectLocated(int objectKind, SBStringList.TElStringList identifiers)
		{
			LocateObjects(objectKind);
			if (kB.u(lastError))
			{
				int count = uniqueIdentifiers != null ? uniqueIdentifiers.Length : 0;
				for (int index = 0; index < count; index++)
				{
					identifiers.Add(uniqueIdentifiers[index]);
				}
			}
			else
				kB.g(0x1400001, lastError);
		}

		/// <summary>
		/// Called at the start of each operation, and again before later batches in multi-step
		/// operations. It revalidates the settings every time and replaces the encoder.
		/// </summary>
		protected void ConfigureConnection()
		{
			// The port must be at least 1, and userName is checked but password is not.
			if (kB.u(host)) kB.g(0x100002, "No host name or address provided");
			if (port <= 0)
			{
				kB.g(0x100002, "Invalid port");
			}
			if (kB.u(userName)) kB.g(0x100002, "The user name is empty");
			transport.Host = host;
			transport.Port = port;
			// Reapplies the socket, TLS and proxy settings on each call, so changes made between
			// operations take effect on the next one.
			yL.F(transport.HTTPClient, socketSettings, tlsSettings, proxySettings);
			// The previous encoder is released before a new one is built, so encoderType changes
			// apply from the next operation.
			if (encoder != null) ReleaseObject(ref encoder);
			switch (encoderType)
			{
				case 1:
					encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
					break;
				case 2:
					encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
					break;
				default:
					encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
					break;
			}
		}

		/// <summary>
		/// Starts a new batch for the configured protocol version and attaches a password
		/// credential built from userName and password. The credential is released in finally once
		/// it has been added to the client.
		/// </summary>
		protected void BeginRequest()
		{
			client.InitRequest(majorProtocolVersion, minorProtocolVersion, false, false, 2, false);
			var credential = new SBKMIPCommon.TElKMIPPasswordCredential(userName, password);
			try
			{
				client.AddAuthentication(credential);
			}
			finally
			{
				ReleaseObject(ref credential);
			}
		}

		/// <summary>
		/// Posts everything queued since the last BeginRequest as one message. Errors never leave
		/// this method as exceptions; they end up in lastError.
		/// </summary>
		protected void SendRequest()
		{
			// Cleared first so an error left by an earlier batch is not read as a failure of this
			// one.
			lastError = "";
			var node = new SBKMIPEncodingCommon.TElKMIPNode();
			var requestStream = new System.IO.MemoryStream();
			try
			{
				try
				{
					SBKMIPMessage.TElKMIPRequestMessage request = new SBKMIPMessage.TElKMIPRequestMessage();
					try
					{
						// Moves the queued operations into the request object, which is then
						// converted to a node that the current encoder serialises into
						// requestStream.
						client.CompleteRequest(ref request);
						request.SaveToNode(node);
					}
					finally
					{
						ReleaseObject(ref request);
					}
					encoder.Encode(node, requestStream);
					// Replies come back through the transport's OnGetResponse event into
					// HandleGetResponse. A status other than 200 overwrites lastError with the
					// code and the text of requestStream.
					int statusCode = transport.PerformRequest(requestStream);
					if (statusCode != 200)
					{
						lastError = "Invalid request message (StatusCode: " + kB.ek(statusCode) + "): " +
							SBUtils.__Global.StringOfBytes(SBStreams.__Global.StreamReadAll(requestStream));
					}
				}
				catch (System.Exception ex)
				{
					// Any exception raised while building, encoding or sending becomes lastError
					// instead of propagating, so callers test lastError rather than catch.
					lastError = ex.Message;
				}
			}
			finally
			{
				ReleaseObject(ref node);
				ReleaseObject(ref requestStream);
			}
		}

		/// <summary>
		/// Prefers the server's result message. When kB.u holds for that message, it falls back to
		/// the numeric result reason passed through kB.ek.
		/// </summary>
		protected string GetErrorText(SBKMIPOperations.TElKMIPResponseBatchItem item)
		{
			string text = item.ResultMessage;
			if (kB.u(text)) text = kB.ek(item.ResultReason);
			return text;
		}

		/// <summary>
		/// Queues one Locate with an object-type filter chosen from objectKind, then sends it. The
		/// filter list is released whether or not sending fails.
		/// </summary>
		protected void LocateObjects(int objectKind)
		{
			BeginRequest();
			var attributes = new SBKMIPAttributes.TElKMIPAttributesList();
			try
			{
				// Kind flags 1, 2, 4 and 8 map to object types 1, 2, 3 and 4. For example,
				// objectKind 4 filters on type 3, and 0 or any unlisted value locates without a
				// filter.
				switch (objectKind)
				{
					case 1:
						attributes.AddObjectType(1);
						client.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
						break;
					case 2:
						attributes.AddObjectType(2);
						client.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
						break;
					case 4:
						attributes.AddObjectType(3);
						client.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
						break;
					case 8:
						attributes.AddObjectType(4);
						client.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
						break;
					default:
						client.Locate(null, maximumItems, offsetItems, 1, 0, null);
						break;
				}
				SendRequest();
			}
			finally
			{
				ReleaseObject(ref attributes);
			}
		}

		/// <summary>
		/// Registers up to three linked objects, in this order: the private key if
		/// includePrivateKey is set and the key material holds a secret, then the public key if it
		/// has one, then the certificate. It returns the certificate's id. When a later step fails,
		/// the ids registered earlier are removed through qp before kB.g reports the error.
		/// </summary>
		protected string RegisterCertificate(SBX509.TElX509Certificate certificate, bool includePrivateKey, string objectName)
		{
			byte[] certificateData = null;
			ConfigureConnection();
			string privateKeyId = "";
			string publicKeyId = "";
			SBKMIPCommon.TElKMIPObject kmipObject;
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			var keyMaterial = certificate.KeyMaterial;
			if (includePrivateKey && keyMaterial.SecretKey)
			{
				kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
				try
				{
					var privateKey = kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject;
					privateKey.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
					privateKey.KeyBlock.CryptographicLength = keyMaterial.Bits;
					// DSA and DH material goes as transparent values with format types 8 and 12.
					// Every other algorithm sends the saved secret as a plaintext value with
					// format type 1.
					if (keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
					{
						var dsaKey = keyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
						privateKey.KeyBlock.KeyFormatType = 8;
						privateKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPrivateKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.X);
					}
					else if (keyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
					{
						var dhKey = keyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial;
						privateKey.KeyBlock.KeyFormatType = 12;
						privateKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDHPrivateKeyValue(dhKey.P, dhKey.G, dhKey.X);
					}
					else
					{
						privateKey.KeyBlock.KeyFormatType = 1;
						privateKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyMaterial.SaveSecret());
					}
					// EC keys add the certificate's curve as a domain parameter on the plaintext
					// key value built in the branch above.
					if (keyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
						(privateKey.KeyBlock.KeyValue as SBKMIPCommon.TElKMIPPlaintextKeyValue).Attributes.AddCryptographicDomainParameters(0,
							SBKMIPCommon.__Global.KMIPEllipticCurve((keyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve));
					// The batch is opened only after the key object is built, so a failure while
					// building leaves no half-filled request behind.
					BeginRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						template.AddCommonAttribute(ObjectIdName, objectName);
						client.RegisterObject(4, kmipObject, template, null);
						SendRequest();
					}
					finally
					{
						ReleaseObject(ref template);
					}
				}
				finally
				{
					ReleaseObject(ref kmipObject);
				}

				// The private key id comes from slot 0, filled by HandleRegisterCompleted during
				// SendRequest.
				if (kB.u(lastError))
					privateKeyId = uniqueIdentifiers[0];
				else
					kB.g(0x1400001, lastError);
			}
			// The public key is registered even when includePrivateKey is false, as long as the
			// key material has a public part.
			if (keyMaterial.PublicKey)
			{
				kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
				try
				{
					var publicKey = kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject;
					publicKey.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
					publicKey.KeyBlock.CryptographicLength = keyMaterial.Bits;
					// Uses the same format choice as the private key, but with the public parts: 9
					// for DSA, 13 for DH, 1 otherwise.
					if (keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
					{
						var dsaKey = keyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
						publicKey.KeyBlock.KeyFormatType = 9;
						publicKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPublicKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.Y);
					}
					else if (keyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
					{
						var dhKey = keyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial;
						publicKey.KeyBlock.KeyFormatType = 13;
						publicKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDHPublicKeyValue(dhKey.P, dhKey.G, dhKey.Y);
					}
					else
					{
						publicKey.KeyBlock.KeyFormatType = 1;
						publicKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyMaterial.SavePublic());
					}
					if (keyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
						(publicKey.KeyBlock.KeyValue as SBKMIPCommon.TElKMIPPlaintextKeyValue).Attributes.AddCryptographicDomainParameters(0,
							SBKMIPCommon.__Global.KMIPEllipticCurve((keyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve));
					BeginRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						template.AddCommonAttribute(ObjectIdName, objectName);
						// Links the public key to the private key registered just before, when one
						// was registered.
						if (!kB.u(privateKeyId))
							template.AddLink(259, privateKeyId, 0);
						client.RegisterObject(3, kmipObject, template, null);
						SendRequest();
					}
					finally
					{
						ReleaseObject(ref template);
					}
				}
				finally
				{
					ReleaseObject(ref kmipObject);
				}

				if (kB.u(lastError))
					publicKeyId = uniqueIdentifiers[0];
				else
				{
					// The private key registered earlier is removed before the public key failure
					// is reported.
					if (!kB.u(privateKeyId))
						qp(privateKeyId);
					kB.g(0x1400001, lastError);
				}
			}
			// One batch holds both the optional link added to the private key and the certificate
			// registration.
			BeginRequest();

			int certificateLength = 0;
			// The buffer and length pass through two rounds of SaveToBuffer followed by kB.w. The
			// first round starts from a null buffer and a length of 0.
			certificate.SaveToBuffer(ref certificateData, ref certificateLength);
			certificateData = kB.w(certificateData, certificateLength);
			certificate.SaveToBuffer(ref certificateData, ref certificateLength);
			certificateData = kB.w(certificateData, certificateLength);

			kmipObject = new SBKMIPCommon.TElKMIPCertificateObject(1, certificateData);
			string certificateId = null;
			try
			{
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					// Unlike the key objects, which get mask 911, the certificate's usage mask is
					// derived from the certificate itself.
					template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(certificate));
					template.AddCommonAttribute(ObjectIdName, objectName);
					if (!kB.u(publicKeyId))
					{
						template.AddLink(258, publicKeyId, 0);
						if (!kB.u(privateKeyId))
							client.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, null);
					}
					client.RegisterObject(1, kmipObject, template, null);
					SendRequest();
				}
				finally
				{
					ReleaseObject(ref template);
				}

				// Slot 0 is read after a batch that may hold two items. The register handler is
				// the one that fills it.
				if (kB.u(lastError))
					certificateId = uniqueIdentifiers[0];
				else
				{
					if (!kB.u(privateKeyId))
						qp(privateKeyId);
					if (!kB.u(publicKeyId))
						qp(publicKeyId);
					kB.g(0x1400001, lastError);
				}
			}
			finally
			{
				ReleaseObject(ref kmipObject);
			}
			return certificateId;
		}

		/// <summary>
		/// Certifies a public key on the server and returns the new certificate's id. When keyId is
		/// empty, it first creates a key pair and certifies that pair's public key; otherwise keyId
		/// itself is certified. Two batches are sent, each after its own ConfigureConnection and
		/// BeginRequest.
		/// </summary>
		protected string CertifyKey(string keyId, string keyAlgorithm, string hashAlgorithmName, int keyLength, byte[] subject, string objectName, int usageMask)
		{
			string privateKeyId = null;
			string publicKeyId = null;
			// The algorithm must map through rHd.V. The -1 result is the only one rejected.
			if (rHd.V(keyAlgorithm) == -1)
				kB.g(0x1400003, "Unsupported key algorithm");
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			// With no keyId, a key pair is generated using the same template rules as GenerateKey.
			if (kB.u(keyId))
			{
				ConfigureConnection();
				BeginRequest();
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					template.AddCryptographicUsageMask(911);
					template.AddCommonAttribute(ObjectIdName, objectName);
					if (!(rHd.V(keyAlgorithm) == -1))
						template.AddCryptographicAlgorithm(rHd.V(keyAlgorithm));
					else
						template.AddCryptographicAlgorithm(rHd.P(keyAlgorithm));

					// An unset or unknown curve gives -1 and adds no domain parameter. keyLength
					// is added only when it is positive.
					int curveId = rHd.c(curve);
					if (curveId != -1)
						template.AddCryptographicDomainParameters(0, curveId);

					if (keyLength > 0)
						template.AddCryptographicLength(keyLength);
					client.CreateKeyPair(template, null, null, null);
					SendRequest();
				}
				finally
				{
					ReleaseObject(ref template);
				}

				if (kB.u(lastError))
				{
					// The create-key-pair handler puts the private id in slot 0 and the public id
					// in slot 1.
					privateKeyId = uniqueIdentifiers[0];
					publicKeyId = uniqueIdentifiers[1];
				}
				else
					kB.g(0x1400001, lastError);
			}
			else
				publicKeyId = keyId;

			ConfigureConnection();
			BeginRequest();
			template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			try
			{
				// The usage mask comes from the caller. GenerateCert passes the default
				// certificate usage, and GenerateCertFromPinned passes the pinned certificate's
				// usage.
				template.AddCryptographicUsageMask(usageMask);
				template.AddCryptographicAlgorithm(rHd.V(keyAlgorithm));

				// Cryptographic parameters are added only when the hash name maps to a value other
				// than -1. Otherwise the server's default hashing applies.
				if (rHd.l(hashAlgorithmName) != -1)
				{
					var parameters = new SBKMIPAttributes.TElKMIPCryptographicParametersAttribute();
					try
					{
						parameters.HashingAlgorithm = rHd.l(hashAlgorithmName);
						template.Add(parameters);
					}
					finally
					{
						ReleaseObject(ref parameters);
					}
				}

				if (keyLength > 0)
					template.AddCryptographicLength(keyLength);
				// The subject is passed as encoded distinguished-name bytes with an empty list of
				// further values.
				template.AddX509CertificateSubject(subject, new byte[0][]);
				client.Certify(publicKeyId, template, null);
				SendRequest();
			}
			finally
			{
				ReleaseObject(ref template);
			}

			string certificateId = null;
			if (kB.u(lastError))
				certificateId = uniqueIdentifiers[0];
			else
			{
				// The error text is saved first, because each qp call runs SendRequest, which
				// clears lastError.
				string errorText = lastError;
				// Only a key pair created by this call is removed after a failure. A caller's key
				// is never touched.
				if (kB.u(keyId))
				{
					qp(privateKeyId);
					qp(publicKeyId);
				}
				kB.g(0x1400001, errorText);
			}
			return certificateId;
		}

		/// <summary>
		/// The stream is rewound before decoding because the transport hands it over positioned at
		/// its end or at an unknown point.
		/// </summary>
		protected void HandleGetResponse(object sender, System.IO.Stream responseStream)
		{
			SBStreams.__Global.SetStreamPosition(responseStream, 0L);
			var response = new SBKMIPMessage.TElKMIPResponseMessage();
			var node = new SBKMIPEncodingCommon.TElKMIPNode();
			try
			{
				encoder.Decode(responseStream, node);
				// The node is loaded into a response message and passed to client.ProcessResponse.
				// Both temporary objects are released even if decoding throws.
				response.LoadFromNode(node, true);
				client.ProcessResponse(response);
			}
			finally
			{
				ReleaseObject(ref response);
				ReleaseObject(ref node);
			}
		}

		protected void HandleMessageFailed(object sender, SBKMIPOperations.TElKMIPMessageFailedResponse response)
		{
			// A whole-message failure sets lastError without touching uniqueIdentifiers, so
			// callers stop at the lastError check before reading any id.
			lastError = GetErrorText(response);
		}

		protected void HandleCreateCompleted(object sender, SBKMIPOperations.TElKMIPCreateResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// Slot 0 of the array returned by kB.j for one entry receives the new object's id.
				// A non-zero status leaves the previous array in place and sets lastError.
				uniqueIdentifiers = kB.j(uniqueIdentifiers, 1);
				uniqueIdentifiers[0] = response.UniqueIdentifier;
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleCreateKeyPairCompleted(object sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// The private key id goes first and the public key id second. GenerateKey returns
				// slot 0, so for a pair it returns the private key id.
				uniqueIdentifiers = kB.j(uniqueIdentifiers, 2);
				uniqueIdentifiers[0] = response.PrivateKeyUniqueIdentifier;
				uniqueIdentifiers[1] = response.PublicKeyUniqueIdentifier;
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleCertifyCompleted(object sender, SBKMIPOperations.TElKMIPCertifyResponse response)
		{
			if (response.ResultStatus == 0)
			{
				uniqueIdentifiers = kB.j(uniqueIdentifiers, 1);
				uniqueIdentifiers[0] = response.UniqueIdentifier;
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleRegisterCompleted(object sender, SBKMIPOperations.TElKMIPRegisterResponse response)
		{
			if (response.ResultStatus == 0)
			{
				uniqueIdentifiers = kB.j(uniqueIdentifiers, 1);
				uniqueIdentifiers[0] = response.UniqueIdentifier;
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleLocateCompleted(object sender, SBKMIPOperations.TElKMIPLocateResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// The array is sized by the reply's count and filled in order. A count of 0 still
				// reassigns uniqueIdentifiers, so ids from an earlier locate do not carry over.
				int count = response.UniqueIdentifiersCount;
				uniqueIdentifiers = kB.j(uniqueIdentifiers, count);
				for (int index = 0; index < count; index++)
				{
					uniqueIdentifiers[index] = response[index];
				}
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleGetObjectCompleted(object sender, SBKMIPOperations.TElKMIPGetResponse response)
		{
		}

		/// <summary>
		/// Reads each attribute by type. Missing attributes keep their defaults: -1 for the object
		/// type and algorithms, 0 for the length, null for the name.
		/// </summary>
		protected void HandleGetAttributesCompleted(object sender, SBKMIPOperations.TElKMIPGetAttributesResponse response)
		{
			string objectName = null;
			if (response.ResultStatus == 0)
			{
				// Reset before the loop, so a reply without a State or Deactivation Date attribute
				// reports 0 and false rather than values from an earlier object.
				objectState = 0;
				hasDeactivationDate = false;
				int objectType = -1;
				int algorithm = -1;
				int signatureAlgorithm = -1;
				int length = 0;
				int count = response.Attributes.Count;
				for (int index = 0; index < count; index++)
				{
					object attribute = response.Attributes[index];
					if (attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
					{
						objectType = (attribute as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value;
					}
					else if (attribute is SBKMIPAttributes.TElKMIPCommonAttribute &&
						SBStrUtils.__Global.StringEquals((attribute as SBKMIPAttributes.TElKMIPCommonAttribute).Name, ObjectIdName))
					{
						objectName = (attribute as SBKMIPAttributes.TElKMIPCommonAttribute).Value;
					}
					else if (attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
					{
						algorithm = (attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
					}
					else if (attribute is SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute)
					{
						signatureAlgorithm = (attribute as SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute).Value;
					}
					else if (attribute is SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)
					{
						length = (attribute as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
					}
					else if (attribute is SBKMIPAttributes.TElKMIPStateAttribute)
					{
						objectState = (attribute as SBKMIPAttributes.TElKMIPStateAttribute).Value;
					}
					else if (attribute is SBKMIPAttributes.TElKMIPDeactivationDateAttribute)
					{
						hasDeactivationDate = true;
					}
				}

				// Only object types 1 to 4 produce an entry. For example, a reply whose Object
				// Type is 7, or that has none, adds nothing to objects.
				if (collectingObjects)
				{
					rHp item;
					switch (objectType)
					{
						case 2:
							item = new rHp(response.UniqueIdentifier, rHd.M(objectType), signatureAlgorithm, algorithm, length, objectName);
							objects.j((object)item);
							break;
						case 3:
						case 4:
							item = new rHp(response.UniqueIdentifier, rHd.M(objectType), signatureAlgorithm, algorithm, length, objectName);
							objects.j((object)item);
							break;
						case 1:
							item = new rHp(response.UniqueIdentifier, rHd.M(objectType), signatureAlgorithm, algorithm, length, objectName);
							objects.j((object)item);
							break;
					}
				}
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleDestroyCompleted(object sender, SBKMIPOperations.TElKMIPDestroyResponse response)
		{
			// A successful destroy stores nothing; only failures matter to Remove.
			if (response.ResultStatus != 0)
				lastError = GetErrorText(response);
		}

		protected void HandleEncryptCompleted(object sender, SBKMIPOperations.TElKMIPEncryptResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// Each chunk's data is appended, so with blockSize 4 and 10 bytes of input, three
				// replies build resultData in order. The correlation value is replaced each time,
				// ready for the next chunk.
				correlationValue = SBUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = AppendBytes(resultData, response.Data);
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleDecryptCompleted(object sender, SBKMIPOperations.TElKMIPDecryptResponse response)
		{
			if (response.ResultStatus == 0)
			{
				correlationValue = SBUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = AppendBytes(resultData, response.Data);
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleSignCompleted(object sender, SBKMIPOperations.TElKMIPSignResponse response)
		{
			if (response.ResultStatus == 0)
			{
				correlationValue = SBUtils.__Global.CloneArray(response.CorrelationValue);
				// Signature data replaces resultData instead of being appended, so after chunked
				// signing only the last reply's signature remains.
				resultData = SBUtils.__Global.CloneArray(response.SignatureData);
			}
			else
				lastError = GetErrorText(response);
		}

		protected void HandleSignatureVerifyCompleted(object sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// A validity indicator of 1 maps to 0 and 2 maps to 2. Any other indicator, or a
				// failed status, maps to 4.
				switch (response.ValidityIndicator)
				{
					case 1:
						signatureValidationResult = 0;
						break;
					case 2:
						signatureValidationResult = 2;
						break;
					default:
						signatureValidationResult = 4;
						break;
				}
			}
			else
			{
				lastError = GetErrorText(response);
				signatureValidationResult = 4;
			}
		}

		/// <summary>
		/// Plain accessors for the connection settings. None of them is validated until
		/// ConfigureConnection runs.
		/// </summary>
		public string n()
		{
			return host;
		}

		public void s(string value)
		{
			host = value;
		}

		public int D()
		{
			return port;
		}

		public void w(int value)
		{
			port = value;
		}

		public string K()
		{
			return userName;
		}

		public void l(string value)
		{
			userName = value;
		}

		public string l()
		{
			return password;
		}

		public void O(string value)
		{
			password = value;
		}

		public int P()
		{
			return encoderType;
		}

		/// <summary>
		/// Only values 0 to 2 are stored. Any other value leaves encoderType unchanged and goes to
		/// kB.g with code 0x100004.
		/// </summary>
		public void g(int value)
		{
			if (value >= 0 && value <= 2)
				encoderType = value;
			else
				kB.g(0x100004, "Unsupported encoder type");
		}

		public string V()
		{
			return inputFile;
		}

		public void y(string value)
		{
			inputFile = value;
		}

		public string e()
		{
			return dataFile;
		}

		public void u(string value)
		{
			dataFile = value;
		}

		public string u()
		{
			return outputFile;
		}

		public void t(string value)
		{
			outputFile = value;
		}

		public System.IO.Stream Tx()
		{
			return inputStream;
		}

		public void D(System.IO.Stream value)
		{
			inputStream = value;
		}

		public System.IO.Stream TT()
		{
			return dataStream;
		}

		public void e(System.IO.Stream value)
		{
			dataStream = value;
		}

		public System.IO.Stream TB()
		{
			return outputStream;
		}

		public void A(System.IO.Stream value)
		{
			outputStream = value;
		}

		public Bv TY()
		{
			return pinnedCertificate;
		}

		/// <summary>
		/// Assigning the instance already held does nothing. Otherwise the old one is released and
		/// the field is nulled in finally, so a failed release cannot leave a released object in
		/// place. A non-null value is then passed through CY into a new Bv.
		/// </summary>
		public void qV(Bv value)
		{
			if (!ReferenceEquals(value, pinnedCertificate))
			{
				if (pinnedCertificate != null)
				{
					try
					{
						ReleaseObject(ref pinnedCertificate);
					}
					finally
					{
						pinnedCertificate = null;
					}
				}
				if (value != null)
				{
					pinnedCertificate = new Bv();
					pinnedCertificate.CY((ky)value);
				}
			}
		}

		public Bs TI()
		{
			return pinnedRequest;
		}

		/// <summary>
		/// Same replace-and-release pattern as qV, applied to the pinned request.
		/// </summary>
		public void qq(Bs value)
		{
			if (!ReferenceEquals(value, pinnedRequest))
			{
				if (pinnedRequest != null)
				{
					try
					{
						ReleaseObject(ref pinnedRequest);
					}
					finally
					{
						pinnedRequest = null;
					}
				}
				if (value != null)
				{
					pinnedRequest = new Bs();
					pinnedRequest.CY((ky)value);
				}
			}
		}

		public rHy TW()
		{
			return objects;
		}

		public int TA()
		{
			return signatureValidationResult;
		}

		public int Th()
		{
			return majorProtocolVersion;
		}

		public void qB(int value)
		{
			majorProtocolVersion = value;
		}

		public int TM()
		{
			return minorProtocolVersion;
		}

		public void qs(int value)
		{
			minorProtocolVersion = value;
		}

		public int Tn()
		{
			return maximumItems;
		}

		public void qI(int value)
		{
			maximumItems = value;
		}

		public int TR()
		{
			return offsetItems;
		}

		public void qw(int value)
		{
			offsetItems = value;
		}

		public string TG()
		{
			return hashAlgorithm;
		}

		public void qJ(string value)
		{
			hashAlgorithm = value;
		}

		public byte[] TD()
		{
			return ivCounterNonce;
		}

		public void qR(byte[] value)
		{
			// Stores the result of CloneArray on the given array.
			ivCounterNonce = SBUtils.__Global.CloneArray(value);
		}

		public string TK()
		{
			return blockCipherMode;
		}

		public void qf(string value)
		{
			blockCipherMode = value;
		}

		public string Tl()
		{
			return paddingMethod;
		}

		public void ql(string value)
		{
			paddingMethod = value;
		}

		public int TC()
		{
			return tagLength;
		}

		public void qO(int value)
		{
			tagLength = value;
		}

		public bool TP()
		{
			return randomIV;
		}

		public void qm(bool value)
		{
			// Setting the flag is what makes Encrypt and Decrypt start sending RandomIV, even when
			// the value set is false.
			randomIVAssigned = true;
			randomIV = value;
		}

		public string TV()
		{
			return curve;
		}

		public void qk(string value)
		{
			curve = value;
		}

		public int Tf()
		{
			return blockSize;
		}

		public void qC(int value)
		{
			blockSize = value;
		}

		public string To()
		{
			return tempPath;
		}

		public void qg(string value)
		{
			tempPath = value;
		}

		public ud TQ()
		{
			return tlsSettings;
		}

		public ua Te()
		{
			return socketSettings;
		}

		public dg TJ()
		{
			return proxySettings;
		}

		public Bw Tu()
		{
			return null;
		}

		public void qy(Bw value)
		{
		}

		public Bw TS()
		{
			return null;
		}

		public zN Tz()
		{
			return externalCrypto;
		}

		/// <summary>
		/// Returns a named setting as text. Names are matched in order through the protected
		/// wrapper properties, values are converted by NG()'s Cz overloads, and any unmatched name
		/// goes to the base class.
		/// </summary>
		protected override string CT(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "MajorProtocolVersion", true))
				return NG().Cz((long)k);
			else if (SBStrUtils.__Global.StringEquals(name, "MinorProtocolVersion", true))
				return NG().Cz((long)x);
			else if (SBStrUtils.__Global.StringEquals(name, "MaximumItems", true))
				return NG().Cz((long)o);
			else if (SBStrUtils.__Global.StringEquals(name, "OffsetItems", true))
				return NG().Cz((long)H);
			else if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true))
				return NG().Cz(F);
			else if (SBStrUtils.__Global.StringEquals(name, "IVCounterNonce", true))
				return NG().Cz(m);
			else if (SBStrUtils.__Global.StringEquals(name, "BlockCipherMode", true))
				return NG().Cz(W);
			else if (SBStrUtils.__Global.StringEquals(name, "TagLength", true))
				return NG().Cz((long)a);
			else if (SBStrUtils.__Global.StringEquals(name, "PaddingMethod", true))
				return NG().Cz(gu_);
			else if (SBStrUtils.__Global.StringEquals(name, "RandomIV", true))
				return NG().Cz(C);
			else if (SBStrUtils.__Global.StringEquals(name, "Curve", true))
				return NG().Cz(R);
			else if (SBStrUtils.__Global.StringEquals(name, "BlockSize", true))
				return NG().Cz((long)gv_);
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
				return NG().Cz(gw_);
			else
				return base.CT(name);
		}

		/// <summary>
		/// Mirror of CT for writing. Each matched name is converted by an NG() member, mostly with
		/// the current value as a second argument, and stored through the wrapper property, so
		/// setter rules such as the copy in qR and the flag in qm still apply.
		/// </summary>
		protected override void E(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "MajorProtocolVersion", true))
				k = NG().CU(value, k);
			else if (SBStrUtils.__Global.StringEquals(name, "MinorProtocolVersion", true))
				x = NG().CU(value, x);
			else if (SBStrUtils.__Global.StringEquals(name, "MaximumItems", true))
				o = NG().CU(value, o);
			else if (SBStrUtils.__Global.StringEquals(name, "OffsetItems", true))
				H = NG().CU(value, H);
			else if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true))
				F = NG().c(value);
			else if (SBStrUtils.__Global.StringEquals(name, "IVCounterNonce", true))
				m = NG().y(value, m);
			else if (SBStrUtils.__Global.StringEquals(name, "BlockCipherMode", true))
				W = NG().c(value);
			else if (SBStrUtils.__Global.StringEquals(name, "TagLength", true))
				a = NG().CU(value, a);
			else if (SBStrUtils.__Global.StringEquals(name, "PaddingMethod", true))
				gu_ = NG().c(value);
			else if (SBStrUtils.__Global.StringEquals(name, "RandomIV", true))
				C = NG().u(value, C);
			else if (SBStrUtils.__Global.StringEquals(name, "Curve", true))
				R = NG().c(value);
			else if (SBStrUtils.__Global.StringEquals(name, "BlockSize", true))
				gv_ = NG().CU(value, gv_);
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
				gw_ = NG().c(value);
			else
				base.E(name, value);
		}

		/// <summary>
		/// Creates and wires the client and transport before any setting is touched, then assigns
		/// all defaults, so every operation finds its fields initialised.
		/// </summary>
		public rHB(object owner, object options) : base(owner, options)
		{
			if (owner is rHj)
				ownerComponent = (rHj)owner;
			transport = new SBKMIPTransports.TElKMIPHTTPTransport();
			// The transport's response event is the hook through which SendRequest's replies reach
			// the client and, through it, the completion handlers below.
			transport.OnGetResponse += HandleGetResponse;
			client = new SBKMIPClient.TElKMIPClient();
			client.OnMessageFailed += HandleMessageFailed;
			client.OnCreateObjectCompleted += HandleCreateCompleted;
			client.OnCreateKeyPairCompleted += HandleCreateKeyPairCompleted;
			client.OnCertifyCompleted += HandleCertifyCompleted;
			client.OnRegisterObjectCompleted += HandleRegisterCompleted;
			client.OnLocateCompleted += HandleLocateCompleted;
			client.OnGetObjectCompleted += HandleGetObjectCompleted;
			client.OnGetAttributesCompleted += HandleGetAttributesCompleted;
			client.OnEncryptCompleted += HandleEncryptCompleted;
			client.OnDecryptCompleted += HandleDecryptCompleted;
			client.OnSignCompleted += HandleSignCompleted;
			client.OnSignatureVerifyCompleted += HandleSignatureVerifyCompleted;
			client.OnDestroyObjectCompleted += HandleDestroyCompleted;
			// Default connection settings: localhost, port 5696, TTLV encoding and an anonymous
			// user with an empty password.
			host = "localhost";
			port = 5696;
			encoderType = 0;
			userName = "anonymous";
			password = "";
			inputFile = "";
			dataFile = "";
			outputFile = "";
			inputStream = null;
			dataStream = null;
			outputStream = null;
			pinnedCertificate = null;
			pinnedRequest = null;
			lastError = "";
			uniqueIdentifiers = null;
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			// Starts at the same value Verify resets it to before sending.
			signatureValidationResult = 1;
			objects = new rHy();
			collectingObjects = false;
			// Protocol version 1.3 is sent in every BeginRequest unless changed through qB and qs
			// or the named settings.
			majorProtocolVersion = 1;
			minorProtocolVersion = 3;
			maximumItems = 0;
			offsetItems = 0;
			hashAlgorithm = "SHA1";
			ivCounterNonce = SBUtils.__Global.EmptyArray();
			blockCipherMode = "";
			tagLength = 0;
			paddingMethod = "";
			randomIVAssigned = false;
			randomIV = false;
			curve = "";
			blockSize = 0;
			tempPath = "";
			tlsSettings = new ud();
			socketSettings = new ua();
			proxySettings = new dg();
			externalCrypto = new zN();
			zs.s().F();
		}

		/// <summary>
		/// Releases everything the constructor created, plus the encoder and the pinned objects
		/// when they exist, before the base cleanup.
		/// </summary>
		public override void NR()
		{
			ReleaseObject(ref transport);
			ReleaseObject(ref client);
			ReleaseObject(ref objects);
			ReleaseObject(ref tlsSettings);
			ReleaseObject(ref socketSettings);
			ReleaseObject(ref proxySettings);
			ReleaseObject(ref externalCrypto);
			if (encoder != null)
				ReleaseObject(ref encoder);
			if (pinnedCertificate != null)
				ReleaseObject(ref pinnedCertificate);
			if (pinnedRequest != null)
				ReleaseObject(ref pinnedRequest);
			base.NR();
		}

		/// <summary>
		/// Parses the subject as a distinguished-name string and passes its encoded form to
		/// CertifyKey, with the usage from GetCertificateKeyUsage(null). The parser object is
		/// released even when parsing or certifying throws.
		/// </summary>
		[ks("GenerateCert")]
		public string L(string keyId, string keyAlgorithm, string hashAlgorithmName, int keyLength, string subject, string objectName)
		{
			var subjectName = new SBRDN.TElRelativeDistinguishedName();
			try
			{
				subjectName.LoadFromDNString(subject, true);
				return CertifyKey(keyId, keyAlgorithm, hashAlgorithmName, keyLength, subjectName.SaveToBuffer(), objectName, SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
			}
			finally
			{
				ReleaseObject(ref subjectName);
			}
		}

		/// <summary>
		/// Asks the server to certify the pinned request. No key id is sent; the request bytes from
		/// pinnedRequest.h() go with type 2 instead. The usage mask comes from the pinned request's
		/// usage through GetCertificateRequesKeyUsage.
		/// </summary>
		[ks("GenerateCertFromRequest")]
		public string qH(string objectName)
		{
			if (pinnedRequest == null)
				kB.g(0x100002, "This operation requires a certificate request to be pinned");
			ConfigureConnection();
			BeginRequest();
			var template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			try
			{
				template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateRequesKeyUsage(pinnedRequest.v));
				template.AddCommonAttribute(ObjectIdName, objectName);
				client.Certify("", 2, pinnedRequest.h(), template, null);
				SendRequest();
			}
			finally
			{
				ReleaseObject(ref template);
			}

			string certificateId = null;
			// Slot 0 holds the new certificate's id, filled by HandleCertifyCompleted.
			if (kB.u(lastError))
				certificateId = uniqueIdentifiers[0];
			else
				kB.g(0x1400001, lastError);
			return certificateId;
		}

		/// <summary>
		/// Three values read from the pinned object fill CertifyKey's algorithm, hash and length
		/// parameters. The subject and usage come from its certificate.
		/// </summary>
		[ks("GenerateCertFromPinned")]
		public string rg(string keyId, string objectName)
		{
			if (pinnedCertificate == null)
				kB.g(0x100002, "The locked certificate is not assigned");
			return CertifyKey(keyId,
				pinnedCertificate.ni(), pinnedCertificate.nM(), pinnedCertificate.nA(), pinnedCertificate.H.SubjectRDN.SaveToBuffer(), objectName, SBKMIPCommon.__Global.GetCertificateKeyUsage(pinnedCertificate.H));
		}

		/// <summary>
		/// Asymmetric names, those that rHd.V maps, go through CreateKeyPair; names that only rHd.P
		/// maps go through CreateObject with type 2. The returned id is slot 0, which is the
		/// private key for a pair.
		/// </summary>
		[ks("GenerateKey")]
		public string e(string keyAlgorithm, int keyLength, string objectName)
		{
			if (rHd.V(keyAlgorithm) == -1 && rHd.P(keyAlgorithm) == -1)
				kB.g(0x1400003, "Unsupported key algorithm");
			ConfigureConnection();
			BeginRequest();
			var template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			try
			{
				template.AddCryptographicUsageMask(911);
				template.AddCommonAttribute(ObjectIdName, objectName);

				if (!(rHd.V(keyAlgorithm) == -1))
					template.AddCryptographicAlgorithm(rHd.V(keyAlgorithm));
				else
					template.AddCryptographicAlgorithm(rHd.P(keyAlgorithm));

				// The curve setting is applied to every generated key whenever it maps to
				// something other than -1, whatever the algorithm.
				int curveId = rHd.c(curve);
				if (curveId != -1)
					template.AddCryptographicDomainParameters(0, curveId);

				if (keyLength > 0)
					template.AddCryptographicLength(keyLength);

				if (!(rHd.V(keyAlgorithm) == -1))
					client.CreateKeyPair(template, null, null, null);
				else
					client.CreateObject(2, template, null);
				SendRequest();
			}
			finally
			{
				ReleaseObject(ref template);
			}

			string keyId = null;
			if (kB.u(lastError))
				keyId = uniqueIdentifiers[0];
			else
				kB.g(0x1400001, lastError);
			return keyId;
		}

		/// <summary>
		/// Loads a certificate, with an optional password, from inputFile or inputStream. A
		/// non-zero load result is passed as the error code to kB.g. The certificate is then
		/// registered through RegisterCertificate and released in finally.
		/// </summary>
		[ks("AddCertificate")]
		public string D(string certificatePassword, bool includePrivateKey, string objectName)
		{
			CheckInputSource();
			var certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			try
			{
				int result;
				if (!kB.u(inputFile))
					result = certificate.LoadFromFileAuto(inputFile, certificatePassword);
				else
					result = certificate.LoadFromStreamAuto(inputStream, certificatePassword, 0);
				if (result != 0)
					kB.g(result, "Failed to load the certificate");
				return RegisterCertificate(certificate, includePrivateKey, objectName);
			}
			finally
			{
				ReleaseObject(ref certificate);
			}
		}

		/// <summary>
		/// Registers the certificate held by the pinned object directly, with no input file or
		/// stream involved.
		/// </summary>
		[ks("AddPinned")]
		public string rf(bool includePrivateKey, string objectName)
		{
			if (pinnedCertificate == null)
				kB.g(0x100002, "This operation requires a certificate to be pinned");
			return RegisterCertificate((SBX509.TElX509Certificate)pinnedCertificate.H, includePrivateKey, objectName);
		}

		/// <summary>
		/// Reads raw key bytes and tries, in this order: symmetric, RSA private, RSA public, DSA
		/// private, DSA public, EC private, EC public. The first parse that succeeds decides the
		/// object type (2 symmetric, 4 private, 3 public) and the key block. It is registered with
		/// mask 911, and if no format parses, kB.g reports an invalid key.
		/// </summary>
		[ks("AddKey")]
		public string qu(string objectName)
		{
			CheckInputSource();
			ConfigureConnection();
			byte[] keyData = ReadAllData(inputFile, inputStream);
			int keyDataLength = keyData != null ? keyData.Length : 0;
			bool loaded = false;
			SBKMIPCommon.TElKMIPObject kmipObject = null;
			// This initial value is never sent. Registration runs only when loaded is true, and
			// every successful parse sets objectType first.
			int objectType = 9;
			var symmetricKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				try
				{
					// Any exception from parsing or building is swallowed so the next format can
					// be tried. loaded is set last, so a partial failure leaves it false.
					symmetricKey.Load(keyData, 0, keyDataLength);
					objectType = 2;
					kmipObject = new SBKMIPCommon.TElKMIPSymmetricKeyObject();
					var keyObject = kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject;
					keyObject.KeyBlock.KeyFormatType = 1;
					keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(symmetricKey.Algorithm);
					keyObject.KeyBlock.CryptographicLength = symmetricKey.Bits;
					keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(symmetricKey.Key);
					loaded = true;
				}
				catch (System.Exception)
				{
				}
			}
			finally
			{
				ReleaseObject(ref symmetricKey);
			}

			SBPublicKeyCrypto.TElPublicKeyMaterial publicKeyMaterial;
			if (!loaded)
			{
				publicKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
				try
				{
					try
					{
						publicKeyMaterial.LoadSecret(keyData, 0, keyDataLength);
						objectType = 4;
						kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
						var keyObject = kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject;
						keyObject.KeyBlock.KeyFormatType = 3;
						keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKeyMaterial.Algorithm);
						keyObject.KeyBlock.CryptographicLength = publicKeyMaterial.Bits;
						// RSA keys are sent as the original input bytes with format type 3 rather
						// than re-encoded.
						keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyData);
						loaded = true;
					}
					catch (System.Exception)
					{
					}
					if (!loaded)
					{
						try
						{
							publicKeyMaterial.LoadPublic(keyData, 0, keyDataLength);
							objectType = 3;
							kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
							var keyObject = kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject;
							keyObject.KeyBlock.KeyFormatType = 3;
							keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKeyMaterial.Algorithm);
							keyObject.KeyBlock.CryptographicLength = publicKeyMaterial.Bits;
							keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyData);
							loaded = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally
				{
					ReleaseObject(ref publicKeyMaterial);
				}
			}

			if (!loaded)
			{
				publicKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
				try
				{
					try
					{
						publicKeyMaterial.LoadSecret(keyData, 0, keyDataLength);
						objectType = 4;
						kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
						var keyObject = kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject;
						var dsaKey = publicKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
						keyObject.KeyBlock.KeyFormatType = 8;
						keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKeyMaterial.Algorithm);
						keyObject.KeyBlock.CryptographicLength = publicKeyMaterial.Bits;
						// DSA keys are sent as transparent values built from the parsed
						// parameters, 8 for private and 9 for public.
						keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPrivateKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.X);
						loaded = true;
					}
					catch (System.Exception)
					{
					}
					if (!loaded)
					{
						try
						{
							publicKeyMaterial.LoadPublic(keyData, 0, keyDataLength);
							objectType = 3;
							kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
							var keyObject = kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject;
							var dsaKey = publicKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
							keyObject.KeyBlock.KeyFormatType = 9;
							keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKeyMaterial.Algorithm);
							keyObject.KeyBlock.CryptographicLength = publicKeyMaterial.Bits;
							keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPublicKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.Y);
							loaded = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally
				{
					ReleaseObject(ref publicKeyMaterial);
				}
			}

			if (!loaded)
			{
				publicKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
				try
				{
					// The curve setting is applied before parsing, for inputs that do not name
					// their own curve. EC keys go as transparent values with format types 20 and
					// 21.
					int curveId = rHd.c(curve);
					if (curveId != -1)
						(publicKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP(curveId);
					try
					{
						publicKeyMaterial.LoadSecret(keyData, 0, keyDataLength);
						objectType = 4;
						kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
						var keyObject = kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject;
						var ecKey = publicKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial;
						keyObject.KeyBlock.KeyFormatType = 20;
						keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKeyMaterial.Algorithm);
						keyObject.KeyBlock.CryptographicLength = publicKeyMaterial.Bits;
						keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentECPrivateKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(ecKey.Curve), ecKey.D);
						loaded = true;
					}
					catch (System.Exception)
					{
					}
					if (!loaded)
					{
						try
						{
							publicKeyMaterial.LoadPublic(keyData, 0, keyDataLength);
							objectType = 3;
							kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
							var keyObject = kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject;
							var ecKey = publicKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial;
							keyObject.KeyBlock.KeyFormatType = 21;
							keyObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKeyMaterial.Algorithm);
							keyObject.KeyBlock.CryptographicLength = publicKeyMaterial.Bits;
							keyObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentECPublicKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(ecKey.Curve), ecKey.Q);
							loaded = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally
				{
					ReleaseObject(ref publicKeyMaterial);
				}
			}

			string keyId = null;
			if (loaded)
			{
				BeginRequest();
				var template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					template.AddCryptographicUsageMask(911);
					template.AddCommonAttribute(ObjectIdName, objectName);
					client.RegisterObject(objectType, kmipObject, template, null);
					SendRequest();
				}
				finally
				{
					ReleaseObject(ref template);
				}

				if (kB.u(lastError))
					keyId = uniqueIdentifiers[0];
				else
					kB.g(0x1400001, lastError);
			}
			else
				kB.g(0x1400004, "Invalid key");
			return keyId;
		}

		/// <summary>
		/// Removes an object in up to three batches. The first reads its State and Deactivation
		/// Date. If the state is 2, a deactivation date one minute in the past is set. Finally the
		/// object is destroyed. Any failing step reports through kB.g with lastError.
		/// </summary>
		[ks("Remove")]
		public void qp(string objectId)
		{
			string[] attributeNames = null;
			if (kB.u(objectId))
				kB.g(0x100001, "No unique identified specified");
			ConfigureConnection();
			BeginRequest();
			// Only these two attributes are requested. The attributes handler resets objectState
			// and hasDeactivationDate before reading them, and collectingObjects is false here, so
			// objects is left alone.
			SBUtils.__Global.SetLength(ref attributeNames, 2);
			attributeNames[0] = "State";
			attributeNames[1] = "Deactivation Date";
			client.GetAttributes(objectId, attributeNames, null);
			SendRequest();
			if (!kB.u(lastError))
				kB.g(0x1400001, lastError);
			if (objectState == 2)
			{
				ConfigureConnection();
				BeginRequest();

				// The date is set one minute before the current UTC time, placing it in the past
				// when the server receives it.
				SBKMIPAttributes.TElKMIPAttribute deactivationDate = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBUtils.__Global.DateTimeAddMinutes(SBUtils.__Global.DateTimeUtcNow(), -1));
				try
				{
					// An existing date is modified; otherwise one is added.
					if (hasDeactivationDate)
						client.ModifyAttribute(deactivationDate, objectId, null);
					else
						client.AddAttribute(deactivationDate, objectId, null);
					SendRequest();
				}
				finally
				{
					ReleaseObject(ref deactivationDate);
				}

				if (!kB.u(lastError))
					kB.g(0x1400001, lastError);
			}
			ConfigureConnection();
			BeginRequest();
			client.DestroyObject(objectId, null);
			SendRequest();
			if (!kB.u(lastError))
				kB.g(0x1400001, lastError);
		}

		/// <summary>
		/// Rebuilds objects from the server. objectKinds is a bit set: each of flags 1, 2, 4 and 8
		/// runs its own locate, and 0 or less runs one unfiltered locate. For example, 5 runs the
		/// kind-1 and kind-4 locates. Attributes for every id found are then fetched in a single
		/// batch.
		/// </summary>
		[ks("GetList")]
		public void qt(int objectKinds)
		{
			string[] attributeNames = null;
			objects.Clear();
			ConfigureConnection();
			var identifiers = new SBStringList.TElStringList();
			try
			{
				if (objectKinds > 0)
				{
					if ((objectKinds & 1) != 0)
						CollectLocated(1, identifiers);
					if ((objectKinds & 2) != 0)
						CollectLocated(2, identifiers);
					if ((objectKinds & 4) != 0)
						CollectLocated(4, identifiers);
					if ((objectKinds & 8) != 0)
						CollectLocated(8, identifiers);
				}
				else
					CollectLocated(0, identifiers);

				// When no ids are found, no attributes batch is sent and objects stays empty.
				if (identifiers.Count > 0)
				{
					// The flag is raised before the batch so each attributes reply adds an entry,
					// and it is lowered in finally even when kB.g reports a failure.
					collectingObjects = true;
					try
					{
						attributeNames = kB.j(attributeNames, 5);
						attributeNames[0] = "Object Type";
						attributeNames[1] = "Digital Signature Algorithm";
						attributeNames[2] = "Cryptographic Algorithm";
						attributeNames[3] = "Cryptographic Length";
						attributeNames[4] = ObjectIdName;
						// Every GetAttributes call is queued in one batch and sent by a single
						// SendRequest, so the handler runs once per id.
						BeginRequest();
						int count = identifiers.Count;
						for (int index = 0; index < count; index++)
						{
							client.GetAttributes(identifiers[index], attributeNames, null);
						}
						SendRequest();
						if (!kB.u(lastError))
							kB.g(0x1400001, lastError);
					}
					finally
					{
						collectingObjects = false;
					}
				}
			}
			finally
			{
				ReleaseObject(ref identifiers);
			}
		}

		/// <summary>
		/// Signs the input with a server key and writes the signature to the output. With blockSize
		/// above 0, the data goes in chunks of that size, linked by correlationValue. For example,
		/// 10 bytes with blockSize 4 go as 4, 4 and 2 bytes: the first request is flagged as init
		/// and the third as final.
		/// </summary>
		[ks("Sign")]
		public void qD(string keyId)
		{
			if (kB.u(keyId))
				kB.g(0x100001, "No unique identified specified");
			CheckInputSource();
			CheckOutputTarget();
			byte[] data = ReadAllData(inputFile, inputStream);
			ConfigureConnection();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int dataLength = data != null ? data.Length : 0;
			int offset = 0;
			bool finished;
			do
			{
				bool initIndicator = false;
				bool finalIndicator = false;
				int chunkLength = dataLength;
				// Both flags stay false when blockSize is 0. The init flag is raised only on the
				// first request, and only when the data is longer than one block.
				if (blockSize > 0 && offset == 0 && blockSize < chunkLength)
					initIndicator = true;
				if (blockSize > 0 && offset != 0 && offset + blockSize >= chunkLength)
					finalIndicator = true;
				BeginRequest();

				var parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(zw.Pw(hashAlgorithm));
						if (blockSize > 0)
						{
							// The last chunk is cut to the bytes remaining. In the 10-byte
							// example, the third call gets min(4, 2) = 2 bytes.
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long)(dataLength - offset));
							client.Sign(keyId, parameters, SBUtils.__Global.CloneArray(data, offset, chunkLength), correlationValue, initIndicator, finalIndicator, null);
						}
						else
							client.Sign(keyId, parameters, data, correlationValue, initIndicator, finalIndicator, null);
						offset += chunkLength;
						SendRequest();
					}
					catch (System.Exception ex)
					{
						lastError = ex.Message;
						// The break leaves the do loop at once. The finally still releases the
						// parameters, and the code after the loop reports lastError.
						break;
					}
				}
				finally
				{
					ReleaseObject(ref parameters);
				}

				// The loop stops once every byte is sent or any request has failed. With no data
				// at all, one request is still made before the check ends the loop.
				finished = offset >= dataLength || !kB.u(lastError);
			} while (!finished);

			if (kB.u(lastError))
				WriteResultData();
			else
				kB.g(0x1400001, lastError);
		}

		/// <summary>
		/// Verifies the signature read from inputFile or inputStream against the data read from
		/// dataFile or dataStream, in one request without chunking. The outcome ends up in
		/// signatureValidationResult, and only a failed request is reported through kB.g.
		/// </summary>
		[ks("Verify")]
		public void qx(string keyId)
		{
			if (kB.u(keyId))
				kB.g(0x100001, "No unique identified specified");
			CheckInputSource();
			// The data source follows the same either-or and existence rules that CheckInputSource
			// applies to the signature source.
			if (kB.u(dataFile) && dataStream == null)
				kB.g(0x100002, "Neither data filename nor a data stream have been provided");
			if (!kB.u(dataFile) && dataStream != null)
				kB.g(0x100002, "Either data filename or data stream should be specified, but not both");
			if (!kB.u(dataFile) && !System.IO.File.Exists(dataFile))
				kB.g(0x1400002, "Data file does not exist");
			// Reset before sending so a result from an earlier Verify cannot remain if no verify
			// reply is handled.
			signatureValidationResult = 1;
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			byte[] signature = ReadAllData(inputFile, inputStream);
			byte[] data = ReadAllData(dataFile, dataStream);
			ConfigureConnection();
			BeginRequest();

			var parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			try
			{
				parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(zw.Pw(hashAlgorithm));
				client.SignatureVerify(keyId, parameters, data, signature, null, false, false, null);
				SendRequest();
			}
			finally
			{
				ReleaseObject(ref parameters);
			}

			if (!kB.u(lastError))
				kB.g(0x1400001, lastError);
		}

		/// <summary>
		/// Encrypts the input with a server key and writes the appended ciphertext to the output.
		/// It uses the same chunking, init and final flags, and correlation chaining as Sign.
		/// </summary>
		[ks("Encrypt")]
		public void qe(string keyId)
		{
			if (kB.u(keyId))
				kB.g(0x100001, "No unique identified specified");
			CheckInputSource();
			CheckOutputTarget();
			byte[] data = ReadAllData(inputFile, inputStream);
			ConfigureConnection();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int dataLength = data != null ? data.Length : 0;
			int offset = 0;
			bool finished;
			do
			{
				bool initIndicator = false;
				bool finalIndicator = false;
				int chunkLength = dataLength;
				if (blockSize > 0 && offset == 0 && blockSize < chunkLength)
					initIndicator = true;
				if (blockSize > 0 && offset != 0 && offset + blockSize >= chunkLength)
					finalIndicator = true;
				BeginRequest();

				var parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						// Each cipher parameter is sent only when it has been set: non-empty mode
						// and padding names, a positive tag length, and RandomIV once qm has run.
						if (!kB.u(blockCipherMode))
							parameters.BlockCipherMode = rHd.i(blockCipherMode);
						if (!kB.u(paddingMethod))
							parameters.PaddingMethod = rHd.r(paddingMethod);
						if (tagLength > 0)
							parameters.TagLength = tagLength;
						if (randomIVAssigned)
							parameters.RandomIV = randomIV;
						if (blockSize > 0)
						{
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long)(dataLength - offset));
							// The same ivCounterNonce is passed with every chunk. It is never
							// updated from the replies.
							client.Encrypt(keyId, parameters, SBUtils.__Global.CloneArray(data, offset, chunkLength), ivCounterNonce, correlationValue, initIndicator, finalIndicator, null);
						}
						else
							client.Encrypt(keyId, parameters, data, ivCounterNonce, correlationValue, initIndicator, finalIndicator, null);
						offset += chunkLength;
						SendRequest();
					}
					catch (System.Exception ex)
					{
						lastError = ex.Message;
						break;
					}
				}
				finally
				{
					ReleaseObject(ref parameters);
				}

				finished = offset >= dataLength || !kB.u(lastError);
			} while (!finished);

			if (kB.u(lastError))
				WriteResultData();
			else
				kB.g(0x1400001, lastError);
		}

		/// <summary>
		/// Decrypts with the same chunking, parameter rules and error handling as Encrypt, and
		/// writes the appended plaintext to the output.
		/// </summary>
		[ks("Decrypt")]
		public void qA(string keyId)
		{
			if (kB.u(keyId))
				kB.g(0x100001, "No unique identified specified");
			CheckInputSource();
			CheckOutputTarget();
			byte[] data = ReadAllData(inputFile, inputStream);
			ConfigureConnection();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int dataLength = data != null ? data.Length : 0;
			int offset = 0;
			bool finished;
			do
			{
				bool initIndicator = false;
				bool finalIndicator = false;
				int chunkLength = dataLength;
				if (blockSize > 0 && offset == 0 && blockSize < chunkLength)
					initIndicator = true;
				if (blockSize > 0 && offset != 0 && offset + blockSize >= chunkLength)
					finalIndicator = true;
				BeginRequest();

				var parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!kB.u(blockCipherMode))
							parameters.BlockCipherMode = rHd.i(blockCipherMode);
						if (!kB.u(paddingMethod))
							parameters.PaddingMethod = rHd.r(paddingMethod);
						if (tagLength > 0)
							parameters.TagLength = tagLength;
						if (randomIVAssigned)
							parameters.RandomIV = randomIV;
						if (blockSize > 0)
						{
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long)(dataLength - offset));
							client.Decrypt(keyId, parameters, SBUtils.__Global.CloneArray(data, offset, chunkLength), ivCounterNonce, correlationValue, initIndicator, finalIndicator, null);
						}
						else
							client.Decrypt(keyId, parameters, data, ivCounterNonce, correlationValue, initIndicator, finalIndicator, null);
						offset += chunkLength;
						SendRequest();
					}
					catch (System.Exception ex)
					{
						lastError = ex.Message;
						break;
					}
				}
				finally
				{
					ReleaseObject(ref parameters);
				}

				finished = offset >= dataLength || !kB.u(lastError);
			} while (!finished);

			if (kB.u(lastError))
				WriteResultData();
			else
				kB.g(0x1400001, lastError);
		}

		/// <summary>
		/// These protected wrappers exist so CT and E can reach each setting through its getter and
		/// setter pair, keeping setter side effects such as the array copy in qR and the flag in
		/// qm.
		/// </summary>
		[kt] protected int k {
			get { return Th(); }
			set { qB(value); }
		}
		[kt] protected int x {
			get { return TM(); }
			set { qs(value); }
		}
		[kt] protected int o {
			get { return Tn(); }
			set { qI(value); }
		}
		[kt] protected int H {
			get { return TR(); }
			set { qw(value); }
		}
		[kt] protected string F {
			get { return TG(); }
			set { qJ(value); }
		}
		[kt] protected byte[] m {
			get { return TD(); }
			set { qR(value); }
		}
		[kt] protected string W {
			get { return TK(); }
			set { qf(value); }
		}
		[kt] protected int a {
			get { return TC(); }
			set { qO(value); }
		}
		[kt] protected string gu_ {
			get { return Tl(); }
			set { ql(value); }
		}
		[kt] protected bool C {
			get { return TP(); }
			set { qm(value); }
		}
		[kt] protected string R {
			get { return TV(); }
			set { qk(value); }
		}
		[kt] protected int gv_ {
			get { return Tf(); }
			set { qC(value); }
		}
		[kt] protected string gw_ {
			get { return To(); }
			set { qg(value); }
		}
		/// <summary>
		/// Public encoder-type property. Writes go through g, so values outside 0 to 2 are rejected
		/// there.
		/// </summary>
		[kw("KMIPEncoderType")] public int gx_ {
			get { return P(); }
			set { g(value); }
		}

		/// <summary>
		/// Every instance shares the one Wb created in its static constructor, and CT and E use it
		/// for value conversion.
		/// </summary>
		public override kp.kS NG()
		{
			return rHB.Wb.Instance;
		}

		/// <summary>
		/// Factory describing this component: NQ reports the type it builds and d creates a new
		/// instance with the given owner and options.
		/// </summary>
		public class Wb : dk.kA
		{
			internal static readonly rHB.Wb Instance;

			public Wb()
			{
			}

			public override Type NQ()
			{
				return typeof(rHB);
			}

			/// <summary>
			/// Creates the single shared instance once, when the class is first used.
			/// </summary>
			static Wb()
			{
				Instance = new rHB.Wb();
			}

			public override object d(object owner, object options)
			{
				// Passes owner and options straight to the constructor, which keeps the owner only
				// if it is an rHj.
				return new rHB(owner, options);
			}

			public override void NI()
			{
				base.NI();
			}

			public override void Nx()
			{
				base.Nx();
			}
		}
	}
}
