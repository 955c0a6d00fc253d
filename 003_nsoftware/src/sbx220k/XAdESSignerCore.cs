namespace sbx220k
{

  /// <summary>
  /// Extends dX. Later calls rely on the state of the base class, such as edh, ecv, ect, ecw, ecy,
  /// edn, edq, edo and edp.
  /// </summary>
  public class XAdESSignerCore : dX
  {
    /// <summary>
    /// Called by the three store handlers with a kind code (1 for a certificate, 2 for a CRL, 3 for
    /// an OCSP response), the encoded bytes and the URI list, which it may change.
    /// </summary>
    protected bLG storeElementHandler;
    /// <summary>
    /// Called with this instance and the encoded request, with no return value. A handler answers
    /// by setting timestampResponse before it returns.
    /// </summary>
    protected bLN timestampNeededHandler;
    
    #pragma warning disable
    /// <summary>
    /// The signer that SetupSigner configures. It is null until AttachSigner supplies one.
    /// </summary>
    protected SBXMLAdESIntf.TElXAdESSigner signer;
    #pragma warning restore
    
    /// <summary>
    /// When true, DG and AttachSigner pass the current signer to jV.p before they drop it.
    /// AttachSigner always leaves this false.
    /// </summary>
    protected bool ownsSigner;
    protected SBHTTPSClient.TElHTTPSClient httpClient;
    protected SBHTTPTSPClient.TElHTTPTSPClient httpTspClient;
    protected SBTSPClient.TElFileTSPClient fileTspClient;
    protected SBXMLCore.TElXMLDOMDocument xmlDocument;
    /// <summary>
    /// Holds the signing certificate and its extra certificates. PrepareSigningCertificates fills
    /// it, SetupSigner hands it to the signer, and oo empties it.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage signingCertificates;
    /// <summary>
    /// Kept as the short form produced by bYf.I. ReadXAdESVersion turns it back into an int for
    /// callers.
    /// </summary>
    protected short xadesVersion;
    protected short xadesForm;
    /// <summary>
    /// When jV.s reports true for this value, SetupSigner uses the current UTC time in its place.
    /// </summary>
    protected System.DateTime claimedSigningTime;
    protected string timestampServer;
    protected string tspHashAlgorithm;
    protected string tspReqPolicy;
    protected bool ignoreTimestampFailure;
    
    #pragma warning disable
    protected string productionPlace;
    #pragma warning restore
    
    #pragma warning disable
    protected string sigPolicyId;
    #pragma warning restore
    
    protected string sigPolicyDescription;
    protected byte[] sigPolicyHash;
    protected string sigPolicyHashAlgorithm;
    protected string sigPolicyUri;
    protected string sigPolicyExplicitText;
    protected int[] sigPolicyNoticeNumbers;
    protected string sigPolicyNoticeOrganization;
    protected string claimedRoleText;
    protected string claimedRolesXml;
    protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
    protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
    protected string signedPropertiesReferenceId;
    protected string signedPropertiesReferenceHashAlgorithm;
    /// <summary>
    /// Passed to the signer as is. The constructor sets it to -1.
    /// </summary>
    protected int signedPropertiesReferenceIndex;
    protected int signedPropertiesReferenceCanonicalizationMethod;
    protected string signedPropertiesReferenceInclusiveNamespacesPrefixList;
    protected string signingCertificatesHashAlgorithm;
    protected string validationDataRefsHashAlgorithm;
    protected short refsTimestampType;
    protected short validationDataRefsDetails;
    protected short validationDataValuesDetails;
    protected short timestampValidationDataDetails;
    protected int timestampCanonicalizationMethod;
    protected bool includeKnownRevocationInfo;
    protected string xadesPrefix;
    protected string xadesV141Prefix;
    protected string signedPropertiesId;
    protected string signedSignaturePropertiesId;
    protected string qualifyingPropertiesId;
    protected SBXMLAdES.TElXMLQualifyingPropertiesReferenceList qualifyingPropertiesReferences;
    protected string reservedText;
    /// <summary>
    /// Written by a timestamp handler through aR("TimestampResponse") while HandleTimestampNeeded
    /// waits. It is cleared before each request.
    /// </summary>
    protected string timestampResponse;
    /// <summary>
    /// Returns the client for the current timestamp server. The scheme prefixes are compared
    /// case-insensitively, as the final true argument of StringStartsWith shows.
    /// </summary>
    protected SBTSPClient.TElCustomTSPClient ResolveTSPClient()
    {
      SBTSPClient.TElCustomTSPClient client = null;
      if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
      client = httpTspClient; 
      else
      if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
      client = fileTspClient; 
      else
      {
        // Any other scheme lands here. If jV.n returns, the null client is passed on to the
        // caller.
        jV.n(1048584, "Unsupported timestamp type");
      }
      ;
      return client;
    }


    /// <summary>
    /// Converts the stored short version through bYf.M. The SaveSettings check for version 4 uses
    /// this converted value.
    /// </summary>
    protected int ReadXAdESVersion()
    {
      return bYf.M(xadesVersion);
    }

    protected void ApplyXAdESForm(int value)
    {
      xadesForm = bYf.J(value);
    }

    protected void ApplyXAdESVersion(int value)
    {
      xadesVersion = bYf.I(value);
    }

    protected void ApplyClaimedSigningTime(string value)
    {
      claimedSigningTime = jV.W(value);
    }

    protected void ApplySigPolicyHash(byte[] value)
    {
      sigPolicyHash = jV.jB(value);
    }

    /// <summary>
    /// When jV.V accepts the value, it is stored without a check. Otherwise Zm.oX must accept the
    /// name first. Only that conversion is tried, because ConfigureTSPClient uses the same Zm.oX
    /// result as the TSP client's hash algorithm.
    /// </summary>
    protected void ApplyTspHashAlgorithm(string value)
    {
      if (jV.V(value))
      {
        tspHashAlgorithm = value;
      }
      else
      {
        // The original string is stored, not the converted value. If the conversion throws, the
        // assignment is skipped and the field keeps its previous name.
        try
        {
          Zm.oX(value);
          tspHashAlgorithm = value;
        }
        
        catch (System.Exception )
        {
          jV.n(1048580, "Unsupported hash algorithm");
        }
        
      }
      
    }

    /// <summary>
    /// Validated more strictly than the TSP hash. The name must convert through Zm.oX and then map
    /// to an XML digest method, because SetupSigner turns it into
    /// SignedPropertiesReferenceDigestMethod.
    /// </summary>
    protected void ApplySignedPropertiesReferenceHashAlgorithm(string value)
    {
      if (jV.V(value))
      {
        signedPropertiesReferenceHashAlgorithm = value;
      }
      else
      {
        // If either conversion throws, the field is left unchanged and jV.n is called with the
        // same code as for the TSP hash.
        try
        {
          SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(value));
          signedPropertiesReferenceHashAlgorithm = value;
        }
        
        catch (System.Exception )
        {
          jV.n(1048580, "Unsupported hash algorithm");
        }
        
      }
      
    }

    /// <summary>
    /// Uses the same two-step check as the signed-properties hash. The result later becomes
    /// SigningCertificatesDigestMethod.
    /// </summary>
    protected void ApplySigningCertificatesHashAlgorithm(string value)
    {
      if (jV.V(value))
      {
        signingCertificatesHashAlgorithm = value;
      }
      else
      {
        try
        {
          SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(value));
          signingCertificatesHashAlgorithm = value;
        }
        
        catch (System.Exception )
        {
          jV.n(1048580, "Unsupported hash algorithm");
        }
        
      }
      
    }

    /// <summary>
    /// Uses the same two-step check again. The result later becomes ValidationDataRefsDigestMethod.
    /// </summary>
    protected void ApplyValidationDataRefsHashAlgorithm(string value)
    {
      if (jV.V(value))
      {
        validationDataRefsHashAlgorithm = value;
      }
      else
      {
        try
        {
          SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(value));
          validationDataRefsHashAlgorithm = value;
        }
        
        catch (System.Exception )
        {
          jV.n(1048580, "Unsupported hash algorithm");
        }
        
      }
      
    }

    protected string ReadRefsTimestampType()
    {
      return bYf.dF(refsTimestampType);
    }

    protected void ApplyRefsTimestampType(string value)
    {
      // The current stored value is passed to bYf.M along with the new string. The same pattern is
      // used for each details setter below.
      refsTimestampType = bYf.M(value, refsTimestampType);
    }

    protected string ReadValidationDataRefsDetails()
    {
      return bYf.dq(validationDataRefsDetails);
    }

    protected void ApplyValidationDataRefsDetails(string value)
    {
      validationDataRefsDetails = bYf.I(value, validationDataRefsDetails);
    }

    protected string ReadValidationDataValuesDetails()
    {
      return bYf.dG(validationDataValuesDetails);
    }

    protected void ApplyValidationDataValuesDetails(string value)
    {
      validationDataValuesDetails = bYf.E(value, validationDataValuesDetails);
    }

    protected string ReadTimestampValidationDataDetails()
    {
      return bYf.dY(timestampValidationDataDetails);
    }

    protected void ApplyTimestampValidationDataDetails(string value)
    {
      timestampValidationDataDetails = bYf.J(value, timestampValidationDataDetails);
    }

    /// <summary>
    /// Creates the DOM document lazily on first use and then reuses it. Claimed-role XML and
    /// commitment-type indications are built against this single document.
    /// </summary>
    protected SBXMLCore.TElXMLDOMDocument EnsureXmlDocument()
    {
      if (xmlDocument == null)
      xmlDocument = new SBXMLCore.TElXMLDOMDocument();
      return xmlDocument;
    }

    /// <summary>
    /// Both sources can add to the same list. A non-empty plain role text is added first through
    /// AddText. A non-empty XML string is then handed to bYf.q with a fresh TElXMLClaimedRole and
    /// the element name "ClaimedRole". Each new element takes the signer's current XAdESVersion, so
    /// signer must already be set.
    /// </summary>
    protected void FillClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles)
    {
      if (!SBStrUtils.__Global.StringIsEmpty(claimedRoleText))
      roles.AddText(signer.XAdESVersion, GetXmlDocument(), claimedRoleText);
      if (!SBStrUtils.__Global.StringIsEmpty(claimedRolesXml))
      bYf.q(claimedRolesXml, GetXmlDocument(), (SBXMLAdES.TElXMLAnyTypeList)roles, (SBXMLAdES.TElXMLAnyType)new SBXMLAdES.TElXMLClaimedRole(signer.XAdESVersion), "ClaimedRole");
    }

    /// <summary>
    /// An empty hook. SetupSigner calls it after the signer's XAdESVersion is set and before the
    /// other signer options.
    /// </summary>
    protected void BeforeSignerSetup()
    {
    } 
    /// <summary>
    /// An empty hook. SetupSigner calls it after every option is applied and just before
    /// signer.Generate.
    /// </summary>
    protected void BeforeGenerate()
    {
    } 
    // EVENT HANDLERS

    
    #pragma warning disable
    protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator)
    {
      // Prepares the validator with the base class's E and with edn, then makes CRL lookup by name
      // apply when a certificate has no distribution point.
      E(validator);
      edn.E(validator);
      validator.LookupCRLByNameIfDPNotPresent = true;
    }

    protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason)
    {
      // The validator's log text is appended, so edq gathers text across every certificate in one
      // signing. edo and edp are overwritten, so they keep only the last certificate's result.
      edq += validator.InternalLogger.Log.Text;
      edo = Zm.A(validity);
      edp = Zm.n(reason);
      edn.p(validator);
    }

    /// <summary>
    /// A null certificate returns at once and leaves uri unchanged. Otherwise uri is turned into an
    /// array by jV.ji, offered to the handler with kind code 1, and rebuilt by jV.jx. The handler
    /// can therefore edit or replace the URIs written into the signature.
    /// </summary>
    protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string uri)
    {
      
      if (certificate == null)
      return;
      byte[]  data = certificate.CertificateBinary;
      string [] uris = jV.ji(uri);
      if (storeElementHandler != null)
      storeElementHandler(1, data, uris);
      uri = jV.jx(uris);
    }

    /// <summary>
    /// Follows the same flow as HandleStoreCertificate, using the CRL's SaveToBuffer bytes and kind
    /// code 2.
    /// </summary>
    protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string uri)
    {
      
      if (crl == null)
      return;
      byte[]  data = crl.SaveToBuffer();
      string [] uris = jV.ji(uri);
      if (storeElementHandler != null)
      storeElementHandler(2, data, uris);
      uri = jV.jx(uris);
    }

    /// <summary>
    /// Follows the same flow for an OCSP response with kind code 3. The response is saved in two
    /// passes.
    /// </summary>
    protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string uri)
    {
      
      byte[] data = null;
      if (response == null)
      return;
      int size = 0;
      // The first Save runs with a null buffer so that size receives the required length.
      // SetLength then allocates the buffer.
      response.Save(ref data, 0, ref size);
      SBUtils.__Global.SetLength(ref data, size);
      // The second Save fills the buffer. The following SetLength trims the buffer to the size
      // that Save actually reported.
      response.Save(ref data, 0, ref size);
      SBUtils.__Global.SetLength(ref data, size);
      string [] uris = jV.ji(uri);
      if (storeElementHandler != null)
      storeElementHandler(3, data, uris);
      uri = jV.jx(uris);
    }

    protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream reply, ref bool success)
    {
      byte[] buffer = null;
      // Set to false first, so a missing handler, an empty response or a decode failure all report
      // failure to the TSP client.
      success = false;
      SBUtils.__Global.SetLength(ref buffer, (int)request.Length);
      // Rewinds the request first, because the stream may have been left at its end after it was
      // written.
      request.Position = 0;
      request.Read(buffer, 0, buffer != null ? buffer.Length : 0);
      string  encodedRequest = jV.f(buffer, 0, buffer != null ? buffer.Length : 0);
      // Clears the previous answer, so a stale response from an earlier request can never be sent
      // again.
      timestampResponse = "";
      if (timestampNeededHandler != null)
      timestampNeededHandler(this, encodedRequest);
      string  response = timestampResponse;
      if ((response != null ? response.Length : 0) > 0)
      {
        // A decode or write failure is caught and ignored, leaving success false. The signer's
        // IgnoreTimestampFailure setting then decides what happens next.
        try
        {
          byte[]  responseBytes = jV.jf(timestampResponse);
          reply.Write(responseBytes, 0, responseBytes != null ? responseBytes.Length : 0);
          success = true;
        }
        
        catch (System.Exception )
        {
        }
        
      }
      
    }

    #pragma warning restore
    
    //construct
    public XAdESSignerCore():base()
    {
      // Sets the defaults. All three hash-algorithm overrides, and the ID strings that are
      // assigned from jV.g, start from that same value. signedPropertiesReferenceIndex starts at
      // -1, and both TSP clients start with the same hash constant that ConfigureTSPClient falls
      // back to.
      edh = false;
      signer = null;
      ownsSigner = false;
      httpTspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
      httpClient = new SBHTTPSClient.TElHTTPSClient();
      ((dX)this).X(httpClient);
      httpTspClient.HTTPClient = httpClient;
      httpTspClient.HashAlgorithm = 28932;
      fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
      // Copies the hash algorithm from the HTTP client, so the two TSP clients agree until
      // ConfigureTSPClient changes them.
      fileTspClient.HashAlgorithm = httpTspClient.HashAlgorithm;
      // Sends every request from the file TSP client to HandleTimestampNeeded, and from there to
      // the user's handler.
      fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
      xmlDocument = null;
      signingCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      xadesVersion = 3;
      xadesForm = 2;
      timestampServer = "";
      ignoreTimestampFailure = false;
      tspHashAlgorithm = "";
      tspReqPolicy = "";
      xadesPrefix = "xades";
      xadesV141Prefix = "xadesv141";
      signedPropertiesId = "";
      signedSignaturePropertiesId = "";
      qualifyingPropertiesId = "";
      qualifyingPropertiesReferences = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();
      productionPlace = "";
      sigPolicyId = "";
      sigPolicyDescription = "";
      sigPolicyHash = jV.A();
      sigPolicyHashAlgorithm = "";
      sigPolicyUri = "";
      sigPolicyExplicitText = "";
      sigPolicyNoticeNumbers = new int[0];
      claimedRoleText = "";
      claimedRolesXml = "";
      dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
      commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
      signedPropertiesReferenceId = jV.g();
      signedPropertiesReferenceHashAlgorithm = jV.g();
      signedPropertiesReferenceIndex = -1;
      signedPropertiesReferenceCanonicalizationMethod = 0;
      signedPropertiesReferenceInclusiveNamespacesPrefixList = jV.g();
      signingCertificatesHashAlgorithm = jV.g();
      validationDataRefsHashAlgorithm = jV.g();
      refsTimestampType = 0;
      validationDataRefsDetails = 63;
      validationDataValuesDetails = 63;
      timestampValidationDataDetails = 7;
      timestampCanonicalizationMethod = 1;
      includeKnownRevocationInfo = false;
      reservedText = "";
    }



    /// <summary>
    /// Passes the held objects to jV.p one at a time and stores each result back in its field. The
    /// signer goes to jV.p only when this instance owns it, but it is set to null in both cases.
    /// base.DG runs last, after this class's objects are handled.
    /// </summary>
    public override void DG()
    {
      object obj;
      if (ownsSigner)
      {
        obj = signer;
        jV.p(ref obj);
        
        #pragma warning disable
        signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
        #pragma warning restore
        
      }
      
      // Runs whether or not the signer was owned. A signer supplied from outside is dropped
      // without being passed to jV.p.
      signer = null;
      obj = dataObjectFormats;
      jV.p(ref obj);
      dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)obj;
      obj = commitmentTypeIndications;
      jV.p(ref obj);
      commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)obj;
      obj = qualifyingPropertiesReferences;
      jV.p(ref obj);
      qualifyingPropertiesReferences = (SBXMLAdES.TElXMLQualifyingPropertiesReferenceList)obj;
      obj = xmlDocument;
      jV.p(ref obj);
      xmlDocument = (SBXMLCore.TElXMLDOMDocument)obj;
      obj = httpTspClient;
      jV.p(ref obj);
      httpTspClient = (SBHTTPTSPClient.TElHTTPTSPClient)obj;
      obj = fileTspClient;
      jV.p(ref obj);
      fileTspClient = (SBTSPClient.TElFileTSPClient)obj;
      obj = httpClient;
      jV.p(ref obj);
      httpClient = (SBHTTPSClient.TElHTTPSClient)obj;
      obj = signingCertificates;
      jV.p(ref obj);
      signingCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
      base.DG();
    }


    /// <summary>
    /// Reports whether a property name is handled here or by the base class. Da and aR must
    /// recognise the same names. bYf.dn, dw and dV accept the name families of the
    /// data-object-format, commitment-type and qualifying-properties-reference lists.
    /// </summary>
    public override bool DN(string name)
    {
      return base.DN(name)
        || jV.Y(name, "XAdESPrefix")
        || jV.Y(name, "XAdESv141Prefix")
        || jV.Y(name, "SignedPropertiesReferenceID")
        || jV.Y(name, "SignedPropertiesID")
        || jV.Y(name, "SignedSignaturePropertiesID")
        || jV.Y(name, "QualifyingPropertiesID")
        || jV.Y(name, "ProductionPlace")
        || jV.Y(name, "SigPolicyID")
        || jV.Y(name, "SigPolicyDescription")
        || jV.Y(name, "SigPolicyHash")
        || jV.Y(name, "SigPolicyHashAlgorithm")
        || jV.Y(name, "SigPolicyURI")
        || jV.Y(name, "SigPolicyExplicitText")
        || jV.Y(name, "SigPolicyNoticeNumbers")
        || jV.Y(name, "SigPolicyNoticeOrganization")
        || jV.Y(name, "ClaimedRoleText")
        || jV.Y(name, "ClaimedRolesXML")
        || bYf.dn(name)
        || bYf.dw(name)
        || bYf.dV(name)
        || jV.Y(name, "SignedPropertiesReferenceHashAlgorithm")
        || jV.Y(name, "SignedPropertiesReferenceIndex")
        || jV.Y(name, "SignedPropertiesReferenceCanonicalizationMethod")
        || jV.Y(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList")
        || jV.Y(name, "SigningCertificatesHashAlgorithm")
        || jV.Y(name, "RefsTimestampType")
        || jV.Y(name, "ValidationDataRefsHashAlgorithm")
        || jV.Y(name, "ValidationDataRefsDetails")
        || jV.Y(name, "ValidationDataValuesDetails")
        || jV.Y(name, "TimestampValidationDataDetails")
        || jV.Y(name, "TimestampCanonicalizationMethod")
        || jV.Y(name, "IgnoreTimestampFailure")
        || jV.Y(name, "TspHashAlgorithm")
        || jV.Y(name, "TspReqPolicy")
        || jV.Y(name, "TimestampResponse")
        || jV.Y(name, "IncludeKnownRevocationInfoToSignature");
    }

    /// <summary>
    /// Looks up a named property and formats it as a string through jW.CJ.q().Dx. Integer
    /// properties are widened to long first. ClaimedRoleText, ClaimedRolesXML and TimestampResponse
    /// read their fields directly, with no getter. Unknown names go to base.Da.
    /// </summary>
    public override string Da(string name)
    {
      if (jV.Y(name, "XAdESPrefix"))
      return jW.CJ.q().Dx(GetXAdESPrefix()); 
      else
      if (jV.Y(name, "XAdESv141Prefix"))
      return jW.CJ.q().Dx(GetXAdESv141Prefix()); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceID"))
      return jW.CJ.q().Dx(GetSignedPropertiesReferenceID()); 
      else
      if (jV.Y(name, "SignedPropertiesID"))
      return jW.CJ.q().Dx(GetSignedPropertiesID()); 
      else
      if (jV.Y(name, "SignedSignaturePropertiesID"))
      return jW.CJ.q().Dx(GetSignedSignaturePropertiesID()); 
      else
      if (jV.Y(name, "QualifyingPropertiesID"))
      return jW.CJ.q().Dx(GetQualifyingPropertiesID()); 
      else
      if (jV.Y(name, "ProductionPlace"))
      return jW.CJ.q().Dx(GetProductionPlace()); 
      else
      if (jV.Y(name, "SigPolicyID"))
      return jW.CJ.q().Dx(GetSigPolicyID()); 
      else
      if (jV.Y(name, "SigPolicyDescription"))
      return jW.CJ.q().Dx(GetSigPolicyDescription()); 
      else
      if (jV.Y(name, "SigPolicyHash"))
      return jW.CJ.q().Dx(GetSigPolicyHash()); 
      else
      if (jV.Y(name, "SigPolicyHashAlgorithm"))
      return jW.CJ.q().Dx(GetSigPolicyHashAlgorithm()); 
      else
      if (jV.Y(name, "SigPolicyURI"))
      return jW.CJ.q().Dx(GetSigPolicyURI()); 
      else
      if (jV.Y(name, "SigPolicyExplicitText"))
      return jW.CJ.q().Dx(GetSigPolicyExplicitText()); 
      else
      if (jV.Y(name, "SigPolicyNoticeNumbers"))
      return jW.CJ.q().Dx(GetSigPolicyNoticeNumbers()); 
      else
      if (jV.Y(name, "SigPolicyNoticeOrganization"))
      return jW.CJ.q().Dx(GetSigPolicyNoticeOrganization()); 
      else
      if (jV.Y(name, "ClaimedRoleText"))
      return jW.CJ.q().Dx(claimedRoleText); 
      else
      if (jV.Y(name, "ClaimedRolesXML"))
      return jW.CJ.q().Dx(claimedRolesXml); 
      else
      if (bYf.dn(name))
      return jW.CJ.q().Dx(bYf.n(dataObjectFormats, name)); 
      else
      if (bYf.dw(name))
      return jW.CJ.q().Dx(bYf.V(commitmentTypeIndications, name)); 
      else
      if (bYf.dV(name))
      return jW.CJ.q().Dx(bYf.q(qualifyingPropertiesReferences, name)); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceHashAlgorithm"))
      return jW.CJ.q().Dx(GetSignedPropertiesReferenceHashAlgorithm()); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceIndex"))
      return jW.CJ.q().Dx((long)GetSignedPropertiesReferenceIndex()); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceCanonicalizationMethod"))
      return jW.CJ.q().Dx((long)GetSignedPropertiesReferenceCanonicalizationMethod()); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList"))
      return jW.CJ.q().Dx(GetSignedPropertiesReferenceInclusiveNamespacesPrefixList()); 
      else
      if (jV.Y(name, "SigningCertificatesHashAlgorithm"))
      return jW.CJ.q().Dx(GetSigningCertificatesHashAlgorithm()); 
      else
      if (jV.Y(name, "RefsTimestampType"))
      return jW.CJ.q().Dx(GetRefsTimestampType()); 
      else
      if (jV.Y(name, "ValidationDataRefsHashAlgorithm"))
      return jW.CJ.q().Dx(GetValidationDataRefsHashAlgorithm()); 
      else
      if (jV.Y(name, "ValidationDataRefsDetails"))
      return jW.CJ.q().Dx(GetValidationDataRefsDetails()); 
      else
      if (jV.Y(name, "ValidationDataValuesDetails"))
      return jW.CJ.q().Dx(GetValidationDataValuesDetails()); 
      else
      if (jV.Y(name, "TimestampValidationDataDetails"))
      return jW.CJ.q().Dx(GetTimestampValidationDataDetails()); 
      else
      if (jV.Y(name, "TimestampCanonicalizationMethod"))
      return jW.CJ.q().Dx((long)GetTimestampCanonicalizationMethod()); 
      else
      if (jV.Y(name, "IgnoreTimestampFailure"))
      return jW.CJ.q().Dx(GetIgnoreTimestampFailure()); 
      else
      if (jV.Y(name, "TspHashAlgorithm"))
      return jW.CJ.q().Dx(GetTspHashAlgorithm()); 
      else
      if (jV.Y(name, "TspReqPolicy"))
      return jW.CJ.q().Dx(GetTspReqPolicy()); 
      else
      if (jV.Y(name, "TimestampResponse"))
      return jW.CJ.q().Dx(timestampResponse); 
      else
      if (jV.Y(name, "IncludeKnownRevocationInfoToSignature"))
      return jW.CJ.q().Dx(GetIncludeKnownRevocationInfoToSignature()); 
      else
      return base.Da(name);
    }

    /// <summary>
    /// Parses the string value with the jW.CJ.q() converter that matches the property type, such as
    /// Dj for strings, DU for the policy hash, Dv for integers and DQ for booleans. The result goes
    /// to the matching setter, so the hash-algorithm checks and the details conversions still
    /// apply. Unknown names go to base.aR.
    /// </summary>
    public override void aR(string name, string value)
    {
      if (jV.Y(name, "XAdESPrefix"))
      SetXAdESPrefix(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "XAdESv141Prefix"))
      SetXAdESv141Prefix(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceID"))
      SetSignedPropertiesReferenceID(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SignedPropertiesID"))
      SetSignedPropertiesID(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SignedSignaturePropertiesID"))
      SetSignedSignaturePropertiesID(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "QualifyingPropertiesID"))
      SetQualifyingPropertiesID(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "ProductionPlace"))
      SetProductionPlace(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigPolicyID"))
      SetSigPolicyID(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigPolicyDescription"))
      SetSigPolicyDescription(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigPolicyHash"))
      SetSigPolicyHash(jW.CJ.q().DU(value)); 
      else
      if (jV.Y(name, "SigPolicyHashAlgorithm"))
      SetSigPolicyHashAlgorithm(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigPolicyURI"))
      SetSigPolicyURI(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigPolicyExplicitText"))
      SetSigPolicyExplicitText(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigPolicyNoticeNumbers"))
      SetSigPolicyNoticeNumbers(jW.CJ.q().q(value, new int[0])); 
      else
      if (jV.Y(name, "SigPolicyNoticeOrganization"))
      SetSigPolicyNoticeOrganization(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "ClaimedRoleText"))
      claimedRoleText = jW.CJ.q().Dj(value); 
      else
      if (jV.Y(name, "ClaimedRolesXML"))
      claimedRolesXml = jW.CJ.q().Dj(value); 
      else
      if (bYf.dn(name))
      bYf.O(dataObjectFormats, name, jW.CJ.q().Dj(value)); 
      else
      if (bYf.dw(name))
      bYf.h(commitmentTypeIndications, GetXmlDocument(), name, jW.CJ.q().Dj(value)); 
      else
      if (bYf.dV(name))
      bYf.M(qualifyingPropertiesReferences, name, jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceHashAlgorithm"))
      SetSignedPropertiesReferenceHashAlgorithm(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceIndex"))
      SetSignedPropertiesReferenceIndex(jW.CJ.q().Dv(value)); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceCanonicalizationMethod"))
      SetSignedPropertiesReferenceCanonicalizationMethod(jW.CJ.q().Dv(value)); 
      else
      if (jV.Y(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList"))
      SetSignedPropertiesReferenceInclusiveNamespacesPrefixList(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "SigningCertificatesHashAlgorithm"))
      SetSigningCertificatesHashAlgorithm(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "RefsTimestampType"))
      SetRefsTimestampType(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "ValidationDataRefsHashAlgorithm"))
      SetValidationDataRefsHashAlgorithm(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "ValidationDataRefsDetails"))
      SetValidationDataRefsDetails(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "ValidationDataValuesDetails"))
      SetValidationDataValuesDetails(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "TimestampValidationDataDetails"))
      SetTimestampValidationDataDetails(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "TimestampCanonicalizationMethod"))
      SetTimestampCanonicalizationMethod(jW.CJ.q().Dv(value)); 
      else
      if (jV.Y(name, "IgnoreTimestampFailure"))
      SetIgnoreTimestampFailure(jW.CJ.q().DQ(value)); 
      else
      if (jV.Y(name, "TspHashAlgorithm"))
      SetTspHashAlgorithm(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "TspReqPolicy"))
      SetTspReqPolicy(jW.CJ.q().Dj(value)); 
      else
      if (jV.Y(name, "TimestampResponse"))
      timestampResponse = jW.CJ.q().Dj(value); 
      else
      if (jV.Y(name, "IncludeKnownRevocationInfoToSignature"))
      SetIncludeKnownRevocationInfoToSignature(jW.CJ.q().DQ(value)); 
      else
      base.aR(name, value);
    }
    /// <summary>
    /// Copies the base settings and then the XAdES settings into target. Target must be a bLu, and
    /// jV.M is called when it is not. The XAdES version is written only when it is 4, so other
    /// versions leave target's existing value in place.
    /// </summary>
    public void SaveSettings(Zu target)
    {
      if (!((object)target is bLu))
      jV.M();
      target.d(((Zu)this).t());
      target.M(dH());
      target.V(dd());
      target.u(dR());
      target.f(dS());
      target.rA(dY());
      target.Y(dC());
      target.Z(dK());
      target.rw(dO());
      target.rH(dM());
      target.rt(dn());
      target.rX(dI());
      target.rE(dE());
      target.rS(dJ());
      target.dw().aK((jf)dw());
      target.dV().aK((jf)dV());
      target.dx().aK((jf)dx());
      bLu settings = target as bLu;
      settings.d(((dX)this).h());
      settings.E(((dX)this).A());
      settings.p(L());
      if (GetXAdESVersion() == 4)
      settings.u(GetXAdESVersion());
      settings.rg(GetTspHashAlgorithm());
      settings.rA(GetTspReqPolicy());
      settings.Y(GetValidationDataRefsDetails());
      settings.Z(GetValidationDataValuesDetails());
      settings.rt(GetTimestampValidationDataDetails());
      settings.rr(GetTimestampCanonicalizationMethod());
      settings.rN(GetIncludeKnownRevocationInfoToSignature());
    }

    /// <summary>
    /// Mirrors SaveSettings in the other direction and uses the same bLu requirement. The version
    /// is applied only when the source reports 4, so any other stored version leaves this
    /// instance's version unchanged.
    /// </summary>
    public void LoadSettings(Zu source)
    {
      if (!((object)source is bLu))
      jV.M();
      ((Zu)this).d(source.t());
      M(source.dH());
      V(source.dd());
      u(source.dR());
      f(source.dS());
      rA(source.dY());
      Y(source.dC());
      Z(source.dK());
      rw(source.dO());
      rH(source.dM());
      rt(source.dn());
      rX(source.dI());
      rE(source.dE());
      rS(source.dJ());
      dw().aK((jf)source.dw());
      dV().aK((jf)source.dV());
      dx().aK((jf)source.dx());
      bLu settings = source as bLu;
      d(((dX)settings).h());
      E(((dX)settings).A());
      p(((dX)settings).L());
      if (settings.LV() == 4)
      SetXAdESVersion(settings.LV());
      SetTspHashAlgorithm(settings.Lg());
      SetTspReqPolicy(settings.Lz());
      SetValidationDataRefsDetails(settings.Lk());
      SetValidationDataValuesDetails(settings.Lr());
      SetTimestampValidationDataDetails(settings.Le());
      SetTimestampCanonicalizationMethod(settings.LT());
      SetIncludeKnownRevocationInfoToSignature(settings.LB());
    }

    /// <summary>
    /// Copies only the O() state and the three values read through dG, dF and dq. None of the XAdES
    /// settings are copied.
    /// </summary>
    public void LoadState(Zu source)
    {
      if (!((object)source is bLu))
      jV.M();
      bLu settings = source as bLu;
      O().aK((jf)((dX)settings).O());
      rg(settings.dG());
      rr(settings.dF());
      rN(settings.dq());
    }


    /// <summary>
    /// The base reset runs first, and then the signing certificates are removed so that a later
    /// signing cannot reuse them.
    /// </summary>
    public override void oo()
    {
      base.oo();
      signingCertificates.Clear();
    }

    /// <summary>
    /// Rebuilds the certificate store from nothing. The main certificate is added only when
    /// certificate and its H value are both present. The extra certificates are then added by
    /// bqR.f.
    /// </summary>
    public void PrepareSigningCertificates(ZR certificate, ZL certificates)
    {
      signingCertificates.Clear();
      if (certificate != null && certificate.H != null)
      signingCertificates.Add((SBX509.TElX509Certificate)certificate.H, false);
      
      bqR.f(certificates, signingCertificates, false, false);
    }

    /// <summary>
    /// Configures signer from the stored fields and generates the qualifying properties.
    /// hashAlgorithm converts to the fallback digest method for the three optional hash overrides.
    /// The steps must keep this order: the version first, then the hook, then the options, then the
    /// timestamp client, the Included flags, the policy, the roles and the signing time. After that
    /// come BeforeGenerate, Generate, and finally the prefixes, IDs and lists on the generated
    /// QualifyingProperties.
    /// </summary>
    public void SetupSigner(string hashAlgorithm)
    {
      ((Zu)this).d();
      // Zm.oX or HashAlgorithmToDigestMethod may throw on an unknown hash name. That happens here,
      // before the signer is changed.
      short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(hashAlgorithm));
      signer.XAdESVersion = xadesVersion;
      BeforeSignerSetup();
      signer.XAdESForm = xadesForm;
      signer.OfflineMode = ecv;
      signer.GracePeriod = ect;
      signer.SignedPropertiesReferenceIndex = signedPropertiesReferenceIndex;
      // When jV.V accepts the override, the digest from hashAlgorithm is used. For example, if
      // only the signing hash is given, all three digest methods follow it. The two checks below
      // follow the same rule.
      if (jV.V(signedPropertiesReferenceHashAlgorithm))
      signer.SignedPropertiesReferenceDigestMethod = digestMethod; 
      else
      signer.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(signedPropertiesReferenceHashAlgorithm));
      if (jV.V(signingCertificatesHashAlgorithm))
      signer.SigningCertificatesDigestMethod = digestMethod; 
      else
      signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(signingCertificatesHashAlgorithm));
      signer.SigningCertificates = signingCertificates;
      signer.ForceCompleteChainValidation = ecw;
      signer.ReferenceTimestampType = refsTimestampType;
      signer.ValidationDataRefsDetails = validationDataRefsDetails;
      if (jV.V(validationDataRefsHashAlgorithm))
      signer.ValidationDataRefsDigestMethod = digestMethod; 
      else
      signer.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(validationDataRefsHashAlgorithm));
      signer.ValidationDataValuesDetails = validationDataValuesDetails;
      signer.TimestampValidationDataDetails = timestampValidationDataDetails;
      signer.TimestampCanonicalizationMethod = bYf.q(timestampCanonicalizationMethod);
      // Adds handlers with +=. If SetupSigner runs twice on the same signer, each handler is
      // attached again.
      signer.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(this.HandleBeforeCertificateValidate);
      signer.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(this.HandleAfterCertificateValidate);
      signer.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
      signer.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCRL);
      signer.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOCSPResponse);
      // A timestamp client is attached only when a server is set and the form is at least 4 by
      // XAdESFormGreaterOrEqual. ConfigureTSPClient runs first, so the chosen client already has
      // its URL and hash.
      if (!jV.V(timestampServer) && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(xadesForm, 4))
      {
        ConfigureTSPClient();
        signer.TSPClient = ResolveTSPClient();
      }
      
      else
      signer.TSPClient = null;
      // Starts the Included flags at 0, so flags from an earlier setup do not carry over. Each
      // optional element then ORs its bit into this value.
      signer.Included = 0;
      int included;
      if (!SBStrUtils.__Global.StringIsEmpty(this.productionPlace))
      {
        included = signer.Included;
        // Extended forms take bit 8 and fill ProductionPlaceV2. Other forms take bit 2 and fill
        // ProductionPlace. Either way, the DN-style string is parsed by LoadFromDNString.
        if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesForm))
        {
          included |= 8;
          signer.ProductionPlaceV2.LoadFromDNString(this.productionPlace);
        }
        else
        {
          included |= 2;
          signer.ProductionPlace.LoadFromDNString(this.productionPlace);
        }
        
        signer.Included = included;
      }
      
      signer.PolicyId.SigPolicyId.Identifier = this.sigPolicyId;
      signer.PolicyId.SigPolicyId.Description = sigPolicyDescription;
      // The policy hash is set only when both the algorithm and the hash bytes are present. A hash
      // with no algorithm is left out. The bytes are cloned, so later changes to the field do not
      // affect the signer.
      if (!SBStrUtils.__Global.StringIsEmpty(sigPolicyHashAlgorithm) && (sigPolicyHash != null ? sigPolicyHash.Length : 0) > 0)
      {
        signer.PolicyId.SigPolicyHash.DigestValue = SBBufferUtils.__Global.CloneArray(sigPolicyHash);
        signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(Zm.oX(sigPolicyHashAlgorithm)));
      }
      
      SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
      // A URI qualifier (type 1) and a user-notice qualifier (type 2) are added separately, so a
      // policy can carry both.
      if (!SBStrUtils.__Global.StringIsEmpty(sigPolicyUri))
      {
        qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
        signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
        qualifier.QualifierType = 1;
        qualifier.SigPolicyURI.URI = sigPolicyUri;
      }
      
      // A user notice is added if any of its three parts is present. The parts that are not set go
      // into the notice as they are.
      if (!SBStrUtils.__Global.StringIsEmpty(sigPolicyExplicitText) || !SBStrUtils.__Global.StringIsEmpty(sigPolicyNoticeOrganization) || (sigPolicyNoticeNumbers != null ? sigPolicyNoticeNumbers.Length : 0) > 0)
      {
        qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
        signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
        qualifier.QualifierType = 2;
        qualifier.SigPolicyUserNotice.ExplicitText = sigPolicyExplicitText;
        qualifier.SigPolicyUserNotice.NoticeRef.Organization = sigPolicyNoticeOrganization;
        qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = sigPolicyNoticeNumbers;
      }
      
      if (!SBStrUtils.__Global.StringIsEmpty(claimedRoleText) || !SBStrUtils.__Global.StringIsEmpty(claimedRolesXml))
      {
        included = signer.Included;
        // The role bits follow the same pattern as the production place: bit 4 with SignerRoleV2
        // for extended forms, bit 1 with SignerRole otherwise.
        if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesForm))
        {
          included |= 4;
          FillClaimedRoles(signer.SignerRoleV2.ClaimedRoles);
        }
        else
        {
          included |= 1;
          FillClaimedRoles(signer.SignerRole.ClaimedRoles);
        }
        
        signer.Included = included;
      }
      
      signer.IgnoreTimestampFailure = ignoreTimestampFailure;
      signer.IgnoreChainValidationErrors = ecy;
      if (jV.s(claimedSigningTime))
      signer.SigningTime = SBDateUtils.__Global.DateTimeUtcNow(); 
      else
      signer.SigningTime = claimedSigningTime;
      BeforeGenerate();
      // The prefixes, IDs and lists below are applied to signer.QualifyingProperties after
      // Generate, to the object the signer holds at that point.
      signer.Generate();
      signer.QualifyingProperties.XAdESPrefix = bYf.dO(xadesPrefix);
      signer.QualifyingProperties.XAdESv141Prefix = bYf.dO(xadesV141Prefix);
      // Each ID replaces the generated one only when jV.V rejects the stored string. Otherwise the
      // ID that Generate produced is kept.
      if (!jV.V(qualifyingPropertiesId))
      signer.QualifyingProperties.ID = qualifyingPropertiesId;
      if (!jV.V(signedPropertiesId))
      signer.QualifyingProperties.SignedProperties.ID = signedPropertiesId;
      if (!jV.V(signedSignaturePropertiesId))
      signer.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = signedSignaturePropertiesId;
      // Only non-empty entries are copied. Each is cloned for the signer's XAdESVersion, so the
      // stored lists stay owned by this instance.
      for (int index = 0; index < dataObjectFormats.Count; index++)
      {
        SBXMLAdES.TElXMLDataObjectFormat format = dataObjectFormats[index];
        if (!format.IsEmpty())
        signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)format.Clone(signer.XAdESVersion));
      }
      
      for (int index = 0; index < commitmentTypeIndications.Count; index++)
      {
        SBXMLAdES.TElXMLCommitmentTypeIndication indication = commitmentTypeIndications[index];
        if (!indication.IsEmpty())
        signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add((SBXMLAdES.TElXMLCommitmentTypeIndication)indication.Clone(signer.XAdESVersion));
      }
      
      for (int index = 0; index < qualifyingPropertiesReferences.Count; index++)
      {
        SBXMLAdES.TElXMLQualifyingPropertiesReference reference = qualifyingPropertiesReferences[index];
        // Writes the prefix into the stored reference before cloning it, so the clone carries the
        // prefix. The entry in this instance's list keeps the new prefix too.
        reference.XAdESPrefix = bYf.dO(xadesPrefix);
        if (!reference.IsEmpty())
        signer.QualifyingPropertiesReferences.Add((SBXMLAdES.TElXMLQualifyingPropertiesReference)reference.Clone(signer.XAdESVersion));
      }
      
      O().Yd();
    }

    /// <summary>
    /// Takes a signer supplied by the caller. The old signer is passed to jV.p only if this
    /// instance owned it, and ownership is then cleared because the new signer belongs to the
    /// caller. Setup runs at once with hashAlgorithm.
    /// </summary>
    public void AttachSigner(SBXMLAdESIntf.TElXAdESSigner newSigner, string hashAlgorithm)
    {
      if (ownsSigner)
      {
        object obj = signer;
        jV.p(ref obj);
        
        #pragma warning disable
        signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
        #pragma warning restore
        
      }
      
      ownsSigner = false;
      signer = newSigner;
      SetupSigner(hashAlgorithm);
    }
    /// <summary>
    /// Applies the TSP hash, the request policy and the URL to the HTTP TSP client. An empty TSP
    /// hash falls back to the constructor's default constant. An empty policy leaves the client's
    /// previous ReqPolicy unchanged.
    /// </summary>
    public void ConfigureTSPClient()
    {
      string hashName = tspHashAlgorithm;
      int hashLength;
      if (hashName != null)
      hashLength = hashName.Length; 
      else
      hashLength = 0;
      if (hashLength > 0)
      httpTspClient.HashAlgorithm = Zm.oX(tspHashAlgorithm); 
      else
      httpTspClient.HashAlgorithm = 28932;
      string policy = tspReqPolicy;
      int policyLength;
      if (policy != null)
      policyLength = policy.Length; 
      else
      policyLength = 0;
      if (policyLength > 0)
      httpTspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
      httpTspClient.URL = timestampServer;
      // Passes the HTTPS client to the base class's p after the URL is set.
      p(httpClient);
      if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
      Zm.h(fileTspClient, timestampServer, Zm.oW(httpTspClient.HashAlgorithm));
    }

    public SBXMLCore.TElXMLDOMDocument GetXmlDocument()
    {
      return EnsureXmlDocument();
    }

    public SBTSPClient.TElCustomTSPClient GetTSPClient()
    {
      // Chooses a client from the current timestamp server but does not call ConfigureTSPClient.
      // The returned client may therefore still hold its previous URL and hash.
      return ResolveTSPClient();
    }

    public int GetXAdESVersion()
    {
      return ReadXAdESVersion();
    }

    public void SetXAdESVersion(int value)
    {
      ApplyXAdESVersion(value);
    }

    public void SetXAdESForm(int value)
    {
      ApplyXAdESForm(value);
    }

    public void SetClaimedSigningTime(string value)
    {
      ApplyClaimedSigningTime(value);
    }

    public string GetTimestampServer()
    {
      return timestampServer;
    }

    public void SetTimestampServer(string value)
    {
      timestampServer = value;
    }

    public bool GetIgnoreTimestampFailure()
    {
      return ignoreTimestampFailure;
    }

    public void SetIgnoreTimestampFailure(bool value)
    {
      ignoreTimestampFailure = value;
    }

    public string GetTspHashAlgorithm()
    {
      return tspHashAlgorithm;
    }

    public void SetTspHashAlgorithm(string value)
    {
      ApplyTspHashAlgorithm(value);
    }

    public string GetTspReqPolicy()
    {
      return tspReqPolicy;
    }

    public void SetTspReqPolicy(string value)
    {
      tspReqPolicy = value;
    }

    public string GetXAdESPrefix()
    {
      return xadesPrefix;
    }

    public void SetXAdESPrefix(string value)
    {
      xadesPrefix = value;
    }

    public string GetXAdESv141Prefix()
    {
      return xadesV141Prefix;
    }

    public void SetXAdESv141Prefix(string value)
    {
      xadesV141Prefix = value;
    }

    public string GetSignedPropertiesID()
    {
      return signedPropertiesId;
    }

    public void SetSignedPropertiesID(string value)
    {
      signedPropertiesId = value;
    }

    public string GetSignedSignaturePropertiesID()
    {
      return signedSignaturePropertiesId;
    }

    public void SetSignedSignaturePropertiesID(string value)
    {
      signedSignaturePropertiesId = value;
    }

    public string GetQualifyingPropertiesID()
    {
      return qualifyingPropertiesId;
    }

    public void SetQualifyingPropertiesID(string value)
    {
      qualifyingPropertiesId = value;
    }

    public string GetProductionPlace()
    {
      return this.productionPlace;
    }

    public void SetProductionPlace(string value)
    {
      this.productionPlace = value;
    }

    public string GetSigPolicyID()
    {
      return this.sigPolicyId;
    }

    public void SetSigPolicyID(string value)
    {
      this.sigPolicyId = value;
    }

    public string GetSigPolicyDescription()
    {
      return sigPolicyDescription;
    }

    public void SetSigPolicyDescription(string value)
    {
      sigPolicyDescription = value;
    }

    public byte[] GetSigPolicyHash()
    {
      return sigPolicyHash;
    }

    public void SetSigPolicyHash(byte[] value)
    {
      ApplySigPolicyHash(value);
    }

    public string GetSigPolicyHashAlgorithm()
    {
      return sigPolicyHashAlgorithm;
    }

    public void SetSigPolicyHashAlgorithm(string value)
    {
      sigPolicyHashAlgorithm = value;
    }

    public string GetSigPolicyURI()
    {
      return sigPolicyUri;
    }

    public void SetSigPolicyURI(string value)
    {
      sigPolicyUri = value;
    }

    public string GetSigPolicyExplicitText()
    {
      return sigPolicyExplicitText;
    }

    public void SetSigPolicyExplicitText(string value)
    {
      sigPolicyExplicitText = value;
    }

    public int[] GetSigPolicyNoticeNumbers()
    {
      return sigPolicyNoticeNumbers;
    }

    public void SetSigPolicyNoticeNumbers(int[] value)
    {
      sigPolicyNoticeNumbers = value;
    }

    public string GetSigPolicyNoticeOrganization()
    {
      return sigPolicyNoticeOrganization;
    }

    public void SetSigPolicyNoticeOrganization(string value)
    {
      sigPolicyNoticeOrganization = value;
    }

    public string GetSignedPropertiesReferenceID()
    {
      return signedPropertiesReferenceId;
    }

    public void SetSignedPropertiesReferenceID(string value)
    {
      signedPropertiesReferenceId = value;
    }

    public string GetSignedPropertiesReferenceHashAlgorithm()
    {
      return signedPropertiesReferenceHashAlgorithm;
    }

    public void SetSignedPropertiesReferenceHashAlgorithm(string value)
    {
      ApplySignedPropertiesReferenceHashAlgorithm(value);
    }

    public int GetSignedPropertiesReferenceIndex()
    {
      return signedPropertiesReferenceIndex;
    }

    public void SetSignedPropertiesReferenceIndex(int value)
    {
      signedPropertiesReferenceIndex = value;
    }

    public int GetSignedPropertiesReferenceCanonicalizationMethod()
    {
      return signedPropertiesReferenceCanonicalizationMethod;
    }

    public void SetSignedPropertiesReferenceCanonicalizationMethod(int value)
    {
      signedPropertiesReferenceCanonicalizationMethod = value;
    }

    public string GetSignedPropertiesReferenceInclusiveNamespacesPrefixList()
    {
      return signedPropertiesReferenceInclusiveNamespacesPrefixList;
    }

    public void SetSignedPropertiesReferenceInclusiveNamespacesPrefixList(string value)
    {
      signedPropertiesReferenceInclusiveNamespacesPrefixList = value;
    }

    public string GetSigningCertificatesHashAlgorithm()
    {
      return signingCertificatesHashAlgorithm;
    }

    public void SetSigningCertificatesHashAlgorithm(string value)
    {
      ApplySigningCertificatesHashAlgorithm(value);
    }

    public string GetRefsTimestampType()
    {
      // Returns the string form produced by bYf.dF. GetRefsTimestampTypeValue returns the stored
      // short instead.
      return ReadRefsTimestampType();
    }

    public void SetRefsTimestampType(string value)
    {
      ApplyRefsTimestampType(value);
    }

    public short GetRefsTimestampTypeValue()
    {
      return refsTimestampType;
    }

    public string GetValidationDataRefsHashAlgorithm()
    {
      return validationDataRefsHashAlgorithm;
    }

    public void SetValidationDataRefsHashAlgorithm(string value)
    {
      ApplyValidationDataRefsHashAlgorithm(value);
    }

    public string GetValidationDataRefsDetails()
    {
      return ReadValidationDataRefsDetails();
    }

    public void SetValidationDataRefsDetails(string value)
    {
      ApplyValidationDataRefsDetails(value);
    }

    public string GetValidationDataValuesDetails()
    {
      return ReadValidationDataValuesDetails();
    }

    public void SetValidationDataValuesDetails(string value)
    {
      ApplyValidationDataValuesDetails(value);
    }

    public string GetTimestampValidationDataDetails()
    {
      return ReadTimestampValidationDataDetails();
    }

    public void SetTimestampValidationDataDetails(string value)
    {
      ApplyTimestampValidationDataDetails(value);
    }

    public int GetTimestampCanonicalizationMethod()
    {
      return timestampCanonicalizationMethod;
    }

    public void SetTimestampCanonicalizationMethod(int value)
    {
      timestampCanonicalizationMethod = value;
    }

    public bool GetIncludeKnownRevocationInfoToSignature()
    {
      return includeKnownRevocationInfo;
    }

    public void SetIncludeKnownRevocationInfoToSignature(bool value)
    {
      includeKnownRevocationInfo = value;
    }

    public void AddStoreElementHandler(bLG handler)
    {
      // Adds the handler to the delegate rather than replacing it, so several handlers can each
      // see and edit the URI array in turn.
      storeElementHandler += handler;
    }

    public void AddTimestampNeededHandler(bLN handler)
    {
      // Adds the handler to the delegate as well. If several handlers set timestampResponse, the
      // value left by the last one to run is used.
      timestampNeededHandler += handler;
    }
  }

}
