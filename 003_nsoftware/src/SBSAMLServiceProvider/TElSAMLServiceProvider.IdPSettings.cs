/*
 * Implements the service-provider half of SAML 2.0 on top of an embedded HTTP(S) server, and
 * manages the IdP endpoint lists, keys, certificates and metadata it talks to. The constructor
 * creates the server, routes its events to the Do* handlers and fills in default endpoint paths
 * and binding masks. LoadIDPMetadata or SetMetadata fills the IdP side through
 * ConfigureFromIdPMetadata, and SaveMetadata publishes the SP side built from the same fields.
 * GetIDPSSO and GetIDPSLO pick IdP endpoints by explicit index, preferred binding or priority.
 * Destroy frees what the constructor and setters allocated, honouring the FOwnMetadata and
 * FOwnLists ownership flags.
 */
using System;
using System.IO;

namespace SBSAMLServiceProvider
{

	using SBX509 = SBX509;

	using TSBSAMLResponseStatusCodeEvent = SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent;
	using TSBSAMLAccessLevel = SBXMLSAMLCommon.TSBSAMLAccessLevel;

	/// <summary>
	/// <para>SAML 2.0 Service Provider implementation.</para>
	/// </summary>
	/// <remarks>
	/// <para>This class implements the Service Provider (SP) aspect of SAML 2.0. </para>
	/// <para>It runs its own HTTP(S) server and derives from the <see cref="TElSAMLBaseProvider"/> class.</para>
	/// </remarks>
	public partial class TElSAMLServiceProvider : SBXMLSAMLCommon.TElSAMLBaseProvider
	{
		/// <summary>
		/// Returns FSourceID when it is non-empty; otherwise derives an ID from the endpoint URL
		/// composed of FURL and FMetadataURL, the same URL SaveMetadata writes as EntityID. The
		/// derived value is recomputed on each call and never stored.
		/// </summary>
		protected internal byte[] GetSourceID()
		{
			byte[] b = FSourceID;
			int c;
			if (b != null)
				c = b.Length;
			else
				c = 0;
			if (c == 0)
				return SBXMLSAMLCommon.__Global.CalculateSourceID(SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL));
			else
				return FSourceID;
		}

		protected internal void SetSourceID(byte[] Value)
		{
			FSourceID = SBStrUtils.__Global.SBCopy(Value);
		}



