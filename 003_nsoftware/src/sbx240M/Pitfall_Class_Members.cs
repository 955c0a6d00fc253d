/*
 * Wraps certificates, CRLs and OCSP responses from the SB libraries in typed list and item
 * classes, and adds a storage class, Twu, that holds those lists together with chain validation
 * settings. TwB, Twq and TwD are lists over Je, and each of their lookups scans indexes 0 to
 * Count-1 and returns the first match or -1. Twf and Twh each hold one CRL or OCSP response object
 * in field v, loaded in a constructor from a file, a stream or a byte range, and expose its fields
 * as strings or bytes. For each list kind, Twu keeps an owned list plus a current reference that
 * points either at that owned list or at null, and its setters apply incoming lists to the owned
 * list through ib. Twu's constructor ends by calling G, which clears all state and sets the
 * defaults that V and the string-keyed config methods xs, xr and ie later read and write.
 */
namespace sbx240M;

using sbx240A;
using static sbx.__ConstsImpl;
using static SBBufferUtils.__Global;
using static SBPKCS7Utils.__Global;
using static SBCRL.__Global;
using static SBRDN.__Global;

/// <summary>
/// List of TwL items; xQ yields a TwL and M casts to it, so every lookup below works on the value
/// each TwL returns from dE().
/// </summary>
[Jc("CertificateList", "Certificate")]
public class TwB : Je, System.Collections.IList
{
    public override Je xb() => new TwB();
    public override Ja xQ() => new TwL();
    /// <summary>
    /// This is a hard cast, so an item that is not a TwL throws InvalidCastException, whereas Twq.B
    /// and TwD.n use 'as' and give null instead.
    /// </summary>
    public TwL M(int index) { var list = this; return (TwL)list.J(index); }
    /// <summary>
    /// Returns the index of the first item whose certificate is an issuer of cert, or -1 when cert
    /// is null or no item qualifies; issuerFlag is passed unchanged to IsIssuerCertificate.
    /// Example: list [A, B] with cert issued by B gives index 0 failing IsIssuerCertificate and
    /// index 1 passing, so the result is 1.
    /// </summary>
    public int k(SBX509.TElX509Certificate cert, bool issuerFlag, bool validate) {
        var list = this;
        int result = -1;
        if (cert == null)
            return result;
        // If the cert is root and we are asked to find an issuer
        // for a cert, return -1.
        if (cert.SelfSigned && (validate ? cert.Validate() : true))
            return result;
        // On an empty list, last is -1, so the do-while body never runs and the result stays -1;
        // every scan in this file uses this pattern.
        int last = list.get_Count()-1;
        int index = 0;
        if (index <= last) do {
            TwL item = list.M(index);
            // The null checks come before IsIssuerCertificate so that a null item or a null dE()
            // is skipped rather than passed on.
            if (item != null && item.dE() != null && SBCustomCertStorage.__Global.IsIssuerCertificate(cert, item.dE(), issuerFlag))
                if (!cert.SameCertificate(item.dE()) && (validate ? cert.ValidateWithCA(item.dE()) : true)) {
                    result = index;
                    break;
                }
            index++;
        } while (index <= last);
        return result;
    } // k
    /// <summary>
    /// Returns the index of the first item whose certificate is SameCertificate as cert, or -1 for
    /// a null cert or no match.
    /// </summary>
    public int O(SBX509.TElX509Certificate cert) {
        var list = this;
        int result = -1;
        if (cert == null)
            return result;
        int last = list.get_Count()-1;
        int index = 0;
        if (index <= last) do {
            if (cert.SameCertificate(list.M(index).dE())) {
                result = index;
                break;
            };
            index++;
        } while (index <= last);
        return result;
    } // O
    public TwB() { }
    public override void xg() => base.xg();
    /// <summary>
    /// Only a TwB source is accepted; any other type goes to Jx.C() before the base copy.
    /// </summary>
    public override void ib(Je source) {
        if (!(source is TwB))
            Jx.C();
        base.ib(source);
    }

    /// <summary>
    /// Returns the index of the certificate a PKCS#7 issuer refers to, or -1. For
    /// itIssuerAndSerialNumber, it compares issuer.Issuer with the certificate's IssuerRDN and
    /// compares the serial numbers; for every other issuer type, it compares subject key
    /// identifiers.
    /// </summary>
    public int d(SBPKCS7Utils.TElPKCS7Issuer issuer) {
        var list = this;
        int result = -1;
        int last = list.get_Count()-1;
        int index = 0;
        if (index <= last) do {
            SBX509.TElX509Certificate cert = list.M(index).dE();
            if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber) {
                if (CompareRDN(issuer.Issuer, cert.IssuerRDN)                 && CompareContent(cert.SerialNumber, issuer.SerialNumber)) {
                    result = index;
                    break;
                }
            }
            else if (((2 & cert.Extensions.Included) == 2)                 && CompareContent(issuer.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier)) {
                result = index;
                break;
            }
            index++;
        } while (index <= last);
        return result;
    } // d
    /// <summary>
    /// Index accessor that returns the same item as M.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public TwL T(int index) { var list = this; return list.M(index); }
}

