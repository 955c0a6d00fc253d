/*
 * Builds a SAML 2.0 protocol message and writes it out. A numeric content type picks a request or
 * a status response, which is filled with a common header, subject, conditions and assertions from
 * configurable inputs. Bh must run first: it creates fresh encryption and signature handlers in A
 * and P, builds the message in B or X, and points F at that message's assertion list. nU, yy and
 * the other assertion methods then edit F, with n and C turning the current assertion settings
 * into elements. BZ, yR, nr and nf write the built message as XML or through a SOAP, POST,
 * redirect or artifact binding. km and z expose extra settings by name, two of which change
 * process-wide SAML globals.
 */
using System;
using System.IO;

namespace sbx220w
{
/// <summary>
/// Derives from QTx; Ly returns the shared rs factory, whose cast to QTx.rm also receives the
/// string setters l, BR, BB and BT.
/// </summary>
public class QTw : QTx
{
	
    /// <summary>
    /// Holds the owner passed to the constructor, but only when that owner is a QTz; otherwise it
    /// stays null.
    /// </summary>
    protected QTz y;

    /// <summary>
    /// The request built by Bh for content types 1 to 10; it is null whenever X holds a response.
    /// </summary>
    protected SBXMLSAMLProtocol.TElSAMLRequestAbstractType B;

    /// <summary>
    /// The response built by Bh for content type 11; Bh resets it and B on every call, so at most
    /// one of them is set.
    /// </summary>
    protected SBXMLSAMLProtocol.TElSAMLStatusResponseType X;

    /// <summary>
    /// Encryption handler created anew by each Bh call and passed to the element writers that take
    /// a handler.
    /// </summary>
    protected SBXMLSAMLCore.TElSAMLSecurityHandler A;

    /// <summary>
    /// Signature handler created anew by each Bh call; the signature getters and setters below act
    /// on it only while it exists.
    /// </summary>
    protected SBXMLSAMLCore.TElSAMLSecurityHandler P;

    /// <summary>
    /// The live assertion list of the current message, or null when the message type has none; QD,
    /// nU and the removal methods all go through it.
    /// </summary>
    protected System.Collections.ArrayList F;

    /// <summary>
    /// Certificate store built by Bh from ffu; BZ and yR pass it through zE.J after every write.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage ffj;

    /// <summary>
    /// When fgk is 0, true writes through the DOM's own save and false writes the root element's
    /// XML text as UTF-8.
    /// </summary>
    protected bool ffk;

    /// <summary>
    /// Text written as InResponseTo by S; starts empty.
    /// </summary>
    protected string ffl;

    /// <summary>
    /// Owned list of assertion conditions; o is the reference the getter f returns, either this
    /// same list or null.
    /// </summary>
    protected QTs ffm;

    protected QTs o;

    protected QTO T;

    /// <summary>
    /// Destination written into every request and response header.
    /// </summary>
    protected string G;

    /// <summary>
    /// NameID source for the subject of assertions built by C; set as text through l.
    /// </summary>
    protected QcD ffn;

    /// <summary>
    /// Owned list of assertion statements; V is the exposed reference to it.
    /// </summary>
    protected QTK ffo;

    protected QTK V;

    protected QTp ffp;

    protected QTp ffq;

    protected QTH ffr;

    protected QTH ffs;

    /// <summary>
    /// Issuer of the message itself, written by R and S; set as text through BB.
    /// </summary>
    protected QcD Y;

    /// <summary>
    /// Source of the signing certificate that Bh gives to P; null until By is called with a value.
    /// </summary>
    protected Qnc fft;

    /// <summary>
    /// Owned list of certificates that Bh loads into the store ffj.
    /// </summary>
    protected QnT ffu;

    protected QnT ffv;

    protected Qcp ffw;

    protected QTp ffx;

    protected QTp L;

    /// <summary>
    /// Issue instant text for the message; when zE.l reports true for it, R and S stamp the current
    /// UTC time instead.
    /// </summary>
    protected string ffy;

    protected QTQ ffz;

    /// <summary>
    /// Consent value written into the message header.
    /// </summary>
    protected string fga;

    /// <summary>
    /// SAML version written into the message header; the constructor sets 2.0.
    /// </summary>
    protected string w;

    protected QTU fgb;

    protected QTU fgc;

    protected QTs fgd;

    protected QTs fge;

    protected QTn fgf;

    /// <summary>
    /// Message ID text; when zE.l reports true for it, a new ID is generated on each build.
    /// </summary>
    protected string fgg;

    protected QcH fgh;

    protected string fgi;

    /// <summary>
    /// Issuer of built assertions; C throws when d.n() is true.
    /// </summary>
    protected QcD d;

    /// <summary>
    /// Content type accepted by the last Bh call; 0 means none yet, and 11 tells x to save a
    /// response.
    /// </summary>
    protected int fgj;

    /// <summary>
    /// Binding selector used when saving: 0 writes plain XML, 1 SOAP, 3 redirect, 4 POST and 5 an
    /// artifact over redirect.
    /// </summary>
    protected int fgk;

    /// <summary>
    /// Settings for the next assertion: kind, ID, issue instant, validity window, version and
    /// signing flag.
    /// </summary>
    protected Qci fgl;

    protected Qcm fgm;

    protected QTy fgn;

    protected Qca fgo;

    protected Qnc fgp;

    protected Qcs fgq;

    protected Qcx fgr;

    /// <summary>
    /// Whether R and S mark the message signed and attach P.
    /// </summary>
    protected bool fgs;

    protected QTG fgt;

    /// <summary>
    /// Owned list of assertion attributes; each one names by S() the statement position it belongs
    /// to.
    /// </summary>
    protected QTU fgu;

    protected QTU I;

    /// <summary>
    /// Source of the encryption certificate that Bh gives to A; null until BN is called with a
    /// value.
    /// </summary>
    protected Qnc fgv;

    protected QcD fgw;

    /// <summary>
    /// Custom prefix applied to the message element before saving.
    /// </summary>
    protected string c;

    /// <summary>
    /// Custom prefix applied to each assertion inside a Response before saving.
    /// </summary>
    protected string fgx;

    /// <summary>
    /// BodyOnly flag applied to a Response before saving.
    /// </summary>
    protected bool fgy;

    /// <summary>
    /// List of key data element names read by Q when a signer is prepared; empty leaves the
    /// signer's defaults.
    /// </summary>
    protected string k;

    protected void Q()
    {
        // Guard used by BZ and yR: the constructor leaves B and X null, so a save before Bh throws
        // error 30408711.
        if ((B == null) && (X == null))
            throw new zi((int)30408711, "New document is not created");
    }

