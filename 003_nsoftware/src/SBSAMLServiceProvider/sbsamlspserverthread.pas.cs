/*
 * Runs one connection of a simple SAML service-provider server. CreateTransport builds a
 * TElSAMLServiceProvider and stores it in FServer. Setup then copies the owning
 * TElSimpleSAMLSPServer's settings onto that provider and subscribes this thread's handlers to its
 * events, so Setup depends on CreateTransport having run first. The SP-specific handlers declared
 * here each pass their event on to the matching owner handler, with this thread as the sender. The
 * resource-request handler also records whether the owner asked for a custom response, which
 * CustomResponse exposes.
 */
using System;

using SBUtils;
using SBSSLServer;
using SBSSLCommon;
using SBBaseClasses;
using SBCustomCertStorage;
using SBXMLCore;
using SBXMLDefs;
using SBThreading;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBConstants;
using SBX509Ext;
using SBHTTPSCommon;
using SBXMLSAMLProtocol;
using SBXMLSAMLMetadata;
using SBX509;
using SBPublicKeyCrypto;
using SBXMLSAMLBind;
using SBHTTPSClient;
using SBHTTPSServer;

namespace SBSAMLServiceProvider
{
	/// <summary>
	/// Session thread that adapts a TElSAMLServiceProvider transport to the owner's configuration
	/// and events.
	/// </summary>
	public class TElSimpleSAMLSPServerSessionThread : TElSimpleSAMLServerSessionThread
	{
		/// <summary>
		/// Created by CreateTransport and null before that; Setup, GetSSLServer and ServiceProvider
		/// all read it.
		/// </summary>
		internal TElSAMLServiceProvider FServer;
		/// <summary>
		/// Recomputed on every resource request from the Action value the owner's handler leaves
		/// behind.
		/// </summary>
		internal bool FCustomResponse;

		/// <summary>
		/// Uses an 'as' cast, so this returns null when Owner is not a TElSimpleSAMLSPServer, and
		/// Setup would then fail on the first dereference.
		/// </summary>
		internal TElSimpleSAMLSPServer GetOwner()
		{
			return Owner as TElSimpleSAMLSPServer;
		}

