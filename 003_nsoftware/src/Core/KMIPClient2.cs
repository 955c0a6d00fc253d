/*
 * Implements a KMIP key-management client component. It queues operations on a TElKMIPClient and
 * encodes each request message as TTLV, XML or JSON. It then sends the message over either a KMIP
 * TLS transport or an HTTP transport, chosen from the URL scheme. Each server operation except
 * CustomRequest follows the same path: PrepareClientRequest, one or more queued FClient calls,
 * SendPendingRequest, then OnGetResponse, whose ProcessResponse call raises the completion
 * callbacks wired in InitializeClient. The callbacks report only through shared fields such as
 * LastError2, UniqueIds, ObjectState, ResultBuffer and CachedObjects, which the caller reads after
 * sending and turns into a return value or a thrown error. The flags IsListing,
 * IsReadingAttribute, ReadMode and IsCustomRequest must be set before sending, because they decide
 * how a response is interpreted.
 */
using System;
using System.IO;

using SBKMIPAttributes;
using SBKMIPClient;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPMessage;
using SBKMIPMessageEncoding;
using SBKMIPMessageJSONEncoding;
using SBKMIPMessageXMLEncoding;
using SBKMIPOperations;
using SBKMIPTransports;
using SBKMIPUtils;
using SBPublicKeyCrypto;
using SBRDN;
using SBSimpleSSL;
using SBSSLCommon;
using SBSymmetricCrypto;
using SBX509;

namespace Core
{
	/// <summary>
	/// Component class holding the connection, credential, input/output and pinned-object settings
	/// for KMIP operations, plus the per-request result fields the response callbacks fill in.
	/// </summary>
	[TypeInfoAttribute("KMIPClient", 4866, "")]
	public class KMIPClient2 : TlsClientSettingsBase
	{
		/// <summary>
		/// Receives request/response dumps, TLS events and notifications; set only when the owner
		/// passed to the constructor implements ITlsMessageEvents, otherwise every Fire call is
		/// skipped.
		/// </summary>
		protected internal ITlsMessageEvents Listener;
		
		/// <summary>
		/// Builds request batches and dispatches response items to the callbacks; InitializeClient
		/// replaces it with a fresh instance each time it runs.
		/// </summary>
		protected internal TElKMIPClient FClient;
		
		/// <summary>
		/// Non-null only inside SendRequest: it is created per request and disposed in that
		/// method's outer finally, so code outside a send sees it as null.
		/// </summary>
		protected internal TElKMIPTransport FTransport;
		
		/// <summary>
		/// Cached encoder reused across requests; CurrentEncoder swaps it only when EncodingType no
		/// longer matches its class.
		/// </summary>
		protected internal TElKMIPEncoder FEncoder;
		
		protected internal string ServerUrl;
		
		protected internal string LoginName;
		
		protected internal string Secret;
		
		/// <summary>
		/// Encoding selector: 1 picks XML, 2 picks JSON, and 0 (or any other value reaching
		/// CurrentEncoder) picks TTLV. SetKmipEncoding only accepts 0 to 2.
		/// </summary>
		protected internal int EncodingType;
		
		/// <summary>
		/// Raw bytes of the last request sent, stored by SendRequest before it is passed to the
		/// transport and to Listener.FireRequest.
		/// </summary>
		protected internal byte[] RequestBuffer;
		
		/// <summary>
		/// Raw bytes of the last response; cleared at the start of each send and filled by
		/// OnGetResponse, and returned as is by CustomRequest.
		/// </summary>
		protected internal byte[] ResponseBuffer;
		
		/// <summary>
		/// Input source for Sign, Verify, Encrypt and Decrypt; it counts as a source only when
		/// non-empty, and exactly one of this, InputFile and CustomInputStream may be set.
		/// </summary>
		protected internal byte[] InputBuffer;
		
		/// <summary>
		/// Second source used only by Verify, under the same one-of-three rule as the input source.
		/// </summary>
		protected internal byte[] DataBuffer;
		
		/// <summary>
		/// Receives a copy of ResultBuffer after a successful Sign, Encrypt or Decrypt, even when a
		/// file or stream output is also written.
		/// </summary>
		protected internal byte[] OutputBuffer;
		
		protected internal string InputFile;
		
		protected internal string DataFile;
		
		protected internal string OutputFile;
		
		/// <summary>
		/// Caller-supplied streams are read or written but never disposed by this class; only
		/// streams it opens from file names are disposed.
		/// </summary>
		protected internal Stream CustomInputStream;
		
		protected internal Stream CustomDataStream;
		
		protected internal Stream CustomOutputStream;
		
		/// <summary>
		/// Certificate used by Generate and Add and filled by Read; SetPinnedCertificate replaces
		/// it with its own new entry rather than keeping the caller's reference.
		/// </summary>
		protected internal CertificateEntry CertificateHolder;
		
		/// <summary>
		/// Key used by AddKey and filled by ReadKey; managed like CertificateHolder through
		/// SetPinnedKey.
		/// </summary>
		protected internal CryptoKey2 KeyHolder;
		
		/// <summary>
		/// When true, OnGetResponse only captures the raw response and skips decoding and callback
		/// dispatch; set only for the duration of CustomRequest.
		/// </summary>
		protected internal bool IsCustomRequest;
		
		/// <summary>
		/// Chooses what the Get callback does with a returned object: 0 caches it in CachedObjects,
		/// 1 loads a certificate into CertificateHolder, 4 loads a key into KeyHolder; other values
		/// leave the object unused.
		/// </summary>
		protected internal int ReadMode;
		
		/// <summary>
		/// Error channel shared by all request paths: SendRequest clears it, transport failures and
		/// callbacks set it, and callers check it after each send to decide whether to throw.
		/// </summary>
		protected internal string LastError2;
		
		/// <summary>
		/// Identifiers returned by Create, CreateKeyPair, Certify and Register callbacks; resized
		/// to 1 or 2 entries per response, so index 0 always refers to the most recent successful
		/// creation.
		/// </summary>
		protected internal string[] UniqueIds;
		
		/// <summary>
		/// Output of crypto operations: Encrypt and Decrypt append each chunk's data, while Sign
		/// replaces it with the latest signature.
		/// </summary>
		protected internal byte[] ResultBuffer;
		
		/// <summary>
		/// Correlation value from the last crypto response, passed back in the next chunk's request
		/// so the server can link the chunks of one operation.
		/// </summary>
		protected internal byte[] CorrelationValue;
		
		/// <summary>
		/// Verify outcome: reset to 1 before a verification, then set to 0, 2 or 4 by the verify
		/// callback, and to 4 on a failed response.
		/// </summary>
		protected internal int ValidityResult;
		
		/// <summary>
		/// Objects found by List or ReadObject; Locate callbacks append identifiers, and the
		/// attribute callback then fills each entry's details while IsListing is set.
		/// </summary>
		protected internal TypedObjectList CachedObjects;
		
		/// <summary>
		/// Value of the State attribute from the last plain GetAttributes response; reset to 0 at
		/// the start of every successful GetAttributes response.
		/// </summary>
		protected internal int ObjectState;
		
		/// <summary>
		/// Set when the last plain GetAttributes response contained a Deactivation Date, so Remove
		/// and Deactivate can choose Modify over Add.
		/// </summary>
		protected internal bool HasDeactivationDate;
		
		/// <summary>
		/// Routes GetAttributes responses into the matching CachedObjects entries; set only while
		/// List sends its attribute batch.
		/// </summary>
		protected internal bool IsListing;
		
		/// <summary>
		/// Routes GetAttributes responses into AttributeValue; set only while ReadAttribute or
		/// SetAttribute looks up a single attribute.
		/// </summary>
		protected internal bool IsReadingAttribute;
		
		/// <summary>
		/// String form of the first attribute in the last single-attribute lookup; callers clear it
		/// to "" first, so an empty value means the object has no such attribute.
		/// </summary>
		protected internal string AttributeValue;
		
		/// <summary>
		/// Protocol version written into each request header by PrepareClientRequest; defaults to
		/// 1.3 and can be changed through SetConfig.
		/// </summary>
		protected internal int MajorVersion;
		
		protected internal int MinorVersion;
		
		/// <summary>
		/// Chunk size for Sign, Encrypt and Decrypt; 0 or less sends the whole input in one
		/// request.
		/// </summary>
		protected internal int BlockSize;
		
		protected internal string TempPath;
		
		/// <summary>
		/// HTTP authentication switches copied onto the HTTP client for each request; they are
		/// packed into AuthenticationFlags bits 2, 4, 8 and 16.
		/// </summary>
		protected internal bool UseDigestAuth;
		
		protected internal bool UseNtlmAuth;
		
		protected internal bool UseKerberosAuth;
		
		protected internal bool UseOAuth2;
		
		/// <summary>
		/// Hex form of the IV/counter/nonce returned by the last Encrypt response that carried one;
		/// Encrypt clears it before starting.
		/// </summary>
		protected internal string CounterNonce;

		/// <summary>
		/// Resets the component to defaults. It disposes any previous FClient, creates a new one
		/// with all completion handlers attached, and clears settings, pinned objects and result
		/// fields. It requires the state objects and CachedObjects to exist already, which the
		/// constructor ensures before calling it.
		/// </summary>
		internal void InitializeClient()
		{
			// Old client is disposed first so its event subscriptions and pending request state do
			// not survive the reset.
			if (FClient != null)
			{
				object client = FClient;
				ValueUtilities.DisposeAndNull(ref client);
				FClient = (TElKMIPClient)client;
			}
			FClient = new TElKMIPClient();
			// Each completion event is routed to one handler that writes into the shared result
			// fields; a response type without a handler here has no effect on those fields.
			FClient.OnMessageFailed += new TSBKMIPMessageFailedEvent(tsbKMIPMessageFailedEventCallback);
			FClient.OnCreateObjectCompleted += new TSBKMIPCreateObjectCompletedEvent(tsbKMIPCreateObjectCompletedEventCallback);
			FClient.OnCreateKeyPairCompleted += new TSBKMIPCreateKeyPairCompletedEvent(tsbKMIPCreateKeyPairCompletedEventCallback);
			FClient.OnCertifyCompleted += new TSBKMIPCertifyCompletedEvent(tsbKMIPCertifyCompletedEventCallback);
			FClient.OnRegisterObjectCompleted += new TSBKMIPRegisterObjectCompletedEvent(tsbKMIPRegisterObjectCompletedEventCallback);
			FClient.OnLocateCompleted += new TSBKMIPLocateCompletedEvent(tsbKMIPLocateCompletedEventCallback);
			FClient.OnGetObjectCompleted += new TSBKMIPGetObjectCompletedEvent(tsbKMIPGetObjectCompletedEventCallback);
			FClient.OnGetAttributesCompleted += new TSBKMIPGetAttributesCompletedEvent(tsbKMIPGetAttributesCompletedEventCallback);
			FClient.OnAddAttributeCompleted += new TSBKMIPAddAttributeCompletedEvent(tsbKMIPAddAttributeCompletedEventCallback);
			FClient.OnModifyAttributeCompleted += new TSBKMIPModifyAttributeCompletedEvent(tsbKMIPModifyAttributeCompletedEventCallback);
			FClient.OnDeleteAttributeCompleted += new TSBKMIPDeleteAttributeCompletedEvent(tsbKMIPDeleteAttributeCompletedEventCallback);
			FClient.OnEncryptCompleted += new TSBKMIPEncryptCompletedEvent(tsbKMIPEncryptCompletedEventCallback);
			FClient.OnDecryptCompleted += new TSBKMIPDecryptCompletedEvent(tsbKMIPDecryptCompletedEventCallback);
			FClient.OnSignCompleted += new TSBKMIPSignCompletedEvent(tsbKMIPSignCompletedEventCallback);
			FClient.OnSignatureVerifyCompleted += new TSBKMIPSignatureVerifyCompletedEvent(tsbKMIPSignatureVerifyCompletedEventCallback);
			FClient.OnDestroyObjectCompleted += new TSBKMIPDestroyObjectCompletedEvent(tsbKMIPDestroyObjectCompletedEventCallback);
			ProtocolState.ResetDefaults();
			SocketState.ResetDefaults();
			SessionState.ResetToDefaults();
			SigningState.ResetDefaults();
			CachedObjects.Clear();
			// Passing null disposes any pinned certificate and key and leaves both holders null.
			SetPinnedCertificate(null);
			SetPinnedKey(null);
			UniqueIds = ValueUtilities.ResizeStrings(UniqueIds, 0);
			ServerUrl = "kmip://localhost:5696";
			EncodingType = 0;
			LoginName = "anonymous";
			Secret = "";
			InputBuffer = ValueUtilities.EmptyBytes();
			DataBuffer = ValueUtilities.EmptyBytes();
			OutputBuffer = ValueUtilities.EmptyBytes();
			InputFile = "";
			DataFile = "";
			OutputFile = "";
			CustomInputStream = null;
			CustomDataStream = null;
			CustomOutputStream = null;
			IsCustomRequest = false;
			LastError2 = "";
			ReadMode = 0;
			ResponseBuffer = ValueUtilities.EmptyBytes();
			ResultBuffer = SBUtils.__Global.EmptyArray();
			CorrelationValue = SBUtils.__Global.EmptyArray();
			// Same value that Verify writes before each verification.
			ValidityResult = 1;
			IsListing = false;
			IsReadingAttribute = false;
			MajorVersion = 1;
			MinorVersion = 3;
			BlockSize = 0;
			TempPath = "";
			UseDigestAuth = false;
			UseNtlmAuth = false;
			UseKerberosAuth = false;
			UseOAuth2 = false;
			CounterNonce = "";
		}
		
