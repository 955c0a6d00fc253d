/*
 * Builds a SAML protocol request or status response from settings held in fields, then writes it
 * out as XML or through a SAML binding. Setters fill fields and internal lists. TS then discards
 * any previous document and handlers, creates new signature and encryption handlers from the
 * stored certificates, and builds a request or response element chosen by the output type, copying
 * the settings into it. Assertions can then be added to the document's assertion list, nested
 * inside it or removed from it. Tv, TP, KD and Ka serialize the result, and each of them needs TS
 * to have run first. Named property access goes through aF and m, and the nested nx class creates
 * instances.
 */
namespace sbx220k {
public partial class bTH : bWA {
  /// <summary>
  /// Set only when the constructor's ownerObject is a bWe; otherwise it stays null.
  /// </summary>
  protected bWe owner;
  /// <summary>
  /// TS sets this for output types 1 to 10. CheckDocumentCreated fails while both this field and
  /// response are null.
  /// </summary>
  protected SBXMLSAMLProtocol.TElSAMLRequestAbstractType request;
  
  /// <summary>
  /// TS sets this for output type 11, and statusResponse.W() picks the concrete class.
  /// </summary>
  protected SBXMLSAMLProtocol.TElSAMLStatusResponseType response;
  
  /// <summary>
  /// TS rebuilds both handlers on each call. Before the first call they are null, so the Sig*
  /// getters return defaults and the Sig* setters ignore writes.
  /// </summary>
  protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler;
  
  protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler;
  
  /// <summary>
  /// Points at the assertion list of the built document. It stays null until TS finds a Response
  /// element or an AuthzDecisionQuery with Evidence, or until Kh adds Evidence.
  /// </summary>
  protected System.Collections.ArrayList assertions;
  /// <summary>
  /// TS creates this only when a non-empty signing chain is set, and then hands it to the signature
  /// handler.
  /// </summary>
  protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
  
  /// <summary>
  /// When true and binding is 0, Tv and TP save the whole DOM document instead of the root
  /// element's XML.
  /// </summary>
  protected bool saveWholeDocument;
  protected string inResponseTo;
  
  /// <summary>
  /// Each list setting is kept as a pair: the owned list, created once in the constructor, and a
  /// Ref field that the getter returns. The Ref field either points at the owned list or is null
  /// after the setter received null. The building code in TS and FillAssertion reads the owned
  /// list, so a null Ref field still behaves as an empty list.
  /// </summary>
  protected bWf assertionConditions;
  
  protected bWf assertionConditionsRef;
  
  protected bTI redirectBindingSettings;
  protected string destination;
  
  protected bTu assertionSubjectID;
  
  protected bWb assertionStatements;
  
  protected bWb assertionStatementsRef;
  
  protected bWW subjectConfirmations;
  
  protected bWW subjectConfirmationsRef;
  
  protected bWT idpEntries;
  
  protected bWT idpEntriesRef;
  
  protected bTu issuer;
  
  protected ZR signingCertificate;
  
  protected ZL signingChain;
  
  protected ZL signingChainRef;
  
  protected bTW manageNameIDRequest;
  
  protected bWW assertionSubjectConfirmations;
  
  protected bWW assertionSubjectConfirmationsRef;
  protected string issueInstant;
  
  protected bTG assertionIDRequest;
  protected string consent;
  protected string version;
  
  protected bWq queryAttributes;
  
  protected bWq queryAttributesRef;
  
  protected bWf authnRequestConditions;
  
  protected bWf authnRequestConditionsRef;
  
  protected bTN logoutRequest;
  protected string id;
  
  protected bTT authnQuery;
  protected string artifact;
  
  protected bTu assertionIssuer;
  /// <summary>
  /// Stays 0 until TS is called. TS rejects 0 and builds documents for 1 to 11.
  /// </summary>
  protected int outputType;
  /// <summary>
  /// Read when saving. 0 writes XML directly, 1 uses SOAP, 3 uses redirect, 4 uses POST, and 5 uses
  /// redirect with an artifact. Any other value reaches the jV.n call in SaveWithBinding.
  /// </summary>
  protected int binding;
  
  protected bTP assertionSettings;
  
  protected bTk nameIDMappingRequest;
  
  protected bTd authzDecisionQuery;
  
  protected bTY artifactSettings;
  
  protected ZR redirectSigningCertificate;
  
  protected bTf statusResponse;
  
  protected bTA authnRequest;
  
  /// <summary>
  /// FillRequest and FillResponse copy this into the message's Signed flag; when it is true the
  /// message also gets the signature handler.
  /// </summary>
  protected bool signed;
  
  protected bTj postBindingSettings;
  
  protected bWq assertionAttributes;
  
  protected bWq assertionAttributesRef;
  
  protected ZR encryptionCertificate;
  
  protected bTu subjectID;
  public string jh()
    { return this.id; }
  public void oH(string value)
    { this.id = value; }
  public bTT jR()
    { return this.authnQuery; }
  public string jy()
    { return this.artifact; }
  public void om(string value)
    { this.artifact = value; }
  /// <summary>
  /// Returns the text form of the assertion issuer through ToString.
  /// </summary>
  public string jE() { return this.assertionIssuer
    .ToString(); }
  /// <summary>
  /// Conversion of the string into assertionIssuer is delegated to the nx factory returned by DS,
  /// cast to bWA.nF, which nx derives from.
  /// </summary>
  public void oi(string value)
    { ((bWA.nF)this.DS()).d(value, this.assertionIssuer); }
  public int jU() { return this.outputType; }
  public int jW() { return this.binding; }
  public void oz(int value)
    { this.binding = value; }
  public bTP jp() { return this.assertionSettings
    ; }
  public bTk jL() { return this.nameIDMappingRequest
    ; }
  public bTd jM()
    { return this.authzDecisionQuery; }
  public bTY jt()
    { return this.artifactSettings; }
  /// <summary>
  /// The previous settings object is passed by reference to jV.p and whatever it leaves is stored.
  /// For a non-null value a new bTY is then created and given the value through aK, so the field
  /// never holds the caller's object.
  /// </summary>
  public void TN(bTY value)
    {
      object obj = this.artifactSettings;
      sbx220k.jV.p(ref obj);
      this.artifactSettings = (bTY)obj;
      if (value != null)
      {
        this.artifactSettings = new bTY();
        this.artifactSettings.aK(value);
      }
    }
  
