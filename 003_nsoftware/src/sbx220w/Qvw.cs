/*
 * Wraps a KMIP client and its HTTP transport so callers can register, generate, certify, list,
 * remove, sign, verify, encrypt and decrypt objects on a key server. Every server call follows the
 * same cycle: PrepareTransport configures the transport and builds an encoder, BeginRequest starts
 * a batch with password credentials, one or more client operations add batch items, and
 * SendRequest encodes the batch and posts it. The response comes back through HandleGetResponse,
 * whose decoded message is handed to the client, whose completion events land in the Handle*
 * methods. Those handlers write shared fields such as lastError, resultIds, resultData,
 * correlationValue and objectState, which the public operation reads as soon as SendRequest
 * returns. Settings arrive through the short-named accessor pairs and through the named
 * configuration entries in km and z.
 */
using System;

namespace sbx220w 
{
	#region Qvw

	/// <summary>
	/// Each public operation is marked with a zf attribute and is built from request cycles that
	/// share instance state. Because one set of result fields serves every cycle, operations on one
	/// instance must not overlap: a second request would overwrite lastError and resultIds before
	/// the first caller reads them.
	/// </summary>
	[zO("KMIPClient", 4866, "")]
	public class Qvw : QOT
	{
		/// <summary>
		/// Set only when the constructor's component is a QvG. Every TLS and notification hook
		/// below checks it for null and then does nothing, so an instance built with another
		/// component raises no events.
		/// </summary>
		protected QvG owner;
		/// <summary>
		/// Collects batch items between BeginRequest and SendRequest and raises the completion
		/// events that the constructor wires to the Handle* methods.
		/// </summary>
		protected SBKMIPClient.TElKMIPClient client;
		protected SBKMIPTransports.TElKMIPHTTPTransport transport;
		/// <summary>
		/// Rebuilt on every PrepareTransport call from encoderType. SendRequest uses it to encode
		/// requests and HandleGetResponse uses it to decode responses, so PrepareTransport must run
		/// before the first request of an operation.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;
		protected string host;
		protected int port;
		protected string userName;
		protected string password;
		/// <summary>
		/// Kept within 0 to 2 by g. PrepareTransport maps 1 to the XML encoder, 2 to the JSON
		/// encoder, and any other value to the TTLV encoder.
		/// </summary>
		protected int encoderType;
		/// <summary>
		/// Each file name pairs with the stream field of the same role. Every operation that reads
		/// or writes data requires exactly one of the two to be set, and it checks that the file
		/// exists where a file name is given.
		/// </summary>
		protected string inputFile;
		protected string dataFile;
		protected string outputFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream dataStream;
		protected System.IO.Stream outputStream;
		protected Qnc pinnedCert;
		protected ba pinnedRequest;
		/// <summary>
		/// Cleared at the start of each SendRequest. It is set by a non-200 status, by any
		/// exception in SendRequest, by HandleMessageFailed, and by any completion handler that
		/// sees a nonzero ResultStatus. Callers test it with zE.l straight after SendRequest.
		/// </summary>
		protected string lastError;
		/// <summary>
		/// Written only by the completion handlers. It holds one identifier after create, register
		/// or certify, the private identifier at [0] and the public one at [1] after a key pair is
		/// created, or every located identifier after Locate.
		/// </summary>
		protected string[] resultIds;
		/// <summary>
		/// Reset before Sign, Encrypt and Decrypt. Encrypt and Decrypt append each chunk's output
		/// to it, while Sign replaces it with each response's signature data.
		/// </summary>
		protected byte[] resultData;
		/// <summary>
		/// Returned by each chunk's response and sent with the next chunk's request, which ties a
		/// multi-chunk Sign, Encrypt or Decrypt together.
		/// </summary>
		protected byte[] correlationValue;
		/// <summary>
		/// Holds 1 from construction and from the start of each Vq call until the verify handler
		/// sets it to 0, 2 or 4.
		/// </summary>
		protected int signatureValidationResult;
		protected QvO objects;
		/// <summary>
		/// objectState and hasDeactivationDate are written by HandleGetAttributesCompleted. VY
		/// reads them to decide whether a deactivation step must precede destruction.
		/// </summary>
		protected int objectState;
		protected bool hasDeactivationDate;
		/// <summary>
		/// True only while VK's GetAttributes batch is in flight. That tells
		/// HandleGetAttributesCompleted to append a Qvn for each response to objects.
		/// </summary>
		protected bool listingObjects;
		protected int majorProtocolVersion;
		protected int minorProtocolVersion;
		protected int maximumItems;
		protected int offsetItems;
		protected string hashAlgorithm;
		protected byte[] ivCounterNonce;
		protected string blockCipherMode;
		protected string paddingMethod;
		protected int tagLength;
		/// <summary>
		/// randomIVSet becomes true the first time VV runs. Only after that does Encrypt or Decrypt
		/// put RandomIV into the cryptographic parameters, so an unset value is omitted instead of
		/// being sent as false.
		/// </summary>
		protected bool randomIVSet;
		protected bool randomIV;
		protected string curve;
		/// <summary>
		/// When it is 0 or negative, Sign, Encrypt and Decrypt send all the data in one request.
		/// When it is positive, they split the data into chunks of at most this many bytes, one
		/// request per chunk.
		/// </summary>
		protected int blockSize;
		protected string tempPath;

		/// <summary>
		/// Called before each operation, and in VY before each of its requests. It validates host,
		/// port and user name, applies host and port to the transport, runs EE.G over the HTTP
		/// client and the three inherited settings objects, and replaces the encoder. The old
		/// encoder is passed through zE.J before a fresh one is created.
		/// </summary>
		protected void PrepareTransport()
		{
			// Each check hands a code and message to zE.R. An empty password is accepted, and so
			// is a port above 65535; only a port of 0 or below is rejected.
			if (zE.l(host))
				zE.R(1048578, "No host name or address provided");
			if (port <= 0)
				zE.R(1048578, "Invalid port");
			if (zE.l(userName))
				zE.R(1048578, "The user name is empty");
			transport.Host = host;
			transport.Port = port;
			EE.G(transport.HTTPClient, eiw, eiv, eix);
			if (encoder != null)
			{
				object obj = encoder;
				zE.J(ref obj);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
			}

			// The encoder choice also fixes the HTTP content type set below, so the server
			// receives the media type that matches the encoding.
			if (encoderType == 1)
			{
				encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
			}
			else if (encoderType == 2)
			{
				encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
			}
			else
			{
				encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
			}

			// TLS is enabled unless eix.V equals 1, so a fresh instance uses whatever eix.V holds
			// after the constructor creates eix.
			transport.HTTPClient.SSLEnabled = eix.V != 1;
			transport.HTTPClient.RequestParameters.ContentType = encoder.ContentType;
		}
		
		/// <summary>
		/// Opens a new request with the configured protocol version (1.3 by default) and attaches a
		/// password credential built from userName and password. Client operations called after
		/// this join the same batch until SendRequest completes it. This lets VK queue one
		/// GetAttributes per identifier and RegisterCertificate queue AddAttribute together with
		/// RegisterObject.
		/// </summary>
		protected void BeginRequest()
		{
			client.InitRequest(majorProtocolVersion, minorProtocolVersion, false, false, 2, false);
			SBKMIPCommon.TElKMIPPasswordCredential credential = new SBKMIPCommon.TElKMIPPasswordCredential(userName, password);
			try
			{
				client.AddAuthentication(credential);
			}
			finally
			{
				// The credential is passed through zE.J whether or not AddAuthentication throws.
				object obj = credential;
				zE.J(ref obj);
				credential = (SBKMIPCommon.TElKMIPPasswordCredential)obj;
			}
		}
		
		/// <summary>
		/// Completes the batch started by BeginRequest, serialises it through the encoder into a
		/// memory stream, and posts it. It never lets an exception escape: every failure ends up as
		/// text in lastError. The response handlers write their results during this call, and
		/// callers read resultIds right after it returns, relying on that having happened.
		/// </summary>
		protected void SendRequest()
		{
			// Clearing lastError here means that any error text seen after the call comes from
			// this request or its response handlers, not from an earlier cycle.
			lastError = "";
			SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
			System.IO.MemoryStream requestStream = new System.IO.MemoryStream();
			SBKMIPMessage.TElKMIPRequestMessage request;
			object obj;
			try
			{
				try
				{
					request = new SBKMIPMessage.TElKMIPRequestMessage();
					try
					{
						// CompleteRequest fills the message with the items queued since
						// BeginRequest. The message is saved into node before it is passed through
						// zE.J in the finally block.
						client.CompleteRequest(ref request);
						request.SaveToNode(node);
					}
					finally
					{
						obj = request;
						zE.J(ref obj);
						request = (SBKMIPMessage.TElKMIPRequestMessage)obj;
					}
					encoder.Encode(node, (System.IO.Stream)requestStream);
					int statusCode = transport.PerformRequest((System.IO.Stream)requestStream);
					// Any status other than 200 is recorded in lastError together with the status
					// code and the bytes then read back from the request stream. The method
					// returns without raising.
					if (statusCode != 200)
					{
						lastError = "Invalid request message (StatusCode: " + zE.Gi(statusCode) + "): " + SBUtils.__Global.StringOfBytes(SBStreams.__Global.StreamReadAll(requestStream));
						return;
					}
				}
				catch (System.Exception ex)
				{
					// Transport, encoding and handler exceptions are all turned into lastError
					// text, so callers must check lastError; a try around SendRequest would catch
					// nothing.
					lastError = ex.Message;
					return;
				}
			}
			finally
			{
				// Node and request stream pass through zE.J on every path, including the early
				// returns above.
				obj = node;
				zE.J(ref obj);
				node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
				obj = requestStream;
				zE.J(ref obj);
				requestStream = (System.IO.MemoryStream)obj;
			}
		}
		
