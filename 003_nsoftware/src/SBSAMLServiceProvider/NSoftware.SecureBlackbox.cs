/*
 * Configures and runs a SAML service provider on top of a generic SAML server base class. Nearly
 * every accessor casts FProviderConfig to TElSAMLServiceProvider and reads or writes one of its
 * members; CreateProviderConfig builds that object and hooks its metadata event, and the
 * constructor then fills it with defaults. Identity-provider metadata is loaded from a stream or
 * file and kept as the provider's active Metadata. Service-provider metadata is loaded only to
 * configure the provider and is then freed. The five one-shot request methods each create a
 * temporary session thread, build and set up its transport, run one operation on it, and free the
 * thread afterwards.
 */
using System;

using SBX509;
using SBPublicKeyCrypto;
using SBStringList;
using SBUtils;
using SBXMLSAMLMetadata;
using SBTCPServer;
using SBBaseClasses;
using SBXMLSAMLCore;
using SBXMLSAMLCommon;

#pragma warning disable
namespace SBSAMLServiceProvider {
/// <summary>
/// Service-provider server whose state lives almost entirely in the provider configuration object,
/// so the properties here hold no copies of their own apart from FSPMetadata and the event handler
/// fields.
/// </summary>
public class TElSimpleSAMLSPServer : SBXMLSAMLCommon.TElSimpleSAMLServer 
{
	
	/// <summary>
	/// Returned as-is by GetSPMetadata and SPMetadata, apart from the identity-provider metadata
	/// that GetMetadata reads from the provider configuration.
	/// </summary>
	protected internal SBXMLSAMLMetadata.TElSAMLMetadata FSPMetadata;
	/// <summary>
	/// Handler fields behind the public events at the end of the class; each add accessor combines
	/// with +=, so several handlers can be attached, and a field stays null until one is.
	/// </summary>
	protected internal SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent FOnResourceRequested;
	protected internal SBXMLSAMLCommon.TSBSAMLResourceOpenEvent FOnResourceOpen;
	protected internal SBXMLSAMLCommon.TSBSAMLResourceReadEvent FOnResourceRead;
	protected internal SBXMLSAMLCommon.TSBSAMLResourceWriteEvent FOnResourceWrite;
	protected internal SBXMLSAMLCommon.TSBSAMLResourceCloseEvent FOnResourceClose;
	protected internal SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse;
	protected internal TSBSAMLChangeSPSessionStageEvent FOnChangeSessionStage;
	protected internal SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent FOnChooseMetadataIDPDescriptor;
	protected internal TSBSAMLChooseNameIDPolicyEvent FOnChooseNameIDPolicy;
	protected internal SBXMLSAMLCommon.TSBSAMLResponderErrorEvent FOnResponderError;
	protected internal TSBSAMLSPAssertionReceivedEvent FOnAssertionReceived;
	protected internal TSBSAMLSPAuthnRequestPreparedEvent FOnAuthnRequestPrepared;
	protected internal TSBSAMLSPLogoutRequestPreparedEvent FOnLogoutRequestPrepared;
	protected internal TSBSAMLSPLogoutCompletedEvent FOnLogoutCompleted;
	protected internal TSBSAMLSPLogoutResponseReceivedEvent FOnLogoutResponseReceived;
	
	/// <summary>
	/// Writes straight into the provider configuration; the constructor starts it as an empty
	/// array.
	/// </summary>
	protected internal void SetSourceID(byte[] Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).SourceID = Value;
	}
	
	/// <summary>
	/// Single sign-on endpoints are read through the provider's default indexer, while the other
	/// three endpoint lists use named get_ methods; both simply forward the index.
	/// </summary>
	protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPSingleSignOnService(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = ((TElSAMLServiceProvider) FProviderConfig)[Index];
	     return tmpRef;
	}
	
	/// <summary>
	/// Index is passed through unchanged; any range checking happens in the provider.
	/// </summary>
	protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPSingleLogoutService(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = ((TElSAMLServiceProvider) FProviderConfig).get_IDPSingleLogoutServices(Index);
	     return tmpRef;
	}
	
	protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPArtifactResolutionService(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = ((TElSAMLServiceProvider) FProviderConfig).get_IDPArtifactResolutionServices(Index);
	     return tmpRef;
	}
	
	protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPAttributeQueryService(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = ((TElSAMLServiceProvider) FProviderConfig).get_IDPAttributeQueryServices(Index);
	     return tmpRef;
	}
	
	/// <summary>
	/// Count is read from the provider on every call rather than cached here, so it reflects Add
	/// and Remove calls made through this class at once.
	/// </summary>
	protected internal int GetIDPSingleLogoutServiceCount()
	{
		int tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPSingleLogoutServiceCount;
	     return tmpRef;
	}
	
	protected internal int GetIDPSingleSignOnServiceCount()
	{
		int tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPSingleSignOnServiceCount;
	     return tmpRef;
	}
	
	protected internal int GetIDPArtifactResolutionServiceCount()
	{
		int tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPArtifactResolutionServiceCount;
	     return tmpRef;
	}
	
	protected internal int GetIDPAttributeQueryServiceCount()
	{
		int tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPAttributeQueryServiceCount;
	     return tmpRef;
	}
	
