/*
 * Creates XML signatures with an SBXMLSig signer. Af checks and loads the input into etj (and data
 * into X or fet), builds a fresh signer through XX, and adds references from etp or a default one
 * from H. It then attaches X509 or HMAC key info, generates the signature, and saves it detached,
 * enveloping or enveloped according to SignatureType. K, s and i all run Af, with different
 * external and asynchronous flags; m(string) completes an asynchronous signature from a response
 * string, and v(string) reads extra data from one. The signer's formatting, reference-resolution,
 * notification and error callbacks go to the owner G, or to eca when that is set.
 */
using fj;
using System;

namespace sbx240k{
  /// <summary>
  /// Component registered under "XMLSigner". Its settings object eff is cast to AYn throughout, and
  /// the fields below hold per-instance option strings that XX copies into every new signer.
  /// </summary>
  [fX("XMLSigner", 1794, "")]
  public class AYd : AYU
  {
    /// <summary>
    /// Factory for AYd. Bo reports the produced type and S constructs a new AYd for an owner and
    /// context; BM hands out the one shared instance, X.
    /// </summary>
    public class Yk : AYU.YY
    {
      /// <summary>
      /// Created once by the static constructor and returned by every BM call, so all AYd instances
      /// share this factory.
      /// </summary>
      internal static readonly AYd.Yk X;

      public Yk()
      {
      }

      [System.Runtime.CompilerServices.SpecialName]
      override public System.Type Bo()
      {
        return typeof(AYd);
      }

      static Yk()
      {
        AYd.Yk.X = new AYd.Yk();
      }
      /// <summary>
      /// Each call makes a new component; its constructor picks up the owner as G through Qp when
      /// the owner is an AYV.
      /// </summary>
      public override object S(object owner, object context) { return new AYd(owner, context); }
    }

    /// <summary>
    /// Set by Qp only when the owner is an AYV. While it is null, M, E and Y forward nothing, and
    /// AI, AU and AV forward only when eca is set.
    /// </summary>
    protected AYV G;

    /// <summary>
    /// Signer for the running operation, built by XX at the start of Af and m(string) and passed to
    /// XG in their finally blocks. H, y and the handler n dereference it without a null check, so
    /// they depend on an operation having set it.
    /// </summary>
    protected SBXMLSig.TElXMLSigner p;

    /// <summary>
    /// Input type. v() compares it case-insensitively with "xml" and CreateDataObject compares it
    /// with "base64"; the setter T(string) stores only "xml", "data" or "base64" and otherwise
    /// stores "XML".
    /// </summary>
    protected string fex;

    /// <summary>
    /// Enveloping object id, copied into the signer by XX and exposed by name as EnvelopingObjectID
    /// in Ah and o. H may generate an id on the signer when this is empty.
    /// </summary>
    protected string A;

    /// <summary>
    /// Enveloping object encoding, copied into each signer by XX and exposed as
    /// EnvelopingObjectEncoding.
    /// </summary>
    protected string B;

    /// <summary>
    /// Enveloping object MIME type, copied into each signer by XX and exposed as
    /// EnvelopingObjectMimeType.
    /// </summary>
    protected string Q;

    /// <summary>
    /// Restores defaults: settings B becomes 1, the input type becomes "XML", and the three
    /// enveloping-object strings become empty. A signer still held in p is handed to XG. Runs from
    /// the constructor and from Bh after the base reset.
    /// </summary>
    void ResetSettings()
    {
      ((AYn)(object)this.eff).B = 1;
      this.fex = "XML";
      this.A = "";
      this.B = "";
      this.Q = "";
      // p is null right after construction, so the constructor's call skips the release step.
      if (this.p != null)
      this.XG();
    }