		/// <summary>
		/// Returns the server's ResultMessage. When zE.l holds for that message, it returns zE.Gi
		/// applied to ResultReason, so the error text is built from the numeric reason alone.
		/// </summary>
		protected string GetResultMessage(SBKMIPOperations.TElKMIPResponseBatchItem item)
		{
			string message = item.ResultMessage;
			if (zE.l(message))
				message = zE.Gi(item.ResultReason);
			return message;
		}
		
		/// <summary>
		/// Starts its own batch and sends a single Locate, limited by maximumItems and paged by
		/// offsetItems. The caller must already have run PrepareTransport. Each bit value chooses
		/// one object-type filter: 1 maps to type 1, 2 to 2, 4 to 3 and 8 to 4. Any other value,
		/// for example 0 or 3, locates with no filter at all.
		/// </summary>
		protected void LocateObjects(int objectKind)
		{
			BeginRequest();
			SBKMIPAttributes.TElKMIPAttributesList attributes = new SBKMIPAttributes.TElKMIPAttributesList();
			try
			{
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
				object obj = attributes;
				zE.J(ref obj);
				attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
			}
		}
		
		/// <summary>
		/// Uploads a certificate as up to three linked objects: first the private key (only when
		/// includePrivateKey is set and the key material has a secret part), then the public key
		/// linked to it, then the certificate linked to the public key. Each is its own request
		/// cycle, and each identifier is taken from resultIds[0]. When a later step fails, the
		/// objects already created are removed through VY before zE.R is called, so a failure does
		/// not leave a partial set behind. It returns the certificate identifier.
		/// </summary>
		protected string RegisterCertificate(SBX509.TElX509Certificate cert, bool includePrivateKey, string name)
		{
			byte[] certData = null;
			PrepareTransport();
			string privateKeyId = "";
			string publicKeyId = "";
			SBKMIPCommon.TElKMIPObject keyObject;
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			// A certificate whose key material lacks a secret part skips this block entirely.
			// privateKeyId then stays empty, and no private link is added later.
			if (includePrivateKey && cert.KeyMaterial.SecretKey)
			{
				SBKMIPCommon.TElKMIPPrivateKeyObject privateKey = new SBKMIPCommon.TElKMIPPrivateKeyObject();
				keyObject = privateKey;
				try
				{
					privateKey.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(cert.KeyMaterial.Algorithm);
					privateKey.KeyBlock.CryptographicLength = cert.KeyMaterial.Bits;
					// DSA and DH keys are sent as their component values, each with the format
					// type the code pairs with that value class. All other keys are sent as the
					// bytes from SaveSecret.
					if (cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
					{
						SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey = (SBPublicKeyCrypto.TElDSAKeyMaterial)cert.KeyMaterial;
						privateKey.KeyBlock.KeyFormatType = 8;
						privateKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPrivateKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.X);
					}
					else if (cert.KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
					{
						SBPublicKeyCrypto.TElDHKeyMaterial dhKey = (SBPublicKeyCrypto.TElDHKeyMaterial)cert.KeyMaterial;
						privateKey.KeyBlock.KeyFormatType = 12;
						privateKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDHPrivateKeyValue(dhKey.P, dhKey.G, dhKey.X);
					}
					else
					{
						privateKey.KeyBlock.KeyFormatType = 1;
						privateKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(cert.KeyMaterial.SaveSecret());
					}
					// The cast to the plaintext value class relies on EC material having taken the
					// final else branch above. The curve is added as a domain-parameter attribute
					// on that value.
					if (cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
						((SBKMIPCommon.TElKMIPPlaintextKeyValue)privateKey.KeyBlock.KeyValue).Attributes.AddCryptographicDomainParameters(0, SBKMIPCommon.__Global.KMIPEllipticCurve(((SBPublicKeyCrypto.TElECKeyMaterial)cert.KeyMaterial).Curve));
					BeginRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						// The same usage mask 911 is applied to every key this class registers or
						// generates. The name travels as a common attribute keyed by the
						// SB_OBJPROP_ID string, and HandleGetAttributesCompleted matches on that
						// same string when it reads the name back.
						template.AddCryptographicUsageMask(911);
						template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
						client.RegisterObject(4, keyObject, template, null);
						SendRequest();
					}
					finally 
					{
						obj = template;
						zE.J(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				}
				finally 
				{
					obj = keyObject;
					zE.J(ref obj);
					keyObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				// resultIds[0] is read only when lastError is empty. After a failure it could
				// still hold an identifier from an earlier cycle.
				if (zE.l(lastError))
					privateKeyId = resultIds[0];
				else
					zE.R(20971521, lastError);
			}
			// The public half is registered whenever the key material reports a public part,
			// regardless of includePrivateKey.
			if (cert.KeyMaterial.PublicKey)
			{
				SBKMIPCommon.TElKMIPPublicKeyObject publicKey = new SBKMIPCommon.TElKMIPPublicKeyObject();
				keyObject = publicKey;
				try
				{
					publicKey.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(cert.KeyMaterial.Algorithm);
					publicKey.KeyBlock.CryptographicLength = cert.KeyMaterial.Bits;
					if (cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
					{
						SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey = (SBPublicKeyCrypto.TElDSAKeyMaterial)cert.KeyMaterial;
						publicKey.KeyBlock.KeyFormatType = 9;
						publicKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPublicKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.Y);
					}
					else if (cert.KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
					{
						SBPublicKeyCrypto.TElDHKeyMaterial dhKey = (SBPublicKeyCrypto.TElDHKeyMaterial)cert.KeyMaterial;
						publicKey.KeyBlock.KeyFormatType = 13;
						publicKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDHPublicKeyValue(dhKey.P, dhKey.G, dhKey.Y);
					}
					else
					{
						publicKey.KeyBlock.KeyFormatType = 1;
						publicKey.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(cert.KeyMaterial.SavePublic());
					}
					if (cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
						((SBKMIPCommon.TElKMIPPlaintextKeyValue)publicKey.KeyBlock.KeyValue).Attributes.AddCryptographicDomainParameters(0, SBKMIPCommon.__Global.KMIPEllipticCurve(((SBPublicKeyCrypto.TElECKeyMaterial)cert.KeyMaterial).Curve));
					BeginRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
						// When a private key was registered, the public key is linked to it with
						// link type 259. The certificate step below uses type 258 in the other
						// direction.
						if (!zE.l(privateKeyId))
							template.AddLink(259, privateKeyId, 0);
						client.RegisterObject(3, keyObject, template, null);
						SendRequest();
					}
					finally 
					{
						obj = template;
						zE.J(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				}
				finally 
				{
					obj = keyObject;
					zE.J(ref obj);
					keyObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				// If the public key fails to register, the private key registered just before it
				// is removed before the error is raised.
				if (zE.l(lastError))
					publicKeyId = resultIds[0];
				else
				{
					if (!zE.l(privateKeyId))
						VY(privateKeyId);
					zE.R(20971521, lastError);
				}
			}
			// A fresh batch is started for the certificate; the transport prepared at the top is
			// reused.
			BeginRequest();
			int certSize = 0;
			// SaveToBuffer runs twice, with certData passed through zE.g using certSize after each
			// call. The resulting buffer becomes the certificate object's data, sent with
			// certificate type 1.
			cert.SaveToBuffer(ref certData, ref certSize);
			certData = zE.g(certData, certSize);
			cert.SaveToBuffer(ref certData, ref certSize);
			certData = zE.g(certData, certSize);
			keyObject = new SBKMIPCommon.TElKMIPCertificateObject(1, certData);
			string certificateId = default(string);
			try
			{
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(cert));
					template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
					// The link from the certificate to the public key goes into the template. In
					// the same batch, AddAttribute also gives the private key a type-258 link to
					// the public key, so both updates travel in one request.
					if (!zE.l(publicKeyId))
					{
						template.AddLink(258, publicKeyId, 0);
						if (!zE.l(privateKeyId))
							client.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, null);
					}
					client.RegisterObject(1, keyObject, template, null);
					SendRequest();
				}
				finally 
				{
					obj = template;
					zE.J(ref obj);
					template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
				}
				// A certificate failure removes both keys, private first and then public, before
				// the error is raised.
				if (zE.l(lastError))
					certificateId = resultIds[0];
				else
				{
					if (!zE.l(privateKeyId))
						VY(privateKeyId);
					if (!zE.l(publicKeyId))
						VY(publicKeyId);
					zE.R(20971521, lastError);
				}
			}
			finally 
			{
				obj = keyObject;
				zE.J(ref obj);
				keyObject = (SBKMIPCommon.TElKMIPObject)obj;
			}
			return certificateId;
		}
		
		/// <summary>
		/// Returns the identifier of a certificate the server issues for a public key. When keyId
		/// is empty, it first asks the server for a new key pair and certifies that pair's public
		/// key; otherwise keyId is certified directly. The subject arrives as an encoded RDN
		/// buffer, and the usage mask comes from the caller. Only algorithms that Qvc.Y maps to a
		/// value other than -1 are accepted here, unlike R, which also accepts those known only to
		/// Qvc.d.
		/// </summary>
		protected string CertifyKey(string keyId, string keyAlgorithm, string hashName, int keyLength, byte[] subject, string name, int usageMask)
		{
			string privateKeyId = null;
			string publicKeyId = null;
			if (Qvc.Y(keyAlgorithm) == -1)
				zE.R(20971523, "Unsupported key algorithm");
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			int curveId;
			object obj;
			// With no keyId, a key pair is created in its own cycle. Its identifiers come from
			// HandleCreateKeyPairCompleted, which stores the private one at [0] and the public one
			// at [1].
			if (zE.l(keyId))
			{
				PrepareTransport();
				BeginRequest();
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					template.AddCryptographicUsageMask(911);
					template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
					if (!(Qvc.Y(keyAlgorithm) == -1))
						template.AddCryptographicAlgorithm(Qvc.Y(keyAlgorithm));
					else
						template.AddCryptographicAlgorithm(Qvc.d(keyAlgorithm));
					// The curve configuration entry is mapped by Qvc.l. A result of -1 means no
					// domain parameters are sent, leaving the curve to the server's default.
					curveId = Qvc.l(curve);
					if (curveId != -1)
						template.AddCryptographicDomainParameters(0, curveId);
					// A keyLength of 0 or below omits the length attribute.
					if (keyLength > 0)
						template.AddCryptographicLength(keyLength);
					client.CreateKeyPair(template, (SBKMIPAttributes.TElKMIPTemplateAttribute)null, (SBKMIPAttributes.TElKMIPTemplateAttribute)null, (SBKMIPOperations.TElKMIPMessageExtension)null);
					SendRequest();
				}
				finally 
				{
					obj = template;
					zE.J(ref obj);
					template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
				}
				if (zE.l(lastError))
				{
					privateKeyId = resultIds[0];
					publicKeyId = resultIds[1];
				}
				else
					zE.R(20971521, lastError);
			}
			else
				publicKeyId = keyId;
			// The certify step gets a freshly prepared transport and a new batch.
			PrepareTransport();
			BeginRequest();
			template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			SBKMIPAttributes.TElKMIPCryptographicParametersAttribute parameters;
			try
			{
				template.AddCryptographicUsageMask(usageMask);
				template.AddCryptographicAlgorithm(Qvc.Y(keyAlgorithm));
				// Hashing parameters are attached only when Qvc.x recognises hashName. An
				// unrecognised name sends no hashing algorithm instead of failing.
				if (Qvc.x(hashName) != -1)
				{
					parameters = new SBKMIPAttributes.TElKMIPCryptographicParametersAttribute();
					try
					{
						parameters.HashingAlgorithm = Qvc.x(hashName);
						template.Add(parameters);
					}
					finally 
					{
						obj = parameters;
						zE.J(ref obj);
						parameters = (SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)obj;
					}
				}
				if (keyLength > 0)
					template.AddCryptographicLength(keyLength);
				// The subject is passed with an empty array as the second argument of
				// AddX509CertificateSubject.
				template.AddX509CertificateSubject(subject, new byte[][] {});
				client.Certify(publicKeyId, template, (SBKMIPOperations.TElKMIPMessageExtension)null);
				SendRequest();
			}
			finally 
			{
				obj = template;
				zE.J(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string certificateId = default(string);
			if (zE.l(lastError))
				certificateId = resultIds[0];
			else
			{
				// lastError is copied first because the VY calls below run their own SendRequest,
				// which clears lastError.
				string error = lastError;
				// Only a key pair created by this call is removed on failure. A caller-supplied
				// keyId is never removed here.
				if (zE.l(keyId))
				{
					VY(privateKeyId);
					VY(publicKeyId);
				}
				zE.R(20971521, error);
			}
			return certificateId;
		}
		
		/// <summary>
		/// Subscribed to the transport's OnGetResponse in the constructor. It rewinds the response
		/// stream to position 0, decodes it with the current encoder into a node, loads it as a
		/// response message and passes it to client.ProcessResponse, which raises the completion
		/// events. Message and node pass through zE.J even when decoding throws.
		/// </summary>
		protected void HandleGetResponse(object sender, System.IO.Stream response)
		{
			SBStreams.__Global.SetStreamPosition(response, 0L);
			SBKMIPMessage.TElKMIPResponseMessage message = new SBKMIPMessage.TElKMIPResponseMessage();
			SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
			try
			{
				encoder.Decode(response, node);
				message.LoadFromNode(node, true);
				client.ProcessResponse(message);
			}
			finally 
			{
				object obj = message;
				zE.J(ref obj);
				message = (SBKMIPMessage.TElKMIPResponseMessage)obj;
				obj = node;
				zE.J(ref obj);
				node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
			}
		}
		
		/// <summary>
		/// Message-level failures carry no per-operation status, so only lastError is set here.
		/// </summary>
		protected void HandleMessageFailed(object sender, SBKMIPOperations.TElKMIPMessageFailedResponse response)
		{
			lastError = GetResultMessage(response);
		}
		
		/// <summary>
		/// The four single-identifier handlers share one rule: a ResultStatus of 0 reassigns
		/// resultIds from zE.l(resultIds, 1) and stores the identifier at [0]; any other status
		/// stores the result message in lastError.
		/// </summary>
		protected void HandleCreateObjectCompleted(object sender, SBKMIPOperations.TElKMIPCreateResponse response)
		{
			if (response.ResultStatus == 0)
			{
				resultIds = zE.l(resultIds, 1);
				resultIds[0] = response.UniqueIdentifier;
			}
			else
				lastError = GetResultMessage(response);
		}
		
		protected void HandleCreateKeyPairCompleted(object sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// Order matters here: CertifyKey reads [1] as the public key to certify, and R
				// returns [0] as the private key identifier.
				resultIds = zE.l(resultIds, 2);
				resultIds[0] = response.PrivateKeyUniqueIdentifier;
				resultIds[1] = response.PublicKeyUniqueIdentifier;
			}
			else
				lastError = GetResultMessage(response);
		}
		
		protected void HandleCertifyCompleted(object sender, SBKMIPOperations.TElKMIPCertifyResponse response)
		{
			if (response.ResultStatus == 0)
			{
				resultIds = zE.l(resultIds, 1);
				resultIds[0] = response.UniqueIdentifier;
			}
			else
				lastError = GetResultMessage(response);
		}
		
		protected void HandleRegisterObjectCompleted(object sender, SBKMIPOperations.TElKMIPRegisterResponse response)
		{
			if (response.ResultStatus == 0)
			{
				resultIds = zE.l(resultIds, 1);
				resultIds[0] = response.UniqueIdentifier;
			}
			else
				lastError = GetResultMessage(response);
		}
		
		/// <summary>
		/// Stores every located identifier in the order the response lists them. For example, three
		/// identifiers give resultIds of length 3, which VK then adds to its list.
		/// </summary>
		protected void HandleLocateCompleted(object sender, SBKMIPOperations.TElKMIPLocateResponse response)
		{
			if (response.ResultStatus == 0)
			{
				resultIds = zE.l(resultIds, response.UniqueIdentifiersCount);
				int count = response.UniqueIdentifiersCount;
				for (int i = 0; i < count; i++)
					resultIds[i] = response[i];
			}
			else
				lastError = GetResultMessage(response);
		}
		
		protected void HandleGetObjectCompleted(object sender, SBKMIPOperations.TElKMIPGetResponse response)
		{
		}
		
		/// <summary>
		/// Reads the attributes of one object. objectState and hasDeactivationDate are reset first,
		/// so a response that lacks those attributes leaves 0 and false, which VY treats as needing
		/// no deactivation. The name is matched by comparing each common attribute's Name with the
		/// SB_OBJPROP_ID string.
		/// </summary>
		protected void HandleGetAttributesCompleted(object sender, SBKMIPOperations.TElKMIPGetAttributesResponse response)
		{
			string name = null;
			if (response.ResultStatus == 0)
			{
				objectState = 0;
				hasDeactivationDate = false;
				int objectType = -1;
				int algorithm = -1;
				int signatureAlgorithm = -1;
				int length = 0;
				int count = response.Attributes.Count;
				for (int i = 0; i < count; i++)
				{
					object attribute = response.Attributes[i];
					if (attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
						objectType = ((SBKMIPAttributes.TElKMIPObjectTypeAttribute)attribute).Value;
					else if (attribute is SBKMIPAttributes.TElKMIPCommonAttribute && SBStrUtils.__Global.StringEquals(((SBKMIPAttributes.TElKMIPCommonAttribute)attribute).Name, SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID))))
						name = ((SBKMIPAttributes.TElKMIPCommonAttribute)attribute).Value;
					else if (attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
						algorithm = ((SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)attribute).Value;
					else if (attribute is SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute)
						signatureAlgorithm = ((SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute)attribute).Value;
					else if (attribute is SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)
						length = ((SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)attribute).Value;
					else if (attribute is SBKMIPAttributes.TElKMIPStateAttribute)
						objectState = ((SBKMIPAttributes.TElKMIPStateAttribute)attribute).Value;
					else if (attribute is SBKMIPAttributes.TElKMIPDeactivationDateAttribute)
						hasDeactivationDate = true;
				}
				// During VK's batch, one Qvn is added to objects per response whose object type is
				// 1, 2, 3 or 4. Responses with any other type, or with no type attribute (-1), add
				// nothing. The type goes through Qvc.b, and -1 stands in for absent algorithms.
				if (listingObjects)
				{
					Qvn info;
					switch (objectType)
					{
						case 2:
							info = new Qvn(response.UniqueIdentifier, Qvc.b(objectType), signatureAlgorithm, algorithm, length, name);
							objects.i(info);
							break;
						
						case 3:
						case 4:
							info = new Qvn(response.UniqueIdentifier, Qvc.b(objectType), signatureAlgorithm, algorithm, length, name);
							objects.i(info);
							break;
						
						case 1:
							info = new Qvn(response.UniqueIdentifier, Qvc.b(objectType), signatureAlgorithm, algorithm, length, name);
							objects.i(info);
							break;
					}
				}
			}
			else
				lastError = GetResultMessage(response);
		}
		
		/// <summary>
		/// Success carries no data, so only a failure is recorded.
		/// </summary>
		protected void HandleDestroyObjectCompleted(object sender, SBKMIPOperations.TElKMIPDestroyResponse response)
		{
			if (response.ResultStatus != 0)
				lastError = GetResultMessage(response);
		}
		
		/// <summary>
		/// Each chunk's output is appended. For example, two chunks returning 16 and 8 bytes leave
		/// 24 bytes in resultData, in order.
		/// </summary>
		protected void HandleEncryptCompleted(object sender, SBKMIPOperations.TElKMIPEncryptResponse response)
		{
			if (response.ResultStatus == 0)
			{
				correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = SBBufferUtils.__Global.SBConcatArrays(resultData, response.Data);
			}
			else
				lastError = GetResultMessage(response);
		}
		
		protected void HandleDecryptCompleted(object sender, SBKMIPOperations.TElKMIPDecryptResponse response)
		{
			if (response.ResultStatus == 0)
			{
				correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = SBBufferUtils.__Global.SBConcatArrays(resultData, response.Data);
			}
			else
				lastError = GetResultMessage(response);
		}
		
		/// <summary>
		/// Unlike the encrypt and decrypt handlers, this one replaces resultData. With chunking,
		/// what Sign writes out is the signature data from the last response.
		/// </summary>
		protected void HandleSignCompleted(object sender, SBKMIPOperations.TElKMIPSignResponse response)
		{
			if (response.ResultStatus == 0)
			{
				correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = SBBufferUtils.__Global.CloneArray(response.SignatureData);
			}
			else
				lastError = GetResultMessage(response);
		}
		
		/// <summary>
		/// The server's indicator 1 maps to 0 and 2 maps to 2; anything else maps to 4. A failed
		/// response also maps to 4, alongside setting lastError.
		/// </summary>
		protected void HandleSignatureVerifyCompleted(object sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse response)
		{
			if (response.ResultStatus == 0)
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
			else
			{
				lastError = GetResultMessage(response);
				signatureValidationResult = 4;
			}
		}
		
		/// <summary>
		/// This and the following overrides are hooks from the base class. Each forwards to the
		/// matching owner event when owner is set and otherwise does nothing.
		/// </summary>
		protected override void v(string e, string j, string q, string u, string[] cg)
		{
			if (owner != null)
				owner.FireExternalSign(e, j, q, u, cg);
		}
		
		protected override void kN(object e, SBSSLCommon.TSBSSLExtensionDisposition j)
		{
			// Only the edSendClientAuthIdHint disposition is handled. The hint is read from the
			// HTTP client's peer extensions, and when zE.l does not hold for it, it is passed to
			// ejc.nQ and then reported to the owner as a notification.
			if (SBSSLCommon.TSBSSLExtensionDisposition.edSendClientAuthIdHint == j)
			{
				string hint = ((SBSSLCommon.TElServerSSLExtensions)((object)(transport.HTTPClient.PeerExtensions))).PSKIdentityHint;
				if (!zE.l(hint))
				{
					ejc.nQ(hint);
					if (owner != null)
						owner.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
				}
			}
		}
		
		protected override void kB(string e, string j)
		{
			if (owner != null)
				owner.FireNotification(e, j);
		}
		
		protected override void P(string e, string j, bool[] q)
		{
			if (owner != null)
				owner.FireTLSCertValidate(e, j, q);
		}
		
		protected override void kk(string e, string j)
		{
			if (owner != null)
				owner.FireTLSCertNeeded(e, j);
		}
		
		protected override void kL(string e, string j)
		{
		}
		
		protected override void kI(string e, bool[] j)
		{
			if (owner != null)
				owner.FireTLSHandshake(e, j);
		}
		
		protected override void T(string e, string j, string q, byte[] u, bool[] cg)
		{
			if (owner != null)
				owner.FireTLSEstablished(e, j, q, u, cg);
		}
		
		protected override void ky(string e)
		{
			if (owner != null)
				owner.FireTLSShutdown(e);
		}
		
		/// <summary>
		/// Both values go to the owner as one notification, joined with a semicolon, for example
		/// "a;b".
		/// </summary>
		protected override void kD(string e, string j)
		{
			if (owner != null)
				owner.FireNotification("TLSExtensions.CertificateStatus", e + ";" + j);
		}
		
		public string n()
		{
			return host;
		}
		
		public void J(string value)
		{
			host = value;
		}
		
		public int R()
		{
			return port;
		}
		
		public void Y(int value)
		{
			port = value;
		}
		
		public string b()
		{
			return userName;
		}
		
		public void K(string value)
		{
			userName = value;
		}
		
		public string t()
		{
			return password;
		}
		
		public void S(string value)
		{
			password = value;
		}
		
		public int W()
		{
			return encoderType;
		}
		
		/// <summary>
		/// Values outside 0 to 2 go to zE.R and leave encoderType unchanged. The new value takes
		/// effect at the next PrepareTransport.
		/// </summary>
		public void g(int value)
		{
			if (value >= 0 && value <= 2)
				encoderType = value;
			else
				zE.R(1048580, "Unsupported encoder type");
		}
		
		public string d()
		{
			return inputFile;
		}
		
		public void H(string value)
		{
			inputFile = value;
		}
		
		public string Y()
		{
			return dataFile;
		}
		
		public void l(string value)
		{
			dataFile = value;
		}
		
		public string C()
		{
			return outputFile;
		}
		
		public void p(string value)
		{
			outputFile = value;
		}
		
		public System.IO.Stream V()
		{
			return inputStream;
		}
		
		public void E(System.IO.Stream value)
		{
			inputStream = value;
		}
		
		public System.IO.Stream GL()
		{
			return dataStream;
		}
		
		public void O(System.IO.Stream value)
		{
			dataStream = value;
		}
		
		public System.IO.Stream GG()
		{
			return outputStream;
		}
		
		public void f(System.IO.Stream value)
		{
			outputStream = value;
		}
		
		public Qnc GS()
		{
			return pinnedCert;
		}
		
		/// <summary>
		/// Nothing happens when the same reference is assigned again. Otherwise the held Qnc is
		/// passed through zE.J and the field is then set to null in finally, even if that call
		/// throws. A non-null value is given to a new Qnc through ko, so the field never holds the
		/// caller's reference.
		/// </summary>
		public void Z(Qnc value)
		{
			if (value != pinnedCert)
			{
				if (pinnedCert != null)
				{
					try
					{
						object obj = pinnedCert;
						zE.J(ref obj);
						pinnedCert = (Qnc)obj;
					}
					finally 
					{
						pinnedCert = null;
					}
				}
				if (value != null)
				{
					pinnedCert = new Qnc();
					pinnedCert.ko((zs)value);
				}
			}
		}
		
		public ba GH()
		{
			return pinnedRequest;
		}
		
		/// <summary>
		/// Follows the same replace-then-load pattern as Z, for the pinned request used by VI.
		/// </summary>
		public void VB(ba value)
		{
			if (value != pinnedRequest)
			{
				if (pinnedRequest != null)
				{
					try
					{
						object obj = pinnedRequest;
						zE.J(ref obj);
						pinnedRequest = (ba)obj;
					}
					finally 
					{
						pinnedRequest = null;
					}
				}
				if (value != null)
				{
					pinnedRequest = new ba();
					pinnedRequest.ko((zs)value);
				}
			}
		}
		
		public QvO Go()
		{
			return objects;
		}
		
		public int GK()
		{
			return signatureValidationResult;
		}
		
		public bool GX()
		{
			return randomIV;
		}
		
		/// <summary>
		/// Besides the value, this records that RandomIV was set explicitly. From then on Encrypt
		/// and Decrypt send it in their parameters, including when it is false.
		/// </summary>
		public void VV(bool value)
		{
			randomIVSet = true;
			randomIV = value;
		}
		
		public QnT GI()
		{
			return p();
		}
		
		public void VR(QnT value)
		{
			Qf(value);
		}
		
		public QnT Gq()
		{
			return E();
		}
		
		/// <summary>
		/// Returns the named configuration values, converting each through the shared fy instance
		/// from Ly. Names not listed here fall through to base.km.
		/// </summary>
		protected override string km(string e)
		{
			if (zE.K(e, "MajorProtocolVersion"))
				return Ly().LB((long)(majorProtocolVersion));
			else if (zE.K(e, "MinorProtocolVersion"))
				return Ly().LB((long)(minorProtocolVersion));
			else if (zE.K(e, "MaximumItems"))
				return Ly().LB((long)(maximumItems));
			else if (zE.K(e, "OffsetItems"))
				return Ly().LB((long)(offsetItems));
			else if (zE.K(e, "HashAlgorithm"))
				return Ly().LB(hashAlgorithm);
			else if (zE.K(e, "IVCounterNonce"))
				return Ly().LB(ivCounterNonce);
			else if (zE.K(e, "BlockCipherMode"))
				return Ly().LB(blockCipherMode);
			else if (zE.K(e, "TagLength"))
				return Ly().LB((long)(tagLength));
			else if (zE.K(e, "PaddingMethod"))
				return Ly().LB(paddingMethod);
			else if (zE.K(e, "RandomIV"))
				return Ly().LB(GX());
			else if (zE.K(e, "Curve"))
				return Ly().LB(curve);
			else if (zE.K(e, "BlockSize"))
				return Ly().LB((long)(blockSize));
			else if (zE.K(e, "TempPath"))
				return Ly().LB(tempPath);
			else
				return base.km(e);
		}
		
		/// <summary>
		/// Parses the named configuration values through Ly(). IVCounterNonce stores its own clone
		/// of the parsed bytes, and RandomIV goes through VV so that randomIVSet is also marked.
		/// Unknown names go to base.z.
		/// </summary>
		protected override void z(string e, string j)
		{
			if (zE.K(e, "MajorProtocolVersion"))
				majorProtocolVersion = Ly().M(j);
			else if (zE.K(e, "MinorProtocolVersion"))
				minorProtocolVersion = Ly().M(j);
			else if (zE.K(e, "MaximumItems"))
				maximumItems = Ly().M(j);
			else if (zE.K(e, "OffsetItems"))
				offsetItems = Ly().M(j);
			else if (zE.K(e, "HashAlgorithm"))
				hashAlgorithm = Ly().R(j);
			else if (zE.K(e, "IVCounterNonce"))
				ivCounterNonce = SBBufferUtils.__Global.CloneArray(Ly().C(j));
			else if (zE.K(e, "BlockCipherMode"))
				blockCipherMode = Ly().R(j);
			else if (zE.K(e, "TagLength"))
				tagLength = Ly().M(j);
			else if (zE.K(e, "PaddingMethod"))
				paddingMethod = Ly().R(j);
			else if (zE.K(e, "RandomIV"))
				VV(Ly().S(j));
			else if (zE.K(e, "Curve"))
				curve = Ly().R(j);
			else if (zE.K(e, "BlockSize"))
				blockSize = Ly().M(j);
			else if (zE.K(e, "TempPath"))
				tempPath = Ly().R(j);
			else
				base.z(e, j);
		}
		
		/// <summary>
		/// Wires the transport response and every client completion event to the handlers above,
		/// then sets defaults: host localhost, port 5696, TTLV encoding, user anonymous with an
		/// empty password, protocol 1.3 and hash SHA1. It also creates the inherited eiv, eiw, eix
		/// and ejd objects that PrepareTransport and Lu use. owner is left unset when the component
		/// is not a QvG.
		/// </summary>
		public Qvw(object component, object context) : base(component, context)
		{
			if (component is QvG)
				owner = (QvG)component;
			transport = new SBKMIPTransports.TElKMIPHTTPTransport();
			transport.OnGetResponse += new SBKMIPTransports.TSBKMIPGetResponseEvent(HandleGetResponse);
			// The HTTP client is passed to U before any request is made.
			U(transport.HTTPClient);
			client = new SBKMIPClient.TElKMIPClient();
			client.OnMessageFailed += new SBKMIPClient.TSBKMIPMessageFailedEvent(HandleMessageFailed);
			client.OnCreateObjectCompleted += new SBKMIPClient.TSBKMIPCreateObjectCompletedEvent(HandleCreateObjectCompleted);
			client.OnCreateKeyPairCompleted += new SBKMIPClient.TSBKMIPCreateKeyPairCompletedEvent(HandleCreateKeyPairCompleted);
			client.OnCertifyCompleted += new SBKMIPClient.TSBKMIPCertifyCompletedEvent(HandleCertifyCompleted);
			client.OnRegisterObjectCompleted += new SBKMIPClient.TSBKMIPRegisterObjectCompletedEvent(HandleRegisterObjectCompleted);
			client.OnLocateCompleted += new SBKMIPClient.TSBKMIPLocateCompletedEvent(HandleLocateCompleted);
			client.OnGetObjectCompleted += new SBKMIPClient.TSBKMIPGetObjectCompletedEvent(HandleGetObjectCompleted);
			client.OnGetAttributesCompleted += new SBKMIPClient.TSBKMIPGetAttributesCompletedEvent(HandleGetAttributesCompleted);
			client.OnEncryptCompleted += new SBKMIPClient.TSBKMIPEncryptCompletedEvent(HandleEncryptCompleted);
			client.OnDecryptCompleted += new SBKMIPClient.TSBKMIPDecryptCompletedEvent(HandleDecryptCompleted);
			client.OnSignCompleted += new SBKMIPClient.TSBKMIPSignCompletedEvent(HandleSignCompleted);
			client.OnSignatureVerifyCompleted += new SBKMIPClient.TSBKMIPSignatureVerifyCompletedEvent(HandleSignatureVerifyCompleted);
			client.OnDestroyObjectCompleted += new SBKMIPClient.TSBKMIPDestroyObjectCompletedEvent(HandleDestroyObjectCompleted);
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
			pinnedCert = null;
			pinnedRequest = null;
			lastError = "";
			resultIds = null;
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			// 1 is the verification result before any verify has completed; the handler later
			// writes only 0, 2 or 4.
			signatureValidationResult = 1;
			objects = new QvO();
			listingObjects = false;
			majorProtocolVersion = 1;
			minorProtocolVersion = 3;
			maximumItems = 0;
			offsetItems = 0;
			hashAlgorithm = "SHA1";
			ivCounterNonce = SBUtils.__Global.EmptyArray();
			blockCipherMode = "";
			tagLength = 0;
			paddingMethod = "";
			randomIVSet = false;
			randomIV = false;
			curve = "";
			blockSize = 0;
			tempPath = "";
			eiv = new Dv();
			eiw = new Db();
			eix = new zQ();
			ejd = new QOQ();
			QOy.f().Q();
		}
		
		/// <summary>
		/// Passes every object this instance created through zE.J and calls base.Lu last. Objects
		/// that may never have been created, namely the encoder and the two pinned items, are
		/// checked for null first.
		/// </summary>
		public override void Lu()
		{
			object obj = transport;
			zE.J(ref obj);
			transport = (SBKMIPTransports.TElKMIPHTTPTransport)obj;
			obj = client;
			zE.J(ref obj);
			client = (SBKMIPClient.TElKMIPClient)obj;
			obj = objects;
			zE.J(ref obj);
			objects = (QvO)obj;
			obj = eiv;
			zE.J(ref obj);
			eiv = (Dv)obj;
			obj = eiw;
			zE.J(ref obj);
			eiw = (Db)obj;
			obj = eix;
			zE.J(ref obj);
			eix = (zQ)obj;
			obj = ejd;
			zE.J(ref obj);
			ejd = (QOQ)obj;
			if (encoder != null)
			{
				obj = encoder;
				zE.J(ref obj);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
			}
			if (pinnedCert != null)
			{
				obj = pinnedCert;
				zE.J(ref obj);
				pinnedCert = (Qnc)obj;
			}
			if (pinnedRequest != null)
			{
				obj = pinnedRequest;
				zE.J(ref obj);
				pinnedRequest = (ba)obj;
			}
			base.Lu();
		}
		
		/// <summary>
		/// Parses the DN text into an RDN and certifies with its encoded buffer. The usage mask
		/// comes from GetCertificateKeyUsage called with null, since no certificate is involved. An
		/// empty keyId makes CertifyKey generate a key pair first.
		/// </summary>
		[zf("GenerateCert")]
		public string B(string keyId, string keyAlgorithm, string hashName, int keyLength, string subject, string name)
		{
			SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
			try
			{
				rdn.LoadFromDNString(subject, true);
				return CertifyKey(keyId, keyAlgorithm, hashName, keyLength, rdn.SaveToBuffer(), name, SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
			}
			finally 
			{
				object obj = rdn;
				zE.J(ref obj);
				rdn = (SBRDN.TElRelativeDistinguishedName)obj;
			}
		}
		
		/// <summary>
		/// Has the server issue a certificate from the pinned request. Certify is called with an
		/// empty identifier, 2, and the value of pinnedRequest.a(). The usage mask is derived from
		/// pinnedRequest.y, and the new certificate's identifier is returned.
		/// </summary>
		[zf("GenerateCertFromRequest")]
		public string VI(string name)
		{
			if (pinnedRequest == null)
				zE.R(1048578, "This operation requires a certificate request to be pinned");
			PrepareTransport();
			BeginRequest();
			SBKMIPAttributes.TElKMIPTemplateAttribute template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			object obj;
			try
			{
				template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateRequesKeyUsage(pinnedRequest.y));
				template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
				client.Certify("", 2, pinnedRequest.a(), template, (SBKMIPOperations.TElKMIPMessageExtension)null);
				SendRequest();
			}
			finally 
			{
				obj = template;
				zE.J(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string certificateId = default(string);
			if (zE.l(lastError))
				certificateId = resultIds[0];
			else
				zE.R(20971521, lastError);
			return certificateId;
		}
		
		/// <summary>
		/// Reuses the pinned certificate's settings: GT(), GZ() and lX() fill the keyAlgorithm,
		/// hashName and keyLength arguments, and its subject RDN and key usage are passed along.
		/// With an empty keyId, CertifyKey creates a new key pair for the certificate.
		/// </summary>
		[zf("GenerateCertFromPinned")]
		public string BA(string keyId, string name)
		{
			if (pinnedCert == null)
				zE.R(1048578, "The locked certificate is not assigned");
			return CertifyKey(keyId, pinnedCert.GT(), pinnedCert.GZ(), pinnedCert.lX(), pinnedCert.A.SubjectRDN.SaveToBuffer(), name, SBKMIPCommon.__Global.GetCertificateKeyUsage(pinnedCert.A));
		}
		
		/// <summary>
		/// Algorithms known to Qvc.Y create a key pair and return the private key identifier from
		/// resultIds[0]. Those known only to Qvc.d create a single object of type 2 and return its
		/// identifier. A name unknown to both goes to zE.R before any request is made.
		/// </summary>
		[zf("GenerateKey")]
		public string R(string keyAlgorithm, int keyLength, string name)
		{
			if (Qvc.Y(keyAlgorithm) == -1 && Qvc.d(keyAlgorithm) == -1)
				zE.R(20971523, "Unsupported key algorithm");
			PrepareTransport();
			BeginRequest();
			SBKMIPAttributes.TElKMIPTemplateAttribute template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			int curveId;
			object obj;
			try
			{
				template.AddCryptographicUsageMask(911);
				template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
				if (!(Qvc.Y(keyAlgorithm) == -1))
					template.AddCryptographicAlgorithm(Qvc.Y(keyAlgorithm));
				else
					template.AddCryptographicAlgorithm(Qvc.d(keyAlgorithm));
				curveId = Qvc.l(curve);
				if (curveId != -1)
					template.AddCryptographicDomainParameters(0, curveId);
				if (keyLength > 0)
					template.AddCryptographicLength(keyLength);
				if (!(Qvc.Y(keyAlgorithm) == -1))
					client.CreateKeyPair(template, (SBKMIPAttributes.TElKMIPTemplateAttribute)null, (SBKMIPAttributes.TElKMIPTemplateAttribute)null, (SBKMIPOperations.TElKMIPMessageExtension)null);
				else
					client.CreateObject(2, template, (SBKMIPOperations.TElKMIPMessageExtension)null);
				SendRequest();
			}
			finally 
			{
				obj = template;
				zE.J(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string keyId = default(string);
			if (zE.l(lastError))
				keyId = resultIds[0];
			else
				zE.R(20971521, lastError);
			return keyId;
		}
		
		/// <summary>
		/// Loads a certificate, with the password when one is needed, from exactly one of inputFile
		/// or inputStream, then registers it through RegisterCertificate. A nonzero load result is
		/// passed straight to zE.R as the error code. The certificate object passes through zE.J
		/// afterwards, whatever the outcome.
		/// </summary>
		[zf("AddCertificate")]
		public string J(string certPassword, bool includePrivateKey, string name)
		{
			if (zE.l(inputFile) && inputStream == null)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(inputFile) && !(inputStream == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
				zE.R(20971522, "The input file does not exist");
			SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			try
			{
				int result;
				if (!zE.l(inputFile))
					result = cert.LoadFromFileAuto(inputFile, certPassword);
				else
					result = cert.LoadFromStreamAuto(inputStream, certPassword, 0);
				if (result != 0)
					zE.R(result, "Failed to load the certificate");
				return RegisterCertificate(cert, includePrivateKey, name);
			}
			finally 
			{
				object obj = cert;
				zE.J(ref obj);
				cert = (SBX509.TElX509Certificate)obj;
			}
		}
		
		/// <summary>
		/// Registers the pinned certificate through the same three-step path, casting the pinned
		/// item's A to an X.509 certificate.
		/// </summary>
		[zf("AddPinned")]
		public string Bv(bool includePrivateKey, string name)
		{
			if (pinnedCert == null)
				zE.R(1048578, "This operation requires a certificate to be pinned");
			return RegisterCertificate((SBX509.TElX509Certificate)pinnedCert.A, includePrivateKey, name);
		}
		
		/// <summary>
		/// Reads the key bytes and tries each parser in turn: symmetric, RSA private, RSA public,
		/// DSA private, DSA public, EC private, EC public. Each failed attempt's exception is
		/// swallowed, and the first parser that loads decides the object type and key format.
		/// objectType starts at 9 but is always replaced by 2, 3 or 4 before registration, because
		/// nothing is registered unless some parser loaded. When none does, the code passed to zE.R
		/// is "Invalid key".
		/// </summary>
		[zf("AddKey")]
		public string VJ(string name)
		{
			if (zE.l(inputFile) && inputStream == null)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(inputFile) && !(inputStream == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
				zE.R(20971522, "The input file does not exist");
			PrepareTransport();
			System.IO.Stream stream;
			byte[] keyData;
			object obj;
			if (!zE.l(inputFile))
			{
				stream = Qys.V(inputFile);
				try
				{
					keyData = SBStreams.__Global.StreamReadAll(stream);
				}
				finally 
				{
					obj = stream;
					zE.J(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			else
			{
				// The caller's stream is read but not passed through zE.J, unlike a stream the
				// method opens itself.
				stream = inputStream;
				keyData = SBStreams.__Global.StreamReadAll(stream);
			}
			bool loaded = false;
			SBKMIPCommon.TElKMIPObject keyObject = null;
			int objectType = 9;
			SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				try
				{
					// A null keyData is loaded with length 0 instead of dereferencing it.
					symmetricKey.Load(keyData, 0, (keyData != null) ? keyData.Length : 0);
					objectType = 2;
					SBKMIPCommon.TElKMIPSymmetricKeyObject symmetricObject = new SBKMIPCommon.TElKMIPSymmetricKeyObject();
					keyObject = symmetricObject;
					symmetricObject.KeyBlock.KeyFormatType = 1;
					symmetricObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(symmetricKey.Algorithm);
					symmetricObject.KeyBlock.CryptographicLength = symmetricKey.Bits;
					symmetricObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(symmetricKey.Key);
					loaded = true;
				}
				catch (System.Exception)
				{
				}
			}
			finally 
			{
				obj = symmetricKey;
				zE.J(ref obj);
				symmetricKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
			}
			SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
			SBKMIPCommon.TElKMIPPrivateKeyObject privateObject;
			SBKMIPCommon.TElKMIPPublicKeyObject publicObject;
			if (!loaded)
			{
				keyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
				try
				{
					try
					{
						keyMaterial.LoadSecret(keyData, 0, (keyData != null) ? keyData.Length : 0);
						objectType = 4;
						privateObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
						keyObject = privateObject;
						// RSA keys are registered as the original input bytes with format type 3.
						// DSA and EC keys are sent as their component values, each with its own
						// format type.
						privateObject.KeyBlock.KeyFormatType = 3;
						privateObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
						privateObject.KeyBlock.CryptographicLength = keyMaterial.Bits;
						privateObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyData);
						loaded = true;
					}
					catch (System.Exception)
					{
					}
					if (!loaded)
					{
						try
						{
							keyMaterial.LoadPublic(keyData, 0, (keyData != null) ? keyData.Length : 0);
							objectType = 3;
							publicObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
							keyObject = publicObject;
							publicObject.KeyBlock.KeyFormatType = 3;
							publicObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
							publicObject.KeyBlock.CryptographicLength = keyMaterial.Bits;
							publicObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyData);
							loaded = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally 
				{
					obj = keyMaterial;
					zE.J(ref obj);
					keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
				}
			}
			if (!loaded)
			{
				SBPublicKeyCrypto.TElDSAKeyMaterial dsaKey = new SBPublicKeyCrypto.TElDSAKeyMaterial();
				keyMaterial = dsaKey;
				try
				{
					try
					{
						keyMaterial.LoadSecret(keyData, 0, (keyData != null) ? keyData.Length : 0);
						objectType = 4;
						privateObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
						keyObject = privateObject;
						privateObject.KeyBlock.KeyFormatType = 8;
						privateObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
						privateObject.KeyBlock.CryptographicLength = keyMaterial.Bits;
						privateObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPrivateKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.X);
						loaded = true;
					}
					catch (System.Exception)
					{
					}
					if (!loaded)
					{
						try
						{
							keyMaterial.LoadPublic(keyData, 0, (keyData != null) ? keyData.Length : 0);
							objectType = 3;
							publicObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
							keyObject = publicObject;
							publicObject.KeyBlock.KeyFormatType = 9;
							publicObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
							publicObject.KeyBlock.CryptographicLength = keyMaterial.Bits;
							publicObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPublicKeyValue(dsaKey.P, dsaKey.Q, dsaKey.G, dsaKey.Y);
							loaded = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally 
				{
					obj = keyMaterial;
					zE.J(ref obj);
					keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
				}
			}
			int curveId;
			if (!loaded)
			{
				SBPublicKeyCrypto.TElECKeyMaterial ecKey = new SBPublicKeyCrypto.TElECKeyMaterial();
				keyMaterial = ecKey;
				try
				{
					// The curve configuration entry is applied before loading, for inputs that
					// need a curve supplied to be read.
					curveId = Qvc.l(curve);
					if (curveId != -1)
						ecKey.Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP(curveId);
					try
					{
						keyMaterial.LoadSecret(keyData, 0, (keyData != null) ? keyData.Length : 0);
						objectType = 4;
						privateObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
						keyObject = privateObject;
						privateObject.KeyBlock.KeyFormatType = 20;
						privateObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
						privateObject.KeyBlock.CryptographicLength = keyMaterial.Bits;
						privateObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentECPrivateKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(ecKey.Curve), ecKey.D);
						loaded = true;
					}
					catch (System.Exception)
					{
					}
					if (!loaded)
					{
						try
						{
							keyMaterial.LoadPublic(keyData, 0, (keyData != null) ? keyData.Length : 0);
							objectType = 3;
							publicObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
							keyObject = publicObject;
							publicObject.KeyBlock.KeyFormatType = 21;
							publicObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(keyMaterial.Algorithm);
							publicObject.KeyBlock.CryptographicLength = keyMaterial.Bits;
							publicObject.KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentECPublicKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(ecKey.Curve), ecKey.Q);
							loaded = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally 
				{
					obj = keyMaterial;
					zE.J(ref obj);
					keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
				}
			}
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			string keyId = default(string);
			if (loaded)
			{
				BeginRequest();
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					template.AddCryptographicUsageMask(911);
					template.AddCommonAttribute(SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID)), name);
					client.RegisterObject(objectType, keyObject, template, null);
					SendRequest();
				}
				finally 
				{
					obj = template;
					zE.J(ref obj);
					template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
				}
				if (zE.l(lastError))
					keyId = resultIds[0];
				else
					zE.R(20971521, lastError);
			}
			else
				zE.R(20971524, "Invalid key");
			return keyId;
		}
		
		/// <summary>
		/// Removes an object in up to three cycles. It first reads State and Deactivation Date,
		/// then, if objectState is 2, sets a deactivation date one minute before now, modifying the
		/// existing date or adding one. Finally it destroys the object. Any failed cycle goes to
		/// zE.R before the next starts. RegisterCertificate and CertifyKey also use it to roll
		/// back.
		/// </summary>
		[zf("Remove")]
		public void VY(string objectId)
		{
			string[] attributeNames = null;
			if (zE.l(objectId))
				zE.R(1048577, "No unique identified specified");
			PrepareTransport();
			BeginRequest();
			SBUtils.__Global.SetLength(ref attributeNames, 2);
			attributeNames[0] = "State";
			attributeNames[1] = "Deactivation Date";
			client.GetAttributes(objectId, attributeNames, null);
			SendRequest();
			if (!zE.l(lastError))
				zE.R(20971521, lastError);
			if (objectState == 2)
			{
				PrepareTransport();
				BeginRequest();
				// Subtracting a minute puts the date already in the past when the server receives
				// it.
				SBKMIPAttributes.TElKMIPAttribute deactivation = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
				try
				{
					if (hasDeactivationDate)
						client.ModifyAttribute(deactivation, objectId, null);
					else
						client.AddAttribute(deactivation, objectId, null);
					SendRequest();
				}
				finally 
				{
					object obj = deactivation;
					zE.J(ref obj);
					deactivation = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
				if (!zE.l(lastError))
					zE.R(20971521, lastError);
			}
			PrepareTransport();
			BeginRequest();
			client.DestroyObject(objectId, null);
			SendRequest();
			if (!zE.l(lastError))
				zE.R(20971521, lastError);
		}
		
		/// <summary>
		/// Rebuilds objects from scratch. The bitmask values 1, 2, 4 and 8 each run a separate
		/// Locate cycle, and their identifiers are pooled in ids. For example, 5 runs the 1 and 4
		/// lookups. A value of 0 or below runs one unfiltered Locate. All pooled identifiers are
		/// then queried in a single batch of GetAttributes items.
		/// </summary>
		[zf("GetList")]
		public void VK(int objectTypes)
		{
			string[] attributeNames = null;
			objects.Clear();
			PrepareTransport();
			SBStringList.TElStringList ids = new SBStringList.TElStringList();
			try
			{
				if (objectTypes > 0)
				{
					if ((objectTypes & 1) != 0)
					{
						LocateObjects(1);
						if (zE.l(lastError))
						{
							// resultIds may be null if no Locate has ever succeeded on this
							// instance, so the count guards the copy.
							int count = (resultIds != null) ? resultIds.Length : 0;
							for (int i = 0; i < count; i++)
								ids.Add(resultIds[i]);
						}
						else
							zE.R(20971521, lastError);
					}
					if ((objectTypes & 2) != 0)
					{
						LocateObjects(2);
						if (zE.l(lastError))
						{
							int count = (resultIds != null) ? resultIds.Length : 0;
							for (int i = 0; i < count; i++)
								ids.Add(resultIds[i]);
						}
						else
							zE.R(20971521, lastError);
					}
					if ((objectTypes & 4) != 0)
					{
						LocateObjects(4);
						if (zE.l(lastError))
						{
							int count = (resultIds != null) ? resultIds.Length : 0;
							for (int i = 0; i < count; i++)
								ids.Add(resultIds[i]);
						}
						else
							zE.R(20971521, lastError);
					}
					if ((objectTypes & 8) != 0)
					{
						LocateObjects(8);
						if (zE.l(lastError))
						{
							int count = (resultIds != null) ? resultIds.Length : 0;
							for (int i = 0; i < count; i++)
								ids.Add(resultIds[i]);
						}
						else
							zE.R(20971521, lastError);
					}
				}
				else
				{
					LocateObjects(0);
					if (zE.l(lastError))
					{
						int count = (resultIds != null) ? resultIds.Length : 0;
						for (int i = 0; i < count; i++)
							ids.Add(resultIds[i]);
					}
					else
						zE.R(20971521, lastError);
				}
				// With no identifiers, no attribute request is sent and objects stays empty.
				if (ids.Count > 0)
				{
					// The flag makes HandleGetAttributesCompleted append entries. It is cleared in
					// finally so that VY's later attribute reads never add to the list.
					listingObjects = true;
					try
					{
						attributeNames = zE.l(attributeNames, 5);
						attributeNames[0] = "Object Type";
						attributeNames[1] = "Digital Signature Algorithm";
						attributeNames[2] = "Cryptographic Algorithm";
						attributeNames[3] = "Cryptographic Length";
						attributeNames[4] = SBUtils.__Global.StringOfBytes((byte[])(SBCryptoProv.__Global.SB_OBJPROP_ID));
						BeginRequest();
						int idCount = ids.Count;
						for (int i = 0; i < idCount; i++)
							client.GetAttributes(ids[i], attributeNames, null);
						SendRequest();
						if (!zE.l(lastError))
							zE.R(20971521, lastError);
					}
					finally 
					{
						listingObjects = false;
					}
				}
			}
			finally 
			{
				object obj = ids;
				zE.J(ref obj);
				ids = (SBStringList.TElStringList)obj;
			}
		}
		
		/// <summary>
		/// Signs the input data with keyId and writes the signature to exactly one of outputFile or
		/// outputStream. With a positive blockSize the data goes in chunks flagged as first and
		/// last, each carrying the correlation value from the previous response. Output is written
		/// only when lastError is empty at the end; otherwise its text goes to zE.R.
		/// </summary>
		[zf("Sign")]
		public void Vu(string keyId)
		{
			if (zE.l(keyId))
				zE.R(1048577, "No unique identified specified");
			if (zE.l(inputFile) && inputStream == null)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(inputFile) && !(inputStream == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
				zE.R(20971522, "The input file does not exist");
			if (zE.l(outputFile) && outputStream == null)
				zE.R(1048578, "Neither output filename nor output stream have been provided");
			if (!zE.l(outputFile) && !(outputStream == null))
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			System.IO.Stream stream;
			byte[] data;
			object obj;
			if (!zE.l(inputFile))
			{
				stream = Qys.V(inputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally 
				{
					obj = stream;
					zE.J(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			else
			{
				stream = inputStream;
				data = SBStreams.__Global.StreamReadAll(stream);
			}
			PrepareTransport();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int dataLength = (data != null) ? data.Length : 0;
			int offset = 0;
			bool done;
			do
			{
				bool firstChunk = false;
				bool lastChunk = false;
				// chunkLength starts as the full data length, which the last-chunk test below
				// compares against. For example, with blockSize 100 and 250 bytes: offset 0 gives
				// the first flag and 100 bytes; offset 100 gives no flag since 200 < 250; offset
				// 200 gives the last flag and min(100, 50) = 50 bytes.
				int chunkLength = dataLength;
				if (blockSize > 0 && offset == 0 && blockSize < chunkLength)
					firstChunk = true;
				if (blockSize > 0 && offset != 0 && offset + blockSize >= chunkLength)
					lastChunk = true;
				BeginRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						// The configured hash name, SHA1 by default, is mapped by QOG.Ys and then
						// by KMIPHashAlgorithm for every chunk.
						parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(QOG.Ys(hashAlgorithm));
						if (blockSize > 0)
						{
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long)(dataLength - offset));
							client.Sign(keyId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkLength), correlationValue, firstChunk, lastChunk, null);
						}
						else
							client.Sign(keyId, parameters, data, correlationValue, firstChunk, lastChunk, null);
						// Offset moves forward before the request is sent, so a failed chunk still
						// ends the loop through the lastError test below.
						offset += chunkLength;
						SendRequest();
					}
					catch (System.Exception ex)
					{
						lastError = ex.Message;
						// The break leaves the do-loop after the finally block has passed the
						// parameters through zE.J.
						break;
					}
				}
				finally 
				{
					obj = parameters;
					zE.J(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				// The loop repeats only while data remains and zE.l(lastError) holds. Empty input
				// sends one request with no data and then stops, because 0 < 0 is false.
				done = offset < dataLength ? !zE.l(lastError) : true;
			}
			while (!done);
			if (zE.l(lastError))
			{
				System.IO.Stream output;
				if (!zE.l(outputFile))
				{
					output = Qys.b(outputFile);
					try
					{
						SBStreams.__Global.StreamWrite(output, resultData);
					}
					finally 
					{
						obj = output;
						zE.J(ref obj);
						output = (System.IO.Stream)obj;
					}
				}
				else
				{
					output = outputStream;
					SBStreams.__Global.StreamWrite(output, resultData);
				}
			}
			else
				zE.R(20971521, lastError);
		}
		
		/// <summary>
		/// Sends one SignatureVerify request carrying the whole data and the whole signature, with
		/// no chunking. The signature comes from the input source and the signed data from the data
		/// source. The outcome is left in signatureValidationResult for GK. zE.R is called only
		/// when the request itself reports an error, not when the signature is merely invalid.
		/// </summary>
		[zf("Verify")]
		public void Vq(string keyId)
		{
			if (zE.l(keyId))
				zE.R(1048577, "No unique identified specified");
			if (zE.l(inputFile) && inputStream == null)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(inputFile) && !(inputStream == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
				zE.R(20971522, "The input file does not exist");
			if (zE.l(dataFile) && dataStream == null)
				zE.R(1048578, "Neither data filename nor a data stream have been provided");
			if (!zE.l(dataFile) && !(dataStream == null))
				zE.R(1048578, "Either data filename or data stream should be specified, but not both");
			if (!zE.l(dataFile) && !System.IO.File.Exists(dataFile))
				zE.R(20971522, "Data file does not exist");
			// The result is reset to 1 before any reading, so GK reports 1 if the request never
			// completes.
			signatureValidationResult = 1;
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			System.IO.Stream signatureSource;
			byte[] signature;
			object obj;
			if (!zE.l(inputFile))
			{
				signatureSource = Qys.V(inputFile);
				try
				{
					signature = SBStreams.__Global.StreamReadAll(signatureSource);
				}
				finally 
				{
					obj = signatureSource;
					zE.J(ref obj);
					signatureSource = (System.IO.Stream)obj;
				}
			}
			else
			{
				signatureSource = inputStream;
				signature = SBStreams.__Global.StreamReadAll(signatureSource);
			}
			System.IO.Stream dataSource;
			byte[] data;
			if (!zE.l(dataFile))
			{
				dataSource = Qys.V(dataFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(dataSource);
				}
				finally 
				{
					obj = dataSource;
					zE.J(ref obj);
					dataSource = (System.IO.Stream)obj;
				}
			}
			else
			{
				dataSource = dataStream;
				data = SBStreams.__Global.StreamReadAll(dataSource);
			}
			PrepareTransport();
			BeginRequest();
			SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			try
			{
				parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(QOG.Ys(hashAlgorithm));
				client.SignatureVerify(keyId, parameters, data, signature, null, false, false, null);
				SendRequest();
			}
			finally 
			{
				obj = parameters;
				zE.J(ref obj);
				parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
			}
			if (!zE.l(lastError))
				zE.R(20971521, lastError);
		}
		
		/// <summary>
		/// Encrypts with keyId using the same chunked loop as Sign. Each chunk's ciphertext is
		/// appended to resultData and the whole is written at the end. Block cipher mode, padding,
		/// tag length and RandomIV are sent only when configured, so the server's defaults apply
		/// otherwise. The same ivCounterNonce is passed with every chunk.
		/// </summary>
		[zf("Encrypt")]
		public void VS(string keyId)
		{
			if (zE.l(keyId))
				zE.R(1048577, "No unique identified specified");
			if (zE.l(inputFile) && inputStream == null)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(inputFile) && !(inputStream == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
				zE.R(20971522, "The input file does not exist");
			if (zE.l(outputFile) && outputStream == null)
				zE.R(1048578, "Neither output filename nor output stream have been provided");
			if (!zE.l(outputFile) && !(outputStream == null))
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			System.IO.Stream stream;
			byte[] data;
			object obj;
			if (!zE.l(inputFile))
			{
				stream = Qys.V(inputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally 
				{
					obj = stream;
					zE.J(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			else
			{
				stream = inputStream;
				data = SBStreams.__Global.StreamReadAll(stream);
			}
			PrepareTransport();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int dataLength = (data != null) ? data.Length : 0;
			int offset = 0;
			bool done;
			do
			{
				bool firstChunk = false;
				bool lastChunk = false;
				int chunkLength = dataLength;
				if (blockSize > 0 && offset == 0 && blockSize < chunkLength)
					firstChunk = true;
				if (blockSize > 0 && offset != 0 && offset + blockSize >= chunkLength)
					lastChunk = true;
				BeginRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						// Qvc.U and Qvc.J map the configured mode and padding names. Empty names
						// send no value.
						if (!zE.l(blockCipherMode))
							parameters.BlockCipherMode = Qvc.U(blockCipherMode);
						if (!zE.l(paddingMethod))
							parameters.PaddingMethod = Qvc.J(paddingMethod);
						if (tagLength > 0)
							parameters.TagLength = tagLength;
						if (randomIVSet)
							parameters.RandomIV = randomIV;
						if (blockSize > 0)
						{
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long)(dataLength - offset));
							client.Encrypt(keyId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkLength), ivCounterNonce, correlationValue, firstChunk, lastChunk, null);
						}
						else
							client.Encrypt(keyId, parameters, data, ivCounterNonce, correlationValue, firstChunk, lastChunk, null);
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
					obj = parameters;
					zE.J(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				done = offset < dataLength ? !zE.l(lastError) : true;
			}
			while (!done);
			if (zE.l(lastError))
			{
				System.IO.Stream output;
				if (!zE.l(outputFile))
				{
					output = Qys.b(outputFile);
					try
					{
						SBStreams.__Global.StreamWrite(output, resultData);
					}
					finally 
					{
						obj = output;
						zE.J(ref obj);
						output = (System.IO.Stream)obj;
					}
				}
				else
				{
					output = outputStream;
					SBStreams.__Global.StreamWrite(output, resultData);
				}
			}
			else
				zE.R(20971521, lastError);
		}
		
		/// <summary>
		/// Mirrors VS with Decrypt. Plaintext from every chunk is appended to resultData, and the
		/// same parameter rules and chunk flags apply.
		/// </summary>
		[zf("Decrypt")]
		public void Vm(string keyId)
		{
			if (zE.l(keyId))
				zE.R(1048577, "No unique identified specified");
			if (zE.l(inputFile) && inputStream == null)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(inputFile) && !(inputStream == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
				zE.R(20971522, "The input file does not exist");
			if (zE.l(outputFile) && outputStream == null)
				zE.R(1048578, "Neither output filename nor output stream have been provided");
			if (!zE.l(outputFile) && !(outputStream == null))
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			System.IO.Stream stream;
			byte[] data;
			object obj;
			if (!zE.l(inputFile))
			{
				stream = Qys.V(inputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally 
				{
					obj = stream;
					zE.J(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			else
			{
				stream = inputStream;
				data = SBStreams.__Global.StreamReadAll(stream);
			}
			PrepareTransport();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int dataLength = (data != null) ? data.Length : 0;
			int offset = 0;
			bool done;
			do
			{
				bool firstChunk = false;
				bool lastChunk = false;
				int chunkLength = dataLength;
				if (blockSize > 0 && offset == 0 && blockSize < chunkLength)
					firstChunk = true;
				if (blockSize > 0 && offset != 0 && offset + blockSize >= chunkLength)
					lastChunk = true;
				BeginRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!zE.l(blockCipherMode))
							parameters.BlockCipherMode = Qvc.U(blockCipherMode);
						if (!zE.l(paddingMethod))
							parameters.PaddingMethod = Qvc.J(paddingMethod);
						if (tagLength > 0)
							parameters.TagLength = tagLength;
						if (randomIVSet)
							parameters.RandomIV = randomIV;
						if (blockSize > 0)
						{
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long)(dataLength - offset));
							client.Decrypt(keyId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkLength), ivCounterNonce, correlationValue, firstChunk, lastChunk, null);
						}
						else
							client.Decrypt(keyId, parameters, data, ivCounterNonce, correlationValue, firstChunk, lastChunk, null);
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
					obj = parameters;
					zE.J(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				done = offset < dataLength ? !zE.l(lastError) : true;
			}
			while (!done);
			if (zE.l(lastError))
			{
				System.IO.Stream output;
				if (!zE.l(outputFile))
				{
					output = Qys.b(outputFile);
					try
					{
						SBStreams.__Global.StreamWrite(output, resultData);
					}
					finally 
					{
						obj = output;
						zE.J(ref obj);
						output = (System.IO.Stream)obj;
					}
				}
				else
				{
					output = outputStream;
					SBStreams.__Global.StreamWrite(output, resultData);
				}
			}
			else
				zE.R(20971521, lastError);
		}
		
		/// <summary>
		/// Exposes the encoder type as a named property, going through g so that the 0 to 2 range
		/// check applies.
		/// </summary>
		[zJ("KMIPEncoderType")]
		public int aa_
		{
			get 
			{
				return W();
			}
			
			set
			{
				g(value);
			}
		}
		
		/// <summary>
		/// Every instance returns the same static fy object, which km and z use to convert
		/// configuration values.
		/// </summary>
		public override zp.GL Ly()
		{
			return Qvw.fy.B;
		}

		/// <summary>
		/// Factory and descriptor paired with Qvw: Lr reports the type, and kF builds a new Qvw
		/// from the component and context arguments.
		/// </summary>
		public class fy : QOT.Gz
		{
			internal static readonly Qvw.fy B;

			public fy()
			{
			}
			
			public override Type Lr()
			{
				return typeof(Qvw);
			}
			
			/// <summary>
			/// The static constructor creates the single shared instance that Ly returns.
			/// </summary>
			static fy()
			{
				B = new Qvw.fy();
			}
			
			public override object kF(object e, object j)
			{
				return new Qvw(e, j);
			}
			
			public override void Lz()
			{
				base.Lz();
			}
			
			public override void IF()
			{
				base.IF();
			}
		}
	}
	#endregion
	
}