[Jr("CRL",263,"")]
public class Twf : Ja
{
    protected string ewd;
    protected SBCRLEx.TElCertificateRevocationListEx v;
    protected string ewe;
    /// <summary>
    /// Only a Twf source is accepted. The CRL is copied through Assign and ewd is copied, but ewe
    /// is not, so the target keeps its own algorithm string.
    /// </summary>
    public override void ig(Ja source) {
        if (!(source is Twf))
            Jx.C();
        this.v.Assign((source as Twf).v);
        ewd = (source as Twf).ewd;
    }
    public override Ja xm() => new Twf();
    public string I() => ewd;
    public byte[] M() => this.v.SaveToBuffer();
    public string w() => this.v.Issuer.SaveToDNString();
    public string G() => TTy.B(this.v.Issuer);
    public string E() => Jx.xF(this.v.ThisUpdate);
    public string S() => Jx.xF(this.v.NextUpdate);
    public int R() => this.v.Count;
    public byte[] l() => this.v.TBS;
    /// <summary>
    /// A null ewe counts as length 0, like "". Example: after the file constructor, ewe is null, so
    /// the name comes from TTy.Bw(v.SignatureAlgorithm); after q("X"), P returns "X".
    /// </summary>
    public string P() { string algorithm = ewe; int length; if (algorithm != null) length = algorithm.Length; else {
        length = 0;
    }
    if (length > 0)        return ewe;
    else
        return TTy.Bw(this.v.SignatureAlgorithm);
    }
    /// <summary>
    /// The authority key identifier is returned only while bit value 1 is set in
    /// Extensions.Included; otherwise the result is Jx.H().
    /// </summary>
    public byte[] a() {
        if (((1 & this.v.Extensions.Included) == 1))
            return this.v.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
        else
            return Jx.H();
    }

    /// <summary>
    /// A non-empty key identifier sets bit 1 and stores the bytes. A null or empty one clears bit 1
    /// through the mask 65534 but leaves the old bytes in place, and a() then stops reporting them.
    /// Example: Included = 3 becomes 3 &amp; 65534 = 2.
    /// </summary>
    public void G(byte[] keyIdentifier) {
        byte[] data = keyIdentifier; int length; if (keyIdentifier != null) length = data.Length; else {
        length = 0;
    }
    if (length > 0) {
        this.v.Extensions.Included = (this.v.Extensions.Included|1);
        this.v.Extensions.AuthorityKeyIdentifier.KeyIdentifier = keyIdentifier;
    } else
        this.v.Extensions.Included = (this.v.Extensions.Included&65534);

    }
    /// <summary>
    /// Gives 0 when v is null; otherwise the value comes from TTy.Ch(v.Source).
    /// </summary>
    public int B() { if (this.v != null) return TTy.Ch(this.v.Source); else
        return 0; }
    public void k(string value) => this.v.ThisUpdate = Jx.xm(value);

    public void J(string value) => this.v.NextUpdate = Jx.xm(value);

    public void q(string value) => ewe = value;

    public string O() => ewe;

    /// <summary>
    /// Only this constructor sets ewe to ""; the loading constructors leave it null, which P treats
    /// the same way. ewd stays null here.
    /// </summary>
    public Twf() {
        this.v = new SBCRLEx.TElCertificateRevocationListEx(null);
        ewe = "";
    }
    [JM("",true)]
    public Twf(string fileName) {
        this.v = new SBCRLEx.TElCertificateRevocationListEx(null);
        TTr.q(this.v, fileName);
        ewd = fileName;
    } // Load CRL file
    [JM("",true)]
    public Twf(System.IO.Stream stream) {
        var crl = this;
        this.v = new SBCRLEx.TElCertificateRevocationListEx(null);
        TTr.w(this.v, stream);
        ewd = crl.y();
    } // Load CRL stream
    /// <summary>
    /// Reads count bytes starting at offset in buffer; ewd and ewe stay null.
    /// </summary>
    [JM("",true)]
    public Twf(byte[] buffer, int offset, int count) {
        this.v = new SBCRLEx.TElCertificateRevocationListEx(null);
        TTr.h(this.v, buffer, offset, count);
    } // Load CRL byte array
    /// <summary>
    /// v is passed by reference to Jx.xg and whatever comes back is stored in v, all before base.xg
    /// runs.
    /// </summary>
    public override void xg() {
        object obj = this.v;
        Jx.xg(ref obj);
        this.v = (SBCRLEx.TElCertificateRevocationListEx)obj;
        base.xg();
    } // Destroy
    [System.Runtime.CompilerServices.SpecialName]
    public string y() { var crl = this; return crl.I(); }
    /// <summary>
    /// Returns the field itself, so changes made through it act on the CRL this wrapper reads from.
    /// </summary>
    [Jg(false)]
    public SBCRLEx.TElCertificateRevocationListEx A => this.v; // ToElCertificateRevocationList
    [System.Runtime.CompilerServices.SpecialName]
    public int II() { var crl = this; return crl.B(); }
}

