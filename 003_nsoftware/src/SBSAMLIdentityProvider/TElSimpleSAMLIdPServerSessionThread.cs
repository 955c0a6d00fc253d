/*
 * Runs one SAML identity-provider session for a TElSimpleSAMLIdPServer owner. CreateTransport
 * builds the TElSAMLIdentityProvider that does the protocol work and stores it in FServer. Setup
 * then copies the owner's settings, service providers and IdP SSO links onto it and subscribes
 * handlers to its events. Most handlers defined here check whether the owner has set the matching
 * delegate and forward the event to it, passing this thread as sender so that ref results flow
 * back to FServer. Setup dereferences FServer without a check, so CreateTransport must run first.
 */
using System;
using System.Resources;

using SBUtils;
using SBSSLServer;
using SBConstants;
using SBTimer;
using SBWebSocketServer;
using SBWebSocketCommon;
using SBStrUtils;
using SBX509;
using SBX509Ext;
using SBPublicKeyCrypto;
using SBHTTPSServer;
using SBSharedResource;
using SBXMLSAMLCommon;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;

namespace SBSAMLIdentityProvider
{
#pragma warning disable 108

	/// <summary>
	/// Owner-facing session thread: exposes the per-session identity provider and whether the last
	/// resource request asked for a custom response.
	/// </summary>
	public class TElSimpleSAMLIdPServerSessionThread : SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread
	{

		/// <summary>
		/// Null until CreateTransport runs; GetSSLServer checks this, while Setup and
		/// IdentityProvider do not.
		/// </summary>
		internal TElSAMLIdentityProvider FServer = null;
		/// <summary>
		/// Rewritten on every OnResourceRequested event, so it reflects only the most recent
		/// resource request.
		/// </summary>
		internal bool FCustomResponse = false;

		/// <summary>
		/// Uses an "as" cast, so it yields null when FOwner is another type. Every caller
		/// dereferences the result directly, so an owner of any other type fails with a
		/// NullReferenceException.
		/// </summary>
		internal TElSimpleSAMLIdPServer GetOwner()
		{
			return FOwner as TElSimpleSAMLIdPServer;
		}

		/// <summary>
		/// Assigns and returns in one expression, so the base class and FServer hold the same
		/// transport object.
		/// </summary>
		protected internal override SBBaseClasses.TElTransportControlBase CreateTransport()
		{
			return FServer = new TElSAMLIdentityProvider();
		}

		protected internal override SBSSLServer.TElSSLServer GetSSLServer()
		{
			// Gives the base class no SSL server before the transport exists, rather than
			// throwing.
			if (FServer != null)
				return FServer.FHTTPSServer.SSLServer;
			else
				return null;
		}

