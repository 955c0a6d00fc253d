/*
 * Runs a SAML identity provider on top of the base simple SAML server. All IdP settings live in
 * the inherited FProviderConfig object, which CreateProviderConfig creates as a
 * TElSAMLIdentityProvider, and the public properties here simply forward to it through Get/Set
 * helpers. The constructor fills that object with default endpoint paths, cookie names, a login
 * form template, and signing and timing options. Each of ProcessGenericRequest,
 * ProcessSignOnRequest, ProcessLoginForm and ProcessSignOutRequest builds a short-lived session
 * thread object, asks it for a transport and registers it under the connection id while the
 * provider handles the request, then unregisters and frees it. Event handlers are kept in the
 * protected F fields, and metadata-prepared notifications from the provider are re-raised with
 * this server as the sender.
 */
using System;


namespace SBSAMLIdentityProvider
{
	#region Import

	using System.IO;

	using SBBaseClasses;

	using SBStringList;

	using SBTCPServer;

	using SBX509;

	using SBXMLSAMLCommon;

	using SBXMLSAMLMetadata;
	#endregion

	/// <summary>
	/// The TElSimpleSAMLIdPServer component implements a simple standalone SAML Identity Provider service.
	/// </summary>
	public partial class TElSimpleSAMLIdPServer : TElSimpleSAMLServer
	{
		#region Attributes

		/// <summary>
		/// Body of the IdP-initiated SSO page. It is kept in this class rather than in the provider
		/// configuration, set to a stub page by the constructor and released in Destroy.
		/// </summary>
		protected internal string FIDPSSOPageContent;

		/// <summary>
		/// Handler delegates for the public events declared at the end of the class. Each event's
		/// add and remove accessors change exactly one of these fields, and a field stays null
		/// while no handler is attached.
		/// </summary>
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;
		
		/// <summary>
		/// Backing field of OnPageContent; unlike the other fields its name ends in Event, so
		/// search by this exact name when wiring it up.
		/// </summary>
		protected internal TSBSAMLPageContentEvent FOnPageContentEvent;

		protected internal TSBSAMLChangeIDPSessionStageEvent FOnChangeSessionStage;

		protected internal TSBSAMLChooseAuthnContextEvent FOnChooseAuthnContext;

		protected internal TSBSAMLChooseNameIDPolicyFormatEvent FOnChooseNameIDPolicyFormat;

		protected internal TSBSAMLIdPLoginFormPreparedEvent FOnLoginFormPrepared;

		protected internal TSBSAMLIdPAssertionPreparedEvent FOnAssertionPrepared;

		protected internal TSBSAMLIdPAuthnRequestReceivedEvent FOnAuthnRequestReceived;

		protected internal TSBSAMLIdPLoginFormReceivedEvent FOnLoginFormReceived;

		protected internal TSBSAMLResourceRequestedEvent FOnResourceRequested;

		protected internal TSBSAMLResourceOpenEvent FOnResourceOpen;

		protected internal TSBSAMLResourceReadEvent FOnResourceRead;

		protected internal TSBSAMLResourceWriteEvent FOnResourceWrite;

		protected internal TSBSAMLResourceCloseEvent FOnResourceClose;

		/// <summary>
		/// Because these fields are protected internal, derived classes and code in the same
		/// assembly can also assign them directly, without going through the event accessors.
		/// </summary>
		protected internal TSBSAMLIdPServiceProviderInfoUpdateEvent FOnServiceProviderInfoUpdate;

		protected internal TSBSAMLAuthnContextAttemptFailedEvent FOnAuthnContextAttemptFailed;

		protected internal TSBSAMLAuthnContextAttemptSucceededEvent FOnAuthnContextAttemptSucceeded;

		protected internal TSBSAMLIdPLogoutCompletedEvent FOnLogoutCompleted;

		protected internal TSBSAMLIdPLogoutRequestReceivedEvent FOnLogoutRequestReceived;

		protected internal TSBSAMLIdPLogoutResponsePreparedEvent FOnLogoutResponsePrepared;

		#endregion

		#region Internal Methods
		/// <summary>
		/// Stores the certificate on the provider configuration. A null value leaves the slot
		/// empty, and EnsureKeysReady later fills an empty slot from EncryptionCertificate.
		/// </summary>
		protected internal void SetConfirmationCertificate(TElX509Certificate Cert) 
		{
			// Every helper below casts FProviderConfig with as. If the object were ever not a
			// TElSAMLIdentityProvider, the cast would yield null and the next member access would
			// throw NullReferenceException, so CreateProviderConfig must keep returning that type.
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.ConfirmationCertificate = Cert;
		}

		/// <summary>
		/// Index goes straight to the provider's indexer with no range check here, so the accepted
		/// range is whatever that indexer allows.
		/// </summary>
		protected internal TElSAMLServiceProviderInfo GetServiceProvider(int Index)
		{
			TElSAMLServiceProviderInfo temp = (FProviderConfig as TElSAMLIdentityProvider)[Index];
			return temp;
		}

