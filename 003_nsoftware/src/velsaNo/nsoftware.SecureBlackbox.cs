/*
 * Checks the signatures in an input file, stream or byte array with
 * SBAuthenticode.TTalveLixManager and keeps the results for the caller to read. JUq.s opens the
 * input and walks each signature. For each one it copies the signature data into a JUw, optionally
 * checks the signer's certificate chain and any timestamp with a TElX509CertificateValidator, and
 * collects certificates and checksums. Every callback from the validator, TLS and PKI helpers is
 * forwarded to the owning JUt only when the component passed to the constructor is a JUT. JUc is a
 * collection whose items are created as JUw, and JUq.sH is a singleton factory for JUq. The
 * attributed classes at the end have no members and only carry a name through the ai attribute.
 */
namespace velsaNo {
/// <summary>
/// Per-signature result record: LoadFromSignature fills it from a library signature object, and
/// JUq.s then writes the chain result, details, log and validated signing time into its fields
/// directly.
/// </summary>
public class JUw : aw {
/// <summary>
/// This and chainValidationResult keep their reset values (0 and 3) unless JUq.s runs chain
/// validation for this signature.
/// </summary>
protected internal int chainValidationDetails;
protected internal int chainValidationResult;
protected internal System.DateTime claimedSigningTime;
protected internal System.String description;
protected internal int errorCode;
protected internal System.String errorMessage;
protected internal System.String fileHashAlgorithm;
protected internal System.String hashAlgorithm;
protected internal byte[] signatureBytes;
protected internal int signatureValidity;
protected internal SBPKCS7Utils.TElPKCS7Issuer signer;
protected internal int statementType;
protected internal System.String url;
/// <summary>
/// Set only by JUq.s, from the timestamp's SigningTime, when that timestamp's Validity equals 1;
/// otherwise it keeps the value from ResetFields.
/// </summary>
protected internal System.DateTime validatedSigningTime;
protected internal System.String validationLog;
/// <summary>
/// Copies the signer's own data but leaves the chain fields, validatedSigningTime and validationLog
/// untouched, so JUq.s must fill those afterwards; signer must already exist, which the constructor
/// ensures.
/// </summary>
protected internal void LoadFromSignature(SBAuthenticode.TTalveLixSignature source) {
this.claimedSigningTime = SBDateUtils.__Global.DateTimeClone(source.SigningTime);
description = source.Description;
errorCode = source.ErrorCode;
errorMessage = source.ErrorMessage;
// The file digest goes through GetDigestAlgorithm before the name conversion, while the signature
// digest on the next line is converted directly.
fileHashAlgorithm = JfV.kU(SBAuthenticode.__Global.GetDigestAlgorithm(source.FileDigestAlgorithm));
hashAlgorithm = JfV.kU(source.SignatureDigestAlgorithm);
signatureBytes = SBBufferUtils.__Global.CloneArray(source.SignatureValue);
signatureValidity = JTa.M(source.Validity);
statementType = (int)source.StatementType;
url = source.URL;
signer.Assign(source.Signer);
}
/// <summary>
/// Restores defaults in place, without reallocating signer. signatureValidity starts at 1, and
/// JUq.s treats any nonzero value as invalid when it clears allSignaturesValid.
/// </summary>
protected internal void ResetFields() {
chainValidationDetails = 0;
chainValidationResult = 3;
validationLog = "";
this.claimedSigningTime = aT.a();
description = aT.e();
errorCode = 0;
errorMessage = aT.e();
fileHashAlgorithm = aT.e();
hashAlgorithm = aT.e();
signatureBytes = aT.P();
signatureValidity = 1;
statementType = 0;
url = aT.e();
validatedSigningTime = aT.a();
validationLog = aT.e();
// signer is reset rather than replaced, so it must have been created before this runs, as the
// constructor does.
signer.Reset();
}
/// <summary>
/// Copies another record into this one; a null source resets this record instead. Dates are cloned,
/// the byte array goes through aT.qd, strings are shared because they are immutable, and signer
/// takes the source's data through Assign, so the two records never share a signer object.
/// </summary>
public override void ES(aw source) {
JUw self = this;
if (source == null) {
self.ResetFields();
return;
}
if (!(source is JUw)) aT.c();
base.ES(source);
chainValidationDetails = ((JUw)source).chainValidationDetails;
chainValidationResult = ((JUw)source).chainValidationResult;
this.claimedSigningTime = SBDateUtils.__Global.DateTimeClone(((JUw)source).claimedSigningTime);
description = ((JUw)source).description;
errorCode = ((JUw)source).errorCode;
errorMessage = ((JUw)source).errorMessage;
fileHashAlgorithm = ((JUw)source).fileHashAlgorithm;
hashAlgorithm = ((JUw)source).hashAlgorithm;
signatureBytes = aT.qd(((JUw)source).signatureBytes);
signatureValidity = ((JUw)source).signatureValidity;
statementType = ((JUw)source).statementType;
url = ((JUw)source).url;
validatedSigningTime = SBDateUtils.__Global.DateTimeClone(((JUw)source).validatedSigningTime);
validationLog = ((JUw)source).validationLog;
signer.Assign(((JUw)source).signer);
}
/// <summary>
/// Factory used where a new, empty instance of the same record type is needed, such as the item
/// factory in JUc.
/// </summary>
public override aw xV() {
return new JUw();
}
/// <summary>
/// signer is created before ResetFields because ResetFields calls signer.Reset.
/// </summary>
public JUw() {
JUw self = this;
signer = new SBPKCS7Utils.TElPKCS7Issuer();
self.ResetFields();
}
/// <summary>
/// The signer is handed to aT.j and the result stored back before the base class handles its own
/// part.
/// </summary>
public override void xC() {
object obj = signer;
aT.j(ref obj);
signer = (SBPKCS7Utils.TElPKCS7Issuer)obj;
base.xC();
}
public int q() {
	return chainValidationDetails;
}
public int I() {
	return chainValidationResult;
}
/// <summary>
/// The date getters return aT.U's string form of the stored DateTime, not the DateTime itself.
/// </summary>
public System.String Y() {
	return aT.U(this.claimedSigningTime);
}
public System.String b() {
	return description;
}
public int K() {
	return errorCode;
}
public System.String a() {
	return errorMessage;
}
public System.String w() {
	return fileHashAlgorithm;
}
public System.String G() {
	return hashAlgorithm;
}
public byte[] n() {
	return signatureBytes;
}
public int R() {
	return signatureValidity;
}
public int v() {
	return statementType;
}
public System.String f() {
	return url;
}
public System.String e() {
	return aT.U(validatedSigningTime);
}
public System.String c() {
	return validationLog;
}
}
/// <summary>
/// The list type whose xg produces JUw items and whose xy produces another JUc, so the base class
/// builds both items and copies of the list through these overrides.
/// </summary>
public class JUc : ac, System.Collections.IList {
public override ac xy() {
return new JUc();
}
public override aw xg() {
return new JUw();
}
public JUc() {
}
public override void xC() {
base.xC();
}
}
public class JUq : za {
/// <summary>
/// Set only when the constructor's component is a JUT; when it is null, every On* handler below
/// returns without forwarding and leaves its flags as they were.
/// </summary>
protected JUT owner;
protected int actualChecksum;
protected bool allSignaturesValid;
protected JJN certificates;
protected JJc crls;
protected JJq ocsps;
protected byte[] inputBytes;
protected System.String inputFile;
protected System.IO.Stream inputStream;
protected System.String stringProperty;
protected JUw signature;
protected bool isSigned;
protected br firstExtraList;
protected JJP signingCertificate;
protected int specifiedChecksum;
protected JJP timestampCertificate;
protected lN timestamp;
protected br secondExtraList;
protected JJN usedCertificates;
protected System.DateTime validationMoment;
/// <summary>
/// Passed to manager.BufferSize on each run; ResetState sets it to 1048576 bytes (1 MiB).
/// </summary>
protected int bufferSize;
/// <summary>
/// When true, s calls sig.Validate explicitly for each signature the host chose to validate, and
/// actualChecksum is read only in that case.
/// </summary>
protected bool delayVerification;
protected int signatureCount;
protected System.String tempPath;
protected SBCertValidator.TElX509CertificateValidator validator;
protected Yq pkiHelper;
/// <summary>
/// Replaces pkiHelper with a freshly wired one and clears all results. An existing helper's
/// validator is released first, because ReleaseValidator goes through pkiHelper and must run before
/// the helper is replaced.
/// </summary>
private void ResetState() {
JUq self = this;
object obj;
if (pkiHelper != null) {
self.ReleaseValidator();
obj = pkiHelper;
aT.j(ref obj);
pkiHelper = (Yq)obj;
}
pkiHelper = new Yq();
pkiHelper.Y(new YP(OnTLSCertValidate));
pkiHelper.X(new YN(OnTLSHandshake));
pkiHelper.t(new Yw(OnTLSEstablished));
pkiHelper.n(new Yc(OnTLSShutdown));
pkiHelper.e(new YT(OnTLSCertNeeded));
// OnChainActivity is passed to both kr and kO, and the compiler picks the overload matching each
// delegate type: the five-argument one forwards to FireChainElementDownload, the four-argument one
// to FireChainValidationProgress.
pkiHelper.U().ku(new JJb(OnChainElementNeeded));
pkiHelper.U().kr(new JJY(OnChainActivity));
pkiHelper.U().kO(new JJl(OnChainActivity));
pkiHelper.U().kA(new JJG(OnError));
pkiHelper.U().kV(new JJo(OnTLSHandshake));
pkiHelper.U().kC(new JJX(OnTLSEstablished));
pkiHelper.U().ky(new JJa(OnTLSShutdown));
pkiHelper.U().kg(new JJz(OnTLSCertNeeded));
// The lists must already exist; the constructor creates them before calling this method.
certificates.Clear();
crls.Clear();
ocsps.Clear();
usedCertificates.Clear();
firstExtraList.Clear();
secondExtraList.Clear();
inputStream = null;
obj = signature;
aT.j(ref obj);
signature = (JUw)obj;
obj = signingCertificate;
aT.j(ref obj);
signingCertificate = (JJP)obj;
obj = timestamp;
aT.j(ref obj);
timestamp = (lN)obj;
obj = timestampCertificate;
aT.j(ref obj);
timestampCertificate = (JJP)obj;
actualChecksum = 0;
inputFile = "";
validationMoment = aT.a();
isSigned = false;
allSignaturesValid = false;
specifiedChecksum = 0;
bufferSize = 1048576;
tempPath = "";
stringProperty = "";
signatureCount = 0;
}
/// <summary>
/// Creates the validator for one run of s and hands it to pkiHelper and pkiHelper.U(). If any step
/// throws, the partial setup is released before the exception is rethrown.
/// </summary>
protected void SetupValidator() {
JUq self = this;
try {
pkiHelper.e();
validator = new SBCertValidator.TElX509CertificateValidator();
pkiHelper.v(validator);
pkiHelper.U().kJ(validator);
} catch (System.Exception) {
self.ReleaseValidator();
throw;
}
}
/// <summary>
/// Undoes SetupValidator in reverse: it detaches the validator from pkiHelper.U(), passes it
/// through aT.j, then calls pkiHelper.kr.
/// </summary>
protected void ReleaseValidator() {
pkiHelper.U().kE(validator);
object obj = validator;
aT.j(ref obj);
validator = (SBCertValidator.TElX509CertificateValidator)obj;
pkiHelper.kr();
}
protected void OnChainValidated(SBRDN.TElRelativeDistinguishedName subjectRDN, int validationResult, int validationDetails) {
if (owner == null) return;
owner.FireChainValidated(subjectRDN.SaveToDNString(), validationResult, validationDetails);
}
protected void OnSignatureValidated(SBPKCS7Utils.TElPKCS7Issuer issuer, int validationResult) {
if (owner == null) return;
owner.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, validationResult);
}
protected void OnTimestampValidated(SBPKCS7Utils.TElPKCS7Issuer issuer, System.DateTime time, int validationResult) {
// The two trailing zeros are fixed arguments passed to FireTimestampValidated.
if (owner != null) owner.FireTimestampValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, aT.U(time), validationResult, 0, 0);
}
protected void OnTLSCertValidate(System.String serverHost, System.String serverIP, bool[] accept) {
if (owner == null) return;
owner.FireTLSCertValidate(serverHost, serverIP, accept);
}
protected void OnChainElementNeeded(int kind, System.String certRDN, System.String cacheFilename) {
if (owner == null) return;
owner.FireChainElementNeeded(kind, certRDN, cacheFilename);
}
protected void OnChainActivity(int kind, System.String certRDN, System.String caCertRDN, System.String location, int[] action) {
if (owner == null) return;
owner.FireChainElementDownload(kind, certRDN, caCertRDN, location, action);
}
protected void OnChainActivity(System.String eventKind, System.String certRDN, System.String caCertRDN, int[] action) {
if (owner == null) return;
owner.FireChainValidationProgress(eventKind, certRDN, caCertRDN, action);
}
protected void OnError(int errorCode, System.String description) {
if (owner == null) return;
owner.FireError(errorCode, description);
}
protected void OnTLSHandshake(System.String host, bool[] abort) {
if (owner == null) return;
owner.FireTLSHandshake(host, abort);
}
protected void OnTLSEstablished(System.String host, System.String version, System.String ciphersuite, byte[] connectionId, bool[] abort) {
if (owner == null) return;
owner.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
}
protected void OnTLSShutdown(System.String host) {
if (owner == null) return;
owner.FireTLSShutdown(host);
}
/// <summary>
/// The owner is notified first, if there is one. The copy below runs even without an owner: each
/// certificate in pkiHelper.f() is added, with true, to pkiHelper.U().P(). For example, a count of
/// 3 gives last 2, raised to 3, so index takes 0, 1 and 2; a count of 0 skips the loop.
/// </summary>
protected void OnTLSCertNeeded(System.String host, System.String caNames) {
if (owner != null) owner.FireTLSCertNeeded(host, caNames);
int last = pkiHelper.f().get_Count() - 1;
int index = 0;
if (index <= last) {
last++;
do {
pkiHelper.U().P().Add(((SBX509.TElX509Certificate)pkiHelper.f().Y(index).sT()), true);
index++;
} while (index != last);
}
}
/// <summary>
/// The ref flags go to the owner wrapped by aT.qg, and the values read back with aT.qm are stored
/// into the ref parameters, so the host's choice reaches s. Without an owner both flags stay true.
/// </summary>
protected void OnSignatureFound(SBPKCS7Utils.TElPKCS7Issuer issuer, bool certFound, ref bool validateSignature, ref bool validateChain) {
if (owner == null) return;
bool[] signatureFlag = aT.qg(validateSignature);
bool[] chainFlag = aT.qg(validateChain);
owner.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certFound, signatureFlag, chainFlag);
validateSignature = aT.qm(signatureFlag);
validateChain = aT.qm(chainFlag);
}
protected void OnTimestampFound(SBPKCS7Utils.TElPKCS7Issuer issuer, bool certFound, ref bool validateTimestamp, ref bool validateChain) {
if (owner == null) return;
bool[] timestampFlag = aT.qg(validateTimestamp);
bool[] chainFlag = aT.qg(validateChain);
owner.FireTimestampFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, certFound, timestampFlag, chainFlag);
validateTimestamp = aT.qm(timestampFlag);
validateChain = aT.qm(chainFlag);
}
/// <summary>
/// Reads a named setting. Names that pkiHelper.xr accepts are answered by the helper first, so they
/// shadow the local names; unknown names go to the base class.
/// </summary>
protected override System.String EQ(System.String name) {
if (pkiHelper.xr(name)) return pkiHelper.xO(name); else if (aT.EW(name, "BufferSize")) return xT().xA((System.Int64)bufferSize); else if (aT.EW(name, "DelayVerification")) return xT().xA(delayVerification); else if (aT.EW(name, "TempPath")) return xT().xA(tempPath); else if (aT.EW(name, "SignatureCount")) return xT().xA((System.Int64)signatureCount); else return base.EQ(name);
}
protected override void S(System.String name, System.String value) {
// SignatureCount has no branch here and falls through to base.S, so it can be read through EQ but
// not set through this method.
if (pkiHelper.xr(name)) pkiHelper.EA(name, value); else if (aT.EW(name, "BufferSize")) bufferSize = xT().K(value); else if (aT.EW(name, "DelayVerification")) delayVerification = xT().q(value); else if (aT.EW(name, "TempPath")) tempPath = xT().L(value); else base.S(name, value);
}
/// <summary>
/// Runs the base reset before ResetState, so the helper and the result state are rebuilt
/// afterwards.
/// </summary>
protected override void xN() {
JUq self = this;
base.xN();
self.ResetState();
}
/// <summary>
/// The object fields are nulled and the lists created before ResetState, because ResetState clears
/// those lists and passes the object fields through aT.j.
/// </summary>
public JUq(System.Object component, System.Object data) : base(component, data) {
JUq self = this;
if (component is JUT) owner = (JUT)component;
pkiHelper = null;
signature = null;
signingCertificate = null;
timestamp = null;
timestampCertificate = null;
certificates = new JJN();
crls = new JJc();
ocsps = new JJq();
firstExtraList = new br();
secondExtraList = new br();
usedCertificates = new JJN();
self.ResetState();
Jfd.e().X();
}
/// <summary>
/// ReleaseValidator runs first, while pkiHelper still exists; pkiHelper itself is disposed of late
/// and the base class last.
/// </summary>
public override void xC() {
JUq self = this;
self.ReleaseValidator();
object obj = certificates;
aT.j(ref obj);
certificates = (JJN)obj;
obj = crls;
aT.j(ref obj);
crls = (JJc)obj;
obj = ocsps;
aT.j(ref obj);
ocsps = (JJq)obj;
obj = signature;
aT.j(ref obj);
signature = (JUw)obj;
obj = signingCertificate;
aT.j(ref obj);
signingCertificate = (JJP)obj;
obj = timestamp;
aT.j(ref obj);
timestamp = (lN)obj;
obj = timestampCertificate;
aT.j(ref obj);
timestampCertificate = (JJP)obj;
obj = usedCertificates;
aT.j(ref obj);
usedCertificates = (JJN)obj;
obj = pkiHelper;
aT.j(ref obj);
pkiHelper = (Yq)obj;
obj = firstExtraList;
aT.j(ref obj);
firstExtraList = (br)obj;
obj = secondExtraList;
aT.j(ref obj);
secondExtraList = (br)obj;
base.xC();
}
/// <summary>
/// Verifies the configured input and fills every result field. The method requires exactly one of
/// an input file or an input stream, or a byte array when neither is set.
/// </summary>
public void s() {
JUq self = this;
bool noInput;
// noInput is true only when there is no file, no stream and no bytes: aT.a(inputFile) holds,
// inputStream is null, and inputBytes is null or empty.
if (!aT.a(inputFile) ? false : inputStream == null) {
byte[] bytes = inputBytes;
int byteCount;
if (bytes != null) byteCount = bytes.Length; else 
byteCount = 0;
noInput = byteCount == 0;
} else 
noInput = false;
if (noInput) aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
// A file together with a stream is rejected. Bytes together with a file are not rejected; the file
// is used and the bytes are ignored.
if (aT.a(inputFile) ? false : !(inputStream == null)) aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
if (aT.a(inputFile) ? false : !System.IO.File.Exists(inputFile)) aT.Ed(28311553, "The input file does not exist");
// Results from an earlier call are cleared here. allSignaturesValid starts true and is only ever
// lowered inside the loop.
allSignaturesValid = true;
actualChecksum = 0;
certificates.Clear();
crls.Clear();
ocsps.Clear();
signatureCount = 0;
isSigned = false;
specifiedChecksum = 0;
usedCertificates.Clear();
System.IO.Stream stream = null;
// With no file, a stream is built from inputBytes when inputStream is null; otherwise the caller's
// stream is used and any bytes are ignored.
if (aT.a(inputFile)) if (inputStream == null) stream = zq.a(inputBytes); else 
stream = inputStream;
SBAuthenticode.TTalveLixManager manager;
int lastIndex, index;
object obj;
try {
manager = new SBAuthenticode.TTalveLixManager();
try {
manager.BufferSize = bufferSize;
manager.DelayValidation = delayVerification;
try {
// If Open throws, the exception goes to zq.kW. If that returns, isSigned stays false from the
// reset above, and the method leaves at the isSigned check after reading specifiedChecksum.
if (!aT.a(inputFile)) isSigned = manager.Open(inputFile); else isSigned = manager.Open(stream);
signatureCount = manager.SignatureCount;
} catch (System.Exception ex) {
zq.kW(ex);
}
try {
specifiedChecksum = (int)manager.SpecifiedChecksum;
self.U(0, "AuthenticodeVerifier.Manager", manager);
// This return comes before SetupValidator and before the try that releases the validator, so
// ReleaseValidator is skipped, while manager.Close, the manager cleanup and the stream cleanup
// still run.
if (!isSigned) return;
self.SetupValidator();
try {
// Same counting idiom as OnTLSCertNeeded: it processes indexes 0 to SignatureCount - 1 and nothing
// when the count is 0.
lastIndex = manager.SignatureCount - 1;
index = 0;
if (index <= lastIndex) {
lastIndex++;
do {
// Each pass disposes of the previous pass's objects, so after the loop these fields describe only
// the last signature processed.
obj = signature;
aT.j(ref obj);
signature = (JUw)obj;
obj = signingCertificate;
aT.j(ref obj);
signingCertificate = (JJP)obj;
obj = timestamp;
aT.j(ref obj);
timestamp = (lN)obj;
obj = timestampCertificate;
aT.j(ref obj);
timestampCertificate = (JJP)obj;
pkiHelper.s();
SBAuthenticode.TTalveLixSignature sig = manager[index];
self.U(0, "AuthenticodeVerifier.Signature", sig);
JfM.s(sig.Certificates, certificates, false);
bool validateSignature = true;
bool validateChain = true;
// The host may switch off signature or chain validation through this event. The certFound argument
// reflects whether this signature carries its signing certificate.
self.OnSignatureFound(sig.Signer, !(sig.SigningCertificate == null), ref validateSignature, ref validateChain);
if (!delayVerification ? false : validateSignature) {
sig.Validate();
actualChecksum = (int)manager.ActualChecksum;
}
// Declining signature validation marks the whole result invalid and skips this signature's record,
// chain check and timestamp handling, since they all sit in the else branch.
if (!validateSignature) allSignaturesValid = false; else {
signature = new JUw();
signature.LoadFromSignature(sig);
if (sig.SigningCertificate != null) {
signingCertificate = new JJP();
sig.SigningCertificate.Clone(((SBX509.TElX509Certificate)signingCertificate.sT()), false);
}
self.OnSignatureValidated(sig.Signer, signature.signatureValidity);
if (signature.signatureValidity != 0) allSignaturesValid = false;
System.DateTime validationTime;
SBX509.TSBCertificateValidity validity;
int reason;
if (!validateChain ? false : !(sig.SigningCertificate == null)) {
self.U(0, "AuthenticodeVerifier.BeforeSignatureChainValidate.Validator", validator);
// The chain is checked at validationMoment when aT.q(validationMoment) is false. Otherwise it is
// checked at the timestamp's SigningTime if a timestamp exists with Validity 1, and at the current
// UTC time if not. For example, with no moment set and a timestamp of Validity 1 signed at T, the
// chain is checked at T.
if (!aT.q(validationMoment)) validationTime = validationMoment; else if (sig.Timestamp == null ? false : (int)sig.Timestamp.Validity == 1) validationTime = sig.Timestamp.SigningTime; else 
validationTime = SBDateUtils.__Global.DateTimeUtcNow();
// Seeded so that validity and reason have defined values before Validate writes them back.
validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
reason = 0;
validator.Validate(sig.SigningCertificate, sig.Certificates, false, validationTime, ref validity, ref reason);
// The raw validity and reason are converted and routed through pkiHelper, and the signature record
// reads its chain result, details and log back from the helper.
pkiHelper.UX(JfV.X(validity));
pkiHelper.UW(JfV.M(reason));
pkiHelper.Ue(validator.InternalLogger.Log.Text);
signature.chainValidationResult = pkiHelper.kP();
signature.chainValidationDetails = pkiHelper.ka();
signature.validationLog = pkiHelper.kU();
JfM.s(validator.UsedCertificates, usedCertificates, false);
self.OnChainValidated(sig.SigningCertificate.SubjectRDN, pkiHelper.kP(), pkiHelper.ka());
}
if (sig.Timestamp != null) {
self.U(0, "AuthenticodeVerifier.Timestamp", sig.Timestamp);
// Both flags are reset to true so that the host's answers about the signature do not carry over to
// the timestamp.
validateSignature = true;
validateChain = true;
self.OnTimestampFound(sig.Timestamp.Signer, !(sig.Timestamp.SigningCertificate == null), ref validateSignature, ref validateChain);
if (validateSignature) {
timestamp = new lN();
timestamp.JM(JfV.kU(sig.Timestamp.SignatureDigestAlgorithm));
timestamp.G(sig.Timestamp.SigningTime);
timestamp.L = JTa.c(sig.Timestamp.TimestampType);
timestamp.J = JTa.M(sig.Timestamp.Validity);
timestamp.J = JTa.M(sig.Timestamp.Validity);
if ((int)sig.Timestamp.Validity == 1) signature.validatedSigningTime = sig.Timestamp.SigningTime;
if (sig.Timestamp.SigningCertificate != null) {
timestampCertificate = new JJP();
sig.Timestamp.SigningCertificate.Clone(((SBX509.TElX509Certificate)timestampCertificate.sT()), false);
}
self.OnTimestampValidated(sig.Timestamp.Signer, sig.Timestamp.SigningTime, timestamp.J);
// The timestamp's chain is checked at its own SigningTime, not at validationMoment. Its result
// reaches only the OnChainValidated event and is stored in no field.
if (!validateChain ? false : sig.Timestamp.SigningCertificate != null) {
self.U(0, "AuthenticodeVerifier.BeforeTimestampChainValidate.Validator", validator);
validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
reason = 0;
validator.Validate(sig.Timestamp.SigningCertificate, sig.Certificates, false, sig.Timestamp.SigningTime, ref validity, ref reason);
JfM.s(validator.UsedCertificates, usedCertificates, false);
self.OnChainValidated(sig.Timestamp.SigningCertificate.SubjectRDN, JfV.X(validity), JfV.M(reason));
}
}
}
}
index++;
} while (index != lastIndex);
}
} finally {
self.ReleaseValidator();
}
} finally {
manager.Close();
}
} finally {
obj = manager;
aT.j(ref obj);
manager = (SBAuthenticode.TTalveLixManager)obj;
}
} finally {
// Only a stream built here from inputBytes is disposed of; the caller's inputStream is left for
// the caller to manage.
if (stream != null && !(stream == inputStream)) {
obj = stream;
aT.j(ref obj);
stream = (System.IO.Stream)obj;
stream = null;
}
}
}
public int M() {
return actualChecksum;
}
public bool P() {
return allSignaturesValid;
}
/// <summary>
/// Many of the getters and setters below forward to pkiHelper instead of reading fields of JUq, so
/// their values follow that helper, which ResetState replaces.
/// </summary>
public JJN w() {
	return pkiHelper.M();
}
public JJN c() {
	return certificates;
}
public JJc q() {
	return crls;
}
public bool b() {
	return pkiHelper.kf();
}
public byte[] Y() {
	return inputBytes;
}
public System.String G() {
	return inputFile;
}
public System.IO.Stream o() {
	return inputStream;
}
public JJN X() {
	return pkiHelper.c();
}
public JJc a() {
	return ((JfJ)pkiHelper).L();
}
public JJq z() {
	return pkiHelper.X();
}
public JJq JU() {
	return ocsps;
}
public bool JJ() {
	return pkiHelper.v();
}
public System.String Jf() {
	return stringProperty;
}
public XM Jd() {
	return pkiHelper.ks();
}
public int Je() {
	return pkiHelper.h();
}
public JUw Js() {
	return signature;
}
public bool JH() {
	return isSigned;
}
public br JV() {
	return firstExtraList;
}
public JJP Ji() {
	return signingCertificate;
}
public Xq Jr() {
	return pkiHelper.ke();
}
public int JM() {
	return specifiedChecksum;
}
public lN Jk() {
	return timestamp;
}
/// <summary>
/// Reports only whether the last processed timestamp had a signing certificate copied.
/// </summary>
public bool JP() {
	return !(timestampCertificate == null);
}
public JJN JN() {
	return pkiHelper.f();
}
public JJN Jw() {
	return pkiHelper.n();
}
public Xa Jc() {
	return pkiHelper.ki();
}
public JJN JT() {
	return pkiHelper.j();
}
public JJP Jq() {
	return timestampCertificate;
}
public br Jb() {
	return secondExtraList;
}
public System.String JY() {
	return aT.U(validationMoment);
}
public void a(JJN value) {
pkiHelper.s(value);
}
public void X(bool value) {
pkiHelper.UU(value);
}
public void w(byte[] value) {
inputBytes = aT.qd(value);
}
public void M(System.String value) {
inputFile = value;
}
public void c(System.IO.Stream value) {
inputStream = value;
}
public void P(JJN value) {
((JfJ)pkiHelper).R(value);
}
public void j(JJc value) {
pkiHelper.Y(value);
}
public void U(JJq value) {
pkiHelper.o(value);
}
public void v(bool value) {
pkiHelper.UJ(value);
}
public void Y(System.String value) {
stringProperty = value;
}
public void D(int value) {
pkiHelper.z(value);
}
public void L(JJN value) {
pkiHelper.I(value);
}
public void z(JJN value) {
pkiHelper.P(value);
}
public void kI(System.String value) {
validationMoment = aT.e(value);
}
/// <summary>
/// EQ and S convert values through this shared converter instance.
/// </summary>
public override aN.sd xT() {
return JUq.sH.Instance;
}
/// <summary>
/// Factory that lets the base type create JUq by component and data; the static constructor builds
/// the single Instance once.
/// </summary>
public class sH : za.se {
internal static readonly JUq.sH Instance;
public sH() {
}
public override System.Type xH() {
return typeof(JUq);
}
static sH() {
Instance = new JUq.sH();
}
public override object p(object component, object data) {
return new JUq(component, data);
}
public override void xd() {
base.xd();
}
public override void xS() {
base.xS();
}
}
}
/// <summary>
/// Each of these classes has no members and only carries the name given in its ai attribute.
/// </summary>
[ai("ChainElementKind")]
public class JUb {
public JUb() {
}
}
[ai("ValidationEventAction")]
public class JUY {
public JUY() {
}
}
[ai("ChainValidity")]
public class JUl {
public JUl() {
}
}
[ai("CertificateValidityReason")]
public class JUG {
public JUG() {
}
}
[ai("SignatureValidity")]
public class JUo {
public JUo() {
}
}
[ai("CertStatus")]
public class JUX {
public JUX() {
}
}
[ai("RevocationReason")]
public class JUa {
public JUa() {
}
}
[ai("CertKeyUsage")]
public class JUz {
public JUz() {
}
}
[ai("CertFileFormat")]
public class JJU {
public JJU() {
}
}
[ai("NetscapeCertType")]
public class JJJ {
public JJJ() {
}
}
[ai("CertExtState")]
public class JJf {
public JJf() {
}
}
[ai("CrossCertificationValidationStrategy")]
public class JJd {
public JJd() {
}
}
[ai("WeakAlgorithmHandlingMode")]
public class JJe {
public JJe() {
}
}
[ai("AsyncSignMethod")]
public class JJs {
public JJs() {
}
}
[ai("QualifiedServiceStatus")]
public class JJH {
public JJH() {
}
}
[ai("ExternalCryptoMode")]
public class JJV {
public JJV() {
}
}
[ai("PKCS11SessionType")]
public class JJi {
public JJi() {
}
}
[ai("QualifiedStatementsType")]
public class JJr {
public JJr() {
}
}
[ai("CertTypes")]
public class JJM {
public JJM() {
}
}
[ai("PKISources")]
public class JJk {
public JJk() {
}
}
}
