/*
 * Drives a KMIP key-management client. Each public operation checks its inputs, calls InitRequest,
 * queues one or more operations on the TElKMIPClient, and calls Perform, which encodes the message
 * as TTLV, XML or JSON and posts it over a TLS or HTTP transport chosen from the base URL's
 * scheme. Responses return through HandleGetResponse and are decoded and passed to the client,
 * whose completion events run the Handle* methods. Those handlers return nothing; they write
 * shared fields such as uniqueIds, objects, resultData, correlationValue, objectState and
 * lastError, which the calling operation reads right after Perform. Mode fields such as getMode,
 * listingAttributes, readingAttribute and customRequest must be set before Perform, because the
 * handlers branch on them.
 */
using System;
using System.IO;
namespace velsaNo
{
	[aU("KMIPClient", 4866, "")]
	public class JPP : Jfw
	{
		/// <summary>
		/// Set only when the owner passed to the constructor implements IKMIPClientEvents; every
		/// Fire call below is skipped while it is null.
		/// </summary>
		protected IKMIPClientEvents events;

		/// <summary>
		/// Rebuilt by Reset. The Handle* methods wired there receive its completion events after
		/// HandleGetResponse passes the decoded response to ProcessResponse.
		/// </summary>
		protected SBKMIPClient.TElKMIPClient client;

		/// <summary>
		/// A new transport is built in every SendRequest from the base URL's scheme and handed to
		/// aT.j at the end of that call, so it only refers to a live transport while a request is
		/// running.
		/// </summary>
		protected SBKMIPTransports.TElKMIPTransport transport;

		/// <summary>
		/// Cached by GetEncoder and replaced only when the encoding setting needs a different
		/// encoder class; the same instance encodes requests and decodes responses.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;

		protected string baseUrl;

		protected string userName;

		protected string password;

		/// <summary>
		/// 0 selects TTLV, 1 XML and 2 JSON (see GetEncoder). kd rejects anything outside 0..2, and
		/// kmip/kmips URLs accept only 0.
		/// </summary>
		protected int encoding;

		/// <summary>
		/// Last message sent. SendRequest sets it before the Request event fires; ux can also set
		/// it.
		/// </summary>
		protected byte[] requestBytes;

		/// <summary>
		/// Raw bytes of the last response. SendRequest clears it at the start of each request and
		/// HandleGetResponse fills it; CustomRequest returns it undecoded.
		/// </summary>
		protected byte[] responseBytes;

		/// <summary>
		/// inputFile, inputStream and inputBytes are alternative sources. Sign, Verify, Encrypt and
		/// Decrypt demand exactly one of them, and the bytes count as a source only when non-empty.
		/// </summary>
		protected byte[] inputBytes;

		/// <summary>
		/// Only Verify reads dataFile, dataStream or dataBytes, and it again requires exactly one
		/// of them.
		/// </summary>
		protected byte[] dataBytes;

		/// <summary>
		/// Gets a copy of resultData after a successful Sign, Encrypt or Decrypt, whether or not an
		/// output file or stream is also written.
		/// </summary>
		protected byte[] outputBytes;

		protected string inputFile;

		protected string dataFile;

		protected string outputFile;

		protected Stream inputStream;

		protected Stream dataStream;

		/// <summary>
		/// At most one of outputFile and outputStream may be set. When neither is set, the result
		/// is available only through outputBytes.
		/// </summary>
		protected Stream outputStream;

		/// <summary>
		/// Supplies the certificate for Add and the subject and issuer for Generate; Read refills
		/// it from the server. Code outside the handlers replaces it only through kZ.
		/// </summary>
		protected JJP pinnedCert;

		/// <summary>
		/// Supplies the key for AddKey; ReadKey refills it. Code outside the handlers replaces it
		/// only through uJ.
		/// </summary>
		protected Tr pinnedKey;

		/// <summary>
		/// While true, HandleGetResponse keeps only the raw bytes and neither decodes nor
		/// dispatches the response. CustomRequest sets it and clears it in a finally.
		/// </summary>
		protected bool customRequest;

		/// <summary>
		/// Tells HandleGetObjectCompleted what to do with a returned object: 0 adds it to objects,
		/// 1 loads a certificate into pinnedCert, 4 loads a key into pinnedKey. Any other value
		/// leaves the response unused.
		/// </summary>
		protected int getMode;

		/// <summary>
		/// Empty means success. SendRequest clears it, and the transport, decoding and handler
		/// paths fill it, so it reflects only the latest Perform.
		/// </summary>
		protected string lastError;

		/// <summary>
		/// Holds the identifiers from the last create, register or certify response. After a key
		/// pair, index 0 is the private key id and index 1 the public key id.
		/// </summary>
		protected string[] uniqueIds;

		/// <summary>
		/// Encrypt and Decrypt responses append to it across chunks, while a Sign response
		/// overwrites it. The public operations empty it before their first request.
		/// </summary>
		protected byte[] resultData;

		/// <summary>
		/// Copied from each crypto response and passed back in the next chunk's request, which ties
		/// the chunks of one multi-part operation together.
		/// </summary>
		protected byte[] correlationValue;

		/// <summary>
		/// Verify sets this to 1 before sending. The handler maps the server's validity indicator 1
		/// to 0 and 2 to 2, and maps anything else, or a failed response, to 4. So a value of 1
		/// remains only when no verify response was handled.
		/// </summary>
		protected int validationResult;

		/// <summary>
		/// Filled by Locate results and by ReadObject. List clears it first and then adds detail to
		/// each entry from a batched attribute query.
		/// </summary>
		protected JPM objects;

		/// <summary>
		/// objectState and hasDeactivationDate are reset on every successful attribute response.
		/// They are set only in the plain mode (neither listing nor reading), which Remove and
		/// Deactivate use.
		/// </summary>
		protected int objectState;

		protected bool hasDeactivationDate;

		/// <summary>
		/// listingAttributes and readingAttribute select the branch taken in
		/// HandleGetAttributesCompleted. Each is set around one Perform and cleared in a finally.
		/// </summary>
		protected bool listingAttributes;

		protected bool readingAttribute;

		/// <summary>
		/// Text of the first attribute returned in reading mode. It stays empty when the server
		/// returns none, and SetAttribute treats that as a reason to add rather than modify.
		/// </summary>
		protected string attributeValue;

		/// <summary>
		/// Protocol version passed to every InitRequest. It defaults to 1.3 and can be changed
		/// through the MajorProtocolVersion and MinorProtocolVersion config keys.
		/// </summary>
		protected int majorVersion;

		protected int minorVersion;

		/// <summary>
		/// When positive, Sign, Encrypt and Decrypt split the input into chunks of this many bytes;
		/// 0 sends the whole input in one request. It is set through the BlockSize config key.
		/// </summary>
		protected int blockSize;

		/// <summary>
		/// In this class it is only stored and reported through the TempPath config key.
		/// </summary>
		protected string tempPath;

		/// <summary>
		/// The four auth flags are copied onto the HTTP client in SendRequest and are not applied
		/// on the TLS transport. qU and uE pack and unpack them as a bit set.
		/// </summary>
		protected bool useDigestAuth;

		protected bool useNtlmAuth;

		protected bool useKerberosAuth;

		protected bool useOAuth2;

		/// <summary>
		/// Set from the IV/counter/nonce of an Encrypt response through aT.W. Encrypt clears it
		/// first, so it stays empty when the server returns none.
		/// </summary>
		protected string ivCounterNonce;

		/// <summary>
		/// Returns the component to its defaults. It recreates the KMIP client and rewires all
		/// completion handlers, clears objects and the pinned certificate and key through their
		/// setters, and restores the connection, I/O and option fields. Because it calls methods on
		/// fax, fay, faz, fbg and objects, those must exist before it runs; the constructor creates
		/// them first.
		/// </summary>
		private void Reset()
		{
			// The old client goes to aT.j before a fresh one replaces it, so each Reset starts
			// from a new client with exactly one subscription per handler.
			if (this.client != null)
			{
				object obj = this.client;
				aT.j(ref obj);
				this.client = (SBKMIPClient.TElKMIPClient)obj;
			}
			this.client = new SBKMIPClient.TElKMIPClient();
			// Each Handle* method below is subscribed here, and these subscriptions are the only
			// path by which response data reaches the fields.
			this.client.OnMessageFailed += this.HandleMessageFailed;
			this.client.OnCreateObjectCompleted += this.HandleCreateObjectCompleted;
			this.client.OnCreateKeyPairCompleted += this.HandleCreateKeyPairCompleted;
			this.client.OnCertifyCompleted += this.HandleCertifyCompleted;
			this.client.OnRegisterObjectCompleted += this.HandleRegisterObjectCompleted;
			this.client.OnLocateCompleted += this.HandleLocateCompleted;
			this.client.OnGetObjectCompleted += this.HandleGetObjectCompleted;
			this.client.OnGetAttributesCompleted += this.HandleGetAttributesCompleted;
			this.client.OnAddAttributeCompleted += this.HandleAddAttributeCompleted;
			this.client.OnModifyAttributeCompleted += this.HandleModifyAttributeCompleted;
			this.client.OnDeleteAttributeCompleted += this.HandleDeleteAttributeCompleted;
			this.client.OnEncryptCompleted += this.HandleEncryptCompleted;
			this.client.OnDecryptCompleted += this.HandleDecryptCompleted;
			this.client.OnSignCompleted += this.HandleSignCompleted;
			this.client.OnSignatureVerifyCompleted += this.HandleSignatureVerifyCompleted;
			this.client.OnDestroyObjectCompleted += this.HandleDestroyObjectCompleted;
			this.fax.kF();
			this.fay.ki();
			this.faz.ki();
			this.fbg.I();
			this.objects.Clear();
			// Called with null. A pinned certificate or key is dropped; when none is pinned, the
			// value equals the field and the setter does nothing.
			this.kZ(null);
			this.uJ(null);
			// Starts with zero identifiers; the success handlers resize the array through aT.Ei
			// before writing to it.
			this.uniqueIds = aT.Ei(this.uniqueIds, 0);
			// The default uses the kmip scheme. SendRequest maps that scheme to the TLS transport
			// with TLS switched off, and it accepts only TTLV encoding (0).
			this.baseUrl = "kmip://localhost:5696";
			this.encoding = 0;
			// SendRequest rejects an empty user name, so this non-empty default lets a fresh
			// component send requests.
			this.userName = "anonymous";
			this.password = "";
			this.inputBytes = aT.P();
			this.dataBytes = aT.P();
			this.outputBytes = aT.P();
			this.inputFile = "";
			this.dataFile = "";
			this.outputFile = "";
			this.inputStream = null;
			this.dataStream = null;
			this.outputStream = null;
			this.customRequest = false;
			this.lastError = "";
			this.getMode = 0;
			this.responseBytes = aT.P();
			this.resultData = SBUtils.__Global.EmptyArray();
			this.correlationValue = SBUtils.__Global.EmptyArray();
			// 1 is the value that means no verify response has been handled; see validationResult.
			this.validationResult = 1;
			this.listingAttributes = false;
			this.readingAttribute = false;
			this.majorVersion = 1;
			this.minorVersion = 3;
			this.blockSize = 0;
			this.tempPath = "";
			this.useDigestAuth = false;
			this.useNtlmAuth = false;
			this.useKerberosAuth = false;
			this.useOAuth2 = false;
			this.ivCounterNonce = "";
		}