		protected internal override void Setup()
		{
			FServer.OwnLists = false;
			// Transport-level TLS mode and certificate storage come from the owner; the SAML
			// signing storage is set separately below.
			FServer.Control.SSLMode = GetOwner().UseTLS;
			FServer.Control.CertStorage = GetOwner().CertStorage;
			// Wires each FServer event to a handler; those defined in this class forward to the
			// owner's delegate of the same purpose.
			FServer.OnSend += new TSBSendEvent(DoSrvSend);
			FServer.OnReceive += new TSBReceiveEvent(DoSrvReceive);
			FServer.OnOpenConnection += new TSBOpenConnectionEvent(DoSrvOpen);
			FServer.OnCloseConnection += new TSBCloseConnectionEvent(DoSrvClose);
			FServer.OnSSLError += new TSBErrorEvent(DoSSLError);
			FServer.OnSessionCreate += new TSBSAMLSessionEvent(DoSrvSessionCreate);
			FServer.OnSessionDestroy += new TSBSAMLSessionEvent(DoSrvSessionDestroy);
			FServer.OnLogout += new TSBSAMLLogoutEvent(DoSrvLogout);
			FServer.OnBeforeHTTPSServerUse += new TSBSAMLBeforeHTTPSServerUseEvent(DoSrvBeforeHTTPSServerUse);
			FServer.OnBeforeHTTPSClientUse += new TSBSAMLBeforeHTTPSClientUseEvent(DoSrvBeforeHTTPSClientUse);
			FServer.OnRequestPrepared += new TSBSAMLRequestPreparedEvent(DoSrvRequestPrepared);
			FServer.OnRequestReceived += new TSBSAMLRequestReceivedEvent(DoSrvRequestReceived);
			FServer.OnResponseReceived += new TSBSAMLResponseReceivedEvent(DoSrvResponseReceived);
			FServer.OnResponsePrepared += new TSBSAMLResponsePreparedEvent(DoSrvResponsePrepared);
			FServer.OnMetadataPrepared += new TSBSAMLMetadataPreparedEvent(DoSrvMetadataPrepared);
			FServer.OnBindingXMLPrepared += new TSBSAMLBindingXMLPreparedEvent(DoSrvBindingXMLPrepared);
			FServer.OnBindingXMLReceived += new TSBSAMLBindingXMLReceivedEvent(DoSrvBindingXMLReceived);
			FServer.OnBeforeBindingUse += new TSBSAMLBeforeBindingUseEvent(DoSrvBeforeBindingUse);
			FServer.OnResponseStatusCode += new TSBSAMLResponseStatusCodeEvent(DoSrvResponseStatusCode);
			FServer.OnVerifyCredentials += new TSBSAMLVerifyCredentialsEvent(DoSrvVerifyCredentials);
			FServer.OnSAMLMessageReceived += new TSBSAMLMessageReceivedEvent(DoSrvSAMLMessageReceived);
			FServer.OnSAMLMessagePrepared += new TSBSAMLMessagePreparedEvent(DoSrvSAMLMessagePrepared);
			FServer.OnSessionInfoNeeded += new TSBSAMLSessionInfoNeededEvent(DoSrvSessionInfoNeeded);
			FServer.OnSaveSessionState += new TSBSAMLSaveSessionStateEvent(DoSrvSaveSessionState);
			FServer.OnRetrieveSessionState += new TSBSAMLRetrieveSessionStateEvent(DoSrvRetrieveSessionState);
			FServer.OnLoginFormPrepared += new TSBSAMLIdPLoginFormPreparedEvent(DoSrvLoginFormPrepared);
			FServer.OnAuthnRequestReceived += new TSBSAMLIdPAuthnRequestReceivedEvent(DoSrvAuthnRequestReceived);
			FServer.OnLoginFormReceived += new TSBSAMLIdPLoginFormReceivedEvent(DoSrvLoginFormReceived);
			FServer.OnAssertionPrepared += new TSBSAMLIdPAssertionPreparedEvent(DoSrvAssertionPrepared);
			FServer.OnChangeSessionStage += new TSBSAMLChangeIDPSessionStageEvent(DoSrvChangeSessionStage);
			FServer.OnLogoutRequestReceived += new TSBSAMLIdPLogoutRequestReceivedEvent(DoSrvLogoutRequestReceived);
			FServer.OnLogoutResponsePrepared += new TSBSAMLIdPLogoutResponsePreparedEvent(DoSrvLogoutResponsePrepared);
			FServer.OnSignatureHandlerPrepared += new TSBSAMLSignatureHandlerPreparedEvent(DoSrvSignatureHandlerPrepared);
			FServer.OnRedirectSignatureFound += new TSBSAMLRedirectSignatureFoundEvent(DoSrvRedirectSignatureFound);
			FServer.OnRedirectSignatureValidated += new TSBSAMLRedirectSignatureValidatedEvent(DoSrvRedirectSignatureValidated);
			FServer.OnServiceProviderInfoUpdate += new TSBSAMLIdPServiceProviderInfoUpdateEvent(DoSrvServiceProviderInfoUpdate);
			FServer.OnError += new TSBSAMLErrorEvent(DoSrvError);
			FServer.OnResourceRequested += new TSBSAMLResourceRequestedEvent(DoSrvResourceRequested);
			FServer.OnResourceOpen += new TSBSAMLResourceOpenEvent(DoSrvResourceOpen);
			FServer.OnResourceRead += new TSBSAMLResourceReadEvent(DoSrvResourceRead);
			FServer.OnResourceWrite += new TSBSAMLResourceWriteEvent(DoSrvResourceWrite);
			FServer.OnResourceClose += new TSBSAMLResourceCloseEvent(DoSrvResourceClose);
			// From here on the session's SAML configuration is taken from the owner, property by
			// property, each time Setup runs.
			FServer.URL = GetOwner().URL;
			FServer.ServerName = GetOwner().ServerName;
			FServer.MetadataURL = GetOwner().MetadataURL;
			FServer.SignMetadata = GetOwner().SignMetadata;
			FServer.SessionCookieName = GetOwner().SessionCookieName;
			FServer.SessionTTL = GetOwner().SessionTTL;
			FServer.SigningCertificate = GetOwner().SigningCertificate;
			FServer.CertStorage = GetOwner().SigningCertStorage;
			FServer.EncryptionCertificate = GetOwner().EncryptionCertificate;
			FServer.MetaSigningCertificate = GetOwner().MetaSigningCertificate;
			FServer.SessionManager = GetOwner().SessionManager;
			FServer.SingleLogoutServiceBindings = GetOwner().SingleLogoutServiceBindings;
			FServer.SingleLogoutService = GetOwner().SingleLogoutService;
			FServer.AccessLevel = GetOwner().AccessLevel;
			FServer.MaxIssueInstantTimeDiff = GetOwner().MaxIssueInstantTimeDiff;
			// Caches the owner so the remaining reads skip the repeated cast.
			TElSimpleSAMLIdPServer Owner = GetOwner();
			FServer.ArtifactResolutionService = Owner.ArtifactResolutionService;
			FServer.ArtifactStorage = Owner.ArtifactStorage;
			// This list is filled through Assign on FServer's own list instead of being replaced
			// by property assignment.
			FServer.SupportedAuthnContextClasses.Assign(Owner.SupportedAuthnContextClasses);
			FServer.SingleSignOnService = Owner.SingleSignOnService;
			FServer.ArtifactResolutionService = Owner.ArtifactResolutionService;
			FServer.AttributeQueryService = Owner.AttributeQueryService;
			FServer.AuthSource = Owner.AuthSource;
			FServer.WantAuthnRequestsSigned = Owner.WantAuthnRequestsSigned;
			FServer.ConfirmationCertificate = Owner.ConfirmationCertificate;
			FServer.SingleSignOnServiceBindings = Owner.SingleSignOnServiceBindings;
			FServer.AuthFormTemplate = Owner.AuthFormTemplate;
			FServer.LoginAttemptsLimit = Owner.LoginAttemptsLimit;
			FServer.AssertionsTTL = Owner.AssertionsTTL;
			FServer.AssertionsOneTimeUse = Owner.AssertionsOneTimeUse;
			FServer.SignResponse = Owner.SignResponse;
			FServer.SignAssertions = Owner.SignAssertions;
			FServer.PreferredSingleSignOnResponseBinding = Owner.PreferredSingleSignOnResponseBinding;
			FServer.PreferredSingleLogoutResponseBinding = Owner.PreferredSingleLogoutResponseBinding;
			FServer.EncryptAssertions = Owner.EncryptAssertions;
			FServer.DefaultPassiveAuthnContextClassRef = Owner.DefaultPassiveAuthnContextClassRef;
			FServer.SubjectConfirmationMethod = Owner.SubjectConfirmationMethod;
			FServer.DefaultNameIDPolicyFormat = Owner.DefaultNameIDPolicyFormat;
			FServer.NotBeforeTimeout = Owner.NotBeforeTimeout;
			FServer.AllowIDPSSO = Owner.AllowIDPSSO;
			FServer.IDPSSOPage = Owner.IDPSSOPage;
			FServer.CompatibilityOptions = Owner.CompatibilityOptions;
			FServer.SignatureValidationPolicy = Owner.SignatureValidationPolicy;
			FServer.ClusterEventsProcessing = GetOwner().ClusterEventsProcessing;
			FServer.ClusterEventsManager = GetOwner().ClusterEventsManager;
			// Internal errors bypass this thread and go straight to the owner's FireErrorInternal,
			// so the sender the owner sees is whatever FServer passes.
			FServer.OnErrorInternal += new SBUtils.TSBErrorInternalEvent(GetOwner().FireErrorInternal);
			FServer.OnCertificateValidate += new TSBCertificateValidateEvent(DoSrvCertificateValidate);
			FServer.OnChooseAuthnContext += new TSBSAMLChooseAuthnContextEvent(DoSrvChooseAuthnContext);
			FServer.OnChooseNameIDPolicyFormat += new TSBSAMLChooseNameIDPolicyFormatEvent(DoSrvChooseNameIDPolicyFormat);
			FServer.OnAuthnContextAttemptFailed += new TSBSAMLAuthnContextAttemptFailedEvent(DoSrvAuthnContextAttemptFailed);
			FServer.OnAuthnContextAttemptSucceeded += new TSBSAMLAuthnContextAttemptSucceededEvent(DoSrvAuthnContextAttemptSucceeded);
			FServer.OnPageContent += new TSBSAMLPageContentEvent(DoSrvPageContent);
			FServer.OnLogoutCompleted += new TSBSAMLIdPLogoutCompletedEvent(DoSrvLogoutCompleted);
			// Adds every owner service provider by index, 0 through Count - 1. With a count of 3
			// it adds indexes 0, 1 and 2. With a count of 0, LastIndex is -1 and the loop body
			// never runs.
			int i = 0;
			int LastIndex = Owner.ServiceProviderCount - 1;
			while (!(i > LastIndex))
			{
				FServer.AddServiceProvider(Owner[i]);
				i++;
			}

			// Same index walk for the IdP-initiated SSO links, reusing i and LastIndex after
			// resetting both.
			LastIndex = Owner.IdPSSOLinkCount - 1;
			i = 0;
			while (!(i > LastIndex))
			{
				FServer.AddIdPSSOLink(Owner.get_IdPSSOLinks(i));
				i++;
			}
		}