		/// <summary>
		/// Returns the encoder matching EncodingType and creates it lazily. An encoder of the wrong
		/// class is disposed and replaced, while one of the right class is reused. For example,
		/// switching EncodingType from 0 to 2 discards the TTLV encoder on the next call and
		/// creates a JSON encoder.
		/// </summary>
		protected internal TElKMIPEncoder CurrentEncoder()
		{
			object encoder;
			if (EncodingType == 1)
			{
				if (!(FEncoder is TElKMIPXMLEncoder))
				{
					if (FEncoder != null)
					{
						encoder = FEncoder;
						ValueUtilities.DisposeAndNull(ref encoder);
						FEncoder = (TElKMIPEncoder)encoder;
					}
					FEncoder = new TElKMIPXMLEncoder();
				}
			}
			else if (EncodingType == 2)
			{
				if (!(FEncoder is TElKMIPJSONEncoder))
				{
					if (FEncoder != null)
					{
						encoder = FEncoder;
						ValueUtilities.DisposeAndNull(ref encoder);
						FEncoder = (TElKMIPEncoder)encoder;
					}
					FEncoder = new TElKMIPJSONEncoder();
				}
			}
			else
			{
				if (!(FEncoder is TElKMIPTTLVEncoder))
				{
					if (FEncoder != null)
					{
						encoder = FEncoder;
						ValueUtilities.DisposeAndNull(ref encoder);
						FEncoder = (TElKMIPEncoder)encoder;
					}
					FEncoder = new TElKMIPTTLVEncoder();
				}
			}
			return FEncoder;
		}
		
		/// <summary>
		/// Starts a new request message on FClient with the configured protocol version and
		/// attaches a username/password credential built from LoginName and Secret. It must run
		/// before queuing operations, since the queued items go into the message it starts.
		/// </summary>
		protected internal void PrepareClientRequest()
		{
			FClient.InitRequest(MajorVersion, MinorVersion, false, false, 2, false);
			TElKMIPPasswordCredential credential = new TElKMIPPasswordCredential(LoginName, Secret);
			try
			{
				FClient.AddAuthentication(credential);
			}
			finally
			{
				// The credential object is disposed as soon as AddAuthentication returns.
				object obj = credential;
				ValueUtilities.DisposeAndNull(ref obj);
				credential = (TElKMIPPasswordCredential)obj;
			}
		}
		
		/// <summary>
		/// Turns the batch queued on FClient into bytes. CompleteRequest fills a request message,
		/// which is saved into a node tree and then disposed; the node is encoded with the current
		/// encoder and disposed after encoding, so it must outlive the Encode call.
		/// </summary>
		protected internal byte[] EncodeRequest()
		{
			TElKMIPNode node = new TElKMIPNode();
			TElKMIPRequestMessage message;
			object obj;
			try
			{
				message = new TElKMIPRequestMessage();
				try
				{
					FClient.CompleteRequest(ref message);
					message.SaveToNode(node);
				}
				finally
				{
					obj = message;
					ValueUtilities.DisposeAndNull(ref obj);
					message = (TElKMIPRequestMessage)obj;
				}
				return CurrentEncoder().Encode(node);
			}
			finally
			{
				obj = node;
				ValueUtilities.DisposeAndNull(ref obj);
				node = (TElKMIPNode)obj;
			}
		}
		
		/// <summary>
		/// Sends encoded bytes and collects the response through OnGetResponse. It throws only for
		/// configuration problems: empty URL, empty user name, an unknown scheme, or non-TTLV
		/// encoding over a kmip/kmips URL. Transport exceptions and non-200 status codes are stored
		/// in LastError2 instead, so callers must check LastError2 after every call.
		/// </summary>
		protected internal void SendRequest(byte[] request)
		{
			string protocol = null;
			string userPart = null;
			string passwordPart = null;
			string host = null;
			string path = null;
			string anchor = null;
			string query = null;
			ushort port = (ushort)0;
			if (ValueUtilities.IsNullOrEmptyString(ServerUrl))
			{
				ValueUtilities.ThrowWithCode(1048578, "No base URL provided");
			}
			if (ValueUtilities.IsNullOrEmptyString(LoginName))
			{
				ValueUtilities.ThrowWithCode(1048578, "The user name is empty");
			}
			// Recorded before the listener fires so the request stays visible after the send
			// finishes.
			RequestBuffer = request;
			if (Listener != null)
			{
				Listener.FireRequest(RequestBuffer);
			}
			// Cleared before sending, because callbacks only set LastError2 on failure; an old
			// error would otherwise look like a new one.
			LastError2 = "";
			ResponseBuffer = ValueUtilities.EmptyBytes();
			SBStrUtils.__Global.ParseURL(ServerUrl, true, ref protocol, ref userPart, ref passwordPart, ref host, ref port, ref path, ref anchor, ref query, "");
			// kmip and kmips use the socket transport, which accepts only TTLV; http and https use
			// the HTTP transport with any encoding.
			if (SBStrUtils.__Global.StringEquals(protocol, "kmip") || SBStrUtils.__Global.StringEquals(protocol, "kmips"))
			{
				if (EncodingType != 0)
				{
					ValueUtilities.ThrowWithCode(1048577, "The chosen transport type only supports TTLV encoding");
				}
				FTransport = new TElKMIPTLSTransport();
			}
			else if (SBStrUtils.__Global.StringEquals(protocol, "http") || SBStrUtils.__Global.StringEquals(protocol, "https"))
			{
				FTransport = new TElKMIPHTTPTransport();
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048577, "Unsupported location");
			}
			MemoryStream requestStream;
			int statusCode;
			object obj;
			try
			{
				FTransport.BaseURL = ServerUrl;
				// Response bytes arrive through this event during PerformRequest rather than
				// through the return value.
				FTransport.OnGetResponse += new TSBKMIPGetResponseEvent(OnGetResponse);
				if (FTransport is TElKMIPTLSTransport)
				{
					TElKMIPTLSTransport tlsTransport = FTransport as TElKMIPTLSTransport;
					// The same transport serves both schemes; only kmips turns on the TLS layer of
					// its client.
					if (SBStrUtils.__Global.StringEquals(protocol, "kmips"))
					{
						tlsTransport.Client.Enabled = true;
					}
					else
					{
						tlsTransport.Client.Enabled = false;
					}
					SetupTLSClientEvents((TElCustomSimpleSSLClient)tlsTransport.Client);
					TlsSettingsApplier.ApplySettings((TElCustomSimpleSSLClient)tlsTransport.Client, SocketState, ProtocolState, SessionState);
				}
				else if (FTransport is TElKMIPHTTPTransport)
				{
					TElKMIPHTTPTransport httpTransport = FTransport as TElKMIPHTTPTransport;
					SetupHTTPClientEvents(httpTransport.Client);
					HttpProxyConfigurator.ApplySettings(httpTransport.Client, SocketState, ProtocolState, SessionState);
					httpTransport.Client.UseDigestAuth = UseDigestAuth;
					httpTransport.Client.UseNTLMAuth = UseNtlmAuth;
					httpTransport.Client.UseKerberosAuth = UseKerberosAuth;
					httpTransport.Client.UseOAuth2 = UseOAuth2;
					// SSL on the HTTP client follows SessionState.TLSMode, so an https URL alone
					// does not decide it.
					httpTransport.Client.SSLEnabled = !(SessionState.TLSMode == 1);
					// Content type comes from the encoder in use, so XML and JSON bodies are
					// labeled to match their encoding.
					httpTransport.Client.RequestParameters.ContentType = TElKMIPUtils.GetEncoderContentType(CurrentEncoder());
				}
				requestStream = new MemoryStream();
				try
				{
					SBStreams.__Global.StreamWrite(requestStream, RequestBuffer);
					statusCode = FTransport.PerformRequest(requestStream);
					// Only status 200 counts as success; any other code is reported with the
					// transport's reason phrase, for example "Invalid request message (StatusCode:
					// 500): ...".
					if (statusCode != 200)
					{
						LastError2 = string.Concat(new string[] { "Invalid request message (StatusCode: ", ValueUtilities.IntToString(statusCode), "): ", FTransport.ReasonPhrase });
						return;
					}
				}
				catch (Exception ex)
				{
					LastError2 = ex.Message;
					return;
				}
				finally
				{
					obj = requestStream;
					ValueUtilities.DisposeAndNull(ref obj);
					requestStream = (MemoryStream)obj;
				}
			}
			finally
			{
				// Transport is disposed after every request, success or failure, and a later
				// request builds a new one.
				obj = FTransport;
				ValueUtilities.DisposeAndNull(ref obj);
				FTransport = (TElKMIPTransport)obj;
			}
		}
		
		protected internal void SendPendingRequest()
		{
			SendRequest(EncodeRequest());
		}
		
		/// <summary>
		/// Uses the server's result message when present, otherwise the numeric result reason as a
		/// string.
		/// </summary>
		protected internal string GetErrorMessage(TElKMIPResponseBatchItem Response)
		{
			string message = Response.ResultMessage;
			if (ValueUtilities.IsNullOrEmptyString(message))
			{
				message = ValueUtilities.IntToString(Response.ResultReason);
			}
			return message;
		}
		
