/*
 * Sets up and tears down a SAML identity provider served through an embedded HTTPS server, and
 * moves its settings to and from SAML metadata. The constructor and Clear install the same
 * endpoint paths, bindings, limits and lists. ConfigureFromIdPMetadata calls Clear and then
 * overwrites those fields from an IdP descriptor, while SaveMetadata builds a descriptor from the
 * same fields. Open, DataAvailable, Close and GetActive forward to the shared server, and
 * ProcessGenericRequest pushes one request through a temporary server using the instance's in and
 * out buffers. Destroy frees what the instance holds, and OwnLists decides whether list items are
 * freed.
 */
using System;
using System.IO;

namespace SBSAMLIdentityProvider
{
  public partial class TElSAMLIdentityProvider : SBXMLSAMLCommon.TElSAMLBaseProvider
  {
    /// <summary>
    /// Returns FSourceID itself when it holds bytes. Otherwise it derives an ID by hashing the
    /// UTF-8 form of ComposeEndpointURL(FURL, FMetadataURL), the same string SaveMetadata writes as
    /// EntityID. The derived value is not stored back, so it is recomputed on every call and
    /// follows later changes to FURL or FMetadataURL.
    /// </summary>
    protected internal byte[] GetSourceID()
    {
      byte[] result = default;
      if (FSourceID == null || FSourceID.Length == 0)
        {
          byte[] SrcSource = default(byte[]);
          SrcSource = SBStrUtils.__Global.StrToUTF8(SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL));
          // A null UTF-8 result is hashed as zero bytes rather than dereferenced.
          result = SBHashFunction.TElHashFunction.Hash(28929, SrcSource, 0, SrcSource == null ? 0 : SrcSource.Length);
          // The temporary input buffer is released after hashing; only the digest is returned.
          SBUtils.__Global.ReleaseArray(ref SrcSource);
        }
      else
        result = FSourceID;
      return result;
    }

    /// <summary>
    /// Stores what SBCopy returns for Value; passing null or an empty array makes GetSourceID fall
    /// back to the derived hash.
    /// </summary>
    protected internal void SetSourceID(byte[] Value)
    {
      FSourceID = SBStrUtils.__Global.SBCopy(Value);
    }

    /// <summary>
    /// Accepts only the InternetProtocol and TLSClient class references, the same pair that
    /// IsAuthnContextClassRefPassive tests. Any other value throws before the field is touched, so
    /// the previous default stays in force.
    /// </summary>
    protected internal void SetDefaultPassiveAuthnContextClassRef(string Value)
    {
      if (! (SBStrUtils.__Global.StringEquals(Value, "urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol") || SBStrUtils.__Global.StringEquals(Value, "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient")))
        throw new SBXMLSAMLCore.EElSAMLError("This AuthnContextClassRef value is not for passive authentication");
      FDefaultPassiveAuthnContextClassRef = Value;
    }

    /// <summary>
    /// True only for the two class references that SetDefaultPassiveAuthnContextClassRef allows, so
    /// the two methods must be changed together.
    /// </summary>
    protected internal bool IsAuthnContextClassRefPassive(string Value)
    {
      bool result = default;
      result = SBStrUtils.__Global.StringEquals(Value, "urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol") || SBStrUtils.__Global.StringEquals(Value, "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient");
      return result;
    }

    /// <summary>
    /// Tests bit 1 of FCompatibilityOptions. For example, options 3 turns on both this and
    /// IsGoogleNoLogout, while 2 turns on only the latter. The constructor and Clear reset the
    /// options to 0, so both start off.
    /// </summary>
    protected internal bool IsMSCompatible()
    {
      bool result = default;
      result = (1 & FCompatibilityOptions) == 1;
      return result;
    }

    /// <summary>
    /// Tests bit 2 of FCompatibilityOptions, independently of bit 1.
    /// </summary>
    protected internal bool IsGoogleNoLogout()
    {
      bool result = default;
      result = (2 & FCompatibilityOptions) == 2;
      return result;
    }