		/// <summary>
		/// Picks a key for verifying binding signatures only when the owner has exactly one service
		/// provider. Its SigningKey wins; if that is null, the key material of its
		/// SigningCertificate is used. With 0 or 2 providers, or one provider that has neither key
		/// nor certificate, the result is null.
		/// </summary>
		protected internal override TElPublicKeyMaterial GetBindingVerificationKey()
		{
			TElPublicKeyMaterial Result = null;
			// Uses a direct cast, which throws InvalidCastException for a foreign owner, unlike
			// the null that GetOwner returns.
			if (((TElSimpleSAMLIdPServer)(Owner)).ServiceProviderCount == 1)
			{
				Result = ((TElSimpleSAMLIdPServer)(Owner))[0].SigningKey;
				if ((Result == null))
				{
					if (((TElSimpleSAMLIdPServer)(Owner))[0].SigningCertificate != null)
						Result = ((TElSimpleSAMLIdPServer)(Owner))[0].SigningCertificate.KeyMaterial;
				}
			}

			return Result;
		}

		/// <summary>
		/// Validity and Reason are passed by ref, so the owner's handler can overrule the verdict
		/// FServer proposed. With no handler set, FServer keeps its own values.
		/// </summary>
		protected internal void DoSrvCertificateValidate(System.Object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref System.Int32 Reason)
		{
			if (GetOwner().FOnCertificateValidate != null)
				GetOwner().FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
		}

