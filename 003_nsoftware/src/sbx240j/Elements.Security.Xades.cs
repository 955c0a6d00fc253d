/*
 * Adds XAdES timestamping, upgrading and counter-signing to an XML signing component, and defines
 * a record that holds one archive entry's metadata. dgS extends djw. Its Timestamp and Upgrade
 * operations each open the document, map the signature argument to an index, take that signature's
 * TElXAdESVerifier and run one step on it. A finally block then closes the document and restores
 * elg to elf. Its overrides attach XAdES processors to each prepared signer and verifier, build a
 * counter-signature container when ekt asks for one, and forward callbacks to a dgk handler. dgN
 * is filled from ZIP, TAR, GZip or BZip2 sources, and its V flag decides which edits and actions
 * it accepts.
 */
using System;
using System.ComponentModel;
namespace sbx240J
{
/// <summary>
/// XAdES signer component. Its constructor and fj both call ApplyDefaults, so f on elf is 2 after
/// either one runs.
/// </summary>
[aY("XAdESSigner", 1795, "")]
public class dgS : djw
{
    /// <summary>
    /// eib is set before anything else because dd and fZ build the keys they pass to Y from it.
    /// With the value set here, the signer key is "XAdESSigner.AfterPrepareSigner.XAdESSigner".
    /// </summary>
    public dgS(object owner, object options):  base( owner,  options)
{
dgS self = this;
this.eib = "XAdESSigner";
self.ApplyDefaults();
}
public override void fy()
{
base.fy();
}
/// <summary>
/// Exposed as "Open". It calls c, which Timestamp and Upgrade also call before they look up a
/// signature.
/// </summary>
[ ag("Open")]
public void s()
{
dgS self = this;
self.c();
}
/// <summary>
/// Exposed as "Close". It calls t, the same call that Timestamp and Upgrade make in their finally
/// blocks with ezk.
/// </summary>
[ ag("Close")]
public void CL( bool doTimestamp)
{
dgS self = this;
self.t( doTimestamp);
}
/// <summary>
/// Timestamps one existing XAdES signature. The signature argument becomes an index into elc and
/// fmb, and that signature's XAdES processor is passed to Z together with timestampSignature.
/// </summary>
[ ag("Timestamp")]
public void v( string signature,  int timestampSignature)
{
dgS self = this;
// This check runs before c opens anything, so failing here needs no close.
if ( ap.fb( this.eko) )
    ap.LS( 1048578, "No timestamp server specified");
// eih gets a new value from ap.CK() at the start of each operation. Upgrade does the same.
this.eih = ap.CK();
try {
    // ezk starts false. The finally block passes whatever ezk holds at that point to t.
    this.ezk = false;
    self.c();
    try {
        int signatureIndex =  this.elc.k( qo.fO( signature) );
        // A negative index first goes to qo.Cy(). The range check below also covers it and catches
        // indexes past the end: with 3 verifiers in fmb, index 3 fails.
        if ( signatureIndex < 0 )
            qo.Cy();
        if ( ( signatureIndex < 0 ) || ( signatureIndex >= this.fmb.Count ) )
            ap.fP("Failed to load signature data");
        // elg points at the chosen signature's data only until the finally block resets it to elf.
        this.elg =  this.elc.e(signatureIndex);
        djj signInfo =  this.elc.o(signatureIndex);
        SBXMLSig.TElXMLVerifier verInfo =  this.fmb[signatureIndex] as SBXMLSig.TElXMLVerifier;
        SBXMLAdESIntf.TElXAdESVerifier proc = verInfo.XAdESProcessor;
        // A verifier loaded without a XAdES processor cannot be timestamped.
        if ( proc == null )
            ap.fP("Unsupported signature type");
        // qo.fM(signInfo.f) is the same test that dd uses to decide whether to attach a XAdES
        // signer.
        if ( !qo.fM(signInfo.f) )
            ap.LS(1048579, "The signature is not a XAdES signature");
        // Cg is the same preparation that fZ gives every new verifier's processor, applied here
        // before Z uses it.
        self.Cg(proc);
        self.Z(proc, signInfo, timestampSignature);
        // i runs only when ezn is above 1. For example, ezn 2 runs it and ezn 1 does not.
        if ( this.ezn > 1 )
        {
            {
                self.i(signatureIndex);
            }

        }
    }
    finally {
        // These two steps run even when a step above throws. The close happens before elg is
        // restored.
        self.t(this.ezk);
        this.elg =  this.elf;
    }

}
catch ( ao) {
    throw;
}
catch ( Exception _e) {
    EV.l(_e, "Operation failed");
}

}
/// <summary>
/// Follows the same path as Timestamp, but does not check a timestamp server and calls La with
/// options instead of Z.
/// </summary>
[ ag("Upgrade")]
public void U( string signature,  int options)
{
dgS self = this;
this.eih = ap.CK();
try {
    this.ezk = false;
    self.c();
    try {
        int signatureIndex =  this.elc.k( qo.fO( signature) );
        if ( signatureIndex < 0 )
            qo.Cy();
        if ( ( signatureIndex < 0 ) || ( signatureIndex >= this.fmb.Count ) )
            ap.fP("Failed to load signature data");
        this.elg =  this.elc.e(signatureIndex);
        djj signInfo =  this.elc.o(signatureIndex);
        SBXMLSig.TElXMLVerifier verInfo =  this.fmb[signatureIndex] as SBXMLSig.TElXMLVerifier;
        SBXMLAdESIntf.TElXAdESVerifier proc = verInfo.XAdESProcessor;
        if ( proc == null )
            ap.fP("Unsupported signature type");
        if ( !qo.fM(signInfo.f) )
            ap.LS(1048579, "The signature is not a XAdES signature");
        self.Cg(proc);
        // H and q bracket La, so q still runs when La throws. dd also calls H, and dV calls q.
        self.H();
        try {
            self.La(proc, signInfo, options);
        }
        finally {
            self.q();
        }

        if ( this.ezn > 1 )
        {
            {
                self.i(signatureIndex);
            }

        }
    }
    finally {
        self.t(this.ezk);
        this.elg =  this.elf;
    }

}
catch ( ao) {
    throw;
}
catch ( Exception _e) {
    EV.l(_e, "Operation failed");
}

}
/// <summary>
/// Returns the single Wg instance that its static constructor creates.
/// </summary>
public override aS.XY fS()
{
return dgS.Wg.Instance;
}

/// <summary>
/// Factory for dgS. fu reports the dgS type, and X builds a new dgS from the owner and options it
/// receives.
/// </summary>
public class Wg : vj
{
    internal static readonly dgS.Wg Instance;
    public override Type fu()
    {
        return typeof(dgS);
    }
    public override object X( object obj,  object Options)
    {
        return new dgS(obj, Options);
    }
    public Wg()
    {
    }
    static Wg()
    {
    Instance = new dgS.Wg();
}

}
/// <summary>
/// A direct cast, so it throws InvalidCastException when elf does not hold a djj.
/// </summary>
public djj J()
{
return (djj)this.elf;
}
/// <summary>
/// Casts elf to djg and sets f to 2.
/// </summary>
private void ApplyDefaults()
{
((djg)( this.elf)).f = 2;
}
/// <summary>
/// S, P, T and g forward format-text, format-element, external-sign and timestamp-request callbacks
/// to eia. When no handler is set, the callback is dropped.
/// </summary>
protected override void S(string[] results, int nResults, int rule, string refPath)
{
if ( this.eia != null)
    {
        ((dgk)this.eia).FireFormatText(results, nResults, rule, refPath);
    }
}
protected override void P(string[] results, string[] varNames, int nVars, string refPath, bool setToLiteralValue)
{
if ( this.eia != null)
    {
        ((dgk)this.eia).FireFormatElement(results, varNames, nVars, refPath, setToLiteralValue);
    }
}
protected override void T(string refPath, string sigAlg, string certHash, string initHash, string[] signParams)
{
if ( this.eia != null)
    {
        ((dgk)this.eia).FireExternalSign(refPath, sigAlg, certHash, initHash, signParams);
    }
}
protected override void g(string refPath, string hashAlg, string[] tspUrlParams, bool[] boolOptions)
{
if ( this.eia != null)
    {
        ((dgk)this.eia).FireTimestampRequest(refPath, hashAlg, tspUrlParams, boolOptions);
    }
}
/// <summary>
/// fmi is cleared in every case. eia changes only when handler is a dgk, so a handler of another
/// type leaves the previous one in place.
/// </summary>
protected override void Ca(object handler)
{
this.fmi = null;
if ( handler is dgk)
    this.eia = (dgk)handler;
}
/// <summary>
/// The base builds the signer. The XAdES part is added only when signInfo.f passes qo.fM; otherwise
/// the signer is returned without a XAdES processor.
/// </summary>
protected override SBXMLSig.TElXMLSigner dd()
{
dgS self = this;
SBXMLSig.TElXMLSigner result =  base.dd();
djj signInfo = (djj)self.elf;
if ( qo.fM( signInfo.f) )
{
    // e(true) and H run before the processor exists. The new TElXAdESSigner is then configured
    // from signInfo.kx() and announced through Y.
    self.e(true);
    self.H();
    result.XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner((Component)null);
    self.e( result.XAdESProcessor,  signInfo.kx());
    self.Y(0, self.eib + ".AfterPrepareSigner.XAdESSigner",  result.XAdESProcessor);
}
return result;
}
/// <summary>
/// Unlike dd, this attaches a TElXAdESVerifier to every verifier with no test on signInfo.f, then
/// prepares it with Cg and announces it through Y.
/// </summary>
protected override void fZ(SBXMLSig.TElXMLVerifier verifier)
{
dgS self = this;
base.fZ(verifier);
verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
self.Cg(verifier.XAdESProcessor);
self.Y(0, self.eib + ".AfterPrepareVerifier.XAdESVerifier",  verifier.XAdESProcessor);
}
protected override void dI()
{
base.dI();
}
/// <summary>
/// For the "XAdES.CounterSignature" mode (StringEquals called with true), this returns a
/// counter-signature container on an existing signature in ezm. Any other mode uses the base
/// element.
/// </summary>
protected override SBXMLCore.TElXMLDOMElement j(SBXMLCore.TElXMLDOMDocument document, string doc_name,  dmL cert)
{
djj signInfo = (djj)this.elf;
SBXMLCore.TElXMLDOMElement result;
if (  SBStrUtils.__Global.StringEquals( this.ekt, "XAdES.CounterSignature", true) )
{
    result = null;
    SBXMLCore.TElXMLNodeSet nodes = null;
    SBXMLSig.TElXMLVerifier verifier = null;
    SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = null;
    try {
        // Candidate signature nodes come from dmz.v(ezm) when the check on signInfo.m() holds.
        // Otherwise dmz.D filters them with m() and ezr.
        if ( ap.fb( signInfo.m()) )
        {
            {
                nodes = dmz.v( this.ezm);
            }

        }
        else
        {
            {
                nodes = dmz.D( this.ezm, signInfo.m(), this.ezr);
            }

        }
        if ( nodes != null )
        {
            {
                int count = nodes.Count;
                // Non-element nodes are skipped. Only the first element node is loaded, and if
                // there is none, result stays null.
                for ( int index = 0; index < count; index++ )
                {
                    SBXMLCore.TElXMLDOMNode sig = nodes[index];
                    if ( sig is SBXMLCore.TElXMLDOMElement )
                    {
                        verifier = new SBXMLSig.TElXMLVerifier((Component)null);
                        xadesVerifier = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
                        verifier.XAdESProcessor =  xadesVerifier;
                        try {
                            verifier.Load( sig as SBXMLCore.TElXMLDOMElement);
                            // The loaded signature must have XAdES enabled before a
                            // counter-signature container is added to it.
                            if ( !xadesVerifier.IsEnabled )
                                throw new SBXMLDefs.EElXMLAdESError("Signature doesn't contain XAdES info");
                            result =  xadesVerifier.AddCounterSignatureContainer(null);
                            // When ezs and Q.References are both empty, the counter signature gets
                            // a reference to the SignatureValue element of the signature it
                            // covers.
                            if (  this.ezs.get_Count() == 0 &&  this.Q.References.Count == 0 )
                            {
                                {
                                    // The reference text is read from SignatureValue with dmz.k.
                                    // If it is empty, signInfo.w() is used (and signInfo.Cd("") is
                                    // then called), or failing that a generated "SignatureValue-"
                                    // name. Either value is written back with the four-argument
                                    // dmz.k.
                                    string sval =  dmz.k( verifier.Signature.SignatureValue.XMLElement, this.fma, this.y);
                                    if ( string.IsNullOrEmpty( sval) )
                                    {
                                        {
                                            if ( !ap.fb( signInfo.w()) )
                                            {
                                                {
                                                    sval = signInfo.w();
                                                    signInfo.Cd("");
                                                }

                                            }
                                            else
                                            {
                                                {
                                                    // The suffix is ap.Cb applied to a random value
                                                    // generated with the bound 2147483647.
                                                    sval = "SignatureValue-" + ap.Cb( SBRandom.__Global.SBRndGenerate(2147483647u));
                                                }

                                            }
                                            dmz.k( verifier.Signature.SignatureValue.XMLElement, sval, this.fma, this.y);
                                        }

                                    }
                                    SBXMLSec.TElXMLReference r = new SBXMLSec.TElXMLReference();
                                    this.Q.References.Add(r);
                                    // The URI is "#" plus that text, and URINode points straight
                                    // at the element.
                                    r.URI = "#" + sval;
                                    r.URINode =  verifier.Signature.SignatureValue.XMLElement;
                                }

                            }
                        }
                        catch ( Exception _e) {
                            EV.l(_e, "Failed to load signature data");
                        }
                        // The loop stops after the first element node whether or not loading
                        // succeeded.
                        break;
                    }
                }
            }

        }
    }
    finally {
        // Each object passes through an object temporary because a ref argument must match the
        // parameter type exactly. The value is then cast back.
        object tmp_3 =  nodes;
        ap.fQ( ref  tmp_3);
        nodes = (SBXMLCore.TElXMLNodeSet)tmp_3;
        tmp_3 =  verifier;
        ap.fQ( ref  tmp_3);
        verifier = (SBXMLSig.TElXMLVerifier)tmp_3;
        tmp_3 =  xadesVerifier;
        ap.fQ( ref  tmp_3);
        xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)tmp_3;
    }

}
else
    result =  base.j(document, doc_name, cert);
return result;
}
/// <summary>
/// dT, dO and dM each run the base step first and then the matching call on Q. dO also passes Q's
/// XAdES processor to DT.
/// </summary>
protected override void dT()
{
dgS self = this;
base.dT();
self.CN( this.Q);
}
protected override void dO()
{
dgS self = this;
base.dO();
self.Cb( this.Q);
self.DT( this.Q,  this.Q.XAdESProcessor);
}
protected override void dM()
{
dgS self = this;
base.dM();
self.Ch( this.Q);
}
protected override void dV()
{
dgS self = this;
// q pairs with the H call made in dd.
self.q();
if (  this.Q != null &&  this.Q.XAdESProcessor != null )
{
    {
        // XAdESProcessor is set to null on Q before the processor goes to ap.fQ, and base.dV runs
        // last.
        SBXMLAdESIntf.TElXAdESProcessor tmp_2 =  this.Q.XAdESProcessor;
        this.Q.XAdESProcessor = null;
        object tmp_3 =  tmp_2;
        ap.fQ( ref  tmp_3);
        tmp_2 = (SBXMLAdESIntf.TElXAdESProcessor)tmp_3;
    }

}
base.dV();
}
protected override void fj()
{
// ApplyDefaults runs after base.fj, so f is 2 again once fj returns.
dgS self = this;
base.fj();
self.ApplyDefaults();
}
}