    /// <summary>
    /// Fills the header shared by all requests; Bh calls it after the type-specific content is set.
    /// </summary>
    protected void R(SBXMLSAMLProtocol.TElSAMLRequestAbstractType request)
    {
        request.Consent = fga;
        request.Destination = G;
        request.Version = w;
        
        // An explicit ID in fgg is reused; otherwise GenerateID supplies a new one on each build.
        if (zE.l(fgg))
            request.ID = SBXMLSAMLCore.__Global.GenerateID();
        else
            request.ID = fgg;
        
        // A set ffy is converted by zE.i into the issue time; otherwise the current UTC time is
        // stamped.
        if (zE.l(ffy))
            request.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
        else
            request.IssueInstant = zE.i(ffy);
        request.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
        // Issuer content comes from Y and is written with encryption handler A.
        Y.n(request.Issuer, A);
        
        request.Signed = fgs;
        // P is attached only when signing is on; an unsigned request keeps whatever handler it
        // already had.
        if (fgs)
            request.Handler = P;
    }

    /// <summary>
    /// Response counterpart of R with the same ID, time, issuer and signing rules, plus
    /// InResponseTo taken from ffl.
    /// </summary>
    protected void S(SBXMLSAMLProtocol.TElSAMLStatusResponseType response)
    {
        response.Consent = fga;
        response.Destination = G;
        response.Version = w;
        response.InResponseTo = ffl;
        
        if (zE.l(fgg))
            response.ID = SBXMLSAMLCore.__Global.GenerateID();
        else
            response.ID = fgg;
        
        if (zE.l(ffy))
            response.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
        else
            response.IssueInstant = zE.i(ffy);
        response.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
        Y.n(response.Issuer, A);
        
        response.Signed = fgs;
        if (fgs)
            response.Handler = P;
    }

    /// <summary>
    /// Fills a Subject: a NameID element only when nameId.n() is false, then one
    /// SubjectConfirmation per entry in confirmations, in list order, each written by that entry's
    /// Y method with handler A.
    /// </summary>
    protected void p(QcD nameId, zm confirmations, SBXMLSAMLCore.TElSAMLSubjectElement subject)
    {
        if (!nameId.n())
        {
            subject.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
            nameId.n(subject.ID, A);
        }

        // The do-while with last++ walks indexes 0 to Count-1 and is skipped for an empty list;
        // for Count 3, last becomes 2, then 3, and the body runs for 0, 1 and 2. The same loop
        // shape recurs below.
        var last = confirmations.get_Count() - 1;
        int index = 0;
        
        if (index <= last)
        {
            last++;
            do
            {
                // AddSubjectConfirmation returns the new slot's index, which is used to fetch that
                // element before filling it.
                var confirmationIndex = subject.AddSubjectConfirmation();
                var confirmation = subject[confirmationIndex];
                ((Qcb)confirmations.E(index)).Y(confirmation, A);
                index++;
            }
            while (index != last);
        }
    }

