/*
 * Builds an outgoing SAML request or response from settings held in helper objects and
 * collections, then writes it out either as plain XML or through a redirect binding (optionally
 * carrying an artifact), a POST binding or a SOAP binding. SA(contentType) picks the element class
 * from the content type and fills it, and Dp then adds assertions to that element. SJ, SL, Dx and
 * DV check through W that an element exists, rebuild it from the current settings with DF, and
 * serialize it. Conditions, statements, subject confirmations, IDP entries and attributes collect
 * in owned collections through M, Dz, d, s, y, D and m, and are read back whenever elements are
 * built. Signature data in l and B and the encryption handler in Y are prepared by h, X and G
 * before elements take them as handlers. Yi and q expose some options as named string properties,
 * and two of those options change process-wide SAML date settings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using sbx240K;
using SBXMLDefs;
using SBPublicKeyCrypto;
using SBX509;
using SBCustomCertStorage;
using SBXMLSec;
using SBUtils;
using SBConstants;
using SBXMLTransforms;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

namespace sbx240K
{
	/// <summary>
	/// Derives from duY and overrides Yi, q, ve, vo and vl; the nested No class below reports this
	/// type and creates instances of it.
	/// </summary>
	public class drG : duY
	{
	    /// <summary>
	    /// Set by the constructor only when the owner passed in is a duH; otherwise it stays null.
	    /// </summary>
	    protected duH fuw;
	    protected dru fvb;
	    /// <summary>
	    /// Owned condition list that M(int,string) fills and that L, W and the authn request
	    /// branches read. fvd is the reference that b() returns, and it is either this same object
	    /// or null.
	    /// </summary>
	    protected drv fvc;
	    protected drv fvd;
	    /// <summary>
	    /// Owned statement list that Dz, d and s add to and L walks. fve is the exposed reference
	    /// that M() and SE() return, and it is either C or null.
	    /// </summary>
	    protected dri C;
	    protected dri fve;
	    /// <summary>
	    /// Owned subject confirmation list that D fills and J copies into subjects. fvg is its
	    /// exposed reference.
	    /// </summary>
	    protected drJ fvf;
	    protected drJ fvg;
	    /// <summary>
	    /// Owned IDP entry list that y fills for authn request scoping. fvi is its exposed
	    /// reference.
	    /// </summary>
	    protected drO fvh;
	    protected drO fvi;
	    /// <summary>
	    /// The element being built. SA assigns one of these two for each content type. A/J, DF, SJ
	    /// and SL test fux first, so a non-null fux takes priority over fuy.
	    /// </summary>
	    protected TElSAMLRequestAbstractType fux;
	    protected TElSAMLStatusResponseType fuy;
	    /// <summary>
	    /// SA sets this to a fresh TElSAMLEncryptionHandler. G configures it, and it is passed to
	    /// every builder and helper that fills element parts.
	    /// </summary>
	    protected TElSAMLSecurityHandler Y;
	    /// <summary>
	    /// The element's own assertion list: the Evidence assertions of an authz decision query, or
	    /// the assertions of a Response. Dp adds top-level assertions to it and Db counts them.
	    /// </summary>
	    protected System.Collections.ArrayList fuz;
	    /// <summary>
	    /// Every assertion Dp has built, both top-level and nested, in creation order. Dp's return
	    /// value indexes this list, and fvm.Jf() picks a parent from it.
	    /// </summary>
	    protected System.Collections.ArrayList fva;
	    /// <summary>
	    /// Signing certificate holder, used by X. It is set only through G(ddf), which stores a new
	    /// ddf object.
	    /// </summary>
	    protected ddf fvj;
	    /// <summary>
	    /// Owned certificate storage list (fvk) and its exposed reference (fvl). X uses fvk only
	    /// while fvl is set and fvk is not empty.
	    /// </summary>
	    protected ddH fvk;
	    protected ddH fvl;
	    /// <summary>
	    /// Document-level signature data, prepared by h(). Its Y becomes the Handler of a signed
	    /// request or response in A and J.
	    /// </summary>
	    protected duf l;
	    protected dGv t;
	    protected drd fvm;
	    /// <summary>
	    /// ID list text. For content type 1, SA and DF pass it to dtu.jv.
	    /// </summary>
	    protected string n;
	    protected dre fvn;
	    protected dGJ fvo;
	    /// <summary>
	    /// Artifact value that is copied into ArtifactResolve for content type 10.
	    /// </summary>
	    protected string fvp;
	    protected dGa fvq;
	    protected drC fvr;
	    protected dGO fvs;
	    /// <summary>
	    /// Per-assertion signature data created by L for signed plain assertions. The list keeps
	    /// them reachable until u() clears it.
	    /// </summary>
	    protected System.Collections.ArrayList B;
	    protected nH fvt;
	    protected dGK fvu;
	    protected drf fvv;
	    protected drs fvw;
	    /// <summary>
	    /// Owned attribute list (fvx) that m fills, and its exposed reference (fvy).
	    /// </summary>
	    protected drt fvx;
	    protected drt fvy;
	    /// <summary>
	    /// Encryption certificate holder. G reads it into Y's Certificate.
	    /// </summary>
	    protected ddf j;
	    /// <summary>
	    /// SAMLProtocolPrefix option. SJ and SL put it on the root element.
	    /// </summary>
	    protected string U;
	    /// <summary>
	    /// SAMLPrefix option. SJ and SL put it on each assertion of a Response.
	    /// </summary>
	    protected string i;
	    /// <summary>
	    /// BodyOnly option. SJ and SL copy it onto a Response before saving.
	    /// </summary>
	    protected bool fvz;
	    /// <summary>
	    /// KeyDataElements option. When it is non-empty, X uses it in place of the list built from
	    /// flags.
	    /// </summary>
	    protected string fwa;
	    /// <summary>
	    /// Brings the helpers, collections and options back to their starting state. The
	    /// constructor calls it last, and ve calls it after base.ve. The helper objects themselves
	    /// are kept and reset in place.
	    /// </summary>
	    private void ResetState()
	    {
	        fvb.d();
	        fvc.Clear();
	        this.C.Clear();
	        fvf.Clear();
	        fvh.Clear();
	        fvx.Clear();
	        fvk.Clear();
	        l.T();
	        this.B.Clear();
	        fva.Clear();
	        this.t.A();
	        fvn.b();
	        fvo.J();
	        fvm.J();
	        fvq.W();
	        fvr.pp();
	        fvs.O();
	        fvu.J();
	        fvv.J();
	        fvw.J();
	        // A null argument binds these calls to the ddf and nH setter overloads, not to the
	        // parameterless h() and G(). So they reset j, fvj and fvt through the setter pattern.
	        this.h(null);
	        this.G(null);
	        this.Q(null);
	        Object disposable = this.Y;
	        Qe.G(ref disposable);
	        this.Y = (TElSAMLSecurityHandler)disposable;
	        disposable = fux;
	        Qe.G(ref disposable);
	        fux = (TElSAMLRequestAbstractType)disposable;
	        disposable = fuy;
	        Qe.G(ref disposable);
	        fuy = (TElSAMLStatusResponseType)disposable;
	        // The text options return to empty strings and BodyOnly returns to false, so after a
	        // reset Yi reports them as empty.
	        n = "";
	        fvp = "";
	        this.fwi = "";
	        i = "";
	        U = "";
	        fvz = false;
	        this.fwa = "";
	    }

		/// <summary>
		/// Precondition for SJ and SL: SA must have built a request or response first. Otherwise Qr
		/// is thrown before DF would cast a missing element.
		/// </summary>
		protected void W()
	    {
	        if (fux == null && fuy == null)
	            throw new Qr(30408711, "New document is not created");
	    }

		/// <summary>
		/// Copies the header values held in fvb onto a request. When Qe.W holds for fvb.dX(), a new
		/// ID is generated and handed back to fvb through LW; IssueInstant is handled the same way
		/// through fvb.T. A missing Issuer is created first and then filled by fvb.di() with Y.
		/// Signed follows fvb.dC(), and a signed request takes l.Y, so h() must have prepared l
		/// before this runs.
		/// </summary>
		protected void A(TElSAMLRequestAbstractType request)
		{
		    request.Consent = fvb.dG();
		    request.Destination = fvb.dr();
		    request.Version = fvb.ds();
		    if (Qe.W(fvb.dX()))
		    {
		        request.ID = SBXMLSAMLCore.__Global.GenerateID();
		        fvb.LW(request.ID);
		    }
		    else
		        request.ID = fvb.dX();
		    if (Qe.W(fvb.de()))
		    {
		        request.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
		        fvb.T(Qe.M(request.IssueInstant));
		    }
		    else
		        request.IssueInstant = Qe.N(fvb.de());
		    if (request.Issuer == null)
		        request.Issuer = new TElSAMLIssuerElement();
		    fvb.di().J(request.Issuer, Y);
		    request.Signed = fvb.dC();
		    if (fvb.dC())
		        request.Handler = l.Y;
		    else
		        request.Handler = null;
		}

		/// <summary>
		/// Same steps as A for a response, with InResponseTo added from fvb.dn(). Keep the two
		/// methods in step when changing either one.
		/// </summary>
		protected void J(TElSAMLStatusResponseType response)
		{
		    response.Consent = fvb.dG();
		    response.Destination = fvb.dr();
		    response.Version = fvb.ds();
		    response.InResponseTo = fvb.dn();
		    if (Qe.W(fvb.dX()))
		    {
		        response.ID = SBXMLSAMLCore.__Global.GenerateID();
		        fvb.LW(response.ID);
		    }
		    else
		        response.ID = fvb.dX();
		    if (Qe.W(fvb.de()))
		    {
		        response.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
		        fvb.T(Qe.M(response.IssueInstant));
		    }
		    else
		        response.IssueInstant = Qe.N(fvb.de());
		    if (response.Issuer == null)
		        response.Issuer = new TElSAMLIssuerElement();
		    fvb.di().J(response.Issuer, Y);
		    response.Signed = fvb.dC();
		    if (fvb.dC())
		        response.Handler = l.Y;
		    else
		        response.Handler = null;
		}

		/// <summary>
		/// Rebuilds a subject from scratch. After Clear, a name ID is written only when nameId.I()
		/// is false; otherwise ID is set to null. Then one SubjectConfirmation is added per entry
		/// and filled by that entry with Y. The entries must be dGz, or the cast throws
		/// InvalidCastException.
		/// </summary>
		protected void J(drH nameId, QC confirmations, TElSAMLSubjectElement subject)
		{
		    subject.Clear();
		    if (!nameId.I())
		    {
		        if (subject.ID == null)
		            subject.ID = new TElSAMLNameIDElement();
		        nameId.J(subject.ID, Y);
		    }
		    else
		        subject.ID = null;
		    // Loop pattern used throughout this class. last starts as count minus one, and the
		    // body is skipped when it is negative. After the increment the body runs for index 0
		    // up to count minus one: with 3 confirmations, last becomes 3 and indexes 0, 1 and 2
		    // are visited.
		    int last = confirmations.get_Count() - 1;
		    int index = 0;
		    if (index <= last)
		    {
		        last++;
		        do
		        {
		            int confirmationIndex = subject.AddSubjectConfirmation();
		            TElSAMLSubjectConfirmationElement confirmation = subject[confirmationIndex];
		            ((dGz)confirmations.Q(index)).s(confirmation, Y);
		            index++;
		        }
		        while (index != last);
		    }
		}

		/// <summary>
		/// Fills an assertion from fvm and the shared collections. Unlike A and J, a generated ID
		/// or IssueInstant is not written back to fvm, so each call creates new ones while fvm
		/// holds none.
		/// </summary>
		protected void L(TElSAMLAssertionElement assertion)
		{
		    if (Qe.W(fvm.JN()))
		        assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
		    else
		        assertion.ID = fvm.JN();
		    if (Qe.W(fvm.Jo()))
		        assertion.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
		    else
		        assertion.IssueInstant = Qe.N(fvm.Jo());
		    // A Conditions element is added only when at least one condition exists. Every
		    // assertion built before DA clears fvc reads the same list.
		    if (fvc.get_Count() > 0)
		    {
		        assertion.Conditions = new TElSAMLConditionsElement();
		        W(fvc, assertion.Conditions);
		    }
		    assertion.Version = fvm.JX();
		    assertion.Signed = fvm.Jy();
		    duf signatureData;
		    // Encrypted assertions skip this step. Each signed plain assertion gets its own duf,
		    // set up by X with signing on, which is kept in B so it stays reachable until u()
		    // runs.
		    if (assertion.Signed && !(assertion is TElSAMLEncryptedAssertionElement))
		    {
		        signatureData = new duf();
		        X(true, signatureData);
		        assertion.Handler = signatureData.Y;
		        B.Add(signatureData);
		    }
		    // Issuer is required. When fvm.Ja().I() is true, Qr is thrown before any subject or
		    // statement is added.
		    if (!fvm.Ja().I())
		    {
		        assertion.Issuer = new TElSAMLIssuerElement();
		        fvm.Ja().J(assertion.Issuer, Y);
		    }
		    else
		        throw new Qr(30408708, "Assertion issuer is not set");
		    if (!fvm.Je().I())
		    {
		        assertion.Subject = new TElSAMLSubjectElement();
		        J(fvm.Je(), fvf, assertion.Subject);
		    }
		    // Each statement in C becomes an element through gH(Y). A statement whose Jn() is 1,
		    // which is the type Dz and m create, is cleared and then receives only those fvx
		    // attributes whose G() equals this statement's index. For example, with attributes
		    // tagged 0, 2 and 0, statement 0 gets the first and third.
		    int lastStatement = C.get_Count() - 1;
		    int statementIndex = 0;
		    if (statementIndex <= lastStatement)
		    {
		        lastStatement++;
		        do
		        {
		            dGL statement = (dGL)C.Q(statementIndex);
		            TElSAMLStatementAbstractType samlStatement = statement.gH(Y);
		            assertion.AddStatement(samlStatement);
		            if (statement.Jn() == 1)
		            {
		                ((TElSAMLAttributeStatementElement)samlStatement).Clear();
		                int lastAttribute = fvx.get_Count() - 1;
		                int attributeIndex = 0;
		                if (attributeIndex <= lastAttribute)
		                {
		                    lastAttribute++;
		                    do
		                    {
		                        dGp attribute = (dGp)fvx.Q(attributeIndex);
		                        if (attribute.G() == statementIndex)
		                        {
		                            TElSAMLAttributeElement samlAttribute = new TElSAMLAttributeElement();
		                            attribute.F(samlAttribute, Y);
		                            ((TElSAMLAttributeStatementElement)samlStatement).AddAttribute(samlAttribute);
		                        }
		                        attributeIndex++;
		                    }
		                    while (attributeIndex != lastAttribute);
		                }
		            }
		            statementIndex++;
		        }
		        while (statementIndex != lastStatement);
		    }
		}

		/// <summary>
		/// Clears the element, then handles each condition by its X() type. Type 3 sets NotBefore
		/// and type 4 sets NotOnOrAfter from L(); a later entry of the same type overwrites an
		/// earlier one, so the last wins. Any other type is passed to AddCondition. M(int,string)
		/// creates these entries.
		/// </summary>
		protected void W(drv conditions, TElSAMLConditionsElement element)
		{
		    element.Clear();
		    int last = conditions.get_Count() - 1;
		    int index = 0;
		    if (index <= last)
		    {
		        last++;
		        do
		        {
		            drY condition = (drY)conditions.Q(index);
		            if (condition.X() == 3)
		                element.NotBefore = Qe.N(condition.L());
		            else
		            {
		                if (condition.X() == 4)
		                    element.NotOnOrAfter = Qe.N(condition.L());
		                else
		                    element.AddCondition(condition.d());
		            }
		            index++;
		        }
		        while (index != last);
		    }
		}

		/// <summary>
		/// Creates the assertion form that fvm.Jv() selects. 0 gives a reference by ID from Jg, 1 a
		/// reference by URI from Ji, 2 a full assertion filled by L, and 3 an encrypted assertion.
		/// Any other value throws Qr. Dp calls this for each new assertion.
		/// </summary>
		protected TElSAMLAssertionType c()
		{
		    TElSAMLAssertionType assertion;
		    if (fvm.Jv() == 0)
		    {
		        assertion = new TElSAMLAssertionIDRefElement();
		        ((TElSAMLAssertionIDRefElement)assertion).Value = fvm.Jg();
		    }
		    else
		    {
		        if (fvm.Jv() == 1)
		        {
		            assertion = new TElSAMLAssertionURIRefElement();
		            ((TElSAMLAssertionURIRefElement)assertion).Value = fvm.Ji();
		        }
		        else
		        {
		            if (fvm.Jv() == 2)
		            {
		                assertion = new TElSAMLAssertionElement();
		                this.L((TElSAMLAssertionElement)assertion);
		            }
		            else
		            {
		                if (fvm.Jv() == 3)
		                {
		                    assertion = new TElSAMLEncryptedAssertionElement();
		                    // Handler is set to Y before L runs, and L does not create signature
		                    // data for encrypted assertions.
		                    assertion.Handler = Y;
		                    this.L((TElSAMLEncryptedAssertionElement)assertion);
		                }
		                else
		                    throw new Qr(30408708, "Invalid assertion type");
		            }
		        }
		    }
		    return assertion;
		}

		/// <summary>
		/// Writes data to the named file, creating it or overwriting an existing one. Null or empty
		/// data leaves an empty file. Other processes may read the file but not write it while it
		/// is open, and the stream is closed even when Write throws.
		/// </summary>
		protected void F(string fileName, byte[] data)
		{
		    System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
		    try
		    {
		        if (data != null && data.Length != 0)
		            stream.Write(data, 0, data.Length);
		    }
		    finally
		    {
		        stream.Close();
		    }
		}

		/// <summary>
		/// Encodes a finished document through the binding that fvw.Jl() selects: 3 and 5 use a
		/// redirect binding, 4 a POST binding, and 1 a SOAP binding. SJ and SL call this only when
		/// Jl() is not 0. The binding's string output is returned as UTF-8 bytes, and the artifact
		/// and binding go through Qe.G in finally on every path.
		/// </summary>
		protected byte[] E(TElXMLDOMDocument document)
		{
		    byte[] artifactData = null;
		    TElSAMLArtifact artifact = null;
		    TElSAMLBinding binding = null;
		    try
		    {
		        if (fvw.Jl() == 3 || fvw.Jl() == 5)
		        {
		            binding = new TElSAMLRedirectBinding();
		            ((TElSAMLRedirectBinding)binding).URL = fvw.JO();
		            ((TElSAMLRedirectBinding)binding).RelayState = fvw.Ja();
		            ((TElSAMLRedirectBinding)binding).ForceSign = fvw.JD();
		            // SignatureAlg, Encoding and, further down, FormTemplate are applied only when
		            // non-empty. Null and "" both leave the binding's property as it is.
		            string signatureAlg = fvw.Jk();
		            int signatureAlgLength;
		            if (signatureAlg != null)
		                signatureAlgLength = signatureAlg.Length;
		            else
		            {
		                signatureAlgLength = 0;
		            }
		            if (signatureAlgLength > 0)
		                ((TElSAMLRedirectBinding)binding).SignatureAlg = fvw.Jk();
		            string encoding = fvw.JS();
		            int encodingLength;
		            if (encoding != null)
		                encodingLength = encoding.Length;
		            else
		            {
		                encodingLength = 0;
		            }
		            if (encodingLength > 0)
		                ((TElSAMLRedirectBinding)binding).Encoding = fvw.JS();
		            // Key material is attached only when fvw.JR() is true and fvt.q is a
		            // TElPublicKeyMaterial. With any other object, or with fvt null, nothing is
		            // attached.
		            if (fvw.JR() && fvt != null && fvt.q is TElPublicKeyMaterial)
		                ((TElSAMLRedirectBinding)binding).KeyMaterial = (TElPublicKeyMaterial)fvt.q;
		            // Type 5 builds an artifact from fvs. SaveToBuffer is first called with an
		            // empty array and size 0. The size value left by that call goes to Qe.P, and
		            // the second call writes the artifact into the buffer that Qe.P returns.
		            if (fvw.Jl() == 5)
		            {
		                artifact = new TElSAMLArtifact();
		                artifact.Initialize(fvs.Z());
		                artifact.EndPointIndex = (ushort)fvs.k();
		                artifact.SourceID = fvs.N();
		                int size = 0;
		                artifactData = SBUtils.__Global.EmptyArray();
		                artifact.SaveToBuffer(ref artifactData, ref size);
		                artifactData = Qe.P(artifactData, size);
		                artifact.SaveToBuffer(ref artifactData, ref size);
		            }
		        }
		        else
		        {
		            if (fvw.Jl() == 4)
		            {
		                binding = new TElSAMLPOSTBinding();
		                ((TElSAMLPOSTBinding)binding).URL = fvw.JO();
		                ((TElSAMLPOSTBinding)binding).Mode = dtu.Z(fvw.JY());
		                ((TElSAMLPOSTBinding)binding).RelayState = fvw.Ja();
		                ((TElSAMLPOSTBinding)binding).Body = fvw.Ju();
		                string formTemplate = fvw.JM();
		                int formTemplateLength;
		                if (formTemplate != null)
		                    formTemplateLength = formTemplate.Length;
		                else
		                {
		                    formTemplateLength = 0;
		                }
		                if (formTemplateLength > 0)
		                    ((TElSAMLPOSTBinding)binding).FormTemplate = fvw.JM();
		            }
		            else
		            {
		                if (fvw.Jl() == 1)
		                    binding = new TElSAMLSOAPBinding();
		                else
		                    Qe.y(30408706, "Invalid SAML binding type");
		            }
		        }
		        // Type 5 sends only the artifact, and the document passed in is not used.
		        // Otherwise content types 11 and 12, which are the response types in SA, use
		        // SaveResponse, and every other type uses SaveRequest.
		        if (fvw.Jl() == 5)
		            return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactData));
		        else
		        {
		            if (fvb.du() == 11 || fvb.du() == 12)
		                return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
		            else
		                return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
		        }
		    }
		    finally
		    {
		        Object disposable;
		        if (artifact != null)
		        {
		            disposable = artifact;
		            Qe.G(ref disposable);
		            artifact = (TElSAMLArtifact)disposable;
		        }
		        if (binding != null)
		        {
		            disposable = binding;
		            Qe.G(ref disposable);
		            binding = (TElSAMLBinding)disposable;
		        }
		    }
		}

		/// <summary>
		/// Prepares the document-level signature data l. Signing options are applied only when
		/// fvb.dC() is true; certificates and key data elements are applied either way.
		/// </summary>
		protected void h()
		{
		    this.X(fvb.dC(), l);
		}
		
		/// <summary>
		/// Y must already be a TElSAMLEncryptionHandler. SA creates one before calling this, and DF
		/// relies on that. The certificate comes from j, or is cleared when j is null. Only when a
		/// certificate is set is fwj.s() resolved by dnw.y into an encryption method and key bits.
		/// When that lookup returns false, Qe.y is called with the algorithm name in the message.
		/// </summary>
		protected void G()
		{
		    if (j != null)
		        ((TElSAMLEncryptionHandler)this.Y).Certificate = j.fL();
		    else
		        ((TElSAMLEncryptionHandler)this.Y).Certificate = null;
		    if (((TElSAMLEncryptionHandler)this.Y).Certificate != null)
		    {
		        dum algorithm = new dum();
		        try
		        {
		            if (dnw.y(fwj.s(), algorithm))
		            {
		                ((TElSAMLEncryptionHandler)this.Y).EncryptionMethod = (short)algorithm.Y;
		                ((TElSAMLEncryptionHandler)this.Y).KeyBits = algorithm.d;
		            }
		            else
		                Qe.y(1048584, "Unsupported encryption algorithm: " + fwj.s());
		        }
		        finally
		        {
		            Object disposable = algorithm;
		            Qe.G(ref disposable);
		            algorithm = (dum)disposable;
		        }
		    }
		}
		
		/// <summary>
		/// Fills a signature data object. References are always validated, and the certificate from
		/// fvj is cloned into signatureData.fwk. The certificates in fvk go into signatureData.l
		/// only while fvl is set and fvk is not empty. Canonicalization, signature and digest
		/// settings apply only when sign is true. h() uses this for the document, and L uses it for
		/// each signed assertion.
		/// </summary>
		protected void X(bool sign, duf signatureData)
		{
		    ((TElSAMLSignatureHandler)signatureData.Y).ValidateReferences = true;
		    if (fvj != null)
		    {
		        fvj.fL().Clone(signatureData.fwk, true);
		        ((TElSAMLSignatureHandler)signatureData.Y).Certificate = signatureData.fwk;
		    }
		    else
		        ((TElSAMLSignatureHandler)signatureData.Y).Certificate = null;
		    if (fvl != null && fvk.get_Count() > 0)
		    {
		        dfY.q(fvk, signatureData.l, true);
		        ((TElSAMLSignatureHandler)signatureData.Y).CertStorage = signatureData.l;
		    }
		    else
		        ((TElSAMLSignatureHandler)signatureData.Y).CertStorage = null;
		    if (sign)
		    {
		        string canonicalizationMethod = fwj.P();
		        int canonicalizationLength;
		        if (canonicalizationMethod != null)
		            canonicalizationLength = canonicalizationMethod.Length;
		        else
		        {
		            canonicalizationLength = 0;
		        }
		        if (canonicalizationLength > 0)
		            ((TElSAMLSignatureHandler)signatureData.Y).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(fwj.P());
		        string signatureMethod = fwj.M();
		        int signatureMethodLength;
		        if (signatureMethod != null)
		            signatureMethodLength = signatureMethod.Length;
		        else
		        {
		            signatureMethodLength = 0;
		        }
		        if (signatureMethodLength > 0)
		            ((TElSAMLSignatureHandler)signatureData.Y).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(fwj.M());
		        else
		        {
		            // When no signature method is given and the certificate's key is EC, the fixed
		            // ECDSA-SHA256 method is used. Other keys leave the handler's method
		            // unchanged.
		            if (signatureData.fwk != null && signatureData.fwk.KeyMaterial is TElECKeyMaterial)
		                ((TElSAMLSignatureHandler)signatureData.Y).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
		        }
		        string digestMethod = fwj.b();
		        int digestMethodLength;
		        if (digestMethod != null)
		            digestMethodLength = digestMethod.Length;
		        else
		        {
		            digestMethodLength = 0;
		        }
		        if (digestMethodLength > 0)
		        {
		            // A digest name without an http prefix is rewritten through dtu.X and stored
		            // back with fwj.A. From then on Dj returns the rewritten form.
		            if (!SBStrUtils.__Global.StringStartsWith(fwj.b(), "http", true))
		                fwj.A(dtu.X(fwj.b(), true));
		            ((TElSAMLSignatureHandler)signatureData.Y).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(fwj.b());
		        }
		        ((TElSAMLSignatureHandler)signatureData.Y).SignatureAfterIssuer = (fwj.u() & 1) == 1;
		        ((TElSAMLSignatureHandler)signatureData.Y).SignatureBeforeDescriptor = (fwj.u() & 2) == 2;
		    }
		    // A non-empty fwa is used as it is. Otherwise the list is built from bits 4 to 64 of
		    // fwj.u(): a u() of 36 (bits 4 and 32) gives "IssuerSerial,Certificate," with its
		    // trailing comma. When none of those bits is set, C is left unassigned.
		    string keyDataElements = fwa;
		    int keyDataElementsLength;
		    if (keyDataElements != null)
		        keyDataElementsLength = keyDataElements.Length;
		    else
		    {
		        keyDataElementsLength = 0;
		    }
		    if (keyDataElementsLength > 0)
		        signatureData.C = fwa;
		    else
		    {
		        string keyData = "";
		        if ((fwj.u() & 4) == 4)
		            keyData += "IssuerSerial,";
		        if ((fwj.u() & 8) == 8)
		            keyData += "SKI,";
		        if ((fwj.u() & 16) == 16)
		            keyData += "SubjectName,";
		        if ((fwj.u() & 32) == 32)
		            keyData += "Certificate,";
		        if ((fwj.u() & 64) == 64)
		            keyData += "CRL,";
		        string keyDataCopy = keyData;
		        int keyDataLength;
		        if (keyData != null)
		            keyDataLength = keyDataCopy.Length;
		        else
		        {
		            keyDataLength = 0;
		        }
		        if (keyDataLength > 0)
		            signatureData.C = keyData;
		    }
		}

		/// <summary>
		/// Empties B, dropping the per-assertion signature data that L collected. SA and vo call
		/// this.
		/// </summary>
		protected void u()
		{
		    this.B.Clear();
		}
		
		public drv b()
		{
		    return fvd;
		}
		
		/// <summary>
		/// Setter pattern shared by P, c, N, X(drO), O and u(ddH). Passing the instance already
		/// exposed does nothing. A value that zs.dB accepts is merged into the owned collection
		/// through Ya, and the owned collection becomes the exposed one. Anything else empties the
		/// owned collection and exposes null. The owned object itself is never replaced, so the
		/// builders that read fvc, C, fvf, fvh, fvx and fvk keep their reference.
		/// </summary>
		public void P(drv value)
		{
		    if (value != fvd)
		    {
		        if (zs.dB(value))
		        {
		            fvc.Ya(value);
		            fvd = fvc;
		        }
		        else
		        {
		            fvc.Clear();
		            fvd = null;
		        }
		    }
		}
		
		public dri M()
		{
		    return fve;
		}
		public void c(dri value)
		{
		    if (value != fve)
		    {
		        if (zs.dB(value))
		        {
		            this.C.Ya(value);
		            fve = this.C;
		        }
		        else
		        {
		            this.C.Clear();
		            fve = null;
		        }
		    }
		}

		public drJ Q()
		{
		    return fvg;
		}
		
		public void N(drJ value)
		{
		    if (value != fvg)
		    {
		        if (zs.dB(value))
		        {
		            fvf.Ya(value);
		            fvg = fvf;
		        }
		        else
		        {
		            fvf.Clear();
		            fvg = null;
		        }
		    }
		}
		
		public drO T()
		{
		    return fvi;
		}
		
		public void X(drO value)
		{
		    if (value != fvi)
		    {
		        if (zs.dB(value))
		        {
		            fvh.Ya(value);
		            fvi = fvh;
		        }
		        else
		        {
		            fvh.Clear();
		            fvi = null;
		        }
		    }
		}
		
		public ddf F()
		{
		    return fvj;
		}
		
		/// <summary>
		/// Setter pattern shared by G(ddf), d(dGO), Q(nH) and h(ddf). The old object goes through
		/// Qe.G first. For a value that zs.dB accepts, a new object is created and given the value
		/// through YB, so the field never holds the caller's own instance.
		/// </summary>
		public void G(ddf value)
		{
		    Object disposable = fvj;
		    Qe.G(ref disposable);
		    fvj = (ddf)disposable;
		    if (zs.dB(value))
		    {
		        fvj = new ddf();
		        fvj.YB(value);
		    }
		}
		
		public dGv V()
		{
		    return this.t;
		}
		
		public string A()
		{
		    return n;
		}
		
		/// <summary>
		/// Sets the ID list text that content type 1 reads when SA or DF builds its references.
		/// </summary>
		public void F(string value)
		{
		    this.n = value;
		}
		
		public dre DE()
		{
		    return fvn;
		}
		
		public dGJ DD()
		{
		    return fvo;
		}
		
		public string DS()
		{
		    return fvp;
		}
		
		public void y(string value)
		{
		    fvp = value;
		}
		
		public drd Di()
		{
		    return fvm;
		}
		
		public dGa DW()
		{
		    return fvq;
		}
		
		public drC DY()
		{
		    return fvr;
		}
		
		public dGO Dc()
		{
		    return fvs;
		}
		
		public void d(dGO value)
		{
		    Object disposable = fvs;
		    Qe.G(ref disposable);
		    fvs = (dGO)disposable;
		    if (zs.dB(value))
		    {
		        fvs = new dGO();
		        fvs.YB(value);
		    }
		}
		
		public nH Dh()
		{
		    return fvt;
		}
		
		public void Q(nH value)
		{
		    Object disposable = fvt;
		    Qe.G(ref disposable);
		    fvt = (nH)disposable;
		    if (zs.dB(value))
		    {
		        fvt = new nH();
		        fvt.YB(value);
		    }
		}
		
		public dGK DG()
		{
		    return fvu;
		}
		
		public drf Du()
		{
		    return fvv;
		}
		
		public drs DK()
		{
		    return fvw;
		}
		
		public dru Dr()
		{
		    return fvb;
		}
		
		public drt Dn()
		{
		    return fvy;
		}
		
		public void O(drt value)
		{
		    if (value != fvy)
		    {
		        if (zs.dB(value))
		        {
		            fvx.Ya(value);
		            fvy = fvx;
		        }
		        else
		        {
		            fvx.Clear();
		            fvy = null;
		        }
		    }
		}
		
		/// <summary>
		/// Number of assertions in fuz. It is 0 before SA, and 0 for content types that bind no
		/// assertion list, until Dp creates Evidence for an authz decision query.
		/// </summary>
		public int Db()
		{
		    if (fuz != null)
		        return fuz.Count;
		    else
		        return 0;
		}
		
		public ddf DM()
		{
		    return j;
		}

		public void h(ddf value)
		{
		    Object disposable = j;
		    Qe.G(ref disposable);
		    j = (ddf)disposable;
		    if (zs.dB(value))
		    {
		        j = new ddf();
		        j.YB(value);
		    }
		}
		
		public ddH Dl()
		{
		    return fvl;
		}

		public void u(ddH value)
		{
		    if (value != fvl)
		    {
		        if (zs.dB(value))
		        {
		            fvk.Ya(value);
		            fvl = fvk;
		        }
		        else
		        {
		            fvk.Clear();
		            fvl = null;
		        }
		    }
		}
		
		/// <summary>
		/// These accessors read and write fwj directly. X picks up any change the next time h() or
		/// L runs.
		/// </summary>
		public string DQ()
		{
		    return fwj.P();
		}
		
		public void Z(string value)
		{
		    fwj.O(value);
		}
		
		public bool Do()
		{
		    return (fwj.u() & 1) == 1;
		}
		
		/// <summary>
		/// Sets or clears only bit 1 and keeps the other flags: with u() at 36, true gives 37, and
		/// false turns 37 back into 36.
		/// </summary>
		public void Sm(bool value)
		{
		    if (value)
		        fwj.jj(fwj.u() | 1);
		    else
		        fwj.jj(fwj.u() & ~1);
		}
		
		public string DT()
		{
		    return fwj.M();
		}
		
		public void SS(string value)
		{
		    fwj.jv(value);
		}
		
		public string Dj()
		{
		    return fwj.b();
		}
		
		public void St(string value)
		{
		    fwj.A(value);
		}
		
		/// <summary>
		/// Reads named options, and any name not listed falls through to base.Yi. TimeZoneOffset
		/// and DateTimeFormat read process-wide values in SBXMLSAMLCore, not state of this object.
		/// </summary>
		protected override string Yi(string name)
		{
		    string result;
		    if (Qe.d(name, "SigCanonicalizationMethod"))
		        result = this.vl().vo(this.DQ());
		    else
		    {
		        if (Qe.d(name, "SigAfterIssuer"))
		            result = this.vl().vo(this.Do());
		        else
		        {
		            if (Qe.d(name, "SigMethod"))
		                result = this.vl().vo(this.DT());
		            else
		            {
		                if (Qe.d(name, "SigDigestMethod"))
		                    result = this.vl().vo(this.Dj());
		                else
		                {
		                    if (Qe.d(name, "TimeZoneOffset"))
		                        result = this.vl().vo((long)SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
		                    else
		                    {
		                        if (Qe.d(name, "DateTimeFormat"))
		                        {
		                            // Maps the global format to a lowercase pattern that is
		                            // returned as it is. An unlisted enum value reports the same
		                            // pattern as xdfDateTimeWithSeconds.
		                            switch (SBXMLSAMLCore.__Global.G_SamlDateTimeFormat)
		                            {
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfYear:
		                                    {
		                                        result = "yyyy";
		                                        break;
		                                    }
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth:
		                                    {
		                                        result = "yyyy-mm";
		                                        break;
		                                    }
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate:
		                                    {
		                                        result = "yyyy-mm-dd";
		                                        break;
		                                    }
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes:
		                                    {
		                                        result = "yyyy-mm-ddthh:mmtzd";
		                                        break;
		                                    }
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds:
		                                    {
		                                        result = "yyyy-mm-ddthh:mm:sstzd";
		                                        break;
		                                    }
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction:
		                                    {
		                                        result = "yyyy-mm-ddthh:mm:ss.stzd";
		                                        break;
		                                    }
		                                case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime:
		                                    {
		                                        result = "yyyy-mm-ddthh:mm:ss.ssstzd";
		                                        break;
		                                    }
		                                default:
		                                    {
		                                        result = "yyyy-mm-ddthh:mm:sstzd";
		                                        break;
		                                    }
		                            }
		                        }
		                        else
		                        {
		                            if (Qe.d(name, "SAMLPrefix"))
		                                result = this.vl().vo(i);
		                            else
		                            {
		                                if (Qe.d(name, "SAMLProtocolPrefix"))
		                                    result = this.vl().vo(U);
		                                else
		                                {
		                                    if (Qe.d(name, "BodyOnly"))
		                                        result = this.vl().vo(fvz);
		                                    else
		                                    {
		                                        if (Qe.d(name, "KeyDataElements"))
		                                            result = this.vl().vo(fwa);
		                                        else
		                                            result = base.Yi(name);
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		    return result;
		}

		/// <summary>
		/// Writes named options and mirrors Yi. TimeZoneOffset and DateTimeFormat change
		/// process-wide settings, so they affect every SAML date written in the process after the
		/// call.
		/// </summary>
		protected override void q(string name, string value)
		{
		    if (Qe.d(name, "SigCanonicalizationMethod"))
		        this.Z(this.vl().E(value));
		    else
		    {
		        if (Qe.d(name, "SigAfterIssuer"))
		            this.Sm(this.vl().V(value));
		        else
		        {
		            if (Qe.d(name, "SigMethod"))
		                this.SS(this.vl().E(value));
		            else
		            {
		                if (Qe.d(name, "SigDigestMethod"))
		                    this.St(this.vl().E(value));
		                else
		                {
		                    if (Qe.d(name, "TimeZoneOffset"))
		                        SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = this.vl().W(value);
		                    else
		                    {
		                        if (Qe.d(name, "DateTimeFormat"))
		                        {
		                            // The input is lowercased first, so "YYYY-MM-DD" selects
		                            // xdfFullDate. Any text that matches nothing, including
		                            // "yyyy-mm-ddthh:mm:sstzd" itself, falls through to
		                            // xdfDateTimeWithSeconds, which is also what Yi reports for
		                            // that value.
		                            string format = SBStrUtils.__Global.StringToLower(value);
		                            if (Qe.d(format, "yyyy"))
		                                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
		                            else
		                            {
		                                if (Qe.d(format, "yyyy-mm"))
		                                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
		                                else
		                                {
		                                    if (Qe.d(format, "yyyy-mm-dd"))
		                                        SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
		                                    else
		                                    {
		                                        if (Qe.d(format, "yyyy-mm-ddthh:mmtzd"))
		                                            SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
		                                        else
		                                        {
		                                            if (Qe.d(format, "yyyy-mm-ddthh:mm:ss.stzd"))
		                                                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
		                                            else
		                                            {
		                                                if (Qe.d(format, "yyyy-mm-ddthh:mm:ss.ssstzd"))
		                                                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
		                                                else
		                                                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
		                                            }
		                                        }
		                                    }
		                                }
		                            }
		                        }
		                        else
		                        {
		                            if (Qe.d(name, "SAMLPrefix"))
		                                this.i = this.vl().E(value);
		                            else
		                            {
		                                if (Qe.d(name, "SAMLProtocolPrefix"))
		                                    U = this.vl().E(value);
		                                else
		                                {
		                                    if (Qe.d(name, "BodyOnly"))
		                                        fvz = this.vl().V(value);
		                                    else
		                                    {
		                                        if (Qe.d(name, "KeyDataElements"))
		                                            this.fwa = this.vl().E(value);
		                                        else
		                                            base.q(name, value);
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		}

		/// <summary>
		/// Runs base.ve first and then ResetState, so this object's settings end as they were after
		/// construction.
		/// </summary>
		protected override void ve()
		{
		    base.ve();
		    this.ResetState();
		}

		/// <summary>
		/// Refreshes the existing element from the current settings before each save, so changes
		/// made after SA still reach the output. It reruns G and h, then updates the element for
		/// fvb.du(). Unlike SA, it reuses fux or fuy and any existing Subject, clearing old entries
		/// first. The casts assume fux is the class SA built for the same content type; if the
		/// value differs, the cast throws InvalidCastException. A or J then rewrites the header.
		/// </summary>
		protected void DF()
		{
		    this.G();
		    this.h();
		    string[] ids;
		    int last, index, position;
		    if (fvb.du() == 1)
		    {
		        // Content type 1: each string from dtu.jv(n) becomes one reference after the old
		        // ones are cleared. A null array gives no references.
		        ids = dtu.jv(n);
		        ((TElSAMLAssertionIDRequestElement)fux).Clear();
		        string[] idList = ids;
		        int idCount;
		        if (ids != null)
		            idCount = idList.Length;
		        else
		        {
		            idCount = 0;
		        }
		        last = idCount - 1;
		        index = 0;
		        if (index <= last)
		        {
		            last++;
		            do
		            {
		                position = ((TElSAMLAssertionIDRequestElement)fux).AddReference();
		                TElSAMLAssertionIDRefElement reference = ((TElSAMLAssertionIDRequestElement)fux)[position];
		                reference.Value = ids[index];
		                index++;
		            }
		            while (index != last);
		        }
		    }
		    else
		    {
		        if (fvb.du() == 2)
		        {
		            // A subject is written when a name ID is present or confirmations exist.
		            // Otherwise any existing Subject is left as it was.
		            if (!fvb.dw().I() || fvf.get_Count() > 0)
		            {
		                if (((TElSAMLSubjectQueryElement)fux).Subject == null)
		                    ((TElSAMLSubjectQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                J(fvb.dw(), fvf, ((TElSAMLSubjectQueryElement)fux).Subject);
		            }
		        }
		        else
		        {
		            if (fvb.du() == 3)
		            {
		                if (!fvb.dw().I() || fvf.get_Count() > 0)
		                {
		                    if (((TElSAMLAuthnQueryElement)fux).Subject == null)
		                        ((TElSAMLAuthnQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                    J(fvb.dw(), fvf, ((TElSAMLAuthnQueryElement)fux).Subject);
		                }
		                // fvo adds its own query content; the same call appears in SA.
		                fvo.s((TElSAMLAuthnQueryElement)fux);
		            }
		            else
		            {
		                if (fvb.du() == 4)
		                {
		                    if (!fvb.dw().I() || fvf.get_Count() > 0)
		                    {
		                        if (((TElSAMLAttributeQueryElement)fux).Subject == null)
		                            ((TElSAMLAttributeQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                        J(fvb.dw(), fvf, ((TElSAMLAttributeQueryElement)fux).Subject);
		                    }
		                    ((TElSAMLAttributeQueryElement)fux).ClearAttributes();
		                    // Every attribute in fvx is added, whatever statement index G() it
		                    // carries, unlike L. ClearAttributes runs first, so repeated saves do
		                    // not duplicate attributes.
		                    last = fvx.get_Count() - 1;
		                    index = 0;
		                    if (index <= last)
		                    {
		                        last++;
		                        do
		                        {
		                            position = ((TElSAMLAttributeQueryElement)fux).AddAttribute();
		                            ((dGp)fvx.Q(index)).F(((TElSAMLAttributeQueryElement)fux)[position], Y);
		                            index++;
		                        }
		                        while (index != last);
		                    }
		                }
		                else
		                {
		                    if (fvb.du() == 5)
		                    {
		                        if (!fvb.dw().I() || fvf.get_Count() > 0)
		                        {
		                            if (((TElSAMLAuthzDecisionQueryElement)fux).Subject == null)
		                                ((TElSAMLAuthzDecisionQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                            J(fvb.dw(), fvf, ((TElSAMLAuthzDecisionQueryElement)fux).Subject);
		                        }
		                        fvr.X((TElSAMLAuthzDecisionQueryElement)fux);
		                    }
		                    else
		                    {
		                        if (fvb.du() == 6)
		                        {
		                            if (!fvb.dw().I() || fvf.get_Count() > 0)
		                            {
		                                if (((TElSAMLAuthnRequestElement)fux).Subject == null)
		                                    ((TElSAMLAuthnRequestElement)fux).Subject = new TElSAMLSubjectElement();
		                                J(fvb.dw(), fvf, ((TElSAMLAuthnRequestElement)fux).Subject);
		                            }
		                            // IDP entries from fvh replace the earlier IDPList entries,
		                            // and Scoping is created if missing. With no entries, Scoping
		                            // is removed.
		                            if (fvh.get_Count() > 0)
		                            {
		                                if (((TElSAMLAuthnRequestElement)fux).Scoping == null)
		                                {
		                                    ((TElSAMLAuthnRequestElement)fux).Scoping = new TElSAMLScopingElement();
		                                    ((TElSAMLAuthnRequestElement)fux).Scoping.IDPList = new TElSAMLIDPListElement();
		                                }
		                                ((TElSAMLAuthnRequestElement)fux).Scoping.IDPList.ClearIDPEntries();
		                                last = fvh.get_Count() - 1;
		                                index = 0;
		                                if (index <= last)
		                                {
		                                    last++;
		                                    do
		                                    {
		                                        position = ((TElSAMLAuthnRequestElement)fux).Scoping.IDPList.AddIDPEntry();
		                                        ((dGQ)fvh.Q(index)).G(((TElSAMLAuthnRequestElement)fux).Scoping.IDPList[position]);
		                                        index++;
		                                    }
		                                    while (index != last);
		                                }
		                            }
		                            else
		                                ((TElSAMLAuthnRequestElement)fux).Scoping = null;
		                            // Existing conditions are cleared so that fvv.c can add fvc
		                            // again without duplicates.
		                            if (((TElSAMLAuthnRequestElement)fux).Conditions != null)
		                                ((TElSAMLAuthnRequestElement)fux).Conditions.ClearConditions();
		                            fvv.c(fvc, (TElSAMLAuthnRequestElement)fux);
		                        }
		                        else
		                        {
		                            // Same call as in SA, except that the last argument is false
		                            // here and true there.
		                            if (fvb.du() == 7)
		                                this.t.d((TElSAMLManageNameIDRequestElement)fux, Y, false);
		                            else
		                            {
		                                if (fvb.du() == 8)
		                                    fvn.b((TElSAMLLogoutRequestElement)fux, Y);
		                                else
		                                {
		                                    if (fvb.du() == 9)
		                                        fvq.b((TElSAMLNameIDMappingRequestElement)fux, Y);
		                                    else
		                                    {
		                                        if (fvb.du() == 10)
		                                            ((TElSAMLArtifactResolveElement)fux).Artifact = fvp;
		                                        else
		                                        {
		                                            if (fvb.du() == 11 || fvb.du() == 12)
		                                                fvu.c(fuy, Y);
		                                            else
		                                                throw new Qr(30408708, "Invalid output content type");
		                                        }
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		    // Header fields are written last, on whichever element exists. With neither element
		    // present, Qr is thrown.
		    if (fux != null)
		        this.A(fux);
		    else
		    {
		        if (fuy != null)
		            this.J(fuy);
		        else
		            throw new Qr(30408706, "Invalid output content type");
		    }
		}

		
		/// <summary>
		/// Creates every helper object. Each owned collection also starts out as its exposed
		/// reference (fvd = fvc, fve = C and so on). The object-valued settings and the elements
		/// start as null, and ResetState then puts the helpers into their initial state.
		/// </summary>
		public drG(object owner, object context) : base(owner, context)
		{
		    if (owner is duH)
		        fuw = (duH)owner;
		    fvb = new dru();
		    fvc = new drv();
		    fvd = fvc;
		    this.C = new dri();
		    fve = this.C;
		    fvf = new drJ();
		    fvg = fvf;
		    fvh = new drO();
		    fvi = fvh;
		    this.t = new dGv();
		    fvn = new dre();
		    fvo = new dGJ();
		    fvm = new drd();
		    fvq = new dGa();
		    fvr = new drC();
		    fvs = new dGO();
		    fvu = new dGK();
		    fvv = new drf();
		    fvw = new drs();
		    fvx = new drt();
		    fvy = fvx;
		    fvk = new ddH();
		    fvl = fvk;
		    l = new duf();
		    B = new System.Collections.ArrayList();
		    fva = new System.Collections.ArrayList();
		    fvj = null;
		    fvt = null;
		    j = null;
		    Y = null;
		    fux = null;
		    fuy = null;
		    this.ResetState();
		}

		/// <summary>
		/// Passes every owned helper, the settings objects, the handler, both elements, fvb, fva, B
		/// and l through Qe.G, then calls base.vo last. u() empties B before B itself goes through
		/// Qe.G.
		/// </summary>
		public override void vo()
		{
		    Object disposable = fvc;
		    Qe.G(ref disposable);
		    fvc = (drv)disposable;
		    disposable = this.C;
		    Qe.G(ref disposable);
		    this.C = (dri)disposable;
		    disposable = fvf;
		    Qe.G(ref disposable);
		    fvf = (drJ)disposable;
		    disposable = fvh;
		    Qe.G(ref disposable);
		    fvh = (drO)disposable;
		    disposable = fvj;
		    Qe.G(ref disposable);
		    fvj = (ddf)disposable;
		    disposable = this.t;
		    Qe.G(ref disposable);
		    this.t = (dGv)disposable;
		    disposable = fvn;
		    Qe.G(ref disposable);
		    fvn = (dre)disposable;
		    disposable = fvo;
		    Qe.G(ref disposable);
		    fvo = (dGJ)disposable;
		    disposable = fvm;
		    Qe.G(ref disposable);
		    fvm = (drd)disposable;
		    disposable = fvq;
		    Qe.G(ref disposable);
		    fvq = (dGa)disposable;
		    disposable = fvr;
		    Qe.G(ref disposable);
		    fvr = (drC)disposable;
		    disposable = fvs;
		    Qe.G(ref disposable);
		    fvs = (dGO)disposable;
		    disposable = fvt;
		    Qe.G(ref disposable);
		    fvt = (nH)disposable;
		    disposable = fvu;
		    Qe.G(ref disposable);
		    fvu = (dGK)disposable;
		    disposable = fvv;
		    Qe.G(ref disposable);
		    fvv = (drf)disposable;
		    disposable = fvw;
		    Qe.G(ref disposable);
		    fvw = (drs)disposable;
		    disposable = fvx;
		    Qe.G(ref disposable);
		    fvx = (drt)disposable;
		    disposable = j;
		    Qe.G(ref disposable);
		    j = (ddf)disposable;
		    disposable = fvk;
		    Qe.G(ref disposable);
		    fvk = (ddH)disposable;
		    disposable = this.Y;
		    Qe.G(ref disposable);
		    this.Y = (TElSAMLSecurityHandler)disposable;
		    disposable = fux;
		    Qe.G(ref disposable);
		    fux = (TElSAMLRequestAbstractType)disposable;
		    disposable = fuy;
		    Qe.G(ref disposable);
		    fuy = (TElSAMLStatusResponseType)disposable;
		    disposable = fvb;
		    Qe.G(ref disposable);
		    fvb = (dru)disposable;
		    disposable = fva;
		    Qe.G(ref disposable);
		    fva = (System.Collections.ArrayList)disposable;
		    this.u();
		    disposable = this.B;
		    Qe.G(ref disposable);
		    this.B = (System.Collections.ArrayList)disposable;
		    disposable = l;
		    Qe.G(ref disposable);
		    l = (duf)disposable;
		    base.vo();
		}
		
		/// <summary>
		/// Starts a new document of the given content type; 0 throws Qr. It drops fuz, clears fva
		/// and B, resets l, and passes the old handler and elements through Qe.G. Then it creates
		/// the element for the content type, fills it from the collections, and writes the header
		/// with A or J. Dp can only add assertions after this call.
		/// </summary>
		public void SA(int contentType)
		{
		    if (contentType == 0)
		        throw new Qr(30408708, "Invalid output content type");
		    // The content type is stored in fvb, because E, DF and the branches below read it back
		    // through fvb.du().
		    fvb.Li(contentType);
		    fuz = null;
		    fva.Clear();
		    this.u();
		    l.T();
		    Object disposable = Y;
		    Qe.G(ref disposable);
		    this.Y = (TElSAMLSecurityHandler)disposable;
		    disposable = fux;
		    Qe.G(ref disposable);
		    fux = (TElSAMLRequestAbstractType)disposable;
		    disposable = fuy;
		    Qe.G(ref disposable);
		    fuy = (TElSAMLStatusResponseType)disposable;
		    // Y is replaced by a fresh encryption handler before G runs, because G casts Y to
		    // TElSAMLEncryptionHandler.
		    Y = new TElSAMLEncryptionHandler();
		    G();
		    h();
		    string[] ids;
		    int last, index, position;
		    // Content types: 1 assertion ID request, 2 subject query, 3 authn query, 4 attribute
		    // query, 5 authz decision query, 6 authn request, 7 manage name ID request, 8 logout
		    // request, 9 name ID mapping request, 10 artifact resolve, 11 a response chosen by
		    // fvu.JJ(), 12 a body-only response.
		    if (fvb.du() == 1)
		    {
		        fux = new TElSAMLAssertionIDRequestElement();
		        ids = dtu.jv(n);
		        ((TElSAMLAssertionIDRequestElement)fux).Clear();
		        string[] idList = ids;
		        int idCount;
		        if (ids != null)
		            idCount = idList.Length;
		        else
		        {
		            idCount = 0;
		        }
		        last = idCount - 1;
		        index = 0;
		        if (index <= last)
		        {
		            last++;
		            do
		            {
		                position = ((TElSAMLAssertionIDRequestElement)fux).AddReference();
		                TElSAMLAssertionIDRefElement reference = ((TElSAMLAssertionIDRequestElement)fux)[position];
		                reference.Value = ids[index];
		                index++;
		            }
		            while (index != last);
		        }
		    }
		    else
		    {
		        if (fvb.du() == 2)
		        {
		            fux = new TElSAMLSubjectQueryElement();
		            // A new Subject is always created here, whereas DF reuses one that already
		            // exists.
		            if (!fvb.dw().I() || fvf.get_Count() > 0)
		            {
		                ((TElSAMLSubjectQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                J(fvb.dw(), fvf, ((TElSAMLSubjectQueryElement)fux).Subject);
		            }
		        }
		        else
		        {
		            if (fvb.du() == 3)
		            {
		                fux = new TElSAMLAuthnQueryElement();
		                if (!fvb.dw().I() || fvf.get_Count() > 0)
		                {
		                    ((TElSAMLAuthnQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                    J(fvb.dw(), fvf, ((TElSAMLAuthnQueryElement)fux).Subject);
		                }
		                fvo.s((TElSAMLAuthnQueryElement)fux);
		            }
		            else
		            {
		                if (fvb.du() == 4)
		                {
		                    fux = new TElSAMLAttributeQueryElement();
		                    if (!fvb.dw().I() || fvf.get_Count() > 0)
		                    {
		                        ((TElSAMLAttributeQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                        J(fvb.dw(), fvf, ((TElSAMLAttributeQueryElement)fux).Subject);
		                    }
		                    last = fvx.get_Count() - 1;
		                    index = 0;
		                    if (index <= last)
		                    {
		                        last++;
		                        do
		                        {
		                            position = ((TElSAMLAttributeQueryElement)fux).AddAttribute();
		                            ((dGp)fvx.Q(index)).F(((TElSAMLAttributeQueryElement)fux)[position], Y);
		                            index++;
		                        }
		                        while (index != last);
		                    }
		                }
		                else
		                {
		                    if (fvb.du() == 5)
		                    {
		                        fux = new TElSAMLAuthzDecisionQueryElement();
		                        if (!fvb.dw().I() || fvf.get_Count() > 0)
		                        {
		                            ((TElSAMLAuthzDecisionQueryElement)fux).Subject = new TElSAMLSubjectElement();
		                            J(fvb.dw(), fvf, ((TElSAMLAuthzDecisionQueryElement)fux).Subject);
		                        }
		                        fvr.X((TElSAMLAuthzDecisionQueryElement)fux);
		                    }
		                    else
		                    {
		                        if (fvb.du() == 6)
		                        {
		                            fux = new TElSAMLAuthnRequestElement();
		                            if (!fvb.dw().I() || fvf.get_Count() > 0)
		                            {
		                                ((TElSAMLAuthnRequestElement)fux).Subject = new TElSAMLSubjectElement();
		                                J(fvb.dw(), fvf, ((TElSAMLAuthnRequestElement)fux).Subject);
		                            }
		                            // Scoping and its IDPList are created on the first IDP entry
		                            // only. With an empty fvh, Scoping stays unset.
		                            last = fvh.get_Count() - 1;
		                            index = 0;
		                            if (index <= last)
		                            {
		                                last++;
		                                do
		                                {
		                                    if (((TElSAMLAuthnRequestElement)fux).Scoping == null)
		                                    {
		                                        ((TElSAMLAuthnRequestElement)fux).Scoping = new TElSAMLScopingElement();
		                                        ((TElSAMLAuthnRequestElement)fux).Scoping.IDPList = new TElSAMLIDPListElement();
		                                    }
		                                    position = ((TElSAMLAuthnRequestElement)fux).Scoping.IDPList.AddIDPEntry();
		                                    ((dGQ)fvh.Q(index)).G(((TElSAMLAuthnRequestElement)fux).Scoping.IDPList[position]);
		                                    index++;
		                                }
		                                while (index != last);
		                            }
		                            fvv.c(fvc, (TElSAMLAuthnRequestElement)fux);
		                        }
		                        else
		                        {
		                            if (fvb.du() == 7)
		                            {
		                                fux = new TElSAMLManageNameIDRequestElement();
		                                this.t.d((TElSAMLManageNameIDRequestElement)fux, Y, true);
		                            }
		                            else
		                            {
		                                if (fvb.du() == 8)
		                                {
		                                    fux = new TElSAMLLogoutRequestElement();
		                                    fvn.b((TElSAMLLogoutRequestElement)fux, Y);
		                                }
		                                else
		                                {
		                                    if (fvb.du() == 9)
		                                    {
		                                        fux = new TElSAMLNameIDMappingRequestElement();
		                                        fvq.b((TElSAMLNameIDMappingRequestElement)fux, Y);
		                                    }
		                                    else
		                                    {
		                                        if (fvb.du() == 10)
		                                        {
		                                            fux = new TElSAMLArtifactResolveElement();
		                                            ((TElSAMLArtifactResolveElement)fux).Artifact = fvp;
		                                        }
		                                        else
		                                        {
		                                            if (fvb.du() == 11)
		                                            {
		                                                // fvu.JJ() picks the response class: 0 Response, 1
		                                                // ArtifactResponse, 2 ManageNameIDResponse, 3
		                                                // LogoutResponse.
		                                                if (fvu.JJ() == 0)
		                                                    fuy = new TElSAMLResponseElement();
		                                                else
		                                                {
		                                                    if (fvu.JJ() == 1)
		                                                        fuy = new TElSAMLArtifactResponseElement();
		                                                    else
		                                                    {
		                                                        if (fvu.JJ() == 2)
		                                                            fuy = new TElSAMLManageNameIDResponseElement();
		                                                        else
		                                                        {
		                                                            if (fvu.JJ() == 3)
		                                                                fuy = new TElSAMLLogoutResponseElement();
		                                                        }
		                                                    }
		                                                }
		                                                fvu.c(fuy, Y);
		                                            }
		                                            else
		                                            {
		                                                if (fvb.du() == 12)
		                                                {
		                                                    // Content type 12 also sets fvz. SJ and SL copy fvz
		                                                    // onto BodyOnly at save time, so with fvz false they
		                                                    // would turn BodyOnly off again.
		                                                    fuy = new TElSAMLResponseElement();
		                                                    ((TElSAMLResponseElement)fuy).BodyOnly = true;
		                                                    fvz = true;
		                                                    fvu.c(fuy, Y);
		                                                }
		                                                else
		                                                    throw new Qr(30408708, "Invalid output content type");
		                                            }
		                                        }
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		    // fuz is bound to the element's own assertion list. A Response gives its assertions,
		    // and an authz decision query gives them only when it already has Evidence; Dp creates
		    // Evidence on demand.
		    if (fux != null)
		    {
		        this.A(fux);
		        if (fux is TElSAMLAuthzDecisionQueryElement && ((TElSAMLAuthzDecisionQueryElement)fux).Evidence != null)
		            fuz = ((TElSAMLAuthzDecisionQueryElement)fux).Evidence.GetAssertions();
		    }
		    else
		    {
		        if (fuy != null)
		        {
		            this.J(fuy);
		            if (fuy is TElSAMLResponseElement)
		                fuz = ((TElSAMLResponseElement)fuy).GetAssertions();
		        }
		        else
		            throw new Qr(30408706, "Invalid output content type");
		    }
		}

		/// <summary>
		/// Writes the document to a stream. W checks that an element exists, DF refreshes it, and
		/// fux or else fuy is saved into a new DOM document using the configured prefixes. The DOM
		/// document goes through Qe.G in finally.
		/// </summary>
		public void SJ(System.IO.Stream stream)
		{
		    byte[] data = null;
		    this.W();
		    this.DF();
		    TElXMLDOMDocument document = new TElXMLDOMDocument();
		    try
		    {
		        TElXMLDOMElement root;
		        if (fux != null)
		        {
		            fux.CustomPrefix = U;
		            root = fux.SaveToXML(document);
		        }
		        else
		        {
		            if (fuy != null)
		            {
		                fuy.CustomPrefix = U;
		                if (fuy is TElSAMLResponseElement)
		                {
		                    ((TElSAMLResponseElement)fuy).BodyOnly = fvz;
		                    // Every assertion of a Response takes the SAMLPrefix i, and BodyOnly
		                    // follows fvz.
		                    int last = ((TElSAMLResponseElement)fuy).AssertionCount - 1;
		                    int index = 0;
		                    if (index <= last)
		                    {
		                        last++;
		                        do
		                        {
		                            ((TElSAMLResponseElement)fuy)[index].CustomPrefix = i;
		                            index++;
		                        }
		                        while (index != last);
		                    }
		                }
		                root = fuy.SaveToXML(document);
		            }
		            else
		                root = null;
		        }
		        document.AppendChild(root);
		        // A Jl() of 0 writes the XML directly. It uses document.SaveToStream when fvb.dp()
		        // is true, and otherwise the UTF-8 bytes of the root's OuterXML. Any other Jl()
		        // value goes through E.
		        if (fvw.Jl() == 0)
		        {
		            if (!fvb.dp())
		            {
		                string xml = document.DocumentElement.OuterXML;
		                data = SBStrUtils.__Global.StrToUTF8(xml);
		            }
		            if (fvb.dp())
		                document.SaveToStream(stream);
		            else
		                SBStreams.__Global.StreamWrite(stream, data);
		        }
		        else
		        {
		            data = this.E(document);
		            SBStreams.__Global.StreamWrite(stream, data);
		        }
		    }
		    finally
		    {
		        Object disposable = document;
		        Qe.G(ref disposable);
		        document = (TElXMLDOMDocument)disposable;
		    }
		}

		/// <summary>
		/// Same steps as SJ, but for a file. Without fvb.dp(), the XML comes from
		/// GetOuterXMLCanonical(1) rather than OuterXML, so file and stream output can differ in
		/// form. F writes the bytes and overwrites an existing file.
		/// </summary>
		public void SL(string fileName)
		{
		    this.W();
		    this.DF();
		    TElXMLDOMDocument document = new TElXMLDOMDocument();
		    try
		    {
		        TElXMLDOMElement root;
		        int last, index;
		        if (fux != null)
		        {
		            fux.CustomPrefix = U;
		            root = fux.SaveToXML(document);
		        }
		        else
		        {
		            if (fuy != null)
		            {
		                fuy.CustomPrefix = U;
		                if (fuy is TElSAMLResponseElement)
		                {
		                    ((TElSAMLResponseElement)fuy).BodyOnly = fvz;
		                    last = ((TElSAMLResponseElement)fuy).AssertionCount - 1;
		                    index = 0;
		                    if (index <= last)
		                    {
		                        last++;
		                        do
		                        {
		                            ((TElSAMLResponseElement)fuy)[index].CustomPrefix = i;
		                            index++;
		                        }
		                        while (index != last);
		                    }
		                }
		                root = fuy.SaveToXML(document);
		            }
		            else
		                root = null;
		        }
		        document.AppendChild(root);
		        string xml;
		        byte[] data;
		        if (fvw.Jl() == 0)
		        {
		            if (!fvb.dp())
		            {
		                xml = document.DocumentElement.GetOuterXMLCanonical(1);
		                data = SBStrUtils.__Global.StrToUTF8(xml);
		                this.F(fileName, data);
		            }
		            else
		                document.SaveToFile(fileName);
		        }
		        else
		        {
		            data = this.E(document);
		            this.F(fileName, data);
		        }
		    }
		    finally
		    {
		        Object disposable = document;
		        Qe.G(ref disposable);
		        document = (TElXMLDOMDocument)disposable;
		    }
		}

		/// <summary>
		/// Runs SJ into a memory stream, rewinds to position 0 and reads everything back, so the
		/// bytes equal what SJ writes to any other stream.
		/// </summary>
		public byte[] Dx()
		{
		    System.IO.MemoryStream buffer = new System.IO.MemoryStream();
		    try
		    {
		        this.SJ(buffer);
		        SBStreams.__Global.StreamSetPosition(buffer, 0L);
		        return SBStreams.__Global.StreamReadAll(buffer);
		    }
		    finally
		    {
		        Object disposable = buffer;
		        Qe.G(ref disposable);
		        buffer = (System.IO.MemoryStream)disposable;
		    }
		}

		/// <summary>
		/// Decodes Dx's bytes as UTF-8. For bindings these bytes are already the UTF-8 form of the
		/// binding's string output, so the text round-trips.
		/// </summary>
		public string DV()
		{
		    return SBStrUtils.__Global.UTF8ToStr(this.Dx());
		}
		
		/// <summary>
		/// Clears the per-assertion inputs (fvm, conditions, statements and attributes) so the next
		/// Dp starts from nothing. Assertions already built are not rebuilt by DF. fvc is also
		/// passed by DF for an authn request, so clearing it changes the next save of that type.
		/// </summary>
		public void DA()
		{
		    fvm.J();
		    fvc.Clear();
		    this.C.Clear();
		    fvx.Clear();
		}
		
		/// <summary>
		/// Builds one assertion with c() and adds it to the document. An authz decision query
		/// without Evidence gets one here, with fuz bound to it; if there is still no fuz, Qr is
		/// thrown. The return value is the new index in fva: the first top-level call returns 0,
		/// and a later call with Jf() of 0 nests into assertion 0 and returns 1.
		/// </summary>
		public int Dp()
		{
		    int result = -1;
		    if (fux != null && fux is TElSAMLAuthzDecisionQueryElement && ((TElSAMLAuthzDecisionQueryElement)fux).Evidence == null)
		    {
		        ((TElSAMLAuthzDecisionQueryElement)fux).Evidence = new TElSAMLEvidenceElement();
		        fuz = ((TElSAMLAuthzDecisionQueryElement)fux).Evidence.GetAssertions();
		    }
		    if (fuz == null)
		        throw new Qr(30408711, "Document not created or assertions are not supported for selected output type");
		    TElSAMLAssertionType assertion;
		    // When fvm.Jf() is 0 or more, the new assertion goes into the Advice of that fva
		    // entry, and Advice is created on demand. This happens only if the parent is a full
		    // assertion; otherwise nothing is added and -1 is returned.
		    if (fvm.Jf() >= 0)
		    {
		        if (fvm.Jf() >= fva.Count)
		            Qe.X(fvm.Jf(), "Parent assertion index is out of bounds");
		        assertion = fva[fvm.Jf()] as TElSAMLAssertionType;
		        if (assertion is TElSAMLAssertionElement)
		        {
		            if (((TElSAMLAssertionElement)assertion).Advice == null)
		                ((TElSAMLAssertionElement)assertion).Advice = new TElSAMLAdviceElement();
		            TElSAMLAssertionType child = this.c();
		            ((TElSAMLAssertionElement)assertion).Advice.AddAssertion(child);
		            result = fva.Add(child);
		        }
		    }
		    else
		    {
		        assertion = this.c();
		        fuz.Add(assertion);
		        result = fva.Add(assertion);
		    }
		    return result;
		}
		
		/// <summary>
		/// Adds a value to an attribute inside an attribute statement and returns the attribute's
		/// index in fvx. A negative statementIndex picks the last statement whose Jn() is 1, or
		/// creates one through Dz if there is none. An index past the end also creates one through
		/// Dz. An existing statement of another type leads to Qe.y with a mismatch message.
		/// </summary>
		public int m(string name, string value, string nameFormat, string contentType, int statementIndex)
		{
		    int result = -1;
		    int bound, index;
		    if (statementIndex < 0)
		    {
		        bound = 0;
		        // The scan runs backwards from the last statement and stops at the first match, so
		        // the newest attribute statement wins.
		        index = this.SE().get_Count() - 1;
		        if (index >= bound)
		        {
		            bound--;
		            do
		            {
		                if (((dGL)this.SE().y(index)).Jn() == 1)
		                {
		                    statementIndex = index;
		                    break;
		                }
		                index--;
		            }
		            while (index != bound);
		        }
		        if (statementIndex < 0)
		            statementIndex = this.Dz();
		    }
		    else
		    {
		        if (statementIndex >= this.SE().get_Count())
		            statementIndex = this.Dz();
		        else
		        {
		            if (((dGL)this.SE().y(statementIndex)).Jn() != 1)
		                Qe.y(30408708, "The type of the provided statement does not match the operation");
		        }
		    }
		    // The value is stored as a spec string. A null or empty contentType with value admin
		    // gives "ContentType=xs:string;Value=admin"; otherwise the given type replaces
		    // xs:string.
		    string contentTypeCopy = contentType;
		    int contentTypeLength;
		    if (contentType != null)
		        contentTypeLength = contentTypeCopy.Length;
		    else
		    {
		        contentTypeLength = 0;
		    }
		    string valueSpec;
		    if (contentTypeLength == 0)
		        valueSpec = "ContentType=xs:string;Value=" + value;
		    else
		        valueSpec = "ContentType=" + contentType + ";" + "Value=" + value;
		    // An attribute with the same name in the same statement collects values: each new spec
		    // is appended after CR LF, so two calls for one name give one attribute with two
		    // lines. Otherwise a new attribute gets the name, spec, statement index and name
		    // format, and its index from fvx.dd is returned.
		    dGp attribute = null;
		    bound = fvx.get_Count() - 1;
		    index = 0;
		    if (index <= bound)
		    {
		        bound++;
		        do
		        {
		            if (SBStrUtils.__Global.StringEquals(fvx.y(index).vW(), name) && fvx.y(index).G() == statementIndex)
		            {
		                attribute = fvx.y(index);
		                result = index;
		                break;
		            }
		            index++;
		        }
		        while (index != bound);
		    }
		    if (attribute == null)
		    {
		        attribute = new dGp();
		        try
		        {
		            attribute.W(name);
		            attribute.E(valueSpec);
		            attribute.O(statementIndex);
		            attribute.k(nameFormat);
		            result = fvx.dd(attribute);
		        }
		        finally
		        {
		            Object disposable = attribute;
		            Qe.G(ref disposable);
		            attribute = (dGp)disposable;
		        }
		    }
		    else
		        attribute.E(attribute.R() + "\r\n" + valueSpec);
		    return result;
		}
		
		/// <summary>
		/// Adds an empty statement of type 1, the type L and m test with Jn() to treat a statement
		/// as an attribute statement. Returns the index that C.dd gives.
		/// </summary>
		public int Dz()
		{
		    dGL statement = new dGL();
		    try
		    {
		        statement.pD(1);
		        return this.C.dd(statement);
		    }
		    finally
		    {
		        Object disposable = statement;
		        Qe.G(ref disposable);
		        statement = (dGL)disposable;
		    }
		}
		
		/// <summary>
		/// Adds a statement of type 0 carrying the authn instant, session index, NotOnOrAfter and
		/// context class reference exactly as given. Returns its index in C.
		/// </summary>
		public int d(string authnInstant, string sessionIndex, string notOnOrAfter, string contextClassRef)
		{
		    dGL statement = new dGL();
		    try
		    {
		        statement.pD(0);
		        statement.gt(authnInstant);
		        statement.pC(sessionIndex);
		        statement.gx(notOnOrAfter);
		        statement.gz(contextClassRef);
		        return this.C.dd(statement);
		    }
		    finally
		    {
		        Object disposable = statement;
		        Qe.G(ref disposable);
		        statement = (dGL)disposable;
		    }
		}
		
		/// <summary>
		/// Adds a statement of type 2 carrying the resource, decision, actions and evidence.
		/// Returns its index in C.
		/// </summary>
		public int s(int decision, string resource, string actions, string evidence)
		{
		    dGL statement = new dGL();
		    try
		    {
		        statement.pD(2);
		        statement.pv(resource);
		        statement.pg(decision);
		        statement.pY(actions);
		        statement.pp(evidence);
		        return this.C.dd(statement);
		    }
		    finally
		    {
		        Object disposable = statement;
		        Qe.G(ref disposable);
		        statement = (dGL)disposable;
		    }
		}
		
		/// <summary>
		/// Adds a condition of the given type and value to fvc and returns its index. W later turns
		/// types 3 and 4 into NotBefore and NotOnOrAfter and passes every other type to
		/// AddCondition.
		/// </summary>
		public int M(int conditionType, string value)
		{
		    drY condition = new drY();
		    try
		    {
		        condition.M(conditionType);
		        condition.d(value);
		        return fvc.dd(condition);
		    }
		    finally
		    {
		        Object disposable = condition;
		        Qe.G(ref disposable);
		        condition = (drY)disposable;
		    }
		}
		
		/// <summary>
		/// Adds an IDP entry to fvh and returns its index. SA and DF place these entries into the
		/// Scoping of an authn request.
		/// </summary>
		public int y(string providerId, string name, string location)
		{
		    dGQ entry = new dGQ();
		    try
		    {
		        entry.L(providerId);
		        entry.b(name);
		        entry.O(location);
		        return fvh.dd(entry);
		    }
		    finally
		    {
		        Object disposable = entry;
		        Qe.G(ref disposable);
		        entry = (dGQ)disposable;
		    }
		}
		
		/// <summary>
		/// Adds a subject confirmation with all the given fields to fvf and returns its index. J
		/// copies fvf into every subject built for queries, authn requests and assertions.
		/// </summary>
		public int D(string address, string data, string id, string inResponseTo, string notBefore, string notOnOrAfter, string recipient, string dataType, string method)
		{
		    dGz confirmation = new dGz();
		    try
		    {
		        confirmation.h(address);
		        confirmation.yB(data);
		        confirmation.T(id);
		        confirmation.c(inResponseTo);
		        confirmation.V(notBefore);
		        confirmation.R(notOnOrAfter);
		        confirmation.Q(recipient);
		        confirmation.yX(dataType);
		        confirmation.yy(method);
		        return fvf.dd(confirmation);
		    }
		    finally
		    {
		        Object disposable = confirmation;
		        Qe.G(ref disposable);
		        confirmation = (dGz)disposable;
		    }
		}

		/// <summary>
		/// Delegates to drH.J with the same arguments and reads no state of this object.
		/// </summary>
		public string v(string value, string format, string nameQualifier, string spNameQualifier, string spProvidedId, string idType)
		{
		    return drH.J(value, format, nameQualifier, spNameQualifier, spProvidedId, idType);
		}

		/// <summary>
		/// Same as M(): the exposed statement list that m searches and counts.
		/// </summary>
		public dri SE()
		{
		    return this.M();
		}

		/// <summary>
		/// Returns the single No instance created in No's static constructor. Yi and q call through
		/// it.
		/// </summary>
		public override QH.Xe vl()
		{
		    return drG.No.q;
		}
		
		/// <summary>
		/// Reports drG from vf and creates a new drG for an owner and context in w. The one shared
		/// instance is created in the static constructor and stored in q.
		/// </summary>
		public class No : duY.NX
		{
			internal static readonly drG.No q;

			public No() : base()
	    	{
	    	}
	    	
	    	public override System.Type vf()
	    	{
	    	    return typeof(drG);
	    	}
	    	
	    	static No()
	    	{
	    	    q = new drG.No();
	    	}
	    	
	    	public override object w(object owner, object context)
	    	{
	    	    return new drG(owner, context);
	    	}
		}

	}
}