		/// <summary>
		/// Returns the encoder that matches the encoding field. It reuses the cached encoder when
		/// its class already matches; otherwise it hands the old one to aT.j and creates a new one.
		/// Example: switching encoding from 0 to 2 replaces a TTLV encoder with a JSON encoder on
		/// the next call, and a second call with 2 returns the same instance.
		/// </summary>
		protected SBKMIPMessageEncoding.TElKMIPEncoder GetEncoder()
		{
			object obj;
			if (this.encoding == 1)
			{
				if (!(this.encoder is SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder))
				{
					if (this.encoder != null)
					{
						obj = this.encoder;
						aT.j(ref obj);
						this.encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
					}
					this.encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
				}
			}
			else if (this.encoding == 2)
			{
				if (!(this.encoder is SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder))
				{
					if (this.encoder != null)
					{
						obj = this.encoder;
						aT.j(ref obj);
						this.encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
					}
					this.encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
				}
			}
			else
			{
				// Every value other than 1 and 2 ends up here, including the default 0.
				if (!(this.encoder is SBKMIPMessageEncoding.TElKMIPTTLVEncoder))
				{
					if (this.encoder != null)
					{
						obj = this.encoder;
						aT.j(ref obj);
						this.encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
					}
					this.encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
				}
			}
			return this.encoder;
		}

		/// <summary>
		/// Starts a fresh request on the client with the configured protocol version and attaches a
		/// password credential built from userName and password. Every operation calls it before
		/// queuing client operations. Whatever is queued between this call and Perform is sent in
		/// one message, as the batched GetAttributes calls in List show.
		/// </summary>
		protected void InitRequest()
		{
			this.client.InitRequest(this.majorVersion, this.minorVersion, false, false, 2, false);
			SBKMIPCommon.TElKMIPPasswordCredential credential = new SBKMIPCommon.TElKMIPPasswordCredential(this.userName, this.password);
			try
			{
				this.client.AddAuthentication(credential);
			}
			finally
			{
				// The credential object goes to aT.j as soon as AddAuthentication returns or
				// fails.
				object obj = credential;
				aT.j(ref obj);
				credential = (SBKMIPCommon.TElKMIPPasswordCredential)obj;
			}
		}

		/// <summary>
		/// Asks the client to fill a request message from what was queued since InitRequest,
		/// converts it to a node tree and encodes it with the current encoder, producing the bytes
		/// that SendRequest posts. The message and the node both go to aT.j in finally blocks; the
		/// node goes only after Encode has produced the bytes.
		/// </summary>
		protected byte[] BuildRequest()
		{
			SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
			SBKMIPMessage.TElKMIPRequestMessage request;
			object obj;
			try
			{
				request = new SBKMIPMessage.TElKMIPRequestMessage();
				try
				{
					this.client.CompleteRequest(ref request);
					request.SaveToNode(node);
				}
				finally
				{
					obj = request;
					aT.j(ref obj);
					request = (SBKMIPMessage.TElKMIPRequestMessage)obj;
				}
				return this.GetEncoder().Encode(node);
			}
			finally
			{
				obj = node;
				aT.j(ref obj);
				node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
			}
		}

