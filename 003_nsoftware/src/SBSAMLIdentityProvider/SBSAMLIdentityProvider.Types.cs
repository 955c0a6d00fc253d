// Written from the callers: the SBSAMLIdentityProvider types absent from every file. Callers: TElSAMLIdentityProvider
// (sessions, partner records, IdP-initiated links, the auth source), TElSimpleSAMLIdPServer, Core/SamlIdPServerHost.cs,
// Core.SamlEntityData (the partner record's metadata fields).
using System;
using System.IO;
using SBLists;
using SBX509;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;

namespace SBSAMLIdentityProvider
{
	public class EElSAMLIDPError : SBXMLSAMLCore.EElSAMLError
	{
		public EElSAMLIDPError(string AMessage) : base(AMessage) { }
		public EElSAMLIDPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>A sign-on session at the IdP: the partners it served (session index per partner), the reply endpoint, the
	/// authenticated user and the login attempts.</summary>
	public class TElSAMLIDPSession : TElSAMLSession
	{
		protected internal TSBSAMLIDPStage FStage;
		protected internal TElSAMLServiceProviderInfo FLastSP;
		protected internal string FSessionIndex = "";
		protected internal short FBinding;
		protected internal string FResponseLocation = "";
		protected internal SBXMLSAMLCore.TElSAMLNameIDElement FNameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
		protected internal string FNameIDPolicyFormat = "";
		protected internal string FNameIDPolicyIdentifier = "";
		protected internal string FLogin = "";
		protected internal TElX509Certificate FCertificate;
		protected internal bool FLoggedIn;
		protected internal bool FIdPSSO;
		protected internal string FLogoutRequestID = "";
		protected internal string FAuthnContextClassRef = "";
		protected internal string FAuthnRequestID = "";
		protected internal DateTime FAuthnInstant;
		protected internal int FLoginAttempts;
		protected internal bool FCustomAuthFlow;
		protected internal ArrayList FSessionIndexes = new ArrayList();
		protected internal ArrayList FServiceProviders = new ArrayList();

		public void AddServiceProvider(string SessionIndex, TElSAMLServiceProviderInfo SP)
		{
			FSessionIndexes.Add(SessionIndex);
			FServiceProviders.Add(SP);
		}

		public TSBSAMLIDPStage Stage { get { return FStage; } set { FStage = value; } }
		public TElSAMLServiceProviderInfo LastSP { get { return FLastSP; } set { FLastSP = value; } }
		public string SessionIndex { get { return FSessionIndex; } set { FSessionIndex = value; } }
		public short Binding { get { return FBinding; } set { FBinding = value; } }
		public string ResponseLocation { get { return FResponseLocation; } set { FResponseLocation = value; } }
		/// <summary>The signed-in user's name identifier (value and format) the assertions carry.</summary>
		public SBXMLSAMLCore.TElSAMLNameIDElement NameID { get { return FNameID; } }
		/// <summary>The name-ID format chosen for the pending request.</summary>
		public string NameIDPolicyFormat { get { return FNameIDPolicyFormat; } set { FNameIDPolicyFormat = value; } }
		/// <summary>The SP name qualifier the request's name-ID policy asked for.</summary>
		public string NameIDPolicyIdentifier { get { return FNameIDPolicyIdentifier; } set { FNameIDPolicyIdentifier = value; } }
		public string Login { get { return FLogin; } set { FLogin = value; } }
		/// <summary>The client certificate the user signed in with (TLS client authentication), if any.</summary>
		public TElX509Certificate Certificate { get { return FCertificate; } set { FCertificate = value; } }
		public bool LoggedIn { get { return FLoggedIn; } set { FLoggedIn = value; } }
		/// <summary>The sign-on began at the IdP (an IdP-initiated link), not with an AuthnRequest.</summary>
		public bool IdPSSO { get { return FIdPSSO; } set { FIdPSSO = value; } }
		public string LogoutRequestID { get { return FLogoutRequestID; } set { FLogoutRequestID = value; } }