    /// <summary>
    /// Adds one default reference when the caller registered none in etp. Its digest method comes
    /// from the eff.XS() string passed through AAQ.lQ, and its URI and content depend on the
    /// signer's SignatureType.
    /// </summary>
    protected void H(SBXMLCore.TElXMLDOMElement element)
    {
      // The enveloped branch below needs an element to reference, so for SignatureType 4 a null
      // element adds nothing.
      if (this.p.SignatureType == 4 && element == null)
      return;
      SBXMLSec.TElXMLReference reference =
      new SBXMLSec.TElXMLReference();
      // The reference is put into the signer's list before it is filled in, so the assignments
      // below change the listed object.
      this.p.References.Add(reference);
      reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(AAQ.lQ(this.eff.XS()));
      if (this.p.SignatureType == 4)
      {
        string uri;
        // An element whose parent is the document itself is the root; it gets the empty URI, which
        // in XML Signature refers to the whole document, instead of an id.
        if ((object)element.ParentNode is SBXMLCore.TElXMLDOMDocument)
        uri = "";
        else
        {
          // The value from AYQ.l with feo and fep becomes the fragment. When it is null or empty,
          // a new "id-" value built by fo.Hv from a random number bounded by 2147483647 is passed
          // to the four-argument AYQ.l overload and used instead.
          uri = AYQ.l(element, this.feo, this.fep);
          string existingId = uri;
          int idLength;
          if ((object)uri != null)
          idLength = existingId.Length;
          else
          idLength = 0;
          if (idLength <= 0)
          {
            uri = "id-" + fo.Hv((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
            AYQ.l(element, uri, this.feo, this.fep);
          }
          // Same-document references use the fragment form, so an id value v becomes the URI "#v".
          uri = "#" + uri;
        }
        reference.URI = uri;
        reference.URINode = element;
        // The enveloped-signature transform excludes the signature, which SaveEnveloped places
        // inside this element, from the digest of the element that contains it.
        reference.TransformChain.AddEnvelopedSignatureTransform();
      }
      else
      if (this.p.SignatureType == 2)
      {
        // For SignatureType 2 the reference points at the enveloping object. A missing id is first
        // generated and stored on the signer, so CreateDataObject and MoveNodesToDataObject later
        // copy the same id into the object the URI names.
        string objectId = this.p.EnvelopingObjectID;
        int objectIdLength;
        if ((object)objectId != null)
        objectIdLength = objectId.Length;
        else
        objectIdLength = 0;
        if (objectIdLength == 0)
        this.p.EnvelopingObjectID =
        "id-" + fo.Hv((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
        reference.URI = "#" + this.p.EnvelopingObjectID;
      }
      else
      {
        // Any other SignatureType uses fev as the URI, and the content is supplied directly on the
        // reference.
        reference.URI = this.fev;
        // When y() holds (type 1 with a separate data source), the data is the document X,
        // canonicalized with transform 1, if ((AYU)this).u() is true; otherwise it is CloneArray
        // of the raw bytes in fet.
        if (this.y())
        {
          if (((AYU)this).u())
          {
            reference.URINode = this.X.DocumentElement;
            reference.TransformChain.AddCanonicalizationTransform(1);
          }
          else
          reference.URIData = SBBufferUtils.__Global.CloneArray(this.fet);
        }
        else
        if (this.v())
        {
          // Without separate data, xml input signs the loaded document etj, and other input types
          // sign CloneArray of the raw input bytes ece.
          reference.URINode = this.etj.DocumentElement;
          reference.TransformChain.AddCanonicalizationTransform(1);
        }
        else
        reference.URIData = SBBufferUtils.__Global.CloneArray(this.ece);
      }
    }

    /// <summary>
    /// Runs one signing pass. external routes the key operation through OnRemoteSign, and
    /// asynchronous stops after InitiateAsyncSign instead of saving. The returned state is assigned
    /// only on the asynchronous path, so K and s ignore it. Input checks and loading happen only
    /// while k is 0. k is raised for the pass, and b receives in the outer finally whether the pass
    /// reached its end.
    /// </summary>
    protected SBDC.TElDCAsyncState Af(bool external, bool asynchronous)
    {
      SBDC.TElDCAsyncState state = null;
      // ech and settings.ega are reset with fo.b() first; ega gets the new signature value only
      // after generation has run.
      this.ech = fo.b();
      AYn settings = (AYn)(object)this.eff;
      ((oo)settings).Xt();
      settings.ega = fo.b();
      // With k already above zero, the checks and the document reload below are skipped, and the
      // documents already in etj and X are used.
      if (this.k == 0)
      {
        if (this.v() ? false : settings.G == 4)
        fo.m(1048578, "Neither input filename nor an input stream have been provided");
        bool noInput;
        // For xml input whose setting G is not 1, with fo.H(ecc) true and no ecd stream, a null or
        // empty ece counts as no input.
        if ((this.v() && !(settings.G == 1) && fo.H(this.ecc)) ?
        this.ecd == null : false)
        {
          byte[] inputData = this.ece;
          int inputLength;
          if (inputData != null)
          inputLength = inputData.Length;
          else
          inputLength = 0;
          noInput = inputLength == 0;
        }
        else
        noInput = false;
        if (noInput)
        fo.m(1048578, "Neither input filename nor an input stream have been provided");
        // ecf (when fo.H(ecf) is false) and the ecg stream together are rejected.
        if (fo.H(this.ecf) ? false : !(this.ecg == null))
        fo.m(1048578, "Either output filename or output stream should be specified, but not both");
      }
      // esa is copied straight into the signer by XX, and a value of 0 is refused on every pass.
      if (settings.esa == 0)
      fo.m(1048578, "Requires an explicit canonicalization method");
      // Certificate checks apply only to local synchronous signing without an HMAC key (esb).
      // External passes sign through the OnRemoteSign handler and asynchronous passes defer the
      // signature, so neither needs a local private key here.
      if (!external ? !asynchronous : false)
      if (!settings.esb)
      {
        if (this.eew != null ?
        this.eew.GT() == null : true)
        fo.m(1048578, "No signing certificate is provided");
        if (!this.eew.GT().PrivateKeyExists)
        fo.m(1048581, "The certificate does not have an associated private key");
      }
      object disposable;
      if (this.k == 0)
      {
        // etj and X are each passed to fo.v and then replaced by a new empty TElXMLDOMDocument
        // before anything is loaded.
        disposable = this.etj;
        fo.v(ref disposable);
        this.etj = (SBXMLCore.TElXMLDOMDocument)disposable;
        this.etj = new SBXMLCore.TElXMLDOMDocument();
        disposable = this.X;
        fo.v(ref disposable);
        this.X = (SBXMLCore.TElXMLDOMDocument)disposable;
        this.X = new SBXMLCore.TElXMLDOMDocument();
        // For xml input, ((AYU)this).e() runs only when there is some input: fo.H(ecc) false, a
        // non-null ecd, or a non-empty ece. Other input types go through LoadInputData, which
        // fills ece from ecc or ecd.
        if (this.v())
        {
          bool hasInput;
          if (fo.H(this.ecc) ? this.ecd != null : true)
          hasInput = true;
          else
          {
            byte[] bufferedInput = this.ece;
            int bufferedLength;
            if (bufferedInput != null) bufferedLength = bufferedInput.Length; else bufferedLength = 0;
            hasInput = bufferedLength > 0;
          }
          if (hasInput)
          ((AYU)this).e();
        }
        else
        if (fo.H(this.ecc) ? this.ecd != null : true)
        this.LoadInputData();
        // fI raised by y, s or m(false) is rethrown as it is; any other exception goes to IM.AM
        // with "Failed to load the file".
        try
        {
          ((AYU)this).y();
          ((AYU)this).s();
          // m(false) runs only when eev is set and feq holds at least one entry.
          if (!this.eev ?
          false :
          this.feq.Count >
          0)
          this.m(false);
        }
        catch (fI)
        {
          throw;
        }
        catch (System.Exception error)
        {
          IM.AM(error, "Failed to load the file");
        }
      }
      // completed stays false when anything below throws, and b receives that flag either way.
      bool completed = false;
      this.k++;
      try
      {
        SBXMLCore.TElXMLDOMElement targetElement = null;
        SBXMLCore.TElXMLDOMNode targetNode = null;
        SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
        SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
        SBXMLCore.TElXMLDOMDocument oldDocument = null;
        SBXMLSig.TElXMLObject dataObject = null;
        // A new signer is built from the current settings on every pass, so nothing carries over
        // from an earlier signer.
        this.p = this.XX();
        bool hasData;
        // For SignatureType 1 a data source exists when fo.H(fer) is false, fes is non-null, or
        // fet is non-empty. This is the same test as the first half of y().
        if (this.p.SignatureType == 1)
        {
          if (fo.H(this.fer) ? !(this.fes == null) : true)
          hasData = true;
          else
          {
            byte[] dataBuffer = this.fet;
            int dataLength;
            if (dataBuffer != null) dataLength = dataBuffer.Length; else dataLength = 0;
            hasData = dataLength > 0;
          }
        }
        else
        hasData = false;
        if (hasData)
        {
          bool noData;
          if (!fo.H(this.fer) ? false : this.fes == null)
          {
            byte[] dataContent = this.fet;
            int contentLength;
            if (dataContent != null) contentLength = dataContent.Length; else contentLength = 0;
            noData = contentLength == 0;
          }
          else
          noData = false;
          if (noData)
          fo.m(1048578, "Neither data filename nor a data stream have been provided");
          // fer and fes together are refused, and a fer path must exist on disk according to
          // File.Exists.
          if (fo.H(this.fer) ?
          false : !(this.fes == null))
          fo.m(1048578, "Either data filename or data stream should be specified, but not both");
          if (fo.H(this.fer) ?
          false : !System.IO.File.Exists(this.fer))
          fo.m(39845890, "Data file does not exist");
          // The data is then loaded by ((AYU)this).c() when u() holds, or by J() when fer or fes
          // supplies it.
          if (((AYU)this).u())
          ((AYU)this).c();
          else
          if (fo.H(this.fer) ? this.fes != null : true)
          this.J();
        }
        // External signing accepts only efa.H() == 0, which maps to PKCS#1 remote signatures.
        // ExternalHashCalculation comes from efa.un(), and OnRemoteSign is subscribed with this.H.
        if (external)
        {
          if (this.efa.H() == 0)
          this.p.RemoteSigningParams.SignatureType =
          SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
          else
          fo.m(1048578, "Unsupported async sign method");
          this.p.RemoteSigningParams.ExternalHashCalculation =
          this.efa.un();
          this.p.OnRemoteSign +=
          new SBXMLSig.TSBXMLRemoteSignEvent(this.H);
        }
        // Collects certificates for KeyInfo. The finally below passes this storage to fo.v along
        // with x509Data, hmacData, oldDocument and dataObject.
        SBCustomCertStorage.TElMemoryCertStorage certStorage =
        new SBCustomCertStorage.TElMemoryCertStorage
        ((SBBaseClasses.TSBComponentBase)null);
        try
        {
          // Stays empty for SignatureType 4 and 2; other types take fev. Its only use is as the
          // last argument to AYQ.n.
          string referenceUri = "";
          if (this.p.SignatureType == 4)
          {
            // For SignatureType 4, h finds the element named by settings.fem in etj using the eto
            // namespaces; a null result goes to fo.m as "XML element not found".
            targetElement = this.h
            (
            this.etj,
            settings.fem,
            this.eto
            );
            if (targetElement == null)
            fo.m(39845896, "XML element not found: " +
            settings.fem);
          }
          else
          if (this.p.SignatureType == 2)
          {
            // For SignatureType 2 with xml input, fem selects a node set in etj. With one match,
            // that node is kept as targetNode and later wrapped by SaveEnveloping. With three
            // matches, all three are cloned into a data object and removed from etj, and the
            // signature switches to type 4 inside the first match's parent.
            if (this.v())
            {
              SBXMLCore.TElXMLNodeSet nodes =
              AYQ.i(this.etj, settings.fem, this.eto);
              try
              {
                if (nodes != null ?
                nodes.Count == 0 : true)
                fo.m(39845896, "XML element not found: " +
                settings.fem);
                if (nodes.Count == 1)
                targetNode = nodes[0];
                else
                {
                  // The default reference has to be added while SignatureType is still 2, so that
                  // H points it at the enveloping object id rather than at an element.
                  if (this.etp.Count == 0)
                  this.H((SBXMLCore.TElXMLDOMElement)null);
                  this.p.SignatureType = 4;
                  targetElement = (SBXMLCore.TElXMLDOMElement)(object)nodes[0].ParentNode;
                  dataObject = this.MoveNodesToDataObject(nodes);
                }
              }
              finally
              {
                // The node set goes to fo.v whether or not the lookup succeeded.
                disposable = nodes;
                fo.v(ref disposable);
                nodes = (SBXMLCore.TElXMLNodeSet)disposable;
              }
            }
            else
            {
              // For other input types, the enveloping case becomes SignatureType 1 and the raw
              // input is wrapped in a data object by CreateDataObject. As above, the reference is
              // added first, while the type is still 2.
              if (this.etp.Count == 0)
              this.H((SBXMLCore.TElXMLDOMElement)null);
              this.p.SignatureType = 1;
              dataObject = this.CreateDataObject();
            }
          }
          else
          referenceUri = this.fev;
          // References registered through m(target, id, generateId) or Az are in etp. AYQ.n
          // resolves them against X and fet when y() holds and against etj and ece otherwise. Only
          // with an empty etp and a signer that has no reference yet does H add the default one.
          if (this.etp.Count > 0)
          {
            if (this.y())
            AYQ.n
            (
            this.etp,
            this.p.References,
            this.X,
            this.fet,
            this.eto,
            this.feo,
            this.fep,
            SBXMLUtils.__Global.StringToXMLString(referenceUri)
            );
            else
            AYQ.n
            (
            this.etp,
            this.p.References,
            this.etj,
            this.ece,
            this.eto,
            this.feo,
            this.fep,
            SBXMLUtils.__Global.StringToXMLString(referenceUri)
            );
          }
          else
          if (this.p.References.Count == 0)
          this.H(targetElement);
          // The signing certificate, when there is one, enters the storage before AAY.d adds eex's
          // certificates. X509 KeyInfo is attached only when at least one certificate was
          // collected.
          if (this.eew != null ?
          this.eew.GT() != null : false)
          certStorage.Add
          (
          (SBX509.TElX509Certificate)this.eew.GT(),
          true
          );
          AAY.d(this.eex, certStorage, false);
          if (certStorage.Count > 0)
          {
            x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
            x509Data.IncludeKeyValue = this.ets;
            x509Data.IncludeDataParams = this.ett;
            x509Data.CertStorage = certStorage;
            this.p.KeyData = x509Data;
          }
          // With an HMAC key (esb), KeyInfo becomes HMAC data keyed from CloneArray of esl,
          // SignatureMethodType is 1, and the MAC method follows from the hash setting w.
          // Otherwise SignatureMethodType is 0 and AYQ.m chooses the signature method from the
          // certificates, w and egb.
          if (settings.esb)
          {
            hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
            hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(this.esl);
            this.p.KeyData = hmacData;
            this.p.SignatureMethodType = 1;
            this.p.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod
            (
            SBXMLSec.__Global.HashAlgorithmToDigestMethod
            (AAQ.lQ(settings.w))
            );
          }
          else
          {
            this.p.SignatureMethodType = 0;
            this.p.SignatureMethod = AYQ.m
            (
            (SBCustomCertStorage.TElCustomCertStorage)certStorage,
            AAQ.lQ(settings.w),
            settings.egb,
            true
            );
          }
          // XY, Xw, Xk and Xn are empty virtual hooks that derived classes can override. They run
          // in a fixed order around generation, next to the PrepareSignature, BeforeSign and
          // AfterSign stages that m reports with the signer.
          this.XY();
          this.m
          (
          0,
          this.ecb + ".PrepareSignature.XMLSigner",
          (object)this.p
          );
          // The asynchronous path calls GenerateSignatureAsync and the synchronous path calls
          // GenerateSignature; both run on the same prepared signer.
          if (asynchronous)
          this.p.GenerateSignatureAsync();
          else
          this.p.GenerateSignature();
          this.Xw();
          this.H(this.p);
          // The data object is added to the signature's Objects and the local variable is set to
          // null, so the finally block passes null to fo.v instead of this object.
          if (dataObject != null)
          {
            this.p.Signature.Objects.Add(dataObject);
            dataObject = null;
          }
          settings.fen.s
          (
          this.p.Signature.Objects,
          this.etj
          );
          this.Xk();
          this.m
          (
          0,
          this.ecb + ".BeforeSign.XMLSigner",
          (object)this.p
          );
          try
          {
            // etv.Af receives the placement: the parent and the node for a single enveloping
            // target, the target element for type 4, or two nulls otherwise. The handlers m and n
            // consult the same etv object while the signer formats its output.
            if (this.p.SignatureType != 2 ?
            false : targetNode != null)
            this.etv.Af(targetNode.ParentNode, targetNode);
            else
            if (this.p.SignatureType == 4)
            this.etv.Af(targetElement, null);
            else
            this.etv.Af(null, null);
            // For type 4 with fo.H(few) false, the signature goes before the element that AYQ.e
            // finds for few in etj, and a miss goes to fo.m. In all other cases InsertBeforeNode
            // is set to null.
            if (this.p.SignatureType != 4 ?
            false : !fo.H(this.few))
            {
              this.p.InsertBeforeNode = AYQ.e
              (
              this.etj,
              this.few,
              this.eto
              );
              if (this.p.InsertBeforeNode == null)
              fo.m(39845896, "XML element not found: " + this.few);
            }
            else
            this.p.InsertBeforeNode = null;
            if (!asynchronous)
            {
              // Synchronous save. Type 1 replaces etj with the SaveDetached document and passes
              // the previous etj to fo.v. Type 2 saves around targetNode, and anything else is
              // saved enveloped into targetElement.
              if (this.p.SignatureType == 1)
              {
                oldDocument = this.etj;
                this.etj = this.p.SaveDetached();
                disposable = oldDocument;
                fo.v(ref disposable);
                oldDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
              }
              else
              if (this.p.SignatureType == 2)
              this.p.SaveEnveloping(targetNode);
              else
              this.p.SaveEnveloped(targetElement);
            }
            else
            {
              // Asynchronous start. Type 1 targets a new empty document and keeps the old etj in
              // oldDocument for the finally block. Otherwise a found target element becomes
              // targetNode.
              if (this.p.SignatureType == 1)
              {
                oldDocument = this.etj;
                this.etj = new SBXMLCore.TElXMLDOMDocument();
                targetNode = this.etj;
              }
              else
              if (targetElement != null)
              targetNode = targetElement;
              SBDC.TSBDCAsyncSignMethod signMethod =
              SBDC.TSBDCAsyncSignMethod.asmPKCS1;
              // Only efa.H() == 0 is accepted, which gives asmPKCS1.
              if (this.efa.H() == 0)
              signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
              else
              fo.m(1048578, "Unsupported async sign method");
              SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler =
              new SBDCSec.TElDCClientPSKRequestSignatureHandler();
              SBDCSec.TElDCParameters parameters =
              new SBDCSec.TElDCParameters();
              try
              {
                // A non-empty efa.eps is added as the "neocps" request parameter, with both name
                // and value converted to UTF-8.
                string cpsValue = this.efa.eps;
                int cpsLength;
                if ((object)cpsValue != null)
                cpsLength = cpsValue.Length;
                else
                cpsLength = 0;
                if (cpsLength > 0)
                parameters.Parameters.Add
                (
                SBStrUtils.__Global.StrToUTF8("neocps"),
                SBStrUtils.__Global.StrToUTF8(this.efa.eps),
                0
                );
                // The request is authenticated with efa's key id and secret, asks for the
                // certificate chain, and uses efa's hash and public-key algorithms. The document
                // id comes from efa.uj(), and InitiateAsyncSign may replace targetNode through the
                // ref argument.
                signatureHandler.KeyID = this.efa.e();
                signatureHandler.KeySecret = this.efa.c();
                parameters.AsyncSignMethod = signMethod;
                parameters.RequestedCertificates =
                SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                parameters.SecurityParameters.SignatureHandler = signatureHandler;
                parameters.SecurityParameters.UseAuthenticatedRequests = true;
                parameters.SecurityParameters.HashAlgorithm =
                this.efa.epq;
                parameters.PublicKeyAlgorithm = this.efa.U;
                parameters.DocumentID = this.efa.uj();
                state = this.p.InitiateAsyncSign
                (
                parameters,
                ref targetNode,
                SBStrUtils.__Global.StrToUTF8(this.efa.Z())
                );
              }
              finally
              {
                // The parameters and the signature handler go to fo.v after the request, on
                // success or failure.
                disposable = parameters;
                fo.v(ref disposable);
                parameters = (SBDCSec.TElDCParameters)disposable;
                disposable = signatureHandler;
                fo.v(ref disposable);
                signatureHandler = (
                SBDCSec.TElDCClientPSKRequestSignatureHandler)disposable;
              }
            }
          }
          catch (System.Exception error)
          {
            // This catch has no separate fI clause, so every exception from placing and saving, fI
            // included, goes to IM.AM with "Failed to sign data".
            IM.AM(error, "Failed to sign data");
          }
          // The signer's signature value is stored in settings.ega, and the AfterSign stage is
          // reported after the Xn hook.
          settings.ega = SBBufferUtils.__Global.CloneArray
          (this.p.Signature.SignatureValue.Value);
          this.Xn();
          this.m
          (
          0,
          this.ecb + ".AfterSign.XMLSigner",
          (object)this.p
          );
          // When k is above 1, the signature's XML element is passed to this.u.
          if (this.k > 1)
          this.u(this.p.Signature.XMLElement);
        }
        finally
        {
          // KeyData is detached from the signer before x509Data and hmacData go to fo.v, and the
          // signer itself is passed to XG only after that.
          this.p.KeyData = null;
          disposable = x509Data;
          fo.v(ref disposable);
          x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)disposable;
          disposable = hmacData;
          fo.v(ref disposable);
          hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)disposable;
          disposable = certStorage;
          fo.v(ref disposable);
          certStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
          disposable = oldDocument;
          fo.v(ref disposable);
          oldDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
          this.XG();
          // ece is reset with fo.b() when !fo.H(ecc) or ecd is non-null, the same condition under
          // which LoadInputData read ece from a file or stream.
          if (fo.H(this.ecc) ?
          this.ecd != null : true)
          this.ece = fo.b();
          disposable = dataObject;
          fo.v(ref disposable);
          dataObject = (SBXMLSig.TElXMLObject)disposable;
        }
        completed = true;
      }
      finally
      {
        this.b(completed);
      }
      return state;
    }

    /// <summary>
    /// True only for SignatureType 1, in two cases: when a data source exists (the same test as in
    /// Af), or when there is no input at all (fo.H(ecc), a null ecd and an empty ece). For example,
    /// a type 1 signature with only fet set returns true, so H and AYQ.n use X and fet.
    /// </summary>
    protected bool y() {
      bool result;
        if (this.p.SignatureType == 1)
        {
          bool hasData;
          if (fo.H(this.fer) ? !(this.fes == null) : true)
          hasData = true;
          else
          {
            byte[] dataBuffer = this.fet;
            int dataLength;
            if (dataBuffer != null) dataLength = dataBuffer.Length; else dataLength = 0;
            hasData = dataLength > 0;
          }
          if (hasData)
          result = true;
          else
          if (!fo.H(this.ecc) ? false : this.ecd == null)
          {
            byte[] inputData = this.ece;
            int inputLength;
            if (inputData != null)
            inputLength = inputData.Length;
            else
            inputLength = 0;
            result = inputLength == 0;
          }
          else
          result = false;
        }
        else
        result = false;
        return result;
    }

    /// <summary>
    /// The default "XML" from ResetSettings passes this case-insensitive test, as does "Xml" stored
    /// by T(string).
    /// </summary>
    protected bool v() {
      return SBStrUtils.__Global.StringEquals(this.fex, "xml", true);
    }

    /// <summary>
    /// OnFormatText handler. etv.o adjusts the text first, fo.Hs turns it into a string array that
    /// M lets the owner edit, and fo.HM rebuilds text from the edited array.
    /// </summary>
    protected void m
    (
    object sender,
    ref string text,
    short textType,
    int level,
    string path
    )
    {
      this.etv.o(ref text, textType, level, path);
      string[] lines = fo.Hs(text);
      this.M(lines, textType, level, path);
      text = fo.HM(lines);
    }

    /// <summary>
    /// OnFormatElement handler. At level 1 with fo.H(etu) false, AYQ.v receives the element and
    /// etu. etv.V then fills before and after, and E lets the owner edit both as arrays before they
    /// are rebuilt.
    /// </summary>
    protected void n
    (
    object sender,
    SBXMLCore.TElXMLDOMElement element,
    int level,
    string path,
    ref string before,
    ref string after
    )
    {
      if (level == 1 && !fo.H(this.etu))
      AYQ.v(element, this.etu);
      this.etv.V(element, level, path, ref before, ref after);
      string[] beforeLines = fo.Hs(before);
      string[] afterLines = fo.Hs(after);
      this.E(beforeLines, afterLines, level, path, AYQ.vR(element));
      before = fo.HM(beforeLines);
      after = fo.HM(afterLines);
      bool hasText;
      if (level == 1)
      {
        string beforeText = before;
        int beforeLength;
        if ((object)beforeText != null)
        beforeLength = beforeText.Length;
        else
        beforeLength = 0;
        hasText = beforeLength > 0;
      }
      else
      hasText = false;
      // Extra placement of a non-empty level-1 before text happens only when etv.QX agrees; it is
      // told whether the type is not 2 and efc is empty.
      if (hasText ?
      this.etv.QX(this.p.SignatureType != 2 && this.efc.Count == 0) :
      false)
      {
        // For type 1, or when etv.XE() is not an element, before is appended to the owner
        // document. Type 4 inserts it ahead of a trailing text node (node type 3) whose fo.g value
        // passes fo.H; otherwise it appends before, then "\n" plus etv.QQ(0). Other types insert
        // it ahead of etv.XU() or append it to XE.
        if (this.p.SignatureType != 1 ?
        !((object)this.etv.XE() is SBXMLCore.TElXMLDOMElement) : true)
        element.OwnerDocument.AppendChild
        ((SBXMLCore.TElXMLDOMNode)element.OwnerDocument.CreateTextNode(before));
        else
        if (this.p.SignatureType == 4)
        {
          if ((this.etv.XE().LastChild != null &&
          this.etv.XE().LastChild.NodeType == 3) ?
          fo.H(fo.g(this.etv.XE().LastChild.NodeValue)) :
          false)
          SBXMLUtils.__Global.InsertTextBeforeXMLElement
          (
          before,
          (object)this.etv.XE() as SBXMLCore.TElXMLDOMElement,
          this.etv.XE().LastChild
          );
          else
          {
            SBXMLUtils.__Global.AddTextToXMLElement
            (
            before,
            (object)this.etv.XE() as SBXMLCore.TElXMLDOMElement
            );
            SBXMLUtils.__Global.AddTextToXMLElement
            (
            "\n" + this.etv.QQ(0),
            (object)this.etv.XE() as SBXMLCore.TElXMLDOMElement
            );
          }
        }
        else
        if (this.etv.XU() != null)
        SBXMLUtils.__Global.InsertTextBeforeXMLElement
        (
        before,
        (object)this.etv.XE() as SBXMLCore.TElXMLDOMElement,
        this.etv.XU()
        );
        else
        SBXMLUtils.__Global.AddTextToXMLElement
        (
        before,
        (object)this.etv.XE() as SBXMLCore.TElXMLDOMElement
        );
      }
    }

    /// <summary>
    /// With no AYV owner, the lines stay as etv and the signer produced them.
    /// </summary>
    protected virtual void M(string[] text, int textType, int level, string path)
    {
      if (this.G != null)
      this.G.FireFormatText(text, textType, level, path);
    }

    /// <summary>
    /// Gives the owner the before and after arrays plus whether AYQ.vR reports children for the
    /// element.
    /// </summary>
    protected virtual void E
    (
    string[] before,
    string[] after,
    int level,
    string path,
    bool hasChildren
    )
    {
      if (this.G != null)
      this.G.FireFormatElement(before, after, level, path, hasChildren);
    }

    /// <summary>
    /// Reference resolution goes to eca (as AYE) when eca is set and to G otherwise. AU and AV use
    /// the same order for notifications and errors.
    /// </summary>
    override protected void AI(int index, string uri)
    {
      if (this.eca != null)
      ((object)this.eca as AYE).FireResolveReference(index, uri);
      else
      if (this.G != null)
      this.G.FireResolveReference(index, uri);
    }

    /// <summary>
    /// External sign requests reach only G, and the result array is passed through to
    /// FireExternalSign unchanged.
    /// </summary>
    override protected void Y
    (
    string operationId,
    string hashAlgorithm,
    string parameters,
    string data,
    string[] result
    )
    {
      if (this.G != null)
      this.G.FireExternalSign(operationId, hashAlgorithm, parameters, data, result);
    }

    override protected void AU(string eventId, string details)
    {
      if (this.eca != null)
      this.eca.FireNotification(eventId, details);
      else
      if (this.G != null)
      this.G.FireNotification(eventId, details);
    }

    override protected void AV(int errorCode, string description)
    {
      if (this.eca != null)
      this.eca.FireError(errorCode, description);
      else
      if (this.G != null)
      this.G.FireError(errorCode, description);
    }

    /// <summary>
    /// Any other owner type leaves G as it was.
    /// </summary>
    virtual protected void Qp(object owner)
    {
      if (owner is AYV)
      this.G = (AYV)owner;
    }

    /// <summary>
    /// Builds an unowned signer. The type comes from settings.G and canonicalization from esa,
    /// along with key inclusion, key name, the three enveloping-object strings and compliance o.
    /// The format and resolve events are bound to m, n and s.
    /// </summary>
    virtual protected SBXMLSig.TElXMLSigner XX()
    {
      AYn settings = (AYn)(object)this.eff;
      SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
      signer.SignatureType = settings.G;
      signer.CanonicalizationMethod = settings.esa;
      // Only esa values 3 and 4 carry the prefix list C.
      if (settings.esa != 3 ? settings.esa == 4 : true)
      signer.InclusiveNamespacesPrefixList =
      settings.C;
      signer.IncludeKey = this.etr;
      signer.KeyName = settings.s;
      signer.EnvelopingObjectID = this.A;
      signer.EnvelopingObjectEncoding = this.B;
      signer.EnvelopingObjectMimeType = this.Q;
      signer.SignatureCompliance = settings.o;
      signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(this.m);
      signer.OnFormatElement +=
      new SBXMLSec.TSBXMLFormatElementEvent(this.n);
      signer.OnResolveReference +=
      new SBXMLSig.TSBXMLResolveReferenceEvent(this.s);
      return signer;
    }

    virtual protected void Xw() {
    }
    /// <summary>
    /// Overridable lookup of the enveloped target; the default passes the document, path and
    /// namespaces to AYQ.s.
    /// </summary>
    virtual protected SBXMLCore.TElXMLDOMElement h(SBXMLCore.TElXMLDOMDocument document, string path, Awl namespaces)
    {
      return AYQ.s(document, path, namespaces);
    }

    virtual protected void XY() {
    }
    virtual protected void Xk() {
    }
    virtual protected void Xn() {
    }
    /// <summary>
    /// Passes the signer to fo.v and stores back whatever fo.v leaves in the local reference.
    /// </summary>
    virtual protected void XG()
    {
      object signer = this.p;
      fo.v(ref signer);
      this.p = (SBXMLSig.TElXMLSigner)signer;
    }

    /// <summary>
    /// Target path fem, which Af uses to find the element for type 4 or the node set for type 2.
    /// </summary>
    public string R()
    {
      return ((AYn)(object)this.eff).fem;
    }

    public void P(string value)
    {
      ((AYn)(object)this.eff).fem = value;
    }

    /// <summary>
    /// Reads settings.p, the value behind the g_ property.
    /// </summary>
    public int T()
    {
      return ((AYn)(object)this.eff).p;
    }

    /// <summary>
    /// Specifies the type of the XML signature to be created.
    /// </summary>
    public void L([fU("XMLSignatureType")]int value)
    {
      ((AYn)(object)this.eff).p = value;
    }

    /// <summary>
    /// Reads p through the AAS view of the settings, the value behind the l property.
    /// </summary>
    public int q()
    {
      return ((AAS)(AYn)(object)this.eff).p;
    }

    /// <summary>
    /// Specifies the canonicalization method used when generating the XML signature.
    /// </summary>
    public void a([fU("XMLCanonicalizationMethod")]int value)
    {
      ((AAS)(AYn)(object)this.eff).p = value;
    }

    /// <summary>
    /// The string that H and the reference builders pass on as the digest algorithm.
    /// </summary>
    public string D()
    {
      return this.eff.XS();
    }

    /// <summary>
    /// Sets that digest algorithm string through eff.BE.
    /// </summary>
    public void N(string value)
    {
      this.eff.BE(value);
    }

    /// <summary>
    /// Maps a compliance name, compared case-insensitively, to settings.o: empty or XML-DSig gives
    /// 0, EBICS 1, EBICS_H3 2, EBICS_H4 3 and EBICS_H5 4. XML-DSig turns an esj of "#auto" into
    /// "ds", each EBICS name turns "ds" into "#auto", and other esj values are left as they are.
    /// Unknown names go to fo.m.
    /// </summary>
    public void y(string compliance)
    {
      AYn settings = (AYn)(object)this.eff;
      if ((!SBStrUtils.__Global.StringIsEmpty(compliance) ?
      SBStrUtils.__Global.StringEquals(compliance, "XML-DSig", true) :
      true))
      {
        settings.o = 0;
        if (SBStrUtils.__Global.StringEquals(this.esj, "#auto"))
        this.esj = "ds";
      }
      else
      if (SBStrUtils.__Global.StringEquals(compliance, "EBICS", true))
      {
        settings.o = 1;
        if (SBStrUtils.__Global.StringEquals(this.esj, "ds"))
        this.esj = "#auto";
      }
      else
      if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H3", true))
      {
        settings.o = 2;
        if (SBStrUtils.__Global.StringEquals(this.esj, "ds"))
        this.esj = "#auto";
      }
      else
      if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H4", true))
      {
        settings.o = 3;
        if (SBStrUtils.__Global.StringEquals(this.esj, "ds"))
        this.esj = "#auto";
      }
      else
      if (SBStrUtils.__Global.StringEquals(compliance, "EBICS_H5", true))
      {
        settings.o = 4;
        if (SBStrUtils.__Global.StringEquals(this.esj, "ds"))
        this.esj = "#auto";
      }
      else
      fo.m(1048580, "Unsupported signature compliance");
    }

    /// <summary>
    /// Keeps the caller's casing, so "Base64" is stored as "Base64". Any name other than xml, data
    /// or base64 falls back to "XML" silently.
    /// </summary>
    public void T(string inputType)
    {
      if (SBStrUtils.__Global.StringEquals(inputType, "xml", true))
      this.fex = inputType;
      else
      if (SBStrUtils.__Global.StringEquals(inputType, "data", true))
      this.fex = inputType;
      else
      if (SBStrUtils.__Global.StringEquals(inputType, "base64", true))
      this.fex = inputType;
      else
      this.fex = "XML";
    }

    /// <summary>
    /// Reads the five properties this class adds by name, encoding them through BM().Bw; other
    /// names go to the base. SignatureCompliance comes from the base's O() rather than from
    /// settings.o.
    /// </summary>
    override protected string Ah(string name)
    {
      if (fo.e(name, "EnvelopingObjectID"))
      return this.BM().Bw(this.A);
      else
      if (fo.e(name, "EnvelopingObjectEncoding"))
      return this.BM().Bw(this.B);
      else
      if (fo.e(name, "EnvelopingObjectMimeType"))
      return this.BM().Bw(this.Q);
      else
      if (fo.e(name, "SignatureCompliance"))
      return this.BM().Bw(((AYU)this).O());
      else
      if (fo.e(name, "InputType"))
      return this.BM().Bw(this.fex);
      else
      return base.Ah(name);
    }

    /// <summary>
    /// Writes by name, decoding values with BM().u. SignatureCompliance and InputType pass through
    /// the setters y and T, so unknown values are mapped or refused there.
    /// </summary>
    override protected void o(string name, string value)
    {
      if (fo.e(name, "EnvelopingObjectID"))
      this.A = this.BM().u(value);
      else
      if (fo.e(name, "EnvelopingObjectEncoding"))
      this.B = this.BM().u(value);
      else
      if (fo.e(name, "EnvelopingObjectMimeType"))
      this.Q = this.BM().u(value);
      else
      if (fo.e(name, "SignatureCompliance"))
      this.y(this.BM().u(value));
      else
      if (fo.e(name, "InputType"))
      this.T(this.BM().u(value));
      else
      base.o(name, value);
    }

    /// <summary>
    /// The base reset runs first, so ResetSettings has the last word on settings B and the local
    /// strings.
    /// </summary>
    override protected void Bh()
    {
      base.Bh();
      this.ResetSettings();
    }

    /// <summary>
    /// Qp stores the owner before anything else. p is set to null so that ResetSettings skips the
    /// release step.
    /// </summary>
    public AYd(object owner, object context) : base(owner, context)
    {
      this.Qp(owner);
      this.ecb = "XMLSigner";
      this.p = null;
      this.ResetSettings();
    }

    override public void BV()
    {
      base.BV();
    }

    /// <summary>
    /// Adds reference to the list of references to be signed.
    /// </summary>
    [fn("AddReference")]
    public int m(string target, string id, bool generateId)
    {
      // Each reference takes the current digest string (eff.XS()), esk and the canonicalization
      // property l. The return value is whatever etp.BS gives for the new entry.
      AwI reference = new AwI();
      reference.Hd(this.eff.XS());
      reference.HS(this.esk);
      reference.A = this.l;
      reference.HJ(target);
      reference.HQ(id);
      reference.Hz(generateId);
      return this.etp.BS(reference);
    }

    /// <summary>
    /// Adds data reference to the list of references to be signed.
    /// </summary>
    [fn("AddDataReference")]
    public int Az(string uri, byte[] data)
    {
      // A data reference carries a URI and raw bytes instead of a target and id, and it gets no
      // canonicalization value.
      AwI reference = new AwI();
      reference.Hd(this.eff.XS());
      reference.HS(this.esk);
      reference.Hb(uri);
      reference.HW(data);
      return this.etp.BS(reference);
    }

    /// <summary>
    /// Signs the data.
    /// </summary>
    [fn("Sign")]
    public void K()
    {
      // A local synchronous pass. The state Af returns is discarded, fI is rethrown as it is, and
      // other exceptions go to IM.AM.
      try
      {
        this.Af(false, false);
      }
      catch (fI)
      {
        throw;
      }
      catch (System.Exception error)
      {
        IM.AM(error, "Failed to sign data");
      }
    }

    /// <summary>
    /// Signs the data.
    /// </summary>
    [fn("SignExternal")]
    public void s()
    {
      // Same as K, but the external flag sends the key operation to the OnRemoteSign handler.
      try
      {
        this.Af(true, false);
      }
      catch (fI)
      {
        throw;
      }
      catch (System.Exception error)
      {
        IM.AM(error, "Failed to sign data");
      }
    }

    /// <summary>
    /// Initiates asynchronous signing of a data.
    /// </summary>
    [fn("SignAsyncBegin")]
    public string i()
    {
      // Starts an asynchronous pass and turns its state into text. The state is saved to a memory
      // stream in JSON encoding when efa.uu() is 4 and in XML encoding otherwise, then read back
      // as UTF-8. The stream and the state go to fo.v in finally blocks.
      SBDC.TElDCAsyncState state;
      System.IO.MemoryStream stream;
      string result = default(string);
      try
      {
        state = null;
        object disposable;
        try
        {
          state = this.Af(false, true);
          stream = new System.IO.MemoryStream();
          try
          {
            if (this.efa.uu() == 4)
            state.SaveToStream
            (
            stream,
            SBDCJSONEnc.__Global.DCJSONEncoding()
            );
            else
            state.SaveToStream
            (
            stream,
            SBDCXMLEnc.__Global.DCXMLEncoding()
            );
            result = SBStrUtils.__Global.UTF8ToStr
            (
            SBStreams.__Global.StreamReadAll(stream)
            );
          }
          finally
          {
            disposable = stream;
            fo.v(ref disposable);
            stream = (System.IO.MemoryStream)disposable;
          }
        }
        finally
        {
          disposable = state;
          fo.v(ref disposable);
          state = (SBDC.TElDCAsyncState)disposable;
        }
      }
      catch (fI)
      {
        throw;
      }
      catch (System.Exception error)
      {
        IM.AM(error, "Failed to sign data");
      }
      return result;
    }

    /// <summary>
    /// Completes asynchronous signing of a data.
    /// </summary>
    [fn("SignAsyncEnd")]
    public void m(string asyncResponse)
    {
      // Only the xml input type is accepted. ech and ega are reset and the base T() is called
      // before a new signer is built.
      this.ech = fo.b();
      AYn settings = (AYn)(object)this.eff;
      if (!SBStrUtils.__Global.StringEquals(this.fex, "xml", true))
      fo.m(1048578, "Either input filename or input stream should be specified, but not both");
      settings.ega = fo.b();
      try
      {
        bool completed = false;
        ((AYU)this).T();
        try
        {
          this.p = this.XX();
          SBCustomCertStorage.TElMemoryCertStorage certStorage =
          new SBCustomCertStorage.TElMemoryCertStorage
          (
          (SBBaseClasses.TSBComponentBase)null
          );
          SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
          // AAX.H parses the response with efa.uj() and a flag that is true when efa.uu() is 4,
          // the same test that chose JSON in i.
          SBDC.TElDCAsyncState state =
          AAX.H
          (
          asyncResponse,
          this.efa.uj(),
          this.efa.uu() == 4
          );
          try
          {
            // Collects KeyInfo certificates the same way Af does, then reports the
            // BeforeCompleteAsyncSign stage with the signer.
            if (this.eew != null ?
            this.eew.GT() != null : false)
            certStorage.Add
            (
            (SBX509.TElX509Certificate)this.eew.GT(),
            true
            );
            AAY.d(this.eex, certStorage, false);
            if (certStorage.Count > 0)
            {
              x509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
              x509Data.IncludeKeyValue = this.ets;
              x509Data.IncludeDataParams = this.ett;
              x509Data.CertStorage = certStorage;
              this.p.KeyData = x509Data;
            }
            this.m
            (
            0,
            this.ecb +
            ".BeforeCompleteAsyncSign.XMLSigner",
            (object)this.p
            );
            // Completes against the document currently in etj, and the resulting signature value
            // goes to settings.ega.
            this.p.CompleteAsyncSign(this.etj, state);
            settings.ega = SBBufferUtils.__Global.CloneArray
            (this.p.Signature.SignatureValue.Value);
          }
          finally
          {
            // The state, storage and X509 data go to fo.v before XG handles the signer; b then
            // receives completed in the outer finally.
            object disposable = state;
            fo.v(ref disposable);
            state = (SBDC.TElDCAsyncState)disposable;
            disposable = certStorage;
            fo.v(ref disposable);
            certStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
            disposable = x509Data;
            fo.v(ref disposable);
            x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)disposable;
            this.XG();
          }
          completed = true;
        }
        finally
        {
          this.b(completed);
        }
      }
      catch (fI)
      {
        throw;
      }
      catch (System.Exception error)
      {
        IM.AM(error, "Operation failed");
      }
    }

    /// <summary>
    /// Extracts additional data form the asynchronous state.
    /// </summary>
    [fn("ExtractAsyncData")]
    public string v(string asyncResponse)
    {
      // Parses the response the same way as m(string), reports BeforeExtractAsyncData with the
      // state, and returns the additional data decoded from UTF-8.
      SBDC.TElDCAsyncState state;
      byte[] additionalData;
      string result = default(string);
      try
      {
        state = AAX.H
        (
        asyncResponse,
        this.efa.uj(),
        this.efa.uu() == 4
        );
        try
        {
          this.m
          (
          0,
          this.ecb + ".BeforeExtractAsyncData.AsyncState",
          (object)state
          );
          additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
          result = SBStrUtils.__Global.UTF8ToStr(additionalData);
        }
        finally
        {
          object disposable = state;
          fo.v(ref disposable);
          state = (SBDC.TElDCAsyncState)disposable;
        }
      }
      catch (fI)
      {
        throw;
      }
      catch (System.Exception error)
      {
        IM.AM(error, "Operation failed");
      }
      return result;
    }

    /// <summary>
    /// Every instance returns the same factory object.
    /// </summary>
    override public fj.wB BM()
    {
      return AYd.Yk.X;
    }

    /// <summary>
    /// Signature type property backed by settings.p through T and L.
    /// </summary>
    [fU("XMLSignatureType")]
    public int g_
    {
      get
      {
        return this.T();
      }
      set
      {
        this.L(value);
      }
    }

    /// <summary>
    /// Canonicalization property backed by the AAS view's p; m(target, id, generateId) copies it
    /// into each new reference.
    /// </summary>
    [fU("XMLCanonicalizationMethod")]
    public int l
    {
      get
      {
        return this.q();
      }
      set
      {
        this.a(value);
      }
    }

    /// <summary>
    /// Wraps the raw input ece as one text node in a new object that carries the signer's
    /// enveloping id, MIME type and encoding. The text is base64 for base64 input and UTF-8-decoded
    /// text otherwise.
    /// </summary>
    SBXMLSig.TElXMLObject CreateDataObject() {
      SBXMLSig.TElXMLObject dataObject = new SBXMLSig.TElXMLObject();
      dataObject.ID = this.p.EnvelopingObjectID;
      dataObject.MimeType = this.p.EnvelopingObjectMimeType;
      dataObject.Encoding = this.p.EnvelopingObjectEncoding;
      byte[] content = this.ece;
      if (SBStrUtils.__Global.StringEquals(this.fex, "base64", true))
        dataObject.DataList.Add
        (
        (object)this.etj.CreateTextNode
        (SBXMLUtils.__Global.ConvertToBase64String(content))
        );
      else
        dataObject.DataList.Add
        (
        (object)this.etj.CreateTextNode
        (SBStrUtils.__Global.UTF8ToStr
        (content), true)
        );
      // ReleaseArray is called on the local variable that refers to the same array as ece.
      SBUtils.__Global.ReleaseArray(ref content);
      return dataObject;
    }

    /// <summary>
    /// Deep-clones each matched node into the new object and removes the original from its parent,
    /// so the matches leave the document and appear only inside the signature's Object. The loop
    /// bound is the count read before the first removal.
    /// </summary>
    SBXMLSig.TElXMLObject MoveNodesToDataObject(SBXMLCore.TElXMLNodeSet nodes) {
      SBXMLSig.TElXMLObject dataObject = new SBXMLSig.TElXMLObject();
      dataObject.ID = this.p.EnvelopingObjectID;
      dataObject.MimeType = this.p.EnvelopingObjectMimeType;
      dataObject.Encoding = this.p.EnvelopingObjectEncoding;
      int count = nodes.Count;
      for (int index = 0; index < count; index++)
      {
        SBXMLCore.TElXMLDOMNode node = nodes[index];
        dataObject.DataList.Add
        (
        (object)node.CloneNode(true)
        );
        node.ParentNode.RemoveChild(node);
      }
      return dataObject;
    }

    /// <summary>
    /// Fills ece from a file or a stream. With fo.H(ecc) false, the file ecc is opened with IM.Bw,
    /// read by IM.Br and its stream passed to fo.v. Otherwise the caller's stream ecd is read but
    /// not released here, and with neither source ece is left as it was.
    /// </summary>
    void LoadInputData() {
      try
      {
        System.IO.Stream input;
        if (!fo.H(this.ecc))
        {
          input = IM.Bw(this.ecc);
          try
          {
            this.ece = IM.Br(input);
          }
          finally
          {
            object disposable = input;
            fo.v(ref disposable);
            input = (System.IO.Stream)disposable;
          }
        }
        else
        if (this.ecd != null)
        {
          input = this.ecd;
          this.ece = IM.Br(input);
        }
      }
      catch (System.Exception error)
      {
        // Every exception here, fI included, goes to IM.AM with "Failed to load the file".
        IM.AM(error, "Failed to load the file");
      }
    }
  }

}