    /// <summary>
    /// Fills a full or encrypted assertion from fgl, ffm, d, ffn, ffx, ffo and fgu; n calls it for
    /// assertion kinds 2 and 3.
    /// </summary>
    protected void C(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
    {
        var self = this;
        
        // Same ID rule as R, but the explicit ID comes from fgl.Dl().
        if (zE.l(fgl.Dl()))
            assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
        else
            assertion.ID = fgl.Dl();
        
        if (zE.l(fgl.DK()))
            assertion.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
        else
            assertion.IssueInstant = zE.i(fgl.DK());

        // A Conditions element is written when at least one condition exists or when NotBefore or
        // NotOnOrAfter is set.
        if (ffm.get_Count() > 0 || !zE.l(fgl.Ds()) || !zE.l(fgl.DE()))
        {
            assertion.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
            
            // H clears the new element, then copies the items of the owned list ffm, not the
            // exposed reference o.
            self.H(ffm, assertion.Conditions);
            
            if (!zE.l(fgl.Ds()))
                assertion.Conditions.NotBefore = zE.i(fgl.Ds());
            if (!zE.l(fgl.DE()))
                assertion.Conditions.NotOnOrAfter = zE.i(fgl.DE());
        }

        assertion.Version = fgl.Dq();
        
        // Signing here is per assertion, set by fgl.DC(), and separate from fgs, which governs the
        // enclosing message.
        assertion.Signed = fgl.DC();
        
        // An encrypted assertion keeps the handler A that n assigned before calling here, so P is
        // not put over it.
        if (assertion.Signed && !(assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement))
            assertion.Handler = P;

        // The assertion issuer is mandatory: when d.n() is true the build stops with error
        // 30408708 after ID, time and conditions are already set.
        if (!d.n())
        {
            assertion.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
            d.n(assertion.Issuer, A);
        }
        else
            throw new zi((int)30408708, "Assertion issuer is not set");

        // The subject is optional: it is added only when ffn.n() is false, and it uses ffn as
        // NameID and ffx as confirmations.
        if (!ffn.n())
        {
            assertion.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
            self.p(ffn, ffx, assertion.Subject);
        }

        var lastStatement = ffo.get_Count() - 1;
        int statementIndex = 0;
        
        if (statementIndex <= lastStatement)
        {
            lastStatement++;
            do
            {
                // Each statement source in ffo creates its own element through x(A), which is
                // added to the assertion before any attributes are filled.
                var statementSource = (Qcv)ffo.E(statementIndex);
                var statement = statementSource.x(A);
                assertion.AddStatement(statement);
                // Statements whose VX() is 1 are cleared and then receive every attribute in fgu
                // whose S() equals this statement's position. Example: with statements of kinds 0
                // and 1 and attributes whose S() are 1, 1 and 0, the second statement gets the
                // first two attributes; the third attribute is added nowhere, since statement 0 is
                // not of kind 1.
                if (statementSource.VX() == 1)
                {
                    ((SBXMLSAMLCore.TElSAMLAttributeStatementElement)statement).Clear();
                    var lastAttribute = fgu.get_Count() - 1;
                    int attributeIndex = 0;
                    if (attributeIndex <= lastAttribute)
                    {
                        lastAttribute++;
                        do
                        {
                            var attributeSource = (QcJ)fgu.E(attributeIndex);
                            if (attributeSource.S() == statementIndex)
                            {
                                var attribute = new SBXMLSAMLCore.TElSAMLAttributeElement();
                                attributeSource.n(attribute, A);
                                ((SBXMLSAMLCore.TElSAMLAttributeStatementElement)statement).AddAttribute(attribute);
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
    /// Replaces target's conditions with one element per item of conditions, each built by that
    /// item's M(); an empty list leaves target empty.
    /// </summary>
    protected void H(QTs conditions, SBXMLSAMLCore.TElSAMLConditionsElement target)
    {
        target.Clear();
        var last = conditions.get_Count() - 1;
        int index = 0;
        
        if (index <= last)
        {
            last++;
            do
            {
                var condition = (QcL)conditions.E(index);
                target.AddCondition(condition.M());
                index++;
            }
            while (index != last);
        }
    }

    /// <summary>
    /// Creates one assertion of the kind fgl.DX() selects: 0 an ID reference holding fgl.DW(), 1 a
    /// URI reference holding fgl.DV(), 2 a full assertion, 3 an encrypted one; any other value
    /// throws 30408708. nU and yy call it, so each added assertion reflects the settings at that
    /// moment.
    /// </summary>
    protected SBXMLSAMLCore.TElSAMLAssertionType n()
    {
        var self = this;
        SBXMLSAMLCore.TElSAMLAssertionType assertion;
        
        if (fgl.DX() == 0)
        {
            assertion = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
            ((SBXMLSAMLCore.TElSAMLAssertionIDRefElement)assertion).Value = fgl.DW();
        }
        else
        if (fgl.DX() == 1)
        {
            assertion = new SBXMLSAMLCore.TElSAMLAssertionURIRefElement();
            ((SBXMLSAMLCore.TElSAMLAssertionURIRefElement)assertion).Value = fgl.DV();
        }
        else
        if (fgl.DX() == 2)
        {
            assertion = new SBXMLSAMLCore.TElSAMLAssertionElement();
            self.C((SBXMLSAMLCore.TElSAMLAssertionElement)assertion);
        }
        else
        if (fgl.DX() == 3)
        {
            assertion = new SBXMLSAMLCore.TElSAMLEncryptedAssertionElement();
            // Handler A is set before C runs, and C's signing step skips encrypted assertions, so
            // A stays in place.
            assertion.Handler = A;
            self.C((SBXMLSAMLCore.TElSAMLAssertionElement)assertion);
        }
        else
            throw new zi((int)30408708, "Invalid assertion type");
        return assertion;
    }

    /// <summary>
    /// Creates or overwrites fileName with data and lets others read the file while it is open.
    /// Null or empty data produces an empty file, and the finally block closes the stream even when
    /// Write throws.
    /// </summary>
    protected void C(string fileName, byte[] data)
    {
        System.IO.Stream stream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        try
        {
            if (data != null && data.Length != 0)
                stream.Write(data, (int)0, data.Length);
        }
        finally
        {
            stream.Close();
        }
    }

    /// <summary>
    /// Wraps the saved DOM in the binding that fgk selects and returns the binding's text as UTF-8
    /// bytes. With fgk 5 the redirect binding saves an artifact instead of the document; otherwise
    /// fgj 11 selects SaveResponse and every other content type SaveRequest.
    /// </summary>
    protected byte[] x(SBXMLCore.TElXMLDOMDocument document)
    {
        byte[] artifactData = null;
        SBXMLSAMLBind.TElSAMLArtifact artifact = null;
        SBXMLSAMLBind.TElSAMLBinding binding = null;
        try
        {
            if (fgk == 3 || fgk == 5)
            {
                binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).URL = (string)
                T.Du();
                ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).RelayState = (string)
                T.DP();
                ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).ForceSign = (bool)
                T.Do();
                
                // Signature algorithm and encoding are replaced only when T gives non-empty
                // strings, so the binding's own defaults stand otherwise.
                if (!string.IsNullOrEmpty(T.DA()))
                    ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).SignatureAlg = (string)
                    T.DA();
                
                if (!string.IsNullOrEmpty(T.DG()))
                    ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).Encoding = (string)
                    T.DG();
                
                // Key material for redirect signing comes from fgp only when T.Dm() is true and
                // fgp is not null.
                if (T.Dm() && ((object)fgp != (object)null))
                {
                    ((SBXMLSAMLBind.TElSAMLRedirectBinding)binding).KeyMaterial = fgp.A.KeyMaterial;
                }

                if (fgk == 5)
                {
                    artifact = new SBXMLSAMLBind.TElSAMLArtifact();
                    artifact.Initialize((byte[])
                    fgo.i());
                    artifact.EndPointIndex = (ushort)
                    fgo.a();
                    artifact.SourceID = (byte[])
                    fgo.b();
                    // SaveToBuffer runs twice: first with an empty array so it reports the needed
                    // length in size, then, after zE.g returns a buffer for that size, again to
                    // write the bytes.
                    int size = 0;
                    artifactData = SBUtils.__Global.EmptyArray();
                    artifact.SaveToBuffer(ref artifactData, ref size);
                    artifactData = zE.g(artifactData, size);
                    artifact.SaveToBuffer(ref artifactData, ref size);
                }
            }
            else
            
            if (fgk == 4)
            {
                binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).URL = fgt.l();
                ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).Mode = Qar.Iy(fgt.Y());
                ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).RelayState = (string)
                fgt.W();
                ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).Body = (byte[])
                fgt.V();

                if (!string.IsNullOrEmpty(fgt.x()))
                    ((SBXMLSAMLBind.TElSAMLPOSTBinding)binding).FormTemplate = fgt.x();
            }
            else
            
            if (fgk == 1)
                binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
            else
                zE.R(30408706, "Invalid SAML binding type: ");
            // The artifact case is checked first, so with fgk 5 the content type plays no part in
            // the output.
            if (fgk == 5)
                return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactData));
            else
            if (fgj == 11)
                return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
            else
                return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
        }
        finally
        {
            // The artifact and binding go through zE.J on every exit, including when a save
            // throws.
            object obj;
            if (artifact != null)
            {
                obj = artifact;
                zE.J(ref obj);
                artifact = (SBXMLSAMLBind.TElSAMLArtifact)obj;
            }

            if (binding != null)
            {
                obj = binding;
                zE.J(ref obj);
                binding = (SBXMLSAMLBind.TElSAMLBinding)obj;
            }
        }
    }

    /// <summary>
    /// Handler for OnSignerPrepared, attached to P in Bh. When the signer's key data is X.509 and k
    /// is not empty, it rebuilds IncludeDataParams from zero, adding 1 for IssuerSerial, 2 for SKI,
    /// 4 for SubjectName, 8 for Certificate and 16 for CRL whenever zE.E on k with that name is at
    /// or above zE.S(). If only IssuerSerial and Certificate pass, the result is 1 | 8 = 9.
    /// </summary>
    protected void Q(object sender, ref SBXMLSig.TElXMLSigner signer)
    {
        if ((signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data) && !string.IsNullOrEmpty(k))
        {
            ((SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData).IncludeDataParams = 0;
            if (zE.E(k, "IssuerSerial") >= zE.S())
                ((SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData).IncludeDataParams |= 1;
            if (zE.E(k, "SKI") >= zE.S())
                ((SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData).IncludeDataParams |= 2;
            if (zE.E(k, "SubjectName") >= zE.S())
                ((SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData).IncludeDataParams |= 4;
            if (zE.E(k, "Certificate") >= zE.S())
                ((SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData).IncludeDataParams |= 8;
            if (zE.E(k, "CRL") >= zE.S())
                ((SBXMLSec.TElXMLKeyInfoX509Data)signer.KeyData).IncludeDataParams |= 16;
        }
    }

    public string O()
    {
        return ffl;
    }

    public void E(string value)
    {
        ffl = value;
    }

    public QTs f()
    {
        return o;
    }

    /// <summary>
    /// Setter pattern shared by M, O, J, Z, BA, BC, Bx, BP and BO: the caller's list is copied into
    /// the owned list with ku and is not kept, and the getter then returns the owned list. Null
    /// clears the owned list and makes the getter return null, and passing the object the getter
    /// already returns does nothing.
    /// </summary>
    public void M(QTs value)
    {
        if (value != o)
        {
            if (value != null)
            {
                ffm.ku(value);
                o = ffm;
            }
            else
            {
                ffm.Clear();
                o = null;
            }
        }
    }

    public QTO U()
    {
        return T;
    }

    public string K()
    {
        return G;
    }

    public void U(string value)
    {
        G = value;
    }

    /// <summary>
    /// Text form of ffn, the NameID source for assertion subjects.
    /// </summary>
    public string J()
    {
        return ffn.ToString();
    }

    /// <summary>
    /// Passes the text and ffn to O on the shared rs instance; BR, BB and BT do the same for fgw, Y
    /// and d.
    /// </summary>
    public void l(string value)
    {
        ((QTx.rm)Ly()).O(value, ffn);
    }

    public QTK a()
    {
        return V;
    }

    public void O(QTK value)
    {
        if (value != V)
        {
            if (value != null)
            {
                ffo.ku(value);
                V = ffo;
            }
            else
            {
                ffo.Clear();
                V = null;
            }
        }
    }

    public QTp H()
    {
        return ffq;
    }

    public void J(QTp value)
    {
        if (value != ffq)
        {
            if (value != null)
            {
                ffp.ku(value);
                ffq = ffp;
            }
            else
            {
                ffp.Clear();
                ffq = null;
            }
        }
    }

    public QTH p()
    {
        return ffs;
    }

    public void Z(QTH value)
    {
        if (value != ffs)
        {
            if (value != null)
            {
                ffr.ku(value);
                ffs = ffr;
            }
            else
            {
                ffr.Clear();
                ffs = null;
            }
        }
    }

    /// <summary>
    /// Text form of Y, the issuer of the message itself.
    /// </summary>
    public string E()
    {
        return Y.ToString();
    }

    /// <summary>
    /// Text form of fgw, the NameID source that Bh uses for query and authentication request
    /// subjects.
    /// </summary>
    public string b()
    {
        return fgw.ToString();
    }

    public void BR(string value)
    {
        ((QTx.rm)Ly()).O(value, fgw);
    }

    public void BB(string value)
    {
        ((QTx.rm)Ly()).O(value, Y);
    }

    public Qnc i()
    {
        return fft;
    }

    /// <summary>
    /// Pattern shared by By, Bw, BG and BN: the current object is passed through zE.J and its
    /// result is stored. A non-null value is then copied into a new instance with ko, so the field
    /// never holds the caller's object.
    /// </summary>
    public void By(Qnc value)
    {
        object obj = fft;
        zE.J(ref obj);
        fft = (Qnc)obj;
        
        if (value != null)
        {
            fft = new Qnc();
            fft.ko(value);
        }
    }

    public Qcp x()
    {
        return ffw;
    }

    public QTp Qy()
    {
        return L;
    }

    public void BA(QTp value)
    {
        if (value != L)
        {
            if (value != null)
            {
                ffx.ku(value);
                L = ffx;
            }
            else
            {
                ffx.Clear();
                L = null;
            }
        }
    }

    public string QQ()
    {
        return ffy;
    }

    public void Bv(string value)
    {
        ffy = value;
    }

    public QTQ Qn()
    {
        return ffz;
    }

    public string QO()
    {
        return fga;
    }

    public void BS(string value)
    {
        fga = value;
    }

    public string QG()
    {
        return w;
    }

    public void Bq(string value)
    {
        w = value;
    }

    public QTU Qw()
    {
        return fgc;
    }

    public void BC(QTU value)
    {
        if (value != fgc)
        {
            if (value != null)
            {
                fgb.ku(value);
                fgc = fgb;
            }
            else
            {
                fgb.Clear();
                fgc = null;
            }
        }
    }

    public QTs Qr()
    {
        return fge;
    }

    public void Bx(QTs value)
    {
        if (value != fge)
        {
            if (value != null)
            {
                fgd.ku(value);
                fge = fgd;
            }
            else
            {
                fgd.Clear();
                fge = null;
            }
        }
    }

    public QTn Qf()
    {
        return fgf;
    }

    public string QU()
    {
        return fgg;
    }

    public void BE(string value)
    {
        fgg = value;
    }

    public QcH QK()
    {
        return fgh;
    }

    public string Qc()
    {
        return fgi;
    }

    public void BI(string value)
    {
        fgi = value;
    }

    public string QT()
    {
        return d.ToString();
    }

    public void BT(string value)
    {
        ((QTx.rm)Ly()).O(value, d);
    }

    /// <summary>
    /// Content type last accepted by Bh; 0 until the first successful start.
    /// </summary>
    public int QJ()
    {
        return fgj;
    }

    public int Qv()
    {
        return fgk;
    }

    /// <summary>
    /// Stored as is; values other than 0, 1, 3, 4 and 5 are handed to zE.R in x when saving.
    /// </summary>
    public void BM(int value)
    {
        fgk = value;
    }

    public Qci Qa()
    {
        return fgl;
    }

    public Qcm QH()
    {
        return fgm;
    }

    public QTy Qp()
    {
        return fgn;
    }

    public Qca Qs()
    {
        return fgo;
    }

    public void Bw(Qca value)
    {
        object obj = fgo;
        zE.J(ref obj);
        fgo = (Qca)obj;

        if (value != null)
        {
            fgo = new Qca();
            fgo.ko(value);
        }
    }

    public Qnc Qm()
    {
        return fgp;
    }

    public void BG(Qnc value)
    {
        object obj = fgp;
        zE.J(ref obj);
        fgp = (Qnc)obj;
        
        if (value != null)
        {
            fgp = new Qnc();
            fgp.ko(value);
        }
    }

    public Qcs QE()
    {
        return fgq;
    }

    public Qcx Qb()
    {
        return fgr;
    }

    public bool QL()
    {
        return fgs;
    }

    /// <summary>
    /// Takes effect on the next Bh, when R or S read it.
    /// </summary>
    public void BU(bool value)
    {
        fgs = value;
    }

    public QTG Qi()
    {
        return fgt;
    }

    public QTU Qx()
    {
        return I;
    }

    public void BP(QTU value)
    {
        if (value != I)
        {
            if (value != null)
            {
                fgu.ku(value);
                I = fgu;
            }
            else
            {
                fgu.Clear();
                I = null;
            }
        }
    }

    /// <summary>
    /// Number of assertions in the current message; 0 before Bh or for message types without an
    /// assertion list.
    /// </summary>
    public int QD()
    {
        if (F != null)
            return F.Count;
        else
            return 0;
    }

    public Qnc Qz()
    {
        return fgv;
    }

    public void BN(Qnc value)
    {
        object obj = fgv;
        zE.J(ref obj);
        fgv = (Qnc)obj;
        
        if (value != null)
        {
            fgv = new Qnc();
            fgv.ko(value);
        }
    }

    public bool ny()
    {
        return ffk;
    }

    /// <summary>
    /// Chooses between the DOM's own save and the XML text output when fgk is 0.
    /// </summary>
    public void Bl(bool value)
    {
        ffk = value;
    }

    public QnT nQ()
    {
        return ffv;
    }

    public void BO(QnT value)
    {
        if (value != ffv)
        {
            if (value != null)
            {
                ffu.ku(value);
                ffv = ffu;
            }
            else
            {
                ffu.Clear();
                ffv = null;
            }
        }
    }

    /// <summary>
    /// This and the following signature getters and setters act on P, which exists only after Bh
    /// and is replaced by each Bh call. Before that the getters return an empty string and nO
    /// returns true, while the setters do nothing, so these settings must be applied after Bh and
    /// again after any later Bh.
    /// </summary>
    public string nn()
    {
        if (P is SBXMLSAMLCore.TElSAMLSignatureHandler)
            return SBXMLUtils.__Global.CanonicalizationMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)P).CanonicalizationMethod);
        else
            return "";
    }

    public void BF(string value)
    {
        // Empty strings are ignored rather than mapped to a method.
        if ((P is SBXMLSAMLCore.TElSAMLSignatureHandler) && !string.IsNullOrEmpty(value))
            ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(value);
    }

    public bool nO()
    {
        if (P is SBXMLSAMLCore.TElSAMLSignatureHandler)
            return ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).SignatureAfterIssuer;
        else
            return true;
    }

    public void BD(bool value)
    {
        if (P is SBXMLSAMLCore.TElSAMLSignatureHandler)
            ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).SignatureAfterIssuer = value;
    }

    public string nG()
    {
        if (P is SBXMLSAMLCore.TElSAMLSignatureHandler)
            return SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)P).SignatureMethod);
        else
            return "";
    }

    public void BJ(string value)
    {
        if ((P is SBXMLSAMLCore.TElSAMLSignatureHandler) && !string.IsNullOrEmpty(value))
            ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(value);
    }

    public string nw()
    {
        if (P is SBXMLSAMLCore.TElSAMLSignatureHandler)
            return SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)P).DigestMethod);
        else
            return "";
    }

    public void Bk(string value)
    {
        if ((P is SBXMLSAMLCore.TElSAMLSignatureHandler) && !string.IsNullOrEmpty(value))
            ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(value);
    }

    /// <summary>
    /// Reads a named setting; names not listed here go to base.km. Values pass through Ly().LB,
    /// except DateTimeFormat, which returns a pattern string for the current global SAML format and
    /// the seconds pattern for any format not listed.
    /// </summary>
    protected override string km(string name)
    {
        var self = this;
        string result;
        if (zE.K(name, "SigCanonicalizationMethod"))
            result = Ly().LB(self.nn());
        else
        
            if (zE.K(name, "SigAfterIssuer"))
            result = Ly().LB(self.nO());
        else
        
            if (zE.K(name, "SigMethod"))
            result = Ly().LB(self.nG());
        else
        
            if (zE.K(name, "SigDigestMethod"))
            result = Ly().LB(self.nw());
        else
        
            if (zE.K(name, "TimeZoneOffset"))
            result = Ly().LB((long)SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
        else
        
            if (zE.K(name, "DateTimeFormat"))
        {
            // Maps the global enum back to the same lowercase patterns that z accepts, so a value
            // read here can be written back unchanged.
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
        
            if (zE.K(name, "SAMLPrefix"))
            result = Ly().LB(fgx);
        else
        
            if (zE.K(name, "SAMLProtocolPrefix"))
            result = Ly().LB(c);
        else
        
            if (zE.K(name, "BodyOnly"))
            result = Ly().LB(fgy);
        else
        
            if (zE.K(name, "KeyDataElements"))
            result = Ly().LB(k);
        else
            result = base.km(name);
        return result;
    }

    /// <summary>
    /// Writes a named setting as the counterpart of km; unknown names go to base.z. Signature
    /// settings pass through BF, BD, BJ and Bk and so take effect only while P exists.
    /// </summary>
    protected override void z(string name, string value)
    {
        var self = this;
        if (zE.K(name, "SigCanonicalizationMethod"))
            self.BF(Ly().R(value));
        else
        
            if (zE.K(name, "SigAfterIssuer"))
        {
            self.BD(Ly().S(value));
        }

        else

        
        if (zE.K(name, "SigMethod"))
            self.BJ(Ly().R(value));
        else
        
            if (zE.K(name, "SigDigestMethod"))
            self.Bk(Ly().R(value));
        else
        
            if (zE.K(name, "TimeZoneOffset"))
        {
            // TimeZoneOffset and DateTimeFormat write static SBXMLSAMLCore globals, so they change
            // every instance in the process, not just this one.
            SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = (int)Ly().M(value);
        }

        else

        
            if (zE.K(name, "DateTimeFormat"))
        {
            // Matching uses the lowercased text, so YYYY-MM-DD selects xdfFullDate; any text not
            // listed, including the seconds pattern itself, falls to xdfDateTimeWithSeconds.
            var format = SBStrUtils.__Global.StringToLower(value);
            if (zE.K(format, "yyyy"))
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
            else
            
                if (zE.K(format, "yyyy-mm"))
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
            else
            
                if (zE.K(format, "yyyy-mm-dd"))
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
            else
            
                if (zE.K(format, "yyyy-mm-ddthh:mmtzd"))
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
            else
            
                if (zE.K(format, "yyyy-mm-ddthh:mm:ss.stzd"))
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
            else
            
                if (zE.K(format, "yyyy-mm-ddthh:mm:ss.ssstzd"))
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
            else
            
                SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
        }
        else
        
            if (zE.K(name, "SAMLPrefix"))
            fgx = Ly().R(value);
        else
        
            if (zE.K(name, "SAMLProtocolPrefix"))
            c = Ly().R(value);
        else
        
            if (zE.K(name, "BodyOnly"))
        {
            // Stored for BZ and yR, which apply it only to a Response element.
            fgy = Ly().S(value);
        }

        else

        
            if (zE.K(name, "KeyDataElements"))
            k = Ly().R(value);
        else
            base.z(name, value);
    }

    /// <summary>
    /// Each list setting starts with its owned list and exposed reference on the same object, so
    /// getters return live lists. Certificate holders fft, fgp and fgv, the handlers and the
    /// message start null until they are set or Bh builds them.
    /// </summary>
    public QTw(object owner, object context) : base(owner, context)
    {
        if (owner is QTz)
            y = (QTz)owner;
        ffl = "";
        ffm = new QTs();
        o = ffm;
        T = new QTO();
        G = "";
        ffn = new QcD();
        ffo = new QTK();
        V = ffo;
        ffp = new QTp();
        ffq = ffp;
        ffr = new QTH();
        ffs = ffr;
        Y = new QcD();
        fft = null;
        ffw = new Qcp();
        ffx = new QTp();
        L = ffx;
        ffy = "";
        fgw = new QcD();
        ffz = new QTQ();
        fga = "";
        // Default SAML version written by R and S unless Bq changes it.
        w = "2.0";
        fgb = new QTU();
        fgc = fgb;
        fgd = new QTs();
        fge = fgd;
        fgf = new QTn();
        fgg = "";
        fgh = new QcH();
        fgi = "";
        d = new QcD();
        // Zero marks that no message has been started.
        fgj = 0;
        fgl = new Qci();
        fgm = new Qcm();
        fgn = new QTy();
        fgo = new Qca();
        fgp = null;
        fgq = new Qcs();
        fgr = new Qcx();
        fgs = false;
        fgt = new QTG();
        fgu = new QTU();
        I = fgu;
        fgv = null;
        ffk = false;
        fgz = "";
        ffj = null;
        ffu = new QnT();
        ffv = ffu;
        A = null;
        P = null;
        B = null;
        X = null;
        fgx = "";
        c = "";
        fgy = false;
        k = "";
    }

    /// <summary>
    /// Passes every owned object through zE.J, including the handlers, the built message and the
    /// certificate store, before base.Lu runs.
    /// </summary>
    public override void Lu()
    {
        object obj = ffm;
        zE.J(ref obj);
        ffm = (QTs)obj;
        obj = T;
        zE.J(ref obj);
        T = (QTO)obj;
        obj = ffn;
        zE.J(ref obj);
        ffn = (QcD)obj;
        obj = ffo;
        zE.J(ref obj);
        ffo = (QTK)obj;
        obj = ffp;
        zE.J(ref obj);
        ffp = (QTp)obj;
        obj = ffr;
        zE.J(ref obj);
        ffr = (QTH)obj;
        obj = Y;
        zE.J(ref obj);
        Y = (QcD)obj;
        obj = fft;
        zE.J(ref obj);
        fft = (Qnc)obj;
        obj = ffw;
        zE.J(ref obj);
        ffw = (Qcp)obj;
        obj = ffx;
        zE.J(ref obj);
        ffx = (QTp)obj;
        obj = fgw;
        zE.J(ref obj);
        fgw = (QcD)obj;
        obj = ffz;
        zE.J(ref obj);
        ffz = (QTQ)obj;
        obj = fgb;
        zE.J(ref obj);
        fgb = (QTU)obj;
        obj = fgd;
        zE.J(ref obj);
        fgd = (QTs)obj;
        obj = fgf;
        zE.J(ref obj);
        fgf = (QTn)obj;
        obj = fgh;
        zE.J(ref obj);
        fgh = (QcH)obj;
        obj = d;
        zE.J(ref obj);
        d = (QcD)obj;
        obj = fgl;
        zE.J(ref obj);
        fgl = (Qci)obj;
        obj = fgm;
        zE.J(ref obj);
        fgm = (Qcm)obj;
        obj = fgn;
        zE.J(ref obj);
        fgn = (QTy)obj;
        obj = fgo;
        zE.J(ref obj);
        fgo = (Qca)obj;
        obj = fgp;
        zE.J(ref obj);
        fgp = (Qnc)obj;
        obj = fgq;
        zE.J(ref obj);
        fgq = (Qcs)obj;
        obj = fgr;
        zE.J(ref obj);
        fgr = (Qcx)obj;
        obj = fgt;
        zE.J(ref obj);
        fgt = (QTG)obj;
        obj = fgu;
        zE.J(ref obj);
        fgu = (QTU)obj;
        obj = fgv;
        zE.J(ref obj);
        fgv = (Qnc)obj;
        obj = ffu;
        zE.J(ref obj);
        ffu = (QnT)obj;
        obj = ffj;
        zE.J(ref obj);
        ffj = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = A;
        zE.J(ref obj);
        A = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
        obj = P;
        zE.J(ref obj);
        P = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
        obj = B;
        zE.J(ref obj);
        B = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
        obj = X;
        zE.J(ref obj);
        X = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
        base.Lu();
    }

    /// <summary>
    /// Starts a new message. It rejects type 0, records the type, drops the old assertion list, and
    /// passes the previous handlers, message and certificate store through zE.J before building new
    /// ones. Types 1 to 10 build a request in B and 11 a response in X chosen by fgq.n(); any other
    /// value throws 30408708 after fgj is already set.
    /// </summary>
    public void Bh(int contentType)
    {
        var self = this;
        if (contentType == 0)
            throw new zi((int)30408708, "Invalid output content type");
        fgj = contentType;
        // F is reset so the assertion methods fail until the new message supplies a list.
        F = null;
        
        object obj = A;
        zE.J(ref obj);
        A = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
        
        obj = P;
        zE.J(ref obj);
        P = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
        
        obj = B;
        zE.J(ref obj);
        B = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
        obj = X;
        zE.J(ref obj);
        X = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
        obj = ffj;
        zE.J(ref obj);
        ffj = (SBCustomCertStorage.TElMemoryCertStorage)obj;

        // A fresh encryption handler is created on each call and gets fgv's certificate when fgv
        // is set.
        A = new SBXMLSAMLCore.TElSAMLEncryptionHandler();

        if (fgv != null)
            ((SBXMLSAMLCore.TElSAMLEncryptionHandler)A).Certificate = fgv.A;
        // The new signature handler routes signer preparation to Q, so KeyDataElements applies;
        // settings made on an earlier P are not carried over.
        P = new SBXMLSAMLCore.TElSAMLSignatureHandler();
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(this.Q);
        ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).ValidateReferences = true;
        
        if (fft != null)
            ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).Certificate = fft.A;

        // A certificate store is attached only when the exposed reference ffv is not null and the
        // owned list ffu holds entries.
        if (ffv != null && ffu.get_Count() > 0)
        {
            ffj = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            QOf.R(ffu, (SBCustomCertStorage.TElCustomCertStorage)ffj, true);
            ((SBXMLSAMLCore.TElSAMLSignatureHandler)P).CertStorage = ffj;
        }

        if (fgj == 1)
        {
            B = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
            ffz.x((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)B);
        }
        else
        
            if (fgj == 2)
        {
            B = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();
            // Query types get a Subject only when fgw yields a NameID or ffp holds confirmations;
            // ffn and ffx are left to assertions.
            if (!fgw.n() || (ffp.get_Count() > 0))
            {
                ((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)B).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                self.p(fgw, ffp, ((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)B).Subject);
            }
        }
        else

        
            if (fgj == 3)
        {
            B = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
            if (!fgw.n() || (ffp.get_Count() > 0))
            {
                ((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)B).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                self.p(fgw, ffp, ((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)B).Subject);
            }

            // AuthnQuery extras are written by fgh into the request.
            fgh.n((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)B);
        }
        else
        
            if (fgj == 4)
        {
            B = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();
            if (!fgw.n() || (ffp.get_Count() > 0))
            {
                ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)B).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                self.p(fgw, ffp, ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)B).Subject);
            }

            // Each entry of fgb becomes a requested attribute, written into the slot AddAttribute
            // returns.
            var last = fgb.get_Count() - 1;
            int index = 0;
            
            if (index <= last)
            {
                last++;
                do
                {
                    var attributeIndex = ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)B).AddAttribute();
                    ((QcJ)fgb.E(index)).n(((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)B)[attributeIndex], A);
                    index++;
                }
                while (index != last);
            }
        }
        else
        
            if (fgj == 5)
        {
            B = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
            if (!fgw.n() || (ffp.get_Count() > 0))
            {
                ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                self.p(fgw, ffp, ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Subject);
            }

            fgn.V((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B);
        }
        else
        
            if (fgj == 6)
        {
            B = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
            if (!fgw.n() || (ffp.get_Count() > 0))
            {
                ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                self.p(fgw, ffp, ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Subject);
            }

            var last = ffr.get_Count() - 1;
            int index = 0;
            
            if (index <= last)
            {
                last++;
                do
                {
                    // Scoping with an IDP list is created on the first entry, so no Scoping
                    // appears when ffr is empty.
                    if (((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Scoping == null)
                    {
                        ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                        ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                    }

                    int entryIndex = ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Scoping.IDPList.AddIDPEntry();
                    ((QcE)ffr.E(index)).b(((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Scoping.IDPList[entryIndex]);
                    index++;
                }
                while (index != last);
            }

            // fgr.Y receives fgd and the request first; the loop then appends each condition of
            // fgd to the request's Conditions.
            fgr.Y(fgd, (SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B);
            last = fgd.get_Count() - 1;
            index = 0;
            
            if (index <= last)
            {
                last++;
                do
                {
                    ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)B).Conditions.AddCondition((((QcL)fgd.E(index))).M());
                    index++;
                }
                while (index != last);
            }
        }
        else
        
            if (fgj == 7)
        {
            B = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
            ffw.i((SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)B, A);
        }
        else

        
            if (fgj == 8)
        {
            B = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
            fgf.C((SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)B, A);
        }
        else

        
            if (fgj == 9)
        {
            B = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
            fgm.LB((SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)B, A);
        }
        else

        
            if (fgj == 10)
        {
            B = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
            ((SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)B).Artifact = fgi;
        }
        else

        
            if (fgj == 11)
        {
            // fgq.n() picks the response kind: 0 Response, 1 ArtifactResponse, 2
            // ManageNameIDResponse.
            if (fgq.n()== 0)
                X = new SBXMLSAMLProtocol.TElSAMLResponseElement();
            else
            
                if (fgq.n()== 1)
                X = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
            else
            
                if (fgq.n()== 2)
                X = new SBXMLSAMLProtocol.TElSAMLManageNameIDResponseElement();
            fgq.LB(X, A);
        }
        else
            throw new zi((int)30408708, "Invalid output content type");

        
        // The common header and the assertion list are set after the type-specific content.
        if (B != null)
        {
            self.R(B);
            // For an authorization decision query, F points at the Evidence assertions only when
            // Evidence is already present; otherwise nU creates it later.
            if ((B is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) && ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Evidence != null)
                F = ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Evidence.GetAssertions();
        }
        else
        
            if (X != null)
        {
            self.S(X);
            // Only a Response element supplies an assertion list; the other response kinds leave F
            // null.
            if (X is SBXMLSAMLProtocol.TElSAMLResponseElement)
                F = ((SBXMLSAMLProtocol.TElSAMLResponseElement)X).GetAssertions();
        }
        else
            throw new zi((int)30408706, "Invalid output content type");
    }

    /// <summary>
    /// Writes the message built by Bh to stream. B or X gets prefix c; for a Response, BodyOnly
    /// follows fgy and each contained assertion gets prefix fgx. With fgk 0, ffk picks the DOM's
    /// SaveToStream or the root's OuterXML as UTF-8, and other fgk values go through a binding in
    /// x.
    /// </summary>
    public void BZ(System.IO.Stream stream)
    {
        var self = this;
        byte[] data = null;
        self.Q();
        var document = new SBXMLCore.TElXMLDOMDocument();
        try
        {
            SBXMLCore.TElXMLDOMElement root;
            if (B != null)
            {
                B.CustomPrefix = (string)
                c;
                root = B.SaveToXML(document);
            }
            else
            
                if (X != null)
            {
                X.CustomPrefix = (string)
                c;
                if (X is SBXMLSAMLProtocol.TElSAMLResponseElement)
                {
                    ((SBXMLSAMLProtocol.TElSAMLResponseElement)X).BodyOnly = (bool)
                    fgy;
                    // Assertion prefixes are set just before SaveToXML so each contained assertion
                    // is written with fgx.
                    var last = ((SBXMLSAMLProtocol.TElSAMLResponseElement)X).AssertionCount - 1;
                    int index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            ((SBXMLSAMLProtocol.TElSAMLResponseElement)X)[index].CustomPrefix = (string)
                            fgx;
                            index++;
                        }
                        while (index != last);
                    }
                }

                root = X.SaveToXML(document);
            }
            else
                root = null;
            document.AppendChild(root);
            if (fgk == 0)
            {
                if (!ffk)
                {
                    var xml = document.DocumentElement.OuterXML;
                    data = SBStrUtils.__Global.StrToUTF8(xml);
                }
                if (ffk)
                    document.SaveToStream(stream);
                else
                    SBStreams.__Global.StreamWrite(stream, data);
            }
            else
            {
                data = self.x(document);
                SBStreams.__Global.StreamWrite(stream, data);
            }
        }
        finally
        {
            // The document and ffj go through zE.J whether or not the write succeeded.
            object obj = document;
            zE.J(ref obj);
            document = (SBXMLCore.TElXMLDOMDocument)obj;
            obj = ffj;
            zE.J(ref obj);
            ffj = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        }
    }

    /// <summary>
    /// File variant of BZ with the same preparation. With fgk 0 and ffk false it writes canonical
    /// XML from GetOuterXMLCanonical with argument 1 rather than the plain OuterXML that BZ writes;
    /// with ffk true the DOM saves itself to the file.
    /// </summary>
    public void yR(string fileName)
    {
        var self = this;
        self.Q();
        var document = new SBXMLCore.TElXMLDOMDocument();
        try
        {
            SBXMLCore.TElXMLDOMElement root;
            if (B != null)
            {
                B.CustomPrefix = (string)
                c;
                root = B.SaveToXML(document);
            }
            else
            
                if (X != null)
            {
                X.CustomPrefix = (string)
                c;
                if (X is SBXMLSAMLProtocol.TElSAMLResponseElement)
                {
                    ((SBXMLSAMLProtocol.TElSAMLResponseElement)X).BodyOnly = (bool)
                    fgy;
                    var last = ((SBXMLSAMLProtocol.TElSAMLResponseElement)X).AssertionCount - 1;
                    int index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            ((SBXMLSAMLProtocol.TElSAMLResponseElement)X)[index].CustomPrefix = (string)
                            fgx;
                            index++;
                        }
                        while (index != last);
                    }
                }

                root = X.SaveToXML(document);
            }
            else
                root = null;
            document.AppendChild(root);
            if (fgk == 0)
            {
                if (!ffk)
                {
                    var xml = document.DocumentElement.GetOuterXMLCanonical((short)1);
                    var data = SBStrUtils.__Global.StrToUTF8(xml);
                    self.C(fileName, data);
                }
                else
                    document.SaveToFile(fileName);
            }
            else
            {
                var data = self.x(document);
                self.C(fileName, data);
            }
        }
        finally
        {
            object obj = document;
            zE.J(ref obj);
            document = (SBXMLCore.TElXMLDOMDocument)obj;
            obj = ffj;
            zE.J(ref obj);
            ffj = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        }
    }

    /// <summary>
    /// Runs BZ into a memory stream, rewinds to position 0 so the read starts at the beginning, and
    /// returns all bytes; the stream goes through zE.J afterwards.
    /// </summary>
    public byte[] nr()
    {
        var self = this;
        var stream = new System.IO.MemoryStream();
        try
        {
            self.BZ(stream);
            SBStreams.__Global.StreamSetPosition(stream, 0);
            return SBStreams.__Global.StreamReadAll(stream);
        }
        finally
        {
            object obj = stream;
            zE.J(ref obj);
            stream = (System.IO.MemoryStream)obj;
        }
    }

    /// <summary>
    /// UTF-8 decoding of the bytes nr produces.
    /// </summary>
    public string nf()
    {
        var self = this;
        return SBStrUtils.__Global.UTF8ToStr(self.nr());
    }

    /// <summary>
    /// Adds an assertion built by n to the current list and returns its index from ArrayList.Add.
    /// An authorization decision query without Evidence gets one here, which gives it a list; with
    /// no list at all the call throws 30408711.
    /// </summary>
    public int nU()
    {
        var self = this;
        if ((B != null) && ((B is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) && ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Evidence == null))
        {
            ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
            F = ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)B).Evidence.GetAssertions();
        }

        if (F == null)
            throw new zi((int)30408711, "Document not created or assertions are not supported for selected output type");
        return F.Add(self.n());
    }

    /// <summary>
    /// Resets assertion inputs between nU calls: it calls fgl.n(), d.l() and ffn.l() and clears the
    /// owned confirmation, condition, statement and attribute lists. F and assertions already added
    /// stay.
    /// </summary>
    public void nK()
    {
        fgl.n();
        d.l();
        ffn.l();
        ffx.Clear();
        ffm.Clear();
        ffo.Clear();
        fgu.Clear();
    }

    /// <summary>
    /// Does nothing before Bh or for types with no list. An index outside 0 to Count-1 is passed to
    /// zE.J with a message; otherwise the assertion goes through zE.J and its slot is removed, so
    /// later indexes shift down by one.
    /// </summary>
    public void yB(int index)
    {
        if (F == null)
            return;
        if ((index < 0) || (index >= F.Count))
            zE.J(index, "Assertion index is out of bounds");
        var assertion = F[index] as SBXMLSAMLCore.TElSAMLAssertionType;
        object obj = assertion;
        zE.J(ref obj);
        assertion = (SBXMLSAMLCore.TElSAMLAssertionType)obj;
        F.RemoveAt(index);
    }

    /// <summary>
    /// Passes every assertion in F through zE.J, then empties the list; a null or empty list
    /// returns at once.
    /// </summary>
    public void nc()
    {
        if ((F == null) || (F.Count == 0))
            return;
        var last = F.Count - 1;
        int index = 0;

        if (index <= last)
        {
            last++;
            do
            {
                var assertion = F[index] as SBXMLSAMLCore.TElSAMLAssertionType;
                object obj = assertion;
                zE.J(ref obj);
                assertion = (SBXMLSAMLCore.TElSAMLAssertionType)obj;
                index++;
            }
            while (index != last);
        }

        F.Clear();
    }

    /// <summary>
    /// Nests a new assertion from n in the Advice of the full assertion at index, creating Advice
    /// on first use, and returns its position there. Reference-type entries are left unchanged and
    /// -1 is returned.
    /// </summary>
    public int yy(int index)
    {
        var self = this;
        int result = -1;
        if (F == null)
            throw new zi((int)30408711, "Document not created or assertions are not supported for selected output type");
        if ((index < 0) || (index >= F.Count))
            zE.J(index, "Assertion index is out of bounds");
        var assertion = F[index] as SBXMLSAMLCore.TElSAMLAssertionType;
        if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
        {
            if (((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice == null)
                ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice = new SBXMLSAMLCore.TElSAMLAdviceElement();
            result = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice.AddAssertion(self.n());
        }

        return result;
    }

    /// <summary>
    /// Drops the whole Advice of a full assertion, passing it through zE.J and clearing the
    /// property; other kinds are left alone.
    /// </summary>
    public void yA(int index)
    {
        if (F == null)
            throw new zi((int)30408711, "Document not created or assertions are not supported for selected output type");
        if ((index < 0) || (index >= F.Count))
            zE.J(index, "Assertion index is out of bounds");
        var assertion = F[index] as SBXMLSAMLCore.TElSAMLAssertionType;
        if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
        {
            var advice = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice;
            object obj = advice;
            zE.J(ref obj);
            advice = (SBXMLSAMLCore.TElSAMLAdviceElement)obj;
            ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice = null;
        }
    }

    /// <summary>
    /// Removes one advice assertion; once the last one is gone, the empty Advice goes through zE.J
    /// and is cleared, so the next yy creates a new one.
    /// </summary>
    public void U(int index, int adviceIndex)
    {
        if (F == null)
            throw new zi((int)30408711, "Document not created or assertions are not supported for selected output type");
        if ((index < 0) || (index >= F.Count))
            zE.J(index, "Assertion index is out of bounds");
        var assertion = F[index] as SBXMLSAMLCore.TElSAMLAssertionType;
        if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
        {
            if ((adviceIndex < 0) || (adviceIndex >= ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice.AssertionCount))
                zE.J(adviceIndex, "Advice assertion index is out of bounds");
            var advice = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice;
            advice.RemoveAssertion(adviceIndex);
            if (advice.AssertionCount == 0)
            {
                object obj = advice;
                zE.J(ref obj);
                advice = (SBXMLSAMLCore.TElSAMLAdviceElement)obj;
                ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice = null;
            }
        }
    }

    /// <summary>
    /// Returns the one static rs instance shared by all QTw objects.
    /// </summary>
    public override zp.GL Ly()
    {
        return QTw.rs.y;
    }

    /// <summary>
    /// Factory for QTw: Lr reports the type and kF constructs an instance with the given owner and
    /// context.
    /// </summary>
    public class rs : QTx.rm
    {
        public rs()
        {
        }

        public override System.Type Lr()
        {
            return typeof(QTw);
        }

        static rs()
        {
            // Creates the shared instance before rs is first used.
            QTw.rs.y = new QTw.rs();
        }

        internal static readonly QTw.rs y;

        public override object kF(object owner, object context)
        {
            return new QTw(owner, context);
        }
    }
}
}
