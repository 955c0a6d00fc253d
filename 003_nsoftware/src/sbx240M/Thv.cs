/*
 * Wraps a KMIP client so a caller can create, register, list, read, change, activate, deactivate
 * and remove objects on a key server, and run sign, verify, encrypt and decrypt there. Most public
 * operations follow one path. StartRequest opens a request and adds the password credential,
 * operations are queued on the client, and PerformOperation encodes the message through GetEncoder
 * and hands it to SendRequest. SendRequest ships it over a new TLS or HTTP transport. The
 * transport passes the reply to HandleGetResponse, which decodes it for the client; the completion
 * handlers attached in ResetState then write results into shared fields such as uniqueIds,
 * objects, resultData, the pinned certificate or key, and lastError. Because SendRequest clears
 * lastError first and the handlers set it only on failure, each operation tests lastError right
 * after PerformOperation.
 */
namespace sbx240M {
	
	/// <summary>
	/// Holds the KMIP session settings, the input and output sources for the crypto operations, and
	/// the result state that the event handlers fill and the public methods read after each
	/// exchange.
	/// </summary>
	[Jv("KMIPClient", 4866, "")]
	public class Thv : TTs {
		/// <summary>
		/// Receives request, response, TLS and notification events; it is set only in the
		/// constructor when the owner is a Thy, and every Fire call first checks it for null.
		/// </summary>
		protected Thy eventSink;
		/// <summary>
		/// Rebuilt by ResetState with all completion handlers attached; operations are queued on it
		/// between StartRequest and PerformOperation.
		/// </summary>
		protected SBKMIPClient.TElKMIPClient client;
		/// <summary>
		/// Created anew by SendRequest for each exchange and released in its finally block; iW
		/// reads it during the handshake to reach the HTTP client's peer extensions.
		/// </summary>
		protected SBKMIPTransports.TElKMIPTransport transport;
		/// <summary>
		/// Cached by GetEncoder and replaced only when encoding asks for a different encoder class;
		/// the same instance decodes replies in HandleGetResponse.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;
		protected string baseUrl;
		protected string userName;
		protected string password;
		
		/// <summary>
		/// Picks the wire format: 1 for the XML encoder, 2 for JSON and any other value for TTLV;
		/// Wg stores only 0 to 2, and kmip or kmips URLs demand 0.
		/// </summary>
		protected int encoding;
		/// <summary>
		/// The last bytes sent, kept for the request event; they come from the encoded message or,
		/// for CustomRequest, from the caller's bytes.
		/// </summary>
		protected byte[] requestBytes;
		/// <summary>
		/// Raw reply of the last exchange; SendRequest empties it before sending, HandleGetResponse
		/// fills it, and CustomRequest returns it directly.
		/// </summary>
		protected byte[] responseBytes;
		/// <summary>
		/// Input for Sign, Encrypt and Decrypt, and the signature for Verify, counted only when
		/// non-empty; exactly one of inputFile, inputStream and these bytes may be set.
		/// </summary>
		protected byte[] inputBytes;
		/// <summary>
		/// Signed data for Verify, under the same one-source rule against dataFile and dataStream.
		/// </summary>
		protected byte[] dataBytes;
		/// <summary>
		/// Copy of resultData after a successful Sign, Encrypt or Decrypt; it is filled even when
		/// an output file or stream also receives the data.
		/// </summary>
		protected byte[] outputBytes;
		protected string inputFile;
		protected string dataFile;
		protected string outputFile;
		/// <summary>
		/// The operations read the input streams to their end and write to outputStream, but unlike
		/// the streams they open for inputFile, dataFile and outputFile, they do not pass these to
		/// Jx.xg.
		/// </summary>
		protected System.IO.Stream inputStream;
		protected System.IO.Stream dataStream;
		protected System.IO.Stream outputStream;
		
		/// <summary>
		/// Never the caller's instance, because ox builds a new TwL from the value; Read fills it,
		/// Generate reads subject and issuer text from it, and Add registers it.
		/// </summary>
		protected TwL pinnedCertificate;
		/// <summary>
		/// Follows the same ownership rule through oW; ReadKey fills it from a symmetric, private
		/// or public key object, and AddKey registers whatever its A holds.
		/// </summary>
		protected Pr pinnedKey;
		/// <summary>
		/// While set, HandleGetResponse keeps only the raw reply and skips decoding, so no
		/// completion handler runs; CustomRequest sets it and clears it in finally.
		/// </summary>
		protected bool customRequestMode;
		/// <summary>
		/// Tells HandleGetObjectCompleted where a fetched object goes: 0 into objects, 1 into
		/// pinnedCertificate, 4 into pinnedKey; any other value drops it.
		/// </summary>
		protected int readMode;
		/// <summary>
		/// Empty means the last exchange succeeded; SendRequest clears it before sending, and the
		/// transport path, the decoder and the completion handlers set it on failure.
		/// </summary>
		protected string lastError;
		/// <summary>
		/// Identifiers from the latest create, create-key-pair, certify or register reply; for a
		/// key pair, slot 0 holds the private key and slot 1 the public key.
		/// </summary>
		protected string[] uniqueIds;
		/// <summary>
		/// Output accumulator: Encrypt and Decrypt replies append their data chunk by chunk, while
		/// a Sign reply replaces it with the signature.
		/// </summary>
		protected byte[] resultData;
		/// <summary>
		/// Correlation value of the last crypto reply, sent with the next chunk so a multi-part
		/// sign, encrypt or decrypt continues on the server; it is reset to empty before each
		/// operation.
		/// </summary>
		protected byte[] correlationValue;
		/// <summary>
		/// Verify outcome: 1 before a reply arrives, 0 when the server reports validity 1, 2 for
		/// validity 2, and 4 for any other validity or a failed reply.
		/// </summary>
		protected int signatureValidationResult;
		/// <summary>
		/// Listing result; List and ReadObject clear it, HandleLocateCompleted and
		/// HandleGetObjectCompleted fill it, and HandleGetAttributesCompleted looks entries up in
		/// it by identifier.
		/// </summary>
		protected ThT objects;
		
		/// <summary>
		/// State, and whether a deactivation date exists, from the last plain GetAttributes reply;
		/// Remove and Deactivate read both to decide whether to deactivate and whether to add or
		/// modify the date.
		/// </summary>
		protected int objectState;
		protected bool hasDeactivationDate;
		/// <summary>
		/// listingObjects and readingAttribute pick how HandleGetAttributesCompleted reads a reply;
		/// each is set around one exchange only and cleared in finally, and listingObjects is
		/// tested first.
		/// </summary>
		protected bool listingObjects;
		protected bool readingAttribute;
		/// <summary>
		/// First attribute of a readingAttribute reply as text; it stays empty when the reply
		/// carries no attributes, which SetAttribute takes to mean the attribute is absent.
		/// </summary>
		protected string attributeValue;
		
		/// <summary>
		/// Protocol version passed to InitRequest on every request; it defaults to 1 and 3 and can
		/// be changed through the MajorProtocolVersion and MinorProtocolVersion config names.
		/// </summary>
		protected int majorProtocolVersion;
		protected int minorProtocolVersion;
		/// <summary>
		/// Chunk size for Sign, Encrypt and Decrypt; 0 or less sends the whole input in one
		/// request.
		/// </summary>
		protected int blockSize;
		protected string tempPath;
		
		/// <summary>
		/// HTTP authentication switches copied onto the HTTP client in SendRequest; GJ and oo pack
		/// them into and out of bit flags.
		/// </summary>
		protected bool useDigestAuth;
		protected bool useNTLMAuth;
		protected bool useKerberosAuth;
		protected bool useOAuth2;
		/// <summary>
		/// Text that Jx.L builds from the IV of the last Encrypt reply that carried one; Encrypt
		/// clears it first, so it stays empty when no reply returns an IV.
		/// </summary>
		protected string lastIV;
		
		/// <summary>
		/// Returns the instance to its defaults. The old client is released and a new one gets
		/// every completion handler, the helper objects and the object list are reset, the pinned
		/// certificate and key are dropped, and all settings, buffers and flags return to their
		/// start values. The constructor creates ezl, ezm, ezn, ezu and objects before calling
		/// this, because it calls into each of them.
		/// </summary>
		private void ResetState() {
			Thv self = this;
			// The old client is released before a new one is built, and the handlers are attached
			// again to the new one.
			if (this.client != null) {
				object obj = this.client;
				Jx.xg(ref obj);
				this.client = (SBKMIPClient.TElKMIPClient)obj;
			}
			this.client = new SBKMIPClient.TElKMIPClient();
			this.client.OnMessageFailed += new SBKMIPClient.TSBKMIPMessageFailedEvent(HandleMessageFailed);
			this.client.OnCreateObjectCompleted += new SBKMIPClient.TSBKMIPCreateObjectCompletedEvent(HandleCreateObjectCompleted);
			this.client.OnCreateKeyPairCompleted += new SBKMIPClient.TSBKMIPCreateKeyPairCompletedEvent(HandleCreateKeyPairCompleted);
			this.client.OnCertifyCompleted += new SBKMIPClient.TSBKMIPCertifyCompletedEvent(HandleCertifyCompleted);
			this.client.OnRegisterObjectCompleted += new SBKMIPClient.TSBKMIPRegisterObjectCompletedEvent(HandleRegisterObjectCompleted);
			this.client.OnLocateCompleted += new SBKMIPClient.TSBKMIPLocateCompletedEvent(HandleLocateCompleted);
			this.client.OnGetObjectCompleted += new SBKMIPClient.TSBKMIPGetObjectCompletedEvent(this.HandleGetObjectCompleted);
			this.client.OnGetAttributesCompleted += new SBKMIPClient.TSBKMIPGetAttributesCompletedEvent(HandleGetAttributesCompleted);
			this.client.OnAddAttributeCompleted += new SBKMIPClient.TSBKMIPAddAttributeCompletedEvent(this.HandleAddAttributeCompleted);
			this.client.OnModifyAttributeCompleted += new SBKMIPClient.TSBKMIPModifyAttributeCompletedEvent(HandleModifyAttributeCompleted);
			this.client.OnDeleteAttributeCompleted += new SBKMIPClient.TSBKMIPDeleteAttributeCompletedEvent(this.HandleDeleteAttributeCompleted);
			this.client.OnEncryptCompleted += new SBKMIPClient.TSBKMIPEncryptCompletedEvent(this.HandleEncryptCompleted);
			this.client.OnDecryptCompleted += new SBKMIPClient.TSBKMIPDecryptCompletedEvent(this.HandleDecryptCompleted);
			this.client.OnSignCompleted += new SBKMIPClient.TSBKMIPSignCompletedEvent(HandleSignCompleted);
			this.client.OnSignatureVerifyCompleted += new SBKMIPClient.TSBKMIPSignatureVerifyCompletedEvent(this.HandleSignatureVerifyCompleted);
			this.client.OnDestroyObjectCompleted += new SBKMIPClient.TSBKMIPDestroyObjectCompletedEvent(this.HandleDestroyObjectCompleted);
			// ezl, ezm and ezn are the objects SendRequest later hands to TTo.G or Pn.S together
			// with the transport's client.
			ezl.R();
			ezm.P();
			ezn.Nd();
			ezu.B();
			objects.Clear();
			// Going through ox and oW with null releases any pinned certificate or key rather than
			// only dropping the reference.
			self.ox(null);
			self.oW(null);
			uniqueIds = Jx.M(uniqueIds, 0);
			// The default base URL uses the kmip scheme, so SendRequest picks the TLS transport
			// with TLS off and requires TTLV encoding; the default user is anonymous with an empty
			// password.
			this.baseUrl = "kmip://localhost:5696";
			encoding = 0;
			userName = "anonymous";
			password = "";
			inputBytes = Jx.H();
			dataBytes = Jx.H();
			this.outputBytes = Jx.H();
			inputFile = "";
			dataFile = "";
			outputFile = "";
			inputStream = null;
			this.dataStream = null;
			outputStream = null;
			customRequestMode = false;
			this.lastError = "";
			readMode = 0;
			responseBytes = Jx.H();
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			// 1 marks a Verify that has not yet received a reply.
			signatureValidationResult = 1;
			listingObjects = false;
			readingAttribute = false;
			majorProtocolVersion = 1;
			this.minorProtocolVersion = 3;
			blockSize = 0;
			tempPath = "";
			useDigestAuth = false;
			useNTLMAuth = false;
			useKerberosAuth = false;
			useOAuth2 = false;
			lastIV = "";
		}
		
		
		/// <summary>
		/// Returns the encoder matching encoding. It reuses the cached one when it already has the
		/// right class, and otherwise releases it and builds a new one. Example: with encoding 2
		/// and a cached TTLV encoder, the TTLV encoder is released and a JSON encoder is cached and
		/// returned; a second call with 2 returns that same JSON encoder.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder GetEncoder() {
			object obj;
			if (encoding == 1) {
				if (!((object)encoder is SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder)) {
					if (encoder != null) {
						obj = encoder;
						Jx.xg(ref obj);
						encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
					}
					encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
				}
			} else if (encoding == 2) {
				if (!((object)encoder is SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder)) {
					if (encoder != null) {
						obj = encoder;
						Jx.xg(ref obj);
						encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
					}
					encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
				}
			} else {
				if (!((object)encoder is SBKMIPMessageEncoding.TElKMIPTTLVEncoder)) {
					if (encoder != null) {
						obj = encoder;
						Jx.xg(ref obj);
						encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
					}
					encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
				}
			}
			return encoder;
		}
		