	/// <summary>
	/// The signing key and certificate setters only store values on the provider; nothing in this
	/// class checks them.
	/// </summary>
	protected internal void SetIDPSigningKey(SBPublicKeyCrypto.TElPublicKeyMaterial Key)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPSigningKey = Key;
	}
	
	protected internal void SetIDPSigningCertificate(SBX509.TElX509Certificate Cert)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPSigningCertificate = Cert;
	}
	
	protected internal void SetIDPEncryptionCertificate(SBX509.TElX509Certificate Cert)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPEncryptionCertificate = Cert;
	}
	
	/// <summary>
	/// LoadIDPMetadata reads this certificate when it starts loading, so it has to be set before
	/// that call to have the loaded metadata checked against it.
	/// </summary>
	protected internal void SetIDPMetaSigningCertificate(SBX509.TElX509Certificate Cert)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPMetaSigningCertificate = Cert;
	}
	
	/// <summary>
	/// The constructor starts this as an empty array, with AutoIDPSourceID left true.
	/// </summary>
	protected internal void SetIDPSourceID(byte[] Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPSourceID = Value;
	}
	
	protected internal byte[] GetSourceID()
	{
		byte[] tmpRef = ((TElSAMLServiceProvider) FProviderConfig).SourceID;
	     return tmpRef;
	}
	
	protected internal byte[] GetIDPSourceID()
	{
		byte[] tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPSourceID;
	     return tmpRef;
	}
	
	/// <summary>
	/// The constructor sets this to true.
	/// </summary>
	protected internal bool GetAutoIDPSourceID()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).AutoIDPSourceID;
	     return tmpRef;
	}
	
	protected internal void SetAutoIDPSourceID(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).AutoIDPSourceID = Value;
	}
	
	/// <summary>
	/// Returns the provider's metadata, which LoadIDPMetadata assigns after a successful load; the
	/// public Metadata property exposes only this getter.
	/// </summary>
	protected internal SBXMLSAMLMetadata.TElSAMLMetadata GetMetadata()
	{
		SBXMLSAMLMetadata.TElSAMLMetadata tmpRef = ((TElSAMLServiceProvider) FProviderConfig).Metadata;
	     return tmpRef;
	}
	
	/// <summary>
	/// Replaces the provider's metadata object directly, without the signature-handler setup that
	/// LoadIDPMetadata performs.
	/// </summary>
	protected internal void SetMetadata(SBXMLSAMLMetadata.TElSAMLMetadata Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).Metadata = Value;
	}
	
	/// <summary>
	/// Reads the local field, not the provider configuration.
	/// </summary>
	protected internal SBXMLSAMLMetadata.TElSAMLMetadata GetSPMetadata()
	{
		SBXMLSAMLMetadata.TElSAMLMetadata tmpRef = FSPMetadata;
	     return tmpRef;
	}
	
	/// <summary>
	/// The constructor sets this to false.
	/// </summary>
	protected internal bool GetUseZeroIndexForDefaultServices()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).UseZeroIndexForDefaultServices;
	     return tmpRef;
	}
	
	protected internal void SetUseZeroIndexForDefaultServices(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).UseZeroIndexForDefaultServices = Value;
	}
	
	/// <summary>
	/// The cache object is handed to the provider as given; this class does not create or free it.
	/// </summary>
	protected internal TElSAMLCustomOneTimeUseCache GetAssertionsOneTimeUseCache()
	{
		TElSAMLCustomOneTimeUseCache tmpRef = ((TElSAMLServiceProvider) FProviderConfig).AssertionsOneTimeUseCache;
	     return tmpRef;
	}
	
	protected internal void SetAssertionsOneTimeUseCache(TElSAMLCustomOneTimeUseCache Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).AssertionsOneTimeUseCache = Value;
	}
	
	/// <summary>
	/// Stored as a short code; the constructor sets 16.
	/// </summary>
	protected internal short GetPreferredIDPToSPBinding()
	{
		short tmpRef = ((TElSAMLServiceProvider) FProviderConfig).PreferredIDPToSPBinding;
	     return tmpRef;
	}
	
	protected internal void SetPreferredIDPToSPBinding(short Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).PreferredIDPToSPBinding = Value;
	}
	
	/// <summary>
	/// Stored as a short value; the constructor sets 56.
	/// </summary>
	protected internal short GetACSBindings()
	{
		short tmpRef = ((TElSAMLServiceProvider) FProviderConfig).AssertionConsumerServiceBindings;
	     return tmpRef;
	}
	
	protected internal void SetACSBindings(short Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).AssertionConsumerServiceBindings = Value;
	}
	
	/// <summary>
	/// The constructor sets this to the relative path "/sp/AssertionConsumerService".
	/// </summary>
	protected internal string GetACS()
	{
		string tmpRef = ((TElSAMLServiceProvider) FProviderConfig).AssertionConsumerService;
	     return tmpRef;
	}
	
	protected internal void SetACS(string Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).AssertionConsumerService = Value;
	}
	
	/// <summary>
	/// The constructor sets this to "/sp/logout".
	/// </summary>
	protected internal string GetLogoutPage()
	{
		string tmpRef = ((TElSAMLServiceProvider) FProviderConfig).LogoutPage;
	     return tmpRef;
	}
	
	protected internal void SetLogoutPage(string Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).LogoutPage = Value;
	}
	
	protected internal string GetIssuer()
	{
		string tmpRef = ((TElSAMLServiceProvider) FProviderConfig).Issuer;
	     return tmpRef;
	}
	
	protected internal void SetIssuer(string Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).Issuer = Value;
	}
	
	/// <summary>
	/// The constructor sets this to 1048576 (2^20).
	/// </summary>
	protected internal int GetSendBufferSize()
	{
		int tmpRef = ((TElSAMLServiceProvider) FProviderConfig).SendBufferSize;
	     return tmpRef;
	}
	
	protected internal void SetSendBufferSize(int Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).SendBufferSize = Value;
	}
	
	protected internal SBPublicKeyCrypto.TElPublicKeyMaterial GetIDPSigningKey()
	{
		SBPublicKeyCrypto.TElPublicKeyMaterial tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPSigningKey;
	     return tmpRef;
	}
	
	protected internal SBX509.TElX509Certificate GetIDPSigningCertificate()
	{
		SBX509.TElX509Certificate tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPSigningCertificate;
	     return tmpRef;
	}
	
	protected internal SBX509.TElX509Certificate GetIDPEncryptionCertificate()
	{
		SBX509.TElX509Certificate tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPEncryptionCertificate;
	     return tmpRef;
	}
	
	protected internal SBX509.TElX509Certificate GetIDPMetaSigningCertificate()
	{
		SBX509.TElX509Certificate tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPMetaSigningCertificate;
	     return tmpRef;
	}
	
	protected internal bool GetIDPAllowCreateIdentifier()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPAllowCreateIdentifier;
	     return tmpRef;
	}
	
	protected internal void SetIDPAllowCreateIdentifier(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPAllowCreateIdentifier = Value;
	}
	
	/// <summary>
	/// Read-only here: only the list object is returned, and there is no matching setter.
	/// </summary>
	protected internal SBStringList.TElStringList GetIDPNameIDFormats()
	{
		SBStringList.TElStringList tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPNameIDFormats;
	     return tmpRef;
	}
	
	/// <summary>
	/// The index is a plain int stored on the provider, unlike the format list, which has no setter
	/// here.
	/// </summary>
	protected internal int GetIDPNameIDFormatIndex()
	{
		int tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPNameIDFormatIndex;
	     return tmpRef;
	}
	
	protected internal void SetIDPNameIDFormatIndex(int Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPNameIDFormatIndex = Value;
	}
	
	protected internal string GetIDPPreferredNameIDFormat()
	{
		string tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPPreferredNameIDFormat;
	     return tmpRef;
	}
	
	protected internal void SetIDPPreferredNameIDFormat(string Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPPreferredNameIDFormat = Value;
	}
	
	/// <summary>
	/// The three Sign…Requests flags all start as false in the constructor.
	/// </summary>
	protected internal bool GetSignAuthnRequests()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).SignAuthnRequests;
	     return tmpRef;
	}
	
	protected internal void SetSignAuthnRequests(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).SignAuthnRequests = Value;
	}
	
	protected internal bool GetSignLogoutRequests()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).SignLogoutRequests;
	     return tmpRef;
	}
	
	protected internal void SetSignLogoutRequests(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).SignLogoutRequests = Value;
	}
	
	protected internal bool GetSignArtifactResolveRequests()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).SignArtifactResolveRequests;
	     return tmpRef;
	}
	
	protected internal void SetSignArtifactResolveRequests(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).SignArtifactResolveRequests = Value;
	}
	
	/// <summary>
	/// The constructor sets this to false.
	/// </summary>
	protected internal bool GetWantAssertionsSigned()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).WantAssertionsSigned;
	     return tmpRef;
	}
	
	protected internal void SetWantAssertionsSigned(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).WantAssertionsSigned = Value;
	}
	
	/// <summary>
	/// The constructor starts this as an empty string.
	/// </summary>
	protected internal string GetRedirectOnLogoutPage()
	{
		string tmpRef = ((TElSAMLServiceProvider) FProviderConfig).RedirectOnLogoutPage;
	     return tmpRef;
	}
	
	protected internal void SetRedirectOnLogoutPage(string Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).RedirectOnLogoutPage = Value;
	}
	
	/// <summary>
	/// The constructor sets this to true.
	/// </summary>
	protected internal bool GetRedirectToSuppliedResource()
	{
		bool tmpRef = ((TElSAMLServiceProvider) FProviderConfig).RedirectToSuppliedResource;
	     return tmpRef;
	}
	
	protected internal void SetRedirectToSuppliedResource(bool Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).RedirectToSuppliedResource = Value;
	}
	
	protected internal string GetIDPEntityID()
	{
		string tmpRef = ((TElSAMLServiceProvider) FProviderConfig).IDPEntityID;
	     return tmpRef;
	}
	
	protected internal void SetIDPEntityID(string Value)
	{
		((TElSAMLServiceProvider) FProviderConfig).IDPEntityID = Value;
	}
	
	/// <summary>
	/// Only a getter exists, so callers work with the returned list object rather than replacing
	/// it.
	/// </summary>
	protected internal SBStringList.TElStringList GetProtectedResources()
	{
		SBStringList.TElStringList tmpRef = ((TElSAMLServiceProvider) FProviderConfig).ProtectedResources;
	     return tmpRef;
	}
	
	/// <summary>
	/// Read-only property over GetProtectedResources.
	/// </summary>
	public SBStringList.TElStringList ProtectedResources{
	    get{
	     SBStringList.TElStringList tmpRef = GetProtectedResources();

	     return tmpRef;
	      }
    }
	
	/// <summary>
	/// Every one-shot request method below casts the returned thread to
	/// TElSimpleSAMLSPServerSessionThread, so returning any other type here would make those casts
	/// throw.
	/// </summary>
	protected internal override SBTCPServer.TElTCPServerClientThread CreateSessionThread()
	{
		SBTCPServer.TElTCPServerClientThread tmpRef = new TElSimpleSAMLSPServerSessionThread();
	     return tmpRef;
	}
	
	/// <summary>
	/// Re-raises the provider's metadata-prepared event with this server as the sender. Abort is
	/// passed by ref, so a handler that sets it changes the provider's value; with no handler
	/// attached, Abort keeps whatever the provider passed in.
	/// </summary>
	protected internal void HandleMetadataPrepared( object Sender,  SBXMLSAMLMetadata.TElSAMLMetadata Metadata, ref bool Abort)
	{
		if (FOnMetadataPrepared != null)
		{
			FOnMetadataPrepared((SBSAMLServiceProvider.TElSimpleSAMLSPServer) (this), (SBXMLSAMLMetadata.TElSAMLMetadata) (Metadata), ref Abort);
		}
	}
	
	/// <summary>
	/// Subscribes HandleMetadataPrepared before returning, so the provider's metadata-prepared
	/// event reaches handlers attached to this server.
	/// </summary>
	protected internal override SBXMLSAMLCommon.TElSAMLBaseProvider CreateProviderConfig()
	{
		SBXMLSAMLCommon.TElSAMLBaseProvider tmpRef = new TElSAMLServiceProvider();
	     ((TElSAMLServiceProvider) tmpRef).OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
	     return tmpRef;
	}
	
	/// <summary>
	/// Every line casts FProviderConfig, so by the time base() returns it must already hold the
	/// TElSAMLServiceProvider built by CreateProviderConfig. The defaults put the service endpoints
	/// under relative /sp/ paths, leave both source IDs empty with AutoIDPSourceID on, turn every
	/// signing flag off, and allow identifier creation.
	/// </summary>
	public TElSimpleSAMLSPServer()  : base()
	{
		((TElSAMLServiceProvider) FProviderConfig).AssertionConsumerService = "/sp/AssertionConsumerService";
		((TElSAMLServiceProvider) FProviderConfig).SingleLogoutService = "/sp/SingleLogoutService";
		((TElSAMLServiceProvider) FProviderConfig).ArtifactResolutionService = "/sp/ArtifactResolutionService";
		((TElSAMLServiceProvider) FProviderConfig).LogoutPage = "/sp/logout";
		((TElSAMLServiceProvider) FProviderConfig).SendBufferSize = 1048576;
		((TElSAMLServiceProvider) FProviderConfig).ServerName = "SecureBlackbox SAML SP";
		((TElSAMLServiceProvider) FProviderConfig).RedirectOnLogoutPage = SBStrUtils.__Global.EmptyString;
		((TElSAMLServiceProvider) FProviderConfig).IDPSourceID = SBUtils.__Global.EmptyArray();
		((TElSAMLServiceProvider) FProviderConfig).SourceID = SBUtils.__Global.EmptyArray();
		((TElSAMLServiceProvider) FProviderConfig).AutoIDPSourceID = true;
		((TElSAMLServiceProvider) FProviderConfig).RedirectToSuppliedResource = true;
		((TElSAMLServiceProvider) FProviderConfig).PreferredIDPToSPBinding = 16;
		((TElSAMLServiceProvider) FProviderConfig).AssertionConsumerServiceBindings = 56;
		((TElSAMLServiceProvider) FProviderConfig).RequireAuthnContextClass = SBStrUtils.__Global.EmptyString;
		((TElSAMLServiceProvider) FProviderConfig).SignAuthnRequests = false;
		((TElSAMLServiceProvider) FProviderConfig).SignLogoutRequests = false;
		((TElSAMLServiceProvider) FProviderConfig).SignArtifactResolveRequests = false;
		((TElSAMLServiceProvider) FProviderConfig).WantAssertionsSigned = false;
		((TElSAMLServiceProvider) FProviderConfig).IDPAllowCreateIdentifier = true;
		((TElSAMLServiceProvider) FProviderConfig).UseZeroIndexForDefaultServices = false;
	}
	
	/// <summary>
	/// Adds nothing beyond the base cleanup.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
	}
	
	/// <summary>
	/// The provider reports failure through its bool result; this turns false into an
	/// EElSAMLSPError with code 749570, so callers only see failures as exceptions.
	/// </summary>
	public override void SaveMetadata(System.IO.Stream Strm)
	{
		if (!((TElSAMLServiceProvider) FProviderConfig).SaveMetadata(Strm))
		{
			throw new EElSAMLSPError((int) 749570, (string) ("Failed to save the SP metadata"));
		}
	}
	
	/// <summary>
	/// Builds a fresh metadata object in the inherited FMetadata field. If
	/// IDPMetaSigningCertificate is set, a signature handler carrying it is attached before
	/// LoadFromStream, so the certificate must be set before this call. The provider's Metadata is
	/// assigned only after loading, so a parse failure leaves the previous provider metadata in
	/// place.
	/// </summary>
	public void LoadIDPMetadata(System.IO.Stream Strm)
	{
		FMetadata = new SBXMLSAMLMetadata.TElSAMLMetadata(true);
		try
		{
			if (((TElSAMLServiceProvider) FProviderConfig).IDPMetaSigningCertificate != null)
			{
				// The handler is created only when a certificate is present; with none, the
				// metadata loads without a handler.
				FMetadata.Handler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
				((TElSAMLSignatureHandler) FMetadata.Handler).Certificate = ((TElSAMLServiceProvider) FProviderConfig).IDPMetaSigningCertificate;
			}
			// Loading runs after any handler is attached, so any check using the certificate can
			// apply during this call.
			FMetadata.LoadFromStream(Strm);
			((TElSAMLServiceProvider) FProviderConfig).Metadata = FMetadata;
		}
		catch (System.Exception E)
		{
			{
				// FreeAndNil takes an object by ref, so the typed field is copied into a local,
				// freed and nulled, and then copied back. After a failure FMetadata is null.
				object __ref = FMetadata;
				SBUtils.__Global.FreeAndNil(ref __ref);
				FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata) __ref;
			}
			// Rethrows the original exception after cleanup, so callers still see why loading
			// failed.
			throw ;
		}
	}
	
	public void LoadIDPMetadata(string FileName)
	{
		// Opened read-only while still letting other readers share the file. If the constructor
		// throws because the file is missing, that happens before the try, so there is nothing to
		// free.
		System.IO.FileStream Strm = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
		try
		{
			// Delegates to the stream overload, so the signing-certificate and rollback rules
			// above apply to files as well.
			LoadIDPMetadata((System.IO.Stream) (Strm));
		}
		finally
		{
			{
				// Runs on both success and failure, so the file handle is released even when
				// parsing throws.
				object __ref = Strm;
				SBUtils.__Global.FreeAndNil(ref __ref);
				Strm = (System.IO.FileStream) __ref;
			}
		}
	}
	
	/// <summary>
	/// The metadata object is temporary: ConfigureFromSPMetadata copies what it needs into the
	/// provider, and the finally block always frees the object, so none of it is kept as Metadata.
	/// </summary>
	public void LoadSPMetadata(System.IO.Stream Strm)
	{
		SBXMLSAMLMetadata.TElSAMLMetadata Metadata = new SBXMLSAMLMetadata.TElSAMLMetadata(true);
		try
		{
			Metadata.LoadFromStream(Strm);
			((TElSAMLServiceProvider) FProviderConfig).ConfigureFromSPMetadata((SBXMLSAMLMetadata.TElSAMLMetadata) (Metadata));
		}
		finally
		{
			{
				object __ref = Metadata;
				SBUtils.__Global.FreeAndNil(ref __ref);
				Metadata = (SBXMLSAMLMetadata.TElSAMLMetadata) __ref;
			}
		}
	}
	
	public void LoadSPMetadata(string FileName)
	{
		// Same file-handling pattern as the IDP overload: read-only access with shared read, and
		// the stream is freed in the finally block.
		System.IO.FileStream Strm = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
		try
		{
			LoadSPMetadata((System.IO.Stream) (Strm));
		}
		finally
		{
			{
				object __ref = Strm;
				SBUtils.__Global.FreeAndNil(ref __ref);
				Strm = (System.IO.FileStream) __ref;
			}
		}
	}
	
	/// <summary>
	/// Result starts as srprUnknown, and that is what the caller receives if transport creation,
	/// Setup or the provider call throws. The exception goes to HandleException instead of
	/// propagating, so a caller must check the result instead of catching. The outer finally frees
	/// the temporary thread on both paths.
	/// </summary>
	public SBXMLSAMLCommon.TSBSAMLRequestProcessingResult InitiateAuth(long ConnectionID, ref string SessionID, int SSOServiceIndex, string NameIDFormat, string RelayState, ref byte[] Response, ref bool Redirect)
	{
		SBXMLSAMLCommon.TSBSAMLRequestProcessingResult Result = SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srprUnknown;
		SBTCPServer.TElTCPServerClientThread sessionThread = CreateSessionThread();
		try
		{
			// Owner and ConnectionId are set before CreateTransport and Setup, so both are already
			// in place when those run.
			sessionThread.Owner = this;
			sessionThread.ConnectionId = ConnectionID;
			try
			{
				// CreateTransport runs before Setup, the same order used in all five one-shot
				// methods.
				SBBaseClasses.TElTransportControlBase transport = ((TElSimpleSAMLSPServerSessionThread) sessionThread).CreateTransport();
				((TElSimpleSAMLSPServerSessionThread) sessionThread).Setup();
				// The transport is cast to TElSAMLServiceProvider, so CreateTransport must return
				// that type. SessionID, Response and Redirect are passed by ref and come back
				// holding whatever the provider wrote.
				Result = ((TElSAMLServiceProvider) transport).InitiateAuth(ref SessionID, SSOServiceIndex, NameIDFormat, RelayState, ref Response, ref Redirect);
			}
			catch (Exception E)
			{
				// The early return still passes through the outer finally, so the thread is freed
				// before the method exits.
				HandleException( E);
				return Result;
			}
		}
		finally
		{
			{
				object __ref = sessionThread;
				SBUtils.__Global.FreeAndNil(ref __ref);
				sessionThread = (SBTCPServer.TElTCPServerClientThread) __ref;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Same temporary-thread pattern as InitiateAuth. SLOServiceIndex, NameID and SessionIndex go
	/// to the provider unchanged, and a caught exception yields srprUnknown.
	/// </summary>
	public SBXMLSAMLCommon.TSBSAMLRequestProcessingResult InitiateLogout(long ConnectionID, ref string SessionID, int SLOServiceIndex, string RelayState, string NameID, string SessionIndex, ref byte[] Response, ref bool Redirect)
	{
		SBXMLSAMLCommon.TSBSAMLRequestProcessingResult Result = SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srprUnknown;
		SBTCPServer.TElTCPServerClientThread sessionThread = CreateSessionThread();
		try
		{
			sessionThread.Owner = this;
			sessionThread.ConnectionId = ConnectionID;
			try
			{
				SBBaseClasses.TElTransportControlBase transport = ((TElSimpleSAMLSPServerSessionThread) sessionThread).CreateTransport();
				((TElSimpleSAMLSPServerSessionThread) sessionThread).Setup();
				// The ref parameters carry the provider's session ID, response bytes and redirect
				// flag back to the caller.
				Result = ((TElSAMLServiceProvider) transport).InitiateLogout(ref SessionID, SLOServiceIndex, RelayState, NameID, SessionIndex, ref Response, ref Redirect);
			}
			catch (Exception E)
			{
				HandleException( E);
				return Result;
			}
		}
		finally
		{
			{
				object __ref = sessionThread;
				SBUtils.__Global.FreeAndNil(ref __ref);
				sessionThread = (SBTCPServer.TElTCPServerClientThread) __ref;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Unlike the other one-shot methods this returns raw bytes, and a caught exception yields null
	/// instead of a result code.
	/// </summary>
	public byte[] ProcessGenericRequest(long ConnectionID, byte[] Request)
	{
		byte[] Result = null;
		SBTCPServer.TElTCPServerClientThread sessionThread = CreateSessionThread();
		try
		{
			sessionThread.Owner = this;
			sessionThread.ConnectionId = ConnectionID;
			try
			{
				SBBaseClasses.TElTransportControlBase transport = ((TElSimpleSAMLSPServerSessionThread) sessionThread).CreateTransport();
				((TElSimpleSAMLSPServerSessionThread) sessionThread).Setup();
				// Passes the request bytes unchanged and returns exactly what the provider
				// produces.
				Result = ((TElSAMLServiceProvider) transport).ProcessGenericRequest(Request);
			}
			catch (Exception E)
			{
				HandleException( E);
				return Result;
			}
		}
		finally
		{
			{
				object __ref = sessionThread;
				SBUtils.__Global.FreeAndNil(ref __ref);
				sessionThread = (SBTCPServer.TElTCPServerClientThread) __ref;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Same temporary-thread pattern; the request bytes go to the provider, and srprUnknown is
	/// returned if anything in the try throws.
	/// </summary>
	public SBXMLSAMLCommon.TSBSAMLRequestProcessingResult ProcessAssertion(long ConnectionID, ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect)
	{
		SBXMLSAMLCommon.TSBSAMLRequestProcessingResult Result = SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srprUnknown;
		SBTCPServer.TElTCPServerClientThread sessionThread = CreateSessionThread();
		try
		{
			sessionThread.Owner = this;
			sessionThread.ConnectionId = ConnectionID;
			try
			{
				SBBaseClasses.TElTransportControlBase transport = ((TElSimpleSAMLSPServerSessionThread) sessionThread).CreateTransport();
				((TElSimpleSAMLSPServerSessionThread) sessionThread).Setup();
				Result = ((TElSAMLServiceProvider) transport).ProcessAssertion(ref SessionID, Request, ref Response, ref Redirect);
			}
			catch (Exception E)
			{
				HandleException( E);
				return Result;
			}
		}
		finally
		{
			{
				object __ref = sessionThread;
				SBUtils.__Global.FreeAndNil(ref __ref);
				sessionThread = (SBTCPServer.TElTCPServerClientThread) __ref;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Same temporary-thread pattern as ProcessAssertion, but for logout requests; SessionID,
	/// Response and Redirect are updated by ref.
	/// </summary>
	public SBXMLSAMLCommon.TSBSAMLRequestProcessingResult ProcessLogoutRequest(long ConnectionID, ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect)
	{
		SBXMLSAMLCommon.TSBSAMLRequestProcessingResult Result = SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srprUnknown;
		SBTCPServer.TElTCPServerClientThread sessionThread = CreateSessionThread();
		try
		{
			sessionThread.Owner = this;
			sessionThread.ConnectionId = ConnectionID;
			try
			{
				SBBaseClasses.TElTransportControlBase transport = ((TElSimpleSAMLSPServerSessionThread) sessionThread).CreateTransport();
				((TElSimpleSAMLSPServerSessionThread) sessionThread).Setup();
				Result = ((TElSAMLServiceProvider) transport).ProcessLogoutRequest(ref SessionID, Request, ref Response, ref Redirect);
			}
			catch (Exception E)
			{
				HandleException( E);
				return Result;
			}
		}
		finally
		{
			{
				object __ref = sessionThread;
				SBUtils.__Global.FreeAndNil(ref __ref);
				sessionThread = (SBTCPServer.TElTCPServerClientThread) __ref;
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Returns whatever int the provider returns for the added endpoint, unchanged; the Add methods
	/// for the other three endpoint lists behave the same way.
	/// </summary>
	public int AddIDPSingleSignOnService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
	{
		int Result;
		Result = ((TElSAMLServiceProvider) FProviderConfig).AddIDPSingleSignOnService(Endpoint);
		return Result;
	}
	
	public int AddIDPSingleLogoutService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
	{
		int Result;
		Result = ((TElSAMLServiceProvider) FProviderConfig).AddIDPSingleLogoutService(Endpoint);
		return Result;
	}
	
	public int AddIDPArtifactResolutionService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
	{
		int Result;
		Result = ((TElSAMLServiceProvider) FProviderConfig).AddIDPArtifactResolutionService(Endpoint);
		return Result;
	}
	
	public int AddIDPAttributeQueryService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
	{
		int Result;
		Result = ((TElSAMLServiceProvider) FProviderConfig).AddIDPAttributeQueryService(Endpoint);
		return Result;
	}
	
	/// <summary>
	/// Forwards the index to the provider; the other Remove methods do the same for their own
	/// lists.
	/// </summary>
	public void RemoveIDPSingleSignOnService(int Index)
	{
		((TElSAMLServiceProvider) FProviderConfig).RemoveIDPSingleSignOnService((int) (Index));
	}
	
	public void RemoveIDPSingleLogoutService(int Index)
	{
		((TElSAMLServiceProvider) FProviderConfig).RemoveIDPSingleLogoutService((int) (Index));
	}
	
	public void RemoveIDPArtifactResolutionService(int Index)
	{
		((TElSAMLServiceProvider) FProviderConfig).RemoveIDPArtifactResolutionService((int) (Index));
	}
	
	public void RemoveIDPAttributeQueryService(int Index)
	{
		((TElSAMLServiceProvider) FProviderConfig).RemoveIDPAttributeQueryService((int) (Index));
	}
	
	
	/// <summary>
	/// IndexerName gives this indexer the name IDPSingleSignOnServices for other .NET languages,
	/// while C# callers write server[i].
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("IDPSingleSignOnServices")]
	public SBXMLSAMLMetadata.TElSAMLEndpoint this[int Index]{
	    get{
	     SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = GetIDPSingleSignOnService(Index);

	     return tmpRef;
	      }
    }
	
	/// <summary>
	/// SpecialName, together with the get_ prefix, lets languages that support named indexed
	/// properties treat this as the getter of IDPSingleLogoutServices; C# calls it as an ordinary
	/// method.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public SBXMLSAMLMetadata.TElSAMLEndpoint get_IDPSingleLogoutServices(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = GetIDPSingleLogoutService(Index);
	     return tmpRef;
	}
	
	/// <summary>
	/// Same named-indexed-property pattern, for artifact resolution endpoints.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public SBXMLSAMLMetadata.TElSAMLEndpoint get_IDPArtifactResolutionServices(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = GetIDPArtifactResolutionService(Index);
	     return tmpRef;
	}
	
	/// <summary>
	/// Same named-indexed-property pattern, for attribute query endpoints.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public SBXMLSAMLMetadata.TElSAMLEndpoint get_IDPAttributeQueryServices(int Index)
	{
		SBXMLSAMLMetadata.TElSAMLEndpoint tmpRef = GetIDPAttributeQueryService(Index);
	     return tmpRef;
	}
	
	/// <summary>
	/// Read-only counts; endpoints are changed through the Add and Remove methods.
	/// </summary>
	public int IDPSingleSignOnServiceCount{
	    get{
	     int tmpRef = GetIDPSingleSignOnServiceCount();

	     return tmpRef;
	      }
    }
	
	public int IDPSingleLogoutServiceCount{
	    get{
	     int tmpRef = GetIDPSingleLogoutServiceCount();

	     return tmpRef;
	      }
    }
	
	public int IDPArtifactResolutionServiceCount{
	    get{
	     int tmpRef = GetIDPArtifactResolutionServiceCount();

	     return tmpRef;
	      }
    }
	
	public int IDPAttributeQueryServiceCount{
	    get{
	     int tmpRef = GetIDPAttributeQueryServiceCount();

	     return tmpRef;
	      }
    }
	
	/// <summary>
	/// Public wrapper over Get/SetSourceID, so reads and writes go straight to the provider.
	/// </summary>
	public byte[] SourceID{
	    get{
	     byte[] tmpRef = GetSourceID();

	     return tmpRef;
	      }
	    set{
	          	SetSourceID(value);
	      }
    }
	
	public byte[] IDPSourceID{
	    get{
	     byte[] tmpRef = GetIDPSourceID();

	     return tmpRef;
	      }
	    set{
	          	SetIDPSourceID(value);
	      }
    }
	
	/// <summary>
	/// Defaults to true from the constructor.
	/// </summary>
	public bool AutoIDPSourceID{
	    get{
	     bool tmpRef = GetAutoIDPSourceID();

	     return tmpRef;
	      }
	    set{
	          	SetAutoIDPSourceID(value);
	      }
    }
	
	/// <summary>
	/// No setter here: the value normally comes from LoadIDPMetadata, which assigns it only after a
	/// successful load.
	/// </summary>
	public SBXMLSAMLMetadata.TElSAMLMetadata Metadata{
	    get{
	     SBXMLSAMLMetadata.TElSAMLMetadata tmpRef = GetMetadata();

	     return tmpRef;
	      }
    }
	
	/// <summary>
	/// Returns the local FSPMetadata field rather than anything held by the provider.
	/// </summary>
	public SBXMLSAMLMetadata.TElSAMLMetadata SPMetadata{
	    get{
	     SBXMLSAMLMetadata.TElSAMLMetadata tmpRef = GetSPMetadata();

	     return tmpRef;
	      }
    }
	
	public bool UseZeroIndexForDefaultServices{
	    get{
	     bool tmpRef = GetUseZeroIndexForDefaultServices();

	     return tmpRef;
	      }
	    set{
	          	SetUseZeroIndexForDefaultServices(value);
	      }
    }
	
	/// <summary>
	/// The getter's declared type spells out the SBSAMLServiceProvider namespace, but it is the
	/// same TElSAMLCustomOneTimeUseCache type the property exposes.
	/// </summary>
	public TElSAMLCustomOneTimeUseCache AssertionsOneTimeUseCache{
	    get{
	     SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache tmpRef = GetAssertionsOneTimeUseCache();

	     return tmpRef;
	      }
	    set{
	          	SetAssertionsOneTimeUseCache(value);
	      }
    }
	
	/// <summary>
	/// Short-valued setting, passed to and from the provider unchanged.
	/// </summary>
	public short PreferredIDPToSPBinding{
	    get{
	     short tmpRef = GetPreferredIDPToSPBinding();

	     return tmpRef;
	      }
	    set{
	          	SetPreferredIDPToSPBinding(value);
	      }
    }
	
	/// <summary>
	/// Public name for the provider's AssertionConsumerServiceBindings, reached through the shorter
	/// GetACSBindings/SetACSBindings pair.
	/// </summary>
	public short AssertionConsumerServiceBindings{
	    get{
	     short tmpRef = GetACSBindings();

	     return tmpRef;
	      }
	    set{
	          	SetACSBindings(value);
	      }
    }
	
	public string AssertionConsumerService{
	    get{
	     string tmpRef = GetACS();

	     return tmpRef;
	      }
	    set{
	          	SetACS(value);
	      }
    }
	
	public string LogoutPage{
	    get{
	     string tmpRef = GetLogoutPage();

	     return tmpRef;
	      }
	    set{
	          	SetLogoutPage(value);
	      }
    }
	
	public string Issuer{
	    get{
	     string tmpRef = GetIssuer();

	     return tmpRef;
	      }
	    set{
	          	SetIssuer(value);
	      }
    }
	
	public int SendBufferSize{
	    get{
	     int tmpRef = GetSendBufferSize();

	     return tmpRef;
	      }
	    set{
	          	SetSendBufferSize(value);
	      }
    }
	
	public SBPublicKeyCrypto.TElPublicKeyMaterial IDPSigningKey{
	    get{
	     SBPublicKeyCrypto.TElPublicKeyMaterial tmpRef = GetIDPSigningKey();

	     return tmpRef;
	      }
	    set{
	          	SetIDPSigningKey(value);
	      }
    }
	
	public SBX509.TElX509Certificate IDPSigningCertificate{
	    get{
	     SBX509.TElX509Certificate tmpRef = GetIDPSigningCertificate();

	     return tmpRef;
	      }
	    set{
	          	SetIDPSigningCertificate(value);
	      }
    }
	
	public SBX509.TElX509Certificate IDPEncryptionCertificate{
	    get{
	     SBX509.TElX509Certificate tmpRef = GetIDPEncryptionCertificate();

	     return tmpRef;
	      }
	    set{
	          	SetIDPEncryptionCertificate(value);
	      }
    }
	
	public SBX509.TElX509Certificate IDPMetaSigningCertificate{
	    get{
	     SBX509.TElX509Certificate tmpRef = GetIDPMetaSigningCertificate();

	     return tmpRef;
	      }
	    set{
	          	SetIDPMetaSigningCertificate(value);
	      }
    }
	
	public bool IDPAllowCreateIdentifier{
	    get{
	     bool tmpRef = GetIDPAllowCreateIdentifier();

	     return tmpRef;
	      }
	    set{
	          	SetIDPAllowCreateIdentifier(value);
	      }
    }
	
	public SBStringList.TElStringList IDPNameIDFormats{
	    get{
	     SBStringList.TElStringList tmpRef = GetIDPNameIDFormats();

	     return tmpRef;
	      }
    }
	
	public int IDPNameIDFormatIndex{
	    get{
	     int tmpRef = GetIDPNameIDFormatIndex();

	     return tmpRef;
	      }
	    set{
	          	SetIDPNameIDFormatIndex(value);
	      }
    }
	
	/// <summary>
	/// Plain string passed to the provider unchanged; nothing here checks it against
	/// IDPNameIDFormats.
	/// </summary>
	public string IDPPreferredNameIDFormat{
	    get{
	     string tmpRef = GetIDPPreferredNameIDFormat();

	     return tmpRef;
	      }
	    set{
	          	SetIDPPreferredNameIDFormat(value);
	      }
    }
	
	public bool SignAuthnRequests{
	    get{
	     bool tmpRef = GetSignAuthnRequests();

	     return tmpRef;
	      }
	    set{
	          	SetSignAuthnRequests(value);
	      }
    }
	
	public bool SignLogoutRequests{
	    get{
	     bool tmpRef = GetSignLogoutRequests();

	     return tmpRef;
	      }
	    set{
	          	SetSignLogoutRequests(value);
	      }
    }
	
	public bool SignArtifactResolveRequests{
	    get{
	     bool tmpRef = GetSignArtifactResolveRequests();

	     return tmpRef;
	      }
	    set{
	          	SetSignArtifactResolveRequests(value);
	      }
    }
	
	public bool WantAssertionsSigned{
	    get{
	     bool tmpRef = GetWantAssertionsSigned();

	     return tmpRef;
	      }
	    set{
	          	SetWantAssertionsSigned(value);
	      }
    }
	
	public string RedirectOnLogoutPage{
	    get{
	     string tmpRef = GetRedirectOnLogoutPage();

	     return tmpRef;
	      }
	    set{
	          	SetRedirectOnLogoutPage(value);
	      }
    }
	
	/// <summary>
	/// Unlike its neighbours, this goes through the inherited GetArtifactStorage/SetArtifactStorage
	/// accessors instead of casting FProviderConfig in this class.
	/// </summary>
	public SBXMLSAMLCommon.TElCustomArtifactStorage ArtifactStorage{
	    get{
	     SBXMLSAMLCommon.TElCustomArtifactStorage tmpRef = GetArtifactStorage();

	     return tmpRef;
	      }
	    set{
	          	SetArtifactStorage(value);
	      }
    }
	
	public bool RedirectToSuppliedResource{
	    get{
	     bool tmpRef = GetRedirectToSuppliedResource();

	     return tmpRef;
	      }
	    set{
	          	SetRedirectToSuppliedResource(value);
	      }
    }
	
	public string IDPEntityID{
	    get{
	     string tmpRef = GetIDPEntityID();

	     return tmpRef;
	      }
	    set{
	          	SetIDPEntityID(value);
	      }
    }
	
	/// <summary>
	/// Each event adds to and removes from its backing field, so a removed handler stops being part
	/// of the stored delegate.
	/// </summary>
	public event SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse{
	    add{ FOnBeforeHTTPSClientUse += value; }
	    remove{ FOnBeforeHTTPSClientUse -= value; }
    }
	
	/// <summary>
	/// Stored in FOnChangeSessionStage, typed with this namespace's
	/// TSBSAMLChangeSPSessionStageEvent.
	/// </summary>
	public event SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent OnChangeSessionStage{
	    add{ FOnChangeSessionStage += value; }
	    remove{ FOnChangeSessionStage -= value; }
    }
	
	/// <summary>
	/// The five resource events each store into their own field, so handlers for requested, open,
	/// read, write and close are attached separately.
	/// </summary>
	public event SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent OnResourceRequested{
	    add{ FOnResourceRequested += value; }
	    remove{ FOnResourceRequested -= value; }
    }
	
	public event SBXMLSAMLCommon.TSBSAMLResourceOpenEvent OnResourceOpen{
	    add{ FOnResourceOpen += value; }
	    remove{ FOnResourceOpen -= value; }
    }
	
	public event SBXMLSAMLCommon.TSBSAMLResourceReadEvent OnResourceRead{
	    add{ FOnResourceRead += value; }
	    remove{ FOnResourceRead -= value; }
    }
	
	public event SBXMLSAMLCommon.TSBSAMLResourceWriteEvent OnResourceWrite{
	    add{ FOnResourceWrite += value; }
	    remove{ FOnResourceWrite -= value; }
    }
	
	public event SBXMLSAMLCommon.TSBSAMLResourceCloseEvent OnResourceClose{
	    add{ FOnResourceClose += value; }
	    remove{ FOnResourceClose -= value; }
    }
	
	/// <summary>
	/// Stored in FOnChooseMetadataIDPDescriptor, typed with the metadata library's
	/// descriptor-choice delegate.
	/// </summary>
	public event SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent OnChooseMetadataIDPDescriptor{
	    add{ FOnChooseMetadataIDPDescriptor += value; }
	    remove{ FOnChooseMetadataIDPDescriptor -= value; }
    }
	
	public event SBSAMLServiceProvider.TSBSAMLChooseNameIDPolicyEvent OnChooseNameIDPolicy{
	    add{ FOnChooseNameIDPolicy += value; }
	    remove{ FOnChooseNameIDPolicy -= value; }
    }
	
	public event SBXMLSAMLCommon.TSBSAMLResponderErrorEvent OnResponderError{
	    add{ FOnResponderError += value; }
	    remove{ FOnResponderError -= value; }
    }
	
	/// <summary>
	/// The service-provider-specific events use delegate types from this namespace rather than the
	/// common SAML library.
	/// </summary>
	public event SBSAMLServiceProvider.TSBSAMLSPAssertionReceivedEvent OnAssertionReceived{
	    add{ FOnAssertionReceived += value; }
	    remove{ FOnAssertionReceived -= value; }
    }
	
	public event SBSAMLServiceProvider.TSBSAMLSPAuthnRequestPreparedEvent OnAuthnRequestPrepared{
	    add{ FOnAuthnRequestPrepared += value; }
	    remove{ FOnAuthnRequestPrepared -= value; }
    }
	
	public event SBSAMLServiceProvider.TSBSAMLSPLogoutRequestPreparedEvent OnLogoutRequestPrepared{
	    add{ FOnLogoutRequestPrepared += value; }
	    remove{ FOnLogoutRequestPrepared -= value; }
    }
	
	public event SBSAMLServiceProvider.TSBSAMLSPLogoutCompletedEvent OnLogoutCompleted{
	    add{ FOnLogoutCompleted += value; }
	    remove{ FOnLogoutCompleted -= value; }
    }
	
	public event SBSAMLServiceProvider.TSBSAMLSPLogoutResponseReceivedEvent OnLogoutResponseReceived{
	    add{ FOnLogoutResponseReceived += value; }
	    remove{ FOnLogoutResponseReceived -= value; }
    }
	
}
}