		/// <summary>
		/// Serves the owner's IDPSSOPageContent as a two-call protocol. When called with Size &lt;=
		/// 0, it only reports the UTF-8 byte length in Size. When called with a positive Size, it
		/// copies that many bytes into Content. For example, 120 bytes of page text turn Size 0
		/// into 120, and a later call with Size 120 fills Content.
		/// </summary>
		protected internal void DoSrvPageContent(System.Object Sender, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref System.Byte[] Content, ref System.Int32 Size)
		{
			int PageLength;
			byte[] PageBytes = SBStrUtils.__Global.StrToUTF8(GetOwner().IDPSSOPageContent);

			if (PageBytes != null)
				PageLength = PageBytes.Length; 
			else
				PageLength = 0;
			// An empty or null page string gives length 0, so neither Size nor Content is touched
			// and only the owner's handler can supply the page.
			int l = PageLength;
			if (l > 0)
			{
				if (Size <= 0)
					Size = l;
				else if (Size > 0)
					SBBufferUtils.__Global.SBMove(PageBytes, 0, Content, 0, Size);
			}

			// The UTF-8 buffer is released before the owner's handler runs, so the handler works
			// only with Content and Size.
			SBUtils.__Global.ReleaseArray(ref PageBytes);
			// Runs after the built-in fill, so the owner's handler sees the size or bytes set
			// above and can replace them.
			if (GetOwner().FOnPageContentEvent != null)
				GetOwner().FOnPageContentEvent(this, Request, Response, ref Content, ref Size);
		}