/// <summary>
/// List of Twf items; B uses 'as', so an item of another type comes back as null.
/// </summary>
[Jc("CRLList", "CRL")]
public class Twq : Je
{
    public override Je xb() => new Twq();
    public override Ja xQ() => new Twf();
    public Twf B(int index) { var list = this; return list.J(index) as Twf; }
    /// <summary>
    /// Returns the index of the first item whose CRL object satisfies crl.Equals, or -1 for a null
    /// crl or no match.
    /// </summary>
    public int J(SBCRL.TElAbstractCRL crl) {
        var list = this;
        int result = -1;
        if (crl == null)
            return result;
        int last = list.get_Count()-1;
        int index = 0;
        if (index <= last) do {
            if (crl.Equals(list.B(index).A)) {
                result = index;
                break;
            };
            index++;
        } while (index <= last);
        return result;
    } // J
    public Twq() { }
    public override void xg() => base.xg();
    public override void ib(Je source) {
        if (!(source is Twq))
            Jx.C();
        base.ib(source);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public Twf d(int index) { var list = this; return list.B(index); }
}

/// <summary>
/// Holds one OCSP response in v. ewf keeps the file name given to the file constructor, and i holds
/// an optional signature algorithm string used by l in place of v's own.
/// </summary>
[Jr("OCSPResponse",264,"")]
public class Twh : Ja
{
    protected internal SBOCSPClient.TElOCSPResponse v;
    protected internal string ewf;
    protected internal string i;
    public override Ja xm() => new Twh();
    /// <summary>
    /// Copies the response through Assign and copies ewf; i is not copied.
    /// </summary>
    public override void ig(Ja source) {
        if (!(source is Twh))
            Jx.C();
        this.v.Assign((source as Twh).v);
        ewf = (source as Twh).ewf;
    }
    /// <summary>
    /// size is passed by reference, so the first SaveBasic call, made with an empty buffer, can set
    /// it. The buffer from Jx.f(buffer, size) is then passed to a second SaveBasic call, and the
    /// final size is applied through Jx.f again.
    /// </summary>
    public byte[] G() {
        int size = 0;
        byte[] buffer = default;
        this.v.SaveBasic(ref buffer, 0, ref size);
        buffer = Jx.f(buffer, size);
        this.v.SaveBasic(ref buffer, 0, ref size);
        return Jx.f(buffer, size);
    } // G
    public int C() => this.v.ResponseCount;
    /// <summary>
    /// Describes the responder either by name or by key hash. If Name has entries, TTy.B formats
    /// it; otherwise a non-empty SHA1KeyHash gives "SHA1KeyHash:" followed by BinaryToString over
    /// the whole array (for a 20-byte hash, start 0 and length 20); with neither, the result is "".
    /// </summary>
    public string q() {
        if ((this.v.ResponderID.Name.Count > 0))
            return TTy.B(this.v.ResponderID.Name);
        else {
            byte[] hash = this.v.ResponderID.SHA1KeyHash; int hashLength; if (hash != null) hashLength = hash.Length; else {
                hashLength = 0;
            }
            if ((hashLength > 0)) {
                byte[] keyHash = this.v.ResponderID.SHA1KeyHash; string prefix = "SHA1KeyHash:"; byte[] data = keyHash; int start = 0; byte[] source = keyHash; int length; if (keyHash != null) length = source.Length; else {
                    length = 0;
                } return prefix+BinaryToString(data, start, length);
            } else
                return "";
        }
    } // q
    /// <summary>
    /// Unlike q, this always formats Name and does not fall back to the key hash.
    /// </summary>
    public string E() => this.v.ResponderID.Name.SaveToDNString();
    public string a() => Jx.xF(this.v.ProducedAt);
    public void w(string value) => this.v.ProducedAt = Jx.xm(value);
    /// <summary>
    /// Returns i when it is non-empty; null or "" falls back to TTy.Bw(v.SignatureAlgorithm).
    /// </summary>
    public string l() { string algorithm = i; int length; if (algorithm != null) length = algorithm.Length; else {
        length = 0;
    }
    if (length > 0)        return i;
    else
        return TTy.Bw(this.v.SignatureAlgorithm);
    }
    public void T(string value) => i = value;
    public string I() => ewf;
    public void y(string value) => ewf = value;
    /// <summary>
    /// Gives 0 when v is null; otherwise the value comes from TTy.Ch(v.Source).
    /// </summary>
    public int k() { if (this.v != null) return TTy.Ch(this.v.Source); else
        return 0; }
    public string y() => i;
    /// <summary>
    /// Only this constructor sets i to ""; the loading constructors leave it null, which l treats
    /// as empty.
    /// </summary>
    public Twh() {
        this.v = new SBOCSPClient.TElOCSPResponse();
        i = "";
    }
    [JM("",true)]
    public Twh(byte[] buffer, int offset, int count) {
        this.v = new SBOCSPClient.TElOCSPResponse();
        TTr.w(this.v, buffer, offset, count);
    } // Load response from byte array
    [JM("",true)]
    public Twh(string fileName) {
        this.v = new SBOCSPClient.TElOCSPResponse();
        TTr.X(this.v, fileName);
        ewf = fileName;
    } // Load response from file
    [JM("",true)]
    public Twh(System.IO.Stream stream) {
        var response = this;
        this.v = new SBOCSPClient.TElOCSPResponse();
        TTr.y(this.v, stream);
        ewf = response.T();
    } // Load response from stream
    /// <summary>
    /// v is passed by reference to Jx.xg and the returned value is stored back before base.xg runs.
    /// </summary>
    public override void xg() {
        object obj = this.v;
        Jx.xg(ref obj);
        this.v = (SBOCSPClient.TElOCSPResponse)obj;
        base.xg();
    } // Destroy
    /// <summary>
    /// Returns the field itself, so calls made through it act on this wrapper's response.
    /// </summary>
    [Jg(false)]
    public SBOCSPClient.TElOCSPResponse A => this.v; // ToElOCSPResponse
    [System.Runtime.CompilerServices.SpecialName]
    public string T() { var response = this; return response.I(); }
    [System.Runtime.CompilerServices.SpecialName]
    public int w() { var response = this; return response.k(); }
}

/// <summary>
/// List of Twh items; n uses 'as', so an item of another type comes back as null.
/// </summary>
[Jc("OCSPResponseList", "OCSPResponse")]
public class TwD : Je
{
    public override Je xb() => new TwD();
    public override Ja xQ() => new Twh();
    public Twh n(int index) { var list = this; return list.J(index) as Twh; }
    /// <summary>
    /// Returns the index of the first item whose response satisfies response.EqualsTo, or -1 for a
    /// null response or no match.
    /// </summary>
    public int w(SBOCSPClient.TElOCSPResponse response) {
        var list = this;
        int result = -1;
        if (response == null)
            return result;
        int last = list.get_Count()-1;
        int index = 0;
        if (index <= last) do {
            if (response.EqualsTo(list.n(index).A)) {
                result = index;
                break;
            };
            index++;
        } while (index <= last);
        return result;
    } // w
    public TwD() { }
    public override void xg() => base.xg();
    public override void ib(Je source) {
        if (!(source is TwD))
            Jx.C();
        base.ib(source);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public Twh C(int index) { var list = this; return list.n(index); }
}

/// <summary>
/// Holds five list kinds, each as an owned list plus a current reference, together with three
/// certificate storages, a CRL storage, an OCSP storage and the validation flags that G, V, xr and
/// ie work on.
/// </summary>
public class Twu : Jo
{
    protected TwB ewg;
    protected TwB ewh;
    protected TwB ewi;
    protected TwB W;
    /// <summary>
    /// Passing the list W already points to does nothing, so handing back the value from P() causes
    /// no self-apply. A non-null list is applied to the owned ewi and W points at ewi, so W never
    /// refers to the caller's object; null clears ewi and leaves W null.
    /// </summary>
    protected void B(TwB list) {
        if (list!= W) {
            if (list != null) {
                ewi.ib(list);
                W = ewi;
            } else {
                ewi.Clear();
                W = null;
            }
        }
    } // B
    /// <summary>
    /// o is the owned list and s is the current reference, managed by J in the same way as W and
    /// ewi.
    /// </summary>
    protected TwB o;
    protected TwB s;
    /// <summary>
    /// Same rule as B, for o and s.
    /// </summary>
    protected void J(TwB list) {
        if (list != s) {
            if (list != null) {
                this.o.ib(list);
                s = this.o;
            } else {
                this.o.Clear();
                s = null;
            }
        }
    } // J
    /// <summary>
    /// ewj is the owned CRL list and ewk its current reference, managed by d.
    /// </summary>
    protected Twq ewj;
    protected Twq ewk;
    protected void d(Twq list) {
        if (list != ewk) {
            if (list != null) {
                ewj.ib(list);
                ewk = ewj;
            } else {
                ewj.Clear();
                ewk = null;
            }
        }
    } // d
    /// <summary>
    /// ewl is the owned OCSP list and ewm its current reference, managed by S.
    /// </summary>
    protected TwD ewl;
    protected TwD ewm;
    protected void S(TwD list) {
        if (list != ewm) {
            if (list != null) {
                ewl.ib(list);
                ewm = ewl;
            } else {
                ewl.Clear();
                ewm = null;
            }
        }
    } // S
    /// <summary>
    /// Same rule as B, for the owned ewg and the current reference ewh.
    /// </summary>
    protected void P(TwB list) {
        if (list != ewh) {
            if (list != null) {
                ewg.ib(list);
                ewh = ewg;
            } else {
                ewg.Clear();
                ewh = null;
            }
        }
    } // P
    /// <summary>
    /// n pairs these storages with the lists: ewg to ewn, ewi to ewo, o to ewp, ewj to ewq and ewl
    /// to ewr.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage ewn;
    protected SBCustomCertStorage.TElMemoryCertStorage ewo;
    protected SBCustomCertStorage.TElMemoryCertStorage ewp;
    protected SBCRLStorage.TElMemoryCRLStorage ewq;
    protected SBOCSPStorage.TElOCSPResponseStorage ewr;
    /// <summary>
    /// Config names map to fields as follows (through xr and ie): GracePeriod to ews,
    /// ForceCompleteChainValidation to ewv, TolerateMinorChainIssues to t, UseSystemCertificates to
    /// eww, IgnoreSystemTrust to e, UseMicrosoftCTL to ewx, ImplicitlyTrustSelfSignedCertificates
    /// to ewy, IgnoreOCSPNoCheckExtension to ewz, PromoteLongOCSPResponses to exa,
    /// CheckValidityPeriodForTrusted to exb, ForceCompleteChainValidationForTrusted to exc,
    /// UseValidationCache to exd, IgnoreChainLoops to exe, and DislikeOpenEndedOCSPs to exf.
    /// </summary>
    protected int ews;
    protected int ewt;
    protected bool ewu;
    protected bool ewv;
    protected bool t;
    protected bool K;
    protected bool eww;
    protected bool e;
    protected bool ewx;
    protected bool ewy;
    protected bool ewz;
    protected bool exa;
    protected bool exb;
    protected bool exc;
    protected bool exd;
    protected bool exe;
    protected bool exf;
    /// <summary>
    /// These three objects are passed to each Twi built in G and to Pn.S in T; V also passes three
    /// values read from exi.
    /// </summary>
    protected uo exg;
    protected iT exh;
    protected uJ exi;
    /// <summary>
    /// G rebuilds this object each time it runs. The Chain* config names are recognised only while
    /// X() returns it non-null.
    /// </summary>
    protected Twi exj;
    protected int exk;
    protected int exl;
    protected string exm;
    /// <summary>
    /// The owned lists are created first and each current reference is pointed at its owned list,
    /// so the list getters start out returning empty, non-null lists. The storages and helper
    /// objects must exist before G runs, because G clears each of them.
    /// </summary>
    public Twu() {
        var storage = this;
        ewg = new TwB();
        ewi = new TwB();
        this.o = new TwB();
        ewj = new Twq();
        ewl = new TwD();
        ewh = ewg;
        W = ewi;
        s = this.o;
        ewk = ewj;
        ewm = ewl;
        ewn = new SBCustomCertStorage.TElMemoryCertStorage(null);
        ewo = new SBCustomCertStorage.TElMemoryCertStorage(null);
        ewp = new SBCustomCertStorage.TElMemoryCertStorage(null);
        ewq = new SBCRLStorage.TElMemoryCRLStorage();
        ewr = new SBOCSPStorage.TElOCSPResponseStorage();
        exg = new uo();
        exh = new iT();
        exi = new uJ();
        exj = null;
        storage.G();
    }
    /// <summary>
    /// exj, built in G from exh, exg, exi and this, goes through Jx.xg before those three do. The
    /// current references are set to null so that they no longer point at the owned lists that were
    /// just passed through Jx.xg.
    /// </summary>
    public override void xg() {
        object obj = exj;
        Jx.xg(ref obj);
        exj = (Twi)obj;
        obj = ewn;
        Jx.xg(ref obj);
        ewn = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = ewo;
        Jx.xg(ref obj);
        ewo = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = ewp;
        Jx.xg(ref obj);
        ewp = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = ewq;
        Jx.xg(ref obj);
        ewq = (SBCRLStorage.TElMemoryCRLStorage)obj;
        obj = ewr;
        Jx.xg(ref obj);
        ewr = (SBOCSPStorage.TElOCSPResponseStorage)obj;
        obj = ewg;
        Jx.xg(ref obj);
        ewg = (TwB)obj;
        obj = ewi;
        Jx.xg(ref obj);
        ewi = (TwB)obj;
        obj = this.o;
        Jx.xg(ref obj);
        this.o = (TwB)obj;
        obj = ewj;
        Jx.xg(ref obj);
        ewj = (Twq)obj;
        obj = ewl;
        Jx.xg(ref obj);
        ewl = (TwD)obj;
        ewh = null;
        W = null;
        s = null;
        ewk = null;
        ewm = null;
        obj = exg;
        Jx.xg(ref obj);
        exg = (uo)obj;
        obj = exh;
        Jx.xg(ref obj);
        exh = (iT)obj;
        obj = exi;
        Jx.xg(ref obj);
        exi = (uJ)obj;
        base.xg();
    }