		/// <summary>
		/// Opens a new request on the client at the configured protocol version and attaches a
		/// password credential built from userName and password. Each public operation calls this
		/// before queuing work, and everything queued before the next PerformOperation travels in
		/// one message.
		/// </summary>
		protected void StartRequest() {
			this.client.InitRequest(majorProtocolVersion, this.minorProtocolVersion, false, false, 2, false);
			SBKMIPCommon.TElKMIPPasswordCredential credential = new SBKMIPCommon.TElKMIPPasswordCredential(userName, password);
			try {
				this.client.AddAuthentication(credential);
			} finally {
				object obj = credential;
				Jx.xg(ref obj);
				credential = (SBKMIPCommon.TElKMIPPasswordCredential)obj;
			}
		}
		
		/// <summary>
		/// Turns the operations queued on the client into bytes. CompleteRequest fills a request
		/// message, the message is saved into a node tree, and the encoder from GetEncoder turns
		/// that node into the wire format. The message is released before the node is encoded, and
		/// the node after.
		/// </summary>
		protected byte[] BuildRequest() {
			Thv self = this;
			SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
			SBKMIPMessage.TElKMIPRequestMessage message;
			object obj;
			try {
				message = new SBKMIPMessage.TElKMIPRequestMessage();
				try {
					this.client.CompleteRequest(ref message);
					message.SaveToNode(node);
				} finally {
					obj = message;
					Jx.xg(ref obj);
					message = (SBKMIPMessage.TElKMIPRequestMessage)obj;
				}
				return self.GetEncoder().Encode(node);
			} finally {
				obj = node;
				Jx.xg(ref obj);
				node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
			}
		}
		
		/// <summary>
		/// Sends one encoded request and leaves the outcome in responseBytes and lastError rather
		/// than returning it. The scheme of baseUrl picks the transport: kmip and kmips take the
		/// TLS transport and allow TTLV only, while http and https take the HTTP transport with the
		/// encoder's content type. The reply reaches HandleGetResponse through the transport's
		/// OnGetResponse event.
		/// </summary>
		protected void SendRequest(byte[] request) {
			Thv self = this;
			string protocol = null;
			string urlUser = null;
			string urlPassword = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = 0;
			// baseUrl and userName are checked before anything is sent or any event fires.
			if (Jx.xY(this.baseUrl)) Jx.w(1048578, "No base URL provided");
			if (Jx.xY(userName)) Jx.w(1048578, "The user name is empty");
			requestBytes = request;
			// The request event sees the bytes before the transport is even chosen.
			if (eventSink != null) eventSink.FireRequest(requestBytes);
			// Clearing lastError here lets callers read an empty lastError after PerformOperation
			// as success.
			this.lastError = "";
			responseBytes = Jx.H();
			// Only the protocol part of the parsed URL is used; the transport receives the whole
			// baseUrl.
			SBStrUtils.__Global.ParseURL(this.baseUrl, true, ref protocol, ref urlUser, ref urlPassword, ref host, ref port, ref path, ref anchor, ref parameters, "");
			if (SBStrUtils.__Global.StringEquals(protocol, "kmip") || SBStrUtils.__Global.StringEquals(protocol, "kmips")) {
				if (encoding != 0) Jx.w(1048577, "The chosen transport type only supports TTLV encoding");
				transport = new SBKMIPTransports.TElKMIPTLSTransport();
			} else if (SBStrUtils.__Global.StringEquals(protocol, "http") || SBStrUtils.__Global.StringEquals(protocol, "https")) transport = new SBKMIPTransports.TElKMIPHTTPTransport();
			else Jx.w(1048577, "Unsupported location");
			System.IO.MemoryStream requestStream;
			int statusCode;
			object obj;
			try {
				transport.BaseURL = this.baseUrl;
				transport.OnGetResponse += new SBKMIPTransports.TSBKMIPGetResponseEvent(HandleGetResponse);
				if ((object)transport is SBKMIPTransports.TElKMIPTLSTransport) {
					SBKMIPTransports.TElKMIPTLSTransport tlsTransport = (object)transport as SBKMIPTransports.TElKMIPTLSTransport;
					// kmips turns TLS on, while plain kmip uses the same transport with TLS off.
					if (SBStrUtils.__Global.StringEquals(protocol, "kmips")) tlsTransport.Client.Enabled = true;
					else tlsTransport.Client.Enabled = false;
					self.C((SBSimpleSSL.TElCustomSimpleSSLClient)tlsTransport.Client);
					TTo.G((SBSimpleSSL.TElCustomSimpleSSLClient)tlsTransport.Client, ezm, ezl, ezn);
				} else if ((object)transport is SBKMIPTransports.TElKMIPHTTPTransport) {
					SBKMIPTransports.TElKMIPHTTPTransport httpTransport = (object)transport as SBKMIPTransports.TElKMIPHTTPTransport;
					self.n(httpTransport.Client);
					Pn.S(httpTransport.Client, ezm, ezl, ezn);
					httpTransport.Client.UseDigestAuth = useDigestAuth;
					httpTransport.Client.UseNTLMAuth = useNTLMAuth;
					httpTransport.Client.UseKerberosAuth = useKerberosAuth;
					httpTransport.Client.UseOAuth2 = useOAuth2;
					httpTransport.Client.SSLEnabled = !(ezn.F == 1);
					// The content type follows the encoder, so it matches the format the body was
					// encoded in.
					httpTransport.Client.RequestParameters.ContentType = SBKMIPUtils.TElKMIPUtils.GetEncoderContentType(self.GetEncoder());
				}
				// The request bytes go into a memory stream that PerformRequest reads.
				requestStream = new System.IO.MemoryStream();
				try {
					try {
						SBStreams.__Global.StreamWrite((System.IO.Stream)requestStream, requestBytes);
						statusCode = transport.PerformRequest(requestStream);
						// Any status other than 200 becomes lastError; a 500 reply, for example,
						// gives text holding the status code and the transport's reason phrase,
						// and the method returns without raising anything.
						if (statusCode != 200) {
							this.lastError = "Invalid request message (StatusCode: " + Jx.Wc(statusCode) + "): " + transport.ReasonPhrase;
							return;
						}
					} catch (System.Exception ex) {
						this.lastError = ex.Message;
						return;
					}
				} finally {
					obj = requestStream;
					Jx.xg(ref obj);
					requestStream = (System.IO.MemoryStream)obj;
				}
			} finally {
				// The transport is released after every exchange, so none survives between
				// requests.
				obj = transport;
				Jx.xg(ref obj);
				transport = (SBKMIPTransports.TElKMIPTransport)obj;
			}
		}
		
		/// <summary>
		/// Builds the queued request and sends it; callers run StartRequest and queue their
		/// operations before this.
		/// </summary>
		protected void PerformOperation() {
			Thv self = this;
			self.SendRequest(self.BuildRequest());
		}
		
		/// <summary>
		/// Prefers the server's result message; when that is missing, the text comes from Jx.Wc
		/// applied to the numeric result reason.
		/// </summary>
		protected string GetResultMessage(SBKMIPOperations.TElKMIPResponseBatchItem item) {
			string message = item.ResultMessage;
			if (Jx.xY(message)) message = Jx.Wc(item.ResultReason);
			return message;
		}
		