		protected internal int GetServiceProviderCount()
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).ServiceProviderCount;
			return temp;
		}

		/// <summary>
		/// Reads a link through the provider's get_IdPSSOLinks method; like GetServiceProvider, it
		/// does no index check of its own.
		/// </summary>
		protected internal TElSAMLIdPSSOLink GetIdPSSOLink(int Index)
		{
			TElSAMLIdPSSOLink temp = (FProviderConfig as TElSAMLIdentityProvider).get_IdPSSOLinks(Index);
			return temp;
		}

		protected internal int GetIdPSSOLinkCount()
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).IdPSSOLinkCount;
			return temp;
		}

		/// <summary>
		/// A null or empty value does not clear the template. The length test treats null as length
		/// 0, so passing either null or "" stores the same built-in login form that the constructor
		/// installs. Any non-empty string, even one of only spaces, is stored as given.
		/// </summary>
		protected internal void SetAuthFormTemplate(string Value)
		{

			string stmp = Value;
			if ((stmp != null ? stmp.Length : 0) > 0)
			{
				TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
				tempVar.AuthFormTemplate = Value;
			}
			else
			{
				TElSAMLIdentityProvider tempVar2 = FProviderConfig as TElSAMLIdentityProvider;
				// Built-in form that posts fields named login and password to the %URL%
				// placeholder. It duplicates the constructor's default text, so change both copies
				// together.
				tempVar2.AuthFormTemplate = "<html><head><title>ZalreNo SAML Login</title></head><body><center><h1>Enter login credentials</h1><form action=\"%URL%\" method=\"post\">Login:<br/><input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";
			}
		}

		protected internal TElStringList GetSupportedAuthnContextClasses()
		{
			TElStringList temp = (FProviderConfig as TElSAMLIdentityProvider).SupportedAuthnContextClasses;
			return temp;
		}

		/// <summary>
		/// GetSSO/SetSSO and GetAQS/SetAQS back the SingleSignOnService and AttributeQueryService
		/// properties; the constructor sets both to paths under /idp.
		/// </summary>
		protected internal string GetSSO()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).SingleSignOnService;
			return temp;
		}

		protected internal void SetSSO(string Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SingleSignOnService = Value;
		}

		protected internal string GetAQS()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).AttributeQueryService;
			return temp;
		}

		protected internal void SetAQS(string Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.AttributeQueryService = Value;
		}

		protected internal TElSAMLIDPCustomAuthSource GetAuthSource()
		{
			TElSAMLIDPCustomAuthSource temp = (FProviderConfig as TElSAMLIdentityProvider).AuthSource;
			return temp;
		}

		protected internal void SetAuthSource(TElSAMLIDPCustomAuthSource Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.AuthSource = Value;
		}

		protected internal bool GetWantAuthnRequestsSigned()
		{
			bool temp = (FProviderConfig as TElSAMLIdentityProvider).WantAuthnRequestsSigned;
			return temp;
		}

		protected internal void SetWantAuthnRequestsSigned(bool Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.WantAuthnRequestsSigned = Value;
		}

		protected internal TElX509Certificate GetConfirmationCertificate()
		{
			TElX509Certificate temp = (FProviderConfig as TElSAMLIdentityProvider).ConfirmationCertificate;
			return temp;
		}

		/// <summary>
		/// Binding values are plain short integers passed through unchanged; the constructor
		/// default is 56, and no value is checked in this class.
		/// </summary>
		protected internal short GetSSOBindings()
		{
			short temp = (FProviderConfig as TElSAMLIdentityProvider).SingleSignOnServiceBindings;
			return temp;
		}

		protected internal void SetSSOBindings(short Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SingleSignOnServiceBindings = Value;
		}

		protected internal string GetAuthFormTemplate()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).AuthFormTemplate;
			return temp;
		}

		/// <summary>
		/// The limit defaults to 3 in the constructor. Values are stored without validation, so
		/// zero or negative numbers reach the provider as given.
		/// </summary>
		protected internal int GetLoginAttemptsLimit()
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).LoginAttemptsLimit;
			return temp;
		}

		protected internal void SetLoginAttemptsLimit(int Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.LoginAttemptsLimit = Value;
		}

		/// <summary>
		/// AssertionsTTL defaults to 60000 and is stored unchanged; how it is enforced is up to the
		/// provider.
		/// </summary>
		protected internal int GetAssertionsTTL()
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).AssertionsTTL;
			return temp;
		}

		protected internal void SetAssertionsTTL(int Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.AssertionsTTL = Value;
		}

		/// <summary>
		/// One-time-use marking defaults to false in the constructor and is forwarded unchanged.
		/// </summary>
		protected internal bool GetAssertionsOneTimeUse()
		{
			bool temp = (FProviderConfig as TElSAMLIdentityProvider).AssertionsOneTimeUse;
			return temp;
		}

		protected internal void SetAssertionsOneTimeUse(bool Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.AssertionsOneTimeUse = Value;
		}

		/// <summary>
		/// SignResponse defaults to true and SignAssertions to false, so by default the response is
		/// signed but the assertions inside it are not.
		/// </summary>
		protected internal bool GetSignResponse()
		{
			bool temp = (FProviderConfig as TElSAMLIdentityProvider).SignResponse;
			return temp;
		}

		protected internal void SetSignResponse(bool Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SignResponse = Value;
		}

		protected internal bool GetSignAssertions()
		{
			bool temp = (FProviderConfig as TElSAMLIdentityProvider).SignAssertions;
			return temp;
		}

		protected internal void SetSignAssertions(bool Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SignAssertions = Value;
		}

		/// <summary>
		/// The preferred response bindings default to 16 for sign-on and 8 for logout; like the
		/// other binding values, they are raw numbers rather than named constants.
		/// </summary>
		protected internal short GetPreferredSingleSignOnResponseBinding()
		{
			short temp = (FProviderConfig as TElSAMLIdentityProvider).PreferredSingleSignOnResponseBinding;
			return temp;
		}

		protected internal void SetPreferredSingleSignOnResponseBinding(short Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.PreferredSingleSignOnResponseBinding = Value;
		}

		protected internal short GetPreferredSingleLogoutResponseBinding()
		{
			short temp = (FProviderConfig as TElSAMLIdentityProvider).PreferredSingleLogoutResponseBinding;
			return temp;
		}

		protected internal void SetPreferredSingleLogoutResponseBinding(short Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.PreferredSingleLogoutResponseBinding = Value;
		}

		/// <summary>
		/// EncryptAssertions defaults to false; when it is false, the encryption certificate is
		/// still reused for confirmation by EnsureKeysReady.
		/// </summary>
		protected internal bool GetEncryptAssertions()
		{
			bool temp = (FProviderConfig as TElSAMLIdentityProvider).EncryptAssertions;
			return temp;
		}

		protected internal void SetEncryptAssertions(bool Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.EncryptAssertions = Value;
		}

		protected internal string GetDefaultPassiveAuthnContextClassRef()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).DefaultPassiveAuthnContextClassRef;
			return temp;
		}

		protected internal void SetDefaultPassiveAuthnContextClassRef(string Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.DefaultPassiveAuthnContextClassRef = Value;
		}

		protected internal string GetSubjectConfirmationMethod()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).SubjectConfirmationMethod;
			return temp;
		}

		protected internal void SetSubjectConfirmationMethod(string Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SubjectConfirmationMethod = Value;
		}

		protected internal string GetDefaultNameIDPolicyFormat()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).DefaultNameIDPolicyFormat;
			return temp;
		}

		protected internal void SetDefaultNameIDPolicyFormat(string Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.DefaultNameIDPolicyFormat = Value;
		}

		/// <summary>
		/// NotBeforeTimeout defaults to -60000, the negation of the default AssertionsTTL, and its
		/// sign is kept exactly as given.
		/// </summary>
		protected internal int GetNotBeforeTimeout()
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).NotBeforeTimeout;
			return temp;
		}

		protected internal void SetNotBeforeTimeout(int Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.NotBeforeTimeout = Value;
		}

		/// <summary>
		/// AllowIDPSSO defaults to false in the constructor; IDPSSOPage and IDPSSOPageContent
		/// describe the page used for that mode.
		/// </summary>
		protected internal bool GetAllowIDPSSO()
		{
			bool temp = (FProviderConfig as TElSAMLIdentityProvider).AllowIDPSSO;
			return temp;
		}

		protected internal void SetAllowIDPSSO(bool Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.AllowIDPSSO = Value;
		}

		protected internal int GetCompatibilityOptions()
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).CompatibilityOptions;
			return temp;
		}

		protected internal void SetCompatibilityOptions(int Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.CompatibilityOptions = Value;
		}

		protected internal string GetIDPSSOPage()
		{
			string temp = (FProviderConfig as TElSAMLIdentityProvider).IDPSSOPage;
			return temp;
		}

		protected internal void SetIDPSSOPage(string Value)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.IDPSSOPage = Value;
		}

		/// <summary>
		/// Each Process method below calls this and casts the result to
		/// TElSimpleSAMLIdPServerSessionThread, so an override must return that type or a subclass
		/// of it.
		/// </summary>
		protected internal override TElTCPServerClientThread CreateSessionThread()
		{
			TElTCPServerClientThread temp = new TElSimpleSAMLIdPServerSessionThread();
			return temp;
		}

		/// <summary>
		/// The base key preparation runs first. Afterwards, if no confirmation certificate was set,
		/// the encryption certificate is reused for confirmation. If that certificate is null too,
		/// the confirmation certificate stays null.
		/// </summary>
		protected internal override void EnsureKeysReady()
		{
			base.EnsureKeysReady();

			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			if (tempVar.ConfirmationCertificate == null)
			{
				TElSAMLIdentityProvider tempVar2 = FProviderConfig as TElSAMLIdentityProvider;
				tempVar2.ConfirmationCertificate = tempVar2.EncryptionCertificate;
			}
		}

		/// <summary>
		/// Subscribed to the provider in CreateProviderConfig. It re-raises the provider's metadata
		/// event with this server, not the provider, as the sender, and passes Abort by reference
		/// so a handler's choice to abort reaches the provider. With no handler attached, Abort is
		/// left as received.
		/// </summary>
		protected internal void HandleMetadataPrepared(object Sender, TElSAMLMetadata Metadata, ref bool Abort)
		{
			if (FOnMetadataPrepared != null)
			{
				FOnMetadataPrepared(this, Metadata, ref Abort);
			}
		}

		/// <summary>
		/// Creates the provider type that every cast in this class depends on, and hooks its
		/// metadata event before returning it so the event is wired for the object's whole
		/// lifetime.
		/// </summary>
		protected internal override TElSAMLBaseProvider CreateProviderConfig()
		{
			TElSAMLBaseProvider temp = new TElSAMLIdentityProvider();
			(temp as TElSAMLIdentityProvider).OnMetadataPrepared += new TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
			return temp;
		}
		#endregion

		/// <summary>
		/// Works on FProviderConfig from its first line, so the configuration object must already
		/// exist when this body runs. Endpoints are relative paths: sign-on, logout, artifact
		/// resolution and attribute query under /idp, metadata at /idp/metadata and the IdP SSO
		/// page at /idpsso.
		/// </summary>
		public TElSimpleSAMLIdPServer()
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SingleSignOnService = "/idp/SingleSignOnService";
			TElSAMLIdentityProvider tempVar2 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar2.SingleLogoutService = "/idp/SingleLogoutService";
			TElSAMLIdentityProvider tempVar3 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar3.ArtifactResolutionService = "/idp/ArtifactResolutionService";
			TElSAMLIdentityProvider tempVar4 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar4.AttributeQueryService = "/idp/AttributeQueryService";
			TElSAMLIdentityProvider tempVar5 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar5.IDPSSOPage = "/idpsso";

			// URL starts as the shared empty string; the two cookie names below keep the ordinary
			// session cookie apart from the SAML session cookie.
			FProviderConfig.URL = SBStrUtils.__Global.EmptyString;
			FProviderConfig.SessionCookieName = "IDPSESSION";
			FProviderConfig.SAMLSessionCookieName = "IDPSAMLSESSION";
			TElSAMLIdentityProvider tempVar6 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar6.AuthFormTemplate = "<html><head><title>ZalreNo SAML Login</title></head><body><center><h1>Enter login credentials</h1><form action=\"%URL%\" method=\"post\">Login:<br/><input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";
			FIDPSSOPageContent = "<html><head><title>ZalreNo SAML IdP</title></head><body>IDP SSO stub page</body></html>";
			// Timing defaults: SessionTTL 600000 is ten times the AssertionsTTL of 60000, and
			// NotBeforeTimeout below is -60000.
			FProviderConfig.SessionTTL = 600000;
			TElSAMLIdentityProvider tempVar7 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar7.LoginAttemptsLimit = 3;
			TElSAMLIdentityProvider tempVar8 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar8.AssertionsTTL = 60000;
			TElSAMLIdentityProvider tempVar9 = FProviderConfig as TElSAMLIdentityProvider;
			// By default only the response is signed; assertions are neither signed nor encrypted,
			// and the metadata is unsigned.
			tempVar9.SignResponse = true;
			TElSAMLIdentityProvider tempVar10 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar10.SignAssertions = false;
			TElSAMLIdentityProvider tempVar11 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar11.EncryptAssertions = false;
			FProviderConfig.SignMetadata = false;
			TElSAMLIdentityProvider tempVar12 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar12.NotBeforeTimeout = -60000;
			TElSAMLIdentityProvider tempVar13 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar13.AssertionsOneTimeUse = false;
			TElSAMLIdentityProvider tempVar14 = FProviderConfig as TElSAMLIdentityProvider;
			// Default binding values of 16, 8 and 56 are written as raw short numbers; any
			// replacement must be a value the provider accepts.
			tempVar14.PreferredSingleSignOnResponseBinding = 16;
			TElSAMLIdentityProvider tempVar15 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar15.PreferredSingleLogoutResponseBinding = 8;
			FProviderConfig.MetadataURL = "/idp/metadata";
			TElSAMLIdentityProvider tempVar16 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar16.SingleSignOnServiceBindings = 56;
			TElSAMLIdentityProvider tempVar17 = FProviderConfig as TElSAMLIdentityProvider;
			// Standard SAML 2.0 identifiers: the default passive authentication context class, the
			// bearer subject confirmation method and the transient NameID format.
			tempVar17.DefaultPassiveAuthnContextClassRef = "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
			TElSAMLIdentityProvider tempVar18 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar18.SubjectConfirmationMethod = "urn:oasis:names:tc:SAML:2.0:cm:bearer";
			TElSAMLIdentityProvider tempVar19 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar19.DefaultNameIDPolicyFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			TElSAMLIdentityProvider tempVar20 = FProviderConfig as TElSAMLIdentityProvider;
			// IdP-initiated SSO is off and no compatibility options are set by default.
			tempVar20.AllowIDPSSO = false;
			TElSAMLIdentityProvider tempVar21 = FProviderConfig as TElSAMLIdentityProvider;
			tempVar21.CompatibilityOptions = 0;
		}

		/// <summary>
		/// Releases the page content held only by this class before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FIDPSSOPageContent);
			base.Destroy();
		}

		/// <summary>
		/// Reads IdP metadata from Strm into a temporary metadata object and applies it to the
		/// provider configuration. The temporary object is freed in the finally block whether
		/// loading or configuring succeeds or throws, and any exception still propagates to the
		/// caller.
		/// </summary>
		public void LoadIdPMetadata(Stream Strm)
		{
			TElSAMLMetadata temp = new TElSAMLMetadata(true);
			try
			{
				temp.LoadFromStream(Strm);
				TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
				tempVar.ConfigureFromIdPMetadata(temp);
			}
			finally
			{
				object tempObj = temp;
				SBUtils.__Global.FreeAndNil(ref tempObj);
			}
		}

		/// <summary>
		/// Writing is delegated entirely to the provider configuration object.
		/// </summary>
		public override void SaveMetadata(Stream Strm)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.SaveMetadata(Strm);
		}

		/// <summary>
		/// Handles one request outside the listener loop. A session thread object is created only
		/// to hold a transport; nothing here starts it. The transport is created and set up before
		/// the thread is registered under ConnectionID, and the thread is unregistered in a finally
		/// block so a throwing provider call does not leave it registered. Any exception, including
		/// one from CreateTransport or Setup, goes to HandleException and yields a null result, and
		/// the thread object is freed in every case.
		/// </summary>
		public byte[] ProcessGenericRequest(long ConnectionID, byte[] Request)
		{
			byte[] Result;
			TElSimpleSAMLIdPServer __self = this;

			TElTCPServerClientThread Thread = CreateSessionThread();
			try
			{
				// Owner must be set before CreateTransport and Setup run, since those calls happen
				// on a thread object that otherwise has no link to this server.
				Thread.Owner = this;

				try
				{
					// The transport is cast to TElSAMLIdentityProvider below, so the session
					// thread's CreateTransport must return that type for the call to work.
					TElTransportControlBase Transport = (Thread as TElSimpleSAMLIdPServerSessionThread).CreateTransport();
					(Thread as TElSimpleSAMLIdPServerSessionThread).Setup();

					(Thread as TElSimpleSAMLIdPServerSessionThread).ConnectionId = ConnectionID;

					__self.RegisterThread(ConnectionID, Thread);
					try
					{
						Result = (Transport as TElSAMLIdentityProvider).ProcessGenericRequest(ConnectionID, Request);
					}
					finally
					{
						__self.UnregisterThread(ConnectionID, Thread);
					}
				}
				catch (Exception E)
				{
					__self.HandleException(E);
					// A null result is the only sign of failure the caller gets; the exception
					// itself has already gone to HandleException.
					Result = null;
				}
			}
			finally
			{
				object threadObj = Thread;
				SBUtils.__Global.FreeAndNil(ref threadObj);
			}

			return Result;
		}

		/// <summary>
		/// Follows the same pattern as ProcessGenericRequest but in a different order: ConnectionId
		/// is set and the thread is registered before the transport is created, so a failure in
		/// CreateTransport or Setup happens while the thread is registered and is undone by the
		/// inner finally. SessionID, Response and Redirect are passed by reference to the provider
		/// and come back as it leaves them.
		/// </summary>
		public TSBSAMLRequestProcessingResult ProcessSignOnRequest(long ConnectionID, ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect)
		{
			TElSimpleSAMLIdPServer __self = this;

			TElTCPServerClientThread Thread = CreateSessionThread();
			try
			{
				Thread.Owner = this;

				Thread.ConnectionId = ConnectionID;

				__self.RegisterThread(ConnectionID, Thread);
				try
				{
					TElTransportControlBase Transport = (Thread as TElSimpleSAMLIdPServerSessionThread).CreateTransport();
					(Thread as TElSimpleSAMLIdPServerSessionThread).Setup();

					return (Transport as TElSAMLIdentityProvider).ProcessSignOnRequest(ConnectionID, ref SessionID, Request, ref Response, ref Redirect);
				}
				catch (Exception E)
				{
					__self.HandleException(E);
					// On any exception the error goes to HandleException and srprUnknown is
					// returned; the ref arguments keep whatever values they had when the exception
					// occurred.
					return TSBSAMLRequestProcessingResult.srprUnknown;
				}
				finally
				{
					__self.UnregisterThread(ConnectionID, Thread);
				}
			}
			finally
			{
				// Runs after the inner finally, so the thread is unregistered before it is freed.
				object threadObj = Thread;
				SBUtils.__Global.FreeAndNil(ref threadObj);
			}
		}

		/// <summary>
		/// Applies the sign-on pattern to a posted login form; the provider's ProcessLoginForm
		/// receives the same ConnectionID and the same session id reference.
		/// </summary>
		public TSBSAMLRequestProcessingResult ProcessLoginForm(long ConnectionID, ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect)
		{
			TElSimpleSAMLIdPServer __self = this;

			TElTCPServerClientThread Thread = CreateSessionThread();
			try
			{
				Thread.Owner = this;

				Thread.ConnectionId = ConnectionID;

				__self.RegisterThread(ConnectionID, Thread);
				try
				{
					TElTransportControlBase Transport = (Thread as TElSimpleSAMLIdPServerSessionThread).CreateTransport();
					(Thread as TElSimpleSAMLIdPServerSessionThread).Setup();

					return (Transport as TElSAMLIdentityProvider).ProcessLoginForm(ConnectionID, ref SessionID, Request, ref Response, ref Redirect);
				}
				catch (Exception E)
				{
					__self.HandleException(E);
					return TSBSAMLRequestProcessingResult.srprUnknown;
				}
				finally
				{
					__self.UnregisterThread(ConnectionID, Thread);
				}
			}
			finally
			{
				object threadObj = Thread;
				SBUtils.__Global.FreeAndNil(ref threadObj);
			}
		}

		/// <summary>
		/// Applies the same pattern to a logout request; only the provider method that gets called
		/// is different.
		/// </summary>
		public TSBSAMLRequestProcessingResult ProcessSignOutRequest(long ConnectionID, ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect)
		{
			TElSimpleSAMLIdPServer __self = this;

			TElTCPServerClientThread Thread = CreateSessionThread();
			try
			{
				Thread.Owner = this;

				Thread.ConnectionId = ConnectionID;

				__self.RegisterThread(ConnectionID, Thread);
				try
				{
					TElTransportControlBase Transport = (Thread as TElSimpleSAMLIdPServerSessionThread).CreateTransport();
					(Thread as TElSimpleSAMLIdPServerSessionThread).Setup();

					return (Transport as TElSAMLIdentityProvider).ProcessSignOutRequest(ConnectionID, ref SessionID, Request, ref Response, ref Redirect);
				}
				catch (Exception E)
				{
					__self.HandleException(E);
					return TSBSAMLRequestProcessingResult.srprUnknown;
				}
				finally
				{
					__self.UnregisterThread(ConnectionID, Thread);
				}
			}
			finally
			{
				object threadObj = Thread;
				SBUtils.__Global.FreeAndNil(ref threadObj);
			}
		}

		/// <summary>
		/// Service provider and link list changes go straight to the provider configuration, with
		/// no validation or event raised in this class.
		/// </summary>
		public int AddServiceProvider(TElSAMLServiceProviderInfo SPInfo)
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).AddServiceProvider(SPInfo);
			return temp;
		}

		public void RemoveServiceProvider(int Index)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.RemoveServiceProvider(Index);
		}

		public int AddIdPSSOLink(TElSAMLIdPSSOLink Link)
		{
			int temp = (FProviderConfig as TElSAMLIdentityProvider).AddIdPSSOLink(Link);
			return temp;
		}

		public void RemoveIdPSSOLink(int Index)
		{
			TElSAMLIdentityProvider tempVar = FProviderConfig as TElSAMLIdentityProvider;
			tempVar.RemoveIdPSSOLink(Index);
		}

		/// <summary>
		/// IndexerName makes the compiled indexer appear as ServiceProviders to other .NET
		/// languages, while C# callers still write server[index].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ServiceProviders")]
		public TElSAMLServiceProviderInfo this[int Index]
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetServiceProvider(Index);
			}
		}

		public int ServiceProviderCount
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetServiceProviderCount();
			}
		}

		/// <summary>
		/// C# cannot declare a second indexer that also takes one int, so IdP SSO links are read
		/// through this get_ method instead.
		/// </summary>
		public TElSAMLIdPSSOLink get_IdPSSOLinks(int Index)
		{
			TElSimpleSAMLIdPServer __self = this;
			return __self.GetIdPSSOLink(Index);
		}

		public int IdPSSOLinkCount
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetIdPSSOLinkCount();
			}
		}

		/// <summary>
		/// Each public property below forwards to the matching helper above, so its value lives in
		/// the provider configuration rather than in this object.
		/// </summary>
		public TElStringList SupportedAuthnContextClasses
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetSupportedAuthnContextClasses();
			}
		}

		public string SingleSignOnService
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetSSO();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetSSO(value);
			}
		}

		public string AttributeQueryService
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetAQS();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetAQS(value);
			}
		}

		public TElSAMLIDPCustomAuthSource AuthSource
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetAuthSource();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetAuthSource(value);
			}
		}

		public bool WantAuthnRequestsSigned
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetWantAuthnRequestsSigned();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetWantAuthnRequestsSigned(value);
			}
		}

		/// <summary>
		/// The getter returns the stored value, which may be the encryption certificate if
		/// EnsureKeysReady has filled the empty slot.
		/// </summary>
		public TElX509Certificate ConfirmationCertificate
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetConfirmationCertificate();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetConfirmationCertificate(value);
			}
		}

		public short SingleSignOnServiceBindings
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetSSOBindings();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetSSOBindings(value);
			}
		}

		/// <summary>
		/// Setting null or empty restores the built-in template instead of storing it, so the
		/// getter then returns the default form rather than the value that was set.
		/// </summary>
		public string AuthFormTemplate
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetAuthFormTemplate();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetAuthFormTemplate(value);
			}
		}

		public int LoginAttemptsLimit
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetLoginAttemptsLimit();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetLoginAttemptsLimit(value);
			}
		}

		public int AssertionsTTL
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetAssertionsTTL();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetAssertionsTTL(value);
			}
		}

		public bool AssertionsOneTimeUse
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetAssertionsOneTimeUse();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetAssertionsOneTimeUse(value);
			}
		}

		public bool SignResponse
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetSignResponse();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetSignResponse(value);
			}
		}

		public bool SignAssertions
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetSignAssertions();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetSignAssertions(value);
			}
		}

		public short PreferredSingleSignOnResponseBinding
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetPreferredSingleSignOnResponseBinding();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetPreferredSingleSignOnResponseBinding(value);
			}
		}

		public short PreferredSingleLogoutResponseBinding
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetPreferredSingleLogoutResponseBinding();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetPreferredSingleLogoutResponseBinding(value);
			}
		}

		public bool EncryptAssertions
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetEncryptAssertions();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetEncryptAssertions(value);
			}
		}

		public string DefaultPassiveAuthnContextClassRef
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetDefaultPassiveAuthnContextClassRef();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetDefaultPassiveAuthnContextClassRef(value);
			}
		}

		public string SubjectConfirmationMethod
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetSubjectConfirmationMethod();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetSubjectConfirmationMethod(value);
			}
		}

		public string DefaultNameIDPolicyFormat
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetDefaultNameIDPolicyFormat();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetDefaultNameIDPolicyFormat(value);
			}
		}

		public int NotBeforeTimeout
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetNotBeforeTimeout();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetNotBeforeTimeout(value);
			}
		}

		public bool AllowIDPSSO
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetAllowIDPSSO();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetAllowIDPSSO(value);
			}
		}

		public int CompatibilityOptions
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetCompatibilityOptions();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetCompatibilityOptions(value);
			}
		}

		public string IDPSSOPage
		{
			get
			{
				TElSimpleSAMLIdPServer __self = this;
				return __self.GetIDPSSOPage();
			}
			set
			{
				TElSimpleSAMLIdPServer __self = this;
				__self.SetIDPSSOPage(value);
			}
		}

		/// <summary>
		/// Unlike the properties above, this one reads and writes the field held in this class
		/// directly.
		/// </summary>
		public string IDPSSOPageContent
		{
			get
			{
				return FIDPSSOPageContent;
			}
			set
			{
				FIDPSSOPageContent = value;
			}
		}

		/// <summary>
		/// These custom accessors keep handlers in the protected F fields. Delegate.Remove returns
		/// null once the last handler is gone, and removing a handler that was never added leaves
		/// the field as it was.
		/// </summary>
		public event TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (TSBCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value);
			}
			remove
			{
				FOnCertificateValidate = (TSBCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value);
			}
		}

		public event TSBSAMLChooseAuthnContextEvent OnChooseAuthnContext
		{
			add
			{
				FOnChooseAuthnContext = (TSBSAMLChooseAuthnContextEvent)Delegate.Combine(FOnChooseAuthnContext, value);
			}
			remove
			{
				FOnChooseAuthnContext = (TSBSAMLChooseAuthnContextEvent)Delegate.Remove(FOnChooseAuthnContext, value);
			}
		}

		public event TSBSAMLChooseNameIDPolicyFormatEvent OnChooseNameIDPolicyFormat
		{
			add
			{
				FOnChooseNameIDPolicyFormat = (TSBSAMLChooseNameIDPolicyFormatEvent)Delegate.Combine(FOnChooseNameIDPolicyFormat, value);
			}
			remove
			{
				FOnChooseNameIDPolicyFormat = (TSBSAMLChooseNameIDPolicyFormatEvent)Delegate.Remove(FOnChooseNameIDPolicyFormat, value);
			}
		}

		/// <summary>
		/// Adds to FOnPageContentEvent, whose name does not follow the event's name the way the
		/// other fields do.
		/// </summary>
		public event TSBSAMLPageContentEvent OnPageContent
		{
			add
			{
				FOnPageContentEvent = (TSBSAMLPageContentEvent)Delegate.Combine(FOnPageContentEvent, value);
			}
			remove
			{
				FOnPageContentEvent = (TSBSAMLPageContentEvent)Delegate.Remove(FOnPageContentEvent, value);
			}
		}

		public event TSBSAMLIdPLoginFormPreparedEvent OnLoginFormPrepared
		{
			add
			{
				FOnLoginFormPrepared = (TSBSAMLIdPLoginFormPreparedEvent)Delegate.Combine(FOnLoginFormPrepared, value);
			}
			remove
			{
				FOnLoginFormPrepared = (TSBSAMLIdPLoginFormPreparedEvent)Delegate.Remove(FOnLoginFormPrepared, value);
			}
		}

		public event TSBSAMLIdPAssertionPreparedEvent OnAssertionPrepared
		{
			add
			{
				FOnAssertionPrepared = (TSBSAMLIdPAssertionPreparedEvent)Delegate.Combine(FOnAssertionPrepared, value);
			}
			remove
			{
				FOnAssertionPrepared = (TSBSAMLIdPAssertionPreparedEvent)Delegate.Remove(FOnAssertionPrepared, value);
			}
		}

		public event TSBSAMLIdPAuthnRequestReceivedEvent OnAuthnRequestReceived
		{
			add
			{
				FOnAuthnRequestReceived = (TSBSAMLIdPAuthnRequestReceivedEvent)Delegate.Combine(FOnAuthnRequestReceived, value);
			}
			remove
			{
				FOnAuthnRequestReceived = (TSBSAMLIdPAuthnRequestReceivedEvent)Delegate.Remove(FOnAuthnRequestReceived, value);
			}
		}

		public event TSBSAMLIdPLoginFormReceivedEvent OnLoginFormReceived
		{
			add
			{
				FOnLoginFormReceived = (TSBSAMLIdPLoginFormReceivedEvent)Delegate.Combine(FOnLoginFormReceived, value);
			}
			remove
			{
				FOnLoginFormReceived = (TSBSAMLIdPLoginFormReceivedEvent)Delegate.Remove(FOnLoginFormReceived, value);
			}
		}

		public event TSBSAMLChangeIDPSessionStageEvent OnChangeSessionStage
		{
			add
			{
				FOnChangeSessionStage = (TSBSAMLChangeIDPSessionStageEvent)Delegate.Combine(FOnChangeSessionStage, value);
			}
			remove
			{
				FOnChangeSessionStage = (TSBSAMLChangeIDPSessionStageEvent)Delegate.Remove(FOnChangeSessionStage, value);
			}
		}

		/// <summary>
		/// The five resource events share this add and remove pattern, each with its own field, so
		/// handlers attached to one are never called through another.
		/// </summary>
		public event TSBSAMLResourceRequestedEvent OnResourceRequested
		{
			add
			{
				FOnResourceRequested = (TSBSAMLResourceRequestedEvent)Delegate.Combine(FOnResourceRequested, value);
			}
			remove
			{
				FOnResourceRequested = (TSBSAMLResourceRequestedEvent)Delegate.Remove(FOnResourceRequested, value);
			}
		}

		public event TSBSAMLResourceOpenEvent OnResourceOpen
		{
			add
			{
				FOnResourceOpen = (TSBSAMLResourceOpenEvent)Delegate.Combine(FOnResourceOpen, value);
			}
			remove
			{
				FOnResourceOpen = (TSBSAMLResourceOpenEvent)Delegate.Remove(FOnResourceOpen, value);
			}
		}

		public event TSBSAMLResourceReadEvent OnResourceRead
		{
			add
			{
				FOnResourceRead = (TSBSAMLResourceReadEvent)Delegate.Combine(FOnResourceRead, value);
			}
			remove
			{
				FOnResourceRead = (TSBSAMLResourceReadEvent)Delegate.Remove(FOnResourceRead, value);
			}
		}

		public event TSBSAMLResourceWriteEvent OnResourceWrite
		{
			add
			{
				FOnResourceWrite = (TSBSAMLResourceWriteEvent)Delegate.Combine(FOnResourceWrite, value);
			}
			remove
			{
				FOnResourceWrite = (TSBSAMLResourceWriteEvent)Delegate.Remove(FOnResourceWrite, value);
			}
		}

		public event TSBSAMLResourceCloseEvent OnResourceClose
		{
			add
			{
				FOnResourceClose = (TSBSAMLResourceCloseEvent)Delegate.Combine(FOnResourceClose, value);
			}
			remove
			{
				FOnResourceClose = (TSBSAMLResourceCloseEvent)Delegate.Remove(FOnResourceClose, value);
			}
		}

		public event TSBSAMLIdPServiceProviderInfoUpdateEvent OnServiceProviderInfoUpdate
		{
			add
			{
				FOnServiceProviderInfoUpdate = (TSBSAMLIdPServiceProviderInfoUpdateEvent)Delegate.Combine(FOnServiceProviderInfoUpdate, value);
			}
			remove
			{
				FOnServiceProviderInfoUpdate = (TSBSAMLIdPServiceProviderInfoUpdateEvent)Delegate.Remove(FOnServiceProviderInfoUpdate, value);
			}
		}

		/// <summary>
		/// The failed and succeeded authentication context events use separate fields, so
		/// subscribing to one does not subscribe to the other.
		/// </summary>
		public event TSBSAMLAuthnContextAttemptFailedEvent OnAuthnContextAttemptFailed
		{
			add
			{
				FOnAuthnContextAttemptFailed = (TSBSAMLAuthnContextAttemptFailedEvent)Delegate.Combine(FOnAuthnContextAttemptFailed, value);
			}
			remove
			{
				FOnAuthnContextAttemptFailed = (TSBSAMLAuthnContextAttemptFailedEvent)Delegate.Remove(FOnAuthnContextAttemptFailed, value);
			}
		}

		public event TSBSAMLAuthnContextAttemptSucceededEvent OnAuthnContextAttemptSucceeded
		{
			add
			{
				FOnAuthnContextAttemptSucceeded = (TSBSAMLAuthnContextAttemptSucceededEvent)Delegate.Combine(FOnAuthnContextAttemptSucceeded, value);
			}
			remove
			{
				FOnAuthnContextAttemptSucceeded = (TSBSAMLAuthnContextAttemptSucceededEvent)Delegate.Remove(FOnAuthnContextAttemptSucceeded, value);
			}
		}

		/// <summary>
		/// The three logout events follow the same combine and remove pattern as those above.
		/// </summary>
		public event TSBSAMLIdPLogoutCompletedEvent OnLogoutCompleted
		{
			add
			{
				FOnLogoutCompleted = (TSBSAMLIdPLogoutCompletedEvent)Delegate.Combine(FOnLogoutCompleted, value);
			}
			remove
			{
				FOnLogoutCompleted = (TSBSAMLIdPLogoutCompletedEvent)Delegate.Remove(FOnLogoutCompleted, value);
			}
		}

		public event TSBSAMLIdPLogoutRequestReceivedEvent OnLogoutRequestReceived
		{
			add
			{
				FOnLogoutRequestReceived = (TSBSAMLIdPLogoutRequestReceivedEvent)Delegate.Combine(FOnLogoutRequestReceived, value);
			}
			remove
			{
				FOnLogoutRequestReceived = (TSBSAMLIdPLogoutRequestReceivedEvent)Delegate.Remove(FOnLogoutRequestReceived, value);
			}
		}

		public event TSBSAMLIdPLogoutResponsePreparedEvent OnLogoutResponsePrepared
		{
			add
			{
				FOnLogoutResponsePrepared = (TSBSAMLIdPLogoutResponsePreparedEvent)Delegate.Combine(FOnLogoutResponsePrepared, value);
			}
			remove
			{
				FOnLogoutResponsePrepared = (TSBSAMLIdPLogoutResponsePreparedEvent)Delegate.Remove(FOnLogoutResponsePrepared, value);
			}
		}
	}
}