    /// <summary>
    /// Resets to defaults: grace period 0, ewt 1, exk 3, exl 0, exm "", and
    /// ForceCompleteChainValidation, UseSystemCertificates, CheckValidityPeriodForTrusted,
    /// ForceCompleteChainValidationForTrusted and UseValidationCache on, with every other flag off.
    /// The current list references are not touched, so one that a setter set to null stays null.
    /// </summary>
    public void G() {
        ewg.Clear();
        ewi.Clear();
        this.o.Clear();
        ewj.Clear();
        ewl.Clear();
        ewn.Clear();
        ewo.Clear();
        ewp.Clear();
        ewq.Clear();
        ewr.Clear();
        exg.R();
        exh.P();
        exi.Nd();
        // The previous Twi is passed to Jx.xg before a new one replaces it.
        if (exj != null) {
            object obj = exj;
            Jx.xg(ref obj);
            exj = (Twi)obj;
        }
        exj = new Twi(exh, exg, exi, this);
        ews = 0;
        ewt = 1;
        ewu = false;
        ewv = true;
        t = false;
        K = false;
        eww = true;
        e = false;
        ewx = false;
        ewy = false;
        ewz = false;
        exa = false;
        exb = true;
        exc = true;
        exe = false;
        exf = false;
        exk = 3;
        exl = 0;
        exm = "";
        exd = true;
    } // resetStore