		public override void Destroy()
		{
			FNameID.Destroy();
			base.Destroy();
		}
		public string AuthnContextClassRef { get { return FAuthnContextClassRef; } set { FAuthnContextClassRef = value; } }
		public string AuthnRequestID { get { return FAuthnRequestID; } set { FAuthnRequestID = value; } }
		public DateTime AuthnInstant { get { return FAuthnInstant; } set { FAuthnInstant = value; } }
		public int LoginAttempts { get { return FLoginAttempts; } set { FLoginAttempts = value; } }
		public bool CustomAuthFlow { get { return FCustomAuthFlow; } set { FCustomAuthFlow = value; } }
		public SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request { get { return FRequest; } set { FRequest = value; } }
		public int ServiceProviderCount { get { return FServiceProviders.Count; } }
	}

	/// <summary>A service provider the IdP knows: its entity ID, certificates and endpoints.</summary>
	public class TElSAMLServiceProviderInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FEntityID = "";
		protected internal string FSPNameQualifier = "";
		protected internal byte[] FSourceID;
		protected internal TElX509Certificate FSigningCertificate;
		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FSigningKey;
		protected internal TElX509Certificate FEncryptionCertificate;
		protected internal TElX509Certificate FMetaSigningCertificate;
		protected internal ArrayList FACS = new ArrayList();
		protected internal ArrayList FSLS = new ArrayList();
		protected internal ArrayList FARS = new ArrayList();

		protected internal string FNameIDFormats = "";
		protected internal string FEncryptionMethods = "";
		protected internal string FContactPerson = "";
		protected internal string FOrganizationName = "";
		protected internal string FOrganizationDisplayName = "";
		protected internal string FOrganizationURL = "";
		protected internal string FOrganizationLang = "";
		protected internal bool FSigned;
		protected internal SBXMLSAMLCore.TSBSAMLXMLSignatureValidity FSignatureValidationResult = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown;

		public TElSAMLEndpoint this[int Index] { get { return FACS[Index] as TElSAMLEndpoint; } }
		public int ArtifactResolutionServiceCount { get { return FARS.Count; } }
		public TElSAMLEndpoint get_ArtifactResolutionServices(int Index) { return FARS[Index] as TElSAMLEndpoint; }
		public int AssertionConsumerServiceCount { get { return FACS.Count; } }
		public int SingleLogoutServiceCount { get { return FSLS.Count; } }
		public TElSAMLEndpoint get_SingleLogoutServices(int Index) { return FSLS[Index] as TElSAMLEndpoint; }

		public int AddAssertionConsumerService(TElSAMLEndpoint EP) { return FACS.Add(EP); }
		public int AddSingleLogoutService(TElSAMLEndpoint EP) { return FSLS.Add(EP); }
		public int AddArtifactResolutionService(TElSAMLEndpoint EP) { return FARS.Add(EP); }

		/// <summary>The endpoint with the given metadata index.</summary>
		public TElSAMLEndpoint FindAssertionConsumerServiceEP(int Index)
		{
			for (int i = 0; i < FACS.Count; i++)
				if ((FACS[i] as TElSAMLEndpoint)._Index == Index)
					return FACS[i] as TElSAMLEndpoint;
			return null;
		}

		/// <summary>The endpoints at the given location; the caller frees the list (not its items).</summary>
		public ArrayList FindAssertionConsumerServiceEP(string Location)
		{
			ArrayList Result = new ArrayList();
			for (int i = 0; i < FACS.Count; i++)
				if (SBStrUtils.__Global.StringEquals((FACS[i] as TElSAMLEndpoint).Location, Location))
					Result.Add(FACS[i]);
			return Result;
		}

		public TElSAMLEndpoint FindAssertionConsumerServiceEP(short Binding) { return FindByBinding(FACS, Binding); }
		public TElSAMLEndpoint FindSingleLogoutServiceEP(short Binding) { return FindByBinding(FSLS, Binding); }
		public TElSAMLEndpoint FindArtifactResolutionServiceEP(short Binding) { return FindByBinding(FARS, Binding); }