		/// <summary>
		/// Copies configuration and wires events; FServer must already exist, which CreateTransport
		/// ensures.
		/// </summary>
		protected internal override void Setup()
		{
			FServer.OwnLists = false;
			FServer.Control.SSLMode = GetOwner().UseTLS;
			FServer.Control.CertStorage = GetOwner().CertStorage;
			// These handlers are inherited, not declared in this class; the SP-specific events are
			// wired at the end of Setup.
			FServer.OnSend += DoSrvSend;
			FServer.OnReceive += DoSrvReceive;
			FServer.OnOpenConnection += DoSrvOpen;
			FServer.OnCloseConnection += DoSrvClose;
			FServer.OnSSLError += DoSSLError;
			FServer.OnSessionCreate += DoSrvSessionCreate;
			FServer.OnSessionDestroy += DoSrvSessionDestroy;
			FServer.OnLogout += DoSrvLogout;
			FServer.OnBeforeHTTPSServerUse += DoSrvBeforeHTTPSServerUse;
			FServer.OnBeforeHTTPSClientUse += DoSrvBeforeHTTPSClientUse;
			FServer.OnRequestPrepared += DoSrvRequestPrepared;
			FServer.OnRequestReceived += DoSrvRequestReceived;
			FServer.OnResponseReceived += DoSrvResponseReceived;
			FServer.OnResponsePrepared += DoSrvResponsePrepared;
			FServer.OnMetadataPrepared += DoSrvMetadataPrepared;
			FServer.OnBindingXMLPrepared += DoSrvBindingXMLPrepared;
			FServer.OnBindingXMLReceived += DoSrvBindingXMLReceived;
			FServer.OnBeforeBindingUse += DoSrvBeforeBindingUse;
			FServer.OnResponseStatusCode += DoSrvResponseStatusCode;
			FServer.OnResponderError += DoSrvResponderError;
			FServer.OnSAMLMessageReceived += DoSrvSAMLMessageReceived;
			FServer.OnSAMLMessagePrepared += DoSrvSAMLMessagePrepared;
			FServer.OnSessionInfoNeeded += DoSrvSessionInfoNeeded;
			FServer.OnSaveSessionState += DoSrvSaveSessionState;
			FServer.OnRetrieveSessionState += DoSrvRetrieveSessionState;
			FServer.OnAuthnRequestPrepared += DoSrvAuthnRequestPrepared;
			FServer.OnLogoutRequestPrepared += DoSrvLogoutRequestPrepared;
			FServer.OnAssertionReceived += DoSrvAssertionReceived;
			FServer.OnSignatureHandlerPrepared += DoSrvSignatureHandlerPrepared;
			FServer.OnRedirectSignatureFound += DoSrvRedirectSignatureFound;
			FServer.OnRedirectSignatureValidated += DoSrvRedirectSignatureValidated;
			FServer.OnLogoutResponseReceived += DoSrvLogoutResponseReceived;
			FServer.OnLogoutCompleted += DoSrvLogoutCompleted;
			FServer.OnError += DoSrvError;
			FServer.URL = GetOwner().URL;
			FServer.ServerName = GetOwner().ServerName;
			FServer.MetadataURL = GetOwner().MetadataURL;
			FServer.SignMetadata = GetOwner().SignMetadata;
			FServer.SessionCookieName = GetOwner().SessionCookieName;
			FServer.SAMLSessionCookieName = GetOwner().SAMLSessionCookieName;
			FServer.SessionTTL = GetOwner().SessionTTL;
			FServer.SigningCertificate = GetOwner().SigningCertificate;
			FServer.CertStorage = GetOwner().SigningCertStorage;
			FServer.EncryptionCertificate = GetOwner().EncryptionCertificate;
			FServer.MetaSigningCertificate = GetOwner().MetaSigningCertificate;
			FServer.AccessLevel = GetOwner().AccessLevel;
			FServer.MaxIssueInstantTimeDiff = GetOwner().MaxIssueInstantTimeDiff;
			FServer.SessionManager = GetOwner().SessionManager;
			FServer.SingleLogoutService = GetOwner().SingleLogoutService;
			FServer.UseZeroIndexForDefaultServices = GetOwner().UseZeroIndexForDefaultServices;
			FServer.SignatureValidationPolicy = GetOwner().SignatureValidationPolicy;
			// A direct cast, unlike GetOwner, so a wrong owner type raises InvalidCastException
			// here rather than yielding null.
			TElSimpleSAMLSPServer HelperOwner = (TElSimpleSAMLSPServer)(Owner);
			// Source IDs are copied only when non-null and non-empty; otherwise FServer keeps
			// whatever value it already holds.
			if ((HelperOwner.SourceID != null) && (((byte[])HelperOwner.SourceID).Length > 0))
			{
				FServer.SourceID = HelperOwner.SourceID;
			}
			if ((HelperOwner.IDPSourceID != null) && (((byte[])HelperOwner.IDPSourceID).Length > 0))
			{
				FServer.IDPSourceID = HelperOwner.IDPSourceID;
			}
			
			// Each IDP endpoint list is copied item by item with the provider's Add methods; a
			// count of zero skips the loop, because the upper bound is then -1.
			for (int i = 0, j_ = HelperOwner.IDPSingleSignOnServiceCount - 1; i <= j_; i++)
			{
				FServer.AddIDPSingleSignOnService(HelperOwner[i]);
			}
			for (int i = 0, j_ = HelperOwner.IDPSingleLogoutServiceCount - 1; i <= j_; i++)
			{
				FServer.AddIDPSingleLogoutService(HelperOwner.get_IDPSingleLogoutServices(i));
			}
			for (int i = 0, j_ = HelperOwner.IDPArtifactResolutionServiceCount - 1; i <= j_; i++)
			{
				FServer.AddIDPArtifactResolutionService(HelperOwner.get_IDPArtifactResolutionServices(i));
			}			
			for (int i = 0, j_ = HelperOwner.IDPAttributeQueryServiceCount - 1; i <= j_; i++)
			{
				FServer.AddIDPAttributeQueryService(HelperOwner.get_IDPAttributeQueryServices(i));
			}	
			// Assign copies the owner's list contents into the provider's own list objects instead
			// of replacing the references.
			FServer.ProtectedResources.Assign(HelperOwner.ProtectedResources);
			FServer.IDPNameIDFormats.Assign(HelperOwner.IDPNameIDFormats);
			FServer.Metadata = HelperOwner.Metadata;
			
			// Runs only when SP metadata is supplied. Every property assigned after this call
			// takes the owner's value, which replaces anything the metadata set for the same
			// property.
			if (HelperOwner.SPMetadata != null)
			{
				FServer.ConfigureFromSPMetadata(HelperOwner.SPMetadata);
			}
			FServer.CacheMetadata = HelperOwner.CacheMetadata;						
			FServer.AutoIDPSourceID = HelperOwner.AutoIDPSourceID;			
			FServer.AssertionsOneTimeUseCache = HelperOwner.AssertionsOneTimeUseCache;			
			FServer.PreferredIDPToSPBinding = HelperOwner.PreferredIDPToSPBinding;			
			FServer.SingleLogoutServiceBindings = HelperOwner.SingleLogoutServiceBindings;			
			FServer.AssertionConsumerServiceBindings = HelperOwner.AssertionConsumerServiceBindings;			
			FServer.AssertionConsumerService = HelperOwner.AssertionConsumerService;			
			FServer.ArtifactResolutionService = HelperOwner.ArtifactResolutionService;
			FServer.LogoutPage = HelperOwner.LogoutPage;			
			FServer.Issuer = HelperOwner.Issuer;			
			FServer.SendBufferSize = HelperOwner.SendBufferSize;			
			FServer.IDPEntityID = HelperOwner.IDPEntityID;
			FServer.IDPSigningCertificate = HelperOwner.IDPSigningCertificate;
			FServer.IDPEncryptionCertificate = HelperOwner.IDPEncryptionCertificate;
			FServer.IDPMetaSigningCertificate = HelperOwner.IDPMetaSigningCertificate;			
			FServer.IDPAllowCreateIdentifier = HelperOwner.IDPAllowCreateIdentifier;			
			FServer.IDPNameIDFormatIndex = HelperOwner.IDPNameIDFormatIndex;			
			FServer.IDPPreferredNameIDFormat = HelperOwner.IDPPreferredNameIDFormat;			
			FServer.SignAuthnRequests = HelperOwner.SignAuthnRequests;			
			FServer.SignLogoutRequests = HelperOwner.SignLogoutRequests;			
			FServer.SignArtifactResolveRequests = HelperOwner.SignArtifactResolveRequests;			
			FServer.WantAssertionsSigned = HelperOwner.WantAssertionsSigned;			
			FServer.RedirectOnLogoutPage = HelperOwner.RedirectOnLogoutPage;			
			FServer.ArtifactStorage = HelperOwner.ArtifactStorage;			
			FServer.RedirectToSuppliedResource = HelperOwner.RedirectToSuppliedResource;
			// SP-specific events are wired to the forwarding handlers below.
			FServer.OnChangeSessionStage += DoSrvChangeSPSessionStage;
			FServer.OnResourceRequested += DoSrvResourceRequested;
			FServer.OnResourceOpen += DoSrvResourceOpen;
			FServer.OnResourceRead += DoSrvResourceRead;
			FServer.OnResourceWrite += DoSrvResourceWrite;
			FServer.OnResourceClose += DoSrvResourceClose;
			FServer.OnChooseMetadataIDPDescriptor += DoSrvChooseMetadataIDPDescriptor;
			FServer.OnChooseNameIDPolicy += DoSrvChooseNameIDPolicy;
		}