    /// <summary>
    /// Pushes the settings into a validator. TTy.x receives ewt, ewu, a flag, ews, eww, e and ewx,
    /// then the storages in the order ewn, ewp, ewq, ewr, ewo, and three values from exi; eight
    /// further flags are set directly as validator properties. The third argument is true whenever
    /// TolerateMinorChainIssues (t) is set and otherwise equals K: t=false with K=true gives true,
    /// t=true gives true, and both false gives false.
    /// </summary>
    public void V(SBCertValidator.TElX509CertificateValidator validator) {
        TTy.x(validator, ewt, ewu, !t ? K : true, ews, eww, e, ewx, ewn, ewp, ewq, ewr, ewo, exi.Nm(), exi.Nz(), exi.Bx());
        validator.ImplicitlyTrustSelfSignedCertificates = ewy;
        validator.IgnoreOCSPNoCheckExtension = ewz;
        validator.PromoteLongOCSPResponses = exa;
        validator.CheckValidityPeriodForTrusted = exb;
        validator.ForceCompleteChainValidationForTrusted = exc;
        validator.CacheValidationResults = exd;
        validator.IgnoreChainLoops = exe;
        validator.DislikeOpenEndedOCSPs = exf;
    }

    public void T(SBHTTPSClient.TElHTTPSClient client) => Pn.S(client, exh, exg, exi);