		public TElSAMLEndpoint FindDefaultAssertionConsumerServiceEP()
		{
			for (int i = 0; i < FACS.Count; i++)
				if ((FACS[i] as TElSAMLEndpoint).IsDefault)
					return FACS[i] as TElSAMLEndpoint;
			return null;
		}

		static TElSAMLEndpoint FindByBinding(ArrayList List, short Binding)
		{
			for (int i = 0; i < List.Count; i++)
				if ((List[i] as TElSAMLEndpoint).Binding == Binding)
					return List[i] as TElSAMLEndpoint;
			return null;
		}

		public void LoadMetadata(string FileName)
		{
			using (FileStream F = new FileStream(FileName, FileMode.Open, FileAccess.Read))
				LoadMetadata(F);
		}

		/// <summary>Fills the record from the SP's metadata (an EntityDescriptor with an SPSSODescriptor): entity ID, the
		/// assertion consumer, logout and artifact resolution endpoints, the signing and encryption certificates of the key
		/// descriptors, name ID formats, organization and the first contact. The metadata signature is not checked
		/// (SignatureValidationResult stays ssvUnknown).</summary>
		public void LoadMetadata(Stream Strm)
		{
			TElSAMLMetadata Metadata = new TElSAMLMetadata();
			try
			{
				Metadata.LoadFromStream(Strm);
				TElSAMLEntityDescriptorElement Entity = Metadata.RootElement as TElSAMLEntityDescriptorElement;
				TElSAMLSPSSODescriptorElement SPSSO = null;
				if (Entity != null)
					for (int i = 0; i < Entity.Descriptors.Count && SPSSO == null; i++)
						SPSSO = Entity.Descriptors[i] as TElSAMLSPSSODescriptorElement;
				if (SPSSO == null)
					throw new EElSAMLIDPError(749571, "The entity description was not found or is ambiguous");
				FEntityID = Entity.EntityID;
				FSigned = Entity.Signed || SPSSO.Signed;
				for (int i = 0; i < SPSSO.AssertionConsumerServices.Count; i++)
					FACS.Add(ToEndpoint(SPSSO.AssertionConsumerServices[i] as TElSAMLEndpointType));
				for (int i = 0; i < SPSSO.SingleLogoutServices.Count; i++)
					FSLS.Add(ToEndpoint(SPSSO.SingleLogoutServices[i] as TElSAMLEndpointType));
				for (int i = 0; i < SPSSO.ArtifactResolutionServices.Count; i++)
					FARS.Add(ToEndpoint(SPSSO.ArtifactResolutionServices[i] as TElSAMLEndpointType));
				SBCustomCertStorage.TElMemoryCertStorage Certs = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				try
				{
					for (int i = 0; i < SPSSO.KeyDescriptors.Count; i++)
					{
						TElSAMLKeyDescriptorElement KD = SPSSO.KeyDescriptors[i] as TElSAMLKeyDescriptorElement;
						if (KD == null)
							continue;
						Certs.Clear();
						KD.KeyInfo.ExtractAllCertificates(Certs);
						if (Certs.Count == 0)
							continue;
						if (KD.Use != TSBSAMLKeyUse.skuEncryption)
							SigningCertificate = Certs[0];
						if (KD.Use != TSBSAMLKeyUse.skuSigning)
							EncryptionCertificate = Certs[0];
					}
				}
				finally
				{
					Certs.Destroy();
				}
				for (int i = 0; i < SPSSO.NameIDFormats.Count; i++)
					FNameIDFormats += (i > 0 ? "\r\n" : "") + SPSSO.NameIDFormats[i];
				TElSAMLOrganizationElement Org = SPSSO.Organization ?? Entity.Organization;
				if (Org != null)
				{
					if (Org.OrganizationNames.Count > 0)
					{
						FOrganizationName = (Org.OrganizationNames[0] as TElSAMLLocalizedNameType).Value;
						FOrganizationLang = (Org.OrganizationNames[0] as TElSAMLLocalizedNameType).Lang;
					}
					if (Org.OrganizationDisplayNames.Count > 0)
						FOrganizationDisplayName = (Org.OrganizationDisplayNames[0] as TElSAMLLocalizedNameType).Value;
					if (Org.OrganizationURLs.Count > 0)
						FOrganizationURL = (Org.OrganizationURLs[0] as TElSAMLLocalizedURIType).Value;
				}
				ArrayList Contacts = SPSSO.ContactPersons.Count > 0 ? SPSSO.ContactPersons : Entity.ContactPersons;
				if (Contacts.Count > 0)
				{
					TElSAMLContactPersonElement C = Contacts[0] as TElSAMLContactPersonElement;
					FContactPerson = (C.GivenName + " " + C.SurName).Trim();
					if (C.EmailAddresses.Count > 0)
						FContactPerson = (FContactPerson + " <" + C.EmailAddresses[0] + ">").Trim();
				}
			}
			finally
			{
				Metadata.Destroy();
			}
		}