		/// <summary>
		/// AuthnContextClassRef is by ref, so the owner's handler picks the class from AuthList.
		/// Without a handler, whatever FServer put in it stays.
		/// </summary>
		protected internal void DoSrvChooseAuthnContext(System.Object Sender, TElSAMLAuthnRequestElement Request, SBStringList.TElStringList AuthList, ref System.String AuthnContextClassRef)
		{
			if (GetOwner().FOnChooseAuthnContext != null)
			{
				GetOwner().FOnChooseAuthnContext(this, Request, AuthList, ref AuthnContextClassRef);
			}
		}

		/// <summary>
		/// The owner's handler can overwrite NameIDPolicy; without one, FServer's proposed format
		/// is kept.
		/// </summary>
		protected internal void DoSrvChooseNameIDPolicyFormat(System.Object Sender, SBSAMLIdentityProvider.TElSAMLIDPSession Session, ref System.String NameIDPolicy)
		{
			if (GetOwner().FOnChooseNameIDPolicyFormat != null)
				GetOwner().FOnChooseNameIDPolicyFormat(this, Session, ref NameIDPolicy);
		}

		/// <summary>
		/// Form and Redirect are by ref, so the owner's handler can rewrite the login page or
		/// change whether a redirect is used.
		/// </summary>
		protected internal void DoSrvLoginFormPrepared(System.Object Sender, ref System.String Form, ref System.Boolean Redirect)
		{
			if (GetOwner().FOnLoginFormPrepared != null)
				GetOwner().FOnLoginFormPrepared(this, ref Form, ref Redirect);
		}

		protected internal void DoSrvAssertionPrepared(System.Object Sender, SBXMLSAMLCore.TElSAMLAssertionElement Assertion)
		{
			if (GetOwner().FOnAssertionPrepared != null)
				GetOwner().FOnAssertionPrepared(this, Assertion);
		}

		/// <summary>
		/// All four flags and Action are by ref, so the owner's handler decides how the incoming
		/// AuthnRequest is treated. Without a handler, FServer's defaults stand.
		/// </summary>
		protected internal void DoSrvAuthnRequestReceived(System.Object Sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Request, ref System.Boolean ForceAuthn, ref System.Boolean IsPassive, ref System.Boolean LoggedIn, ref System.Int32 Action)
		{
			if (GetOwner().FOnAuthnRequestReceived != null)
				GetOwner().FOnAuthnRequestReceived(this, Request, ref ForceAuthn, ref IsPassive, ref LoggedIn, ref Action);
		}