  public ZR jq()
    { return this.redirectSigningCertificate; }
  /// <summary>
  /// Same replacement pattern as TN: the field ends up holding a fresh ZR given the value through
  /// aK. This certificate is read only when SaveWithBinding runs with binding 3 or 5 and
  /// redirectBindingSettings.q() is true, so it can be set after TS.
  /// </summary>
  public void Ta(ZR value)
    {
      object obj = this.redirectSigningCertificate;
      sbx220k.jV.p(ref obj);
      this.redirectSigningCertificate = (ZR)obj;
      if (value != null)
      {
        this.redirectSigningCertificate = new ZR();
        this.redirectSigningCertificate.aK((jf)value);
      }
    }
  public bTf jf()
    { return this.statusResponse; }
  public bTA jB() { return this.authnRequest
    ; }
  public bool jN() { return this.signed
    ; }
  public void TD(bool value)
    { this.signed = value; }
  public bTj jC()
    { return this.postBindingSettings; }
  public bWq jZ()
    { return this.assertionAttributesRef; }
  /// <summary>
  /// When value is the object already in the Ref field, such as what jZ returned, nothing happens.
  /// Otherwise a non-null value is copied into the owned list through aC and the Ref field points
  /// back at that owned list. Null calls Clear on the owned list and sets the Ref field to null, so
  /// jZ then returns null.
  /// </summary>
  public void To(bWq value)
    {
      if (value != this.assertionAttributesRef)
      {
        if (value != null)
        {
          this.assertionAttributes.aC(value);
          this.assertionAttributesRef = this.assertionAttributes;
        }
        else
        {
          this.assertionAttributes.Clear();
          this.assertionAttributesRef = null;
        }
      }
    }
  /// <summary>
  /// Returns 0 when no document assertion list is bound, so callers need no null check.
  /// </summary>
  public int KG()
    { if (this.assertions != null) return this.assertions.Count; else return 0; }
  public ZR Kj()
    { return this.encryptionCertificate; }
  /// <summary>
  /// TS copies this certificate's H into the encryption handler, so a change here takes effect only
  /// on the next TS call.
  /// </summary>
  public void TT(ZR value)
    {
      object obj = this.encryptionCertificate;
      sbx220k.jV.p(ref obj);
      this.encryptionCertificate = (ZR)obj;
      if (value != null)
      {
        this.encryptionCertificate = new ZR();
        this.encryptionCertificate.aK((jf)value);
      }
    }
  public bool KK()
    { return saveWholeDocument; }
  public void TR(bool value)
    { this.saveWholeDocument = value; }
  public ZL KV()
    { return this.signingChainRef; }
  /// <summary>
  /// Copies the chain into the owned signingChain list instead of keeping value. TS builds the
  /// certificate storage only when signingChainRef is non-null and the list has at least one entry.
  /// </summary>
  public void Tx(ZL value)
    {
      if (value != this.signingChainRef)
      {
        if (value != null)
        {
          this.signingChain.aC(value);
          this.signingChainRef = this.signingChain;
        }
        else
        {
          this.signingChain.Clear();
          this.signingChainRef = null;
        }
      }
    }
  /// <summary>
  /// The Sig* accessors reach into the signature handler that TS creates. Each TS call replaces
  /// that handler, so values written through these accessors before the last TS are not carried
  /// over. Without a handler the getters return an empty string.
  /// </summary>
  public string Ks()
    {
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        return SBXMLUtils.__Global.CanonicalizationMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).CanonicalizationMethod);
      }
      else
      {
        return "";
      }
    }
  
  /// <summary>
  /// A write is applied only when a signature handler exists and value has at least one character;
  /// null or empty leaves the current method as it is. URIToCanonicalizationMethod turns the URI
  /// into the handler's setting.
  /// </summary>
  public void Tj(string value)
    {
      bool b;
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        string a1 = value;
        int i1;
        if (value != null)
        {
          i1 = a1.Length; 
        }
        else
        {
          i1 = 0; 
        }
        b = i1 > 0;
      }
      else
      {
        b = false;
      }
      if (b)
      {
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).CanonicalizationMethod = 
          SBXMLUtils.__Global.URIToCanonicalizationMethod(value);
      }
    }
  
  /// <summary>
  /// Returns true when no signature handler exists yet.
  /// </summary>
  public bool Ko()
    {
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        return ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).SignatureAfterIssuer;
      }
      else
      {
        return true;
      }
    }
  
  /// <summary>
  /// Ignored when no signature handler exists.
  /// </summary>
  public void TQ(bool value)
    {
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).SignatureAfterIssuer = value;
      }
    }
  public string Ki()
    {
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        return SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).SignatureMethod);
      }
      else
      {
        return "";
      }
    }
  
  /// <summary>
  /// Same rule as Tj: only a non-empty URI on an existing handler changes the signature method.
  /// </summary>
  public void TU(string value)
    {
      bool b;
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        string a1 = value;
        int i1;
        if (value != null)
        {
          i1 = a1.Length; 
        }
        else
        {
          i1 = 0; 
        }
        b = i1 > 0;
      }
      else
      {
        b = false;
      }
      if (b)
      {
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).SignatureMethod = 
          SBXMLSec.__Global.URIToSignatureMethod(value);
      }
    }
  
  public string Kx()
    {
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        return SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).DigestMethod);
      }
      else
      {
        return "";
      }
    }
  
  /// <summary>
  /// Same rule as Tj, applied to the digest method.
  /// </summary>
  public void TG(string value)
    {
      bool b;
      if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
      {
        string a1 = value;
        int i1;
        if (value != null)
        {
          i1 = a1.Length; 
        }
        else
        {
          i1 = 0; 
        }
        b = i1 > 0;
      }
      else
      {
        b = false;
      }
      if (b)
      {
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(value);
      }
    }
  
  /// <summary>
  /// Named get for the four Sig* properties: the matching getter's result is passed through
  /// DS().Dx. Any other name falls through to the base class.
  /// </summary>
  protected override string aF(string name)
    {
      if (sbx220k.jV.Y(name, "SigCanonicalizationMethod")) return this.DS().Dx(Ks());
      else if (sbx220k.jV.Y(name, "SigAfterIssuer")) return this.DS().Dx(Ko());
      else if (sbx220k.jV.Y(name, "SigMethod")) return this.DS().Dx(Ki());
      else if (sbx220k.jV.Y(name, "SigDigestMethod")) return this.DS().Dx(Kx());
      else return base.aF(name);
    }
  /// <summary>
  /// Named set, mirroring aF. The string goes through DS().Dj for the three URI properties and
  /// through DS().DQ for SigAfterIssuer before the setter is called. Other names go to the base
  /// class.
  /// </summary>
  protected override void m(string name, string value)
    {
      if (sbx220k.jV.Y(name, "SigCanonicalizationMethod")) Tj(this.DS().Dj(value));
      else if (sbx220k.jV.Y(name, "SigAfterIssuer")) TQ(this.DS().DQ(value));
      else if (sbx220k.jV.Y(name, "SigMethod")) TU(this.DS().Dj(value));
      else if (sbx220k.jV.Y(name, "SigDigestMethod")) TG(this.DS().Dj(value));
      else base.m(name, value);
    }
  /// <summary>
  /// Sets every field to its default: empty strings, new settings objects and each Ref field
  /// pointing at its owned list. Version is "2.0" and outputType is 0, while certificates,
  /// handlers, request and response are null.
  /// </summary>
  public bTH(object ownerObject, object context) : base(ownerObject, context)
    {
      if (ownerObject is bWe) this.owner = (bWe)ownerObject;
      this.inResponseTo = "";
      this.assertionConditions = new bWf();
      this.assertionConditionsRef = this.assertionConditions;
      this.redirectBindingSettings = new bTI();
      this.destination = "";
      this.assertionSubjectID = new bTu();
      this.assertionStatements = new bWb();
      this.assertionStatementsRef = this.assertionStatements;
      this.subjectConfirmations = new bWW();
      this.subjectConfirmationsRef = this.subjectConfirmations;
      this.idpEntries = new bWT();
      this.idpEntriesRef = this.idpEntries;
      this.issuer = new bTu();
      this.signingCertificate = null;
      this.manageNameIDRequest = new bTW();
      this.assertionSubjectConfirmations = new bWW();
      this.assertionSubjectConfirmationsRef = this.assertionSubjectConfirmations;
      this.issueInstant = "";
      this.subjectID = new bTu();
      this.assertionIDRequest = new bTG();
      this.consent = "";
      this.version = "2.0";
      this.queryAttributes = new bWq();
      this.queryAttributesRef = this.queryAttributes;
      this.authnRequestConditions = new bWf();
      this.authnRequestConditionsRef = this.authnRequestConditions;
      this.logoutRequest = new bTN();
      this.id = "";
      this.authnQuery = new bTT();
      this.artifact = "";
      this.assertionIssuer = new bTu();
      this.outputType = 0;
      this.assertionSettings = new bTP();
      this.nameIDMappingRequest = new bTk();
      this.authzDecisionQuery = new bTd();
      this.subjectConfirmations = new bWW();
      this.subjectConfirmationsRef = this.subjectConfirmations;
      this.artifactSettings = new bTY();
      this.redirectSigningCertificate = null;
      this.statusResponse = new bTf();
      this.authnRequest = new bTA();
      this.signed = false;
      this.postBindingSettings = new bTj();
      this.assertionAttributes = new bWq();
      this.assertionAttributesRef = this.assertionAttributes;
      this.encryptionCertificate = null;
      this.saveWholeDocument = false;
      this.fgq = "";
      this.certStorage = null;
      this.signingChain = new ZL();
      this.signingChainRef = this.signingChain;
      this.encryptionHandler = null;
      this.signatureHandler = null;
      this.request = null;
      this.response = null;
    }
  /// <summary>
  /// Passes every owned object, handler, storage and document element to jV.p one by one, storing
  /// back what it leaves, and finally calls base.DG.
  /// </summary>
  public override void DG()
    {
      object obj;
      obj = this.assertionConditions;
      sbx220k.jV.p(ref obj);
      this.assertionConditions = (bWf)obj;
      obj = this.redirectBindingSettings;
      sbx220k.jV.p(ref obj);
      this.redirectBindingSettings = (bTI)obj;
      obj = this.assertionSubjectID;
      sbx220k.jV.p(ref obj);
      this.assertionSubjectID = (bTu)obj;
      obj = this.assertionStatements;
      sbx220k.jV.p(ref obj);
      this.assertionStatements = (bWb)obj;
      obj = this.subjectConfirmations;
      sbx220k.jV.p(ref obj);
      this.subjectConfirmations = (bWW)obj;
      obj = this.idpEntries;
      sbx220k.jV.p(ref obj);
      this.idpEntries = (bWT)obj;
      obj = this.issuer;
      sbx220k.jV.p(ref obj);
      this.issuer = (bTu)obj;
      obj = this.signingCertificate;
      sbx220k.jV.p(ref obj);
      this.signingCertificate = (ZR)obj;
      obj = this.manageNameIDRequest;
      sbx220k.jV.p(ref obj);
      this.manageNameIDRequest = (bTW)obj;
      obj = this.assertionSubjectConfirmations;
      sbx220k.jV.p(ref obj);
      this.assertionSubjectConfirmations = (bWW)obj;
      obj = this.subjectID;
      sbx220k.jV.p(ref obj);
      this.subjectID = (bTu)obj;
      obj = this.assertionIDRequest;
      sbx220k.jV.p(ref obj);
      this.assertionIDRequest = (bTG)obj;
      obj = this.queryAttributes;
      sbx220k.jV.p(ref obj);
      this.queryAttributes = (bWq)obj;
      obj = this.authnRequestConditions;
      sbx220k.jV.p(ref obj);
      this.authnRequestConditions = (bWf)obj;
      obj = this.logoutRequest;
      sbx220k.jV.p(ref obj);
      this.logoutRequest = (bTN)obj;
      obj = this.authnQuery;
      sbx220k.jV.p(ref obj);
      this.authnQuery = (bTT)obj;
      obj = this.assertionIssuer;
      sbx220k.jV.p(ref obj);
      this.assertionIssuer = (bTu)obj;
      obj = this.assertionSettings;
      sbx220k.jV.p(ref obj);
      this.assertionSettings = (bTP)obj;
      obj = this.nameIDMappingRequest;
      sbx220k.jV.p(ref obj);
      this.nameIDMappingRequest = (bTk)obj;
      obj = this.authzDecisionQuery;
      sbx220k.jV.p(ref obj);
      this.authzDecisionQuery = (bTd)obj;
      obj = this.artifactSettings;
      sbx220k.jV.p(ref obj);
      this.artifactSettings = (bTY)obj;
      obj = this.redirectSigningCertificate;
      sbx220k.jV.p(ref obj);
      this.redirectSigningCertificate = (ZR)obj;
      obj = this.statusResponse;
      sbx220k.jV.p(ref obj);
      this.statusResponse = (bTf)obj;
      obj = this.authnRequest;
      sbx220k.jV.p(ref obj);
      this.authnRequest = (bTA)obj;
      obj = this.postBindingSettings;
      sbx220k.jV.p(ref obj);
      this.postBindingSettings = (bTj)obj;
      obj = this.assertionAttributes;
      sbx220k.jV.p(ref obj);
      this.assertionAttributes = (bWq)obj;
      obj = this.encryptionCertificate;
      sbx220k.jV.p(ref obj);
      this.encryptionCertificate = (ZR)obj;
      obj = this.signingChain;
      sbx220k.jV.p(ref obj);
      this.signingChain = (ZL)obj;
      obj = this.certStorage;
      sbx220k.jV.p(ref obj);
      this.certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
      obj = this.encryptionHandler;
      sbx220k.jV.p(ref obj);
      this.encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      obj = this.signatureHandler;
      sbx220k.jV.p(ref obj);
      this.signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      obj = this.request;
      sbx220k.jV.p(ref obj);
      this.request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
      obj = this.response;
      sbx220k.jV.p(ref obj);
      this.response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
      base.DG();
    } // Destroy
  
  /// <summary>
  /// Guards Tv and TP, throwing jP with code 30408711 until TS has built a request or a response.
  /// </summary>
  protected void CheckDocumentCreated()
    {
      if ((this.request == null) && (this.response == null))
      {
        throw new jP(30408711, "New document is not created");
      }
    }
  
  /// <summary>
  /// Call order matters: set certificates and the signing chain before this call, because they are
  /// copied into the new handlers here. Write Sig* settings after it. Worked case: value 3 creates
  /// an AuthnQuery element and adds a Subject only when subjectID.f() is false or at least one
  /// subject confirmation exists; authnQuery then fills the rest. Value 11 builds a response
  /// instead, whose class depends on statusResponse.W().
  /// </summary>
  public void TS(int value)
    {
      // Zero is rejected before any state is touched. An unknown non-zero value is rejected only
      // later, after the old document and handlers have already been replaced.
      if (value == 0) throw new jP(30408708, "Invalid output content type");
      this.outputType = value;
      // The old assertion list belongs to the document being discarded, so the reference is
      // dropped first.
      this.assertions = null;
      object obj = this.encryptionHandler;
      sbx220k.jV.p(ref obj);
      this.encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      obj = this.signatureHandler;
      sbx220k.jV.p(ref obj);
      this.signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      obj = this.request;
      sbx220k.jV.p(ref obj);
      this.request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
      obj = this.response;
      sbx220k.jV.p(ref obj);
      this.response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
      obj = this.certStorage;
      sbx220k.jV.p(ref obj);
      this.certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
      this.encryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
      // The encryption handler gets a certificate only when one was set through TT before this
      // call. Likewise, the signing certificate set through oK is copied into the signature
      // handler only here.
      if (this.encryptionCertificate != null) ((SBXMLSAMLCore.TElSAMLEncryptionHandler)this.encryptionHandler).Certificate = this.encryptionCertificate.H;
      this.signatureHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
      ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).ValidateReferences = true;
      if (this.signingCertificate != null) ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).Certificate = this.signingCertificate.H;
      // With a non-empty chain, a fresh memory storage is passed together with signingChain to
      // bqR.y and then attached to the handler. With an empty or null chain the handler gets no
      // storage.
      if (this.signingChainRef != null && this.signingChain.get_Count() > 0)
      {
        this.certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
        bqR.y(this.signingChain, this.certStorage, true);
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.signatureHandler).CertStorage = this.certStorage;
      }
      if (this.outputType == 1)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
        this.assertionIDRequest.c((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)this.request);
      }
      else if (this.outputType == 2)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();
        // The Subject element is optional: it is created only when a subject ID or a confirmation
        // is present. Output types 2 to 6 repeat the same test.
        if (!this.subjectID.f() || this.subjectConfirmations.get_Count() > 0)
        {
          ((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)this.request).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
          FillSubject(this.subjectID, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)this.request).Subject);
        }
      }
      else if (this.outputType == 3)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
        if (!this.subjectID.f() || this.subjectConfirmations.get_Count() > 0)
        {
          ((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)this.request).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
          FillSubject(this.subjectID, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)this.request).Subject);
        }
        this.authnQuery.n((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)this.request);
      }
      else if (this.outputType == 4)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();
        if (!this.subjectID.f() || this.subjectConfirmations.get_Count() > 0)
        {
          ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)this.request).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
          FillSubject(this.subjectID, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)this.request).Subject);
        }
        // Each stored query attribute gets a new attribute slot in the query. The bTX entry then
        // writes itself into that slot, with the encryption handler passed along.
        for (int i = 0; i < this.queryAttributes.get_Count(); i++)
        {
          int index = ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)this.request).AddAttribute();
          ((bTX)this.queryAttributes.E(i)).DD(((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)this.request)[index], this.encryptionHandler);
        }
      }
      else if (this.outputType == 5)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
        if (!this.subjectID.f() || this.subjectConfirmations.get_Count() > 0)
        {
          ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
          FillSubject(this.subjectID, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Subject);
        }
        this.authzDecisionQuery.r((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request);
      }
      else if (this.outputType == 6)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
        SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authn = (SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)this.request;
        if (!this.subjectID.f() || this.subjectConfirmations.get_Count() > 0)
        {
          authn.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
          FillSubject(this.subjectID, this.subjectConfirmations, authn.Subject);
        }
        // Scoping and its IDPList are created on the first IdP entry, so with no entries the
        // request carries no Scoping element.
        for (int i = 0; i < this.idpEntries.get_Count(); i++)
        {
          if (authn.Scoping == null)
          {
            authn.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
            authn.Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
          }
          int index = authn.Scoping.IDPList.AddIDPEntry();
          ((bTV)this.idpEntries.E(i)).r(authn.Scoping.IDPList[index]);
        }
        // authnRequest.J receives the conditions list and the element; the loop after it then adds
        // each condition through authn.Conditions.
        this.authnRequest.J(this.authnRequestConditions, authn);
        for (int i = 0; i < this.authnRequestConditions.get_Count(); i++)
        {
          authn.Conditions.AddCondition(((bTO)this.authnRequestConditions.E(i)).J());
        }
      }
      else if (this.outputType == 7)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
        this.manageNameIDRequest.p((SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)this.request, this.encryptionHandler);
      }
      else if (this.outputType == 8)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
        this.logoutRequest.n((SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)this.request, this.encryptionHandler);
      }
      else if (this.outputType == 9)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
        this.nameIDMappingRequest.s((SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)this.request, this.encryptionHandler);
      }
      else if (this.outputType == 10)
      {
        this.request = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
        ((SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)this.request).Artifact = this.artifact;
      }
      else if (this.outputType == 11)
      {
        // statusResponse.W() selects the response class: 0 for Response, 1 for ArtifactResponse
        // and 2 for ManageNameIDResponse.
        if (this.statusResponse.W() == 0) this.response = new SBXMLSAMLProtocol.TElSAMLResponseElement();
        else if (this.statusResponse.W() == 1) this.response = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
        else if (this.statusResponse.W() == 2) this.response = new SBXMLSAMLProtocol.TElSAMLManageNameIDResponseElement();
        this.statusResponse.c(this.response, this.encryptionHandler);
      }
      else throw new jP(30408708, "Invalid output content type");
      // Header fields are filled after the type-specific content. The assertion list is bound here
      // only for a Response element or for an AuthzDecisionQuery that already has Evidence. Every
      // other type leaves assertions null, so Kh refuses to add.
      if (this.request != null)
      {
        FillRequest(this.request);
        if (this.request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement && ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Evidence != null) this.assertions = ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Evidence.GetAssertions();
      }
      else if (this.response != null)
      {
        FillResponse(this.response);
        if (this.response is SBXMLSAMLProtocol.TElSAMLResponseElement) this.assertions = ((SBXMLSAMLProtocol.TElSAMLResponseElement)this.response).GetAssertions();
      }
      else throw new jP(30408706, "Invalid output content type");
    }
  /// <summary>
  /// Copies the common header into a request. An ID or issue instant for which jV.V holds is
  /// replaced by a generated ID or the current UTC time, so leaving them unset yields fresh values
  /// on each TS call. The signature handler is attached only when signed is true.
  /// </summary>
  protected void FillRequest(SBXMLSAMLProtocol.TElSAMLRequestAbstractType message)
    {
      message.Consent = this.consent;
      message.Destination = this.destination;
      message.Version = this.version;
      if (sbx220k.jV.V(this.id))
        message.ID = SBXMLSAMLCore.__Global.GenerateID(); else message.ID = this.id;
      if (sbx220k.jV.V(this.issueInstant))
        message.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow(); else message.IssueInstant = sbx220k.jV.W(this.issueInstant);
      message.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
      this.issuer.s(message.Issuer, this.encryptionHandler);
      message.Signed = this.signed;
      if (this.signed) message.Handler = this.signatureHandler;
    }
  /// <summary>
  /// Same header as FillRequest plus InResponseTo, applied to a status response.
  /// </summary>
  protected void FillResponse(SBXMLSAMLProtocol.TElSAMLStatusResponseType message)
    {
      message.Consent = this.consent;
      message.Destination = this.destination;
      message.Version = this.version;
      message.InResponseTo = this.inResponseTo;
      if (sbx220k.jV.V(this.id))
        message.ID = SBXMLSAMLCore.__Global.GenerateID(); else message.ID = this.id;
      if (sbx220k.jV.V(this.issueInstant))
        message.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow(); else message.IssueInstant = sbx220k.jV.W(this.issueInstant);
      message.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
      this.issuer.s(message.Issuer, this.encryptionHandler);
      message.Signed = this.signed;
      if (this.signed) message.Handler = this.signatureHandler;
    }
  /// <summary>
  /// Writes the name ID only when nameID.f() is false. It then appends one SubjectConfirmation per
  /// list entry in list order, each filled by its bTC entry with the encryption handler.
  /// </summary>
  protected void FillSubject(bTu nameID, jk confirmations, SBXMLSAMLCore.TElSAMLSubjectElement subject)
    {
      if (!nameID.f())
      {
        subject.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
        nameID.s(subject.ID, this.encryptionHandler);
      }
      for (int i = 0; i < confirmations.get_Count(); i++)
      {
        int index = subject.AddSubjectConfirmation();
        SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation = subject[index];
        ((bTC)confirmations.E(i)).n(confirmation, this.encryptionHandler);
      }
    }
  /// <summary>
  /// Builds a full assertion from the assertion settings. An ID or issue instant for which jV.V
  /// holds gets a generated ID or the current UTC time. The assertion issuer is required: without
  /// it, jP 30408708 is thrown after ID, time, conditions and version are already set.
  /// </summary>
  protected void FillAssertion(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
    {
      if (sbx220k.jV.V(this.assertionSettings.Ep()))
        assertion.ID = SBXMLSAMLCore.__Global.GenerateID(); else assertion.ID = this.assertionSettings.Ep();
      if (sbx220k.jV.V(this.assertionSettings.ER()))
        assertion.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow(); else assertion.IssueInstant = sbx220k.jV.W(this.assertionSettings.ER());
      // NotBefore and NotOnOrAfter are applied only inside this block, so with an empty conditions
      // list they are not written even when set in assertionSettings.
      if (this.assertionConditions.get_Count() > 0)
      {
        assertion.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
        FillConditions(this.assertionConditions, assertion.Conditions);
        if (!sbx220k.jV.V(this.assertionSettings.ET())) assertion.Conditions.NotBefore = sbx220k.jV.W(this.assertionSettings.ET());
        if (!sbx220k.jV.V(this.assertionSettings.Es())) assertion.Conditions.NotOnOrAfter = sbx220k.jV.W(this.assertionSettings.Es());
      }
      assertion.Version = this.assertionSettings.Ea();
      assertion.Signed = this.assertionSettings.Z();
      if (assertion.Signed) assertion.Handler = this.signatureHandler;
      if (!this.assertionIssuer.f())
      {
        assertion.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
        this.assertionIssuer.s(assertion.Issuer, this.encryptionHandler);
      }
      else throw new jP(30408708, "Assertion issuer is not set");
      // Unlike the request subjects in TS, the assertion subject is written only when the subject
      // ID is set; confirmations alone do not create it.
      if (!this.assertionSubjectID.f())
      {
        assertion.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
        FillSubject(this.assertionSubjectID, this.assertionSubjectConfirmations, assertion.Subject);
      }
      // Attributes are attached to statements by position. Example: with three statements where
      // only statement 1 reports Rx() == 1, and attributes whose s() values are 0, 1 and 1,
      // statement 1 is cleared and then receives the second and third attributes. The attribute
      // with s() 0 is attached nowhere, since statement 0 is not an attribute statement here.
      for (int i = 0; i < this.assertionStatements.get_Count(); i++)
      {
        bTS statementInfo = (bTS)this.assertionStatements.E(i);
        SBXMLSAMLCore.TElSAMLStatementAbstractType statement = statementInfo.t(this.encryptionHandler);
        assertion.AddStatement(statement);
        if (statementInfo.Rx() == 1)
        {
          SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement = (SBXMLSAMLCore.TElSAMLAttributeStatementElement)((object)statement);
          // The statement produced by t is cleared first, so only attributes from
          // assertionAttributes end up in it.
          attributeStatement.Clear();
          for (int j = 0; j < this.assertionAttributes.get_Count(); j++)
          {
            bTX attributeInfo = (bTX)this.assertionAttributes.E(j);
            if (attributeInfo.s() == i)
            {
              SBXMLSAMLCore.TElSAMLAttributeElement attribute = new SBXMLSAMLCore.TElSAMLAttributeElement();
              attributeInfo.DD(attribute, this.encryptionHandler);
              attributeStatement.AddAttribute(attribute);
            }
          }
        }
      }
    }
  /// <summary>
  /// Replaces the existing conditions rather than adding to them: the target is cleared, then each
  /// bTO entry's J() result is added in list order.
  /// </summary>
  protected void FillConditions(bWf source, SBXMLSAMLCore.TElSAMLConditionsElement conditions)
    {
      conditions.Clear();
      for (int i = 0; i < source.get_Count(); i++)
      {
        bTO condition = (bTO)source.E(i);
        conditions.AddCondition(condition.J());
      }
    }
  /// <summary>
  /// assertionSettings.EE() picks the kind. 0 gives a reference by ID from EL() and 1 a reference
  /// by URI from EI(). 2 gives a full assertion, and 3 an encrypted assertion that carries the
  /// encryption handler and is filled like case 2. Any other value throws jP 30408708.
  /// </summary>
  protected SBXMLSAMLCore.TElSAMLAssertionType CreateAssertion()
    {
      SBXMLSAMLCore.TElSAMLAssertionType result;
      if (this.assertionSettings.EE() == 0)
      {
        result = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
        ((SBXMLSAMLCore.TElSAMLAssertionIDRefElement)result).Value = this.assertionSettings.EL();
      }
      else if (this.assertionSettings.EE() == 1)
      {
        result = new SBXMLSAMLCore.TElSAMLAssertionURIRefElement();
        ((SBXMLSAMLCore.TElSAMLAssertionURIRefElement)result).Value = this.assertionSettings.EI();
      }
      else if (this.assertionSettings.EE() == 2)
      {
        result = new SBXMLSAMLCore.TElSAMLAssertionElement();
        FillAssertion((SBXMLSAMLCore.TElSAMLAssertionElement)result);
      }
      else if (this.assertionSettings.EE() == 3)
      {
        result = new SBXMLSAMLCore.TElSAMLEncryptedAssertionElement();
        result.Handler = this.encryptionHandler;
        FillAssertion((SBXMLSAMLCore.TElSAMLAssertionElement)result);
      }
      else throw new jP(30408708, "Invalid assertion type");
      return result;
    }
  public string h()
    { return this.inResponseTo; }
  public void ox(string value)
    { this.inResponseTo = value; }
  /// <summary>
  /// Returns null after oj(null) was called, even though the owned list still exists.
  /// </summary>
  public bWf E()
    { return this.assertionConditionsRef; }
  public void oj(bWf value)
    {
      if (value != this.assertionConditionsRef)
      {
        if (value != null)
        {
          this.assertionConditions.aC(value);
          this.assertionConditionsRef = this.assertionConditions;
        }
        else
        {
          this.assertionConditions.Clear();
          this.assertionConditionsRef = null;
        }
      }
    }
  public bTI W()
    { return redirectBindingSettings; }
  public string p()
    { return this.destination; }
  public void oQ(string value)
    { this.destination = value; }
  public string L()
    { return assertionSubjectID.ToString(); }
  /// <summary>
  /// Like oi, this delegates conversion of the string into assertionSubjectID to the nx factory.
  /// </summary>
  public void oU(string value)
    { ((bWA.nF)this.DS()).d(value, assertionSubjectID); }
  public bWb M()
    { return this.assertionStatementsRef; }
  public void oG(bWb value)
    {
      if (value != this.assertionStatementsRef)
      {
        if (value != null)
        {
          this.assertionStatements.aC(value);
          this.assertionStatementsRef = this.assertionStatements;
        }
        else
        {
          this.assertionStatements.Clear();
          this.assertionStatementsRef = null;
        }
      }
    }
  public bWW t()
    { return this.subjectConfirmationsRef; }
  /// <summary>
  /// Same Ref-pair rule as To; TS reads the owned list for output types 2 to 6.
  /// </summary>
  public void oS(bWW value)
    {
      if (value != this.subjectConfirmationsRef)
      {
        if (value != null)
        {
          this.subjectConfirmations.aC(value);
          this.subjectConfirmationsRef = this.subjectConfirmations;
        }
        else
        {
          this.subjectConfirmations.Clear();
          this.subjectConfirmationsRef = null;
        }
      }
    }
  public bWT q()
    { return this.idpEntriesRef; }
  /// <summary>
  /// Same Ref-pair rule as To; only output type 6 reads these entries, to fill Scoping.
  /// </summary>
  public void ov(bWT value)
    {
      if (value != this.idpEntriesRef)
      {
        if (value != null)
        {
          this.idpEntries.aC(value);
          this.idpEntriesRef = this.idpEntries;
        }
        else
        {
          this.idpEntries.Clear();
          this.idpEntriesRef = null;
        }
      }
    }
  public string f()
    { return this.issuer.ToString(); }
  public string Z()
    { return subjectID.ToString(); }
  public void oP(string value)
    { ((bWA.nF)this.DS()).d(value, this.subjectID); }
  public void oF(string value)
    { ((bWA.nF)this.DS()).d(value, this.issuer); }
  public ZR jG()
    { return this.signingCertificate; }
  /// <summary>
  /// Same replacement pattern as TN. TS copies this certificate's H into the signature handler, so
  /// set it before TS.
  /// </summary>
  public void oK(ZR value)
    {
      object obj = this.signingCertificate;
      sbx220k.jV.p(ref obj);
      this.signingCertificate = (ZR)obj;
      if (value != null)
      {
        this.signingCertificate = new ZR();
        this.signingCertificate.aK((jf)value);
      }
    }
  public bTW jj()
    { return manageNameIDRequest; }
  public bWW jK()
    { return this.assertionSubjectConfirmationsRef; }
  /// <summary>
  /// Same Ref-pair rule as To. FillAssertion reads the owned list only when assertionSubjectID.f()
  /// is false.
  /// </summary>
  public void oC(bWW value)
    {
      if (value != this.assertionSubjectConfirmationsRef)
      {
        if (value != null)
        {
          this.assertionSubjectConfirmations.aC(value);
          this.assertionSubjectConfirmationsRef = this.assertionSubjectConfirmations;
        }
        else
        {
          this.assertionSubjectConfirmations.Clear();
          this.assertionSubjectConfirmationsRef = null;
        }
      }
    }
  public string jV()
    { return this.issueInstant; }
  public void oy(string value)
    { this.issueInstant = value; }
  public bTG js()
    { return this.assertionIDRequest; }
  public string jo()
    { return this.consent; }
  public void ow(string value)
    { this.consent = value; }
  public string ji()
    { return this.version; }
  public void oe(string value)
    { this.version = value; }
  public bWq jx()
    { return this.queryAttributesRef; }
  /// <summary>
  /// Same Ref-pair rule as To; only output type 4 uses these attributes.
  /// </summary>
  public void oB(bWq value)
    {
      if (value != this.queryAttributesRef)
      {
        if (value != null)
        {
          this.queryAttributes.aC(value);
          this.queryAttributesRef = this.queryAttributes;
        }
        else
        {
          this.queryAttributes.Clear();
          this.queryAttributesRef = null;
        }
      }
    }
  public bWf jD()
    { return this.authnRequestConditionsRef; }
  /// <summary>
  /// Same Ref-pair rule as To; only output type 6 uses these conditions.
  /// </summary>
  public void ol(bWf value)
    {
      if (value != this.authnRequestConditionsRef)
      {
        if (value != null)
        {
          this.authnRequestConditions.aC(value);
          this.authnRequestConditionsRef = this.authnRequestConditions;
        }
        else
        {
          this.authnRequestConditions.Clear();
          this.authnRequestConditionsRef = null;
        }
      }
    }
  public bTN ja()
    { return this.logoutRequest; }
  /// <summary>
  /// Writes the built document to stream. With binding 0, saveWholeDocument decides between the DOM
  /// document's own save and the root element's outer XML as UTF-8 bytes. Any other binding writes
  /// the bytes SaveWithBinding returns. The finally block passes the DOM document to jV.p whether
  /// or not the save succeeded.
  /// </summary>
  public void Tv(System.IO.Stream stream)
    {
      byte[] data = null;
      CheckDocumentCreated();
      SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
      try
      {
        SBXMLCore.TElXMLDOMElement element;
        // The element comes from whichever of request and response TS built; CheckDocumentCreated
        // has already ensured one of them is set.
        if (this.request != null) element = this.request.SaveToXML(document);
        else if (this.response != null) element = this.response.SaveToXML(document);
        else element = null;
        document.AppendChild(element);
        if (this.binding == 0)
        {
          if (!this.saveWholeDocument)
          {
            string xml = document.DocumentElement.OuterXML;
            data = SBStrUtils.__Global.StrToUTF8(xml);
          }
          if (this.saveWholeDocument) document.SaveToStream(stream);
          else SBStreams.__Global.StreamWrite(stream, data);
        }
        else
        {
          data = SaveWithBinding(document);
          SBStreams.__Global.StreamWrite(stream, data);
        }
      }
      finally
      {
        object obj = document;
        sbx220k.jV.p(ref obj);
        document = (SBXMLCore.TElXMLDOMDocument)obj;
      }
    }
  /// <summary>
  /// Wraps the document for a SAML binding and returns the result as UTF-8 bytes. Bindings 3 and 5
  /// use the redirect binding, 4 the POST binding and 1 SOAP. Binding 5 returns the encoded
  /// artifact instead of the document. Otherwise output type 11 is saved as a response and every
  /// other type as a request.
  /// </summary>
  protected byte[] SaveWithBinding(SBXMLCore.TElXMLDOMDocument document)
    {
      byte[] artifactData = null;
      SBXMLSAMLBind.TElSAMLArtifact samlArtifact = null;
      SBXMLSAMLBind.TElSAMLBinding samlBinding = null;
      try
      {
        if (this.binding == 3 || this.binding == 5)
        {
          samlBinding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
          ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).URL = this.redirectBindingSettings.I();
          ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).RelayState = this.redirectBindingSettings.f();
          ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).ForceSign = this.redirectBindingSettings.X();
          // Signature algorithm and encoding are copied only when non-empty; otherwise the
          // binding's own values stay.
          string signatureAlg = this.redirectBindingSettings.u();
          int signatureAlgLength;
          if (signatureAlg != null) signatureAlgLength = signatureAlg.Length; else signatureAlgLength = 0;
          if (signatureAlgLength > 0) ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).SignatureAlg = this.redirectBindingSettings.u();
          string encoding = this.redirectBindingSettings.s();
          int encodingLength;
          if (encoding != null) encodingLength = encoding.Length; else encodingLength = 0;
          if (encodingLength > 0) ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).Encoding = this.redirectBindingSettings.s();
          // The redirect binding gets key material only when redirectBindingSettings.q() is true
          // and a redirect signing certificate has been set.
          if (this.redirectBindingSettings.q() && this.redirectSigningCertificate != null) ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).KeyMaterial = this.redirectSigningCertificate.H.KeyMaterial;
          if (this.binding == 5)
          {
            samlArtifact = new SBXMLSAMLBind.TElSAMLArtifact();
            samlArtifact.Initialize(this.artifactSettings.Cy());
            samlArtifact.EndPointIndex = (ushort)this.artifactSettings.d();
            samlArtifact.SourceID = this.artifactSettings.Z();
            // The artifact is written in two passes. The first SaveToBuffer call gets an empty
            // array and a zero size by reference. The array jV.M yields for the resulting size is
            // then passed to the second call.
            int size = 0;
            artifactData = SBUtils.__Global.EmptyArray();
            samlArtifact.SaveToBuffer(ref artifactData, ref size);
            artifactData = sbx220k.jV.M(artifactData, size);
            samlArtifact.SaveToBuffer(ref artifactData, ref size);
          }
        }
        else if (this.binding == 4)
        {
          samlBinding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
          ((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).URL = this.postBindingSettings.q();
          ((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).Mode = bkN.p(this.postBindingSettings.M());
          ((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).RelayState = this.postBindingSettings.p();
          ((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).Body = this.postBindingSettings.t();
          string formTemplate = this.postBindingSettings.L();
          int formTemplateLength;
          if (formTemplate != null) formTemplateLength = formTemplate.Length; else formTemplateLength = 0;
          if (formTemplateLength > 0) ((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).FormTemplate = this.postBindingSettings.L();
        }
        else if (this.binding == 1) samlBinding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
        else sbx220k.jV.n(30408706, "Invalid SAML binding type: ");
        
        // Output type 11 is the only response type, so it alone selects SaveResponse.
        if (this.binding == 5) return SBStrUtils.__Global.StrToUTF8(samlBinding.SaveArtifact(artifactData));
        else if (this.outputType == 11) return SBStrUtils.__Global.StrToUTF8(samlBinding.SaveResponse(document));
        else return SBStrUtils.__Global.StrToUTF8(samlBinding.SaveRequest(document));
      }
      finally
      {
        // Artifact and binding objects are handed to jV.p in finally, so this runs on both return
        // and exception.
        object obj;
        if (samlArtifact != null) { obj = samlArtifact; sbx220k.jV.p(ref obj); samlArtifact = (SBXMLSAMLBind.TElSAMLArtifact)obj; }
        if (samlBinding != null) { obj = samlBinding; sbx220k.jV.p(ref obj); samlBinding = (SBXMLSAMLBind.TElSAMLBinding)obj; }
      }
    }
  /// <summary>
  /// File counterpart of Tv. With binding 0 and saveWholeDocument false, it writes
  /// GetOuterXMLCanonical((short)1) of the root element where Tv writes plain OuterXML, so file and
  /// stream output can differ. Whole documents go through SaveToFile; other bindings go through
  /// SaveWithBinding and WriteFile.
  /// </summary>
  public void TP(string fileName)
    {
      CheckDocumentCreated();
      SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
      try
      {
        SBXMLCore.TElXMLDOMElement element;
        if (this.request != null) element = this.request.SaveToXML(document);
        else if (this.response != null) element = this.response.SaveToXML(document);
        else element = null;
        document.AppendChild(element);
        
        if (this.binding == 0)
        {
          if (!this.saveWholeDocument)
          {
            string xml = document.DocumentElement.GetOuterXMLCanonical((short)1);
            byte[] data = SBStrUtils.__Global.StrToUTF8(xml);
            WriteFile(fileName, data);
          }
          else document.SaveToFile(fileName);
        }
        else
        {
          byte[] data = SaveWithBinding(document);
          WriteFile(fileName, data);
        }
      }
      finally
      {
        object obj = document;
        sbx220k.jV.p(ref obj);
        document = (SBXMLCore.TElXMLDOMDocument)obj;
      }
    }
  /// <summary>
  /// FileMode.Create creates or truncates the file, so null or empty data still leaves an empty
  /// file. FileShare.Read lets other readers open it meanwhile, and Close in finally releases the
  /// handle even if Write fails.
  /// </summary>
  protected void WriteFile(string fileName, byte[] data)
    {
      System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
      try
      {
        if (data != null && data.Length != 0) stream.Write(data, 0, data.Length);
      }
      finally
      {
        stream.Close();
      }
    }
  /// <summary>
  /// Serializes through Tv into a memory stream, rewinds it to position 0 and reads everything
  /// back, so the bytes match what Tv would write to any other stream.
  /// </summary>
  public byte[] KD()
    {
      System.IO.MemoryStream stream = new System.IO.MemoryStream();
      try
      {
        this.Tv(stream);
        SBStreams.__Global.StreamSetPosition(stream, 0L);
        return SBStreams.__Global.StreamReadAll(stream);
      }
      finally
      {
        object obj = stream;
        sbx220k.jV.p(ref obj);
        stream = (System.IO.MemoryStream)obj;
      }
    }
  /// <summary>
  /// Decodes the bytes from KD as UTF-8 text.
  /// </summary>
  public string Ka()
    {
      byte[] data = KD();
      return SBStrUtils.__Global.UTF8ToStr(data);
    }
  /// <summary>
  /// Adds an assertion built by CreateAssertion and returns its index from ArrayList.Add. For an
  /// AuthzDecisionQuery without Evidence, the Evidence element is created first and its assertion
  /// list bound, so that query type accepts assertions even when TS bound none. Throws jP 30408711
  /// when no list is bound.
  /// </summary>
  public int Kh()
    {
      if (this.request != null && this.request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement && ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Evidence == null)
      {
        ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
        this.assertions = ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)this.request).Evidence.GetAssertions();
      }
      if (assertions == null) throw new jP(30408711, "Document not created or assertions are not supported for selected output type");
      return assertions.Add(CreateAssertion());
    }
  /// <summary>
  /// Resets the assertion settings, issuer, subject ID and the owned assertion lists so the next Kh
  /// or TK starts from empty settings. The Ref fields are left as they are.
  /// </summary>
  public void KR()
    {
      assertionSettings.E();
      assertionIssuer.A();
      assertionSubjectID.A();
      this.assertionSubjectConfirmations.Clear();
      this.assertionConditions.Clear();
      this.assertionStatements.Clear();
      this.assertionAttributes.Clear();
    }
  /// <summary>
  /// Removes the assertion at index from the bound list, passing it to jV.p first. Unlike TK, TC
  /// and h, a missing list makes it return quietly instead of throwing.
  /// </summary>
  public void TF(int index)
    {
      if (assertions == null) return;
      if (index < 0 || index >= assertions.Count) sbx220k.jV.V(index, "Assertion index is out of bounds");
      SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      object obj = assertion;
      sbx220k.jV.p(ref obj);
      assertion = (SBXMLSAMLCore.TElSAMLAssertionType)obj;
      assertions.RemoveAt(index);
    }
  /// <summary>
  /// Passes every assertion to jV.p and then empties the list. Does nothing when no list is bound
  /// or the list is empty.
  /// </summary>
  public void Ky()
    {
      if (assertions == null || assertions.Count == 0) return;
      for (int i = 0; i < assertions.Count; i++)
      {
        SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[i] as SBXMLSAMLCore.TElSAMLAssertionType;
        object obj = assertion;
        sbx220k.jV.p(ref obj);
        assertion = (SBXMLSAMLCore.TElSAMLAssertionType)obj;
      }
      assertions.Clear();
    }
  /// <summary>
  /// Nests a new assertion from CreateAssertion inside the Advice of the assertion at index,
  /// creating the Advice element on first use. Returns the position within the Advice, or -1 when
  /// that entry is not a TElSAMLAssertionElement.
  /// </summary>
  public int TK(int index)
    {
      int result = -1;
      if (assertions == null) throw new jP(30408711, "Document not created or assertions are not supported for selected output type");
      if (index < 0 || index >= assertions.Count) sbx220k.jV.V(index, "Assertion index is out of bounds");
      SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
      {
        if (((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice == null) ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice = new SBXMLSAMLCore.TElSAMLAdviceElement();
        result = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice.AddAssertion(CreateAssertion());
      }
      return result;
    }
  /// <summary>
  /// Drops the whole Advice of the assertion at index: the Advice object goes to jV.p and the
  /// property is set to null. Entries that are not TElSAMLAssertionElement are left unchanged.
  /// </summary>
  public void TC(int index)
    {
      if (assertions == null) throw new jP(30408711, "Document not created or assertions are not supported for selected output type");
      if (index < 0 || index >= assertions.Count) sbx220k.jV.V(index, "Assertion index is out of bounds");
      SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
      {
        SBXMLSAMLCore.TElSAMLAdviceElement advice = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice;
        object obj = advice;
        sbx220k.jV.p(ref obj);
        advice = (SBXMLSAMLCore.TElSAMLAdviceElement)obj;
        ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice = null;
      }
    }
  /// <summary>
  /// Removes one nested assertion from the Advice of the assertion at index. When that empties the
  /// Advice, the Advice itself is passed to jV.p and the property is set to null, so a later TK
  /// starts a new Advice.
  /// </summary>
  public void h(int index, int adviceIndex)
    {
      if (assertions == null) throw new jP(30408711, "Document not created or assertions are not supported for selected output type");
      if (index < 0 || index >= assertions.Count) sbx220k.jV.V(index, "Assertion index is out of bounds");
      SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
      {
        SBXMLSAMLCore.TElSAMLAdviceElement advice = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice;
        if (advice == null || adviceIndex < 0 || adviceIndex >= advice.AssertionCount) sbx220k.jV.V(index, "Advice assertion index is out of bounds");
        advice.RemoveAssertion(adviceIndex);
        if (advice.AssertionCount == 0)
        {
          object obj = advice;
          sbx220k.jV.p(ref obj);
          advice = (SBXMLSAMLCore.TElSAMLAdviceElement)obj;
          ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice = null;
        }
      }
    }
  /// <summary>
  /// Factory for bTH. G is the single instance, created in the static constructor; Dv reports
  /// typeof(bTH), and i builds a new bTH from the owner and context. DS returns G, which is why the
  /// string setters can cast DS() to bWA.nF.
  /// </summary>
  public class nx : bWA.nF
    {
      internal static readonly bTH.nx G;
      public nx() { }
      public override System.Type Dv()
        { return typeof(bTH); }
      static nx()
        { G = new bTH.nx(); }
      public override object i(object ownerObject, object context)
        { return new bTH(ownerObject, context); }
    }
  public override jW.CJ DS()
    { return bTH.nx.G; }
 }
 }