		static TElSAMLEndpoint ToEndpoint(TElSAMLEndpointType Source)
		{
			TElSAMLEndpoint EP = new TElSAMLEndpoint();
			EP.Location = Source.Location;
			EP.Binding = SBXMLSAMLBind.TElSAMLBinding.StrToBinding(Source.Binding);
			TElSAMLIndexedEndpointType Indexed = Source as TElSAMLIndexedEndpointType;
			if (Indexed != null)
			{
				EP._Index = Indexed._Index;
				EP.IsDefault = Indexed.UseDefault && Indexed.IsDefault;
			}
			return EP;
		}

		public override void Destroy()
		{
			SBXMLSAMLCore.__Global.FreeList(FACS);
			SBXMLSAMLCore.__Global.FreeList(FSLS);
			SBXMLSAMLCore.__Global.FreeList(FARS);
			base.Destroy();
		}

		public string EntityID { get { return FEntityID; } set { FEntityID = value; } }
		public string SPNameQualifier { get { return FSPNameQualifier; } set { FSPNameQualifier = value; } }
		/// <summary>The SAML 2.0 artifact source ID: SHA-1 of the entity ID unless set.</summary>
		public byte[] SourceID
		{
			get { return (FSourceID != null && FSourceID.Length > 0) ? FSourceID : SBXMLSAMLCommon.__Global.CalculateSourceID(FEntityID); }
			set { FSourceID = value; }
		}
		/// <summary>The SP's signature key when given apart from its certificate (redirect-binding signatures).</summary>
		public SBPublicKeyCrypto.TElPublicKeyMaterial SigningKey { get { return FSigningKey; } set { FSigningKey = value; } }
		public TElX509Certificate SigningCertificate { get { return FSigningCertificate; } set { SBXMLSAMLCommon.__Global.SetCertificate(ref FSigningCertificate, value); } }
		public TElX509Certificate EncryptionCertificate { get { return FEncryptionCertificate; } set { SBXMLSAMLCommon.__Global.SetCertificate(ref FEncryptionCertificate, value); } }
		public string NameIDFormats { get { return FNameIDFormats; } set { FNameIDFormats = value; } }
		public string EncryptionMethods { get { return FEncryptionMethods; } set { FEncryptionMethods = value; } }
		public string ContactPerson { get { return FContactPerson; } set { FContactPerson = value; } }
		public string OrganizationName { get { return FOrganizationName; } set { FOrganizationName = value; } }
		public string OrganizationDisplayName { get { return FOrganizationDisplayName; } set { FOrganizationDisplayName = value; } }
		public string OrganizationURL { get { return FOrganizationURL; } set { FOrganizationURL = value; } }
		public string OrganizationLang { get { return FOrganizationLang; } set { FOrganizationLang = value; } }
		public bool Signed { get { return FSigned; } }
		public SBXMLSAMLCore.TSBSAMLXMLSignatureValidity SignatureValidationResult { get { return FSignatureValidationResult; } }
		public TElX509Certificate MetaSigningCertificate { get { return FMetaSigningCertificate; } set { SBXMLSAMLCommon.__Global.SetCertificate(ref FMetaSigningCertificate, value); } }
	}