		/// <summary>
		/// Registers a key pair in up to three exchanges and returns the private and public
		/// identifiers joined by ett, with an empty string for a side that was skipped. The private
		/// part is registered first, and only when includePrivateKey is set and the material has a
		/// secret key, so its identifier can be linked from the public key's template. If the
		/// public registration fails after the private one succeeded, the private key is removed
		/// through ot before lastError goes to Jx.w.
		/// </summary>
		protected string RegisterKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, string group, bool includePrivateKey, bool activate) {
			Thv self = this;
			string privateKeyId = "";
			string publicKeyId = "";
			SBKMIPCommon.TElKMIPObject kmipObject;
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			if (includePrivateKey && keyMaterial.SecretKey) {
				kmipObject = SBKMIPUtils.TElKMIPUtils.SetPrivateKey(keyMaterial, 0);
				try {
					self.StartRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try {
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
						this.client.RegisterObject(4, kmipObject, template, null);
						self.PerformOperation();
					} finally {
						obj = template;
						Jx.xg(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				} finally {
					obj = kmipObject;
					Jx.xg(ref obj);
					kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				// uniqueIds[0] is the identifier that HandleRegisterObjectCompleted stored for
				// this request.
				if (Jx.xY(this.lastError)) privateKeyId = uniqueIds[0];
				else Jx.w(20971521, this.lastError);
			}
			if (keyMaterial.PublicKey) {
				kmipObject = SBKMIPUtils.TElKMIPUtils.SetPublicKey(keyMaterial, 0);
				try {
					self.StartRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try {
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
						// Links the public key to the private key registered just above; without a
						// private key no link is added.
						if (!Jx.xY(privateKeyId)) template.AddLink(259, privateKeyId, 0);
						this.client.RegisterObject(3, kmipObject, template, null);
						self.PerformOperation();
					} finally {
						obj = template;
						Jx.xg(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				} finally {
					obj = kmipObject;
					Jx.xg(ref obj);
					kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				if (Jx.xY(this.lastError)) publicKeyId = uniqueIds[0];
				else {
					if (!Jx.xY(privateKeyId)) self.ot(privateKeyId);
					Jx.w(20971521, this.lastError);
				}
			}
			// Activation and the private-to-public link share one batch, sent only when both
			// halves were registered; public-only material gets no further request.
			if (!Jx.xY(privateKeyId) && !Jx.xY(publicKeyId)) {
				self.StartRequest();
				if (activate) {
					this.client.ActivateObject(privateKeyId, null);
					this.client.ActivateObject(publicKeyId, null);
				}
				this.client.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, null);
				self.PerformOperation();
			}
			// Example: private id P and public id Q give P, ett, Q; public-only material gives ett
			// followed by Q.
			return privateKeyId + ett + publicKeyId;
		}
		
		/// <summary>
		/// Builds a Thw entry from an object returned by Get. The object's class picks the type
		/// code in v: certificate 1, symmetric key 2, public key 4, private key 8, split key 16,
		/// PGP key 32, secret data 64 and opaque 128. Key objects also pass their length and an
		/// algorithm name, and the object bytes are attached last. HandleGetAttributesCompleted
		/// switches on the same codes, so both paths describe an object alike. An unknown class
		/// sets lastError and releases the new entry.
		/// </summary>
		protected Thw CreateObjectInfo(string uniqueId, SBKMIPCommon.TElKMIPObject kmipObject) {
			Thw info = new Thw(uniqueId);
			if ((object)kmipObject is SBKMIPCommon.TElKMIPCertificateObject) info.v = 1;
			else if ((object)kmipObject is SBKMIPCommon.TElKMIPSymmetricKeyObject) {
				info.v = 2;
				info.B(((object)kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength, 0, "");
				// Symmetric algorithm names go through ThL.u with info.sv(), while the other key
				// kinds use ThL.G with the algorithm alone.
				info.GF(ThL.u(((object)kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm, info.sv()));
			} else if ((object)kmipObject is SBKMIPCommon.TElKMIPPrivateKeyObject) {
				info.v = 8;
				info.B(((object)kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.GF(ThL.G(((object)kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm));
			} else if ((object)kmipObject is SBKMIPCommon.TElKMIPPublicKeyObject) {
				info.v = 4;
				info.B(((object)kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.GF(ThL.G(((object)kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm));
			} else if ((object)kmipObject is SBKMIPCommon.TElKMIPSplitKeyObject) {
				info.v = 16;
				info.B(((object)kmipObject as SBKMIPCommon.TElKMIPSplitKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.GF(ThL.G(((object)kmipObject as SBKMIPCommon.TElKMIPSplitKeyObject).KeyBlock.CryptographicAlgorithm));
			} else if ((object)kmipObject is SBKMIPCommon.TElKMIPSecretDataObject) {
				info.v = 64;
				// Secret data gets a name only for types 1 and 2; any other type leaves the name
				// unset.
				if (((object)kmipObject as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType == 1) info.GF("Password");
				else if (((object)kmipObject as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType == 2) info.GF("Seed");
			}
			else if ((object)kmipObject is SBKMIPCommon.TElKMIPOpaqueObject) info.v = 128;
			else if ((object)kmipObject is SBKMIPCommon.TElKMIPPGPKeyObject) {
				info.v = 32;
				info.B(((object)kmipObject as SBKMIPCommon.TElKMIPPGPKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.GF(ThL.G(((object)kmipObject as SBKMIPCommon.TElKMIPPGPKeyObject).KeyBlock.CryptographicAlgorithm));
			} else {
				object obj = info;
				Jx.xg(ref obj);
				info = (Thw)obj;
				this.lastError = "Unknown object type";
			}
			// Object bytes are attached only to an entry that passed the type check.
			if (info != null) info.Gi(SBKMIPUtils.TElKMIPUtils.GetObjectBytes(kmipObject));
			return info;
		}
		
		/// <summary>
		/// Runs for each reply the transport receives. It stores the raw bytes and fires the
		/// response event, then, outside custom-request mode, decodes the bytes with the current
		/// encoder into a response message for the client. Decode, load and processing errors land
		/// in lastError, so a bad reply fails the operation without an exception leaving the
		/// handler.
		/// </summary>
		protected void HandleGetResponse(object sender, System.IO.Stream stream) {
			Thv self = this;
			responseBytes = SBStreams.__Global.StreamReadAll(stream);
			if (eventSink != null) eventSink.FireResponse(responseBytes);
			if (!customRequestMode) {
				SBKMIPMessage.TElKMIPResponseMessage response = new SBKMIPMessage.TElKMIPResponseMessage();
				SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
				try {
					try {
						self.GetEncoder().Decode(responseBytes, node);
						response.LoadFromNode(node, true);
						// The client receives the parsed response; the completion handlers
						// attached in ResetState are its route back into this class's fields.
						this.client.ProcessResponse(response);
					} catch (System.Exception ex) {
						this.lastError = ex.Message;
					}
				} finally {
					object obj = response;
					Jx.xg(ref obj);
					response = (SBKMIPMessage.TElKMIPResponseMessage)obj;
					obj = node;
					Jx.xg(ref obj);
					node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
				}
			}
		}
		
		/// <summary>
		/// A failure of the whole message is recorded the same way as a failed operation.
		/// </summary>
		protected void HandleMessageFailed(object sender, SBKMIPOperations.TElKMIPMessageFailedResponse response) {
			Thv self = this;
			this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Create and register replies share one pattern: on success the first slot of uniqueIds
		/// gets the new identifier, otherwise lastError gets the result text.
		/// </summary>
		protected void HandleCreateObjectCompleted(object sender, SBKMIPOperations.TElKMIPCreateResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				uniqueIds = Jx.M(uniqueIds, 1);
				uniqueIds[0] = response.UniqueIdentifier;
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// A key-pair reply puts the private identifier in slot 0 and the public one in slot 1,
		/// which GenerateKey joins in that order.
		/// </summary>
		protected void HandleCreateKeyPairCompleted(object sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				uniqueIds = Jx.M(uniqueIds, 2);
				uniqueIds[0] = response.PrivateKeyUniqueIdentifier;
				uniqueIds[1] = response.PublicKeyUniqueIdentifier;
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Certify replies reach Generate through uniqueIds[0].
		/// </summary>
		protected void HandleCertifyCompleted(object sender, SBKMIPOperations.TElKMIPCertifyResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				uniqueIds = Jx.M(uniqueIds, 1);
				uniqueIds[0] = response.UniqueIdentifier;
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Register replies reach RegisterKeyMaterial, Add and AddKey through uniqueIds[0].
		/// </summary>
		protected void HandleRegisterObjectCompleted(object sender, SBKMIPOperations.TElKMIPRegisterResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				uniqueIds = Jx.M(uniqueIds, 1);
				uniqueIds[0] = response.UniqueIdentifier;
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Each located identifier becomes a bare Thw entry handed to objects.n, and List fills in
		/// the details later with GetAttributes. Several Locate requests add to the same list,
		/// because List clears it only once.
		/// </summary>
		protected void HandleLocateCompleted(object sender, SBKMIPOperations.TElKMIPLocateResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				int count = response.UniqueIdentifiersCount;
				for (int index = 0; index < count; index++) {
					Thw info = new Thw(response[index]);
					objects.n((object)info);
				}
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Reads a GetAttributes reply in one of three ways. During List it fills the matching Thw
		/// entry; during ReadAttribute or SetAttribute it keeps the first attribute as text;
		/// otherwise it records the state and whether a deactivation date exists, for Remove and
		/// Deactivate. objectState and hasDeactivationDate are reset on every successful reply, so
		/// a reply lacking them reads as state 0 with no date.
		/// </summary>
		protected void HandleGetAttributesCompleted(object sender, SBKMIPOperations.TElKMIPGetAttributesResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				objectState = 0;
				hasDeactivationDate = false;
				int algorithm = 0;
				Thw info;
				int keyLength;
				int certificateLength;
				string activationDate;
				int count;
				SBKMIPAttributes.TElKMIPAttribute attribute;
				if (listingObjects) {
					// Entries are looked up by the reply's identifier rather than by position, and
					// an identifier not in objects is skipped.
					info = objects.M(response.UniqueIdentifier);
					if (info != null) {
						keyLength = 0;
						certificateLength = 0;
						activationDate = "";
						count = response.Attributes.Count;
						// Algorithm and lengths are only collected in the loop, because the object
						// type may arrive after them; they are applied once all attributes are
						// seen.
						for (int index = 0; index < count; index++) {
							attribute = response.Attributes[index];
							if ((object)attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute) info.v = ThL.V(((object)attribute as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value);
							else if ((object)response.Attributes[index] is SBKMIPAttributes.TElKMIPObjectGroupAttribute) info.GA(((object)attribute as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value);
							else if ((object)attribute is SBKMIPAttributes.TElKMIPNameAttribute) info.GG(((object)attribute as SBKMIPAttributes.TElKMIPNameAttribute).NameValue);
							else if ((object)attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute) algorithm = ((object)attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
							else if ((object)attribute is SBKMIPAttributes.TElKMIPCryptographicLengthAttribute) keyLength = ((object)attribute as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
							else if ((object)attribute is SBKMIPAttributes.TElKMIPCertificateLengthAttribute) certificateLength = ((object)attribute as SBKMIPAttributes.TElKMIPCertificateLengthAttribute).Value;
							else if ((object)attribute is SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute) {
								// A subject that cannot be parsed is ignored, so the rest of the
								// entry still fills.
								try {
									SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
									try {
										byte[] subject = ((object)attribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName;
										int subjectLength = subject != null ? subject.Length : 0;
										rdn.LoadFromBuffer(subject, 0, subjectLength, false);
										info.Gb(rdn.SaveToDNString());
									} finally {
										object obj = rdn;
										Jx.xg(ref obj);
										rdn = (SBRDN.TElRelativeDistinguishedName)obj;
									}
								} catch (System.Exception) {
								}
							} else if ((object)attribute is SBKMIPAttributes.TElKMIPDigestAttribute && ((object)attribute as SBKMIPAttributes.TElKMIPDigestAttribute).KeyFormatType == 5) info.Gm(((object)attribute as SBKMIPAttributes.TElKMIPDigestAttribute).DigestValue);
							else if ((object)attribute is SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute) info.Gt(((object)attribute as SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute).Value);
							else if ((object)attribute is SBKMIPAttributes.TElKMIPActivationDateAttribute) activationDate = Jx.xF(((object)attribute as SBKMIPAttributes.TElKMIPActivationDateAttribute).Value);
						}
						// Example: an entry whose Object Type maps to 2 takes its algorithm name
						// from ThL.u with info.sv(), one mapping to 1, 4 or 8 uses ThL.G, and any
						// other code, such as 16, gets Unknown.
						info.B(keyLength, certificateLength, activationDate);
						switch (info.v) {
							case 1:
							case 4:
							case 8:
								info.GF(ThL.G(algorithm));
								break;
							case 2:
								info.GF(ThL.u(algorithm, info.sv()));
								break;
							default:
								info.GF("Unknown");
								break;
						}
					}
				} else if (readingAttribute) {
					// Only the first attribute is used; an empty list leaves attributeValue as the
					// caller set it, an empty string.
					if (response.Attributes.Count > 0) attributeValue = ThL.Gh(response.Attributes[0]);
				} else {
					count = response.Attributes.Count;
					for (int index = 0; index < count; index++) {
						attribute = response.Attributes[index];
						if ((object)attribute is SBKMIPAttributes.TElKMIPStateAttribute) objectState = ((object)attribute as SBKMIPAttributes.TElKMIPStateAttribute).Value;
						else if ((object)attribute is SBKMIPAttributes.TElKMIPDeactivationDateAttribute) hasDeactivationDate = true;
					}
				}
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Add, modify and delete attribute replies, like destroy replies, only report failure;
		/// success leaves nothing to record.
		/// </summary>
		protected void HandleAddAttributeCompleted(object sender, SBKMIPOperations.TElKMIPAddAttributeResponse response) {
			Thv self = this;
			if (response.ResultStatus != 0) this.lastError = self.GetResultMessage(response);
		}
		
		protected void HandleModifyAttributeCompleted(object sender, SBKMIPOperations.TElKMIPModifyAttributeResponse response) {
			Thv self = this;
			if (response.ResultStatus != 0) this.lastError = self.GetResultMessage(response);
		}
		
		protected void HandleDeleteAttributeCompleted(object sender, SBKMIPOperations.TElKMIPDeleteAttributeResponse response) {
			Thv self = this;
			if (response.ResultStatus != 0) this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Routes a Get reply by readMode. Mode 0 lists the object; mode 1 accepts only a
		/// certificate and mode 4 only a symmetric, private or public key, each stored in the
		/// pinned field. A wrong object class or a conversion exception becomes lastError.
		/// </summary>
		protected void HandleGetObjectCompleted(object sender, SBKMIPOperations.TElKMIPGetResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				if (readMode == 0) {
					Thw info = self.CreateObjectInfo(response.UniqueIdentifier, response.ReturnedObject);
					if (info != null) objects.n((object)info);
				} else {
					object obj;
					if (readMode == 1) {
						if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPCertificateObject) {
							try {
								SBX509.TElX509Certificate certificate = SBKMIPUtils.TElKMIPUtils.GetCertificate((object)response.ReturnedObject as SBKMIPCommon.TElKMIPCertificateObject);
								try {
									// Read released the old pinned certificate before the request,
									// so a new TwL is created here to take the result.
									if (pinnedCertificate == null) pinnedCertificate = new TwL();
									pinnedCertificate.w(certificate, false);
								} finally {
									obj = certificate;
									Jx.xg(ref obj);
									certificate = (SBX509.TElX509Certificate)obj;
								}
							} catch (System.Exception ex) {
								this.lastError = ex.Message;
							}
						} else this.lastError = "Object with the specified unique identifier is not certificate";
					} else if (readMode == 4) {
						if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPSymmetricKeyObject) {
							try {
								SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey = SBKMIPUtils.TElKMIPUtils.GetSymmetricKey((object)response.ReturnedObject as SBKMIPCommon.TElKMIPSymmetricKeyObject);
								try {
									// Keys work the same way: ReadKey cleared pinnedKey, and the
									// symmetric and both public-key branches create it on demand.
									if (pinnedKey == null) pinnedKey = new Pr();
									pinnedKey.G(symmetricKey);
								} finally {
									obj = symmetricKey;
									Jx.xg(ref obj);
									symmetricKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
								}
							} catch (System.Exception ex) {
								this.lastError = ex.Message;
							}
						} else {
							SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
							if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPPrivateKeyObject) {
								try {
									keyMaterial = SBKMIPUtils.TElKMIPUtils.GetPrivateKey((object)response.ReturnedObject as SBKMIPCommon.TElKMIPPrivateKeyObject);
									try {
										if (pinnedKey == null) pinnedKey = new Pr();
										pinnedKey.G(keyMaterial);
									} finally {
										obj = keyMaterial;
										Jx.xg(ref obj);
										keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
									}
								} catch (System.Exception ex) {
									this.lastError = ex.Message;
								}
							} else if ((object)response.ReturnedObject is SBKMIPCommon.TElKMIPPublicKeyObject) {
								try {
									keyMaterial = SBKMIPUtils.TElKMIPUtils.GetPublicKey((object)response.ReturnedObject as SBKMIPCommon.TElKMIPPublicKeyObject);
									try {
										if (pinnedKey == null) pinnedKey = new Pr();
										pinnedKey.G(keyMaterial);
									} finally {
										obj = keyMaterial;
										Jx.xg(ref obj);
										keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
									}
								} catch (System.Exception ex) {
									this.lastError = ex.Message;
								}
							} else this.lastError = "Object with the specified unique identifier is not key";
						}
					}
				}
			} else this.lastError = self.GetResultMessage(response);
		}
		
		protected void HandleDestroyObjectCompleted(object sender, SBKMIPOperations.TElKMIPDestroyResponse response) {
			Thv self = this;
			if (response.ResultStatus != 0) this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Each chunk's reply refreshes correlationValue for the next chunk and appends its data to
		/// resultData. Example: chunk replies of 16, 16 and 8 bytes leave 40 bytes in resultData.
		/// </summary>
		protected void HandleEncryptCompleted(object sender, SBKMIPOperations.TElKMIPEncryptResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				byte[] iv = response.IVCounterNonce;
				int ivLength = iv != null ? iv.Length : 0;
				// A reply without an IV keeps the value stored by an earlier chunk.
				if (ivLength > 0) {
					self.lastIV = Jx.L(iv, 0, ivLength);
				}
				resultData = SBBufferUtils.__Global.SBConcatArrays(resultData, response.Data);
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// Decrypt collects data the same way as Encrypt, but has no IV to keep.
		/// </summary>
		protected void HandleDecryptCompleted(object sender, SBKMIPOperations.TElKMIPDecryptResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = SBBufferUtils.__Global.SBConcatArrays(resultData, response.Data);
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// The signature replaces resultData rather than appending, so after a chunked Sign it
		/// holds what the last reply returned.
		/// </summary>
		protected void HandleSignCompleted(object sender, SBKMIPOperations.TElKMIPSignResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) {
				correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				resultData = SBBufferUtils.__Global.CloneArray(response.SignatureData);
			} else this.lastError = self.GetResultMessage(response);
		}
		
		/// <summary>
		/// A failed reply also forces 4, so a failure never leaves the pre-send value 1 in place.
		/// </summary>
		protected void HandleSignatureVerifyCompleted(object sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse response) {
			Thv self = this;
			if (response.ResultStatus == 0) switch (response.ValidityIndicator) {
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
			else {
				this.lastError = self.GetResultMessage(response);
				signatureValidationResult = 4;
			}
		}
		
		/// <summary>
		/// The base-class overrides below forward TLS, signing and notification callbacks to
		/// eventSink and do nothing when there is none.
		/// </summary>
		protected override void t(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (eventSink != null) eventSink.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		
		/// <summary>
		/// When the HTTP transport reports disposition 1 and the server's extensions carry a
		/// non-empty PSK identity hint, the hint is passed to ezt.oo and announced as a
		/// notification and a TLS PSK event.
		/// </summary>
		protected override void iW(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition) {
			if ((object)transport is SBKMIPTransports.TElKMIPHTTPTransport && (int)disposition == 1) {
				string hint = ((object)((object)transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
				if (!Jx.xY(hint)) {
					ezt.oo(hint);
					if (eventSink != null) {
						eventSink.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
						eventSink.FireTLSPSK(((TTs.Ad)(object)this.xh()).k(sender), hint);
					}
				}
			}
		}
		
		protected override void ix(string eventId, string eventParam) {
			if (eventSink != null) eventSink.FireNotification(eventId, eventParam);
		}
		
		protected override void c(string serverHost, string serverIP, bool[] accept) {
			if (eventSink != null) eventSink.FireTLSCertValidate(serverHost, serverIP, accept);
		}
		
		protected override void p(string host, string caNames) {
			if (eventSink != null) eventSink.FireTLSCertNeeded(host, caNames);
		}
		
		protected override void h(string host, string hint) {
			if (eventSink != null) eventSink.FireTLSPSK(host, hint);
		}
		
		protected override void z(string host, bool[] abort) {
			if (eventSink != null) eventSink.FireTLSHandshake(host, abort);
		}
		
		protected override void A(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (eventSink != null) eventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}
		
		protected override void ip(string host) {
			if (eventSink != null) eventSink.FireTLSShutdown(host);
		}
		
		/// <summary>
		/// Certificate status arrives as one notification whose parameter is the name and value
		/// joined by a semicolon.
		/// </summary>
		protected override void iv(string name, string value) {
			if (eventSink != null) eventSink.FireNotification("TLSExtensions.CertificateStatus", name + ";" + value);
		}
		
		/// <summary>
		/// The accessors below are plain reads and writes unless noted; among the plain setters,
		/// only Wg checks its value.
		/// </summary>
		public string C() {
			return this.baseUrl;
		}
		
		public void WL(string value) {
			this.baseUrl = value;
		}
		
		public string V() {
			return userName;
		}
		
		public void WF(string value) {
			userName = value;
		}
		
		public string S() {
			return password;
		}
		
		public void Wm(string value) {
			password = value;
		}
		
		public int R() {
			return encoding;
		}
		
		/// <summary>
		/// Only 0, 1 and 2 are stored; any other value goes to Jx.w and encoding keeps its previous
		/// value.
		/// </summary>
		public void Wg(int value) {
			if (value >= 0 && value <= 2) encoding = value;
			else Jx.w(1048580, "Unsupported KMIP encoding");
		}
		
		public byte[] y() {
			return inputBytes;
		}
		
		public void Wb(byte[] value) {
			inputBytes = Jx.Wp(value);
		}
		
		public byte[] Z() {
			return dataBytes;
		}
		
		public void WQ(byte[] value) {
			dataBytes = Jx.Wp(value);
		}
		
		public byte[] GA() {
			return this.outputBytes;
		}
		
		public string GG() {
			return inputFile;
		}
		
		public void WU(string value) {
			inputFile = value;
		}
		
		public string GF() {
			return dataFile;
		}
		
		public void Wp(string value) {
			dataFile = value;
		}
		
		public string Gb() {
			return outputFile;
		}
		
		public void Wh(string value) {
			outputFile = value;
		}
		
		public System.IO.Stream Gm() {
			return inputStream;
		}
		
		public void Wz(System.IO.Stream value) {
			inputStream = value;
		}
		
		public System.IO.Stream Gt() {
			return this.dataStream;
		}
		
		public void ov(System.IO.Stream value) {
			this.dataStream = value;
		}
		
		public System.IO.Stream Gi() {
			return outputStream;
		}
		
		public void oi(System.IO.Stream value) {
			outputStream = value;
		}
		
		public TwL GL() {
			return pinnedCertificate;
		}
		
		/// <summary>
		/// Replaces the pinned certificate with a new TwL built from value through ig, so the field
		/// never holds the caller's instance. Passing the instance already pinned does nothing;
		/// passing null releases the current one and leaves the field null, which is how Read and
		/// ResetState clear it.
		/// </summary>
		public void ox(TwL value) {
			if ((object)value != (object)pinnedCertificate) {
				if (pinnedCertificate != null) {
					try {
						object obj = pinnedCertificate;
						Jx.xg(ref obj);
						pinnedCertificate = (TwL)obj;
					} finally {
						// Setting null in finally keeps the field from pointing at a released
						// object even if the release step fails.
						pinnedCertificate = null;
					}
				}
				if (value != null) {
					pinnedCertificate = new TwL();
					pinnedCertificate.ig((Ja)value);
				}
			}
		}
		
		public Pr GD() {
			return pinnedKey;
		}
		
		/// <summary>
		/// Follows the same rules as ox, for the pinned key.
		/// </summary>
		public void oW(Pr value) {
			if ((object)value != (object)pinnedKey) {
				if (pinnedKey != null) {
					try {
						object obj = pinnedKey;
						Jx.xg(ref obj);
						pinnedKey = (Pr)obj;
					} finally {
						pinnedKey = null;
					}
				}
				if (value != null) {
					pinnedKey = new Pr();
					pinnedKey.ig((Ja)value);
				}
			}
		}
		
		public ThT Gk() {
			return objects;
		}
		
		public int Gx() {
			return signatureValidationResult;
		}
		
		/// <summary>
		/// Packs the HTTP authentication switches into flags, with bit 1 always set. Example:
		/// digest and OAuth2 on give 1 | 2 | 16 = 19.
		/// </summary>
		public int GJ() {
			int flags = 1;
			if (useDigestAuth) flags |= 2;
			if (useNTLMAuth) flags |= 4;
			if (useKerberosAuth) flags |= 8;
			if (useOAuth2) flags |= 16;
			return flags;
		}
		
		/// <summary>
		/// Reads bits 2, 4, 8 and 16 and ignores bit 1. Example: 19 turns digest and OAuth2 on and
		/// NTLM and Kerberos off.
		/// </summary>
		public void oo(int flags) {
			useDigestAuth = (flags & 2) == 2;
			useNTLMAuth = (flags & 4) == 4;
			useKerberosAuth = (flags & 8) == 8;
			useOAuth2 = (flags & 16) == 16;
		}
		
		public string Gq() {
			return lastIV;
		}
		
		/// <summary>
		/// Config names handled here; any other name falls through to the base class, and values
		/// are formatted and parsed through the object xh() returns.
		/// </summary>
		protected override string iU(string name) {
			if (Jx.P(name, "MajorProtocolVersion")) return this.xh().xe((long)majorProtocolVersion);
			else if (Jx.P(name, "MinorProtocolVersion")) return this.xh().xe((long)this.minorProtocolVersion);
			else if (Jx.P(name, "BlockSize")) return this.xh().xe((long)blockSize);
			else if (Jx.P(name, "TempPath")) return this.xh().xe(tempPath);
			else return base.iU(name);
		}
		
		/// <summary>
		/// New versions take effect at the next StartRequest, and a new BlockSize at the next Sign,
		/// Encrypt or Decrypt.
		/// </summary>
		protected override void b(string name, string value) {
			if (Jx.P(name, "MajorProtocolVersion")) majorProtocolVersion = this.xh().xj(value);
			else if (Jx.P(name, "MinorProtocolVersion")) this.minorProtocolVersion = this.xh().xj(value);
			else if (Jx.P(name, "BlockSize")) blockSize = this.xh().xj(value);
			else if (Jx.P(name, "TempPath")) tempPath = this.xh().xN(value);
			else base.b(name, value);
		}
		
		/// <summary>
		/// Resets the base part, then rebuilds the client and defaults through ResetState.
		/// </summary>
		protected override void xp() {
			Thv self = this;
			base.xp();
			self.ResetState();
		}
		
		/// <summary>
		/// The owner doubles as the event sink when it is a Thy. client and the pinned fields start
		/// as null so ResetState has nothing to release, and the helpers and list are created
		/// before ResetState because it calls into each of them.
		/// </summary>
		public Thv(object owner, object context) : base(owner, context) {
			Thv self = this;
			if (owner is Thy) eventSink = (Thy)owner;
			this.client = null;
			pinnedCertificate = null;
			pinnedKey = null;
			ezl = new uo();
			ezm = new iT();
			ezn = new uJ();
			objects = new ThT();
			ezu = new TwZ();
			self.ResetState();
			TwJ.J().k();
		}
		
		/// <summary>
		/// Releases everything this instance built: the client, the object list, the helper objects
		/// and, when present, the encoder and pinned items, then lets the base class release its
		/// own part. The transport is not included because SendRequest releases it after each
		/// exchange.
		/// </summary>
		public override void xg() {
			object obj = this.client;
			Jx.xg(ref obj);
			this.client = (SBKMIPClient.TElKMIPClient)obj;
			obj = objects;
			Jx.xg(ref obj);
			objects = (ThT)obj;
			obj = ezl;
			Jx.xg(ref obj);
			ezl = (uo)obj;
			obj = ezm;
			Jx.xg(ref obj);
			ezm = (iT)obj;
			obj = ezn;
			Jx.xg(ref obj);
			ezn = (uJ)obj;
			obj = ezu;
			Jx.xg(ref obj);
			ezu = (TwZ)obj;
			if (encoder != null) {
				obj = encoder;
				Jx.xg(ref obj);
				encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
			}
			if (pinnedCertificate != null) {
				obj = pinnedCertificate;
				Jx.xg(ref obj);
				pinnedCertificate = (TwL)obj;
			}
			if (pinnedKey != null) {
				obj = pinnedKey;
				Jx.xg(ref obj);
				pinnedKey = (Pr)obj;
			}
			base.xg();
		}
		
		/// <summary>
		/// Sets requestBytes directly; SendRequest overwrites it on the next exchange.
		/// </summary>
		[JM("SetRequestBytes")]
		public void os(byte[] value) {
			requestBytes = Jx.Wp(value);
		}
		
		/// <summary>
		/// Sets responseBytes directly; SendRequest empties it on the next exchange.
		/// </summary>
		[JM("SetResponseBytes")]
		public void @or(byte[] value) {
			responseBytes = Jx.Wp(value);
		}
		
		/// <summary>
		/// Asks the server to certify the object uniqueId and returns the new certificate's
		/// identifier, optionally activating it in a second request. When a certificate is pinned,
		/// its dy() and dC() strings are parsed as distinguished names and sent as subject and
		/// issuer. A string that fails to parse is left out rather than failing the call.
		/// </summary>
		[JM("Generate")]
		public string qy(string uniqueId, bool activate) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			self.StartRequest();
			SBKMIPAttributes.TElKMIPTemplateAttribute template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			SBRDN.TElRelativeDistinguishedName rdn;
			object obj;
			try {
				// GetCertificateKeyUsage receives null here, whereas Add passes it the pinned
				// certificate.
				template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
				if (pinnedCertificate != null) {
					rdn = new SBRDN.TElRelativeDistinguishedName();
					try {
						if (!Jx.xY(pinnedCertificate.dy())) {
							try {
								rdn.LoadFromDNString(pinnedCertificate.dy(), true);
								template.AddX509CertificateSubject(rdn.SaveToBuffer(), new byte[0][]);
							} catch (System.Exception) {
							}
						}
						if (!Jx.xY(pinnedCertificate.dC())) {
							try {
								rdn.LoadFromDNString(pinnedCertificate.dC(), true);
								template.AddX509CertificateIssuer(rdn.SaveToBuffer(), new byte[0][]);
							} catch (System.Exception) {
							}
						}
					} finally {
						obj = rdn;
						Jx.xg(ref obj);
						rdn = (SBRDN.TElRelativeDistinguishedName)obj;
					}
				}
				this.client.Certify(uniqueId, template, (SBKMIPOperations.TElKMIPMessageExtension) null);
				self.PerformOperation();
			} finally {
				obj = template;
				Jx.xg(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string certificateId = default;
			// Success means the certify reply stored its identifier in uniqueIds[0]; activation
			// then runs as its own exchange.
			if (Jx.xY(this.lastError)) {
				certificateId = uniqueIds[0];
				if (activate) {
					self.StartRequest();
					this.client.ActivateObject(certificateId, null);
					self.PerformOperation();
				}
			} else Jx.w(20971521, this.lastError);
			return certificateId;
		}
		
		/// <summary>
		/// Creates a key on the server from an algorithm name and returns its identifiers joined by
		/// ett. A name that ThL.l recognises leads to CreateKeyPair and two identifiers, private
		/// then public; otherwise ThL.n must recognise it, and CreateObject returns one. scheme
		/// adds domain parameters when ThL.GG maps it, and keyLength is sent only when positive.
		/// </summary>
		[JM("GenerateKey")]
		public string S(string keyAlgorithm, string scheme, string schemeParams, int keyLength, string group, bool activate) {
			Thv self = this;
			// The name must map through at least one of ThL.l and ThL.n; -1 from both goes to
			// Jx.w.
			if (ThL.l(keyAlgorithm) == -1 && ThL.n(keyAlgorithm) == -1) Jx.w(20971523, "Unsupported key algorithm");
			self.StartRequest();
			SBKMIPAttributes.TElKMIPTemplateAttribute template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			int domainParameter;
			object obj;
			try {
				template.AddCryptographicUsageMask(911);
				if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
				if (!(ThL.l(keyAlgorithm) == -1)) template.AddCryptographicAlgorithm(ThL.l(keyAlgorithm));
				else template.AddCryptographicAlgorithm(ThL.n(keyAlgorithm));
				domainParameter = ThL.GG(scheme);
				if (domainParameter != -1) template.AddCryptographicDomainParameters(0, domainParameter);
				if (keyLength > 0) template.AddCryptographicLength(keyLength);
				if (!(ThL.l(keyAlgorithm) == -1)) this.client.CreateKeyPair(template, (SBKMIPAttributes.TElKMIPTemplateAttribute) null, (SBKMIPAttributes.TElKMIPTemplateAttribute) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
				else this.client.CreateObject(2, template, (SBKMIPOperations.TElKMIPMessageExtension) null);
				self.PerformOperation();
			} finally {
				obj = template;
				Jx.xg(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string result = default;
			if (Jx.xY(this.lastError)) {
				int idCount = uniqueIds != null ? uniqueIds.Length : 0;
				// All new identifiers are activated in one batched request.
				if (activate) {
					self.StartRequest();
					for (int index = 0; index < idCount; index++) {
						this.client.ActivateObject(uniqueIds[index], null);
					}
					self.PerformOperation();
				}
				// Example: key-pair ids P and Q give P + ett + Q, and a single symmetric key id K
				// gives K.
				result = uniqueIds[0];
				idCount = uniqueIds != null ? uniqueIds.Length : 0;
				for (int index = 1; index < idCount; index++) {
					result = result + ett + uniqueIds[index];
				}
			} else Jx.w(20971521, this.lastError);
			return result;
		}
		
		/// <summary>
		/// Registers the pinned certificate together with its key material and returns the
		/// certificate, private and public identifiers joined by ett. The key material goes first
		/// through RegisterKeyMaterial, whose joined result is split at the first ett, and the
		/// certificate's template links to the public key. If the certificate registration fails,
		/// both key registrations are removed before lastError goes to Jx.w.
		/// </summary>
		[JM("Add")]
		public string G(bool addKey, string group, bool activate) {
			Thv self = this;
			if (pinnedCertificate == null) Jx.w(1048578, "This operation requires a certificate to be pinned");
			string privateKeyId = self.RegisterKeyMaterial(pinnedCertificate.dE().KeyMaterial, group, addKey, activate);
			// separatorPos is where ett starts: publicKeyId is taken from separatorPos + 1 on, and
			// privateKeyId is cut at separatorPos. With no private key the joined value starts
			// with ett, so separatorPos is 0 and privateKeyId ends up empty.
			int separatorPos = SBStrUtils.__Global.StringIndexOf(privateKeyId, ett);
			string publicKeyId = SBStrUtils.__Global.StringSubstring(privateKeyId, separatorPos + 1);
			privateKeyId = SBStrUtils.__Global.StringRemove(privateKeyId, separatorPos);
			self.StartRequest();
			SBKMIPCommon.TElKMIPObject certificateObject = SBKMIPUtils.TElKMIPUtils.SetCertificate(pinnedCertificate.dE(), 0);
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			string result = default;
			try {
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try {
					template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(pinnedCertificate.dE()));
					if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
					if (!Jx.xY(publicKeyId)) template.AddLink(258, publicKeyId, 0);
					this.client.RegisterObject(1, certificateObject, template, null);
					self.PerformOperation();
				} finally {
					obj = template;
					Jx.xg(ref obj);
					template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
				}
				// On success uniqueIds[0] now holds the certificate identifier from this
				// registration.
				if (Jx.xY(this.lastError)) {
					result = uniqueIds[0] + ett + privateKeyId + ett + publicKeyId;
					if (activate) {
						self.StartRequest();
						this.client.ActivateObject(uniqueIds[0], null);
						self.PerformOperation();
					}
				} else {
					if (!Jx.xY(privateKeyId)) self.ot(privateKeyId);
					if (!Jx.xY(publicKeyId)) self.ot(publicKeyId);
					Jx.w(20971521, this.lastError);
				}
			} finally {
				obj = certificateObject;
				Jx.xg(ref obj);
				certificateObject = (SBKMIPCommon.TElKMIPObject)obj;
			}
			return result;
		}
		
		/// <summary>
		/// Registers the pinned key and returns its identifier. A symmetric key is registered in
		/// one request and optionally activated. Public-key material goes through
		/// RegisterKeyMaterial, with the private part included when present, and returns its joined
		/// identifiers.
		/// </summary>
		[JM("AddKey")]
		public string qP(string group, bool activate) {
			Thv self = this;
			if (pinnedKey == null) Jx.w(1048578, "This operation requires a key to be pinned");
			SBKMIPCommon.TElKMIPObject kmipObject;
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			string result = default;
			if ((object)pinnedKey.A is SBSymmetricCrypto.TElSymmetricKeyMaterial) {
				kmipObject = SBKMIPUtils.TElKMIPUtils.SetSymmetricKey((object)pinnedKey.A as SBSymmetricCrypto.TElSymmetricKeyMaterial, 1);
				try {
					self.StartRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try {
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group)) template.AddObjectGroup(group, 0);
						this.client.RegisterObject(2, kmipObject, template, null);
						self.PerformOperation();
					} finally {
						obj = template;
						Jx.xg(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				} finally {
					obj = kmipObject;
					Jx.xg(ref obj);
					kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				if (Jx.xY(this.lastError)) {
					result = uniqueIds[0];
					if (activate) {
						self.StartRequest();
						this.client.ActivateObject(result, null);
						self.PerformOperation();
					}
				} else Jx.w(20971521, this.lastError);
			} else if ((object)pinnedKey.A is SBPublicKeyCrypto.TElPublicKeyMaterial) result = self.RegisterKeyMaterial((object)pinnedKey.A as SBPublicKeyCrypto.TElPublicKeyMaterial, group, true, activate);
			else Jx.w(20971524, "Invalid key");
			return result;
		}
		
		/// <summary>
		/// Destroys an object, first deactivating it when it is in state 2. The state and
		/// deactivation-date attributes are read; for state 2, a deactivation date one minute in
		/// the past is written, modifying an existing date or adding one, and then DestroyObject is
		/// sent. Each of the up to three exchanges checks lastError before the next, so a failure
		/// stops the sequence. RegisterKeyMaterial and Add call this to remove keys registered
		/// before a later step failed.
		/// </summary>
		[JM("Remove")]
		public void ot(string uniqueId) {
			Thv self = this;
			string[] attributeNames = null;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			self.StartRequest();
			SBUtils.__Global.SetLength(ref attributeNames, 2);
			attributeNames[0] = "State";
			attributeNames[1] = "Deactivation Date";
			this.client.GetAttributes(uniqueId, attributeNames, null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
			// Any state other than 2 goes straight to DestroyObject without a date change.
			if (objectState == 2) {
				self.StartRequest();
				SBKMIPAttributes.TElKMIPAttribute deactivationDate = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
				try {
					if (hasDeactivationDate) this.client.ModifyAttribute(deactivationDate, uniqueId, (SBKMIPOperations.TElKMIPMessageExtension) null);
					else this.client.AddAttribute(deactivationDate, uniqueId, null);
					self.PerformOperation();
				} finally {
					object obj = deactivationDate;
					Jx.xg(ref obj);
					deactivationDate = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
				if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
			}
			self.StartRequest();
			this.client.DestroyObject(uniqueId, null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
		}
		
		[JM("Activate")]
		public void oA(string uniqueId) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			self.StartRequest();
			this.client.ActivateObject(uniqueId, null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Sets the deactivation date to now on an object in state 1 or 2, modifying an existing
		/// date or adding one; an object in any other state is refused without a second request.
		/// </summary>
		[JM("Deactivate")]
		public void oe(string uniqueId) {
			Thv self = this;
			string[] attributeNames = null;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			self.StartRequest();
			SBUtils.__Global.SetLength(ref attributeNames, 2);
			attributeNames[0] = "State";
			attributeNames[1] = "Deactivation Date";
			this.client.GetAttributes(uniqueId, attributeNames, (SBKMIPOperations.TElKMIPMessageExtension) null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
			if (objectState == 2 || objectState == 1) {
				self.StartRequest();
				SBKMIPAttributes.TElKMIPAttribute deactivationDate = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeNow());
				try {
					if (hasDeactivationDate) this.client.ModifyAttribute(deactivationDate, uniqueId, (SBKMIPOperations.TElKMIPMessageExtension) null);
					else this.client.AddAttribute(deactivationDate, uniqueId, null);
					self.PerformOperation();
				} finally {
					object obj = deactivationDate;
					Jx.xg(ref obj);
					deactivationDate = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
				if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
			} else Jx.w(1048577, "Object with the specified unique identifier not in pre-active or active state");
		}
		
		/// <summary>
		/// Fills objects with objects from the server. Only an empty query, * or objectid is
		/// accepted. objectid stops after the Locate step, while the others then fetch ten
		/// attributes for every located object in one batched GetAttributes request. Each set bit
		/// of objectTypes sends its own Locate: bit 1 for object type 1, 2 for type 2, 4 for type 3
		/// and 8 for type 4; a value of 0 or less sends one unfiltered Locate. Example: objectTypes
		/// 5 sends Locates for types 1 and 3, both adding to the same list.
		/// </summary>
		[JM("List")]
		public void G(int objectTypes, string query, int offset, int count, bool freshOnly) {
			Thv self = this;
			string[] attributeNames = null;
			if (SBStrUtils.__Global.StringIsEmpty(query) || SBStrUtils.__Global.StringEquals(query, "*") || SBStrUtils.__Global.StringEquals(query, "objectid", true)) {
				objects.Clear();
				int groupMember;
				// freshOnly is passed to Locate as group member value 1 instead of 0.
				if (freshOnly) groupMember = 1;
				else groupMember = 0;
				if (objectTypes > 0) {
					SBKMIPAttributes.TElKMIPAttributesList attributes;
					object obj;
					if ((objectTypes & 1) != 0) {
						self.StartRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try {
							attributes.AddObjectType(1);
							this.client.Locate(attributes, count, offset, 1, groupMember, null);
							self.PerformOperation();
							if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
						} finally {
							obj = attributes;
							Jx.xg(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 2) != 0) {
						self.StartRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try {
							attributes.AddObjectType(2);
							this.client.Locate(attributes, count, offset, 1, groupMember, null);
							self.PerformOperation();
							if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
						} finally {
							obj = attributes;
							Jx.xg(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 4) != 0) {
						self.StartRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try {
							attributes.AddObjectType(3);
							this.client.Locate(attributes, count, offset, 1, groupMember, null);
							self.PerformOperation();
							if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
						} finally {
							obj = attributes;
							Jx.xg(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 8) != 0) {
						self.StartRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try {
							attributes.AddObjectType(4);
							this.client.Locate(attributes, count, offset, 1, groupMember, null);
							self.PerformOperation();
							if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
						} finally {
							obj = attributes;
							Jx.xg(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
				} else {
					self.StartRequest();
					this.client.Locate(null, count, offset, 1, groupMember, null);
					self.PerformOperation();
					if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
				}
				// Attributes are fetched only when something was located; listingObjects routes
				// the replies into the entries and is cleared in finally even when the error path
				// runs.
				if (objects.get_Count() > 0 && !SBStrUtils.__Global.StringEquals(query, "objectid", true)) {
					listingObjects = true;
					try {
						attributeNames = Jx.M(attributeNames, 10);
						attributeNames[0] = "Object Type";
						attributeNames[1] = "Object Group";
						attributeNames[2] = "Name";
						attributeNames[3] = "Cryptographic Algorithm";
						attributeNames[4] = "Cryptographic Length";
						attributeNames[5] = "Certificate Length";
						attributeNames[6] = "Certificate Subject";
						attributeNames[7] = "Digest";
						attributeNames[8] = "Cryptographic Usage Mask";
						attributeNames[9] = "Activation Date";
						self.StartRequest();
						int objectCount = objects.get_Count();
						for (int index = 0; index < objectCount; index++) {
							this.client.GetAttributes(objects.I(index).ss(), attributeNames, null);
						}
						self.PerformOperation();
						if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
					} finally {
						listingObjects = false;
					}
				}
			} else Jx.w(1048580, "Unsupported filter parameter");
		}
		
		/// <summary>
		/// Fetches an object as a certificate into pinnedCertificate; the old one is dropped first,
		/// so after a failure nothing stays pinned.
		/// </summary>
		[JM("Read")]
		public void oN(string uniqueId) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			self.ox(null);
			self.StartRequest();
			readMode = 1;
			this.client.GetObject(uniqueId, (SBKMIPCommon.TELKMPKeyWrappingSpecification) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Works like Read but fetches a key into pinnedKey, using readMode 4.
		/// </summary>
		[JM("ReadKey")]
		public void oK(string uniqueId) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			self.oW(null);
			self.StartRequest();
			readMode = 4;
			this.client.GetObject(uniqueId, (SBKMIPCommon.TELKMPKeyWrappingSpecification) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Fetches one object into a newly cleared objects list, with CreateObjectInfo building its
		/// entry.
		/// </summary>
		[JM("ReadObject")]
		public void oD(string uniqueId) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			objects.Clear();
			self.StartRequest();
			// readMode is set before PerformOperation because HandleGetObjectCompleted reads it
			// while the reply is processed, and it keeps this value afterwards.
			readMode = 0;
			this.client.GetObject(uniqueId, (SBKMIPCommon.TELKMPKeyWrappingSpecification) null, (SBKMIPOperations.TElKMIPMessageExtension) null);
			self.PerformOperation();
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Deletes, adds or modifies one attribute, addressed as Name or Name:index. Without
		/// delete, the current value is read first: an empty result leads to AddAttribute, anything
		/// else to ModifyAttribute, and ThL.C must be able to build the attribute from the name and
		/// value. Example: Name:1 gives attributeName Name and index 1, plain Name gives index 0,
		/// and a:b:c is rejected with index -1.
		/// </summary>
		[JM("SetAttribute")]
		public void T(string uniqueId, string name, string value, bool delete) {
			Thv self = this;
			string attributeName = null;
			string[] attributeNames = null;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			if (Jx.xY(name)) Jx.w(1048577, "No attribute name specified");
			string[] parts = SBStrUtils.__Global.StringSplit(name, ':', true);
			int partCount = parts != null ? parts.Length : 0;
			int attributeIndex;
			if (partCount == 2) {
				attributeName = parts[0];
				try {
					// A non-numeric index such as Name:x sends the call to Jx.w and returns.
					attributeIndex = SBStrUtils.__Global.StrToInt(parts[1]);
				} catch (System.Exception) {
					Jx.w(1048577, "Invalid attribute name");
					return;
				}
			} else {
				if (partCount == 1) {
					attributeName = name;
					attributeIndex = 0;
				} else {
					attributeIndex = -1;
					Jx.w(1048577, "Invalid attribute name");
				}
			}
			if (delete) {
				self.StartRequest();
				this.client.DeleteAttribute(attributeName, attributeIndex, uniqueId, (SBKMIPOperations.TElKMIPMessageExtension) null);
				self.PerformOperation();
				if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
			} else {
				if (Jx.xY(value)) Jx.w(1048577, "No attribute value specified");
				attributeValue = "";
				readingAttribute = true;
				try {
					attributeNames = Jx.M(attributeNames, 1);
					// The name without any ":index" suffix is sent as the attribute name to
					// read.
					attributeNames[0] = attributeName;
					self.StartRequest();
					this.client.GetAttributes(uniqueId, attributeNames, (SBKMIPOperations.TElKMIPMessageExtension) null);
					self.PerformOperation();
					if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
				} finally {
					readingAttribute = false;
				}
				SBKMIPAttributes.TElKMIPAttribute attribute = ThL.C(attributeName, value);
				if (attribute == null) Jx.w(1048577, "Invalid attribute value");
				try {
					// The index taken from the name picks which instance of the attribute is added
					// or modified.
					attribute.Index = attributeIndex;
					self.StartRequest();
					if (SBStrUtils.__Global.StringIsEmpty(attributeValue)) this.client.AddAttribute(attribute, uniqueId, (SBKMIPOperations.TElKMIPMessageExtension) null);
					else this.client.ModifyAttribute(attribute, uniqueId, (SBKMIPOperations.TElKMIPMessageExtension) null);
					self.PerformOperation();
					if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
				} finally {
					object obj = attribute;
					Jx.xg(ref obj);
					attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
			}
		}
		
		/// <summary>
		/// Reads one attribute by its full name and returns the first returned attribute as text,
		/// or an empty string when the server returns none. Unlike SetAttribute, this method sends
		/// the name without splitting off an index.
		/// </summary>
		[JM("ReadAttribute")]
		public string qj(string uniqueId, string name) {
			Thv self = this;
			string[] attributeNames = null;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			if (Jx.xY(name)) Jx.w(1048577, "No attribute name specified");
			attributeValue = "";
			readingAttribute = true;
			string result = default;
			try {
				attributeNames = Jx.M(attributeNames, 1);
				attributeNames[0] = name;
				self.StartRequest();
				this.client.GetAttributes(uniqueId, attributeNames, (SBKMIPOperations.TElKMIPMessageExtension) null);
				self.PerformOperation();
				if (Jx.xY(this.lastError)) result = attributeValue;
				else Jx.w(20971521, this.lastError);
			} finally {
				readingAttribute = false;
			}
			return result;
		}
		
		/// <summary>
		/// Sends the caller's already encoded bytes as they are and returns the raw reply, skipping
		/// StartRequest, encoding and decoding. customRequestMode keeps HandleGetResponse from
		/// parsing the reply and is cleared in finally.
		/// </summary>
		[JM("CustomRequest")]
		public byte[] oc(byte[] request) {
			Thv self = this;
			customRequestMode = true;
			byte[] result = default;
			try {
				self.SendRequest(request);
				if (Jx.xY(this.lastError)) result = responseBytes;
				else Jx.w(20971521, this.lastError);
			} finally {
				customRequestMode = false;
			}
			return result;
		}
		
		/// <summary>
		/// Signs the input on the server with key uniqueId. Exactly one input source among
		/// inputFile, inputStream and non-empty inputBytes may be set, and at most one of
		/// outputFile and outputStream. The hash name maps through KMIPHashAlgorithm, with 4 sent
		/// when no name is given. The whole input is read into memory and sent in blockSize chunks
		/// linked by correlationValue, and the signature ends up in outputBytes and in the output
		/// file or stream.
		/// </summary>
		[JM("Sign")]
		public void F(string uniqueId, string algorithm, string padding, string hashAlgorithm, bool inputIsHash) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			// Pre-hashed input is refused outright.
			if (inputIsHash) Jx.w(1048577, "Unsupported InputIsHash mode");
			int inputCount = 0;
			if (!Jx.xY(inputFile)) inputCount++;
			if (inputStream != null) inputCount++;
			int inputLength = inputBytes != null ? inputBytes.Length : 0;
			if (inputLength > 0) inputCount++;
			if (inputCount == 0) Jx.w(1048578, "Neither input filename nor an input stream have been provided");
			if (inputCount > 1) Jx.w(1048578, "Either input filename or input stream should be specified, but not both");
			if (!Jx.xY(inputFile) && !System.IO.File.Exists(inputFile)) Jx.w(20971522, "The input file does not exist");
			if (!Jx.xY(outputFile) && outputStream != null) Jx.w(1048578, "Either output filename or output stream should be specified, but not both");
			int hashAlgorithmId;
			if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm)) hashAlgorithmId = SBKMIPCommon.__Global.KMIPHashAlgorithm(TTy.BQ(hashAlgorithm));
			else hashAlgorithmId = 4;
			if (hashAlgorithmId == -1) Jx.w(1048578, "Unsupported hash algorithm");
			System.IO.Stream source;
			byte[] data;
			object obj;
			if (!Jx.xY(inputFile)) {
				source = ie.G(inputFile);
				try {
					data = SBStreams.__Global.StreamReadAll(source);
				} finally {
					obj = source;
					Jx.xg(ref obj);
					source = (System.IO.Stream)obj;
				}
			} else if (inputStream != null) {
				data = SBStreams.__Global.StreamReadAll(inputStream);
			} else data = Jx.Wp(inputBytes);
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int position = 0;
			bool done;
			// Chunking example with blockSize 16 and 40 bytes: the first call sends 16 bytes with
			// initIndicator, the second 16 bytes with neither flag, and the third the last 8 bytes
			// with finalIndicator, since 32 + 16 >= 40. With blockSize 0, or at least the input
			// length, one call sends everything with both flags false; empty input sends one call
			// with no bytes.
			do {
				bool initIndicator = false;
				bool finalIndicator = false;
				int dataLength = data != null ? data.Length : 0;
				int chunkLength = dataLength;
				if (blockSize > 0 && position == 0 && blockSize < dataLength) initIndicator = true;
				if (blockSize > 0 && position != 0 && position + blockSize >= dataLength) finalIndicator = true;
				self.StartRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try {
					try {
						if (!Jx.xY(algorithm)) {
							int algorithmId = ThL.l(algorithm);
							if (algorithmId == -1) Jx.w(1048577, "Unsupported encryption algorithm");
							parameters.CryptographicAlgorithm = algorithmId;
						}
						parameters.HashAlgorithm = hashAlgorithmId;
						if (!Jx.xY(padding)) parameters.PaddingMethod = ThL.Gm(padding);
						if (blockSize > 0) {
							// Min keeps the last chunk inside the data, for example 40 - 32 = 8
							// bytes where 16 would overrun.
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long) (dataLength - position));
							this.client.Sign(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, position, chunkLength), correlationValue, initIndicator, finalIndicator, null);
						} else this.client.Sign(uniqueId, parameters, data, correlationValue, initIndicator, finalIndicator, null);
						// position advances before the exchange, so the end test below counts the
						// bytes already handed to the client.
						position += chunkLength;
						self.PerformOperation();
					} catch (System.Exception ex) {
						this.lastError = ex.Message;
						break;
					}
				} finally {
					obj = parameters;
					Jx.xg(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				// The loop stops once all bytes are sent or a reply has set lastError.
				done = position >= dataLength || !Jx.xY(this.lastError);
			} while (!done);
			if (Jx.xY(this.lastError)) {
				// outputBytes gets a copy, so later changes to resultData do not alter it.
				this.outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
				System.IO.Stream destination;
				if (!Jx.xY(outputFile)) {
					// The file stream opened with ie.k is released after writing, whereas a
					// caller's outputStream is written and left as is.
					destination = ie.k(outputFile);
					try {
						SBStreams.__Global.StreamWrite(destination, resultData);
					} finally {
						obj = destination;
						Jx.xg(ref obj);
						destination = (System.IO.Stream)obj;
					}
				} else if (outputStream != null) {
					SBStreams.__Global.StreamWrite(outputStream, resultData);
				}
			} else Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Verifies a signature on the server in one request, with no chunking. The input sources
		/// carry the signature and the data sources carry the signed data, each under the
		/// one-source rule. The outcome is read from signatureValidationResult, reset to 1 first,
		/// and a failed exchange also goes to Jx.w.
		/// </summary>
		[JM("Verify")]
		public void b(string uniqueId, string algorithm, string padding, string hashAlgorithm, bool inputIsHash) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			if (inputIsHash) Jx.w(1048577, "Unsupported InputIsHash mode");
			int inputCount = 0;
			if (!Jx.xY(inputFile)) inputCount++;
			if (inputStream != null) inputCount++;
			int inputLength = inputBytes != null ? inputBytes.Length : 0;
			if (inputLength > 0) inputCount++;
			if (inputCount == 0) Jx.w(1048578, "Neither input filename nor an input stream have been provided");
			if (inputCount > 1) Jx.w(1048578, "Either input filename or input stream should be specified, but not both");
			if (!Jx.xY(inputFile) && !System.IO.File.Exists(inputFile)) Jx.w(20971522, "The input file does not exist");
			int hashAlgorithmId;
			if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm)) hashAlgorithmId = SBKMIPCommon.__Global.KMIPHashAlgorithm(TTy.BQ(hashAlgorithm));
			else hashAlgorithmId = 4;
			int dataCount = 0;
			if (!Jx.xY(dataFile)) dataCount++;
			if (this.dataStream != null) dataCount++;
			int dataLength = dataBytes != null ? dataBytes.Length : 0;
			if (dataLength > 0) dataCount++;
			if (dataCount == 0) Jx.w(1048578, "Neither data filename nor a data stream have been provided");
			if (dataCount > 1) Jx.w(1048578, "Either data filename or data stream should be specified, but not both");
			if (!Jx.xY(dataFile) && !System.IO.File.Exists(dataFile)) Jx.w(20971522, "Data file does not exist");
			signatureValidationResult = 1;
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			System.IO.Stream signatureSource;
			byte[] signature;
			object obj;
			if (!Jx.xY(inputFile)) {
				signatureSource = ie.G(inputFile);
				try {
					signature = SBStreams.__Global.StreamReadAll(signatureSource);
				} finally {
					obj = signatureSource;
					Jx.xg(ref obj);
					signatureSource = (System.IO.Stream)obj;
				}
			} else if (inputStream != null) {
				signature = SBStreams.__Global.StreamReadAll(inputStream);
			} else signature = Jx.Wp(inputBytes);
			System.IO.Stream dataSource;
			byte[] data;
			if (!Jx.xY(dataFile)) {
				dataSource = ie.G(dataFile);
				try {
					data = SBStreams.__Global.StreamReadAll(dataSource);
				} finally {
					obj = dataSource;
					Jx.xg(ref obj);
					dataSource = (System.IO.Stream)obj;
				}
			} else if (this.dataStream != null) {
				data = SBStreams.__Global.StreamReadAll(this.dataStream);
			} else data = Jx.Wp(dataBytes);
			self.StartRequest();
			SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			try {
				if (!Jx.xY(algorithm)) {
					int algorithmId = ThL.l(algorithm);
					if (algorithmId == -1) Jx.w(1048577, "Unsupported encryption algorithm");
					parameters.CryptographicAlgorithm = algorithmId;
				}
				parameters.HashAlgorithm = hashAlgorithmId;
				if (!Jx.xY(padding)) parameters.PaddingMethod = ThL.Gm(padding);
				// Both indicator flags are false and no correlation value is sent, so all the data
				// goes in one part.
				this.client.SignatureVerify(uniqueId, parameters, data, signature, null, false, false, null);
				self.PerformOperation();
			} finally {
				obj = parameters;
				Jx.xg(ref obj);
				parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
			}
			if (!Jx.xY(this.lastError)) Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Encrypts the input on the server in blockSize chunks, as Sign does, appending each
		/// reply's data to resultData. The algorithm name is tried with ThL.n first and ThL.l
		/// second. A null or empty iv asks the server for a random IV, and any IV the server
		/// returns is kept in lastIV.
		/// </summary>
		[JM("Encrypt")]
		public void c(string uniqueId, string algorithm, byte[] iv, string mode, string padding, int tagLength) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			int inputCount = 0;
			if (!Jx.xY(inputFile)) inputCount++;
			if (inputStream != null) inputCount++;
			int inputLength = inputBytes != null ? inputBytes.Length : 0;
			if (inputLength > 0) inputCount++;
			if (inputCount == 0) Jx.w(1048578, "Neither input filename nor an input stream have been provided");
			if (inputCount > 1) Jx.w(1048578, "Either input filename or input stream should be specified, but not both");
			if (!Jx.xY(inputFile) && !System.IO.File.Exists(inputFile)) Jx.w(20971522, "The input file does not exist");
			if (!Jx.xY(outputFile) && outputStream != null) Jx.w(1048578, "Either output filename or output stream should be specified, but not both");
			System.IO.Stream source;
			byte[] data;
			object obj;
			if (!Jx.xY(inputFile)) {
				source = ie.G(inputFile);
				try {
					data = SBStreams.__Global.StreamReadAll(source);
				} finally {
					obj = source;
					Jx.xg(ref obj);
					source = (System.IO.Stream)obj;
				}
			} else if (inputStream != null) {
				data = SBStreams.__Global.StreamReadAll(inputStream);
			} else data = Jx.Wp(inputBytes);
			// lastIV is cleared so that an IV from an earlier call never shows up for this one.
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			lastIV = "";
			int position = 0;
			bool done;
			do {
				bool initIndicator = false;
				bool finalIndicator = false;
				int dataLength = data != null ? data.Length : 0;
				int chunkLength = dataLength;
				if (blockSize > 0 && position == 0 && blockSize < dataLength) initIndicator = true;
				if (blockSize > 0 && position != 0 && position + blockSize >= dataLength) finalIndicator = true;
				self.StartRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try {
					try {
						if (!Jx.xY(algorithm)) {
							int algorithmId = ThL.n(algorithm);
							if (algorithmId == -1) {
								algorithmId = ThL.l(algorithm);
								if (algorithmId == -1) Jx.w(1048577, "Unsupported encryption algorithm");
							}
							parameters.CryptographicAlgorithm = algorithmId;
						}
						if (!Jx.xY(mode)) parameters.BlockCipherMode = ThL.E(mode);
						if (!Jx.xY(padding)) parameters.PaddingMethod = ThL.Gm(padding);
						if (tagLength > 0) parameters.TagLength = tagLength;
						int ivLength = iv != null ? iv.Length : 0;
						// RandomIV depends on the iv length alone: a 16-byte iv gives false, and
						// that iv is sent with every chunk.
						parameters.RandomIV = ivLength == 0;
						if (blockSize > 0) {
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long) (dataLength - position));
							this.client.Encrypt(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, position, chunkLength), iv, correlationValue, initIndicator, finalIndicator, null);
						} else this.client.Encrypt(uniqueId, parameters, data, iv, correlationValue, initIndicator, finalIndicator, null);
						position += chunkLength;
						self.PerformOperation();
					} catch (System.Exception ex) {
						this.lastError = ex.Message;
						break;
					}
				} finally {
					obj = parameters;
					Jx.xg(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				done = position >= dataLength || !Jx.xY(this.lastError);
			} while (!done);
			if (Jx.xY(this.lastError)) {
				this.outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
				System.IO.Stream destination;
				if (!Jx.xY(outputFile)) {
					destination = ie.k(outputFile);
					try {
						SBStreams.__Global.StreamWrite(destination, resultData);
					} finally {
						obj = destination;
						Jx.xg(ref obj);
						destination = (System.IO.Stream)obj;
					}
				} else if (outputStream != null) {
					SBStreams.__Global.StreamWrite(outputStream, resultData);
				}
			} else Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// Decrypts in blockSize chunks under the same input, output and chunking rules as Encrypt;
		/// the iv is passed as given and no random-IV flag is set.
		/// </summary>
		[JM("Decrypt")]
		public void w(string uniqueId, string algorithm, byte[] iv, string mode, string padding, int tagLength) {
			Thv self = this;
			if (Jx.xY(uniqueId)) Jx.w(1048577, "No unique identified specified");
			int inputCount = 0;
			if (!Jx.xY(inputFile)) inputCount++;
			if (inputStream != null) inputCount++;
			int inputLength = inputBytes != null ? inputBytes.Length : 0;
			if (inputLength > 0) inputCount++;
			if (inputCount == 0) Jx.w(1048578, "Neither input filename nor an input stream have been provided");
			if (inputCount > 1) Jx.w(1048578, "Either input filename or input stream should be specified, but not both");
			if (!Jx.xY(inputFile) && !System.IO.File.Exists(inputFile)) Jx.w(20971522, "The input file does not exist");
			if (!Jx.xY(outputFile) && outputStream != null) Jx.w(1048578, "Either output filename or output stream should be specified, but not both");
			System.IO.Stream source;
			byte[] data;
			object obj;
			if (!Jx.xY(inputFile)) {
				source = ie.G(inputFile);
				try {
					data = SBStreams.__Global.StreamReadAll(source);
				} finally {
					obj = source;
					Jx.xg(ref obj);
					source = (System.IO.Stream)obj;
				}
			} else if (inputStream != null) {
				data = SBStreams.__Global.StreamReadAll(inputStream);
			} else data = Jx.Wp(inputBytes);
			resultData = SBUtils.__Global.EmptyArray();
			correlationValue = SBUtils.__Global.EmptyArray();
			int position = 0;
			bool done;
			do {
				bool initIndicator = false;
				bool finalIndicator = false;
				int dataLength = data != null ? data.Length : 0;
				int chunkLength = dataLength;
				if (blockSize > 0 && position == 0 && blockSize < dataLength) initIndicator = true;
				if (blockSize > 0 && position != 0 && position + blockSize >= dataLength) finalIndicator = true;
				self.StartRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try {
					try {
						if (!Jx.xY(algorithm)) {
							int algorithmId = ThL.n(algorithm);
							if (algorithmId == -1) {
								algorithmId = ThL.l(algorithm);
								if (algorithmId == -1) Jx.w(1048577, "Unsupported encryption algorithm");
							}
							parameters.CryptographicAlgorithm = algorithmId;
						}
						if (!Jx.xY(mode)) parameters.BlockCipherMode = ThL.E(mode);
						if (!Jx.xY(padding)) parameters.PaddingMethod = ThL.Gm(padding);
						if (tagLength > 0) parameters.TagLength = tagLength;
						if (blockSize > 0) {
							chunkLength = (int)SBUtils.__Global.Min((long)blockSize, (long) (dataLength - position));
							this.client.Decrypt(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, position, chunkLength), iv, correlationValue, initIndicator, finalIndicator, null);
						} else this.client.Decrypt(uniqueId, parameters, data, iv, correlationValue, initIndicator, finalIndicator, null);
						position += chunkLength;
						self.PerformOperation();
					} catch (System.Exception ex) {
						this.lastError = ex.Message;
						break;
					}
				} finally {
					obj = parameters;
					Jx.xg(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				done = position >= dataLength || !Jx.xY(this.lastError);
			} while (!done);
			if (Jx.xY(this.lastError)) {
				this.outputBytes = SBBufferUtils.__Global.CloneArray(resultData);
				System.IO.Stream destination;
				if (!Jx.xY(outputFile)) {
					destination = ie.k(outputFile);
					try {
						SBStreams.__Global.StreamWrite(destination, resultData);
					} finally {
						obj = destination;
						Jx.xg(ref obj);
						destination = (System.IO.Stream)obj;
					}
				} else if (outputStream != null) {
					SBStreams.__Global.StreamWrite(outputStream, resultData);
				}
			} else Jx.w(20971521, this.lastError);
		}
		
		/// <summary>
		/// The KMIPEncoding property goes through R and Wg, so it gets the same 0-to-2 check.
		/// </summary>
		[Jh("KMIPEncoding")]
		public int x {
			get {
				Thv self = this;
				return self.R();
			} set {
				Thv self = this;
				self.Wg(value);
			}
		}
		
		
		/// <summary>
		/// xh returns the single shared vu instance built by vu's static constructor.
		/// </summary>
		public override JP.AX xh() => Thv.vu.w;
		/// <summary>
		/// vu's xz returns the Thv type and Q builds a new Thv for an owner and context; its one
		/// static instance w is shared by all Thv objects through xh.
		/// </summary>
		public class vu : TTs.Ad {
			
			internal static readonly Thv.vu w;
			
			
			public vu() {
			}
			
			public override System.Type xz() => typeof(Thv);
			
			static vu() => w = new Thv.vu();
			
			public override object Q(object owner, object context) => new Thv(owner, context);
			
			public override void Wv() => base.Wv();
			
			public override void Wi() => base.Wi();
			
		}
	}
}