    /// <summary>
    /// The fourteen plain setting names are recognised regardless of state; the eight Chain* names
    /// are checked only when no plain name matched and X() is non-null.
    /// </summary>
    public virtual bool xs(string name) {
        Twu storage = this;
        bool result = Jx.P(name, "GracePeriod") || Jx.P(name, "ForceCompleteChainValidation") || Jx.P(name, "TolerateMinorChainIssues") || Jx.P(name, "UseSystemCertificates") || Jx.P(name, "IgnoreSystemTrust") || Jx.P(name, "UseMicrosoftCTL") || Jx.P(name, "ImplicitlyTrustSelfSignedCertificates") || Jx.P(name, "IgnoreOCSPNoCheckExtension") || Jx.P(name, "PromoteLongOCSPResponses") || Jx.P(name, "CheckValidityPeriodForTrusted") || Jx.P(name, "ForceCompleteChainValidationForTrusted") || Jx.P(name, "UseValidationCache") || Jx.P(name, "IgnoreChainLoops") || Jx.P(name, "DislikeOpenEndedOCSPs");
        if ((!result && storage.X() != null)) result = Jx.P(name, "ChainInterimResult") || Jx.P(name, "ChainInterimDetails") || Jx.P(name, "ChainCurrentCert") || Jx.P(name, "ChainCurrentCACert") || Jx.P(name, "ChainCurrentCRLSize") || Jx.P(name, "ChainCurrentCRL") || Jx.P(name, "ChainCurrentOCSP") || Jx.P(name, "ChainCurrentOCSPSigner");
        return result;
    } // xs
    /// <summary>
    /// Each value is formatted through JP.AX.n().xe. An unknown name, or a Chain* name while X() is
    /// null, is passed to Jx.xL, and if that call returns, the result stays null.
    /// </summary>
    public virtual string xr(string name) {
        Twu storage = this;
        string result = default;
        if (Jx.P(name, "GracePeriod")) result = JP.AX.n().xe(storage.GE());
        else
            if (Jx.P(name, "ForceCompleteChainValidation")) result = JP.AX.n().xe(storage.Gv());
        else
            if (Jx.P(name, "TolerateMinorChainIssues")) result = JP.AX.n().xe(storage.GX());
        else
            if (Jx.P(name, "UseSystemCertificates")) result = JP.AX.n().xe(storage.Gd());
        else
            if (Jx.P(name, "IgnoreSystemTrust")) result = JP.AX.n().xe(storage.Gt());
        else
            if (Jx.P(name, "UseMicrosoftCTL")) result = JP.AX.n().xe(storage.GP());
        else
            if (Jx.P(name, "ImplicitlyTrustSelfSignedCertificates")) result = JP.AX.n().xe(storage.GC());
        else
            if (Jx.P(name, "IgnoreOCSPNoCheckExtension")) result = JP.AX.n().xe(storage.Gy());
        else
            if (Jx.P(name, "PromoteLongOCSPResponses")) result = JP.AX.n().xe(storage.GS());
        else
            if (Jx.P(name, "CheckValidityPeriodForTrusted")) result = JP.AX.n().xe(storage.GF());
        else
            if (Jx.P(name, "ForceCompleteChainValidationForTrusted")) result = JP.AX.n().xe(storage.Gj());
        else
            if (Jx.P(name, "UseValidationCache")) result = JP.AX.n().xe(storage.Gu());
        else
            if (Jx.P(name, "IgnoreChainLoops")) result = JP.AX.n().xe(exe);
        else
            if (Jx.P(name, "DislikeOpenEndedOCSPs")) result = JP.AX.n().xe(exf);
        else
            if (storage.X() != null) {
                // The Chain* values are read from the current Twi: the certificates go through
                // TTy.CG, the CRL through TTy.Ce and the OCSP response through TTy.CF, while
                // ChainCurrentCRLSize reads CRLSize directly.
                if (Jx.P(name, "ChainInterimResult")) result = JP.AX.n().xe(storage.X().T());
                else
                    if (Jx.P(name, "ChainInterimDetails")) result = JP.AX.n().xe(storage.X().E());
                else
                    if (Jx.P(name, "ChainCurrentCert")) result = JP.AX.n().xe(TTy.CG(storage.X().B()));
                else
                    if (Jx.P(name, "ChainCurrentCACert")) result = JP.AX.n().xe(TTy.CG(storage.X().J()));
                else
                    if (Jx.P(name, "ChainCurrentCRLSize")) result = JP.AX.n().xe(storage.X().d().CRLSize);
                else
                    if (Jx.P(name, "ChainCurrentCRL")) result = JP.AX.n().xe(TTy.Ce(storage.X().d()));
                else
                    if (Jx.P(name, "ChainCurrentOCSP")) result = JP.AX.n().xe(TTy.CF(storage.X().S()));
                else
                    if (Jx.P(name, "ChainCurrentOCSPSigner")) result = JP.AX.n().xe(TTy.CG(storage.X().P()));
                else
                                Jx.xL("Unknown config property name: "+name);
            } else
                Jx.xL("Unknown config property name: "+name);
        return result;
    } // xr
    /// <summary>
    /// GracePeriod is parsed with xj and each flag with xK before going to its setter;
    /// IgnoreChainLoops and DislikeOpenEndedOCSPs write their fields directly.
    /// </summary>
    public virtual void ie(string name, string value) {
        Twu storage = this;
        if (Jx.P(name, "GracePeriod")) storage.No(JP.AX.n().xj(value));
        else
            if (Jx.P(name, "ForceCompleteChainValidation")) storage.Nd(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "TolerateMinorChainIssues")) storage.NS(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "UseSystemCertificates")) storage.NA(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "IgnoreSystemTrust")) storage.Nc(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "UseMicrosoftCTL")) storage.NP(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "ImplicitlyTrustSelfSignedCertificates")) storage.NV(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "IgnoreOCSPNoCheckExtension")) storage.NT(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "PromoteLongOCSPResponses")) storage.NE(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "CheckValidityPeriodForTrusted")) storage.Nm(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "ForceCompleteChainValidationForTrusted")) storage.Nu(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "UseValidationCache")) storage.Nh(JP.AX.n().xK(value));
        else
            if (Jx.P(name, "IgnoreChainLoops")) exe = JP.AX.n().xK(value);
        else
            if (Jx.P(name, "DislikeOpenEndedOCSPs")) exf = JP.AX.n().xK(value);
        else
            if (storage.X() != null) {
                // Only ChainInterimResult and ChainInterimDetails can be written. The other six
                // Chain* names that xs reports reach the unknown-name branch here.
                if (Jx.P(name, "ChainInterimResult")) storage.X().S(JP.AX.n().xj(value));
                else
                    if (Jx.P(name, "ChainInterimDetails")) storage.X().R(JP.AX.n().xj(value));
                else
                                Jx.xL("Unknown config property name: "+name);
            } else
                Jx.xL("Unknown config property name: "+name);
    }
    /// <summary>
    /// Resets only exm, exk and exl, to the same values G gives them.
    /// </summary>
    public void k() {
        exm = "";
        exk = 3;
        exl = 0;
    } // Clear
    /// <summary>
    /// Clears the five storages but leaves the lists and settings as they are.
    /// </summary>
    public virtual void WY() {
        ewn.Clear();
        ewo.Clear();
        ewp.Clear();
        ewq.Clear();
        ewr.Clear();
    }
    /// <summary>
    /// Fills each storage from its owned list through TTg, each call passing true. The owned lists
    /// are always used, not the current references.
    /// </summary>
    public void n() {
        TTg.n(ewg, ewn, true);
        TTg.n(ewi, ewo, true);
        TTg.n(this.o, ewp, true);
        TTg.Q(ewj, ewq, true);
        TTg.V(ewl, ewr, true);
    }

    /// <summary>
    /// Handles only the o to ewp pair.
    /// </summary>
    public void H() => TTg.n(this.o, ewp, true);

    /// <summary>
    /// Handles only the CRL pair, ewj to ewq.
    /// </summary>
    public void E() => TTg.Q(ewj, ewq, true);
    [System.Runtime.CompilerServices.SpecialName]
    public Twi X() => exj;
    /// <summary>
    /// The getters return the current references (d for ewh, P for W, C for s, y for ewk, S for
    /// ewm), which are null after the matching setter (E, u, I, l, w) has been given null.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public TwB d() => ewh;
    [System.Runtime.CompilerServices.SpecialName]
    public void E(TwB list) { var storage = this; storage.P(list); }
    [System.Runtime.CompilerServices.SpecialName]
    public TwB P() => W;
    [System.Runtime.CompilerServices.SpecialName]
    public void u(TwB list) { var storage = this; storage.B(list); }
    [System.Runtime.CompilerServices.SpecialName]
    public TwB C() => s;
    [System.Runtime.CompilerServices.SpecialName]
    public void I(TwB list) { var storage = this; storage.J(list); }
    [System.Runtime.CompilerServices.SpecialName]
    public Twq y() => ewk;
    [System.Runtime.CompilerServices.SpecialName]
    public void l(Twq list) { var storage = this; storage.d(list); }
    [System.Runtime.CompilerServices.SpecialName]
    public TwD S() => ewm;
    [System.Runtime.CompilerServices.SpecialName]
    public void w(TwD list) { var storage = this; storage.S(list); }
    /// <summary>
    /// ewt, ewu and K have no config name; they are reached only through these accessors and are
    /// passed into V.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int u() => ewt;
    [System.Runtime.CompilerServices.SpecialName]
    public void y(int value) => ewt = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool I() => ewu;
    [System.Runtime.CompilerServices.SpecialName]
    public void q(bool value) => ewu = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool B() => K;
    [System.Runtime.CompilerServices.SpecialName]
    public void Nx(bool value) => K = value;
    [System.Runtime.CompilerServices.SpecialName]
    public uo GQ() => exg;
    [System.Runtime.CompilerServices.SpecialName]
    public iT GG() => exh;
    [System.Runtime.CompilerServices.SpecialName]
    public uJ Gk() => exi;
    /// <summary>
    /// exk, exl and exm are not read by V; G and k reset them.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int Gn() => exk;
    [System.Runtime.CompilerServices.SpecialName]
    public void NN(int value) => exk = value;
    [System.Runtime.CompilerServices.SpecialName]
    public int GH() => exl;
    [System.Runtime.CompilerServices.SpecialName]
    public void NB(int value) => exl = value;
    [System.Runtime.CompilerServices.SpecialName]
    public string GA() => exm;
    [System.Runtime.CompilerServices.SpecialName]
    public void NJ(string value) => exm = value;
    /// <summary>
    /// From here on, each accessor pair reads or writes one of the fields that xr and ie map to a
    /// config name.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int GE() => ews;
    [System.Runtime.CompilerServices.SpecialName]
    public void No(int value) => ews = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool Gv() => ewv;
    [System.Runtime.CompilerServices.SpecialName]
    public void Nd(bool value) => ewv = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GX() => t;
    [System.Runtime.CompilerServices.SpecialName]
    public void NS(bool value) => t = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool Gd() => eww;
    [System.Runtime.CompilerServices.SpecialName]
    public void NA(bool value) => eww = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool Gt() => e;
    [System.Runtime.CompilerServices.SpecialName]
    public void Nc(bool value) => e = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GP() => ewx;
    [System.Runtime.CompilerServices.SpecialName]
    public void NP(bool value) => ewx = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GC() => ewy;
    [System.Runtime.CompilerServices.SpecialName]
    public void NV(bool value) => ewy = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool Gy() => ewz;
    [System.Runtime.CompilerServices.SpecialName]
    public void NT(bool value) => ewz = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GS() => exa;
    [System.Runtime.CompilerServices.SpecialName]
    public void NE(bool value) => exa = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool GF() => exb;
    [System.Runtime.CompilerServices.SpecialName]
    public void Nm(bool value) => exb = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool Gj() => exc;
    [System.Runtime.CompilerServices.SpecialName]
    public void Nu(bool value) => exc = value;
    [System.Runtime.CompilerServices.SpecialName]
    public bool Gu() => exd;
    [System.Runtime.CompilerServices.SpecialName]
    public void Nh(bool value) => exd = value;
}