		/// <summary>
		/// NameID and NameIDFormat are passed by value; only Action can be changed by the owner's
		/// handler.
		/// </summary>
		protected internal void DoSrvLogoutRequestReceived(System.Object Sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Request, System.String NameID, System.String NameIDFormat, ref System.Int32 Action)
		{
			if (GetOwner().FOnLogoutRequestReceived != null)
				GetOwner().FOnLogoutRequestReceived(this, Request, NameID, NameIDFormat, ref Action);
		}

		protected internal void DoSrvLogoutResponsePrepared(System.Object Sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement Response)
		{
			if (GetOwner().FOnLogoutResponsePrepared != null)
				GetOwner().FOnLogoutResponsePrepared(this, Response);
		}

		/// <summary>
		/// The owner's handler may change the received form text and the Action that FServer acts
		/// on.
		/// </summary>
		protected internal void DoSrvLoginFormReceived(System.Object Sender, ref System.String Form, ref System.Int32 Action)
		{
			if (GetOwner().FOnLoginFormReceived != null)
				GetOwner().FOnLoginFormReceived(this, ref Form, ref Action);
		}

		/// <summary>
		/// Notifies the owner of a session's stage change; nothing is returned to FServer.
		/// </summary>
		protected internal void DoSrvChangeSessionStage(System.Object Sender, SBSAMLIdentityProvider.TElSAMLIDPSession Session, TSBSAMLIDPStage Stage)
		{
			if (GetOwner().FOnChangeSessionStage != null)
				GetOwner().FOnChangeSessionStage(this, Session, Stage);
		}


		/// <summary>
		/// Lets the owner classify the requested URL through the ref flags and Action.
		/// </summary>
		protected internal void DoSrvResourceRequested(System.Object Sender, System.String URL, SBHTTPSCommon.TSBHTTPMethod HttpMethod, ref System.Boolean ResourceProtected, ref System.Boolean ResourceSpecial, ref System.Boolean AllowWriting, ref System.Int32 Action)
		{
			if (GetOwner().FOnResourceRequested != null)
				GetOwner().FOnResourceRequested(this, URL, HttpMethod, ref ResourceProtected, ref ResourceSpecial, ref AllowWriting, ref Action);
			// Evaluated after the owner's handler, so its chosen Action counts. CustomResponse
			// becomes true only when Action ends as 2, and false for any other value, including
			// when no handler is set.
			FCustomResponse = Action == 2;
		}

		/// <summary>
		/// Handle is by ref; the object the owner stores here is passed back by FServer to the
		/// read, write and close events below.
		/// </summary>
		protected internal void DoSrvResourceOpen(System.Object Sender, System.String URL, SBHTTPSCommon.TSBHTTPMethod HttpMethod, ref System.Object Handle)
		{
			if (GetOwner().FOnResourceOpen != null)
				GetOwner().FOnResourceOpen(this, URL, HttpMethod, ref Handle);
		}

		/// <summary>
		/// Buf and Size are by ref, so the owner's handler supplies the bytes and the count
		/// actually read.
		/// </summary>
		protected internal void DoSrvResourceRead(System.Object Sender, System.Object Handle, ref System.Byte[] Buf, ref System.Int32 Size)
		{
			if (GetOwner().FOnResourceRead != null)
				GetOwner().FOnResourceRead(this, Handle, ref Buf, ref Size);
		}

		/// <summary>
		/// Buf is passed straight through; the owner's handler writes it to the resource identified
		/// by Handle.
		/// </summary>
		protected internal void DoSrvResourceWrite(System.Object Sender, System.Object Handle, System.Byte[] Buf)
		{
			if (GetOwner().FOnResourceWrite != null)
				GetOwner().FOnResourceWrite(this, Handle, Buf);
		}

		/// <summary>
		/// The last event for a Handle opened in DoSrvResourceOpen.
		/// </summary>
		protected internal void DoSrvResourceClose(System.Object Sender, System.Object Handle)
		{
			if (GetOwner().FOnResourceClose != null)
				GetOwner().FOnResourceClose(this, Handle);
		}