	/// <summary>An IdP-initiated sign-on link: the page path and the partner (by its index in the IdP's list).</summary>
	public class TElSAMLIdPSSOLink : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FSPIndex = -1;
		protected internal string FURL = "";
		protected internal string FRelayState = "";

		public int SPIndex { get { return FSPIndex; } set { FSPIndex = value; } }
		public string URL { get { return FURL; } set { FURL = value; } }
		public string RelayState { get { return FRelayState; } set { FRelayState = value; } }
	}

	/// <summary>Where the IdP checks credentials and finds a user's identifiers (by name-ID format).</summary>
	public abstract class TElSAMLIDPCustomAuthSource : SBBaseClasses.TSBDisposableBase
	{
		protected internal TSBSAMLAuthSourceValidateCredentialEvent FOnValidateCredential;

		public abstract void Add(string ID, string AuthToken);
		public abstract void Remove(string ID);
		public abstract void Clear();
		public abstract void SetIdentifier(string ID, string Format, string Value, bool Replace);
		/// <summary>The user's identifier of the format; empty when none.</summary>
		public abstract string GetIdentifier(string ID, string Format);
		public abstract bool ValidateCredential(string ID, string AuthToken);
		public abstract string[] GetSupportedIdentifierTypes();

		public event TSBSAMLAuthSourceValidateCredentialEvent OnValidateCredential { add { FOnValidateCredential += value; } remove { FOnValidateCredential -= value; } }
	}

	/// <summary>Users held in memory (TElSAMLIDRecord: the password as auth token and the identifiers by format).</summary>
	public class TElSAMLIDPPasswordMemoryAuthSource : TElSAMLIDPCustomAuthSource
	{
		protected internal System.Collections.Generic.Dictionary<string, TElSAMLIDRecord> FRecords = new System.Collections.Generic.Dictionary<string, TElSAMLIDRecord>();
		// The identifier formats set for any user.
		protected internal System.Collections.Generic.List<string> FFormats = new System.Collections.Generic.List<string>();

		public override void Add(string ID, string AuthToken)
		{
			TElSAMLIDRecord Rec;
			if (!FRecords.TryGetValue(ID, out Rec))
				FRecords[ID] = Rec = new TElSAMLIDRecord();
			Rec.AuthToken = AuthToken;
		}

		public override void Remove(string ID)
		{
			TElSAMLIDRecord Rec;
			if (FRecords.TryGetValue(ID, out Rec))
			{
				FRecords.Remove(ID);
				Rec.Destroy();
			}
		}

		public override void Clear()
		{
			foreach (TElSAMLIDRecord Rec in FRecords.Values)
				Rec.Destroy();
			FRecords.Clear();
		}

		public override void SetIdentifier(string ID, string Format, string Value, bool Replace)
		{
			TElSAMLIDRecord Rec;
			if (!FRecords.TryGetValue(ID, out Rec))
				throw new EElSAMLIDPError("Unknown user: " + ID);
			if (Replace || !Rec.Identifiers.ContainsKey(Format))
				Rec.Identifiers.Add(Format, Value);
			if (!FFormats.Contains(Format))
				FFormats.Add(Format);
			if (Format == "urn:oasis:names:tc:SAML:2.0:nameid-format:email")
				Rec.Email = Value;
		}

		public override string GetIdentifier(string ID, string Format)
		{
			TElSAMLIDRecord Rec;
			if (!FRecords.TryGetValue(ID, out Rec) || !Rec.Identifiers.ContainsKey(Format))
				return "";
			return Rec.Identifiers.GetItem(Format) as string;
		}

		/// <summary>Known user and the handler's verdict; without a handler the stored password must match.</summary>
		public override bool ValidateCredential(string ID, string AuthToken)
		{
			TElSAMLIDRecord Rec;
			if (ID == null || !FRecords.TryGetValue(ID, out Rec))
				return false;
			bool Valid = Rec.AuthToken == AuthToken;
			if (FOnValidateCredential != null)
				FOnValidateCredential(this, ID, AuthToken, ref Valid);
			return Valid;
		}

		public override string[] GetSupportedIdentifierTypes()
		{
			return FFormats.ToArray();
		}
	}
}