		/// <summary>
		/// The new provider serves both as the returned transport and as FServer, so later members
		/// reach it through FServer.
		/// </summary>
		protected internal override TElTransportControlBase CreateTransport()
		{
			FServer = new TElSAMLServiceProvider();
			return FServer;
		}

		/// <summary>
		/// Returns null before the transport exists, so callers must allow for a missing SSL
		/// server.
		/// </summary>
		protected internal override TElSSLServer GetSSLServer()
		{
			return FServer != null ? FServer.FHTTPSServer.SSLServer : null;
		}

		/// <summary>
		/// Prefers the owner's explicit IDPSigningKey. When that is null, it falls back to the key
		/// material of IDPSigningCertificate, and returns null if neither is set.
		/// </summary>
		protected internal override TElPublicKeyMaterial GetBindingVerificationKey()
		{
			TElPublicKeyMaterial Result = (Owner as TElSimpleSAMLSPServer).IDPSigningKey;
			if ((Result == null) && ((Owner as TElSimpleSAMLSPServer).IDPSigningCertificate != null))
			{
				Result = (Owner as TElSimpleSAMLSPServer).IDPSigningCertificate.KeyMaterial;
			}
			return Result;
		}

		/// <summary>
		/// Forwarding handlers share one pattern: if the owner has no handler, nothing happens;
		/// otherwise the owner's handler receives this thread as sender instead of the provider.
		/// </summary>
		protected internal void DoSrvChangeSPSessionStage(object Sender, TElSAMLSPSession Session, TSBSAMLSPStage Stage)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnChangeSessionStage != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnChangeSessionStage(this, Session, Stage);
			}
		}

		/// <summary>
		/// The owner's handler receives the NameID policy element and may adjust it for the
		/// session.
		/// </summary>
		protected internal void DoSrvChooseNameIDPolicy(object Sender, TElSAMLSPSession Session, TElSAMLNameIDPolicyElement NameIDPolicy)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnChooseNameIDPolicy != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnChooseNameIDPolicy(this, Session, NameIDPolicy);
			}
		}

		/// <summary>
		/// Flags, with Action passed by ref, so the owner's handler can change how the provider
		/// treats the URL.
		/// </summary>
		protected internal void DoSrvResourceRequested(object Sender, string URL, TSBHTTPMethod HttpMethod, ref bool ResourceProtected, ref bool ResourceSpecial, ref bool AllowWriting, ref int Action)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnResourceRequested != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnResourceRequested(this, URL, HttpMethod, ref ResourceProtected, ref ResourceSpecial, ref AllowWriting, ref Action);
			}
			// Runs even when the owner has no handler, so Action keeps its incoming value. For
			// example, a handler that sets Action to 2 makes CustomResponse true, and any other
			// final value makes it false.
			FCustomResponse = Action == 2;
		}

		/// <summary>
		/// Handle is passed by ref, so the owner can supply its own object that later read, write
		/// and close events receive back.
		/// </summary>
		protected internal void DoSrvResourceOpen(object Sender, string URL, TSBHTTPMethod HttpMethod, ref object Handle)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnResourceOpen != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnResourceOpen(this, URL, HttpMethod, ref Handle);
			}
		}

		/// <summary>
		/// Buf and Size are passed by ref; with no owner handler, both stay as the provider passed
		/// them.
		/// </summary>
		protected internal void DoSrvResourceRead(object Sender, object Handle, ref byte[] Buf, ref int Size)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnResourceRead != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnResourceRead(this, Handle, ref Buf, ref Size);
			}
		}

		/// <summary>
		/// Buf goes to the owner unchanged, together with the handle from the open event.
		/// </summary>
		protected internal void DoSrvResourceWrite(object Sender, object Handle, byte[] Buf)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnResourceWrite != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnResourceWrite(this, Handle, Buf);
			}
		}

		/// <summary>
		/// Ends the handle sequence that the open event began; with no owner handler the handle is
		/// not touched.
		/// </summary>
		protected internal void DoSrvResourceClose(object Sender, object Handle)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnResourceClose != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnResourceClose(this, Handle);
			}
		}

		/// <summary>
		/// Stop is passed by ref so the owner's handler can end the walk over metadata descriptors.
		/// </summary>
		protected internal void DoSrvChooseMetadataIDPDescriptor(object Sender, TElSAMLEntityDescriptorElement Descriptor, ref bool Stop)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnChooseMetadataIDPDescriptor != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnChooseMetadataIDPDescriptor(this, Descriptor, ref Stop);
			}
		}

		/// <summary>
		/// The Encrypted and Signed flags and the relay state go to the owner, who may change
		/// Action.
		/// </summary>
		protected internal void DoSrvAssertionReceived(object Sender, bool Encrypted, bool Signed, TElSAMLAssertionElement Assertion, string RelayState, ref int Action)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnAssertionReceived != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnAssertionReceived(this, Encrypted, Signed, Assertion, RelayState, ref Action);
			}
		}

		/// <summary>
		/// RelayState is passed by ref so the owner can set the value that goes out with the
		/// authentication request.
		/// </summary>
		protected internal void DoSrvAuthnRequestPrepared(object Sender, TElSAMLAuthnRequestElement Request, TElSAMLEndpoint Endpoint, ref string RelayState)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnAuthnRequestPrepared != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnAuthnRequestPrepared(this, Request, Endpoint, ref RelayState);
			}
		}

		/// <summary>
		/// As with authentication requests, the owner may replace the RelayState sent with the
		/// logout request.
		/// </summary>
		protected internal void DoSrvLogoutRequestPrepared(object Sender, TElSAMLLogoutRequestElement Request, TElSAMLEndpoint Endpoint, ref string RelayState)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnLogoutRequestPrepared != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnLogoutRequestPrepared(this, Request, Endpoint, ref RelayState);
			}
		}

		/// <summary>
		/// Tells the owner which NameID has been logged out, along with the relay state.
		/// </summary>
		protected internal void DoSrvLogoutCompleted(object Sender, string NameID, string RelayState)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnLogoutCompleted != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnLogoutCompleted(this, NameID, RelayState);
			}
		}

		/// <summary>
		/// The owner may change Action after seeing the logout response.
		/// </summary>
		protected internal void DoSrvLogoutResponseReceived(object Sender, TElSAMLLogoutResponseElement Response, string RelayState, ref int Action)
		{
			if ((Owner as TElSimpleSAMLSPServer).FOnLogoutResponseReceived != null)
			{
				(Owner as TElSimpleSAMLSPServer).FOnLogoutResponseReceived(this, Response, RelayState, ref Action);
			}
		}

		/// <summary>
		/// Starts with no custom response until a resource request sets the flag.
		/// </summary>
		public TElSimpleSAMLSPServerSessionThread()
		{
			FCustomResponse = false;
		}

		/// <summary>
		/// Reflects only the most recent resource request on this thread.
		/// </summary>
		public bool CustomResponse
		{
			get
			{
				return FCustomResponse;
			}
		}

		/// <summary>
		/// Exposes the provider created by CreateTransport; it is null before that call.
		/// </summary>
		public TElSAMLServiceProvider ServiceProvider
		{
			get
			{
				return FServer;
			}
		}


		/// <summary>
		/// Type descriptor used to create threads of this class through the shared MetaClass
		/// mechanism.
		/// </summary>
		public new class MetaClass : TElSimpleSAMLServerSessionThread.MetaClass
		{
			/// <summary>
			/// A single shared descriptor, which GetMetaClass returns.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();
			
			protected internal MetaClass() : base()
			{}
			
			public override Type ActualType()
			{
				return typeof(TElSimpleSAMLSPServerSessionThread);
			}
			
			/// <summary>
			/// Builds a fresh thread with FServer still null, so CreateTransport and Setup must run
			/// before it is used.
			/// </summary>
			public new object CreateInstance()
			{
				return new TElSimpleSAMLSPServerSessionThread();
			}
		}

		/// <summary>
		/// Lets callers holding a base-typed thread reach this class's descriptor.
		/// </summary>
		public override TElThread.MetaClass GetMetaClass()
		{
			return TElSimpleSAMLSPServerSessionThread.MetaClass.Instance;
		}
	} // class TElSimpleSAMLSPServerSessionThread
} // namespace SBSAMLServiceProvider