		/// <summary>
		/// Forwards a service provider info update to the owner with this thread as sender.
		/// </summary>
		protected internal void DoSrvServiceProviderInfoUpdate(System.Object Sender, SBSAMLIdentityProvider.TElSAMLServiceProviderInfo ProvInfo)
		{
			if (GetOwner().FOnServiceProviderInfoUpdate != null)
				GetOwner().FOnServiceProviderInfoUpdate(this, ProvInfo);
		}

		/// <summary>
		/// CanRetry is input only; TryAgain is by ref, so the owner's handler decides whether
		/// another attempt follows.
		/// </summary>
		protected internal void DoSrvAuthnContextAttemptFailed(System.Object Sender, System.String AuthnContextClassRef, System.Boolean CanRetry, ref System.Boolean TryAgain)
		{
			if (GetOwner().FOnAuthnContextAttemptFailed != null)
				GetOwner().FOnAuthnContextAttemptFailed(this, AuthnContextClassRef, CanRetry, ref TryAgain);
		}

		/// <summary>
		/// On success, the owner's handler can set the NameID value and format derived from Login;
		/// otherwise FServer's values stay.
		/// </summary>
		protected internal void DoSrvAuthnContextAttemptSucceeded(System.Object Sender, System.String AuthnContextClassRef, System.String Login, ref System.String NameIDIdentifier, ref System.String NameIDFormat)
		{
			if (GetOwner().FOnAuthnContextAttemptSucceeded != null)
			{
				GetOwner().FOnAuthnContextAttemptSucceeded(this, AuthnContextClassRef, Login, ref NameIDIdentifier, ref NameIDFormat);
			}
		}

		/// <summary>
		/// Partial tells the owner whether the logout for NameID finished only partly.
		/// </summary>
		protected internal void DoSrvLogoutCompleted(System.Object Sender, System.String NameID, System.Boolean Partial)
		{
			if (GetOwner().FOnLogoutCompleted != null)
				GetOwner().FOnLogoutCompleted(this, NameID, Partial);
		}

		/// <summary>
		/// FServer stays null here; the transport is built later by CreateTransport.
		/// </summary>
		public TElSimpleSAMLIdPServerSessionThread()
			: base()
		{
		}

		/// <summary>
		/// Returns null until CreateTransport has run.
		/// </summary>
		public TElSAMLIdentityProvider IdentityProvider
		{
			get
			{
				return FServer;
			}
		}

		/// <summary>
		/// Reflects only the latest OnResourceRequested event in this session.
		/// </summary>
		public bool CustomResponse
		{
			get
			{
				return FCustomResponse;
			}
		}

		/// <summary>
		/// Returns the shared MetaClass instance so the base class can create further threads of
		/// this same type.
		/// </summary>
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElSimpleSAMLIdPServerSessionThread.MetaClass.Instance;
		}


		/// <summary>
		/// Factory for this thread type: CreateInstance builds a new, unconfigured thread, and
		/// ActualType reports the concrete type.
		/// </summary>
		new public class MetaClass : SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread.MetaClass
		{
			public System.Object CreateInstance()
			{
				return new TElSimpleSAMLIdPServerSessionThread();
			}

			/// <summary>
			/// Hides the base metaclass's Instance, so
			/// TElSimpleSAMLIdPServerSessionThread.MetaClass.Instance yields this factory.
			/// </summary>
			public new static readonly TElSimpleSAMLIdPServerSessionThread.MetaClass Instance = new TElSimpleSAMLIdPServerSessionThread.MetaClass();

			protected internal MetaClass(): base()
			{
			}

			static MetaClass()
			{
			}

			/// <summary>
			/// Lets callers of the base metaclass learn the concrete thread type without creating
			/// an instance.
			/// </summary>
			public override System.Type ActualType() {return typeof(TElSimpleSAMLIdPServerSessionThread);}
		}

	}

#pragma warning restore 108
}