    /// <summary>
    /// With the bit-1 compatibility option on, returns FURL as is. Otherwise it joins the metadata
    /// path through ComposeEndpointURL, giving the same string used as EntityID and as the
    /// GetSourceID hash input.
    /// </summary>
    protected internal string GetServerURL()
    {
      string result = default;
      if (IsMSCompatible())
        result = FURL;
      else
        result = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL);
      // Logging happens only when a dumper exists and its level is not ddlNone; the message itself
      // is written at debug level.
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "GetServerURL", ("Result: " + result));
      return result;
    }

    /// <summary>
    /// Resets the provider through Clear, then loads endpoints, bindings, certificates, name ID
    /// formats and the entity ID from the first IdP SSO descriptor in Metadata. Null metadata
    /// returns right after Clear and leaves every default in place. Metadata with no IdP SSO
    /// descriptor is reported and throws error 749571, also leaving the cleared state.
    /// </summary>
    protected internal void ConfigureFromIdPMetadata(SBXMLSAMLMetadata.TElSAMLMetadata Metadata)
    {
      Clear();
      if (Metadata == null)
        return ;
      SBXMLSAMLMetadata.TElSAMLIDPSSODescriptorElement IdPSSO = null;
      SBXMLSAMLMetadata.TElSAMLAttributeServiceElement AttributeService = null;
      // Only an entity descriptor root is searched; any other root leaves IdPSSO null and ends in
      // the error below. Among the descriptors, the first IdP SSO element and the first attribute
      // service element win, and later ones are ignored.
      if (Metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)
        {
          int EntityDescriptorCounter = 0;
          for (EntityDescriptorCounter = 0; EntityDescriptorCounter <= (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors.Count - 1; EntityDescriptorCounter++)
            {
              if ((Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors[EntityDescriptorCounter] is SBXMLSAMLMetadata.TElSAMLIDPSSODescriptorElement && IdPSSO == null)
                IdPSSO = (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors[EntityDescriptorCounter] as SBXMLSAMLMetadata.TElSAMLIDPSSODescriptorElement;
              else if ((Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors[EntityDescriptorCounter] is SBXMLSAMLMetadata.TElSAMLAttributeServiceElement && AttributeService == null)
                AttributeService = (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors[EntityDescriptorCounter] as SBXMLSAMLMetadata.TElSAMLAttributeServiceElement;
            }
        }
      // Getting past this check implies that the root is an entity descriptor, which the EntityID
      // read at the end relies on.
      if (IdPSSO == null)
        {
          ReportError(749571, "The entity description was not found or is ambiguous", true, false);
          throw new SBSAMLIdentityProvider.EElSAMLIDPError(749571, "The entity description was not found or is ambiguous");
        }
      // WantAuthnRequestsSigned is copied only when the descriptor marks it as present; otherwise
      // the value left by Clear stands.
      if (IdPSSO.UseWantAuthnRequestsSigned)
        FWantAuthnRequestsSigned = IdPSSO.WantAuthnRequestsSigned;
      SBCustomCertStorage.TElMemoryCertStorage CertificateList = null;
      try
        {
          // One scratch store is reused for every key descriptor and cleared before each
          // extraction, so index 0 always refers to the current descriptor's first certificate.
          CertificateList = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
          int KeyDescriptorCounter = 0;
          for (KeyDescriptorCounter = 0; KeyDescriptorCounter <= IdPSSO.KeyDescriptors.Count - 1; KeyDescriptorCounter++)
            {
              if (IdPSSO.KeyDescriptors[KeyDescriptorCounter] is SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement)
                {
                  SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement KeyDescriptor = IdPSSO.KeyDescriptors[KeyDescriptorCounter] as SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement;
                  // Only the first certificate of a descriptor is kept, and a later descriptor
                  // with the same use replaces an earlier one. A descriptor with no certificates
                  // leaves the previous choice, and descriptors with other uses are skipped.
                  if (KeyDescriptor.Use == SBXMLSAMLMetadata.TSBSAMLKeyUse.skuSigning)
                    {
                      CertificateList.Clear();
                      KeyDescriptor.KeyInfo.ExtractAllCertificates(CertificateList);
                      if (CertificateList.Count > 0)
                        SigningCertificate = CertificateList[0];
                    }
                  else if (KeyDescriptor.Use == SBXMLSAMLMetadata.TSBSAMLKeyUse.skuEncryption)
                    {
                      CertificateList.Clear();
                      KeyDescriptor.KeyInfo.ExtractAllCertificates(CertificateList);
                      if (CertificateList.Count > 0)
                        EncryptionCertificate = CertificateList[0];
                    }
                }
            }
        }
      finally
        {
          // The scratch store is freed even when extraction throws.
          object TempObject = (object) CertificateList;
          SBUtils.__Global.FreeAndNil(ref TempObject);
          CertificateList = (SBCustomCertStorage.TElMemoryCertStorage)( TempObject );
        }
      // The location of the first logout service becomes FSLS, and the bindings of every entry
      // with that same location are added together; entries at other locations are dropped. For
      // example, entries (/a, b1), (/b, b2), (/a, b3) give FSLS /a and FSLSBindings b1 + b3. With
      // no entries, FSLS stays empty and the bindings stay 0, replacing the defaults set by Clear.
      FSLS = SBStrUtils.__Global.EmptyString;
      FSLSBindings = 0;
      int SLSCounter = 0;
      for (SLSCounter = 0; SLSCounter <= IdPSSO.SingleLogoutServices.Count - 1; SLSCounter++)
        {
          if (IdPSSO.SingleLogoutServices[SLSCounter] is SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement)
            {
              SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement SLS = IdPSSO.SingleLogoutServices[SLSCounter] as SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement;
              if (string.IsNullOrEmpty(FSLS) || SBStrUtils.__Global.StringEquals(SLS.Location, FSLS))
                {
                  FSLS = SLS.Location;
                  FSLSBindings = (short)(FSLSBindings + SBXMLSAMLBind.TElSAMLBinding.StrToBinding(SLS.Binding));
                }
            }
        }
      // Same first-location rule as the logout services, applied to single sign-on endpoints.
      FSSO = SBStrUtils.__Global.EmptyString;
      FSSOBindings = 0;
      int SSOCounter = 0;
      for (SSOCounter = 0; SSOCounter <= IdPSSO.SingleSignOnServices.Count - 1; SSOCounter++)
        {
          if (IdPSSO.SingleSignOnServices[SSOCounter] is SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement)
            {
              SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement SSO = IdPSSO.SingleSignOnServices[SSOCounter] as SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement;
              if (string.IsNullOrEmpty(FSSO) || SBStrUtils.__Global.StringEquals(SSO.Location, FSSO))
                {
                  FSSO = SSO.Location;
                  FSSOBindings = (short)(FSSOBindings + SBXMLSAMLBind.TElSAMLBinding.StrToBinding(SSO.Binding));
                }
            }
        }
      // Same rule again, for artifact resolution endpoints.
      FARS = SBStrUtils.__Global.EmptyString;
      FARSBindings = 0;
      int ARSCounter = 0;
      for (ARSCounter = 0; ARSCounter <= IdPSSO.ArtifactResolutionServices.Count - 1; ARSCounter++)
        {
          if (IdPSSO.ArtifactResolutionServices[ARSCounter] is SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement)
            {
              SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement ARS = IdPSSO.ArtifactResolutionServices[ARSCounter] as SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement;
              if (string.IsNullOrEmpty(FARS) || SBStrUtils.__Global.StringEquals(ARS.Location, FARS))
                {
                  FARS = ARS.Location;
                  FARSBindings = (short)(FARSBindings + SBXMLSAMLBind.TElSAMLBinding.StrToBinding(ARS.Binding));
                }
            }
        }
      // Only the first attribute service found above is used. Without one, FAQS is emptied, which
      // also keeps SaveMetadata from emitting an attribute authority descriptor.
      if (AttributeService != null)
        FAQS = AttributeService.Location;
      else
        FAQS = SBStrUtils.__Global.EmptyString;
      // The list is rebuilt from the descriptor in its order, with no duplicate check.
      FNameIDFormats.Clear();
      int NameIDFormatCounter = 0;
      for (NameIDFormatCounter = 0; NameIDFormatCounter <= IdPSSO.NameIDFormats.Count - 1; NameIDFormatCounter++)
        FNameIDFormats.Add(IdPSSO.NameIDFormats[NameIDFormatCounter]);
      // The full entity ID is stored as the metadata path. SaveMetadata and GetSourceID later pass
      // it to ComposeEndpointURL together with FURL, which Clear has emptied.
      FMetadataURL = (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).EntityID;
    }

    /// <summary>
    /// Decides whether Clear and Destroy pass FSPList and FIdPSSOLinks to FreeList; when it is
    /// false, Clear only empties them. Clear sets it back to true, so a caller that shares its
    /// lists has to set it to false again after each Clear.
    /// </summary>
    protected internal bool OwnLists
    {
      get {
        return FOwnLists;
      }
      set {
        FOwnLists = value;
      }
    }

    /// <summary>
    /// Builds the stream buffers, the name ID format list and the HTTPS server, wires nine server
    /// events to this instance's handlers, and sets the same defaults that Clear restores. The
    /// server starts without SSL and with SendForbiddenAuto off, and the client certificate request
    /// level is set on its SSL control before any use.
    /// </summary>
    public TElSAMLIdentityProvider()
    {
      FData = new MemoryStream(0);
      FResponse = new MemoryStream(0);
      FNameIDFormats = new SBStringList.TElStringList();
      FHTTPSServer = new SBHTTPSServer.TElHTTPSServer();
      FHTTPSServer.SendForbiddenAuto = false;
      FHTTPSServer.SSLMode = false;
      ((FHTTPSServer.GetControl() as SBSSLServer.TElSSLServer)).AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
      FServerName = "SecureBlackbox SAML IDP";
      // ProcessGenericRequest wires the same header, data, body and certificate validation
      // handlers to its own server, but swaps in local send, receive and SSL error handlers.
      FHTTPSServer.OnRequestHeadersReceived += DoRequestHeadersReceived;
      FHTTPSServer.OnData += DoData;
      FHTTPSServer.OnRequestBodyReceived += DoRequestBodyReceived;
      FHTTPSServer.OnSend += DoSend;
      FHTTPSServer.OnReceive += DoReceive;
      FHTTPSServer.OnOpenConnection += DoOpenConnection;
      FHTTPSServer.OnSSLError += DoSSLError;
      FHTTPSServer.OnCloseConnection += DoCloseConnection;
      FHTTPSServer.OnCertificateValidate += DoClientCertificateValidate;
      // Endpoint paths are relative; SaveMetadata joins each one with FURL through
      // ComposeEndpointURL.
      FSSO = "/idp/SingleSignOnService";
      FSLS = "/idp/SingleLogoutService";
      FARS = "/idp/ArtifactResolutionService";
      FAQS = "/idp/AttributeQueryService";
      FIDPSSOPage = "/idpsso";
      FURL = SBStrUtils.__Global.EmptyString;
      FSessionCookieName = "IDPSESSION";
      // Default login page; its form posts fields named login and password to the action given by
      // the %URL% marker.
      FAuthFormTemplate = "<html><head><title>SecureBlackbox SAML Login</title></head><body><center><h1>Enter login credentials</h1><form action=\"%URL%\" method=\"post\">Login:<br/><input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";
      FAccessLevel = SBXMLSAMLCommon.TSBSAMLAccessLevel.salDomain;
      // These lifetimes and limits are repeated verbatim in Clear, so a change to a default has to
      // be made in both places.
      FSessionTTL = 600000;
      FSAMLSessionTTL = 7200000;
      FMaxIssueInstantTimeDiff = 30000;
      FLoginAttemptsLimit = 3;
      FAssertionsTTL = 60000;
      FSignResponse = true;
      FSignAssertions = false;
      FEncryptAssertions = false;
      FArtifact = SBStrUtils.__Global.EmptyString;
      FSignMetadata = false;
      FNotBeforeTimeout = -60000;
      FAssertionsOneTimeUse = false;
      // FCurrentRequestBody is set here only; Clear leaves it alone.
      FCurrentRequestBody = "";
      FPreferredSingleSignOnResponseBinding = 16;
      FPreferredSingleLogoutResponseBinding = 8;
      FMetadataURL = "/idp/metadata";
      // 56 is 8 + 16 + 32, the three bits SaveMetadata checks for logout and sign-on endpoints, so
      // by default each endpoint is published once per binding. The artifact value 2 matches the
      // binding SaveMetadata always uses for that endpoint.
      FSLSBindings = 56;
      FSSOBindings = 56;
      FARSBindings = 2;
      FSPList = new SBLists.ArrayList();
      FIdPSSOLinks = new SBLists.ArrayList();
      FSupportedAuthnContextClasses = new SBStringList.TElStringList();
      // Five authentication context classes are supported by default, including both passive ones.
      // The passive default is set to one of those two, a value
      // SetDefaultPassiveAuthnContextClassRef would also accept.
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocolPassword");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient");
      FDefaultPassiveAuthnContextClassRef = "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
      FSubjectConfirmationMethod = "urn:oasis:names:tc:SAML:2.0:cm:bearer";
      FDefaultNameIDPolicyFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
      FAllowIDPSSO = false;
      // The provider owns its SP and IdP SSO link lists until told otherwise through OwnLists.
      FOwnLists = true;
      FCompatibilityOptions = 0;
    }

    /// <summary>
    /// Frees the HTTPS server, the buffers, the lists and the four certificate fields, releases the
    /// strings, and then calls base.Destroy. Each FreeAndNil goes through a temporary object that
    /// is cast back, which leaves the field null.
    /// </summary>
    public override void Destroy()
    {
      {
        object TempObject = (object) FHTTPSServer;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FHTTPSServer = (SBHTTPSServer.TElHTTPSServer)( TempObject );
        TempObject = (object) FData;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FData = (MemoryStream)( TempObject );
        TempObject = (object) FResponse;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FResponse = (MemoryStream)( TempObject );
        TempObject = (object) FNameIDFormats;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FNameIDFormats = (SBStringList.TElStringList)( TempObject );
        SBUtils.__Global.ReleaseString(ref FURL);
        SBUtils.__Global.ReleaseString(ref FSSO);
        SBUtils.__Global.ReleaseString(ref FSLS);
        SBUtils.__Global.ReleaseString(ref FARS);
        SBUtils.__Global.ReleaseString(ref FAQS);
        SBUtils.__Global.ReleaseString(ref FIDPSSOPage);
        SBUtils.__Global.ReleaseString(ref FMetadataURL);
        SBUtils.__Global.ReleaseString(ref FSessionCookieName);
        SBUtils.__Global.ReleaseString(ref FAuthFormTemplate);
        SBUtils.__Global.ReleaseString(ref FArtifact);
        SBUtils.__Global.ReleaseString(ref FDefaultPassiveAuthnContextClassRef);
        SBUtils.__Global.ReleaseString(ref FSubjectConfirmationMethod);
        SBUtils.__Global.ReleaseString(ref FDefaultNameIDPolicyFormat);
        // List items are released through FreeList only when the lists are owned. This must happen
        // before the containers themselves are freed below, since the fields are null afterwards.
        if (FOwnLists)
          {
            SBXMLSAMLCore.__Global.FreeList(FSPList);
            SBXMLSAMLCore.__Global.FreeList(FIdPSSOLinks);
          }
        TempObject = (object) FSPList;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FSPList = (SBLists.ArrayList)( TempObject );
        TempObject = (object) FIdPSSOLinks;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FIdPSSOLinks = (SBLists.ArrayList)( TempObject );
        TempObject = (object) FSupportedAuthnContextClasses;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FSupportedAuthnContextClasses = (SBStringList.TElStringList)( TempObject );
        // Whatever the four certificate fields hold at this point is freed along with the
        // provider.
        TempObject = (object) FSigningCertificate;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FSigningCertificate = (SBX509.TElX509Certificate)( TempObject );
        TempObject = (object) FEncryptionCertificate;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FEncryptionCertificate = (SBX509.TElX509Certificate)( TempObject );
        TempObject = (object) FMetaSigningCertificate;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FMetaSigningCertificate = (SBX509.TElX509Certificate)( TempObject );
        TempObject = (object) FConfirmationCertificate;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FConfirmationCertificate = (SBX509.TElX509Certificate)( TempObject );
        // The pending response parameters are freed last, before the base class runs its own
        // teardown.
        TempObject = (object) FCurrentResponse;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FCurrentResponse = (SBHTTPSServer.TElHTTPServerResponseParams)( TempObject );
      }
      base.Destroy();
    }

    /// <summary>
    /// Raises FOnBeforeHTTPSServerUse before opening, so a handler can adjust the server while it
    /// is still closed.
    /// </summary>
    public override void Open()
    {
      if (FOnBeforeHTTPSServerUse != null)
        FOnBeforeHTTPSServerUse(this, FHTTPSServer);
      FHTTPSServer.Open();
    }

    /// <summary>
    /// Forwards to the shared server; DataAvailable, Close and GetActive hold no state of their
    /// own.
    /// </summary>
    public override void DataAvailable()
    {
      FHTTPSServer.DataAvailable();
    }

    /// <summary>
    /// Silent is passed through unchanged.
    /// </summary>
    public override void Close(bool Silent)
    {
      FHTTPSServer.Close(Silent);
    }

    public override bool GetActive()
    {
      bool result = default;
      result = FHTTPSServer.Active;
      return result;
    }

    /// <summary>
    /// Builds IdP metadata from the current fields and writes it to Strm, returning true when it
    /// was written. If an OnMetadataPrepared handler sets handled, nothing is written and the
    /// result is false. Either way, the metadata object is freed before returning.
    /// </summary>
    public bool SaveMetadata(Stream Strm)
    {
      bool result = default;
      SBXMLSAMLMetadata.TElSAMLMetadata Metadata = new SBXMLSAMLMetadata.TElSAMLMetadata(true);
      try
        {
          SBXMLSAMLMetadata.TElSAMLIDPSSODescriptorElement IdPSSO = null;
          IdPSSO = new SBXMLSAMLMetadata.TElSAMLIDPSSODescriptorElement();
          // The flag is emitted only when true; a false value is left out rather than written as
          // false.
          if (FWantAuthnRequestsSigned)
            {
              IdPSSO.WantAuthnRequestsSigned = FWantAuthnRequestsSigned;
              IdPSSO.UseWantAuthnRequestsSigned = true;
            }
          // Each configured certificate becomes its own key descriptor, signing before encryption.
          // ConfigureFromIdPMetadata matches descriptors by use, not by order.
          if (FSigningCertificate != null)
            {
              SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement KeyDescriptor = null;
              KeyDescriptor = new SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement();
              KeyDescriptor.Use = SBXMLSAMLMetadata.TSBSAMLKeyUse.skuSigning;
              KeyDescriptor.Init(FSigningCertificate);
              IdPSSO.KeyDescriptors.Add(KeyDescriptor);
            }
          if (FEncryptionCertificate != null)
            {
              SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement KeyDescriptor = null;
              KeyDescriptor = new SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement();
              KeyDescriptor.Use = SBXMLSAMLMetadata.TSBSAMLKeyUse.skuEncryption;
              KeyDescriptor.Init(FEncryptionCertificate);
              IdPSSO.KeyDescriptors.Add(KeyDescriptor);
            }
          // One logout service element is added for each set bit among 8, 16 and 32, all at the
          // same location. With the default 56, all three appear; with 24, only those for 8 and 16
          // appear. Other bits in the mask are not published.
          if ((FSLSBindings & 8) > 0)
            {
              SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement SLS = null;
              SLS = new SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement();
              SLS.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSLS);
              SLS.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(8);
              IdPSSO.SingleLogoutServices.Add(SLS);
            }
          if ((FSLSBindings & 16) > 0)
            {
              SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement SLS = null;
              SLS = new SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement();
              SLS.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSLS);
              SLS.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(16);
              IdPSSO.SingleLogoutServices.Add(SLS);
            }
          if ((FSLSBindings & 32) > 0)
            {
              SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement SLS = null;
              SLS = new SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement();
              SLS.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSLS);
              SLS.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(32);
              IdPSSO.SingleLogoutServices.Add(SLS);
            }
          // Sign-on endpoints follow the same per-bit rule, using FSSOBindings.
          if ((FSSOBindings & 8) > 0)
            {
              SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement SSO = null;
              SSO = new SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement();
              SSO.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSSO);
              SSO.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(8);
              IdPSSO.SingleSignOnServices.Add(SSO);
            }
          if ((FSSOBindings & 16) > 0)
            {
              SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement SSO = null;
              SSO = new SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement();
              SSO.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSSO);
              SSO.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(16);
              IdPSSO.SingleSignOnServices.Add(SSO);
            }
          if ((FSSOBindings & 32) > 0)
            {
              SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement SSO = null;
              SSO = new SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement();
              SSO.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSSO);
              SSO.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(32);
              IdPSSO.SingleSignOnServices.Add(SSO);
            }
          // The artifact endpoint is published whenever its path is non-empty, always with binding
          // 2; FARSBindings is not consulted.
          if (!string.IsNullOrEmpty(FARS))
            {
              SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement ARS = null;
              ARS = new SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement();
              ARS.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FARS);
              ARS.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(2);
              IdPSSO.ArtifactResolutionServices.Add(ARS);
            }
          // Formats reported by the authentication source come first and are added as given.
          // Configured formats follow and are skipped when already present. For example, source
          // [A, B] and configured [B, C] give A, B, C.
          if (FAuthSource != null)
            {
              string[] AddSupIdTypes = null;
              AddSupIdTypes = FAuthSource.GetSupportedIdentifierTypes();
              if (AddSupIdTypes != null)
                {
                  int i = 0;
                  for (i = 0; i < AddSupIdTypes.Length; i++)
                    IdPSSO.NameIDFormats.Add(AddSupIdTypes[i]);
                }
            }
          int j = 0;
          for (j = 0; j <= FNameIDFormats.Count - 1; j++)
            {
              if (IdPSSO.NameIDFormats.IndexOf(FNameIDFormats[j]) < 0)
                IdPSSO.NameIDFormats.Add(FNameIDFormats[j]);
            }
          // EntityID is the URL GetServerURL returns when the bit-1 option is off, and the value
          // GetSourceID hashes when no source ID is set.
          Metadata.RootElement = new SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement();
          (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).EntityID = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL);
          (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors.Add(IdPSSO);
          // A separate attribute authority descriptor is added only when an attribute query path
          // is set. It gets its own copy of the source's formats but none of the configured ones.
          if (!string.IsNullOrEmpty(FAQS))
            {
              SBXMLSAMLMetadata.TElSAMLAttributeServiceElement Attr = null;
              Attr = new SBXMLSAMLMetadata.TElSAMLAttributeServiceElement();
              Attr.Location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FAQS);
              Attr.Binding = SBXMLSAMLBind.TElSAMLBinding.BindingToStr(2);
              SBXMLSAMLMetadata.TElSAMLAttributeAuthorityDescriptorElement AuAuth = null;
              AuAuth = new SBXMLSAMLMetadata.TElSAMLAttributeAuthorityDescriptorElement();
              AuAuth.AttributeServices.Add(Attr);
              if (FAuthSource != null)
                {
                  string[] AddSupIdTypes = null;
                  AddSupIdTypes = FAuthSource.GetSupportedIdentifierTypes();
                  if (AddSupIdTypes != null)
                    {
                      int I = 0;
                      for (I = 0; I < AddSupIdTypes.Length; I++)
                        AuAuth.NameIDFormats.Add(AddSupIdTypes[I]);
                    }
                }
              (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Descriptors.Add(AuAuth);
            }
          // Signing needs both the flag and a metadata signing certificate; if either is missing,
          // the metadata is saved unsigned. DoSignatureHandlerPrepared receives the handler once
          // the certificate is set.
          if (FSignMetadata && FMetaSigningCertificate != null)
            {
              Metadata.Handler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
              (Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = FMetaSigningCertificate;
              (Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement).Signed = true;
              DoSignatureHandlerPrepared(Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler, false);
            }
          // The handler sees the finished but unserialized metadata; setting handled suppresses
          // SaveToStream below.
          bool handled = false;
          if (FOnMetadataPrepared != null)
            FOnMetadataPrepared(this, Metadata, ref handled);
          result = !handled;
          if (result)
            Metadata.SaveToStream(Strm);
        }
      finally
        {
          object TempObject = (object) Metadata;
          SBUtils.__Global.FreeAndNil(ref TempObject);
          Metadata = (SBXMLSAMLMetadata.TElSAMLMetadata)( TempObject );
        }
      return result;
    }

    /// <summary>
    /// Restores the same defaults as the constructor after base.Clear, and empties both streams and
    /// the name ID format list. FCurrentRequestBody and the server's SSL settings are left as they
    /// are.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      FData.SetLength(0);
      FResponse.SetLength(0);
      FHTTPSServer.SendForbiddenAuto = false;
      FNameIDFormats.Clear();
      FServerName = "SecureBlackbox SAML IDP";
      FSSO = "/idp/SingleSignOnService";
      FSLS = "/idp/SingleLogoutService";
      FARS = "/idp/ArtifactResolutionService";
      FAQS = "/idp/AttributeQueryService";
      FIDPSSOPage = "/idpsso";
      FURL = SBStrUtils.__Global.EmptyString;
      FSessionCookieName = "IDPSESSION";
      FAuthFormTemplate = "<html><head><title>SecureBlackbox SAML Login</title></head><body><center><h1>Enter login credentials</h1><form action=\"%URL%\" method=\"post\">Login:<br/><input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";
      FAccessLevel = SBXMLSAMLCommon.TSBSAMLAccessLevel.salDomain;
      FSessionTTL = 600000;
      FSAMLSessionTTL = 7200000;
      FMaxIssueInstantTimeDiff = 30000;
      FLoginAttemptsLimit = 3;
      FAssertionsTTL = 60000;
      FSignResponse = true;
      FSignAssertions = false;
      FEncryptAssertions = false;
      FArtifact = SBStrUtils.__Global.EmptyString;
      FSignMetadata = false;
      FNotBeforeTimeout = -60000;
      FAssertionsOneTimeUse = false;
      FPreferredSingleSignOnResponseBinding = 16;
      FPreferredSingleLogoutResponseBinding = 8;
      FMetadataURL = "/idp/metadata";
      FSLSBindings = 56;
      FSSOBindings = 56;
      FARSBindings = 2;
      // The ownership check runs before FOwnLists is reset below, so the current setting decides
      // how the old contents are released: owned lists go through FreeList, while shared ones are
      // only emptied.
      if (FOwnLists)
        {
          SBXMLSAMLCore.__Global.FreeList(FSPList);
          SBXMLSAMLCore.__Global.FreeList(FIdPSSOLinks);
        }
      else
        {
          FSPList.Clear();
          FIdPSSOLinks.Clear();
        }
      FSupportedAuthnContextClasses.Clear();
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocolPassword");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport");
      FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient");
      FDefaultPassiveAuthnContextClassRef = "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
      FSubjectConfirmationMethod = "urn:oasis:names:tc:SAML:2.0:cm:bearer";
      FDefaultNameIDPolicyFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
      FAllowIDPSSO = false;
      FOwnLists = true;
      FCompatibilityOptions = 0;
    }

    /// <summary>
    /// Runs one raw request through a temporary HTTPS server that shares this instance's request
    /// handlers, and returns the bytes it produced, or null when a local error was recorded. The
    /// request is cloned into FInBuffer and output is collected in FOutBuffer, so these fields are
    /// overwritten on each call.
    /// </summary>
    public byte[] ProcessGenericRequest(long ConnectionID, byte[] Request)
    {
      byte[] result = default;
      SBHTTPSServer.TElHTTPSServer ts = null;
      ts = new SBHTTPSServer.TElHTTPSServer();
      try
        {
          ts.SendForbiddenAuto = false;
          ts.SSLMode = false;
          ((ts.GetControl() as SBSSLServer.TElSSLServer)).AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
          ts.OnRequestHeadersReceived += DoRequestHeadersReceived;
          ts.OnData += DoData;
          ts.OnRequestBodyReceived += DoRequestBodyReceived;
          ts.OnCertificateValidate += DoClientCertificateValidate;
          ts.OnSend += DoLocalSend;
          ts.OnReceive += DoLocalReceive;
          ts.OnSSLError += DoLocalSSLError;
          FInBuffer = SBBufferUtils.__Global.CloneArray(Request);
          FInOffset = 0;
          FOutBuffer = SBUtils.__Global.EmptyArray();
          FOutOffset = 0;
          FlocalErrorCode = 0;
          ts.Open();
          try
            {
              // The loop stops once FInOffset reaches the input length or FlocalErrorCode turns
              // non-zero. This method changes neither, so progress depends on the handlers run
              // inside ts.DataAvailable consuming input or setting an error. If FInBuffer is null
              // or empty, the loop is skipped.
              while (FInOffset < (FInBuffer == null ? 0 : FInBuffer.Length) && FlocalErrorCode == 0)
                ts.DataAvailable();
              // On error, result keeps its default null, so callers must tell null apart from an
              // empty reply.
              if (FlocalErrorCode == 0)
                result = SBBufferUtils.__Global.CloneArray(FOutBuffer);
            }
          finally
            {
              // The server is closed silently even when processing throws, and is then freed by
              // the outer finally.
              ts.Close(true);
            }
        }
      finally
        {
          object TempObject = (object) ts;
          SBUtils.__Global.FreeAndNil(ref TempObject);
          ts = (SBHTTPSServer.TElHTTPSServer)( TempObject );
        }
      return result;
    }
  }

}