		/// <summary>
		/// Posts one encoded request and leaves the outcome in responseBytes and lastError instead
		/// of returning it. The order is fixed: inputs are checked, requestBytes is recorded and
		/// the Request event fired, lastError and responseBytes are cleared, and then a transport
		/// is chosen from the URL scheme, configured, and used once.
		/// </summary>
		protected void SendRequest(byte[] request)
		{
			string protocol = null;
			string urlUser = null;
			string urlPassword = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = 0;
			// Both checks pass a message to aT.Ed with code 1048578 before any transport is built.
			if (aT.a(this.baseUrl))
			{
				aT.Ed(1048578, "No base URL provided");
			}
			if (aT.a(this.userName))
			{
				aT.Ed(1048578, "The user name is empty");
			}
			this.requestBytes = request;
			if (this.events != null)
			{
				this.events.FireRequest(this.requestBytes);
			}
			// Cleared here, so any error seen after Perform comes from this request, its decoding,
			// or the handlers.
			this.lastError = "";
			this.responseBytes = aT.P();
			// Only the parsed scheme is used to choose the transport; the full baseUrl is given to
			// the transport unchanged.
			SBStrUtils.__Global.ParseURL(this.baseUrl, true, ref protocol, ref urlUser, ref urlPassword, ref host, ref port, ref path, ref anchor, ref parameters, "");
			// kmip and kmips share the TLS transport class, and the scheme only switches TLS on or
			// off below. That transport takes TTLV only, so encodings 1 and 2 are refused here.
			if (SBStrUtils.__Global.StringEquals(protocol, "kmip") || SBStrUtils.__Global.StringEquals(protocol, "kmips"))
			{
				if (this.encoding != 0)
				{
					aT.Ed(1048577, "The chosen transport type only supports TTLV encoding");
				}
				this.transport = new SBKMIPTransports.TElKMIPTLSTransport();
			}
			else if (SBStrUtils.__Global.StringEquals(protocol, "http") || SBStrUtils.__Global.StringEquals(protocol, "https"))
			{
				// http and https use the HTTP transport, which also carries XML or JSON, with a
				// content type taken from the encoder.
				this.transport = new SBKMIPTransports.TElKMIPHTTPTransport();
			}
			else
			{
				aT.Ed(1048577, "Unsupported location");
			}
			MemoryStream stream;
			int statusCode;
			object obj;
			try
			{
				this.transport.BaseURL = this.baseUrl;
				// HandleGetResponse is subscribed before PerformRequest, because that event is how
				// the response body reaches this class.
				this.transport.OnGetResponse += this.HandleGetResponse;
				if (this.transport is SBKMIPTransports.TElKMIPTLSTransport)
				{
					// kmips enables the TLS client and plain kmip disables it, on the same
					// transport class.
					if (SBStrUtils.__Global.StringEquals(protocol, "kmips"))
					{
						(this.transport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled = true;
					}
					else
					{
						(this.transport as SBKMIPTransports.TElKMIPTLSTransport).Client.Enabled = false;
					}
					this.P((SBSimpleSSL.TElCustomSimpleSSLClient)(this.transport as SBKMIPTransports.TElKMIPTLSTransport).Client);
					Jfc.p((this.transport as SBKMIPTransports.TElKMIPTLSTransport).Client, this.fay, this.fax, this.faz);
				}
				else if (this.transport is SBKMIPTransports.TElKMIPHTTPTransport)
				{
					this.M((this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client);
					bH.W((this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client, this.fay, this.fax, this.faz);
					(this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseDigestAuth = this.useDigestAuth;
					(this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseNTLMAuth = this.useNtlmAuth;
					(this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseKerberosAuth = this.useKerberosAuth;
					(this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.UseOAuth2 = this.useOAuth2;
					(this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.SSLEnabled = !(this.faz.Q == 1);
					(this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.RequestParameters.ContentType = SBKMIPUtils.TElKMIPUtils.GetEncoderContentType(this.GetEncoder());
				}
				// The request bytes are written into a memory stream that is handed to
				// PerformRequest.
				stream = new MemoryStream();
				try
				{
					try
					{
						SBStreams.__Global.StreamWrite(stream, this.requestBytes);
						statusCode = this.transport.PerformRequest(stream);
						// A status other than 200 becomes error text: the aT.qC form of the code
						// followed by the transport's reason phrase. The finally blocks still run
						// on this return.
						if (statusCode != 200)
						{
							this.lastError = "Invalid request message (StatusCode: " + aT.qC(statusCode) + "): " + this.transport.ReasonPhrase;
							return;
						}
					}
					catch (Exception ex)
					{
						// Transport failures are caught and stored as lastError instead of
						// propagating, and the caller decides what to do with them.
						this.lastError = ex.Message;
						return;
					}
				}
				finally
				{
					obj = stream;
					aT.j(ref obj);
					stream = (MemoryStream)obj;
				}
			}
			finally
			{
				// The transport goes to aT.j after every request, including the early returns
				// above.
				obj = this.transport;
				aT.j(ref obj);
				this.transport = (SBKMIPTransports.TElKMIPTransport)obj;
			}
		}

		/// <summary>
		/// Builds and sends in one step. Callers then read lastError and the fields the handlers
		/// filled.
		/// </summary>
		protected void Perform()
		{
			this.SendRequest(this.BuildRequest());
		}

		/// <summary>
		/// Uses the server's result message, and when aT.a reports it empty, falls back to the
		/// aT.qC text of the result reason code.
		/// </summary>
		protected string GetErrorMessage(SBKMIPOperations.TElKMIPResponseBatchItem item)
		{
			string message = item.ResultMessage;
			if (aT.a(message))
			{
				message = aT.qC(item.ResultReason);
			}
			return message;
		}

		/// <summary>
		/// Registers up to two objects from one key material in separate round trips and then links
		/// them. The private part is registered only when registerPrivateKey is set and the
		/// material holds a secret key. The public part is registered whenever the material holds a
		/// public key, with a link to the private id when one exists. The result is privateId, then
		/// euo, then publicId, with a side left empty when that part was not registered.
		/// </summary>
		protected string RegisterKeyPair(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, string group, bool registerPrivateKey, bool activate)
		{
			string privateId = "";
			string publicId = "";
			SBKMIPCommon.TElKMIPObject kmipObject;
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			// Example: public-only material skips this block and leaves privateId empty, so no
			// link is added below and the final batch is skipped.
			if (registerPrivateKey && keyMaterial.SecretKey)
			{
				kmipObject = SBKMIPUtils.TElKMIPUtils.SetPrivateKey(keyMaterial, 0);
				try
				{
					this.InitRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group))
						{
							template.AddObjectGroup(group, 0);
						}
						this.client.RegisterObject(4, kmipObject, template, (SBKMIPOperations.TElKMIPMessageExtension)null);
						this.Perform();
					}
					finally
					{
						obj = template;
						aT.j(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				}
				finally
				{
					obj = kmipObject;
					aT.j(ref obj);
					kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				// uniqueIds[0] is read only when lastError is empty, which means the register
				// handler succeeded and resized the array.
				if (aT.a(this.lastError))
				{
					privateId = this.uniqueIds[0];
				}
				else
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			if (keyMaterial.PublicKey)
			{
				kmipObject = SBKMIPUtils.TElKMIPUtils.SetPublicKey(keyMaterial, 0);
				try
				{
					this.InitRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group))
						{
							template.AddObjectGroup(group, 0);
						}
						// The link is attached at registration time only when a private id exists.
						if (!aT.a(privateId))
						{
							template.AddLink(259, privateId, 0);
						}
						this.client.RegisterObject(3, kmipObject, template, (SBKMIPOperations.TElKMIPMessageExtension)null);
						this.Perform();
					}
					finally
					{
						obj = template;
						aT.j(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				}
				finally
				{
					obj = kmipObject;
					aT.j(ref obj);
					kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				if (aT.a(this.lastError))
				{
					publicId = this.uniqueIds[0];
				}
				else
				{
					// If the public registration fails after the private one succeeded, the
					// already registered private object is removed through uu before the error
					// goes to aT.Ed.
					if (!aT.a(privateId))
					{
						this.uu(privateId);
					}
					aT.Ed(20971521, this.lastError);
				}
			}
			// Both activations and the private-to-public link are sent together in one request
			// after a single InitRequest; the block runs only when both ids were obtained.
			if (!aT.a(privateId) && !aT.a(publicId))
			{
				this.InitRequest();
				if (activate)
				{
					this.client.ActivateObject(privateId, (SBKMIPOperations.TElKMIPMessageExtension)null);
					this.client.ActivateObject(publicId, (SBKMIPOperations.TElKMIPMessageExtension)null);
				}
				this.client.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(258, publicId, 0), privateId, (SBKMIPOperations.TElKMIPMessageExtension)null);
				this.Perform();
			}
			return privateId + this.euo + publicId;
		}

		/// <summary>
		/// Builds a JPr entry for a returned object and picks the ag_ value from the object's
		/// class: certificate 1, symmetric key 2, public key 4, private key 8, split key 16, PGP
		/// key 32, secret data 64, opaque 128. Key objects also pass their cryptographic length to
		/// info.p and a JPq mapping of their algorithm to info.JJ. An unrecognised class sets
		/// lastError, and the object bytes are attached only while info is non-null.
		/// </summary>
		protected JPr CreateObjectInfo(string uniqueId, SBKMIPCommon.TElKMIPObject kmipObject)
		{
			JPr info = new JPr(uniqueId);
			if (kmipObject is SBKMIPCommon.TElKMIPCertificateObject)
			{
				info.ag_ = 1;
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)
			{
				info.ag_ = 2;
				info.p((kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength, 0, "");
				// Symmetric keys use JPq.U, which also receives info.ke(); the other key types use
				// JPq.K. HandleGetAttributesCompleted makes the same split.
				info.JJ(JPq.U((kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm, info.ke()));
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPPrivateKeyObject)
			{
				info.ag_ = 8;
				info.p((kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.JJ(JPq.K((kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm));
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPPublicKeyObject)
			{
				info.ag_ = 4;
				info.p((kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.JJ(JPq.K((kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm));
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPSplitKeyObject)
			{
				info.ag_ = 16;
				info.p((kmipObject as SBKMIPCommon.TElKMIPSplitKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.JJ(JPq.K((kmipObject as SBKMIPCommon.TElKMIPSplitKeyObject).KeyBlock.CryptographicAlgorithm));
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPSecretDataObject)
			{
				info.ag_ = 64;
				// Secret data types other than 1 and 2 get no label.
				if ((kmipObject as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType == 1)
				{
					info.JJ("Password");
				}
				else if ((kmipObject as SBKMIPCommon.TElKMIPSecretDataObject).SecretDataType == 2)
				{
					info.JJ("Seed");
				}
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPOpaqueObject)
			{
				info.ag_ = 128;
			}
			else if (kmipObject is SBKMIPCommon.TElKMIPPGPKeyObject)
			{
				info.ag_ = 32;
				info.p((kmipObject as SBKMIPCommon.TElKMIPPGPKeyObject).KeyBlock.CryptographicLength, 0, "");
				info.JJ(JPq.K((kmipObject as SBKMIPCommon.TElKMIPPGPKeyObject).KeyBlock.CryptographicAlgorithm));
			}
			else
			{
				// For an unknown class the entry goes to aT.j and lastError is set.
				// HandleGetObjectCompleted adds the entry to objects only when it is non-null.
				object obj = info;
				aT.j(ref obj);
				info = (JPr)obj;
				this.lastError = "Unknown object type";
			}
			if (info != null)
			{
				info.Ji(SBKMIPUtils.TElKMIPUtils.GetObjectBytes(kmipObject));
			}
			return info;
		}

		/// <summary>
		/// Runs when the transport delivers a response body. It stores the raw bytes and fires the
		/// Response event; unless customRequest is set, it then decodes the bytes with the current
		/// encoder and passes the message to the client, whose completion events run the Handle*
		/// methods below. Decoding and processing errors become lastError instead of propagating
		/// out of the transport callback.
		/// </summary>
		protected void HandleGetResponse(object sender, Stream stream)
		{
			this.responseBytes = SBStreams.__Global.StreamReadAll(stream);
			if (this.events != null)
			{
				this.events.FireResponse(this.responseBytes);
			}
			// CustomRequest sends bytes that this client did not build, so their response is left
			// undecoded.
			if (!this.customRequest)
			{
				SBKMIPMessage.TElKMIPResponseMessage response = new SBKMIPMessage.TElKMIPResponseMessage();
				SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
				try
				{
					try
					{
						// Decoded with the encoder for the current encoding setting, which is the
						// one BuildRequest used.
						this.GetEncoder().Decode(this.responseBytes, node);
						response.LoadFromNode(node, true);
						this.client.ProcessResponse(response);
					}
					catch (Exception ex)
					{
						this.lastError = ex.Message;
					}
				}
				finally
				{
					object obj = response;
					aT.j(ref obj);
					response = (SBKMIPMessage.TElKMIPResponseMessage)obj;
					obj = node;
					aT.j(ref obj);
					node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
				}
			}
		}

		/// <summary>
		/// Handles responses reported as failed at message level by storing the server's message or
		/// reason code.
		/// </summary>
		protected void HandleMessageFailed(object sender, SBKMIPOperations.TElKMIPMessageFailedResponse response)
		{
			this.lastError = this.GetErrorMessage(response);
		}

		/// <summary>
		/// Result status 0 means success: uniqueIds becomes a one-element array holding the new id.
		/// Any other status stores the error text. The certify and register handlers follow the
		/// same pattern, and the key pair handler stores two ids.
		/// </summary>
		protected void HandleCreateObjectCompleted(object sender, SBKMIPOperations.TElKMIPCreateResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.uniqueIds = aT.Ei(this.uniqueIds, 1);
				this.uniqueIds[0] = response.UniqueIdentifier;
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// On success, index 0 is the private key id and index 1 the public key id; GenerateKey
		/// joins them in that order.
		/// </summary>
		protected void HandleCreateKeyPairCompleted(object sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.uniqueIds = aT.Ei(this.uniqueIds, 2);
				this.uniqueIds[0] = response.PrivateKeyUniqueIdentifier;
				this.uniqueIds[1] = response.PublicKeyUniqueIdentifier;
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		protected void HandleCertifyCompleted(object sender, SBKMIPOperations.TElKMIPCertifyResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.uniqueIds = aT.Ei(this.uniqueIds, 1);
				this.uniqueIds[0] = response.UniqueIdentifier;
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// RegisterKeyPair, Add and AddKey read the new id from uniqueIds[0] right after Perform.
		/// </summary>
		protected void HandleRegisterObjectCompleted(object sender, SBKMIPOperations.TElKMIPRegisterResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.uniqueIds = aT.Ei(this.uniqueIds, 1);
				this.uniqueIds[0] = response.UniqueIdentifier;
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Appends one bare JPr per located identifier to objects. List clears objects beforehand,
		/// so the results of its per-type Locate calls accumulate; for example, calls returning 3
		/// and 2 ids leave 5 entries.
		/// </summary>
		protected void HandleLocateCompleted(object sender, SBKMIPOperations.TElKMIPLocateResponse response)
		{
			if (response.ResultStatus == 0)
			{
				int count = response.UniqueIdentifiersCount;
				for (int i = 0; i < count; i++)
				{
					JPr info = new JPr(response[i]);
					this.objects.h(info);
				}
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Serves three callers through mode flags. In listing mode it fills the objects entry for
		/// the response's identifier from the returned attributes; in reading mode it keeps the
		/// text of the first attribute; otherwise it records the object's state and whether a
		/// deactivation date exists. On failure it stores the error text and leaves those results
		/// untouched.
		/// </summary>
		protected void HandleGetAttributesCompleted(object sender, SBKMIPOperations.TElKMIPGetAttributesResponse response)
		{
			if (response.ResultStatus == 0)
			{
				// Reset on each successful response, so Remove and Deactivate read values from
				// this response only; in listing or reading mode they stay 0 and false.
				this.objectState = 0;
				this.hasDeactivationDate = false;
				int algorithm = 0;
				JPr info;
				int cryptoLength;
				int certLength;
				string activationDate;
				int count;
				int i;
				SBKMIPAttributes.TElKMIPAttribute attribute;
				// List queues one GetAttributes per object, and each response is applied to the
				// entry that objects.f returns for its identifier.
				if (this.listingAttributes)
				{
					info = this.objects.f(response.UniqueIdentifier);
					// When objects.f gives null for the identifier, the response is skipped.
					if (info != null)
					{
						// Algorithm, lengths and activation date are collected first and applied
						// after the loop, so the order of attributes in the response does not
						// matter.
						cryptoLength = 0;
						certLength = 0;
						activationDate = "";
						count = response.Attributes.Count;
						for (i = 0; i < count; i++)
						{
							attribute = response.Attributes[i];
							if (attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
							{
								info.ag_ = JPq.s((attribute as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value);
							}
							else if (response.Attributes[i] is SBKMIPAttributes.TElKMIPObjectGroupAttribute)
							{
								info.z((attribute as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value);
							}
							else if (attribute is SBKMIPAttributes.TElKMIPNameAttribute)
							{
								info.JC((attribute as SBKMIPAttributes.TElKMIPNameAttribute).NameValue);
							}
							else if (attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
							{
								algorithm = (attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
							}
							else if (attribute is SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)
							{
								cryptoLength = (attribute as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
							}
							else if (attribute is SBKMIPAttributes.TElKMIPCertificateLengthAttribute)
							{
								certLength = (attribute as SBKMIPAttributes.TElKMIPCertificateLengthAttribute).Value;
							}
							else if (attribute is SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute)
							{
								// A subject that fails to parse is skipped silently, and the
								// object's other attributes are still applied.
								try
								{
									SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
									try
									{
										byte[] subject = (attribute as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName;
										rdn.LoadFromBuffer(subject, 0, (subject != null) ? subject.Length : 0, false);
										info.JW(rdn.SaveToDNString());
									}
									finally
									{
										object obj = rdn;
										aT.j(ref obj);
										rdn = (SBRDN.TElRelativeDistinguishedName)obj;
									}
								}
								catch (Exception)
								{
								}
							}
							else if (attribute is SBKMIPAttributes.TElKMIPDigestAttribute && (attribute as SBKMIPAttributes.TElKMIPDigestAttribute).KeyFormatType == 5)
							{
								// Only digests with key format type 5 are kept; digests in other
								// formats fall through and are ignored.
								info.JM((attribute as SBKMIPAttributes.TElKMIPDigestAttribute).DigestValue);
							}
							else if (attribute is SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute)
							{
								info.Jo((attribute as SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute).Value);
							}
							else if (attribute is SBKMIPAttributes.TElKMIPActivationDateAttribute)
							{
								activationDate = aT.U((attribute as SBKMIPAttributes.TElKMIPActivationDateAttribute).Value);
							}
						}
						// The algorithm is turned into text according to the recorded ag_. Values
						// 1, 4 and 8, which CreateObjectInfo assigns to certificates, public keys
						// and private keys, use JPq.K; 2 uses JPq.U; anything else gets the text
						// Unknown.
						switch (info.ag_)
						{
						case 1:
						case 4:
						case 8:
							info.JJ(JPq.K(algorithm));
							break;
						case 2:
							info.JJ(JPq.U(algorithm, info.ke()));
							break;
						default:
							info.JJ("Unknown");
							break;
						}
						// Zero lengths and an empty activation date are passed when the server
						// returned none of those attributes.
						info.p(cryptoLength, certLength, activationDate);
					}
				}
				else if (this.readingAttribute)
				{
					// Only the first returned attribute is used. An empty list leaves
					// attributeValue empty, as the caller set it.
					if (response.Attributes.Count > 0)
					{
						this.attributeValue = JPq.Fg(response.Attributes[0]);
					}
				}
				else
				{
					count = response.Attributes.Count;
					for (i = 0; i < count; i++)
					{
						attribute = response.Attributes[i];
						// If the response has no Deactivation Date attribute, hasDeactivationDate
						// stays false, and later AddAttribute is chosen over ModifyAttribute.
						if (attribute is SBKMIPAttributes.TElKMIPStateAttribute)
						{
							this.objectState = (attribute as SBKMIPAttributes.TElKMIPStateAttribute).Value;
						}
						else if (attribute is SBKMIPAttributes.TElKMIPDeactivationDateAttribute)
						{
							this.hasDeactivationDate = true;
						}
					}
				}
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// The add, modify, delete and destroy handlers only record failures; on success they store
		/// nothing that callers use.
		/// </summary>
		protected void HandleAddAttributeCompleted(object sender, SBKMIPOperations.TElKMIPAddAttributeResponse response)
		{
			if (response.ResultStatus != 0)
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		protected void HandleModifyAttributeCompleted(object sender, SBKMIPOperations.TElKMIPModifyAttributeResponse response)
		{
			if (response.ResultStatus != 0)
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		protected void HandleDeleteAttributeCompleted(object sender, SBKMIPOperations.TElKMIPDeleteAttributeResponse response)
		{
			if (response.ResultStatus != 0)
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Routes a returned object by getMode. Mode 0 turns it into a JPr entry in objects; mode 1
		/// requires a certificate and loads it into pinnedCert; mode 4 accepts a symmetric, private
		/// or public key and loads it into pinnedKey. A wrong object type or a conversion exception
		/// becomes lastError, so Read or ReadKey on the wrong id reports an error.
		/// </summary>
		protected void HandleGetObjectCompleted(object sender, SBKMIPOperations.TElKMIPGetResponse response)
		{
			if (response.ResultStatus == 0)
			{
				if (this.getMode == 0)
				{
					JPr info = this.CreateObjectInfo(response.UniqueIdentifier, response.ReturnedObject);
					if (info != null)
					{
						this.objects.h(info);
					}
				}
				else
				{
					object obj;
					if (this.getMode == 1)
					{
						if (response.ReturnedObject is SBKMIPCommon.TElKMIPCertificateObject)
						{
							try
							{
								SBX509.TElX509Certificate cert = SBKMIPUtils.TElKMIPUtils.GetCertificate(response.ReturnedObject as SBKMIPCommon.TElKMIPCertificateObject);
								try
								{
									// Read clears the pinned certificate through kZ(null) first,
									// so a new JJP is normally created here.
									if (this.pinnedCert == null)
									{
										this.pinnedCert = new JJP();
									}
									this.pinnedCert.o(cert, false);
								}
								finally
								{
									obj = cert;
									aT.j(ref obj);
									cert = (SBX509.TElX509Certificate)obj;
								}
							}
							catch (Exception ex)
							{
								this.lastError = ex.Message;
							}
						}
						else
						{
							this.lastError = "Object with the specified unique identifier is not certificate";
						}
					}
					else if (this.getMode == 4)
					{
						if (response.ReturnedObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)
						{
							try
							{
								SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey = SBKMIPUtils.TElKMIPUtils.GetSymmetricKey(response.ReturnedObject as SBKMIPCommon.TElKMIPSymmetricKeyObject);
								try
								{
									// ReadKey clears pinnedKey through uJ(null) first, so a new Tr
									// is normally created here.
									if (this.pinnedKey == null)
									{
										this.pinnedKey = new Tr();
									}
									this.pinnedKey.v(symmetricKey);
								}
								finally
								{
									obj = symmetricKey;
									aT.j(ref obj);
									symmetricKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
								}
							}
							catch (Exception ex)
							{
								this.lastError = ex.Message;
							}
						}
						else
						{
							SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
							if (response.ReturnedObject is SBKMIPCommon.TElKMIPPrivateKeyObject)
							{
								try
								{
									keyMaterial = SBKMIPUtils.TElKMIPUtils.GetPrivateKey(response.ReturnedObject as SBKMIPCommon.TElKMIPPrivateKeyObject);
									try
									{
										if (this.pinnedKey == null)
										{
											this.pinnedKey = new Tr();
										}
										this.pinnedKey.v(keyMaterial);
									}
									finally
									{
										obj = keyMaterial;
										aT.j(ref obj);
										keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
									}
								}
								catch (Exception ex)
								{
									this.lastError = ex.Message;
								}
							}
							else if (response.ReturnedObject is SBKMIPCommon.TElKMIPPublicKeyObject)
							{
								try
								{
									keyMaterial = SBKMIPUtils.TElKMIPUtils.GetPublicKey(response.ReturnedObject as SBKMIPCommon.TElKMIPPublicKeyObject);
									try
									{
										if (this.pinnedKey == null)
										{
											this.pinnedKey = new Tr();
										}
										this.pinnedKey.v(keyMaterial);
									}
									finally
									{
										obj = keyMaterial;
										aT.j(ref obj);
										keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)obj;
									}
								}
								catch (Exception ex)
								{
									this.lastError = ex.Message;
								}
							}
							else
							{
								this.lastError = "Object with the specified unique identifier is not key";
							}
						}
					}
				}
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		protected void HandleDestroyObjectCompleted(object sender, SBKMIPOperations.TElKMIPDestroyResponse response)
		{
			if (response.ResultStatus != 0)
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Runs once per chunk. It keeps the latest correlation value for the next request, updates
		/// ivCounterNonce only when the response carries a non-empty nonce, and appends the
		/// returned data; for example, chunks returning 16 and 8 bytes leave 24 bytes in
		/// resultData.
		/// </summary>
		protected void HandleEncryptCompleted(object sender, SBKMIPOperations.TElKMIPEncryptResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				byte[] nonce = response.IVCounterNonce;
				int nonceLength = (nonce != null) ? nonce.Length : 0;
				if (nonceLength > 0)
				{
					this.ivCounterNonce = aT.W(nonce, 0, nonceLength);
				}
				this.resultData = SBBufferUtils.__Global.SBConcatArrays(this.resultData, response.Data);
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Accumulates the same way as encryption, but without the nonce.
		/// </summary>
		protected void HandleDecryptCompleted(object sender, SBKMIPOperations.TElKMIPDecryptResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				this.resultData = SBBufferUtils.__Global.SBConcatArrays(this.resultData, response.Data);
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Unlike encryption and decryption, the signature replaces resultData, so with chunked
		/// signing only the last response's signature data remains.
		/// </summary>
		protected void HandleSignCompleted(object sender, SBKMIPOperations.TElKMIPSignResponse response)
		{
			if (response.ResultStatus == 0)
			{
				this.correlationValue = SBBufferUtils.__Global.CloneArray(response.CorrelationValue);
				this.resultData = SBBufferUtils.__Global.CloneArray(response.SignatureData);
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
			}
		}

		/// <summary>
		/// Example: indicator 2 gives 2, while a failed response gives 4 and also sets lastError.
		/// </summary>
		protected void HandleSignatureVerifyCompleted(object sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse response)
		{
			if (response.ResultStatus == 0)
			{
				switch (response.ValidityIndicator)
				{
				case 1:
					this.validationResult = 0;
					break;
				case 2:
					this.validationResult = 2;
					break;
				default:
					this.validationResult = 4;
					break;
				}
			}
			else
			{
				this.lastError = this.GetErrorMessage(response);
				this.validationResult = 4;
			}
		}

		/// <summary>
		/// Forwards the call unchanged to FireExternalSign when an events sink is present;
		/// otherwise it does nothing.
		/// </summary>
		protected override void r(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (this.events != null)
			{
				this.events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
			}
		}

		/// <summary>
		/// Acts only on the HTTP transport when disposition is 1. A non-empty PSK identity hint
		/// from the server's extensions is passed to fbf.aa, reported as a
		/// TLSExtensions.PreSharedIdentityHint notification, and raised as a TLSPSK event with the
		/// connection id obtained through xT().
		/// </summary>
		protected override void Er(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
		{
			if (this.transport is SBKMIPTransports.TElKMIPHTTPTransport && (int)disposition == 1)
			{
				string hint = ((this.transport as SBKMIPTransports.TElKMIPHTTPTransport).Client.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
				if (!aT.a(hint))
				{
					this.fbf.aa(hint);
					if (this.events != null)
					{
						this.events.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
						this.events.FireTLSPSK(((Jfw.sV)this.xT()).a(sender), hint);
					}
				}
			}
		}

		protected override void Eu(string eventId, string eventParam)
		{
			if (this.events != null)
			{
				this.events.FireNotification(eventId, eventParam);
			}
		}

		/// <summary>
		/// The TLS callbacks here forward directly to events. Arrays such as accept and abort are
		/// passed as the same array objects, so element values set by an event handler are visible
		/// to the caller afterwards.
		/// </summary>
		protected override void m(string connectionId, string serverHost, bool[] accept)
		{
			if (this.events != null)
			{
				this.events.FireTLSCertValidate(connectionId, serverHost, accept);
			}
		}

		protected override void Q(string connectionId, string caNames)
		{
			if (this.events != null)
			{
				this.events.FireTLSCertNeeded(connectionId, caNames);
			}
		}

		protected override void l(string connectionId, string hint)
		{
			if (this.events != null)
			{
				this.events.FireTLSPSK(connectionId, hint);
			}
		}

		protected override void F(string host, bool[] abort)
		{
			if (this.events != null)
			{
				this.events.FireTLSHandshake(host, abort);
			}
		}

		protected override void O(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (this.events != null)
			{
				this.events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
			}
		}

		protected override void El(string host)
		{
			if (this.events != null)
			{
				this.events.FireTLSShutdown(host);
			}
		}

		/// <summary>
		/// Status and details are joined with a semicolon; for example, good and x become good;x.
		/// </summary>
		protected override void i(string status, string details)
		{
			if (this.events != null)
			{
				this.events.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
			}
		}

		/// <summary>
		/// Plain accessors for baseUrl. SendRequest parses the value on every request, so a new URL
		/// takes effect at the next operation.
		/// </summary>
		public string j()
		{
			return this.baseUrl;
		}

		public void kN(string value)
		{
			this.baseUrl = value;
		}

		public string b()
		{
			return this.userName;
		}

		/// <summary>
		/// An empty user name is accepted here but rejected later by SendRequest.
		/// </summary>
		public void kT(string value)
		{
			this.userName = value;
		}

		public string I()
		{
			return this.password;
		}

		/// <summary>
		/// Sent together with the user name as a password credential on every InitRequest.
		/// </summary>
		public void kH(string value)
		{
			this.password = value;
		}

		public int P()
		{
			return this.encoding;
		}

		/// <summary>
		/// Accepts only 0, 1 and 2. A value such as 3 goes to aT.Ed with code 1048580, and encoding
		/// is not assigned.
		/// </summary>
		public void kd(int value)
		{
			if (value >= 0 && value <= 2)
			{
				this.encoding = value;
			}
			else
			{
				aT.Ed(1048580, "Unsupported KMIP encoding");
			}
		}

		public byte[] X()
		{
			return this.inputBytes;
		}

		/// <summary>
		/// The given array passes through aT.qd before it is stored.
		/// </summary>
		public void kS(byte[] value)
		{
			this.inputBytes = aT.qd(value);
		}

		public byte[] h()
		{
			return this.dataBytes;
		}

		/// <summary>
		/// Verify uses these bytes as the signed data when neither dataFile nor dataStream is set.
		/// </summary>
		public void kp(byte[] value)
		{
			this.dataBytes = aT.qd(value);
		}

		/// <summary>
		/// Read-only here; filled after a successful Sign, Encrypt or Decrypt.
		/// </summary>
		public byte[] s()
		{
			return this.outputBytes;
		}

		public string z()
		{
			return this.inputFile;
		}

		public void kW(string value)
		{
			this.inputFile = value;
		}

		public string qa()
		{
			return this.dataFile;
		}

		public void kQ(string value)
		{
			this.dataFile = value;
		}

		public string qq()
		{
			return this.outputFile;
		}

		public void kl(string value)
		{
			this.outputFile = value;
		}

		public Stream qy()
		{
			return this.inputStream;
		}

		/// <summary>
		/// Sign, Verify, Encrypt and Decrypt read this stream through StreamReadAll. It is not
		/// passed to aT.j here, unlike the stream opened for inputFile.
		/// </summary>
		public void kF(Stream value)
		{
			this.inputStream = value;
		}

		public Stream qg()
		{
			return this.dataStream;
		}

		public void ki(Stream value)
		{
			this.dataStream = value;
		}

		public Stream qm()
		{
			return this.outputStream;
		}

		/// <summary>
		/// Result bytes are written to this stream, but it is not passed to aT.j, unlike the stream
		/// opened for outputFile.
		/// </summary>
		public void kB(Stream value)
		{
			this.outputStream = value;
		}

		public JJP qF()
		{
			return this.pinnedCert;
		}

		/// <summary>
		/// Replaces the pinned certificate. When the new value differs from the field, the current
		/// certificate goes to aT.j and the field is set to null in a finally; then, if
		/// zq.ka(value) holds, a new JJP is created and ES is called with value. The field never
		/// holds the caller's object, and passing the current instance does nothing.
		/// </summary>
		public void kZ(JJP value)
		{
			if (value != this.pinnedCert)
			{
				if (this.pinnedCert != null)
				{
					try
					{
						object obj = this.pinnedCert;
						aT.j(ref obj);
						this.pinnedCert = (JJP)obj;
					}
					finally
					{
						this.pinnedCert = null;
					}
				}
				if (zq.ka(value))
				{
					this.pinnedCert = new JJP();
					this.pinnedCert.ES(value);
				}
			}
		}

		public Tr qR()
		{
			return this.pinnedKey;
		}

		/// <summary>
		/// Same replacement rules as kZ, applied to the pinned key with a new Tr.
		/// </summary>
		public void uJ(Tr value)
		{
			if (value != this.pinnedKey)
			{
				if (this.pinnedKey != null)
				{
					try
					{
						object obj = this.pinnedKey;
						aT.j(ref obj);
						this.pinnedKey = (Tr)obj;
					}
					finally
					{
						this.pinnedKey = null;
					}
				}
				if (zq.ka(value))
				{
					this.pinnedKey = new Tr();
					this.pinnedKey.ES(value);
				}
			}
		}

		/// <summary>
		/// Returns the live list that List, ReadObject and the handlers modify.
		/// </summary>
		public JPM qW()
		{
			return this.objects;
		}

		public int ql()
		{
			return this.validationResult;
		}

		/// <summary>
		/// Packs the auth flags into a bit set that always includes 1: digest adds 2, NTLM 4,
		/// Kerberos 8 and OAuth2 16. Example: digest plus Kerberos gives 1|2|8 = 11.
		/// </summary>
		public int qU()
		{
			int flags = 1;
			if (this.useDigestAuth)
			{
				flags |= 2;
			}
			if (this.useNtlmAuth)
			{
				flags |= 4;
			}
			if (this.useKerberosAuth)
			{
				flags |= 8;
			}
			if (this.useOAuth2)
			{
				flags |= 16;
			}
			return flags;
		}

		/// <summary>
		/// Inverse of qU, with bit 1 ignored; uE(11) turns on digest and Kerberos and turns off
		/// NTLM and OAuth2.
		/// </summary>
		public void uE(int value)
		{
			this.useDigestAuth = ((value & 2) == 2);
			this.useNtlmAuth = ((value & 4) == 4);
			this.useKerberosAuth = ((value & 8) == 8);
			this.useOAuth2 = ((value & 16) == 16);
		}

		public string qT()
		{
			return this.ivCounterNonce;
		}

		/// <summary>
		/// Config getter. Four keys are handled here and converted through xT().xA, and any other
		/// name goes to the base class.
		/// </summary>
		protected override string EQ(string name)
		{
			if (aT.EW(name, "MajorProtocolVersion"))
			{
				return this.xT().xA((long)this.majorVersion);
			}
			if (aT.EW(name, "MinorProtocolVersion"))
			{
				return this.xT().xA((long)this.minorVersion);
			}
			if (aT.EW(name, "BlockSize"))
			{
				return this.xT().xA((long)this.blockSize);
			}
			if (aT.EW(name, "TempPath"))
			{
				return this.xT().xA(this.tempPath);
			}
			return base.EQ(name);
		}

		/// <summary>
		/// Config setter matching EQ. The version numbers and BlockSize go through xT().K and
		/// TempPath through xT().L; new values are used from the next InitRequest or chunked
		/// operation.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "MajorProtocolVersion"))
			{
				this.majorVersion = this.xT().K(value);
			}
			else if (aT.EW(name, "MinorProtocolVersion"))
			{
				this.minorVersion = this.xT().K(value);
			}
			else if (aT.EW(name, "BlockSize"))
			{
				this.blockSize = this.xT().K(value);
			}
			else if (aT.EW(name, "TempPath"))
			{
				this.tempPath = this.xT().L(value);
			}
			else
			{
				base.S(name, value);
			}
		}

		/// <summary>
		/// Runs the base reset first and then this class's Reset, so the client and fields are
		/// rebuilt after the base state.
		/// </summary>
		protected override void xN()
		{
			base.xN();
			this.Reset();
		}

		/// <summary>
		/// Creates the helper objects and the object list before calling Reset, because Reset calls
		/// methods on fax, fay, faz, fbg and objects. client, pinnedCert and pinnedKey start as
		/// null, so Reset skips the aT.j call on the client and the setters find nothing to
		/// replace.
		/// </summary>
		public JPP(object owner, object config) : base(owner, config)
		{
			if (owner is IKMIPClientEvents)
			{
				this.events = (IKMIPClientEvents)owner;
			}
			this.client = null;
			this.pinnedCert = null;
			this.pinnedKey = null;
			this.fax = new XM();
			this.fay = new Xq();
			this.faz = new Xa();
			this.objects = new JPM();
			this.fbg = new Jfe();
			this.Reset();
			Jfd.e().X();
		}

		/// <summary>
		/// Passes every owned object to aT.j before calling the base xC; the encoder, pinned
		/// certificate and pinned key are passed only when present.
		/// </summary>
		public override void xC()
		{
			object obj = this.client;
			aT.j(ref obj);
			this.client = (SBKMIPClient.TElKMIPClient)obj;
			obj = this.objects;
			aT.j(ref obj);
			this.objects = (JPM)obj;
			obj = this.fax;
			aT.j(ref obj);
			this.fax = (XM)obj;
			obj = this.fay;
			aT.j(ref obj);
			this.fay = (Xq)obj;
			obj = this.faz;
			aT.j(ref obj);
			this.faz = (Xa)obj;
			obj = this.fbg;
			aT.j(ref obj);
			this.fbg = (Jfe)obj;
			if (this.encoder != null)
			{
				obj = this.encoder;
				aT.j(ref obj);
				this.encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
			}
			if (this.pinnedCert != null)
			{
				obj = this.pinnedCert;
				aT.j(ref obj);
				this.pinnedCert = (JJP)obj;
			}
			if (this.pinnedKey != null)
			{
				obj = this.pinnedKey;
				aT.j(ref obj);
				this.pinnedKey = (Tr)obj;
			}
			base.xC();
		}

		/// <summary>
		/// SendRequest overwrites requestBytes with whatever it sends, so a value stored here lasts
		/// only until the next request.
		/// </summary>
		[ae("SetRequestBytes")]
		public void ux(byte[] value)
		{
			this.requestBytes = aT.qd(value);
		}

		/// <summary>
		/// The next response overwrites this value as well.
		/// </summary>
		[ae("SetResponseBytes")]
		public void uk(byte[] value)
		{
			this.responseBytes = aT.qd(value);
		}

		/// <summary>
		/// Asks the server to certify the object uniqueId and returns the new certificate's id from
		/// uniqueIds[0]. The template carries a usage mask from GetCertificateKeyUsage(null) and,
		/// when a certificate is pinned, its sX subject and sL issuer strings as encoded names.
		/// Activation, when requested, is a second round trip on the new id.
		/// </summary>
		[ae("Generate")]
		public string Ox(string uniqueId, bool activate)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.InitRequest();
			SBKMIPAttributes.TElKMIPTemplateAttribute template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			SBRDN.TElRelativeDistinguishedName rdn;
			object obj;
			try
			{
				template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
				if (this.pinnedCert != null)
				{
					rdn = new SBRDN.TElRelativeDistinguishedName();
					try
					{
						// A subject or issuer that fails to parse is left out of the template, and
						// the call still goes ahead.
						if (!aT.a(this.pinnedCert.sX()))
						{
							try
							{
								rdn.LoadFromDNString(this.pinnedCert.sX(), true);
								template.AddX509CertificateSubject(rdn.SaveToBuffer(), new byte[0][]);
							}
							catch (Exception)
							{
							}
						}
						if (!aT.a(this.pinnedCert.sL()))
						{
							try
							{
								rdn.LoadFromDNString(this.pinnedCert.sL(), true);
								template.AddX509CertificateIssuer(rdn.SaveToBuffer(), new byte[0][]);
							}
							catch (Exception)
							{
							}
						}
					}
					finally
					{
						obj = rdn;
						aT.j(ref obj);
						rdn = (SBRDN.TElRelativeDistinguishedName)obj;
					}
				}
				this.client.Certify(uniqueId, template, null);
				this.Perform();
			}
			finally
			{
				obj = template;
				aT.j(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string result = default(string);
			// Success is judged by the certify request's lastError, and the id is read before any
			// activation.
			if (aT.a(this.lastError))
			{
				result = this.uniqueIds[0];
				if (activate)
				{
					this.InitRequest();
					this.client.ActivateObject(result, (SBKMIPOperations.TElKMIPMessageExtension)null);
					this.Perform();
				}
			}
			else
			{
				aT.Ed(20971521, this.lastError);
			}
			return result;
		}

		/// <summary>
		/// Creates a key pair when JPq.q recognises the algorithm, or a single object through
		/// CreateObject(2) when only JPq.R does; when neither recognises it, the call goes to
		/// aT.Ed. The template holds usage mask 911, an optional group, the algorithm, curve
		/// parameters when JPq.P knows the curve, and the length when it is positive. The result
		/// joins all returned ids with euo: the private id then the public id for a pair, or the
		/// single id.
		/// </summary>
		[ae("GenerateKey")]
		public string I(string algorithm, string curve, string scheme, int keyLength, string group, bool activate)
		{
			if (JPq.q(algorithm) == -1 && JPq.R(algorithm) == -1)
			{
				aT.Ed(20971523, "Unsupported key algorithm");
			}
			this.InitRequest();
			SBKMIPAttributes.TElKMIPTemplateAttribute template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			int curveId;
			object obj;
			try
			{
				template.AddCryptographicUsageMask(911);
				if (!SBStrUtils.__Global.StringIsEmpty(group))
				{
					template.AddObjectGroup(group, 0);
				}
				if (!(JPq.q(algorithm) == -1))
				{
					template.AddCryptographicAlgorithm(JPq.q(algorithm));
				}
				else
				{
					template.AddCryptographicAlgorithm(JPq.R(algorithm));
				}
				// A curve that JPq.P does not know (-1) is simply not added.
				curveId = JPq.P(curve);
				if (curveId != -1)
				{
					template.AddCryptographicDomainParameters(0, curveId);
				}
				if (keyLength > 0)
				{
					template.AddCryptographicLength(keyLength);
				}
				if (!(JPq.q(algorithm) == -1))
				{
					this.client.CreateKeyPair(template, null, null, null);
				}
				else
				{
					this.client.CreateObject(2, template, null);
				}
				this.Perform();
			}
			finally
			{
				obj = template;
				aT.j(ref obj);
				template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			}
			string result = default(string);
			if (aT.a(this.lastError))
			{
				int count;
				// All returned ids are activated in one batch after a single InitRequest.
				if (activate)
				{
					this.InitRequest();
					count = (this.uniqueIds != null) ? this.uniqueIds.Length : 0;
					for (int i = 0; i < count; i++)
					{
						this.client.ActivateObject(this.uniqueIds[i], null);
					}
					this.Perform();
				}
				result = this.uniqueIds[0];
				count = (this.uniqueIds != null) ? this.uniqueIds.Length : 0;
				for (int i = 1; i < count; i++)
				{
					result = result + this.euo + this.uniqueIds[i];
				}
			}
			else
			{
				aT.Ed(20971521, this.lastError);
			}
			return result;
		}

		/// <summary>
		/// Registers the pinned certificate's key material through RegisterKeyPair, then registers
		/// the certificate itself with a link to the public key id. On success it returns the
		/// certificate id, private id and public id joined by euo. If the certificate registration
		/// fails, both key objects registered just before are removed through uu before the error
		/// goes to aT.Ed.
		/// </summary>
		[ae("Add")]
		public string L(bool registerPrivateKey, string group, bool activate)
		{
			if (this.pinnedCert == null)
			{
				aT.Ed(1048578, "This operation requires a certificate to be pinned");
			}
			string privateId = this.RegisterKeyPair(this.pinnedCert.sT().KeyMaterial, group, registerPrivateKey, activate);
			// RegisterKeyPair always puts euo between the two ids, so the text is split at its
			// first occurrence: the part before it becomes privateId, and the text from separator
			// + 1 on becomes publicId.
			int separator = SBStrUtils.__Global.StringIndexOf(privateId, this.euo);
			string publicId = SBStrUtils.__Global.StringSubstring(privateId, separator + 1);
			privateId = SBStrUtils.__Global.StringRemove(privateId, separator);
			this.InitRequest();
			SBKMIPCommon.TElKMIPObject kmipObject = SBKMIPUtils.TElKMIPUtils.SetCertificate(this.pinnedCert.sT(), 0);
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			string result = default(string);
			try
			{
				template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
				try
				{
					// The certificate's usage mask comes from the certificate itself rather than
					// the fixed 911 used for keys.
					template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(this.pinnedCert.sT()));
					if (!SBStrUtils.__Global.StringIsEmpty(group))
					{
						template.AddObjectGroup(group, 0);
					}
					if (!aT.a(publicId))
					{
						template.AddLink(258, publicId, 0);
					}
					this.client.RegisterObject(1, kmipObject, template, null);
					this.Perform();
				}
				finally
				{
					obj = template;
					aT.j(ref obj);
					template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
				}
				if (aT.a(this.lastError))
				{
					result = this.uniqueIds[0] + this.euo + privateId + this.euo + publicId;
					if (activate)
					{
						this.InitRequest();
						this.client.ActivateObject(this.uniqueIds[0], null);
						this.Perform();
					}
				}
				else
				{
					if (!aT.a(privateId))
					{
						this.uu(privateId);
					}
					if (!aT.a(publicId))
					{
						this.uu(publicId);
					}
					aT.Ed(20971521, this.lastError);
				}
			}
			finally
			{
				obj = kmipObject;
				aT.j(ref obj);
				kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
			}
			return result;
		}

		/// <summary>
		/// Registers the pinned key. Symmetric material is registered alone as object type 2 with
		/// usage mask 911 and an optional group, and its id is returned. Public-key material goes
		/// through RegisterKeyPair with the private part requested, and both ids are returned
		/// joined by euo. Anything else goes to aT.Ed with code 20971524.
		/// </summary>
		[ae("AddKey")]
		public string OE(string group, bool activate)
		{
			if (this.pinnedKey == null)
			{
				aT.Ed(1048578, "This operation requires a key to be pinned");
			}
			SBKMIPCommon.TElKMIPObject kmipObject;
			SBKMIPAttributes.TElKMIPTemplateAttribute template;
			object obj;
			string result = default(string);
			if (this.pinnedKey.L is SBSymmetricCrypto.TElSymmetricKeyMaterial)
			{
				kmipObject = SBKMIPUtils.TElKMIPUtils.SetSymmetricKey(this.pinnedKey.L as SBSymmetricCrypto.TElSymmetricKeyMaterial, 1);
				try
				{
					this.InitRequest();
					template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group))
						{
							template.AddObjectGroup(group, 0);
						}
						this.client.RegisterObject(2, kmipObject, template, null);
						this.Perform();
					}
					finally
					{
						obj = template;
						aT.j(ref obj);
						template = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
					}
				}
				finally
				{
					obj = kmipObject;
					aT.j(ref obj);
					kmipObject = (SBKMIPCommon.TElKMIPObject)obj;
				}
				if (aT.a(this.lastError))
				{
					result = this.uniqueIds[0];
					if (activate)
					{
						this.InitRequest();
						this.client.ActivateObject(result, null);
						this.Perform();
					}
				}
				else
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			else if (this.pinnedKey.L is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				result = this.RegisterKeyPair(this.pinnedKey.L as SBPublicKeyCrypto.TElPublicKeyMaterial, group, true, activate);
			}
			else
			{
				aT.Ed(20971524, "Invalid key");
			}
			return result;
		}

		/// <summary>
		/// Destroys an object in up to three round trips. It reads State and Deactivation Date;
		/// when the state is 2, it sets a deactivation date one minute before the current time;
		/// then it destroys the object. The date is modified when one already exists and added
		/// otherwise, as reported by the plain mode of HandleGetAttributesCompleted.
		/// </summary>
		[ae("Remove")]
		public void uu(string uniqueId)
		{
			string[] names = null;
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.InitRequest();
			SBUtils.__Global.SetLength(ref names, 2);
			names[0] = "State";
			names[1] = "Deactivation Date";
			// listingAttributes and readingAttribute are both false here, so the handler takes the
			// plain branch that fills objectState and hasDeactivationDate.
			this.client.GetAttributes(uniqueId, names, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
			if (this.objectState == 2)
			{
				this.InitRequest();
				SBKMIPAttributes.TElKMIPAttribute attribute = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
				try
				{
					if (this.hasDeactivationDate)
					{
						this.client.ModifyAttribute(attribute, uniqueId, null);
					}
					else
					{
						this.client.AddAttribute(attribute, uniqueId, null);
					}
					this.Perform();
				}
				finally
				{
					object obj = attribute;
					aT.j(ref obj);
					attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
				if (!aT.a(this.lastError))
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			this.InitRequest();
			this.client.DestroyObject(uniqueId, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// A single round trip; a server error goes to aT.Ed with code 20971521.
		/// </summary>
		[ae("Activate")]
		public void ur(string uniqueId)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.InitRequest();
			this.client.ActivateObject(uniqueId, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Starts like Remove, but the deactivation date is the current time and both states 1 and
		/// 2 are accepted, which the error message below calls pre-active and active. Any other
		/// state goes to aT.Ed with code 1048577.
		/// </summary>
		[ae("Deactivate")]
		public void uO(string uniqueId)
		{
			string[] names = null;
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.InitRequest();
			SBUtils.__Global.SetLength(ref names, 2);
			names[0] = "State";
			names[1] = "Deactivation Date";
			this.client.GetAttributes(uniqueId, names, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
			if (this.objectState == 2 || this.objectState == 1)
			{
				this.InitRequest();
				SBKMIPAttributes.TElKMIPAttribute attribute = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeNow());
				try
				{
					if (this.hasDeactivationDate)
					{
						this.client.ModifyAttribute(attribute, uniqueId, null);
					}
					else
					{
						this.client.AddAttribute(attribute, uniqueId, null);
					}
					this.Perform();
				}
				finally
				{
					object obj = attribute;
					aT.j(ref obj);
					attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
				if (!aT.a(this.lastError))
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			else
			{
				aT.Ed(1048577, "Object with the specified unique identifier not in pre-active or active state");
			}
		}

		/// <summary>
		/// Fills objects with the identifiers found by Locate and, unless the filter is objectid,
		/// with their attributes. Only an empty filter, * or objectid (matched case-insensitively)
		/// is accepted. objectTypes bits 1, 2, 4 and 8 each trigger one Locate for object types 1,
		/// 2, 3 and 4, so objectTypes 5 runs the calls for types 1 and 3 and a value of 16 alone
		/// runs none. Zero or a negative value runs one Locate with no object-type filter.
		/// </summary>
		[ae("List")]
		public void a(int objectTypes, string filter, int offset, int maxCount, bool groupMemberFresh)
		{
			string[] names = null;
			if (SBStrUtils.__Global.StringIsEmpty(filter) || SBStrUtils.__Global.StringEquals(filter, "*") || SBStrUtils.__Global.StringEquals(filter, "objectid", true))
			{
				this.objects.Clear();
				int groupMemberOption;
				// groupMemberFresh selects option 1, otherwise 0, and the same option is passed to
				// every Locate below.
				if (groupMemberFresh)
				{
					groupMemberOption = 1;
				}
				else
				{
					groupMemberOption = 0;
				}
				if (objectTypes > 0)
				{
					SBKMIPAttributes.TElKMIPAttributesList attributes;
					object obj;
					if ((objectTypes & 1) != 0)
					{
						this.InitRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try
						{
							attributes.AddObjectType(1);
							this.client.Locate(attributes, maxCount, offset, 1, groupMemberOption, null);
							this.Perform();
							if (!aT.a(this.lastError))
							{
								aT.Ed(20971521, this.lastError);
							}
						}
						finally
						{
							obj = attributes;
							aT.j(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 2) != 0)
					{
						this.InitRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try
						{
							attributes.AddObjectType(2);
							this.client.Locate(attributes, maxCount, offset, 1, groupMemberOption, null);
							this.Perform();
							if (!aT.a(this.lastError))
							{
								aT.Ed(20971521, this.lastError);
							}
						}
						finally
						{
							obj = attributes;
							aT.j(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 4) != 0)
					{
						this.InitRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try
						{
							attributes.AddObjectType(3);
							this.client.Locate(attributes, maxCount, offset, 1, groupMemberOption, null);
							this.Perform();
							if (!aT.a(this.lastError))
							{
								aT.Ed(20971521, this.lastError);
							}
						}
						finally
						{
							obj = attributes;
							aT.j(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 8) != 0)
					{
						this.InitRequest();
						attributes = new SBKMIPAttributes.TElKMIPAttributesList();
						try
						{
							attributes.AddObjectType(4);
							this.client.Locate(attributes, maxCount, offset, 1, groupMemberOption, null);
							this.Perform();
							if (!aT.a(this.lastError))
							{
								aT.Ed(20971521, this.lastError);
							}
						}
						finally
						{
							obj = attributes;
							aT.j(ref obj);
							attributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
						}
					}
				}
				else
				{
					this.InitRequest();
					this.client.Locate(null, maxCount, offset, 1, groupMemberOption, null);
					this.Perform();
					if (!aT.a(this.lastError))
					{
						aT.Ed(20971521, this.lastError);
					}
				}
				// All attribute queries are queued after one InitRequest and sent by a single
				// Perform, with listingAttributes set so the handler updates each entry. The
				// finally clears the flag even when aT.Ed is reached.
				if (this.objects.get_Count() > 0 && !SBStrUtils.__Global.StringEquals(filter, "objectid", true))
				{
					this.listingAttributes = true;
					try
					{
						names = aT.Ei(names, 10);
						names[0] = "Object Type";
						names[1] = "Object Group";
						names[2] = "Name";
						names[3] = "Cryptographic Algorithm";
						names[4] = "Cryptographic Length";
						names[5] = "Certificate Length";
						names[6] = "Certificate Subject";
						names[7] = "Digest";
						names[8] = "Cryptographic Usage Mask";
						names[9] = "Activation Date";
						this.InitRequest();
						int count = this.objects.get_Count();
						for (int i = 0; i < count; i++)
						{
							this.client.GetAttributes(this.objects.U(i).kf(), names, null);
						}
						this.Perform();
						if (!aT.a(this.lastError))
						{
							aT.Ed(20971521, this.lastError);
						}
					}
					finally
					{
						this.listingAttributes = false;
					}
				}
			}
			else
			{
				aT.Ed(1048580, "Unsupported filter parameter");
			}
		}

		/// <summary>
		/// Loads a certificate from the server into pinnedCert. It clears the current certificate,
		/// sets getMode to 1 and requests the object; when the object is not a certificate, the
		/// handler sets lastError.
		/// </summary>
		[ae("Read")]
		public void uA(string uniqueId)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.kZ(null);
			this.InitRequest();
			this.getMode = 1;
			this.client.GetObject(uniqueId, null, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Works like Read but with getMode 4, filling pinnedKey from a symmetric, private or
		/// public key object.
		/// </summary>
		[ae("ReadKey")]
		public void uV(string uniqueId)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.uJ(null);
			this.InitRequest();
			this.getMode = 4;
			this.client.GetObject(uniqueId, null, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Replaces the contents of objects with a single entry describing the object, through
		/// getMode 0.
		/// </summary>
		[ae("ReadObject")]
		public void uC(string uniqueId)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			this.objects.Clear();
			this.InitRequest();
			this.getMode = 0;
			this.client.GetObject(uniqueId, null, null);
			this.Perform();
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Sets or deletes one attribute. attributeName may carry an index after a colon: Name:2
		/// gives name Name and index 2, Name gives index 0, and a:b:c or a non-numeric index is
		/// rejected. Deleting sends DeleteAttribute(name, index). Otherwise it reads the attribute
		/// in reading mode, builds the new one with JPq.X, and sends AddAttribute when nothing was
		/// read or ModifyAttribute when a value exists.
		/// </summary>
		[ae("SetAttribute")]
		public void a(string uniqueId, string attributeName, string value, bool delete)
		{
			string name = null;
			string[] names = null;
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			if (aT.a(attributeName))
			{
				aT.Ed(1048577, "No attribute name specified");
			}
			string[] parts = SBStrUtils.__Global.StringSplit(attributeName, ':', true);
			int partCount = (parts != null) ? parts.Length : 0;
			int index;
			if (partCount == 2)
			{
				name = parts[0];
				try
				{
					index = SBStrUtils.__Global.StrToInt(parts[1]);
				}
				catch (Exception)
				{
					aT.Ed(1048577, "Invalid attribute name");
					return;
				}
			}
			else
			{
				if (partCount == 1)
				{
					name = attributeName;
					index = 0;
				}
				else
				{
					index = -1;
					aT.Ed(1048577, "Invalid attribute name");
				}
			}
			if (delete)
			{
				this.InitRequest();
				this.client.DeleteAttribute(name, index, uniqueId, null);
				this.Perform();
				if (!aT.a(this.lastError))
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			else
			{
				if (aT.a(value))
				{
					aT.Ed(1048577, "No attribute value specified");
				}
				// Cleared before the read, so an empty value afterwards means the server returned
				// no such attribute.
				this.attributeValue = "";
				this.readingAttribute = true;
				try
				{
					names = aT.Ei(names, 1);
					// The name without any ":index" suffix is what is sent in the read
					// request.
					names[0] = name;
					this.InitRequest();
					this.client.GetAttributes(uniqueId, names, null);
					this.Perform();
					if (!aT.a(this.lastError))
					{
						aT.Ed(20971521, this.lastError);
					}
				}
				finally
				{
					this.readingAttribute = false;
				}
				SBKMIPAttributes.TElKMIPAttribute attribute = JPq.X(name, value);
				if (attribute == null)
				{
					aT.Ed(1048577, "Invalid attribute value");
				}
				try
				{
					// The index parsed from attributeName is set on the new attribute, so Name:2
					// targets the instance at index 2.
					attribute.Index = index;
					this.InitRequest();
					if (SBStrUtils.__Global.StringIsEmpty(this.attributeValue))
					{
						this.client.AddAttribute(attribute, uniqueId, null);
					}
					else
					{
						this.client.ModifyAttribute(attribute, uniqueId, null);
					}
					this.Perform();
					if (!aT.a(this.lastError))
					{
						aT.Ed(20971521, this.lastError);
					}
				}
				finally
				{
					object obj = attribute;
					aT.j(ref obj);
					attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
				}
			}
		}

		/// <summary>
		/// Returns the text of the first attribute the server returns for attributeName, or an
		/// empty string when none comes back. readingAttribute is cleared in a finally.
		/// </summary>
		[ae("ReadAttribute")]
		public string OT(string uniqueId, string attributeName)
		{
			string[] names = null;
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			if (aT.a(attributeName))
			{
				aT.Ed(1048577, "No attribute name specified");
			}
			this.attributeValue = "";
			this.readingAttribute = true;
			string result = default(string);
			try
			{
				names = aT.Ei(names, 1);
				names[0] = attributeName;
				this.InitRequest();
				this.client.GetAttributes(uniqueId, names, null);
				this.Perform();
				if (aT.a(this.lastError))
				{
					result = this.attributeValue;
				}
				else
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			finally
			{
				this.readingAttribute = false;
			}
			return result;
		}

		/// <summary>
		/// Sends caller-supplied bytes unchanged, without InitRequest or BuildRequest, and returns
		/// the raw response bytes undecoded. customRequest is reset in a finally, so later
		/// operations decode their responses again.
		/// </summary>
		[ae("CustomRequest")]
		public byte[] uy(byte[] request)
		{
			this.customRequest = true;
			byte[] result = default(byte[]);
			try
			{
				this.SendRequest(request);
				if (aT.a(this.lastError))
				{
					result = this.responseBytes;
				}
				else
				{
					aT.Ed(20971521, this.lastError);
				}
			}
			finally
			{
				this.customRequest = false;
			}
			return result;
		}

		/// <summary>
		/// Sends the input to the server to be signed with the key uniqueId, and stores the
		/// signature in outputBytes and, when set, in the output file or stream. Exactly one input
		/// source is required, output file and stream cannot both be set, the hash defaults to 4
		/// when none is named, and InputIsHash mode is refused.
		/// </summary>
		[ae("Sign")]
		public void q(string uniqueId, string algorithm, string padding, string hashAlgorithm, bool inputIsHash)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			if (inputIsHash)
			{
				aT.Ed(1048577, "Unsupported InputIsHash mode");
			}
			int sources = 0;
			if (!aT.a(this.inputFile))
			{
				sources++;
			}
			if (this.inputStream != null)
			{
				sources++;
			}
			if (((this.inputBytes != null) ? this.inputBytes.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!aT.a(this.inputFile) && !File.Exists(this.inputFile))
			{
				aT.Ed(20971522, "The input file does not exist");
			}
			if (!aT.a(this.outputFile) && this.outputStream != null)
			{
				aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
			}
			int hashId;
			if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
			{
				hashId = SBKMIPCommon.__Global.KMIPHashAlgorithm(JfV.kj(hashAlgorithm));
			}
			else
			{
				hashId = 4;
			}
			// A hash id of -1 is refused before any data is read.
			if (hashId == -1)
			{
				aT.Ed(1048578, "Unsupported hash algorithm");
			}
			Stream stream;
			byte[] data;
			object obj;
			// A file takes priority over a stream, and a stream over inputBytes; the checks above
			// make sure only one of them is set.
			if (!aT.a(this.inputFile))
			{
				stream = zq.f(this.inputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally
				{
					obj = stream;
					aT.j(ref obj);
					stream = (Stream)obj;
				}
			}
			else if (this.inputStream != null)
			{
				data = SBStreams.__Global.StreamReadAll(this.inputStream);
			}
			else
			{
				data = aT.qd(this.inputBytes);
			}
			this.resultData = SBUtils.__Global.EmptyArray();
			this.correlationValue = SBUtils.__Global.EmptyArray();
			int offset = 0;
			bool done;
			// This chunk loop is shared with Encrypt and Decrypt. With blockSize 100 and 250 bytes
			// of data, the requests carry bytes 0-99 with the init flag, 100-199 with neither
			// flag, and 200-249 with the final flag, each passing the previous correlation value.
			// With blockSize 0, or a blockSize at least as large as the data, one request carries
			// everything with both flags false.
			do
			{
				bool initIndicator = false;
				bool finalIndicator = false;
				int count = (data != null) ? data.Length : 0;
				if (this.blockSize > 0 && offset == 0 && this.blockSize < count)
				{
					initIndicator = true;
				}
				if (this.blockSize > 0 && offset != 0 && offset + this.blockSize >= count)
				{
					finalIndicator = true;
				}
				this.InitRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!aT.a(algorithm))
						{
							int algorithmId = JPq.q(algorithm);
							if (algorithmId == -1)
							{
								aT.Ed(1048577, "Unsupported encryption algorithm");
							}
							parameters.CryptographicAlgorithm = algorithmId;
						}
						parameters.HashAlgorithm = hashId;
						if (!aT.a(padding))
						{
							parameters.PaddingMethod = JPq.D(padding);
						}
						if (this.blockSize > 0)
						{
							int dataLength = (data != null) ? data.Length : 0;
							// count is reused. When chunking it becomes the chunk size; otherwise
							// it stays the whole length, so offset += count ends the loop after
							// one pass, even for empty data.
							count = (int)SBUtils.__Global.Min((long)this.blockSize, (long)(dataLength - offset));
							this.client.Sign(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, count), this.correlationValue, initIndicator, finalIndicator, null);
						}
						else
						{
							this.client.Sign(uniqueId, parameters, data, this.correlationValue, initIndicator, finalIndicator, null);
						}
						offset += count;
						this.Perform();
					}
					catch (Exception ex)
					{
						this.lastError = ex.Message;
						break;
					}
				}
				finally
				{
					obj = parameters;
					aT.j(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				// The loop also stops after the first chunk whose response set lastError.
				done = offset >= ((data != null) ? data.Length : 0) || !aT.a(this.lastError);
			}
			while (!done);
			if (aT.a(this.lastError))
			{
				// outputBytes is refreshed on every success. The data is then written to the
				// stream obtained from zq.s for outputFile, or else to outputStream.
				this.outputBytes = SBBufferUtils.__Global.CloneArray(this.resultData);
				Stream output;
				if (!aT.a(this.outputFile))
				{
					output = zq.s(this.outputFile);
					try
					{
						SBStreams.__Global.StreamWrite(output, this.resultData);
					}
					finally
					{
						obj = output;
						aT.j(ref obj);
						output = (Stream)obj;
					}
				}
				else if (this.outputStream != null)
				{
					SBStreams.__Global.StreamWrite(this.outputStream, this.resultData);
				}
			}
			else
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Checks a signature on the server. The signature comes from the input source and the
		/// signed data from the data source, and each needs exactly one source. Both go in a single
		/// SignatureVerify call with no chunking, and the outcome is read through ql() rather than
		/// returned.
		/// </summary>
		[ae("Verify")]
		public void m(string uniqueId, string algorithm, string padding, string hashAlgorithm, bool inputIsHash)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			if (inputIsHash)
			{
				aT.Ed(1048577, "Unsupported InputIsHash mode");
			}
			int sources = 0;
			if (!aT.a(this.inputFile))
			{
				sources++;
			}
			if (this.inputStream != null)
			{
				sources++;
			}
			if (((this.inputBytes != null) ? this.inputBytes.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!aT.a(this.inputFile) && !File.Exists(this.inputFile))
			{
				aT.Ed(20971522, "The input file does not exist");
			}
			int hashId;
			if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
			{
				hashId = SBKMIPCommon.__Global.KMIPHashAlgorithm(JfV.kj(hashAlgorithm));
			}
			else
			{
				hashId = 4;
			}
			int dataSources = 0;
			if (!aT.a(this.dataFile))
			{
				dataSources++;
			}
			if (this.dataStream != null)
			{
				dataSources++;
			}
			if (((this.dataBytes != null) ? this.dataBytes.Length : 0) > 0)
			{
				dataSources++;
			}
			if (dataSources == 0)
			{
				aT.Ed(1048578, "Neither data filename nor a data stream have been provided");
			}
			if (dataSources > 1)
			{
				aT.Ed(1048578, "Either data filename or data stream should be specified, but not both");
			}
			if (!aT.a(this.dataFile) && !File.Exists(this.dataFile))
			{
				aT.Ed(20971522, "Data file does not exist");
			}
			// Set to 1 before sending, so a call that gets no verify response does not show an
			// older result.
			this.validationResult = 1;
			this.resultData = SBUtils.__Global.EmptyArray();
			this.correlationValue = SBUtils.__Global.EmptyArray();
			Stream stream;
			byte[] signature;
			object obj;
			if (!aT.a(this.inputFile))
			{
				stream = zq.f(this.inputFile);
				try
				{
					signature = SBStreams.__Global.StreamReadAll(stream);
				}
				finally
				{
					obj = stream;
					aT.j(ref obj);
					stream = (Stream)obj;
				}
			}
			else if (this.inputStream != null)
			{
				signature = SBStreams.__Global.StreamReadAll(this.inputStream);
			}
			else
			{
				signature = aT.qd(this.inputBytes);
			}
			byte[] data;
			if (!aT.a(this.dataFile))
			{
				stream = zq.f(this.dataFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally
				{
					obj = stream;
					aT.j(ref obj);
					stream = (Stream)obj;
				}
			}
			else if (this.dataStream != null)
			{
				data = SBStreams.__Global.StreamReadAll(this.dataStream);
			}
			else
			{
				data = aT.qd(this.dataBytes);
			}
			this.InitRequest();
			SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			try
			{
				if (!aT.a(algorithm))
				{
					int algorithmId = JPq.q(algorithm);
					if (algorithmId == -1)
					{
						aT.Ed(1048577, "Unsupported encryption algorithm");
					}
					parameters.CryptographicAlgorithm = algorithmId;
				}
				parameters.HashAlgorithm = hashId;
				if (!aT.a(padding))
				{
					parameters.PaddingMethod = JPq.D(padding);
				}
				this.client.SignatureVerify(uniqueId, parameters, data, signature, null, false, false, null);
				this.Perform();
			}
			finally
			{
				obj = parameters;
				aT.j(ref obj);
				parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
			}
			if (!aT.a(this.lastError))
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Encrypts the input with the server key uniqueId, chunked by blockSize as in Sign, and
		/// writes the ciphertext to outputBytes and the chosen output. The algorithm name is tried
		/// with JPq.R first and then with JPq.q. Block mode, padding and a positive tag length are
		/// added only when given.
		/// </summary>
		[ae("Encrypt")]
		public void k(string uniqueId, string algorithm, byte[] iv, string blockMode, string padding, int tagLength)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			int sources = 0;
			if (!aT.a(this.inputFile))
			{
				sources++;
			}
			if (this.inputStream != null)
			{
				sources++;
			}
			if (((this.inputBytes != null) ? this.inputBytes.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!aT.a(this.inputFile) && !File.Exists(this.inputFile))
			{
				aT.Ed(20971522, "The input file does not exist");
			}
			if (!aT.a(this.outputFile) && this.outputStream != null)
			{
				aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
			}
			Stream stream;
			byte[] data;
			object obj;
			if (!aT.a(this.inputFile))
			{
				stream = zq.f(this.inputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally
				{
					obj = stream;
					aT.j(ref obj);
					stream = (Stream)obj;
				}
			}
			else if (this.inputStream != null)
			{
				data = SBStreams.__Global.StreamReadAll(this.inputStream);
			}
			else
			{
				data = aT.qd(this.inputBytes);
			}
			this.resultData = SBUtils.__Global.EmptyArray();
			this.correlationValue = SBUtils.__Global.EmptyArray();
			// Cleared so that qT() never shows the nonce from a previous Encrypt.
			this.ivCounterNonce = "";
			int offset = 0;
			bool done;
			do
			{
				bool initIndicator = false;
				bool finalIndicator = false;
				int count = (data != null) ? data.Length : 0;
				if (this.blockSize > 0 && offset == 0 && this.blockSize < count)
				{
					initIndicator = true;
				}
				if (this.blockSize > 0 && offset != 0 && offset + this.blockSize >= count)
				{
					finalIndicator = true;
				}
				this.InitRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!aT.a(algorithm))
						{
							int algorithmId = JPq.R(algorithm);
							if (algorithmId == -1)
							{
								algorithmId = JPq.q(algorithm);
								if (algorithmId == -1)
								{
									aT.Ed(1048577, "Unsupported encryption algorithm");
								}
							}
							parameters.CryptographicAlgorithm = algorithmId;
						}
						if (!aT.a(blockMode))
						{
							parameters.BlockCipherMode = JPq.e(blockMode);
						}
						if (!aT.a(padding))
						{
							parameters.PaddingMethod = JPq.D(padding);
						}
						if (tagLength > 0)
						{
							parameters.TagLength = tagLength;
						}
						// A null or zero-length iv sets RandomIV to true. A 16-byte iv sets it to
						// false, and that iv is sent with each chunk.
						parameters.RandomIV = (((iv != null) ? iv.Length : 0) == 0);
						if (this.blockSize > 0)
						{
							int dataLength = (data != null) ? data.Length : 0;
							count = (int)SBUtils.__Global.Min((long)this.blockSize, (long)(dataLength - offset));
							this.client.Encrypt(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, count), iv, this.correlationValue, initIndicator, finalIndicator, null);
						}
						else
						{
							this.client.Encrypt(uniqueId, parameters, data, iv, this.correlationValue, initIndicator, finalIndicator, null);
						}
						offset += count;
						this.Perform();
					}
					catch (Exception ex)
					{
						this.lastError = ex.Message;
						break;
					}
				}
				finally
				{
					obj = parameters;
					aT.j(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				done = offset >= ((data != null) ? data.Length : 0) || !aT.a(this.lastError);
			}
			while (!done);
			if (aT.a(this.lastError))
			{
				this.outputBytes = SBBufferUtils.__Global.CloneArray(this.resultData);
				Stream output;
				if (!aT.a(this.outputFile))
				{
					output = zq.s(this.outputFile);
					try
					{
						SBStreams.__Global.StreamWrite(output, this.resultData);
					}
					finally
					{
						obj = output;
						aT.j(ref obj);
						output = (Stream)obj;
					}
				}
				else if (this.outputStream != null)
				{
					SBStreams.__Global.StreamWrite(this.outputStream, this.resultData);
				}
			}
			else
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Follows Encrypt, with the same source checks, chunking and algorithm lookup, but it does
		/// not set RandomIV and passes iv as given. Decrypted data accumulates in resultData across
		/// chunks.
		/// </summary>
		[ae("Decrypt")]
		public void a(string uniqueId, string algorithm, byte[] iv, string blockMode, string padding, int tagLength)
		{
			if (aT.a(uniqueId))
			{
				aT.Ed(1048577, "No unique identified specified");
			}
			int sources = 0;
			if (!aT.a(this.inputFile))
			{
				sources++;
			}
			if (this.inputStream != null)
			{
				sources++;
			}
			if (((this.inputBytes != null) ? this.inputBytes.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!aT.a(this.inputFile) && !File.Exists(this.inputFile))
			{
				aT.Ed(20971522, "The input file does not exist");
			}
			if (!aT.a(this.outputFile) && this.outputStream != null)
			{
				aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
			}
			Stream stream;
			byte[] data;
			object obj;
			if (!aT.a(this.inputFile))
			{
				stream = zq.f(this.inputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(stream);
				}
				finally
				{
					obj = stream;
					aT.j(ref obj);
					stream = (Stream)obj;
				}
			}
			else if (this.inputStream != null)
			{
				data = SBStreams.__Global.StreamReadAll(this.inputStream);
			}
			else
			{
				data = aT.qd(this.inputBytes);
			}
			this.resultData = SBUtils.__Global.EmptyArray();
			this.correlationValue = SBUtils.__Global.EmptyArray();
			int offset = 0;
			bool done;
			do
			{
				bool initIndicator = false;
				bool finalIndicator = false;
				int count = (data != null) ? data.Length : 0;
				if (this.blockSize > 0 && offset == 0 && this.blockSize < count)
				{
					initIndicator = true;
				}
				if (this.blockSize > 0 && offset != 0 && offset + this.blockSize >= count)
				{
					finalIndicator = true;
				}
				this.InitRequest();
				SBKMIPAttributes.TElKMIPCryptographicParameters parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!aT.a(algorithm))
						{
							int algorithmId = JPq.R(algorithm);
							if (algorithmId == -1)
							{
								algorithmId = JPq.q(algorithm);
								if (algorithmId == -1)
								{
									aT.Ed(1048577, "Unsupported encryption algorithm");
								}
							}
							parameters.CryptographicAlgorithm = algorithmId;
						}
						if (!aT.a(blockMode))
						{
							parameters.BlockCipherMode = JPq.e(blockMode);
						}
						if (!aT.a(padding))
						{
							parameters.PaddingMethod = JPq.D(padding);
						}
						if (tagLength > 0)
						{
							parameters.TagLength = tagLength;
						}
						if (this.blockSize > 0)
						{
							int dataLength = (data != null) ? data.Length : 0;
							count = (int)SBUtils.__Global.Min((long)this.blockSize, (long)(dataLength - offset));
							this.client.Decrypt(uniqueId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, count), iv, this.correlationValue, initIndicator, finalIndicator, null);
						}
						else
						{
							this.client.Decrypt(uniqueId, parameters, data, iv, this.correlationValue, initIndicator, finalIndicator, null);
						}
						offset += count;
						this.Perform();
					}
					catch (Exception ex)
					{
						this.lastError = ex.Message;
						break;
					}
				}
				finally
				{
					obj = parameters;
					aT.j(ref obj);
					parameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj;
				}
				done = offset >= ((data != null) ? data.Length : 0) || !aT.a(this.lastError);
			}
			while (!done);
			if (aT.a(this.lastError))
			{
				this.outputBytes = SBBufferUtils.__Global.CloneArray(this.resultData);
				Stream output;
				if (!aT.a(this.outputFile))
				{
					output = zq.s(this.outputFile);
					try
					{
						SBStreams.__Global.StreamWrite(output, this.resultData);
					}
					finally
					{
						obj = output;
						aT.j(ref obj);
						output = (Stream)obj;
					}
				}
				else if (this.outputStream != null)
				{
					SBStreams.__Global.StreamWrite(this.outputStream, this.resultData);
				}
			}
			else
			{
				aT.Ed(20971521, this.lastError);
			}
		}

		/// <summary>
		/// Property form of P and kd, so assigning an out-of-range value goes through the check in
		/// kd.
		/// </summary>
		[ar("KMIPEncoding")]
		public int J
		{
			get
			{
				return this.P();
			}
			set
			{
				this.kd(value);
			}
		}

		/// <summary>
		/// Returns the shared VM instance that EQ, S and Er use.
		/// </summary>
		public override aN.sd xT()
		{
			return JPP.VM.Instance;
		}

		/// <summary>
		/// Factory for JPP: xH reports the type and p builds a new JPP from owner and config.
		/// </summary>
		public class VM : Jfw.sV
		{
			internal static readonly JPP.VM Instance;

			public VM()
			{
			}

			public override Type xH()
			{
				return typeof(JPP);
			}

			/// <summary>
			/// The static constructor creates the single Instance that xT returns.
			/// </summary>
			static VM()
			{
				JPP.VM.Instance = new JPP.VM();
			}

			public override object p(object owner, object config)
			{
				return new JPP(owner, config);
			}

			public override void xd()
			{
				base.xd();
			}

			public override void xS()
			{
				base.xS();
			}
		}
	}
}