/// <summary>
/// Empty class. Its attribute name, "FileDataSource", is the one used on dgN's k parameter and L
/// property.
/// </summary>
[aF("FileDataSource")]
public class dgV
{
    public dgV()
    {
    }
}

[aF("ArchiveUserAction")]
public class dgL
{
    public dgL()
    {
    }
}

/// <summary>
/// Metadata and pending action for one archive entry. T is the owning collection: v removes the
/// entry from it, and e scans it.
/// </summary>
[ad("ArchivedFile", 8705, "")]
public class dgN : ai
{
    protected internal dgq T;
    protected internal string fja;
    protected internal System.DateTime fjb;
    protected internal long fjc;
    protected internal long fjd;
    protected internal bool I;
    /// <summary>
    /// Encryption code. The constructor sets 0. H sets 1 for not encrypted, 2 for other encryption,
    /// 3 for WinZip and 4 for strong encryption. r, A and D set 1.
    /// </summary>
    protected internal int Q;
    protected internal string d;
    /// <summary>
    /// Key size. It is set only for WinZip or strong encryption, otherwise 0.
    /// </summary>
    protected internal uint fje;
    protected internal bool fjf;
    protected internal int S;
    protected internal string fjg;
    protected internal System.DateTime fjh;
    /// <summary>
    /// Data source, limited by k to 0, 1 or 2.
    /// </summary>
    protected internal int X;
    /// <summary>
    /// Action, limited by e to 0–5. The constructor sets 1.
    /// </summary>
    protected internal int P;
    /// <summary>
    /// Attribute text in the form produced by s and read back by q.
    /// </summary>
    protected internal string B;
    protected internal bool fji;
    protected internal bool fjj;
    /// <summary>
    /// Set true by every loader. It blocks renaming and date changes, and makes v mark the entry
    /// with action 3 instead of removing it.
    /// </summary>
    protected internal bool V;
    /// <summary>
    /// Builds B from a ZIP entry. For compatibility 0, set flags are joined with ';' and the last
    /// ';' is cut: readonly plus archive gives "dos:readonly;archive", and no flags leaves "dos:".
    /// Compatibility 3 gives "unix:" plus ten characters, such as "unix:drwxr-xr-x". Any other
    /// value leaves B empty.
    /// </summary>
    protected internal void s( SBArcZip.TElZipArchiveDirectoryEntry entry)
    {
    this.B = "";
    if ( entry.FileAttributesCompatibility == 0)
    {
        {
            this.B = "dos:";
            if (  entry.Attributes.ReadOnly )
                this.B += "readonly;";
            if (  entry.Attributes.Hidden )
                this.B += "hidden;";
            if (  entry.Attributes.System )
                this.B += "system;";
            if (  entry.Attributes.VolumeLabel )
                this.B += "volumeLabel;";
            if (  entry.Attributes.Directory )
                this.B += "directory;";
            if (  entry.Attributes.Archive )
                this.B += "archive;";
            if ( this.B.Length > 4 )
            {
                {
                    this.B = SBStrUtils.__Global.StringSubstring( this.B, 0, this.B.Length - 1);
                }

            }

        }

    }
    else
    {
        {
            if ( entry.FileAttributesCompatibility == 3)
            {
                {
                    this.B = "unix:";
                    if ( entry.UnixAttributes.FileType == SBArcZip.TSBZipUnixFileType.uftDirectory )
                        this.B += "d";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.OwnerRead )
                        this.B += "r";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.OwnerWrite )
                        this.B += "w";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.OwnerExecute )
                        this.B += "x";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.GroupRead )
                        this.B += "r";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.GroupWrite )
                        this.B += "w";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.GroupExecute )
                        this.B += "x";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.OtherRead )
                        this.B += "r";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.OtherWrite )
                        this.B += "w";
                    else
                        this.B += "-";
                    if (  entry.UnixAttributes.OtherExecute )
                        this.B += "x";
                    else
                        this.B += "-";
                }

            }

        }
    }
}
/// <summary>
/// Writes B back to an entry; an empty value returns early. Text starting with "dos:" clears all
/// six flags, turns ',', space, ':', CR and LF into ';', and sets each flag named by a token.
/// Unknown tokens are ignored, and other prefixes leave the entry unchanged.
/// </summary>
protected internal void q( SBArcZip.TElZipArchiveDirectoryEntry entry)
{
string attr = ap.fh( this.B);
if ( string.IsNullOrEmpty( attr) )
    return ;
if ( SBStrUtils.__Global.StringStartsWith( attr, "dos:") )
{
    entry.FileAttributesCompatibility = 0;
    entry.Attributes.ReadOnly = false;
    entry.Attributes.Hidden = false;
    entry.Attributes.System = false;
    entry.Attributes.VolumeLabel = false;
    entry.Attributes.Directory = false;
    entry.Attributes.Archive = false;
    attr = ap.fC(attr,  ap.CS() + 4);
    attr = ap.fh(attr);
    attr =  SBStrUtils.__Global.StringReplace( attr, ",", ";");
    attr =  SBStrUtils.__Global.StringReplace( attr, " ", ";");
    attr =  SBStrUtils.__Global.StringReplace( attr, ":", ";");
    attr =  SBStrUtils.__Global.StringReplace( attr, "\r", ";");
    attr =  SBStrUtils.__Global.StringReplace( attr, "\n", ";");
    string[] arr =  ap.h( attr, ';', true);
    {
        int count = arr != null ? arr.Length : 0;
        for ( int index = 0; index < count; index++ )
        {
            attr = ap.fh( arr[index]);
            if (  ap.LK( attr, "readonly") )
                entry.Attributes.ReadOnly = true;
            else
                if (  ap.LK( attr, "hidden") )
                    entry.Attributes.Hidden = true;
                else
                    if (  ap.LK( attr, "system") )
                        entry.Attributes.System = true;
                    else
                        if (  ap.LK( attr, "volumeLabel") )
                            entry.Attributes.VolumeLabel = true;
                        else
                            if (  ap.LK( attr, "directory") )
                                entry.Attributes.Directory = true;
                            else
                                if (  ap.LK( attr, "archive") )
                                    entry.Attributes.Archive = true;
        }
    }

}
else if ( SBStrUtils.__Global.StringStartsWith( attr, "unix:") )
{
    // Starts from a regular file with all nine permissions granted. Only a ten-character remainder
    // or a parsed number changes that.
    entry.FileAttributesCompatibility = 3;
    entry.UnixAttributes.FileType = SBArcZip.TSBZipUnixFileType.uftRegularFile;
    entry.UnixAttributes.OwnerRead = true;
    entry.UnixAttributes.OwnerWrite = true;
    entry.UnixAttributes.OwnerExecute = true;
    entry.UnixAttributes.GroupRead = true;
    entry.UnixAttributes.GroupWrite = true;
    entry.UnixAttributes.GroupExecute = true;
    entry.UnixAttributes.OtherRead = true;
    entry.UnixAttributes.OtherWrite = true;
    entry.UnixAttributes.OtherExecute = true;
    attr = ap.fC(attr,  ap.CS() + 5);
    attr = ap.fh(attr);
    if ( attr != null && attr.Length == 10 )
    {
        {
            // For a ten-character remainder, 'd' at the first position marks a directory. Each
            // following position grants its permission only when it holds the expected letter:
            // "-rw-r--r--" gives owner read and write, and group and other read only.
            if ( attr[ap.CS()] == 'd' )
                entry.UnixAttributes.FileType = SBArcZip.TSBZipUnixFileType.uftDirectory;
            entry.UnixAttributes.OwnerRead = attr[ap.CS() + 1] == 'r';
            entry.UnixAttributes.OwnerWrite = attr[ap.CS() + 2] == 'w';
            entry.UnixAttributes.OwnerExecute = attr[ap.CS() + 3] == 'x';
            entry.UnixAttributes.GroupRead = attr[ap.CS() + 4] == 'r';
            entry.UnixAttributes.GroupWrite = attr[ap.CS() + 5] == 'w';
            entry.UnixAttributes.GroupExecute = attr[ap.CS() + 6] == 'x';
            entry.UnixAttributes.OtherRead = attr[ap.CS() + 7] == 'r';
            entry.UnixAttributes.OtherWrite = attr[ap.CS() + 8] == 'w';
            entry.UnixAttributes.OtherExecute = attr[ap.CS() + 9] == 'x';
        }

    }
    else
    {
        {
            // Other text goes to ap.fI with -1 as the fallback. When the result is -1, the
            // defaults above remain.
            long num =  ap.fI(attr,  -1L);
            if ( num != -1 )
            {
                {
                    entry.UnixAttributes.RawAttributes = (uint)num;
                }

            }

        }

    }
}
}
/// <summary>
/// Copies ZIP metadata. Strong encryption fills in the algorithm name from dgo.Cf and the key
/// length only when StrongEncryptionInfoLoaded is true; otherwise d stays empty and fje stays 0.
/// </summary>
public void H( SBArcZip.TElZipArchiveDirectoryEntry entry)
{
dgN self = this;
this.fja = entry.Path;
this.fjb = entry.FileDateModified;
this.fjc = (long)entry.FileSize;
this.fjd = (long)entry.CompressedSize;
this.I = entry.IsDirectory;
this.d = "";
this.fje = 0u;
if ( !entry.Encrypted )
    this.Q = 1;
else
    if ( entry.WinZipEncryption )
    {
        {
            this.Q = 3;
            this.fje = entry.WinZipAesKeySize;
        }

    }
    else
        if ( entry.StrongEncryption )
        {
            {
                this.Q = 4;
                if ( entry.StrongEncryptionInfoLoaded )
                {
                    {
                        this.d = dgo.Cf( entry.StrongEncryptionInfo.EncryptionAlgorithm);
                        this.fje = entry.StrongEncryptionInfo.KeyLength;
                    }

                }
            }

        }
        else
        {
            {
                this.Q = 2;
            }
        }
this.fjf = entry.Signed;
this.S = entry.SignatureCount;
self.s(entry);
this.V = true;
}
/// <summary>
/// TAR entries carry no encryption or signature data. B is not touched.
/// </summary>
public void r( SBArcTar.TElTarArchiveDirectoryEntry entry)
{
this.fja = entry.Path;
this.fjb = entry.FileDateModified;
this.fjc = (long)entry.FileSize;
this.fjd = (long)entry.CompressedSize;
this.I = entry.IsDirectory;
this.Q = 1;
this.d = "";
this.fje = 0u;
this.fjf = false;
this.S = 0;
this.V = true;
}
public void A( SBArcGZip.TElGZipFileAttributes attributes)
{
this.fja = attributes.FileName;
this.fjb = attributes.ModifyTime;
this.fjc = (long)attributes.FileSize;
this.fjd = 0;
this.I = false;
this.Q = 1;
this.d = "";
this.fje = 0u;
this.fjf = false;
this.S = 0;
this.V = true;
}
/// <summary>
/// Derives the name from fileName. "data.txt.bz2" becomes "data.txt". "logs.bz2" becomes "logs" and
/// then "logs.extracted", because it has no extension. An empty name becomes "temp.extracted". fjb
/// and fjc keep their earlier values.
/// </summary>
public void D( SBArcBZip2.TElBZip2Reader reader, string fileName)
{
if ( SBStrUtils.__Global.StringIsEmpty( fileName) )
    this.fja = "temp.extracted";
else
{
    {
        int pos =  SBStrUtils.__Global.StringIndexOf(fileName, ".bz2");
        // pos > 0, so a name that begins with ".bz2" is kept whole.
        if ( pos > 0 )
            this.fja =  SBStrUtils.__Global.StringRemove(fileName, pos);
        else
            this.fja = fileName;
        if ( SBStrUtils.__Global.SBExtractFileExt( this.fja) == "" )
            this.fja += ".extracted";
    }

}
this.fjd = (long)reader.CompressedSize;
this.I = false;
this.Q = 1;
this.d = "";
this.fje = 0u;
this.fjf = false;
this.S = 0;
this.V = true;
}
/// <summary>
/// Returns true when X is not 0 and false when fjg is empty. Otherwise the result is true only when
/// fjh is after fjb.
/// </summary>
public bool D()
{
System.DateTime dtCreate = default(System.DateTime);
System.DateTime dtModify = default(System.DateTime);
System.DateTime dtAccess = default(System.DateTime);
bool result;
result = true;
if ( this.X != 0 )
    return result;
if ( SBStrUtils.__Global.StringIsEmpty( this.fjg) )
{
    {
        result = false;
        return result;
    }

}
// When fjh is empty, it is read from disk once. It is stored only when FileGetTimes returns 0, so
// after a failed read fjh stays empty for the comparison.
if ( SBDateUtils.__Global.IsEmptyDateTime( this.fjh) )
{
    {
        SBDiskFSAdapter.TElDiskFileSystemAdapter fs = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
        try {
            if ( fs.FileGetTimes( this.fjg, ref  dtCreate, ref  dtModify, ref  dtAccess) == 0 )
            {
                {
                    this.fjh =  dtModify;
                }

            }
        }
        finally {
            object tmp_2 =  fs;
            ap.fQ( ref  tmp_2);
            fs = (SBDiskFSAdapter.TElDiskFileSystemAdapter)tmp_2;
        }

    }

}
if ( !SBDateUtils.__Global.DateTimeAfter( this.fjh, this.fjb) )
    result = false;
return result;
}
/// <summary>
/// Entries loaded from an archive are marked with action 3. Others are removed from T, with T.P
/// held true during Remove so that e does not start its directory scan.
/// </summary>
public void v()
{
if ( this.V )
    this.P = 3;
else
{
    {
        if ( this.T != null )
        {
            {
                this.T.P = true;
                try {
                    this.T.Remove(this);
                }
                finally {
                    this.T.P = false;
                }
            }

        }
    }

}
}
public override ai fN()
{
return new dgN();
}
/// <summary>
/// Copies every field, including the owner T. Anything that is not a dgN first goes to ap.dL.
/// </summary>
public override void LQ( ai Info)
{
if ( !(Info is dgN) )
    ap.dL();
this.T = (Info as dgN).T;
this.fja = (Info as dgN).fja;
this.fjb = (Info as dgN).fjb;
this.fjc = (Info as dgN).fjc;
this.fjd = (Info as dgN).fjd;
this.I = (Info as dgN).I;
this.Q = (Info as dgN).Q;
this.d = (Info as dgN).d;
this.fje = (Info as dgN).fje;
this.fjf = (Info as dgN).fjf;
this.S = (Info as dgN).S;
this.fjg = (Info as dgN).fjg;
this.fjh = (Info as dgN).fjh;
this.X = (Info as dgN).X;
this.P = (Info as dgN).P;
this.B = (Info as dgN).B;
this.fji = (Info as dgN).fji;
this.fjj = (Info as dgN).fjj;
this.V = (Info as dgN).V;
}
public string U()
{
return  SBStrUtils.__Global.ZipPathCutLastComponent( this.fja);
}
public string H()
{
return  SBStrUtils.__Global.ZipPathLastComponent( this.fja);
}
/// <summary>
/// Renaming to the current last component, as compared by StringEquals with true, does nothing.
/// Otherwise the entry is refused if V is set, or the new name is joined to the directory part from
/// U.
/// </summary>
public void c( string name)
{
dgN self = this;
if (  !SBStrUtils.__Global.StringEquals( name, self.H(), true) )
{
    if ( this.V )
        ap.LS(1048580, "Cannot modify file in archive");
    else
        this.fja =  SBStrUtils.__Global.ZipPathConcatenate( self.U(), name);
}
}
public string o()
{
return this.fja;
}
public string p()
{
return  ap.fN( this.fjb);
}
/// <summary>
/// Loaded entries refuse a date change. Other entries parse the text with ap.fy.
/// </summary>
public void x( string value)
{
if ( this.V )
    ap.LS(1048580, "Cannot modify file in archive");
else
    this.fjb =  ap.fy(value);
}
public long F()
{
return this.fjc;
}
public long n()
{
return this.fjd;
}
public bool c()
{
return this.I;
}
public bool Y()
{
return ( !this.V );
}
public int t()
{
return this.Q;
}
public string l()
{
return this.d;
}
/// <summary>
/// Casts the uint key size to int, so values above int.MaxValue would turn negative.
/// </summary>
public int z()
{
return  (  int)this.fje;
}
public bool ja()
{
return this.fjf;
}
public int jj()
{
return this.S;
}
public string jD()
{
return this.fjg;
}
public void l( string path)
{
this.fjg = path;
}
public int jM()
{
return this.X;
}
/// <summary>
/// Only 0, 1 and 2 pass the switch. Any other value reaches the "Unsupported source" call before X
/// is assigned.
/// </summary>
public void k( [ aH("FileDataSource")]int source)
{
    switch ( source ) {
case 0:
    case 1:
    case 2:
    {
    {
        break;
    }

}
default:
    {
    {
        ap.LS(40894468, "Unsupported source");
    }
    break;
}
}
this.X = source;
}
public int jX()
{
return this.P;
}
public void e( [ aH("ArchiveActionType")]int action)
{
    switch ( action ) {
case 0:
    case 1:
    case 2:
    case 3:
    case 4:
    case 5:
    {
    {
        break;
    }

}
default:
    {
    {
        ap.LS(40894469, "Unsupported action");
    }
    break;
}
}
// When fji is set, fjj true rejects actions 0–3. fjj false rejects 4 and 5, and also rejects 1–3
// for an entry that was not loaded (V false). For example, fji true, fjj false, V false and action
// 2 is rejected, while action 0 is allowed.
if ( this.fji )
    if ( ( this.fjj && ( action == 0 || action == 1 || action == 2 || action == 3 ) )
        || ( !this.fjj && ( action == 4 || action == 5 ) )
        || ( !this.fjj && !this.V && ( action == 1 || action == 2 || action == 3 ) ) )
        ap.LS(40894469, "Unsupported action");
if ( this.P != action )
{
    {
        this.P = action;
        // Setting action 3 on a directory cascades to every entry in T whose path starts with the
        // normalized directory path plus "\\". The cascade is skipped while T.P is true.
        if ( action == 3 && this.I && this.T != null )
        {
            {
                if ( this.T.P )
                    return ;
                int i = 0;
                while ( i < this.T.get_Count() )
                {
                    if (  SBStrUtils.__Global.StringStartsWith( this.T.k(i).jv(),  SBStrUtils.__Global.ZipPathNormalizeSlashes( this.fja + "\\")) )
                    {
                        {
                            // An entry without V removes itself in v, so j steps back and the
                            // following i++ revisits the same index, which now holds the next
                            // entry. For example, at i=2, j=1 and the loop returns to 2. An entry
                            // with V stays in place, so the loop moves past it.
                            int j = i;
                            if ( !this.T.k(i).V )
                                j--;
                            this.T.k(i).v();
                            i = j;
                        }

                    }
                    i++;
                }
            }

        }
    }

}
}
public string jW()
{
return this.B;
}
public void D( string value)
{
this.B = value;
}
/// <summary>
/// A new entry has V false, so it can be renamed and redated. Its action is 1 and its dates are
/// empty.
/// </summary>
public dgN()
{
this.T = null;
this.fja = "";
this.fjb =  SBDateUtils.__Global.EmptyDateTime();
this.fjc = 0;
this.fjd = 0;
this.I = false;
this.Q = 0;
this.d = "";
this.fje = 0u;
this.fjf = false;
this.S = 0;
this.fjg = "";
this.B = "";
this.fjh =  SBDateUtils.__Global.EmptyDateTime();
this.X = 0;
this.P = 1;
this.fji = false;
this.fjj = false;
this.V = false;
}
public override void fy()
{
base.fy();
}
/// <summary>
/// jv, jU, jS, jE, jK, jI and jH return the same values as o, U, H, p, F, c and Y. The directory
/// scan in e reads child paths through jv.
/// </summary>
public string jv()
{
dgN self = this;
return self.o();
}
public string jU()
{
dgN self = this;
return self.U();
}
public string jS()
{
dgN self = this;
return self.H();
}
public string jE()
{
dgN self = this;
return self.p();
}
public long jK()
{
dgN self = this;
return self.F();
}
public bool jI()
{
dgN self = this;
return self.c();
}
public bool jH()
{
dgN self = this;
return self.Y();
}
[ aH("ArchiveEncryptionType")]
public int a
{
get {
dgN self = this;
return self.t();
}
}
public string jp()
{
dgN self = this;
return self.jD();
}
public void Y( string value)
{
dgN self = this;
self.l(value);
}
/// <summary>
/// Assigning this property goes through k, so the 0–2 limit applies.
/// </summary>
[ aH("FileDataSource")]
public int L
{
get {
dgN self = this;
return self.jM();
}
set {
dgN self = this;
self.k(value);
}
}
/// <summary>
/// Assigning this property goes through e, so the fji/fjj rules and the directory cascade apply.
/// </summary>
[ aH("ArchiveActionType")]
public int f
{
get {
dgN self = this;
return self.jX();
}
set {
dgN self = this;
self.e(value);
}
}
}

}