		/// <summary>
		/// Derives the IdP source ID from FIDPEntityID only when FAutoIDPSourceID is on and no ID
		/// is set yet, so an ID given through SetIDPSourceID is kept. The dumper step then logs the
		/// resulting bytes.
		/// </summary>
		protected internal void CalculateIDPSourceID()
		{
			TElSAMLServiceProvider p = this;
			bool c;
			// c ends up true only for "auto mode and empty (or null) ID"; in every other case the
			// existing value stays.
			if ((FAutoIDPSourceID))
			{
				byte[] a = FIDPSourceID;
				int b;
				if (a != null)
					b = a.Length;
				else
					b = 0;
				c = (b == 0);
			}
			else
				c = false;
			if ((c))
			{
				FIDPSourceID = SBXMLSAMLCommon.__Global.CalculateSourceID(FIDPEntityID);
			}
			// Debug output happens only when a dumper exists and its level is not ddlNone; a null
			// ID is logged with length 0.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, p.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CalculateIDPSourceID", "FIDPSourceID:");
				SBDumper.TElDumper e = SBDumper.__Global.Dumper();
				int f = (int)SBDumper.TSBDumperDetailLevel.ddlDebug;
				string g = p.InternalObjectID;
				string h = "SAMLSP";
				string i = "SBSAMLServiceProvider";
				string j = "TElSAMLServiceProvider";
				string k = "CalculateIDPSourceID";
				byte[] l = FIDPSourceID;
				int m = 0;
				byte[] n = FIDPSourceID;
				int o;
				if (n != null)
					o = n.Length;
				else
					o = 0;
				e.WriteBinary((SBDumper.TSBDumperDetailLevel)f, g, h, i, j, k, l, m, o);
			}
		}

		/// <summary>
		/// A valid SSOServiceIndex returns that entry directly; any other index, such as -1, falls
		/// through to a search over all SSO endpoints.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPSSO(int SSOServiceIndex, short PreferredBinding)
		{

			if ((SSOServiceIndex >= 0) && (SSOServiceIndex < FIDPSingleSignOnServices.Count))
			{
				return FIDPSingleSignOnServices[SSOServiceIndex] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			}
			int a, b;
			SBXMLSAMLMetadata.TElSAMLEndpoint c, d, e;
			// b holds the highest priority seen so far, c the endpoint with that priority, and d
			// the first endpoint whose binding equals PreferredBinding.
			b = -1;
			c = null;
			d = null;
			int f = FIDPSingleSignOnServices.Count - 1;
			a = 0;
			// The guard skips the loop for an empty list, so c and d stay null and null is
			// returned.
			if (a <= f)
			{
				f++;
				do
				{
					// A PreferredBinding of 1 turns off binding matching, leaving only the
					// priority choice.
					if ((PreferredBinding != 1) && (d == null) && ((FIDPSingleSignOnServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == PreferredBinding))
					{
						d = FIDPSingleSignOnServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					}
					// The strict > keeps the earliest endpoint among equal priorities, and c ==
					// null makes the first entry the initial candidate. Example: priorities 0, 5,
					// 5 give index 1.
					if (((FIDPSingleSignOnServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Priority > b || c == null))
					{
						b = (FIDPSingleSignOnServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Priority;
						c = FIDPSingleSignOnServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					}
					a++;
				}
				while (a != f);
			}
			// A binding match wins over the priority pick; with priorities 0, 5, 5 and only entry
			// 2 matching PreferredBinding, entry 2 is returned.
			if ((b != -1) && (c != null) && (d != null))
			{
				e = d;
			}
			else
				e = c;
			return e;
		}

		/// <summary>
		/// Same selection as GetIDPSSO, applied to the IdP single-logout endpoints: valid index
		/// first, then first preferred-binding match, then highest priority.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPSLO(int SLOServiceIndex, short PreferredBinding)
		{

			if ((SLOServiceIndex >= 0) && (SLOServiceIndex < FIDPSingleLogoutServices.Count))
			{
				return FIDPSingleLogoutServices[SLOServiceIndex] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			}
			int a, b;
			SBXMLSAMLMetadata.TElSAMLEndpoint c, d, e;
			b = -1;
			c = null;
			d = null;
			int f = FIDPSingleLogoutServices.Count - 1;
			a = 0;
			if (a <= f)
			{
				f++;
				do
				{
					if ((PreferredBinding != 1) && (d == null) && ((FIDPSingleLogoutServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == PreferredBinding))
					{
						d = FIDPSingleLogoutServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					}
					if (((FIDPSingleLogoutServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Priority > b || c == null))
					{
						b = (FIDPSingleLogoutServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Priority;
						c = FIDPSingleLogoutServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					}
					a++;
				}
				while (a != f);
			}
			if ((b != -1) && (c != null) && (d != null))
			{
				e = d;
			}
			else
				e = c;
			return e;
		}

		/// <summary>
		/// Returns the first artifact-resolution endpoint whose binding equals Binding exactly.
		/// There is no priority fallback, so a binding with no entry yields null, as does an empty
		/// list.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPARS(short Binding)
		{
			int a;
			SBXMLSAMLMetadata.TElSAMLEndpoint b = null;
			int c = FIDPArtifactResolutionServices.Count - 1;
			a = 0;
			if (a <= c)
			{
				c++;
				do
				{
					if ((FIDPArtifactResolutionServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == Binding)
					{
						b = FIDPArtifactResolutionServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint;
						return b;
					}
					a++;
				}
				while (a != c);
			}
			return b;
		}

		/// <summary>
		/// Same exact-binding lookup as GetIDPARS, over the attribute-query endpoints.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPAQS(short Binding)
		{
			int a;
			SBXMLSAMLMetadata.TElSAMLEndpoint b = null;
			int c = FIDPAttributeQueryServices.Count - 1;
			a = 0;
			if (a <= c)
			{
				c++;
				do
				{
					if ((FIDPAttributeQueryServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == Binding)
					{
						b = FIDPAttributeQueryServices[a] as SBXMLSAMLMetadata.TElSAMLEndpoint;
						return b;
					}
					a++;
				}
				while (a != c);
			}
			return b;
		}

		/// <summary>
		/// The four indexed getters return null for an out-of-range index instead of throwing.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPSingleSignOnService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPSingleSignOnServices.Count))
			{
				return FIDPSingleSignOnServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			}
			else
				return null;
		}

		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPSingleLogoutService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPSingleLogoutServices.Count))
			{
				return FIDPSingleLogoutServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			}
			else
				return null;
		}

		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPArtifactResolutionService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPArtifactResolutionServices.Count))
			{
				return FIDPArtifactResolutionServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			}
			else
				return null;
		}

		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint GetIDPAttributeQueryService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPAttributeQueryServices.Count))
			{
				return FIDPAttributeQueryServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			}
			else
				return null;
		}


		/// <summary>
		/// These counts pair with the indexed getters above for iterating each IdP endpoint list.
		/// </summary>
		protected internal int GetIDPSingleLogoutServiceCount()
		{

			int a = FIDPSingleLogoutServices.Count;
			return a;
		}

		protected internal int GetIDPSingleSignOnServiceCount()
		{

			int a = FIDPSingleSignOnServices.Count;
			return a;
		}

		protected internal int GetIDPArtifactResolutionServiceCount()
		{

			int a = FIDPArtifactResolutionServices.Count;
			return a;
		}

		protected internal int GetIDPAttributeQueryServiceCount()
		{

			int a = FIDPAttributeQueryServices.Count;
			return a;
		}


		/// <summary>
		/// The key actually stored is the object returned by Key.Clone(), not Key itself. The
		/// caller keeps its own instance, and this class frees the stored one. Key must be
		/// non-null, because it is cloned.
		/// </summary>
		protected internal void SetIDPSigningKey(SBPublicKeyCrypto.TElPublicKeyMaterial Key)
		{
			// Passing the current key again returns early, before it would be freed and then
			// cloned.
			if (FIDPSigningKey == Key)
			{
				return;
			}
			if (FIDPSigningKey != null)
			{
				object a = FIDPSigningKey;
				SBUtils.__Global.FreeAndNil(ref a);
				FIDPSigningKey = (SBPublicKeyCrypto.TElPublicKeyMaterial)a;
			}
			FIDPSigningKey = Key.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
		}

		protected internal void SetIDPSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPSigningCertificate, Cert);
		}


		protected internal void SetIDPEncryptionCertificate(SBX509.TElX509Certificate Cert)
		{
			SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPEncryptionCertificate, Cert);
		}

		protected internal void SetIDPMetaSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPMetaSigningCertificate, Cert);
		}


		protected internal void SetIDPSourceID(byte[] Value)
		{

			FIDPSourceID = SBStrUtils.__Global.SBCopy(Value);
		}


		/// <summary>
		/// Frees the current metadata only when this class owns it, meaning it was created by
		/// LoadIDPMetadata. The new object stays owned by the caller (FOwnMetadata false), so
		/// Destroy will not free it. The IdP settings are then rebuilt from it.
		/// </summary>
		protected internal void SetMetadata(SBXMLSAMLMetadata.TElSAMLMetadata Meta)
		{
			TElSAMLServiceProvider c = this;
			if ((FMetadata != null) && (FOwnMetadata))
			{
				object a = FMetadata;
				SBUtils.__Global.FreeAndNil(ref a);
				FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)a;
			}

			FMetadata = Meta;
			FOwnMetadata = false;
			c.ConfigureFromIdPMetadata();
		}

		/// <summary>
		/// Sets the HTTP status of the current response and decides whether the session is
		/// destroyed. Codes 400 and 500 start with destroy set to true and the message "Internal
		/// error". FOnResponseStatusCode may change the code, the message and the flag.
		/// </summary>
		protected internal void SetResponseStatus(int Value)
		{


			int a;
			bool b = (Value == 400 || Value == 500);
			a = Value;
			string c = "Internal error";

			if ((FOnResponseStatusCode != null))
			{
				FOnResponseStatusCode(this, ref a, ref c, ref b);
			}
			byte[] d;
			string e = c;
			bool i;
			if ((b))
			{
				string g = e;
				int h;
				if (g != null)
					h = g.Length;
				else
					h = 0;
				i = (h > 0);
			}
			else
				i = false;
			// The message is written as a UTF-8 body only when destroy is set, the message is
			// non-empty and nothing has been written to FResponse yet, so an existing body is
			// never overwritten. Example: 404 with no handler writes no body and keeps the
			// session; 500 writes "Internal error" and destroys it.
			if ((i) && (FResponse.Length == 0))
			{
				d = SBStrUtils.__Global.StrToUTF8(e);
				MemoryStream k = FResponse;
				byte[] l = d;
				int m = 0;
				byte[] n = d;
				int o;
				if (n != null)
					o = n.Length;
				else
					o = 0;
				k.Write(l, m, o);
				SBUtils.__Global.ReleaseArray(ref d);
				SBUtils.__Global.ReleaseString(ref e);
			}
			FCurrentResponse.StatusCode = a;
			FDestroySession = b;
		}

		/// <summary>
		/// When true, Destroy also frees the endpoint objects inside the four IdP lists, not just
		/// the lists themselves.
		/// </summary>
		protected internal bool OwnLists
		{
			get
			{
				return FOwnLists;
			}
			set
			{
				FOwnLists = value;
			}
		}


		/// <summary>
		/// Wires every server event to this class's Do* handlers before any request can arrive. The
		/// server starts with SSLMode off.
		/// </summary>
		public TElSAMLServiceProvider() : base()
		{
			FData = new MemoryStream();
			FResponse = new MemoryStream();
			FHTTPSServer = new SBHTTPSServer.TElHTTPSServer();
			FHTTPSServer.SendForbiddenAuto = false;
			FSendBufferSize = 1024 * 1024;
			FServerName = "SecureBlackbox SAML SP";

			FHTTPSServer.OnRequestHeadersReceived += new SBHTTPSServer.TSBHTTPRequestHeadersEvent(DoRequestHeadersReceived);
			FHTTPSServer.OnData += new SBUtils.TSBDataEvent(DoData);
			FHTTPSServer.OnRequestBodyReceived += new SBHTTPSServer.TSBHTTPRequestBodyEvent(DoRequestBodyReceived);
			FHTTPSServer.OnSend += new SBUtils.TSBSendEvent(DoSend);
			FHTTPSServer.OnReceive += new SBUtils.TSBReceiveEvent(DoReceive);
			FHTTPSServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(DoOpenConnection);
			FHTTPSServer.OnSSLError += new SBUtils.TSBErrorEvent(DoSSLError);
			FHTTPSServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(DoCloseConnection);

			FHTTPSServer.SSLMode = false;

			FProtectedResources = new SBStringList.TElStringList();

			FIDPSingleSignOnServices = new SBLists.ArrayList();
			FIDPSingleLogoutServices = new SBLists.ArrayList();
			FIDPArtifactResolutionServices = new SBLists.ArrayList();
			FIDPAttributeQueryServices = new SBLists.ArrayList();

			// Endpoint paths are relative. SaveMetadata and GetSourceID join them with FURL
			// through ComposeEndpointURL.
			FACS = "/sp/AssertionConsumerService";
			FSLS = "/sp/SingleLogoutService";
			FARS = "/sp/ArtifactResolutionService";

			FLogoutPage = "/sp/logout";
			FMetadataURL = "/sp/metadata";

			FRedirectOnLogoutPage = SBStrUtils.__Global.EmptyString;

			// The IdP source ID starts empty so that the first CalculateIDPSourceID call derives
			// it, because FAutoIDPSourceID is true.
			FIDPSourceID = SBUtils.__Global.EmptyArray();
			FArtifact = SBStrUtils.__Global.EmptyString;
			FSourceID = SBUtils.__Global.EmptyArray();
			FRequestedPath = SBStrUtils.__Global.EmptyString;
			FAutoIDPSourceID = true;

			FRedirectToSuppliedResource = true;
			FURL = SBStrUtils.__Global.EmptyString;

			FSessionCookieName = "SBBSESSION";
			FSAMLSessionCookieName = "SBBSAMLSESSION";

			FIDPNameIDFormats = new SBStringList.TElStringList();
			// FIDPNameIDFormatIndex 0 refers to this single default entry, which matches
			// FIDPPreferredNameIDFormat.
			FIDPNameIDFormats.Add("urn:oasis:names:tc:SAML:2.0:nameid-format:transient");
			FIDPNameIDFormatIndex = 0;
			FIDPPreferredNameIDFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";

			// 16 matches one of the binding bits SaveMetadata tests, so by default the ACS entry
			// with binding 16 is marked as the default one.
			FPreferredIDPToSPBinding = 16;
			FAccessLevel = SBXMLSAMLCommon.TSBSAMLAccessLevel.salDomain;
			FSessionTTL = 2 * 60 * 60 * 1000;
			FMaxIssueInstantTimeDiff = 30000;
			// 56 is 8 + 16 + 32: SaveMetadata then advertises single-logout entries for bindings 8
			// and 16 (it does not test 32 for SLS) and assertion-consumer entries for all three.
			FSLSBindings = 56;
			FACSBindings = 56;
			FARSBindings = 2;

			FRequireAuthnContextClass = SBStrUtils.__Global.EmptyString;
			FSignMetadata = false;
			FSignAuthnRequests = false;
			FSignLogoutRequests = false;
			FSignArtifactResolveRequests = false;
			FWantAssertionsSigned = false;
			FIDPAllowCreateIdentifier = true;
			FOwnMetadata = false;
			// By default the endpoint lists own their items and the metadata is not owned until
			// LoadIDPMetadata loads one.
			FOwnLists = true;
			FCacheMetadata = true;
			FUseZeroIndexForDefaultServices = false;
			FCurrentRequestBody = "";
		}

		/// <summary>
		/// Teardown order: the current session is released first, the server and buffers next, then
		/// the owned metadata, lists, keys and certificates, and the base class last.
		/// </summary>
		public override void Destroy()
		{
			if ((FSessionMgr != null) && (FCurrentSession != null))
			{
				// The finally clears FCurrentSession even if ReleaseSession throws, so the session
				// is not released twice.
				try
				{
					FSessionMgr.ReleaseSession(FCurrentSession);
				}
				finally
				{
					FCurrentSession = null;
				}
			}
			object a = FHTTPSServer;
			SBUtils.__Global.FreeAndNil(ref a);
			FHTTPSServer = (SBHTTPSServer.TElHTTPSServer)a;
			a = FData;
			SBUtils.__Global.FreeAndNil(ref a);
			FData = (MemoryStream)a;
			a = FResponse;
			SBUtils.__Global.FreeAndNil(ref a);
			FResponse = (MemoryStream)a;
			a = FProtectedResources;
			SBUtils.__Global.FreeAndNil(ref a);
			FProtectedResources = (SBStringList.TElStringList)a;
			a = FIDPNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPNameIDFormats = (SBStringList.TElStringList)a;
			// Metadata supplied through SetMetadata belongs to the caller and is left alone.
			if (FMetadata != null && FOwnMetadata)
			{
				a = FMetadata;
				SBUtils.__Global.FreeAndNil(ref a);
				FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)a;
			}
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FACS);
			SBUtils.__Global.ReleaseString(ref FSLS);
			SBUtils.__Global.ReleaseString(ref FARS);
			SBUtils.__Global.ReleaseString(ref FLogoutPage);
			SBUtils.__Global.ReleaseString(ref FSessionCookieName);
			SBUtils.__Global.ReleaseString(ref FSAMLSessionCookieName);
			SBUtils.__Global.ReleaseString(ref FRequireAuthnContextClass);
			SBUtils.__Global.ReleaseString(ref FArtifact);
			SBUtils.__Global.ReleaseString(ref FIDPPreferredNameIDFormat);
			SBUtils.__Global.ReleaseString(ref FRequestedPath);
			SBUtils.__Global.ReleaseArray(ref FIDPSourceID);
			SBUtils.__Global.ReleaseArray(ref FSourceID);
			// Items are freed before their containers, and only when OwnLists is true; otherwise
			// just the list objects are freed.
			if (FOwnLists)
			{
				SBXMLSAMLCore.__Global.FreeList(FIDPSingleSignOnServices);
				SBXMLSAMLCore.__Global.FreeList(FIDPSingleLogoutServices);
				SBXMLSAMLCore.__Global.FreeList(FIDPArtifactResolutionServices);
				SBXMLSAMLCore.__Global.FreeList(FIDPAttributeQueryServices);
			}
			a = FIDPSingleSignOnServices;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPSingleSignOnServices = (SBLists.ArrayList)a;
			a = FIDPSingleLogoutServices;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPSingleLogoutServices = (SBLists.ArrayList)a;
			a = FIDPArtifactResolutionServices;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPArtifactResolutionServices = (SBLists.ArrayList)a;
			a = FIDPAttributeQueryServices;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPAttributeQueryServices = (SBLists.ArrayList)a;
			a = FIDPSigningKey;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPSigningKey = (SBPublicKeyCrypto.TElPublicKeyMaterial)a;
			a = FIDPSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPSigningCertificate = (SBX509.TElX509Certificate)a;
			a = FIDPEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPEncryptionCertificate = (SBX509.TElX509Certificate)a;
			a = FIDPMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref a);
			FIDPMetaSigningCertificate = (SBX509.TElX509Certificate)a;
			a = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref a);
			FSigningCertificate = (SBX509.TElX509Certificate)a;
			a = FEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref a);
			FEncryptionCertificate = (SBX509.TElX509Certificate)a;
			a = FMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref a);
			FMetaSigningCertificate = (SBX509.TElX509Certificate)a;
			base.Destroy();
		}

		public void LoadIDPMetadata(string URI)
		{
			TElSAMLServiceProvider i = this;


			SBHTTPSClient.TElHTTPSClient a;
			Stream b;
			int c;
			bool d;
			string e = SBStrUtils.__Global.StringToLower(URI);
			d = (SBStrUtils.__Global.StringStartsWith(e, "http://") || SBStrUtils.__Global.StringStartsWith(e, "https://"));
			if ((d))
			{
				a = new SBHTTPSClient.TElHTTPSClient();
				try
				{
					// The hook lets the caller configure the client, for example its TLS settings,
					// before Get runs.
					if ((FOnBeforeHTTPSClientUse != null))
					{
						FOnBeforeHTTPSClientUse(this, a);
					}
					b = new MemoryStream();
					a.OutputStream = b;
					c = a.Get(URI);
					// Any status other than 200 aborts with the status code in the message. The
					// finally block still frees the client.
					if ((c != 200))
					{
						throw new EElSAMLSPError("Failed to download metadata: " + SBStrUtils.__Global.IntToStr(c));
					}
				}
				finally
				{
					object f = a;
					SBUtils.__Global.FreeAndNil(ref f);
					a = (SBHTTPSClient.TElHTTPSClient)f;
				}
			}
			else
				b = new FileStream(URI, FileMode.Open, FileAccess.Read, FileShare.Read);
			SBUtils.__Global.ReleaseString(ref e);
			// Rewinds the stream, because the download leaves the position at its end.
			b.Position = 0;
			FMetadata = new SBXMLSAMLMetadata.TElSAMLMetadata(true);
			try
			{
				// A signature handler holding the IdP metadata signing certificate is attached
				// only when that certificate is set, and it must be in place before LoadFromStream
				// runs.
				if ((FIDPMetaSigningCertificate != null))
				{
					FMetadata.Handler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
					(FMetadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = FIDPMetaSigningCertificate;
					i.DoSignatureHandlerPrepared(FMetadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler, true);
				}
				FMetadata.LoadFromStream(b);
				i.ConfigureFromIdPMetadata();
				// Ownership is claimed only after loading and configuration succeed. On any
				// exception the new metadata is freed and the exception rethrown. The input stream
				// is freed in every case.
				FOwnMetadata = true;
			}
			catch (Exception)
			{
				object f = FMetadata;
				SBUtils.__Global.FreeAndNil(ref f);
				FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)f;
				throw;
			}
			finally
			{
				object f = b;
				SBUtils.__Global.FreeAndNil(ref f);
				b = (Stream)f;
			}
		}

		/// <summary>
		/// Builds a fresh SP metadata document from the current settings and writes it to Strm.
		/// Returns false when FOnMetadataPrepared cancels writing. The document object is freed on
		/// exit, so handlers must not keep it.
		/// </summary>
		public bool SaveMetadata(Stream Strm)
		{
			TElSAMLServiceProvider m = this;
			SBXMLSAMLMetadata.TElSAMLMetadata a = new SBXMLSAMLMetadata.TElSAMLMetadata(true);
			SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement b;
			SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement c;
			SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement d;
			SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement e;
			SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement f;
			bool g, h;
			try
			{
				b = new SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement();
				// The AuthnRequestsSigned and WantAssertionsSigned attributes are emitted only
				// when true; otherwise they are left out entirely.
				if ((FSignAuthnRequests))
				{
					b.AuthnRequestsSigned = FSignAuthnRequests;
					b.UseAuthnRequestsSigned = true;
				}
				if ((FWantAssertionsSigned))
				{
					b.UseWantAssertionsSigned = true;
					b.WantAssertionsSigned = true;
				}
				if ((FSigningCertificate != null))
				{
					c = new SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement();
					c.Use = SBXMLSAMLMetadata.TSBSAMLKeyUse.skuSigning;
					c.Init(FSigningCertificate);
					b.KeyDescriptors.Add(c);
				}
				if ((FEncryptionCertificate != null))
				{
					c = new SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement();
					c.Use = SBXMLSAMLMetadata.TSBSAMLKeyUse.skuEncryption;
					c.Init(FEncryptionCertificate);
					b.KeyDescriptors.Add(c);
				}
				if ((FSLSBindings & 8) > 0)
				{
					d = new SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement();
					d.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSLS);
					d.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(8);
					b.SingleLogoutServices.Add(d);
				}
				if ((FSLSBindings & 16) > 0)
				{
					d = new SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement();
					d.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSLS);
					d.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(16);
					b.SingleLogoutServices.Add(d);
				}
				// One ACS element is written per set bit in FACSBindings, each at the same
				// location. The one whose binding equals FPreferredIDPToSPBinding is marked
				// default, and gets explicit index 0 when FUseZeroIndexForDefaultServices is set.
				// Example: mask 56 with preferred 16 gives three elements, the second being the
				// default.
				if ((FACSBindings & 8) > 0)
				{
					e = new SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement();
					e.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FACS);
					e.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(8);
					if (FPreferredIDPToSPBinding == 8)
					{
						e.IsDefault = true;
						e.UseDefault = true;
						if (FUseZeroIndexForDefaultServices)
						{
							e._Index = 0;
							e.ExplicitIndex = true;
						}
					}
					b.AssertionConsumerServices.Add(e);
				}
				if ((FACSBindings & 16) > 0)
				{
					e = new SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement();
					e.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FACS);
					e.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(16);
					if (FPreferredIDPToSPBinding == 16)
					{
						e.IsDefault = true;
						e.UseDefault = true;
						if (FUseZeroIndexForDefaultServices)
						{
							e._Index = 0;
							e.ExplicitIndex = true;
						}
					}
					b.AssertionConsumerServices.Add(e);
				}
				if ((FACSBindings & 32) > 0)
				{
					e = new SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement();
					e.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FACS);
					e.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(32);
					if (FPreferredIDPToSPBinding == 32)
					{
						e.IsDefault = true;
						e.UseDefault = true;
						if (FUseZeroIndexForDefaultServices)
						{
							e._Index = 0;
							e.ExplicitIndex = true;
						}
					}
					b.AssertionConsumerServices.Add(e);
				}
				string j = FARS;
				int k;
				if (j != null)
					k = j.Length;
				else
					k = 0;
				// An artifact-resolution entry is written whenever FARS is non-empty, always with
				// binding 2.
				if (k > 0)
				{
					f = new SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement();
					f.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FARS);
					f.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(2);
					b.ArtifactResolutionServices.Add(f);
				}
				// EntityID is the same composed URL from which GetSourceID derives the default
				// source ID.
				a.RootElement = new SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement();
				(a.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).EntityID = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL);
				(a.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors.Add(b);
				// Signing requires both the FSignMetadata flag and a metadata signing certificate;
				// without the certificate the document is written unsigned.
				if ((FSignMetadata) && (FMetaSigningCertificate != null))
				{
					a.Handler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
					(a.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = FMetaSigningCertificate;
					(a.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Signed = true;
					m.DoSignatureHandlerPrepared(a.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler, false);
				}
				g = false;
				// The handler may inspect or edit the document and set g to true to suppress
				// writing.
				if ((FOnMetadataPrepared != null))
				{
					FOnMetadataPrepared(this, a, ref g);
				}
				h = !(g);
				if ((h))
				{
					a.SaveToStream(Strm);
				}
			}
			finally
			{
				object i = a;
				SBUtils.__Global.FreeAndNil(ref i);
				a = (SBXMLSAMLMetadata.TElSAMLMetadata)i;
			}
			return h;
		}

		/// <summary>
		/// The hook runs before Open so the caller can configure the server, for example its port
		/// or TLS, first.
		/// </summary>
		public override void Open()
		{
			if ((FOnBeforeHTTPSServerUse != null))
			{
				FOnBeforeHTTPSServerUse(this, FHTTPSServer);
			}
			FHTTPSServer.Open();
		}

		/// <summary>
		/// DataAvailable, Close and GetActive simply forward to the embedded server.
		/// </summary>
		public override void DataAvailable()
		{
			FHTTPSServer.DataAvailable();
		}

		public override void Close(bool Silent)
		{
			FHTTPSServer.Close(Silent);
		}

		public override bool GetActive()
		{
			bool a = FHTTPSServer.Active;
			return a;
		}
	}
}