		/// <summary>
		/// Queues a request for the State attribute alone, sends it, and returns ObjectState as set
		/// by the attribute callback. It throws with the stored error if the request failed.
		/// </summary>
		protected internal int GetObjectState(string objectId)
		{
			string[] names = null;
			PrepareClientRequest();
			SBUtils.__Global.SetLength(ref names, 1);
			names[0] = "State";
			FClient.GetAttributes(objectId, names, null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
			return ObjectState;
		}
		
		/// <summary>
		/// Registers the private key (when requested and present in PubKey) and the public key as
		/// separate objects. When both succeed, it sends one more batch that optionally activates
		/// both and links the private key to the public one. The return is privateId +
		/// ListDelimiterValue + publicId, where either side may be empty. For example, with
		/// AddPrivateKey false the result begins with the delimiter.
		/// </summary>
		protected internal string AddKeyPair(TElPublicKeyMaterial PubKey, string Group, bool AddPrivateKey, bool Activate)
		{
			TElKMIPObject kmipObject;
			TElKMIPTemplateAttribute template;
			string privateKeyId = "";
			string publicKeyId = "";
			object obj;
			// The private key is registered only if the material actually holds secret key data,
			// whatever AddPrivateKey says.
			if (AddPrivateKey && PubKey.SecretKey)
			{
				kmipObject = TElKMIPUtils.SetPrivateKey(PubKey, 0);
				try
				{
					PrepareClientRequest();
					template = new TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(Group))
						{
							template.AddObjectGroup(Group, 0);
						}
						FClient.RegisterObject(4, kmipObject, template, null);
						SendPendingRequest();
					}
					finally
					{
						obj = template;
						ValueUtilities.DisposeAndNull(ref obj);
						template = (TElKMIPTemplateAttribute)obj;
					}
				}
				finally
				{
					obj = kmipObject;
					ValueUtilities.DisposeAndNull(ref obj);
					kmipObject = (TElKMIPObject)obj;
				}
				if (ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					// The register callback has just resized UniqueIds to one entry holding the
					// new identifier.
					privateKeyId = UniqueIds[0];
				}
				else
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			if (PubKey.PublicKey)
			{
				kmipObject = TElKMIPUtils.SetPublicKey(PubKey, 0);
				try
				{
					PrepareClientRequest();
					template = new TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(Group))
						{
							template.AddObjectGroup(Group, 0);
						}
						// When the private key was registered first, the public key is created
						// already linked to it.
						if (!ValueUtilities.IsNullOrEmptyString(privateKeyId))
						{
							template.AddLink(259, privateKeyId, 0);
						}
						FClient.RegisterObject(3, kmipObject, template, null);
						SendPendingRequest();
					}
					finally
					{
						obj = template;
						ValueUtilities.DisposeAndNull(ref obj);
						template = (TElKMIPTemplateAttribute)obj;
					}
				}
				finally
				{
					obj = kmipObject;
					ValueUtilities.DisposeAndNull(ref obj);
					kmipObject = (TElKMIPObject)obj;
				}
				if (ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					publicKeyId = UniqueIds[0];
				}
				else
				{
					// The error is copied first, because Remove sends requests of its own that
					// clear LastError2. The already registered private key is removed so a failed
					// call leaves no orphan on the server.
					string registerError = LastError2;
					if (!ValueUtilities.IsNullOrEmptyString(privateKeyId))
					{
						Remove(privateKeyId);
					}
					ValueUtilities.ThrowWithCode(20971521, registerError);
				}
			}
			// Both activations and the link attribute go into one batch, so all three are sent in
			// a single request.
			if (!ValueUtilities.IsNullOrEmptyString(privateKeyId) && !ValueUtilities.IsNullOrEmptyString(publicKeyId))
			{
				PrepareClientRequest();
				if (Activate)
				{
					FClient.ActivateObject(privateKeyId, null);
					FClient.ActivateObject(publicKeyId, null);
				}
				FClient.AddAttribute(new TElKMIPLinkAttribute(258, publicKeyId, 0), privateKeyId, null);
				SendPendingRequest();
			}
			return privateKeyId + ListDelimiterValue + publicKeyId;
		}
		
		/// <summary>
		/// Builds a cache entry from an object returned by Get. The object's class picks the
		/// ObjectType code, key objects also supply their cryptographic length and an algorithm
		/// description, and the raw object bytes become Payload. An unrecognized class disposes the
		/// entry, sets LastError2 and returns null.
		/// </summary>
		protected internal KmipObject GetKMIPObject(string ObjectId, TElKMIPObject ResObject)
		{
			KmipObject result = new KmipObject(ObjectId);
			if (ResObject is TElKMIPCertificateObject)
			{
				result.ObjectType = 1;
			}
			else if (ResObject is TElKMIPSymmetricKeyObject)
			{
				result.ObjectType = 2;
				result.SetVersionAndSummary((ResObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength, 0, "");
				result.Description = KmipValueConverter.BuildAlgorithmWireName((ResObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm, result.MajorVersion);
			}
			else if (ResObject is TElKMIPPrivateKeyObject)
			{
				result.ObjectType = 8;
				result.SetVersionAndSummary((ResObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength, 0, "");
				result.Description = KmipValueConverter.ToWireCodeString((ResObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm);
			}
			else if (ResObject is TElKMIPPublicKeyObject)
			{
				result.ObjectType = 4;
				result.SetVersionAndSummary((ResObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicLength, 0, "");
				result.Description = KmipValueConverter.ToWireCodeString((ResObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm);
			}
			else if (ResObject is TElKMIPSplitKeyObject)
			{
				result.ObjectType = 16;
				result.SetVersionAndSummary((ResObject as TElKMIPSplitKeyObject).KeyBlock.CryptographicLength, 0, "");
				result.Description = KmipValueConverter.ToWireCodeString((ResObject as TElKMIPSplitKeyObject).KeyBlock.CryptographicAlgorithm);
			}
			else if (ResObject is TElKMIPSecretDataObject)
			{
				result.ObjectType = 64;
				// Only secret data types 1 and 2 get a description; other types leave it unset.
				if ((ResObject as TElKMIPSecretDataObject).SecretDataType == 1)
				{
					result.Description = "Password";
				}
				else if ((ResObject as TElKMIPSecretDataObject).SecretDataType == 2)
				{
					result.Description = "Seed";
				}
			}
			else if (ResObject is TElKMIPOpaqueObject)
			{
				result.ObjectType = 128;
			}
			else if (ResObject is TElKMIPPGPKeyObject)
			{
				result.ObjectType = 32;
				result.SetVersionAndSummary((ResObject as TElKMIPPGPKeyObject).KeyBlock.CryptographicLength, 0, "");
				result.Description = KmipValueConverter.ToWireCodeString((ResObject as TElKMIPPGPKeyObject).KeyBlock.CryptographicAlgorithm);
			}
			else
			{
				object obj = result;
				ValueUtilities.DisposeAndNull(ref obj);
				result = (KmipObject)obj;
				LastError2 = "Unknown object type";
			}
			if (result != null)
			{
				result.Payload = TElKMIPUtils.GetObjectBytes(ResObject);
			}
			return result;
		}
		
		/// <summary>
		/// Transport callback for the response body. It stores the raw bytes and notifies the
		/// listener. Unless a custom request is running, it decodes the bytes with the current
		/// encoder and hands the message to FClient, which raises the completion callbacks
		/// synchronously. Decoding and processing errors are stored in LastError2 and not thrown.
		/// </summary>
		protected internal void OnGetResponse(object sender, Stream response)
		{
			ResponseBuffer = SBStreams.__Global.StreamReadAll(response);
			if (Listener != null)
			{
				Listener.FireResponse(ResponseBuffer);
			}
			if (!IsCustomRequest)
			{
				TElKMIPResponseMessage message = new TElKMIPResponseMessage();
				TElKMIPNode node = new TElKMIPNode();
				try
				{
					try
					{
						// The same encoder that encoded the request decodes the response, so
						// EncodingType must not change between send and receive.
						CurrentEncoder().Decode(ResponseBuffer, node);
						message.LoadFromNode(node, true);
						FClient.ProcessResponse(message);
					}
					catch (Exception ex)
					{
						LastError2 = ex.Message;
					}
				}
				finally
				{
					object obj = message;
					ValueUtilities.DisposeAndNull(ref obj);
					message = (TElKMIPResponseMessage)obj;
					obj = node;
					ValueUtilities.DisposeAndNull(ref obj);
					node = (TElKMIPNode)obj;
				}
			}
		}
		
		/// <summary>
		/// Catch-all for failed batch items; stores the server's message so the calling method
		/// throws it.
		/// </summary>
		protected internal void tsbKMIPMessageFailedEventCallback(object Sender, TElKMIPMessageFailedResponse Response)
		{
			LastError2 = GetErrorMessage(Response);
		}
		
		/// <summary>
		/// Success stores the single new identifier in UniqueIds[0]; failure only sets LastError2
		/// and leaves UniqueIds as it was.
		/// </summary>
		protected internal void tsbKMIPCreateObjectCompletedEventCallback(object Sender, TElKMIPCreateResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				UniqueIds = ValueUtilities.ResizeStrings(UniqueIds, 1);
				UniqueIds[0] = Response.UniqueIdentifier;
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPCreateKeyPairCompletedEventCallback(object Sender, TElKMIPCreateKeyPairResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				// A key pair always yields two identifiers, private at index 0 and public at index
				// 1; GenerateKey returns them in that order.
				UniqueIds = ValueUtilities.ResizeStrings(UniqueIds, 2);
				UniqueIds[0] = Response.PrivateKeyUniqueIdentifier;
				UniqueIds[1] = Response.PublicKeyUniqueIdentifier;
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPCertifyCompletedEventCallback(object Sender, TElKMIPCertifyResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				UniqueIds = ValueUtilities.ResizeStrings(UniqueIds, 1);
				UniqueIds[0] = Response.UniqueIdentifier;
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPRegisterObjectCompletedEventCallback(object Sender, TElKMIPRegisterResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				UniqueIds = ValueUtilities.ResizeStrings(UniqueIds, 1);
				UniqueIds[0] = Response.UniqueIdentifier;
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		/// <summary>
		/// Appends one cache entry per identifier found, so several Locate requests in a row, as
		/// List sends, accumulate into CachedObjects instead of replacing it.
		/// </summary>
		protected internal void tsbKMIPLocateCompletedEventCallback(object Sender, TElKMIPLocateResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				int count = Response.UniqueIdentifiersCount;
				for (int index = 0; index < count; index++)
				{
					KmipObject item = new KmipObject(Response[index]);
					CachedObjects.AppendReference(item);
				}
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		/// <summary>
		/// Interprets a GetAttributes response in one of three modes: listing (fill the matching
		/// cached entry), single-attribute read (fill AttributeValue), or state query (fill
		/// ObjectState and HasDeactivationDate). The mode flags are checked in that order, so
		/// listing wins if both are set.
		/// </summary>
		protected internal void tsbKMIPGetAttributesCompletedEventCallback(object Sender, TElKMIPGetAttributesResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				// Reset on every successful response, whatever the mode, so a state query on an
				// object without a State attribute reports 0.
				ObjectState = 0;
				HasDeactivationDate = false;
				int index;
				int count;
				TElKMIPAttribute attribute;
				if (IsListing)
				{
					// Responses are matched to cache entries by unique identifier; a response with
					// no matching entry is ignored.
					KmipObject item = CachedObjects.FindByName(Response.UniqueIdentifier);
					if (item != null)
					{
						int cryptoLength = 0;
						int certificateLength = 0;
						string activationDate = "";
						int algorithm = 0;
						count = Response.Attributes.Count;
						for (index = 0; index < count; index++)
						{
							attribute = Response.Attributes[index];
							if (attribute is TElKMIPObjectTypeAttribute)
							{
								item.ObjectType = KmipValueConverter.ToCryptoUsageMask((attribute as TElKMIPObjectTypeAttribute).Value);
							}
							else if (attribute is TElKMIPObjectGroupAttribute)
							{
								item.Label = (attribute as TElKMIPObjectGroupAttribute).Value;
							}
							else if (attribute is TElKMIPNameAttribute)
							{
								item.Creator = (attribute as TElKMIPNameAttribute).NameValue;
							}
							else if (attribute is TElKMIPCryptographicAlgorithmAttribute)
							{
								algorithm = (attribute as TElKMIPCryptographicAlgorithmAttribute).Value;
							}
							else if (attribute is TElKMIPCryptographicLengthAttribute)
							{
								cryptoLength = (attribute as TElKMIPCryptographicLengthAttribute).Value;
							}
							else if (attribute is TElKMIPCertificateLengthAttribute)
							{
								certificateLength = (attribute as TElKMIPCertificateLengthAttribute).Value;
							}
							else if (attribute is TElKMIPX509CertificateSubjectAttribute)
							{
								// Subject DN parsing errors are swallowed, so a malformed subject
								// leaves Notes unset and does not fail the whole listing.
								try
								{
									TElRelativeDistinguishedName rdn = new TElRelativeDistinguishedName();
									try
									{
										byte[] subject = (attribute as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName;
										rdn.LoadFromBuffer(subject, 0, subject != null ? subject.Length : 0, false);
										item.Notes = rdn.SaveToDNString();
									}
									finally
									{
										object obj = rdn;
										ValueUtilities.DisposeAndNull(ref obj);
										rdn = (TElRelativeDistinguishedName)obj;
									}
								}
								catch (Exception)
								{
								}
							}
							else if (attribute is TElKMIPDigestAttribute && (attribute as TElKMIPDigestAttribute).KeyFormatType == 5)
							{
								item.RawData = (attribute as TElKMIPDigestAttribute).DigestValue;
							}
							else if (attribute is TElKMIPCryptographicUsageMaskAttribute)
							{
								item.Priority = (attribute as TElKMIPCryptographicUsageMaskAttribute).Value;
							}
							else if (attribute is TElKMIPActivationDateAttribute)
							{
								activationDate = ValueUtilities.FormatDateTime((attribute as TElKMIPActivationDateAttribute).Value);
							}
						}
						// Length, certificate length and activation date are collected first and
						// applied once, because the attributes can arrive in any order.
						item.SetVersionAndSummary(cryptoLength, certificateLength, activationDate);
						// Description depends on the type code set above: 1, 4 and 8 use
						// ToWireCodeString, 2 uses BuildAlgorithmWireName with the entry's
						// MajorVersion, and anything else becomes "Unknown".
						switch (item.ObjectType)
						{
						case 1:
						case 4:
						case 8:
							item.Description = KmipValueConverter.ToWireCodeString(algorithm);
							break;
						case 2:
							item.Description = KmipValueConverter.BuildAlgorithmWireName(algorithm, item.MajorVersion);
							break;
						default:
							item.Description = "Unknown";
							break;
						}
					}
				}
				else if (IsReadingAttribute)
				{
					// Only the first returned attribute is used; an empty list leaves
					// AttributeValue as the caller set it.
					if (Response.Attributes.Count > 0)
					{
						AttributeValue = KmipValueConverter.GetAttributeValue(Response.Attributes[0]);
					}
				}
				else
				{
					count = Response.Attributes.Count;
					for (index = 0; index < count; index++)
					{
						attribute = Response.Attributes[index];
						if (attribute is TElKMIPStateAttribute)
						{
							ObjectState = (attribute as TElKMIPStateAttribute).Value;
						}
						else if (attribute is TElKMIPDeactivationDateAttribute)
						{
							HasDeactivationDate = true;
						}
					}
				}
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPAddAttributeCompletedEventCallback(object Sender, TElKMIPAddAttributeResponse Response)
		{
			if (Response.ResultStatus != 0)
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPModifyAttributeCompletedEventCallback(object Sender, TElKMIPModifyAttributeResponse Response)
		{
			if (Response.ResultStatus != 0)
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPDeleteAttributeCompletedEventCallback(object Sender, TElKMIPDeleteAttributeResponse Response)
		{
			if (Response.ResultStatus != 0)
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		/// <summary>
		/// Handles a returned object according to ReadMode. Mode 0 caches a descriptor, mode 1
		/// requires a certificate, and mode 4 accepts a symmetric, private or public key. A wrong
		/// object type or a conversion exception is reported through LastError2 rather than thrown.
		/// </summary>
		protected internal void tsbKMIPGetObjectCompletedEventCallback(object Sender, TElKMIPGetResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				TElX509Certificate certificate;
				TElSymmetricKeyMaterial symmetricKey;
				TElPublicKeyMaterial publicKey;
				object obj;
				if (ReadMode == 0)
				{
					KmipObject item = GetKMIPObject(Response.UniqueIdentifier, Response.ReturnedObject);
					if (item != null)
					{
						CachedObjects.AppendReference(item);
					}
				}
				else if (ReadMode == 1)
				{
					if (Response.ReturnedObject is TElKMIPCertificateObject)
					{
						try
						{
							// The converted certificate is a temporary; AssignCert loads it into
							// the holder, and the temporary is then disposed.
							certificate = TElKMIPUtils.GetCertificate(Response.ReturnedObject as TElKMIPCertificateObject);
							try
							{
								if (CertificateHolder == null)
								{
									CertificateHolder = new CertificateEntry();
								}
								CertificateHolder.AssignCert(certificate, false);
							}
							finally
							{
								obj = certificate;
								ValueUtilities.DisposeAndNull(ref obj);
								certificate = (TElX509Certificate)obj;
							}
						}
						catch (Exception ex)
						{
							LastError2 = ex.Message;
						}
					}
					else
					{
						LastError2 = "Object with the specified unique identifier is not certificate";
					}
				}
				else if (ReadMode == 4)
				{
					if (Response.ReturnedObject is TElKMIPSymmetricKeyObject)
					{
						try
						{
							symmetricKey = TElKMIPUtils.GetSymmetricKey(Response.ReturnedObject as TElKMIPSymmetricKeyObject);
							try
							{
								if (KeyHolder == null)
								{
									KeyHolder = new CryptoKey2();
								}
								KeyHolder.AssignKey(symmetricKey);
							}
							finally
							{
								obj = symmetricKey;
								ValueUtilities.DisposeAndNull(ref obj);
								symmetricKey = (TElSymmetricKeyMaterial)obj;
							}
						}
						catch (Exception ex)
						{
							LastError2 = ex.Message;
						}
					}
					else if (Response.ReturnedObject is TElKMIPPrivateKeyObject)
					{
						try
						{
							// Private key objects are converted into TElPublicKeyMaterial, the
							// same material type used for public keys.
							publicKey = TElKMIPUtils.GetPrivateKey(Response.ReturnedObject as TElKMIPPrivateKeyObject);
							try
							{
								if (KeyHolder == null)
								{
									KeyHolder = new CryptoKey2();
								}
								KeyHolder.AssignKey(publicKey);
							}
							finally
							{
								obj = publicKey;
								ValueUtilities.DisposeAndNull(ref obj);
								publicKey = (TElPublicKeyMaterial)obj;
							}
						}
						catch (Exception ex)
						{
							LastError2 = ex.Message;
						}
					}
					else if (Response.ReturnedObject is TElKMIPPublicKeyObject)
					{
						try
						{
							publicKey = TElKMIPUtils.GetPublicKey(Response.ReturnedObject as TElKMIPPublicKeyObject);
							try
							{
								if (KeyHolder == null)
								{
									KeyHolder = new CryptoKey2();
								}
								KeyHolder.AssignKey(publicKey);
							}
							finally
							{
								obj = publicKey;
								ValueUtilities.DisposeAndNull(ref obj);
								publicKey = (TElPublicKeyMaterial)obj;
							}
						}
						catch (Exception ex)
						{
							LastError2 = ex.Message;
						}
					}
					else
					{
						LastError2 = "Object with the specified unique identifier is not key";
					}
				}
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPDestroyObjectCompletedEventCallback(object Sender, TElKMIPDestroyResponse Response)
		{
			if (Response.ResultStatus != 0)
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		/// <summary>
		/// Each successful chunk response appends its data to ResultBuffer and supplies the
		/// correlation value for the next chunk. The nonce is kept only when the server returns a
		/// non-empty one, so a later chunk without a nonce keeps the earlier value.
		/// </summary>
		protected internal void tsbKMIPEncryptCompletedEventCallback(object Sender, TElKMIPEncryptResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				CorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
				byte[] nonce = Response.IVCounterNonce;
				int nonceLength = nonce != null ? nonce.Length : 0;
				if (nonceLength > 0)
				{
					CounterNonce = ValueUtilities.BinaryToHex(nonce, 0, nonceLength);
				}
				ResultBuffer = SBBufferUtils.__Global.SBConcatArrays(ResultBuffer, Response.Data);
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPDecryptCompletedEventCallback(object Sender, TElKMIPDecryptResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				CorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
				ResultBuffer = SBBufferUtils.__Global.SBConcatArrays(ResultBuffer, Response.Data);
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		/// <summary>
		/// Unlike encryption, the signature replaces ResultBuffer, so with chunked signing only the
		/// last response's signature remains.
		/// </summary>
		protected internal void tsbKMIPSignCompletedEventCallback(object Sender, TElKMIPSignResponse Response)
		{
			if (Response.ResultStatus == 0)
			{
				CorrelationValue = SBBufferUtils.__Global.CloneArray(Response.CorrelationValue);
				ResultBuffer = SBBufferUtils.__Global.CloneArray(Response.SignatureData);
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
			}
		}
		
		protected internal void tsbKMIPSignatureVerifyCompletedEventCallback(object Sender, TElKMIPSignatureVerifyResponse Response)
		{
			// Maps the server's validity indicator onto ValidityResult: 1 becomes 0, 2 becomes 2,
			// and any other value becomes 4.
			if (Response.ResultStatus == 0)
			{
				switch (Response.ValidityIndicator)
				{
				case 1:
					ValidityResult = 0;
					break;
				case 2:
					ValidityResult = 2;
					break;
				default:
					ValidityResult = 4;
					break;
				}
			}
			else
			{
				LastError2 = GetErrorMessage(Response);
				ValidityResult = 4;
			}
		}
		
		protected internal override void RequestSignature(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (Listener != null)
			{
				Listener.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
			}
		}
		
		/// <summary>
		/// When the server hello on the HTTP transport carries a PSK identity hint, the hint is
		/// stored in HandshakeData and reported to the listener both as a notification and as a PSK
		/// request.
		/// </summary>
		protected internal override void HandleExtensionsReceived(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			if (FTransport is TElKMIPHTTPTransport && Disposition == TSBSSLExtensionDisposition.tedServerHello)
			{
				string hint = ((FTransport as TElKMIPHTTPTransport).Client.PeerExtensions as TElServerSSLExtensions).PSKIdentityHint;
				if (!ValueUtilities.IsNullOrEmptyString(hint))
				{
					HandshakeData.PreSharedIdentityHint = hint;
					if (Listener != null)
					{
						Listener.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
						Listener.FireTLSPSK(((TlsClientSettingsBase.ClientHelper)GetConverter()).GetHostName(Sender), hint);
					}
				}
			}
		}
		
		protected internal override void LogTlsParameter(string name, string value)
		{
			if (Listener != null)
			{
				Listener.FireNotification(name, value);
			}
		}
		
		protected internal override void ReportCertificateValidation(string serverHost, string serverAddress, bool[] accept)
		{
			if (Listener != null)
			{
				Listener.FireTLSCertValidate(serverHost, serverAddress, accept);
			}
		}
		
		protected internal override void RequestClientCertificate(string host, string caNames)
		{
			if (Listener != null)
			{
				Listener.FireTLSCertNeeded(host, caNames);
			}
		}
		
		protected internal override void ReportPskIdentity(string host, string hint)
		{
			if (Listener != null)
			{
				Listener.FireTLSPSK(host, hint);
			}
		}
		
		protected internal override void ReportSessionInit(string host, bool[] abort)
		{
			if (Listener != null)
			{
				Listener.FireTLSHandshake(host, abort);
			}
		}
		
		protected internal override void ReportHandshakeEstablished(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (Listener != null)
			{
				Listener.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
			}
		}
		
		protected internal override void ReportSessionClosed(string host)
		{
			if (Listener != null)
			{
				Listener.FireTLSShutdown(host);
			}
		}
		
		protected internal override void ReportOcspStatus(string host, string status)
		{
			if (Listener != null)
			{
				// Host and status are sent as one value joined by a semicolon, for example
				// "host;status".
				Listener.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
			}
		}
		
		public string GetServerUrl()
		{
			return ServerUrl;
		}
		
		public void SetServerUrl(string value)
		{
			ServerUrl = value;
		}
		
		public string GetUserName()
		{
			return LoginName;
		}
		
		public void SetUserName(string value)
		{
			LoginName = value;
		}
		
		public string GetPassword()
		{
			return Secret;
		}
		
		public void SetPassword(string value)
		{
			Secret = value;
		}
		
		public int GetKmipEncoding()
		{
			return EncodingType;
		}
		
		/// <summary>
		/// Values outside 0 to 2 throw and leave the current encoding unchanged.
		/// </summary>
		public void SetKmipEncoding(int value)
		{
			if (value >= 0 && value <= 2)
			{
				EncodingType = value;
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported KMIP encoding");
			}
		}
		
		public byte[] GetInputBuffer()
		{
			return InputBuffer;
		}
		
		public void SetInputBuffer(byte[] value)
		{
			InputBuffer = ValueUtilities.CloneBytes(value);
		}
		
		public byte[] GetDataBuffer()
		{
			return DataBuffer;
		}
		
		public void SetDataBuffer(byte[] value)
		{
			DataBuffer = ValueUtilities.CloneBytes(value);
		}
		
		public byte[] GetOutputBuffer()
		{
			return OutputBuffer;
		}
		
		public void SetOutputBuffer(byte[] value)
		{
			OutputBuffer = ValueUtilities.CloneBytes(value);
		}
		
		public string GetInputFileName()
		{
			return InputFile;
		}
		
		public void SetInputFileName(string value)
		{
			InputFile = value;
		}
		
		public string GetDataFileName()
		{
			return DataFile;
		}
		
		public void SetDataFileName(string value)
		{
			DataFile = value;
		}
		
		public string GetOutputFileName()
		{
			return OutputFile;
		}
		
		public void SetOutputFileName(string value)
		{
			OutputFile = value;
		}
		
		public Stream GetInputStream()
		{
			return CustomInputStream;
		}
		
		public void SetInputStream(Stream value)
		{
			CustomInputStream = value;
		}
		
		public Stream GetDataStream()
		{
			return CustomDataStream;
		}
		
		public void SetDataStream(Stream value)
		{
			CustomDataStream = value;
		}
		
		public Stream GetOutputStream()
		{
			return CustomOutputStream;
		}
		
		public void SetOutputStream(Stream value)
		{
			CustomOutputStream = value;
		}
		
		public CertificateEntry GetPinnedCertificate()
		{
			return CertificateHolder;
		}
		
		/// <summary>
		/// Same reference: nothing happens. Otherwise the old holder is disposed and nulled even if
		/// disposal throws, and a non-null value is copied into a new entry owned by this
		/// component. Null leaves the holder empty.
		/// </summary>
		public void SetPinnedCertificate(CertificateEntry value)
		{
			if ((object)value != (object)CertificateHolder)
			{
				if (CertificateHolder != null)
				{
					try
					{
						object obj = CertificateHolder;
						ValueUtilities.DisposeAndNull(ref obj);
						CertificateHolder = (CertificateEntry)obj;
					}
					finally
					{
						CertificateHolder = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					CertificateHolder = new CertificateEntry();
					CertificateHolder.CopyFrom((CloneableItem)value);
				}
			}
		}
		
		public CryptoKey2 GetPinnedKey()
		{
			return KeyHolder;
		}
		
		/// <summary>
		/// Follows the same replace-and-copy rule as SetPinnedCertificate, applied to the key
		/// holder.
		/// </summary>
		public void SetPinnedKey(CryptoKey2 value)
		{
			if ((object)value != (object)KeyHolder)
			{
				if (KeyHolder != null)
				{
					try
					{
						object obj = KeyHolder;
						ValueUtilities.DisposeAndNull(ref obj);
						KeyHolder = (CryptoKey2)obj;
					}
					finally
					{
						KeyHolder = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					KeyHolder = new CryptoKey2();
					KeyHolder.CopyFrom((CloneableItem)value);
				}
			}
		}
		
		public TypedObjectList GetObjectCache()
		{
			return CachedObjects;
		}
		
		public int GetValidityState()
		{
			return ValidityResult;
		}
		
		/// <summary>
		/// Bit 1 is always set and the other bits reflect the HTTP auth switches. For example,
		/// Digest plus OAuth2 gives 1 | 2 | 16 = 19.
		/// </summary>
		public int GetAuthenticationFlags()
		{
			int flags = 1;
			if (UseDigestAuth)
			{
				flags |= 2;
			}
			if (UseNtlmAuth)
			{
				flags |= 4;
			}
			if (UseKerberosAuth)
			{
				flags |= 8;
			}
			if (UseOAuth2)
			{
				flags |= 16;
			}
			return flags;
		}
		
		/// <summary>
		/// Bit 1 is ignored when setting, so a value of 19 turns on Digest and OAuth2 and turns off
		/// NTLM and Kerberos.
		/// </summary>
		public void SetAuthenticationFlags(int value)
		{
			UseDigestAuth = (value & 2) == 2;
			UseNtlmAuth = (value & 4) == 4;
			UseKerberosAuth = (value & 8) == 8;
			UseOAuth2 = (value & 16) == 16;
		}
		
		public string GetIvCounterNonce()
		{
			return CounterNonce;
		}
		
		/// <summary>
		/// Adds four component-specific settings matched without regard to case; any other name is
		/// answered by the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "MajorProtocolVersion"))
			{
				result = GetConverter().FormatLong(MajorVersion);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "MinorProtocolVersion"))
			{
				result = GetConverter().FormatLong(MinorVersion);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BlockSize"))
			{
				result = GetConverter().FormatLong(BlockSize);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				result = GetConverter().FormatString(TempPath);
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}
		
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "MajorProtocolVersion"))
			{
				MajorVersion = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "MinorProtocolVersion"))
			{
				MinorVersion = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BlockSize"))
			{
				BlockSize = GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				// TempPath is only stored and read back through configuration in this class.
				TempPath = GetConverter().FormatRaw(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}
		
		/// <summary>
		/// Clears the base settings first and then rebuilds the KMIP client and its defaults.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			InitializeClient();
		}

		/// <summary>
		/// State objects and CachedObjects are created before InitializeClient, which resets and
		/// clears them and would fail on null references.
		/// </summary>
		public KMIPClient2(object owner, object parameters) : base(owner, parameters)
		{
			if (owner is ITlsMessageEvents)
			{
				Listener = (ITlsMessageEvents)owner;
			}
			FClient = null;
			CertificateHolder = null;
			KeyHolder = null;
			ProtocolState = new ProxyOptions();
			SocketState = new SocketSettingsStore();
			SessionState = new TlsSettingsData();
			CachedObjects = new TypedObjectList();
			SigningState = new ExternalCryptoSettings();
			InitializeClient();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
		
		/// <summary>
		/// Disposes the client, cache, state objects, encoder and pinned holders, then the base;
		/// caller-supplied streams are left alone.
		/// </summary>
		public override void DisposeManaged()
		{
			object obj = FClient;
			ValueUtilities.DisposeAndNull(ref obj);
			FClient = (TElKMIPClient)obj;
			obj = CachedObjects;
			ValueUtilities.DisposeAndNull(ref obj);
			CachedObjects = (TypedObjectList)obj;
			obj = ProtocolState;
			ValueUtilities.DisposeAndNull(ref obj);
			ProtocolState = (ProxyOptions)obj;
			obj = SocketState;
			ValueUtilities.DisposeAndNull(ref obj);
			SocketState = (SocketSettingsStore)obj;
			obj = SessionState;
			ValueUtilities.DisposeAndNull(ref obj);
			SessionState = (TlsSettingsData)obj;
			obj = SigningState;
			ValueUtilities.DisposeAndNull(ref obj);
			SigningState = (ExternalCryptoSettings)obj;
			if (FEncoder != null)
			{
				obj = FEncoder;
				ValueUtilities.DisposeAndNull(ref obj);
				FEncoder = (TElKMIPEncoder)obj;
			}
			if (CertificateHolder != null)
			{
				obj = CertificateHolder;
				ValueUtilities.DisposeAndNull(ref obj);
				CertificateHolder = (CertificateEntry)obj;
			}
			if (KeyHolder != null)
			{
				obj = KeyHolder;
				ValueUtilities.DisposeAndNull(ref obj);
				KeyHolder = (CryptoKey2)obj;
			}
			base.DisposeManaged();
		}
		
		public static void RegisterClient()
		{
			RegisterFactory(ClientFactory.Instance13);
		}
		
		public static void UnregisterClient()
		{
			UnregisterFactory(ClientFactory.Instance13);
		}
		
		[MethodInfoAttribute("SetRequestBytes")]
		public void SetRequestBytes(byte[] value)
		{
			RequestBuffer = ValueUtilities.CloneBytes(value);
		}
		
		[MethodInfoAttribute("SetResponseBytes")]
		public void SetResponseBytes(byte[] value)
		{
			ResponseBuffer = ValueUtilities.CloneBytes(value);
		}
		
		/// <summary>
		/// Asks the server to certify the key keyId and returns the new certificate's identifier.
		/// With a certificate pinned, its subject and issuer DNs are sent as template attributes;
		/// DNs that fail to parse are silently left out. If activate is set, a second request
		/// activates the new certificate.
		/// </summary>
		[MethodInfoAttribute("Generate")]
		public string Generate(string keyId, bool activate)
		{
			if (ValueUtilities.IsNullOrEmptyString(keyId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			PrepareClientRequest();
			TElRelativeDistinguishedName rdn;
			TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
			object obj;
			try
			{
				// Passing null to GetCertificateKeyUsage derives the usage mask without a
				// certificate; Add passes the real certificate instead.
				template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
				if (CertificateHolder != null)
				{
					rdn = new TElRelativeDistinguishedName();
					try
					{
						if (!ValueUtilities.IsNullOrEmptyString(CertificateHolder.SubjectDn))
						{
							try
							{
								rdn.LoadFromDNString(CertificateHolder.SubjectDn, true);
								template.AddX509CertificateSubject(rdn.SaveToBuffer(), new byte[0][]);
							}
							catch (Exception)
							{
							}
						}
						if (!ValueUtilities.IsNullOrEmptyString(CertificateHolder.IssuerDn))
						{
							try
							{
								rdn.LoadFromDNString(CertificateHolder.IssuerDn, true);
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
						ValueUtilities.DisposeAndNull(ref obj);
						rdn = (TElRelativeDistinguishedName)obj;
					}
				}
				FClient.Certify(keyId, template, (TElKMIPMessageExtension)null);
				SendPendingRequest();
			}
			finally
			{
				obj = template;
				ValueUtilities.DisposeAndNull(ref obj);
				template = (TElKMIPTemplateAttribute)obj;
			}
			string result = null;
			if (ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				// The certify callback placed the new identifier in UniqueIds[0].
				result = UniqueIds[0];
				if (activate)
				{
					PrepareClientRequest();
					FClient.ActivateObject(result, null);
					SendPendingRequest();
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
			return result;
		}
		
		/// <summary>
		/// Creates a key on the server. An algorithm recognized by ParseWireCode leads to
		/// CreateKeyPair, and one recognized only by ParseAlgorithmCode leads to CreateObject. The
		/// result is every new identifier joined by ListDelimiterValue: for a key pair, private
		/// then public; for a single key, one identifier.
		/// </summary>
		[MethodInfoAttribute("GenerateKey")]
		public string GenerateKey(string algorithm, string curve, string parameters, int keyLength, string group, bool activate)
		{
			// The algorithm must be known to at least one parser; ParseWireCode is checked first
			// throughout, so a name known to both is treated as key-pair material.
			if (KmipValueConverter.ParseWireCode(algorithm) == -1 && KmipValueConverter.ParseAlgorithmCode(algorithm) == -1)
			{
				ValueUtilities.ThrowWithCode(20971523, "Unsupported key algorithm");
			}
			PrepareClientRequest();
			int index;
			int curveCode;
			TElKMIPTemplateAttribute template = new TElKMIPTemplateAttribute();
			object obj;
			try
			{
				template.AddCryptographicUsageMask(911);
				if (!SBStrUtils.__Global.StringIsEmpty(group))
				{
					template.AddObjectGroup(group, 0);
				}
				if (KmipValueConverter.ParseWireCode(algorithm) != -1)
				{
					template.AddCryptographicAlgorithm(KmipValueConverter.ParseWireCode(algorithm));
				}
				else
				{
					template.AddCryptographicAlgorithm(KmipValueConverter.ParseAlgorithmCode(algorithm));
				}
				// Domain parameters are added only when the curve name is recognized; an unknown
				// or empty curve is dropped without error.
				curveCode = KmipValueConverter.ParseEllipticCurveCode(curve);
				if (curveCode != -1)
				{
					template.AddCryptographicDomainParameters(0, curveCode);
				}
				// Zero or negative lengths leave the length for the server to choose.
				if (keyLength > 0)
				{
					template.AddCryptographicLength(keyLength);
				}
				if (KmipValueConverter.ParseWireCode(algorithm) != -1)
				{
					FClient.CreateKeyPair(template, (TElKMIPTemplateAttribute)null, (TElKMIPTemplateAttribute)null, (TElKMIPMessageExtension)null);
				}
				else
				{
					FClient.CreateObject(2, template, (TElKMIPMessageExtension)null);
				}
				SendPendingRequest();
			}
			finally
			{
				obj = template;
				ValueUtilities.DisposeAndNull(ref obj);
				template = (TElKMIPTemplateAttribute)obj;
			}
			int count;
			string result = null;
			if (ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				if (activate)
				{
					// All new identifiers are activated in one batched request.
					PrepareClientRequest();
					count = UniqueIds != null ? UniqueIds.Length : 0;
					for (index = 0; index < count; index++)
					{
						FClient.ActivateObject(UniqueIds[index], null);
					}
					SendPendingRequest();
				}
				result = UniqueIds[0];
				count = UniqueIds != null ? UniqueIds.Length : 0;
				for (index = 1; index < count; index++)
				{
					result = result + ListDelimiterValue + UniqueIds[index];
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
			return result;
		}
		
		/// <summary>
		/// Registers the pinned certificate's key pair through AddKeyPair, then registers the
		/// certificate linked to the new public key. It returns certId, privateId and publicId
		/// joined by ListDelimiterValue. If registering the certificate fails, both keys registered
		/// here are removed before the error is thrown.
		/// </summary>
		[MethodInfoAttribute("Add")]
		public string Add2(bool addPrivateKey, string group, bool activate)
		{
			if (CertificateHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "This operation requires a certificate to be pinned");
			}
			int separatorPos;
			TElKMIPObject kmipObject;
			TElKMIPTemplateAttribute template;
			string privateKeyId = AddKeyPair(CertificateHolder.NativeCertificate.KeyMaterial, group, addPrivateKey, activate);
			// AddKeyPair returns "private<delimiter>public", so the text after the first delimiter
			// is the public ID and the text before it the private ID; the private part may be
			// empty.
			separatorPos = SBStrUtils.__Global.StringIndexOf(privateKeyId, ListDelimiterValue);
			string publicKeyId = SBStrUtils.__Global.StringSubstring(privateKeyId, separatorPos + 1);
			privateKeyId = SBStrUtils.__Global.StringRemove(privateKeyId, separatorPos);
			PrepareClientRequest();
			kmipObject = TElKMIPUtils.SetCertificate(CertificateHolder.NativeCertificate, 0);
			object obj;
			string result = null;
			try
			{
				template = new TElKMIPTemplateAttribute();
				try
				{
					template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(CertificateHolder.NativeCertificate));
					if (!SBStrUtils.__Global.StringIsEmpty(group))
					{
						template.AddObjectGroup(group, 0);
					}
					if (!ValueUtilities.IsNullOrEmptyString(publicKeyId))
					{
						template.AddLink(258, publicKeyId, 0);
					}
					FClient.RegisterObject(1, kmipObject, template, null);
					SendPendingRequest();
				}
				finally
				{
					obj = template;
					ValueUtilities.DisposeAndNull(ref obj);
					template = (TElKMIPTemplateAttribute)obj;
				}
				if (ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					result = UniqueIds[0] + ListDelimiterValue + privateKeyId + ListDelimiterValue + publicKeyId;
					if (activate)
					{
						PrepareClientRequest();
						FClient.ActivateObject(UniqueIds[0], null);
						SendPendingRequest();
					}
				}
				else
				{
					// Saved before Remove, because Remove's own requests clear LastError2.
					string registerError = LastError2;
					if (!ValueUtilities.IsNullOrEmptyString(privateKeyId))
					{
						Remove(privateKeyId);
					}
					if (!ValueUtilities.IsNullOrEmptyString(publicKeyId))
					{
						Remove(publicKeyId);
					}
					ValueUtilities.ThrowWithCode(20971521, registerError);
				}
			}
			finally
			{
				obj = kmipObject;
				ValueUtilities.DisposeAndNull(ref obj);
				kmipObject = (TElKMIPObject)obj;
			}
			return result;
		}
		
		/// <summary>
		/// Registers the pinned key. A symmetric key becomes one registered object whose ID is
		/// returned, with an optional activation request. Public-key material goes through
		/// AddKeyPair with the private part included, returning "private&lt;delimiter&gt;public".
		/// Any other key type throws.
		/// </summary>
		[MethodInfoAttribute("AddKey")]
		public string AddKey(string group, bool activate)
		{
			if (KeyHolder == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "This operation requires a key to be pinned");
			}
			TElKMIPObject kmipObject;
			TElKMIPTemplateAttribute template;
			object obj;
			string result = null;
			if (KeyHolder.NativeKey is TElSymmetricKeyMaterial)
			{
				kmipObject = TElKMIPUtils.SetSymmetricKey(KeyHolder.NativeKey as TElSymmetricKeyMaterial, 1);
				try
				{
					PrepareClientRequest();
					template = new TElKMIPTemplateAttribute();
					try
					{
						template.AddCryptographicUsageMask(911);
						if (!SBStrUtils.__Global.StringIsEmpty(group))
						{
							template.AddObjectGroup(group, 0);
						}
						FClient.RegisterObject(2, kmipObject, template, null);
						SendPendingRequest();
					}
					finally
					{
						obj = template;
						ValueUtilities.DisposeAndNull(ref obj);
						template = (TElKMIPTemplateAttribute)obj;
					}
				}
				finally
				{
					obj = kmipObject;
					ValueUtilities.DisposeAndNull(ref obj);
					kmipObject = (TElKMIPObject)obj;
				}
				if (ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					result = UniqueIds[0];
					if (activate)
					{
						PrepareClientRequest();
						FClient.ActivateObject(result, null);
						SendPendingRequest();
					}
				}
				else
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			else if (KeyHolder.NativeKey is TElPublicKeyMaterial)
			{
				result = AddKeyPair(KeyHolder.NativeKey as TElPublicKeyMaterial, group, true, activate);
			}
			else
			{
				ValueUtilities.ThrowWithCode(20971524, "Invalid key");
			}
			return result;
		}
		
		/// <summary>
		/// Destroys an object on the server. It first reads State and Deactivation Date. In state 2
		/// it sets a deactivation date one minute before now, modifying the existing date or adding
		/// a new one, and then destroys. Each step throws on error, so the destroy is not attempted
		/// if deactivation fails.
		/// </summary>
		[MethodInfoAttribute("Remove")]
		public void Remove(string objectId)
		{
			string[] names = null;
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			PrepareClientRequest();
			SBUtils.__Global.SetLength(ref names, 2);
			names[0] = "State";
			names[1] = "Deactivation Date";
			FClient.GetAttributes(objectId, names, null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
			if (ObjectState == 2)
			{
				PrepareClientRequest();
				TElKMIPAttribute deactivationDate = new TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeAddMinutes(SBDateUtils.__Global.DateTimeNow(), -1));
				try
				{
					if (HasDeactivationDate)
					{
						FClient.ModifyAttribute(deactivationDate, objectId, null);
					}
					else
					{
						FClient.AddAttribute(deactivationDate, objectId, null);
					}
					SendPendingRequest();
				}
				finally
				{
					object obj = deactivationDate;
					ValueUtilities.DisposeAndNull(ref obj);
					deactivationDate = (TElKMIPAttribute)obj;
				}
				if (!ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			PrepareClientRequest();
			FClient.DestroyObject(objectId, null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		[MethodInfoAttribute("Activate")]
		public void Activate(string objectId)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			PrepareClientRequest();
			FClient.ActivateObject(objectId, null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Sets the deactivation date of an object in state 1 or 2 to now, modifying an existing
		/// date or adding one. Any other state throws without sending a change.
		/// </summary>
		[MethodInfoAttribute("Deactivate")]
		public void Deactivate(string objectId)
		{
			string[] names = null;
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			PrepareClientRequest();
			SBUtils.__Global.SetLength(ref names, 2);
			names[0] = "State";
			names[1] = "Deactivation Date";
			FClient.GetAttributes(objectId, names, null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
			if (ObjectState == 2 || ObjectState == 1)
			{
				PrepareClientRequest();
				TElKMIPAttribute deactivationDate = new TElKMIPDeactivationDateAttribute(SBDateUtils.__Global.DateTimeNow());
				try
				{
					if (HasDeactivationDate)
					{
						FClient.ModifyAttribute(deactivationDate, objectId, null);
					}
					else
					{
						FClient.AddAttribute(deactivationDate, objectId, null);
					}
					SendPendingRequest();
				}
				finally
				{
					object obj = deactivationDate;
					ValueUtilities.DisposeAndNull(ref obj);
					deactivationDate = (TElKMIPAttribute)obj;
				}
				if (!ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048577, "Object with the specified unique identifier not in pre-active or active state");
			}
		}
		
		/// <summary>
		/// Lists server objects into CachedObjects. Only an empty query, "*" or "objectid" is
		/// accepted; anything else throws. Each objectTypes bit sends its own Locate request, and a
		/// non-positive mask sends one unfiltered Locate. Unless the query is "objectid", a single
		/// batch then fetches ten attributes for every found object, which the attribute callback
		/// writes into the cached entries.
		/// </summary>
		[MethodInfoAttribute("List")]
		public void List(int objectTypes, string query, int offsetItems, int maxItems, bool freshOnly)
		{
			TElKMIPAttributesList filter;
			int index;
			int groupMember;
			string[] names = null;
			if (SBStrUtils.__Global.StringIsEmpty(query) || SBStrUtils.__Global.StringEquals(query, "*") || SBStrUtils.__Global.StringEquals(query, "objectid", true))
			{
				// The cache is cleared once up front because each Locate response appends to it.
				CachedObjects.Clear();
				if (freshOnly)
				{
					// Value passed as the Locate group-member argument; freshOnly selects 1,
					// otherwise 0.
					groupMember = 1;
				}
				else
				{
					groupMember = 0;
				}
				if (objectTypes > 0)
				{
					object obj;
					if ((objectTypes & 1) != 0)
					{
						PrepareClientRequest();
						filter = new TElKMIPAttributesList();
						try
						{
							filter.AddObjectType(1);
							FClient.Locate(filter, maxItems, offsetItems, 1, groupMember, null);
							SendPendingRequest();
							if (!ValueUtilities.IsNullOrEmptyString(LastError2))
							{
								ValueUtilities.ThrowWithCode(20971521, LastError2);
							}
						}
						finally
						{
							obj = filter;
							ValueUtilities.DisposeAndNull(ref obj);
							filter = (TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 2) != 0)
					{
						PrepareClientRequest();
						filter = new TElKMIPAttributesList();
						try
						{
							filter.AddObjectType(2);
							FClient.Locate(filter, maxItems, offsetItems, 1, groupMember, null);
							SendPendingRequest();
							if (!ValueUtilities.IsNullOrEmptyString(LastError2))
							{
								ValueUtilities.ThrowWithCode(20971521, LastError2);
							}
						}
						finally
						{
							obj = filter;
							ValueUtilities.DisposeAndNull(ref obj);
							filter = (TElKMIPAttributesList)obj;
						}
					}
					// Bits map to type codes as 1→1, 2→2, 4→3 and 8→4; for example objectTypes = 5
					// sends two Locate requests, for codes 1 and 3.
					if ((objectTypes & 4) != 0)
					{
						PrepareClientRequest();
						filter = new TElKMIPAttributesList();
						try
						{
							filter.AddObjectType(3);
							FClient.Locate(filter, maxItems, offsetItems, 1, groupMember, null);
							SendPendingRequest();
							if (!ValueUtilities.IsNullOrEmptyString(LastError2))
							{
								ValueUtilities.ThrowWithCode(20971521, LastError2);
							}
						}
						finally
						{
							obj = filter;
							ValueUtilities.DisposeAndNull(ref obj);
							filter = (TElKMIPAttributesList)obj;
						}
					}
					if ((objectTypes & 8) != 0)
					{
						PrepareClientRequest();
						filter = new TElKMIPAttributesList();
						try
						{
							filter.AddObjectType(4);
							FClient.Locate(filter, maxItems, offsetItems, 1, groupMember, null);
							SendPendingRequest();
							if (!ValueUtilities.IsNullOrEmptyString(LastError2))
							{
								ValueUtilities.ThrowWithCode(20971521, LastError2);
							}
						}
						finally
						{
							obj = filter;
							ValueUtilities.DisposeAndNull(ref obj);
							filter = (TElKMIPAttributesList)obj;
						}
					}
				}
				else
				{
					PrepareClientRequest();
					FClient.Locate(null, maxItems, offsetItems, 1, groupMember, null);
					SendPendingRequest();
					if (!ValueUtilities.IsNullOrEmptyString(LastError2))
					{
						ValueUtilities.ThrowWithCode(20971521, LastError2);
					}
				}
				// The "objectid" query stops after Locate, so entries hold only their identifiers.
				if (CachedObjects.Count > 0 && !SBStrUtils.__Global.StringEquals(query, "objectid", true))
				{
					// IsListing makes the attribute callback match responses to cache entries; the
					// finally clears it even when the batch throws.
					IsListing = true;
					try
					{
						names = ValueUtilities.ResizeStrings(names, 10);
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
						PrepareClientRequest();
						int count = CachedObjects.Count;
						for (index = 0; index < count; index++)
						{
							FClient.GetAttributes(CachedObjects.GetTypedItem(index).UniqueId, names, null);
						}
						SendPendingRequest();
						if (!ValueUtilities.IsNullOrEmptyString(LastError2))
						{
							ValueUtilities.ThrowWithCode(20971521, LastError2);
						}
					}
					finally
					{
						IsListing = false;
					}
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported filter parameter");
			}
		}
		
		/// <summary>
		/// Fetches a certificate into CertificateHolder. The holder is cleared first, so a failed
		/// read leaves no certificate pinned. The Get callback fails the call if the object is not
		/// a certificate.
		/// </summary>
		[MethodInfoAttribute("Read")]
		public void Read(string objectId)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			SetPinnedCertificate(null);
			PrepareClientRequest();
			ReadMode = 1;
			FClient.GetObject(objectId, (TELKMPKeyWrappingSpecification)null, (TElKMIPMessageExtension)null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Fetches a key into KeyHolder after clearing it. The callback accepts symmetric, private
		/// and public key objects and fails the call for any other type.
		/// </summary>
		[MethodInfoAttribute("ReadKey")]
		public void ReadKey(string objectId)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			SetPinnedKey(null);
			PrepareClientRequest();
			ReadMode = 4;
			FClient.GetObject(objectId, (TELKMPKeyWrappingSpecification)null, (TElKMIPMessageExtension)null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Fetches one object and leaves a single descriptor in CachedObjects, which is cleared
		/// first.
		/// </summary>
		[MethodInfoAttribute("ReadObject")]
		public void ReadObject(string objectId)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			CachedObjects.Clear();
			PrepareClientRequest();
			ReadMode = 0;
			FClient.GetObject(objectId, (TELKMPKeyWrappingSpecification)null, (TElKMIPMessageExtension)null);
			SendPendingRequest();
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Adds, modifies or deletes one attribute. The name may carry an index after a colon. For
		/// example, "Name:1" gives name "Name" and index 1, a plain "Name" gives index 0, and
		/// "a:b:c" or a non-numeric index throws. Deletion is sent directly. Setting first reads
		/// the current value: an empty result leads to AddAttribute, a non-empty one to
		/// ModifyAttribute.
		/// </summary>
		[MethodInfoAttribute("SetAttribute")]
		public void SetAttribute(string objectId, string attributeName, string attributeValue, bool deleteAttribute)
		{
			string name = null;
			int attributeIndex;
			string[] nameParts;
			string[] names = null;
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			if (ValueUtilities.IsNullOrEmptyString(attributeName))
			{
				ValueUtilities.ThrowWithCode(1048577, "No attribute name specified");
			}
			nameParts = SBStrUtils.__Global.StringSplit(attributeName, ':', true);
			int partCount = nameParts != null ? nameParts.Length : 0;
			if (partCount == 2)
			{
				name = nameParts[0];
				try
				{
					attributeIndex = SBStrUtils.__Global.StrToInt(nameParts[1]);
				}
				catch (Exception)
				{
					ValueUtilities.ThrowWithCode(1048577, "Invalid attribute name");
					// ThrowWithCode ends the method here; the return only tells the compiler that
					// attributeIndex is never read unassigned.
					return;
				}
			}
			else if (partCount == 1)
			{
				name = attributeName;
				attributeIndex = 0;
			}
			else
			{
				attributeIndex = -1;
				ValueUtilities.ThrowWithCode(1048577, "Invalid attribute name");
			}
			if (deleteAttribute)
			{
				PrepareClientRequest();
				FClient.DeleteAttribute(name, attributeIndex, objectId, (TElKMIPMessageExtension)null);
				SendPendingRequest();
				if (!ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			else
			{
				if (ValueUtilities.IsNullOrEmptyString(attributeValue))
				{
					ValueUtilities.ThrowWithCode(1048577, "No attribute value specified");
				}
				AttributeValue = "";
				IsReadingAttribute = true;
				try
				{
					names = ValueUtilities.ResizeStrings(names, 1);
					// The lookup uses the name without any ":index" suffix, and add and modify
					// below use the name and index separately.
					names[0] = name;
					PrepareClientRequest();
					FClient.GetAttributes(objectId, names, null);
					SendPendingRequest();
					if (!ValueUtilities.IsNullOrEmptyString(LastError2))
					{
						ValueUtilities.ThrowWithCode(20971521, LastError2);
					}
				}
				finally
				{
					IsReadingAttribute = false;
				}
				// The value text is converted into a typed attribute for this name; null means the
				// pair cannot be converted, and the call throws.
				TElKMIPAttribute attribute = KmipValueConverter.GetAttribute(name, attributeValue);
				if (attribute == null)
				{
					ValueUtilities.ThrowWithCode(1048577, "Invalid attribute value");
				}
				try
				{
					attribute.Index = attributeIndex;
					PrepareClientRequest();
					if (SBStrUtils.__Global.StringIsEmpty(AttributeValue))
					{
						FClient.AddAttribute(attribute, objectId, null);
					}
					else
					{
						FClient.ModifyAttribute(attribute, objectId, null);
					}
					SendPendingRequest();
					if (!ValueUtilities.IsNullOrEmptyString(LastError2))
					{
						ValueUtilities.ThrowWithCode(20971521, LastError2);
					}
				}
				finally
				{
					object obj = attribute;
					ValueUtilities.DisposeAndNull(ref obj);
					attribute = (TElKMIPAttribute)obj;
				}
			}
		}
		
		/// <summary>
		/// Reads one attribute by name and returns its string form, or an empty string when the
		/// object has no such attribute. Errors throw with the server's message.
		/// </summary>
		[MethodInfoAttribute("ReadAttribute")]
		public string ReadAttribute(string objectId, string attributeName)
		{
			string[] names = null;
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			if (ValueUtilities.IsNullOrEmptyString(attributeName))
			{
				ValueUtilities.ThrowWithCode(1048577, "No attribute name specified");
			}
			AttributeValue = "";
			IsReadingAttribute = true;
			string result = null;
			try
			{
				names = ValueUtilities.ResizeStrings(names, 1);
				names[0] = attributeName;
				PrepareClientRequest();
				FClient.GetAttributes(objectId, names, null);
				SendPendingRequest();
				if (ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					result = AttributeValue;
				}
				else
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			finally
			{
				IsReadingAttribute = false;
			}
			return result;
		}
		
		/// <summary>
		/// Sends caller-encoded bytes unchanged and returns the raw response bytes. IsCustomRequest
		/// skips decoding and callback dispatch, so no result fields are updated. The kmip/kmips
		/// scheme still rejects non-TTLV EncodingType.
		/// </summary>
		[MethodInfoAttribute("CustomRequest")]
		public byte[] CustomRequest(byte[] request)
		{
			IsCustomRequest = true;
			byte[] result = null;
			try
			{
				SendRequest(request);
				if (ValueUtilities.IsNullOrEmptyString(LastError2))
				{
					result = ResponseBuffer;
				}
				else
				{
					ValueUtilities.ThrowWithCode(20971521, LastError2);
				}
			}
			finally
			{
				IsCustomRequest = false;
			}
			return result;
		}
		
		/// <summary>
		/// Signs the single input source with a server key, in one request or in BlockSize chunks,
		/// and writes the signature to OutputBuffer and to the output file or stream. Only one
		/// input source and at most one of output file and output stream may be set. Hash-only
		/// input is refused.
		/// </summary>
		[MethodInfoAttribute("Sign")]
		public void Sign(string objectId, string algorithm, string padding, string hashAlgorithmName, bool inputIsHash)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			if (inputIsHash)
			{
				ValueUtilities.ThrowWithCode(1048577, "Unsupported InputIsHash mode");
			}
			int offset;
			int hashAlgorithm;
			int chunkLength;
			int sources = 0;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				sources++;
			}
			if (CustomInputStream != null)
			{
				sources++;
			}
			if ((InputBuffer != null ? InputBuffer.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFile) && !File.Exists(InputFile))
			{
				ValueUtilities.ThrowWithCode(20971522, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFile) && CustomOutputStream != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithmName))
			{
				hashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(CryptoHelpers.GetHashAlgorithmId(hashAlgorithmName));
			}
			else
			{
				// An empty hash name selects code 4, and a name the converter cannot map yields -1
				// and throws.
				hashAlgorithm = 4;
			}
			if (hashAlgorithm == -1)
			{
				ValueUtilities.ThrowWithCode(1048578, "Unsupported hash algorithm");
			}
			int algorithmCode;
			Stream inputStream, outputStream;
			byte[] data;
			TElKMIPCryptographicParameters parameters;
			bool firstChunk, lastChunk;
			object obj;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				inputStream = StreamUtils.OpenReadStream(InputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(inputStream);
				}
				finally
				{
					obj = inputStream;
					ValueUtilities.DisposeAndNull(ref obj);
					inputStream = (Stream)obj;
				}
			}
			else if (CustomInputStream != null)
			{
				inputStream = CustomInputStream;
				data = SBStreams.__Global.StreamReadAll(inputStream);
			}
			else
			{
				data = ValueUtilities.CloneBytes(InputBuffer);
			}
			ResultBuffer = SBUtils.__Global.EmptyArray();
			CorrelationValue = SBUtils.__Global.EmptyArray();
			offset = 0;
			bool done;
			// Chunk walk: with 10 bytes and BlockSize 4 the requests carry 4, 4 and 2 bytes,
			// flagged first, neither, then last; offset goes 4, 8, 10 and the loop stops. With
			// BlockSize 0, or BlockSize at least the data length, one request carries everything
			// with neither flag. Empty data still sends one request.
			do
			{
				firstChunk = false;
				lastChunk = false;
				// Set to the full data length here only for the flag tests; the real chunk length
				// is computed inside the try.
				chunkLength = data != null ? data.Length : 0;
				if (BlockSize > 0 && offset == 0 && BlockSize < chunkLength)
				{
					firstChunk = true;
				}
				if (BlockSize > 0 && offset != 0 && offset + BlockSize >= chunkLength)
				{
					lastChunk = true;
				}
				PrepareClientRequest();
				parameters = new TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!ValueUtilities.IsNullOrEmptyString(algorithm))
						{
							algorithmCode = KmipValueConverter.ParseWireCode(algorithm);
							if (algorithmCode == -1)
							{
								ValueUtilities.ThrowWithCode(1048577, "Unsupported encryption algorithm");
							}
							parameters.CryptographicAlgorithm = algorithmCode;
						}
						parameters.HashAlgorithm = hashAlgorithm;
						if (!ValueUtilities.IsNullOrEmptyString(padding))
						{
							parameters.PaddingMethod = KmipValueConverter.ParsePaddingMethod(padding);
						}
						if (BlockSize > 0)
						{
							long blockSize = BlockSize;
							int dataLength = data != null ? data.Length : 0;
							chunkLength = (int)SBUtils.__Global.Min(blockSize, (long)(dataLength - offset));
							FClient.Sign(objectId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkLength), CorrelationValue, firstChunk, lastChunk, null);
						}
						else
						{
							FClient.Sign(objectId, parameters, data, CorrelationValue, firstChunk, lastChunk, null);
						}
						offset += chunkLength;
						SendPendingRequest();
					}
					catch (Exception ex)
					{
						LastError2 = ex.Message;
						// Local exceptions, such as an unknown algorithm, end the loop and are
						// thrown after it with the stored message.
						break;
					}
				}
				finally
				{
					obj = parameters;
					ValueUtilities.DisposeAndNull(ref obj);
					parameters = (TElKMIPCryptographicParameters)obj;
				}
				int totalLength = data != null ? data.Length : 0;
				// A server-side error recorded by a callback also stops the loop before the next
				// chunk is sent.
				done = offset >= totalLength || !ValueUtilities.IsNullOrEmptyString(LastError2);
			}
			while (!done);
			if (ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				OutputBuffer = SBBufferUtils.__Global.CloneArray(ResultBuffer);
				if (!ValueUtilities.IsNullOrEmptyString(OutputFile))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFile);
					try
					{
						SBStreams.__Global.StreamWrite(outputStream, ResultBuffer);
					}
					finally
					{
						obj = outputStream;
						ValueUtilities.DisposeAndNull(ref obj);
						outputStream = (Stream)obj;
					}
				}
				else if (CustomOutputStream != null)
				{
					outputStream = CustomOutputStream;
					SBStreams.__Global.StreamWrite(outputStream, ResultBuffer);
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Sends one SignatureVerify request and leaves the outcome in ValidityResult. The input
		/// and data sources each follow the one-of-three rule and are read completely. Data bytes
		/// are passed as the third argument and input bytes as the fourth.
		/// </summary>
		[MethodInfoAttribute("Verify")]
		public void Verify(string objectId, string algorithm, string padding, string hashAlgorithmName, bool inputIsHash)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			if (inputIsHash)
			{
				ValueUtilities.ThrowWithCode(1048577, "Unsupported InputIsHash mode");
			}
			int hashAlgorithm;
			int inputSources = 0;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				inputSources++;
			}
			if (CustomInputStream != null)
			{
				inputSources++;
			}
			if ((InputBuffer != null ? InputBuffer.Length : 0) > 0)
			{
				inputSources++;
			}
			if (inputSources == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (inputSources > 1)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFile) && !File.Exists(InputFile))
			{
				ValueUtilities.ThrowWithCode(20971522, "The input file does not exist");
			}
			if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithmName))
			{
				hashAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(CryptoHelpers.GetHashAlgorithmId(hashAlgorithmName));
			}
			else
			{
				hashAlgorithm = 4;
			}
			int dataSources = 0;
			if (!ValueUtilities.IsNullOrEmptyString(DataFile))
			{
				dataSources++;
			}
			if (CustomDataStream != null)
			{
				dataSources++;
			}
			if ((DataBuffer != null ? DataBuffer.Length : 0) > 0)
			{
				dataSources++;
			}
			if (dataSources == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither data filename nor a data stream have been provided");
			}
			if (dataSources > 1)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(DataFile) && !File.Exists(DataFile))
			{
				ValueUtilities.ThrowWithCode(20971522, "Data file does not exist");
			}
			// Reset before sending so a result from an earlier verification never survives a
			// failed or incomplete one.
			ValidityResult = 1;
			ResultBuffer = SBUtils.__Global.EmptyArray();
			CorrelationValue = SBUtils.__Global.EmptyArray();
			int algorithmCode;
			Stream dataStream, inputStream;
			byte[] dataBytes, inputBytes;
			TElKMIPCryptographicParameters parameters;
			object obj;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				inputStream = StreamUtils.OpenReadStream(InputFile);
				try
				{
					inputBytes = SBStreams.__Global.StreamReadAll(inputStream);
				}
				finally
				{
					obj = inputStream;
					ValueUtilities.DisposeAndNull(ref obj);
					inputStream = (Stream)obj;
				}
			}
			else if (CustomInputStream != null)
			{
				inputStream = CustomInputStream;
				inputBytes = SBStreams.__Global.StreamReadAll(inputStream);
			}
			else
			{
				inputBytes = ValueUtilities.CloneBytes(InputBuffer);
			}
			if (!ValueUtilities.IsNullOrEmptyString(DataFile))
			{
				dataStream = StreamUtils.OpenReadStream(DataFile);
				try
				{
					dataBytes = SBStreams.__Global.StreamReadAll(dataStream);
				}
				finally
				{
					obj = dataStream;
					ValueUtilities.DisposeAndNull(ref obj);
					dataStream = (Stream)obj;
				}
			}
			else if (CustomDataStream != null)
			{
				dataStream = CustomDataStream;
				dataBytes = SBStreams.__Global.StreamReadAll(dataStream);
			}
			else
			{
				dataBytes = ValueUtilities.CloneBytes(DataBuffer);
			}
			PrepareClientRequest();
			parameters = new TElKMIPCryptographicParameters();
			try
			{
				if (!ValueUtilities.IsNullOrEmptyString(algorithm))
				{
					algorithmCode = KmipValueConverter.ParseWireCode(algorithm);
					if (algorithmCode == -1)
					{
						ValueUtilities.ThrowWithCode(1048577, "Unsupported encryption algorithm");
					}
					parameters.CryptographicAlgorithm = algorithmCode;
				}
				parameters.HashAlgorithm = hashAlgorithm;
				if (!ValueUtilities.IsNullOrEmptyString(padding))
				{
					parameters.PaddingMethod = KmipValueConverter.ParsePaddingMethod(padding);
				}
				FClient.SignatureVerify(objectId, parameters, dataBytes, inputBytes, null, false, false, null);
				SendPendingRequest();
			}
			finally
			{
				obj = parameters;
				ValueUtilities.DisposeAndNull(ref obj);
				parameters = (TElKMIPCryptographicParameters)obj;
			}
			if (!ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Encrypts the single input source with a server key, chunked by BlockSize like Sign, and
		/// concatenates each chunk's ciphertext into ResultBuffer. The result is copied to
		/// OutputBuffer and written to the output file or stream. The IV is sent with every chunk,
		/// and an empty or null IV asks the server to generate one, reported through
		/// IvCounterNonce.
		/// </summary>
		[MethodInfoAttribute("Encrypt")]
		public void Encrypt(string objectId, string algorithm, byte[] iv, string mode, string padding, int tagLength)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			int offset;
			int chunkLength;
			int sources = 0;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				sources++;
			}
			if (CustomInputStream != null)
			{
				sources++;
			}
			if ((InputBuffer != null ? InputBuffer.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFile) && !File.Exists(InputFile))
			{
				ValueUtilities.ThrowWithCode(20971522, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFile) && CustomOutputStream != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			int algorithmCode;
			Stream inputStream, outputStream;
			byte[] data;
			TElKMIPCryptographicParameters parameters;
			bool firstChunk, lastChunk;
			object obj;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				inputStream = StreamUtils.OpenReadStream(InputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(inputStream);
				}
				finally
				{
					obj = inputStream;
					ValueUtilities.DisposeAndNull(ref obj);
					inputStream = (Stream)obj;
				}
			}
			else if (CustomInputStream != null)
			{
				inputStream = CustomInputStream;
				data = SBStreams.__Global.StreamReadAll(inputStream);
			}
			else
			{
				data = ValueUtilities.CloneBytes(InputBuffer);
			}
			ResultBuffer = SBUtils.__Global.EmptyArray();
			CorrelationValue = SBUtils.__Global.EmptyArray();
			CounterNonce = "";
			offset = 0;
			bool done;
			do
			{
				firstChunk = false;
				lastChunk = false;
				chunkLength = data != null ? data.Length : 0;
				if (BlockSize > 0 && offset == 0 && BlockSize < chunkLength)
				{
					firstChunk = true;
				}
				if (BlockSize > 0 && offset != 0 && offset + BlockSize >= chunkLength)
				{
					lastChunk = true;
				}
				PrepareClientRequest();
				parameters = new TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!ValueUtilities.IsNullOrEmptyString(algorithm))
						{
							// Encryption tries ParseAlgorithmCode before ParseWireCode, which is
							// the reverse of GenerateKey's order.
							algorithmCode = KmipValueConverter.ParseAlgorithmCode(algorithm);
							if (algorithmCode == -1)
							{
								algorithmCode = KmipValueConverter.ParseWireCode(algorithm);
								if (algorithmCode == -1)
								{
									ValueUtilities.ThrowWithCode(1048577, "Unsupported encryption algorithm");
								}
							}
							parameters.CryptographicAlgorithm = algorithmCode;
						}
						if (!ValueUtilities.IsNullOrEmptyString(mode))
						{
							parameters.BlockCipherMode = KmipValueConverter.ParseBlockCipherMode(mode);
						}
						if (!ValueUtilities.IsNullOrEmptyString(padding))
						{
							parameters.PaddingMethod = KmipValueConverter.ParsePaddingMethod(padding);
						}
						if (tagLength > 0)
						{
							parameters.TagLength = tagLength;
						}
						// A random IV is requested only when no IV bytes were supplied.
						parameters.RandomIV = (iv != null ? iv.Length : 0) == 0;
						if (BlockSize > 0)
						{
							long blockSize = BlockSize;
							int dataLength = data != null ? data.Length : 0;
							chunkLength = (int)SBUtils.__Global.Min(blockSize, (long)(dataLength - offset));
							FClient.Encrypt(objectId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkLength), iv, CorrelationValue, firstChunk, lastChunk, null);
						}
						else
						{
							FClient.Encrypt(objectId, parameters, data, iv, CorrelationValue, firstChunk, lastChunk, null);
						}
						offset += chunkLength;
						SendPendingRequest();
					}
					catch (Exception ex)
					{
						LastError2 = ex.Message;
						break;
					}
				}
				finally
				{
					obj = parameters;
					ValueUtilities.DisposeAndNull(ref obj);
					parameters = (TElKMIPCryptographicParameters)obj;
				}
				int totalLength = data != null ? data.Length : 0;
				done = offset >= totalLength || !ValueUtilities.IsNullOrEmptyString(LastError2);
			}
			while (!done);
			if (ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				OutputBuffer = SBBufferUtils.__Global.CloneArray(ResultBuffer);
				if (!ValueUtilities.IsNullOrEmptyString(OutputFile))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFile);
					try
					{
						SBStreams.__Global.StreamWrite(outputStream, ResultBuffer);
					}
					finally
					{
						obj = outputStream;
						ValueUtilities.DisposeAndNull(ref obj);
						outputStream = (Stream)obj;
					}
				}
				else if (CustomOutputStream != null)
				{
					outputStream = CustomOutputStream;
					SBStreams.__Global.StreamWrite(outputStream, ResultBuffer);
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		/// <summary>
		/// Decrypts the single input source chunk by chunk like Encrypt, using the same algorithm
		/// lookup order. Each chunk's plaintext is appended to ResultBuffer and written to
		/// OutputBuffer and the optional file or stream. RandomIV is not set, so the supplied IV is
		/// passed unchanged.
		/// </summary>
		[MethodInfoAttribute("Decrypt")]
		public void Decrypt(string objectId, string algorithm, byte[] iv, string mode, string padding, int tagLength)
		{
			if (ValueUtilities.IsNullOrEmptyString(objectId))
			{
				ValueUtilities.ThrowWithCode(1048577, "No unique identified specified");
			}
			int offset;
			int chunkLength;
			int sources = 0;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				sources++;
			}
			if (CustomInputStream != null)
			{
				sources++;
			}
			if ((InputBuffer != null ? InputBuffer.Length : 0) > 0)
			{
				sources++;
			}
			if (sources == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (sources > 1)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFile) && !File.Exists(InputFile))
			{
				ValueUtilities.ThrowWithCode(20971522, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFile) && CustomOutputStream != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			int algorithmCode;
			Stream inputStream, outputStream;
			byte[] data;
			TElKMIPCryptographicParameters parameters;
			bool firstChunk, lastChunk;
			object obj;
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				inputStream = StreamUtils.OpenReadStream(InputFile);
				try
				{
					data = SBStreams.__Global.StreamReadAll(inputStream);
				}
				finally
				{
					obj = inputStream;
					ValueUtilities.DisposeAndNull(ref obj);
					inputStream = (Stream)obj;
				}
			}
			else if (CustomInputStream != null)
			{
				inputStream = CustomInputStream;
				data = SBStreams.__Global.StreamReadAll(inputStream);
			}
			else
			{
				data = ValueUtilities.CloneBytes(InputBuffer);
			}
			ResultBuffer = SBUtils.__Global.EmptyArray();
			CorrelationValue = SBUtils.__Global.EmptyArray();
			offset = 0;
			bool done;
			do
			{
				firstChunk = false;
				lastChunk = false;
				chunkLength = data != null ? data.Length : 0;
				if (BlockSize > 0 && offset == 0 && BlockSize < chunkLength)
				{
					firstChunk = true;
				}
				if (BlockSize > 0 && offset != 0 && offset + BlockSize >= chunkLength)
				{
					lastChunk = true;
				}
				PrepareClientRequest();
				parameters = new TElKMIPCryptographicParameters();
				try
				{
					try
					{
						if (!ValueUtilities.IsNullOrEmptyString(algorithm))
						{
							algorithmCode = KmipValueConverter.ParseAlgorithmCode(algorithm);
							if (algorithmCode == -1)
							{
								algorithmCode = KmipValueConverter.ParseWireCode(algorithm);
								if (algorithmCode == -1)
								{
									ValueUtilities.ThrowWithCode(1048577, "Unsupported encryption algorithm");
								}
							}
							parameters.CryptographicAlgorithm = algorithmCode;
						}
						if (!ValueUtilities.IsNullOrEmptyString(mode))
						{
							parameters.BlockCipherMode = KmipValueConverter.ParseBlockCipherMode(mode);
						}
						if (!ValueUtilities.IsNullOrEmptyString(padding))
						{
							parameters.PaddingMethod = KmipValueConverter.ParsePaddingMethod(padding);
						}
						if (tagLength > 0)
						{
							parameters.TagLength = tagLength;
						}
						if (BlockSize > 0)
						{
							long blockSize = BlockSize;
							int dataLength = data != null ? data.Length : 0;
							chunkLength = (int)SBUtils.__Global.Min(blockSize, (long)(dataLength - offset));
							FClient.Decrypt(objectId, parameters, SBBufferUtils.__Global.CloneArray(data, offset, chunkLength), iv, CorrelationValue, firstChunk, lastChunk, null);
						}
						else
						{
							FClient.Decrypt(objectId, parameters, data, iv, CorrelationValue, firstChunk, lastChunk, null);
						}
						offset += chunkLength;
						SendPendingRequest();
					}
					catch (Exception ex)
					{
						LastError2 = ex.Message;
						break;
					}
				}
				finally
				{
					obj = parameters;
					ValueUtilities.DisposeAndNull(ref obj);
					parameters = (TElKMIPCryptographicParameters)obj;
				}
				int totalLength = data != null ? data.Length : 0;
				done = offset >= totalLength || !ValueUtilities.IsNullOrEmptyString(LastError2);
			}
			while (!done);
			if (ValueUtilities.IsNullOrEmptyString(LastError2))
			{
				OutputBuffer = SBBufferUtils.__Global.CloneArray(ResultBuffer);
				if (!ValueUtilities.IsNullOrEmptyString(OutputFile))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFile);
					try
					{
						SBStreams.__Global.StreamWrite(outputStream, ResultBuffer);
					}
					finally
					{
						obj = outputStream;
						ValueUtilities.DisposeAndNull(ref obj);
						outputStream = (Stream)obj;
					}
				}
				else if (CustomOutputStream != null)
				{
					outputStream = CustomOutputStream;
					SBStreams.__Global.StreamWrite(outputStream, ResultBuffer);
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(20971521, LastError2);
			}
		}
		
		public string Url
		{
			get
			{
				return GetServerUrl();
			}
			set
			{
				SetServerUrl(value);
			}
		}
		
		public string UserName
		{
			get
			{
				return GetUserName();
			}
			set
			{
				SetUserName(value);
			}
		}
		
		public string Password
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}
		
		[LabelAttribute("KMIPEncoding")]
		public int KMIPEncoding
		{
			get
			{
				return GetKmipEncoding();
			}
			set
			{
				SetKmipEncoding(value);
			}
		}
		
		public byte[] InputBytes
		{
			get
			{
				return GetInputBuffer();
			}
			set
			{
				SetInputBuffer(value);
			}
		}
		
		public byte[] DataBytes
		{
			get
			{
				return GetDataBuffer();
			}
			set
			{
				SetDataBuffer(value);
			}
		}
		
		public byte[] OutputBytes
		{
			get
			{
				return GetOutputBuffer();
			}
			set
			{
				SetOutputBuffer(value);
			}
		}
		
		public string InputFileName
		{
			get
			{
				return GetInputFileName();
			}
			set
			{
				SetInputFileName(value);
			}
		}
		
		public string DataFileName
		{
			get
			{
				return GetDataFileName();
			}
			set
			{
				SetDataFileName(value);
			}
		}
		
		public string OutputFileName
		{
			get
			{
				return GetOutputFileName();
			}
			set
			{
				SetOutputFileName(value);
			}
		}
		
		public Stream InputStream
		{
			get
			{
				return GetInputStream();
			}
			set
			{
				SetInputStream(value);
			}
		}
		
		public Stream DataStream
		{
			get
			{
				return GetDataStream();
			}
			set
			{
				SetDataStream(value);
			}
		}
		
		public Stream OutputStream
		{
			get
			{
				return GetOutputStream();
			}
			set
			{
				SetOutputStream(value);
			}
		}
		
		public CertificateEntry PinnedCertificate
		{
			get
			{
				return GetPinnedCertificate();
			}
			set
			{
				SetPinnedCertificate(value);
			}
		}
		
		public CryptoKey2 PinnedKey
		{
			get
			{
				return GetPinnedKey();
			}
			set
			{
				SetPinnedKey(value);
			}
		}
		
		public TypedObjectList ObjectCache
		{
			get
			{
				return GetObjectCache();
			}
		}
		
		public int ValidityState
		{
			get
			{
				return GetValidityState();
			}
		}
		
		public int AuthenticationFlags
		{
			get
			{
				return GetAuthenticationFlags();
			}
			set
			{
				SetAuthenticationFlags(value);
			}
		}
		
		public string IvCounterNonce
		{
			get
			{
				return GetIvCounterNonce();
			}
		}
		
		/// <summary>
		/// Every instance returns the shared Instance13 factory as its converter; GetConfig and
		/// SetConfig use it to format and parse values.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return ClientFactory.Instance13;
		}
		
		public static void RegisterFactory(ComponentBase.ValueConverter factory)
		{
			TlsClientSettingsBase.ClientHelper.Instance2.Open2();
		}
		
		public static void UnregisterFactory(ComponentBase.ValueConverter factory)
		{
			TlsClientSettingsBase.ClientHelper.Instance2.Close2();
		}
		
		/// <summary>
		/// Factory that reports KMIPClient2 as its component type and builds instances through the
		/// public constructor.
		/// </summary>
		public class ClientFactory : TlsClientSettingsBase.ClientHelper
		{
			public static readonly ClientFactory Instance13;
			
			protected internal ClientFactory()
			{
			}
			
			/// <summary>
			/// The single shared instance is created once, when the type is first used.
			/// </summary>
			static ClientFactory()
			{
				Instance13 = new ClientFactory();
			}
			
			public override Type GetComponentType()
			{
				return typeof(KMIPClient2);
			}
			
			public override object CreateComponent(object owner, object parameters)
			{
				return new KMIPClient2(owner, parameters);
			}
			
			public override void Open2()
			{
				KMIPClient2.RegisterFactory(this);
			}
			
			public override void Close2()
			{
				KMIPClient2.UnregisterFactory(this);
			}
		}
	}
}
