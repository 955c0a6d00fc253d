/*
 * Opens or creates an ASiC container from a file name, a stream or a byte array, and lists its
 * archive entries. It gathers the CAdES, XAdES and timestamp signatures into a flat list of info
 * objects (K), validates them on demand, extracts files, and writes the container back to a file,
 * a stream or a byte array. RC starts an edit session and fills the lists; jp ends it and can save
 * first. Between the two, jL, t, jM and jt work on the open container. TU, TG, E and t walk
 * signatures and their entries in the same order, so a flat info index names the same entry in all
 * four. Per-call validation state lives in the flt helper, whose callbacks the constructor routes
 * to this class's virtual hooks.
 */
namespace sbx220k {
public class bVq: Hu {
/// <summary>
/// The open container. It is null between sessions, and Tj and s report an error if it is already
/// set.
/// </summary>
protected SBASiCContainer.TElASiCContainer fls;
protected bLu flt;
protected SBDiskFSAdapter.TElDiskFileSystemAdapter flu;
protected string flv;
protected string C;
protected System.IO.Stream w;
protected System.IO.Stream flw;
protected System.IO.Stream flx;
/// <summary>
/// Input bytes, used only when no input file name is set; V copies them into a memory stream before
/// opening.
/// </summary>
protected byte[] fly;
/// <summary>
/// Output bytes. t fills them when there is neither an output file name nor an output stream, and g
/// fills them when an extracted entry went to memory.
/// </summary>
protected byte[] flz;
protected string fma;
protected string S;
protected string fmb;
protected System.IO.MemoryStream fmc;
/// <summary>
/// Edit-mode flag: RC sets it after a successful open, and jp clears it in its finally block.
/// </summary>
protected bool fmd;
protected bool fme;
/// <summary>
/// When set, s gives a newly created container the extended signature form; otherwise it gets the
/// simple form.
/// </summary>
protected bool fmf;
/// <summary>
/// Overall validation flag. TG sets it true and clears it if any info entry has a nonzero G; TU
/// clears it.
/// </summary>
protected bool fmg;
/// <summary>
/// While true, the extraction hook r returns at once and g skips its copy. jM and jt clear it only
/// for the length of their own extraction.
/// </summary>
protected bool fmh;
/// <summary>
/// Set by r when the current entry is extracted into a memory stream that r created; g then copies
/// that stream into flz.
/// </summary>
protected bool fmi;
protected bool fmj;
/// <summary>
/// When set, RC validates all signatures right after loading them (and only if K is not empty).
/// </summary>
protected bool fmk;
/// <summary>
/// Certificates, CRLs and OCSP responses collected by TU from every signature. M and the signer
/// lookups search fml by position.
/// </summary>
protected ZL fml;
protected ZS fmm;
protected ZT fmn;
/// <summary>
/// Flat list of info objects: one per CAdES or XAdES signature entry and one per timestamp
/// signature, in container order.
/// </summary>
protected bkZ K;
/// <summary>
/// Timestamp records. Each stores, via O, the flat index of the info it belongs to; t renumbers
/// those owners after a deletion.
/// </summary>
protected dm fmo;
protected bXL fmp;
/// <summary>
/// Memory stream that V creates for byte-array input. It is kept open for the whole session and
/// disposed in W.
/// </summary>
protected System.IO.Stream fmq;
/// <summary>
/// Builds a fresh container and clears per-session state in flt. The UTF-8 file-name setting comes
/// from fmj, which the constructor sets true.
/// </summary>
protected virtual SBASiCContainer.TElASiCContainer TT() {
SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
container.UseUTF8Filenames = fmj;
flt.d();
flt.X();
((Zu)flt).n();
return container;
}
protected virtual void TR() {
}
/// <summary>
/// Checks the input and output settings, then opens the container from one source. A byte array
/// takes priority over the stream w when no file name is set. It returns the memory stream it made
/// for byte input, or null otherwise.
/// </summary>
protected System.IO.Stream V(SBASiCContainer.TElASiCContainer container) {
// Checks run in order: no input at all, both an input file name and a stream, a missing input
// file, both an output name and a stream, and an output file that already exists.
if (sbx220k.jV.V(flv) && w==null && (fly==null || fly.Length == 0)) sbx220k.jV.n(1048578,"Neither input filename nor an input stream have been provided");
if (!(SBStrUtils.__Global.StringIsEmpty(flv)) && w!=null) sbx220k.jV.n(1048578,"Either input filename or input stream should be specified, but not both");
if (!(SBStrUtils.__Global.StringIsEmpty(flv)) && !(System.IO.File.Exists(flv))) sbx220k.jV.n(16777221,"The input file does not exist");
if (!(SBStrUtils.__Global.StringIsEmpty(this.C)) && flw!=null) sbx220k.jV.n(1048578,"Either output filename or output stream should be specified, but not both");
// An existing output file is accepted when it is the input file itself. That is the in-place case,
// which t later handles with Compress() and no arguments.
if (!(SBStrUtils.__Global.StringIsEmpty(this.C)) && System.IO.File.Exists(this.C) && !(SBStrUtils.__Global.StringEquals(flv,this.C))) sbx220k.jV.n(16777222,"The output file with this name already exists");
flz = sbx220k.jV.M(flz,0);
System.IO.Stream buffer = null;
try {
if (SBStrUtils.__Global.StringIsEmpty(flv)) {
if (fly!=null && fly.Length > 0) {
buffer = new System.IO.MemoryStream();
buffer.Write(fly,0,fly.Length);
buffer.Position = 0L;
container.Open(buffer);
}
else  container.Open(w);
}
else  container.Open(flv,!(SBStrUtils.__Global.StringEquals(flv,this.C)));
}
catch ( System.Exception ex ) {
Hf.b(ex,"Failed to load the ASiC container");
}
return buffer;
}
/// <summary>
/// Writes the container to one of three targets. With no output name and no output stream it
/// compresses into memory and stores the bytes in flz. With only an output stream it writes there.
/// With an output name it saves in place when that name equals the input name, and otherwise writes
/// to the named file.
/// </summary>
protected void t(SBASiCContainer.TElASiCContainer container, bool updateMode) {
try {
container.UpdateMode = updateMode;
if (SBStrUtils.__Global.StringIsEmpty(this.C)) {
if (flw == null) {
System.IO.MemoryStream output = new System.IO.MemoryStream();
try {
container.Compress((System.IO.Stream)output);
flz = Hf.M(output);
}
finally {
object disposable = output;
sbx220k.jV.p(ref disposable);
output = (System.IO.MemoryStream)disposable;
}
}
else 
{
container.Compress(flw);
}
}
else if (SBStrUtils.__Global.StringEquals(flv,this.C))  container.Compress(); else  container.Compress(this.C);
}
catch ( System.Exception ex ) {
Hf.b(ex,"Failed to compress the ASiC container");
}
}
/// <summary>
/// Opens an existing container for reading; the buffer returned by V is kept in fmq so the
/// byte-array source outlives this call.
/// </summary>
protected void Tj() {
if (fls != null) sbx220k.jV.n(1048579,"The document is already opened");
fls = TT();
fmq = V(fls);
}
/// <summary>
/// Opens the input if one is set; otherwise it creates an empty container. Either way, the simple
/// signature form is rejected when multipleDocuments is true.
/// </summary>
protected void s(bool multipleDocuments) {
if (fls != null) sbx220k.jV.n(1048579,"The document is already opened");
fls = TT();
// No file name, no stream and no bytes means a new container is created.
if (SBStrUtils.__Global.StringIsEmpty(flv) && w==null && (fly==null || fly.Length == 0)) {
fls.CreateContainer();
if (fmf)  fls.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended; else {
fls.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
if (multipleDocuments) sbx220k.jV.n(1048578,"ASiC-S can only be used with a single input document");
}
}
else {
fmq = V(fls);
// An opened container keeps its own form, so the single-document rule is checked against what was
// loaded.
if (fls.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && multipleDocuments) sbx220k.jV.n(1048578,"ASiC-S can only be used with a single input document");
}
}
/// <summary>
/// Walks the archive tree depth-first. Each entry, including a directory, gets one item in fmp
/// before its children are visited.
/// </summary>
protected void h(SBArcZip.TElZipArchiveDirectoryEntry directory) {
int limit;
// Loop idiom used throughout: limit becomes count - 1, the body is skipped when the count is zero,
// and otherwise the loop runs for index 0 to count - 1.
limit = directory.EntriesCount - 1;
int index;
index = 0;
if (index <= limit) {
limit++;
do {
bXX item = new bXX();
try {
item.n(directory[index]);
item.K = 1;
fmp.Add(item);
}
finally {
object disposable = item;
sbx220k.jV.p(ref disposable);
item = (bXX)disposable;
}
if (directory[index].IsDirectory) h(directory[index]);
index++;
} while (index!=limit);
}
}
/// <summary>
/// Rebuilds the entry list from the container root; fls must already be open.
/// </summary>
protected void TQ() {
fmp.Clear();
h(fls.Directory);
}
/// <summary>
/// Rebuilds every signature-related list from the open container, in two passes. The first pass
/// pools the validation elements of all signatures, purifies the pools, and hands them to bqR
/// together with fml, fmm and fmn. The second pass creates one info per CAdES or XAdES entry and
/// one per timestamp signature, in container order.
/// </summary>
protected void TU() {
fml.Clear();
fmm.Clear();
fmn.Clear();
K.Clear();
fmo.Clear();
string signedEntryName;
// Only a simple-form container with a signed entry supplies a file name; other containers pass an
// empty string to the info initialisers.
if (fls.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && (fls.ASiCSSignedEntry() != null)) signedEntryName = fls.ASiCSSignedEntry().FileName; else signedEntryName = "";
SBCustomCertStorage.TElMemoryCertStorage certs = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
SBCRLStorage.TElMemoryCRLStorage crls = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
SBOCSPStorage.TElOCSPResponseStorage ocsps = new SBOCSPStorage.TElOCSPResponseStorage();
object disposable;
// The temporary storages stay alive until the finally block, because RegisterTimestamp still
// searches certs during the second pass.
try {
int sigLimit;
sigLimit = fls.ASiCSignatureCount - 1;
int sigIndex;
sigIndex = 0;
if (sigIndex <= sigLimit) {
sigLimit++;
do {
fls.get_ASiCSignatures(sigIndex).ExtractAllValidationElements(certs,crls,ocsps);
sigIndex++;
} while (sigIndex!=sigLimit);
}
certs.Purify();
crls.Purify();
ocsps.Purify();
bqR.w(certs,fml,true);
bqR.l(crls,fmm,true);
bqR.m(ocsps,fmn,true);
// infoIndex counts info objects across all signatures. It is the owner index stored with each
// timestamp record and the position the info takes in K.
int infoIndex;
infoIndex = 0;
sigLimit = fls.ASiCSignatureCount - 1;
sigIndex = 0;
if (sigIndex <= sigLimit) {
sigLimit++;
do {
SBASiCContainer.TElASiCSignature signature = fls.get_ASiCSignatures(sigIndex);
if ((object)signature is SBASiCContainer.TElASiCCAdESSignature) {
SBASiCContainer.TElASiCCAdESSignature cades = (object)signature as SBASiCContainer.TElASiCCAdESSignature;
int entryLimit;
entryLimit = cades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
bkm info = new bkm();
try {
// If the info cannot be initialised, it is disposed and the exception is rethrown; the finally
// block below still disposes the pools.
info.H(cades,cades[entryIndex],signedEntryName);
}
catch ( System.Exception ) {
disposable = info;
sbx220k.jV.p(ref disposable);
info = (bkm)disposable;
throw;
}
SBX509.TElX509Certificate signer;
signer = cades[entryIndex].Signature.FindSigningCertificate();
// When the CMS signature does not yield its signer, M searches by issuer and serial number or by
// key identifier. A certificate found this way is passed to bqR.C with fml.
if (signer == null) {
signer = M(cades[entryIndex].Signature.Signer);
if (signer != null)  bqR.C(signer,fml,false);
}
// The first fml position holding the same certificate is stored in w, and its subject DN in flh.
// If no position matches, neither field is set here.
if (signer != null) {
int certLimit;
certLimit = fml.get_Count() - 1;
int certIndex;
certIndex = 0;
if (certIndex <= certLimit) {
certLimit++;
do {
if (fml.b(certIndex).H.SameCertificate(signer)) {
info.w = certIndex;
info.flh = signer.SubjectRDN.SaveToDNString();
break;
}
certIndex++;
} while (certIndex!=certLimit);
}
}
int tsLimit;
tsLimit = cades[entryIndex].Signature.TimestampCount - 1;
int tsIndex;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
// signer is passed by reference and replaced with each timestamp's own signer; the signature's
// signer has already been recorded above.
RegisterTimestamp(cades[entryIndex].Signature.get_Timestamps(tsIndex).Info,12,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = cades[entryIndex].Signature.ContentTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(cades[entryIndex].Signature.get_ContentTimestamps(tsIndex).Info,5,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = cades[entryIndex].Signature.ValidationTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(cades[entryIndex].Signature.get_ValidationTimestamps(tsIndex).Info,Zm.ob(cades[entryIndex].Signature.get_ValidationTimestamps(tsIndex).TimestampType),infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
K.J((object)info);
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if ((object)signature is SBASiCContainer.TElASiCXAdESSignature) {
// Handled like the CAdES branch, except that the signer comes straight from the entry and the
// timestamp kinds come from the entry's XAdES processor.
SBASiCContainer.TElASiCXAdESSignature xades = (object)signature as SBASiCContainer.TElASiCXAdESSignature;
int entryLimit;
entryLimit = xades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
bkm info = new bkm();
try {
info.d(xades,xades[entryIndex],signedEntryName);
}
catch ( System.Exception ) {
disposable = info;
sbx220k.jV.p(ref disposable);
info = (bkm)disposable;
throw;
}
SBX509.TElX509Certificate signer;
signer = xades[entryIndex].SigningCertificate;
if (signer != null) {
int certLimit;
certLimit = fml.get_Count() - 1;
int certIndex;
certIndex = 0;
if (certIndex <= certLimit) {
certLimit++;
do {
if (fml.b(certIndex).H.SameCertificate(signer)) {
info.w = certIndex;
info.flh = signer.SubjectRDN.SaveToDNString();
break;
}
certIndex++;
} while (certIndex!=certLimit);
}
}
if (xades[entryIndex].XAdESProcessor != null) {
int tsLimit;
tsLimit = xades[entryIndex].Verifier.XAdESProcessor.SignatureTimestampCount - 1;
int tsIndex;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(xades[entryIndex].Verifier.XAdESProcessor.get_SignatureTimestamps(tsIndex),12,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = xades[entryIndex].Verifier.XAdESProcessor.RefsOnlyTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(xades[entryIndex].Verifier.XAdESProcessor.get_RefsOnlyTimestamps(tsIndex),13,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = xades[entryIndex].Verifier.XAdESProcessor.SigAndRefsTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(xades[entryIndex].Verifier.XAdESProcessor.get_SigAndRefsTimestamps(tsIndex),14,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = xades[entryIndex].Verifier.XAdESProcessor.ArchiveTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(xades[entryIndex].Verifier.XAdESProcessor.get_ArchiveTimestamps(tsIndex),7,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = xades[entryIndex].Verifier.XAdESProcessor.IndividualDataObjectsTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(xades[entryIndex].Verifier.XAdESProcessor.get_IndividualDataObjectsTimestamps(tsIndex),10,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
tsLimit = xades[entryIndex].Verifier.XAdESProcessor.AllDataObjectsTimestampCount - 1;
tsIndex = 0;
if (tsIndex <= tsLimit) {
tsLimit++;
do {
RegisterTimestamp(xades[entryIndex].Verifier.XAdESProcessor.get_AllDataObjectsTimestamps(tsIndex),11,infoIndex,info,certs,ref signer);
tsIndex++;
} while (tsIndex!=tsLimit);
}
}
K.J((object)info);
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if ((object)signature is SBASiCContainer.TElASiCTimestamp) {
// A timestamp signature contributes exactly one info, whose signer comes from the token itself.
SBASiCContainer.TElASiCTimestamp timestamp = (object)signature as SBASiCContainer.TElASiCTimestamp;
bkm info = new bkm();
try {
info.c(timestamp,signedEntryName);
}
catch ( System.Exception ) {
disposable = info;
sbx220k.jV.p(ref disposable);
info = (bkm)disposable;
throw;
}
SBX509.TElX509Certificate signer;
signer = timestamp.TSPInfo.GetSignerCertificate();
if (signer != null) {
int certLimit;
certLimit = fml.get_Count() - 1;
int certIndex;
certIndex = 0;
if (certIndex <= certLimit) {
certLimit++;
do {
if (fml.b(certIndex).H.SameCertificate(signer)) {
info.w = certIndex;
info.flh = signer.SubjectRDN.SaveToDNString();
break;
}
certIndex++;
} while (certIndex!=certLimit);
}
}
K.J((object)info);
infoIndex++;
}
sigIndex++;
} while (sigIndex!=sigLimit);
}
}
finally {
disposable = certs;
sbx220k.jV.p(ref disposable);
certs = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
disposable = crls;
sbx220k.jV.p(ref disposable);
crls = (SBCRLStorage.TElMemoryCRLStorage)disposable;
disposable = ocsps;
sbx220k.jV.p(ref disposable);
ocsps = (SBOCSPStorage.TElOCSPResponseStorage)disposable;
}
// A fresh load leaves the overall flag cleared until TG runs.
fmg = false;
}
/// <summary>
/// Validates every signature and fills the infos that TU created, reusing the same flat index. It
/// needs TU to have run first, because it reads K by position.
/// </summary>
protected void TG() {
fmg = true;
int infoIndex;
infoIndex = 0;
int limit;
limit = fls.ASiCSignatureCount - 1;
int index;
index = 0;
if (index <= limit) {
limit++;
do {
SBASiCContainer.TElASiCSignature signature = fls.get_ASiCSignatures(index);
if (signature is SBASiCContainer.TElASiCCAdESSignature) {
SBASiCContainer.TElASiCCAdESSignature cades = signature as SBASiCContainer.TElASiCCAdESSignature;
// Exceptions from the container-level Validate are caught and dropped; the per-entry pass below
// runs either way.
try {
fls.Validate((SBASiCContainer.TElASiCSignature)cades);
}
catch ( System.Exception ) {
}
int entryLimit;
entryLimit = cades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
bkm info = K.A(infoIndex);
L(infoIndex,info,cades[entryIndex]);
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
SBASiCContainer.TElASiCXAdESSignature xades = signature as SBASiCContainer.TElASiCXAdESSignature;
try {
fls.Validate((SBASiCContainer.TElASiCSignature)xades);
}
catch ( System.Exception ) {
}
int entryLimit;
entryLimit = xades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
bkm info = K.A(infoIndex);
A(infoIndex,info,xades[entryIndex]);
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if (signature is SBASiCContainer.TElASiCTimestamp) {
bkm info = K.A(infoIndex);
SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
n(infoIndex,info,timestamp);
infoIndex++;
}
index++;
} while (index!=limit);
}
// With K empty this loop does not run, so fmg stays true.
limit = K.get_Count() - 1;
index = 0;
if (index <= limit) {
limit++;
do {
if (RP().L(index).G != 0) fmg = false;
index++;
} while (index!=limit);
}
}
/// <summary>
/// Validates the single info at flat position signatureIndex. It walks the same order as TU to find
/// the matching signature and entry, and stops once that entry is done.
/// </summary>
protected void E(int signatureIndex) {
if (signatureIndex < 0 || signatureIndex >= K.get_Count()) sbx220k.jV.V(signatureIndex,"Index out of bounds");
bool done;
done = false;
int infoIndex;
infoIndex = 0;
int limit = fls.ASiCSignatureCount - 1;
int index = 0;
if (index <= limit) {
limit++;
do {
SBASiCContainer.TElASiCSignature signature = fls.get_ASiCSignatures(index);
if ((object)signature is SBASiCContainer.TElASiCCAdESSignature) {
SBASiCContainer.TElASiCCAdESSignature cades = (object)signature as SBASiCContainer.TElASiCCAdESSignature;
int entryLimit;
entryLimit = cades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
if (infoIndex == signatureIndex) {
done = true;
try {
fls.Validate((SBASiCContainer.TElASiCSignature)cades);
}
catch ( System.Exception ) {
}
bkm info = K.A(infoIndex);
L(infoIndex,info,cades[entryIndex]);
break;
}
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if ((object)signature is SBASiCContainer.TElASiCXAdESSignature) {
SBASiCContainer.TElASiCXAdESSignature xades = (object)signature as SBASiCContainer.TElASiCXAdESSignature;
int entryLimit;
entryLimit = xades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
if (infoIndex == signatureIndex) {
done = true;
try {
fls.Validate((SBASiCContainer.TElASiCSignature)xades);
}
catch ( System.Exception ) {
}
bkm info = K.A(infoIndex);
A(infoIndex,info,xades[entryIndex]);
break;
}
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if ((object)signature is SBASiCContainer.TElASiCTimestamp) {
// A timestamp signature takes one flat slot; the break leaves the outer loop directly.
if (infoIndex == signatureIndex) {
bkm info = K.A(infoIndex);
SBASiCContainer.TElASiCTimestamp timestamp = (object)signature as SBASiCContainer.TElASiCTimestamp;
n(infoIndex,info,timestamp);
break;
}
infoIndex++;
}
if (done) return;
index++;
} while (index!=limit);
}
}
/// <summary>
/// Ends a session: disposes the byte-input buffer (created only when there was no input file name),
/// clears the entry list, closes the container, calls the TR hook and disposes the container.
/// </summary>
protected void W(bool saveChanges) {
object disposable;
if (SBStrUtils.__Global.StringIsEmpty(flv) && fmq != null) {
disposable = fmq;
sbx220k.jV.p(ref disposable);
fmq = (System.IO.Stream)disposable;
fmq = null;
}
fmp.Clear();
fls.Close();
TR();
disposable = fls;
sbx220k.jV.p(ref disposable);
fls = (SBASiCContainer.TElASiCContainer)disposable;
}
protected void TS() => flt.oo();
/// <summary>
/// Overridable event hooks. The constructor wires several of them into flt; empty bodies mean the
/// event is ignored.
/// </summary>
protected virtual void H(int index, byte[] data, string[] values) {
}
protected virtual void DD(int level, string message) {
}
protected virtual void m(string name, string value, bool[] result) {
}
protected void r(jT sender, string text) {
}
protected virtual void i(int index, string name, string value) {
}
protected virtual void e(int index, string name, string value, string extra, int[] result) {
}
protected virtual void l(string name, string value, string extra, int[] result) {
}
protected virtual void Do(int code, string message) {
}
protected virtual void DT(string location, bool[] result) {
}
protected virtual void B(string first, string second, string third, byte[] data, bool[] result) {
}
protected virtual void oQ(string value) {
}
protected virtual void DR(string name, string value) {
}
protected virtual void z(string name, int current, int total) {
}
protected virtual void H(int index, string subject, int chainValidity, int chainDetails) {
}
protected virtual void x(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain) {
}
protected virtual void l(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, int validationResult) {
}
/// <summary>
/// Forwards the helper's timestamp callback with the position of the helper's current timestamp in
/// fmo, which is -1 when absent.
/// </summary>
protected virtual void J(string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain) {
int timestampIndex = RF().L(flt.Ly());
j(timestampIndex,issuerRdn,serialNumber,subjectKeyId,certFound,validateSignature,validateChain);
}
protected virtual void j(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain) {
}
/// <summary>
/// Stores the current timestamp's results in its fmo record when one matches, then raises o even
/// when the index is -1.
/// </summary>
protected virtual void y(string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidity, int chainDetails) {
int timestampIndex = RF().L(flt.Ly());
if (timestampIndex >= 0) {
dH timestampInfo = RF().X(timestampIndex);
timestampInfo.Y(flt.Ly().l_);
timestampInfo.W(flt.Ly().R);
timestampInfo.f(flt.Ly().oX());
timestampInfo.bW(flt.Ly().oW());
}
o(timestampIndex,issuerRdn,serialNumber,subjectKeyId,time,validationResult,chainValidity,chainDetails);
}
protected virtual void o(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidity, int chainDetails) {
}
protected virtual void Tx() {
}
protected virtual void H(string fileName, long fileSize, string modified, bool[] extract, string[] path) {
}
/// <summary>
/// Applies the helper's settings to a certificate validator that a CAdES processor has just
/// prepared.
/// </summary>
protected virtual void Dx(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
flt.E(validator);
flt.p().E(validator);
}
/// <summary>
/// Appends the validator's log to the helper's accumulated log text and records the mapped chain
/// validity and reasons.
/// </summary>
protected virtual void m(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reasons) {
((Zu)flt).rg(flt.dG() + validator.InternalLogger.Log.Text);
((Zu)flt).rr(Zm.A(validity));
((Zu)flt).rN(Zm.n(reasons));
flt.p().p(validator);
}
protected void f(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) => Dx(validator,certificate);
protected void d(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reasons) => m(validator,certificate,validity,reasons);
/// <summary>
/// Extraction hook. It always starts with extract = true, and does nothing more while fmh is set.
/// Otherwise it asks the H hook whether to extract the entry and where. A path returned by the
/// handler wins, then the output stream flw, then a new memory stream, which also sets fmi.
/// </summary>
protected void r(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract) {
extract = true;
if (fmh) return;
fmi = false;
string[] path = sbx220k.jV.ji(entry.ExtractionPath);
// The one-element array carries the handler's decision back. It starts true, so an empty handler
// accepts the entry.
bool[] accept = sbx220k.jV.js(true);
H(entry.FileName,(long)entry.FileSize,sbx220k.jV.E(entry.FileDateModified),accept,path);
string newPath = sbx220k.jV.jx(path);
if (sbx220k.jV.jo(accept)) {
if (!(SBStrUtils.__Global.StringIsEmpty(newPath))) entry.ExtractionPath = newPath; else if (flw!=null) entry.ExtractionStream = flw; else {
System.IO.Stream buffer = new System.IO.MemoryStream();
entry.ExtractionStream = buffer;
fmi = true;
}
}
else  extract = false;
}
/// <summary>
/// Copies memory-extracted data into the output bytes and disposes of the extraction stream unless
/// it is the caller's output stream.
/// </summary>
protected void g(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry) {
// flz is passed through jV.M with 0 for every finished entry before any copy.
flz = sbx220k.jV.M(flz,0);
System.IO.Stream stream = default;
if (!(fmh) && (object)entry.ExtractionStream is System.IO.Stream) {
try {
stream = entry.ExtractionStream;
// fmi was set by r only when the data went to a memory stream; a file path or flw leaves flz
// untouched.
if (fmi) {
flz = sbx220k.jV.M(flz,(int)(stream.Length));
stream.Position = 0L;
int length;
if (flz != null) length = flz.Length; else {
length = 0;
}
stream.Read(flz,0,length);
}
}
finally {
// flw belongs to the caller and stays open. Any other extraction stream, including one a handler
// set, is disposed here.
if (!object.ReferenceEquals(stream,flw)) {
object disposable = stream;
sbx220k.jV.p(ref disposable);
stream = (System.IO.Stream)disposable;
}
}
}
}
/// <summary>
/// Maps the container's signature validity to the info code: 4 gives 0, 1 to 3 give 2, and anything
/// else gives 1. For example, a validity of 2 yields 2.
/// </summary>
protected int p(SBASiCContainer.TSBASiCSignatureValidity validity) {
switch ((int)validity) {
case 4: return 0;
case 1:
case 2:
case 3: return 2;
default: break;
}
return 1;
}
/// <summary>
/// Maps CMS validity to the info code: 0 to 0, 1 to 2, 2 to 3, 3 to 4, and any other value to 4.
/// </summary>
protected int L(SBPKICommon.TSBCMSSignatureValidity validity) {
switch ((int)validity) {
case 0: return 0;
case 1: return 2;
case 2: return 3;
case 3: return 4;
default: break;
}
return 4;
}
/// <summary>
/// Finds a signer certificate, first in fml and then in the helper's storage dd when that is set.
/// The match uses issuer plus serial number, or the subject key identifier when the issuer type is
/// not issuer-and-serial. It returns null if neither source matches.
/// </summary>
protected SBX509.TElX509Certificate M(SBPKCS7Utils.TElPKCS7Issuer issuer) {
SBX509.TElX509Certificate result = null;
SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
try {
if (issuer.IssuerType == SBPKCS7Utils.TSBIssuerType.itIssuerAndSerialNumber) {
lookup.SerialNumber = issuer.SerialNumber;
lookup.IssuerRDN.Assign(issuer.Issuer);
lookup.Criteria = 1025;
}
else 
{
lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
lookup.Criteria = 128;
}
int limit;
limit = fml.get_Count() - 1;
int index;
index = 0;
if (index <= limit) {
limit++;
do {
if (lookup.CertMatches(fml.b(index).H)) {
result = fml.b(index).H;
break;
}
index++;
} while (index!=limit);
}
// dd is consulted only after fml gives no match; its A returns a negative value when nothing is
// found.
if (result == null && flt.dd() != null) {
int found;
found = flt.dd().A(issuer);
if (found >= 0)  result = flt.dd().J(found).H;
}
}
finally {
object disposable = lookup;
sbx220k.jV.p(ref disposable);
lookup = (SBCustomCertStorage.TElCertificateLookup)disposable;
}
return result;
}
/// <summary>
/// Deletes the signature that owns flat info signatureIndex, together with every info that
/// signature produced. It then drops the timestamp records owned by those infos and shifts the
/// remaining owners down.
/// </summary>
protected void t(int signatureIndex) {
if (signatureIndex < 0 || signatureIndex >= K.get_Count()) sbx220k.jV.V(signatureIndex,"Index out of bounds");
int firstIndex;
firstIndex = 0;
int entryCount;
entryCount = 0;
SBASiCContainer.TElASiCSignature signature = null;
bool found;
found = false;
int infoIndex;
infoIndex = 0;
int limit;
limit = fls.ASiCSignatureCount - 1;
int index;
index = 0;
if (index <= limit) {
limit++;
do {
signature = fls.get_ASiCSignatures(index);
if ((object)signature is SBASiCContainer.TElASiCCAdESSignature) {
SBASiCContainer.TElASiCCAdESSignature cades = (object)signature as SBASiCContainer.TElASiCCAdESSignature;
int entryLimit;
entryLimit = cades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
// firstIndex records where the current signature's infos start, so deleting any entry removes the
// whole signature's range.
if (entryIndex == 0) firstIndex = infoIndex;
if (infoIndex == signatureIndex) {
found = true;
entryCount = cades.SignatureEntryCount;
break;
}
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if ((object)signature is SBASiCContainer.TElASiCXAdESSignature) {
SBASiCContainer.TElASiCXAdESSignature xades = (object)signature as SBASiCContainer.TElASiCXAdESSignature;
int entryLimit;
entryLimit = xades.SignatureEntryCount - 1;
int entryIndex;
entryIndex = 0;
if (entryIndex <= entryLimit) {
entryLimit++;
do {
if (entryIndex == 0) firstIndex = infoIndex;
if (infoIndex == signatureIndex) {
found = true;
entryCount = xades.SignatureEntryCount;
break;
}
infoIndex++;
entryIndex++;
} while (entryIndex!=entryLimit);
}
}
else if ((object)signature is SBASiCContainer.TElASiCTimestamp) {
firstIndex = infoIndex;
if (infoIndex == signatureIndex) {
found = true;
entryCount = 1;
break;
}
infoIndex++;
}
if (found) {
break;
}
index++;
} while (index!=limit);
}
if (found) {
// The signature's manifest, when present, is removed before the signature itself.
if (signature.Manifest != null) fls.DeleteManifest(signature.Manifest,false);
fls.DeleteSignature(signature);
limit = entryCount-1;
index = 0;
if (index <= limit) {
limit++;
do {
// Removing at the same position entryCount times removes the contiguous range, because later items
// shift down each time.
K.RemoveAt(firstIndex);
index++;
} while (index!=limit);
}
// Example: a CAdES signature with two entries (infos 0 and 1) followed by a timestamp (info 2).
// Deleting index 1 gives firstIndex 0 and entryCount 2. Records owned by 0 and 1 are dropped, and
// an owner of 2 becomes 0.
index = 0;
while (true) {
if (index >= fmo.get_Count()) {
break;
}
int owner;
owner = fmo.q(index).I();
if (owner >= firstIndex && owner < firstIndex + entryCount) fmo.RemoveAt(index); else {
if (owner >= firstIndex + entryCount) fmo.q(index).O(owner-entryCount);
index++;
}
}
}
else  sbx220k.jV.n(1048579,"Inconsistent state");
}
/// <summary>
/// Property accessors. Most forward to the flt helper; the rest read or write the fields above.
/// </summary>
public string Tv() => flv;
public void q(string value) => flv = value;
public System.IO.Stream TP() => w;
public void f(System.IO.Stream value) => w = value;
public byte[] TF() => fly;
public void Z(byte[] value) => fly = sbx220k.jV.jB(value);
public string TK() => this.C;
public void jG(string value) => this.C = value;
public System.IO.Stream TC() => flw;
public void jj(System.IO.Stream value) => flw = value;
public byte[] Ty() => flz;
public string Tw() => fma;
public void jK(string value) => fma = value;
public string Te() => this.S;
public void jV(string value) => this.S = value;
public bool TB() => fmf;
public void js(bool value) => fmf = value;
public bool Tl() => flt.dK();
public void jo(bool value) => flt.Z(value);
public bool TH() => flt.dn();
public void ji(bool value) => flt.rt(value);
public int Tm() => flt.dC();
public void jx([jX("RevocationCheckOption")] int value) => flt.Y(value);
public ZL Ti() => flt.t();
public void jD(ZL value) => ((Zu)flt).d(value);
public ZL Tz() => flt.dd();
public void ja(ZL value) => flt.V(value);
public ZL RN() => flt.dH();
public void jh(ZL value) => flt.M(value);
public ZS Ra() => flt.dR();
public void jR(ZS value) => flt.u(value);
public ZT RD() => flt.dS();
public void jy(ZT value) => flt.f(value);
public ZL Ro() => ((dX)flt).h();
public void jE(ZL value) => flt.d(value);
public ZL RT() => ((dX)flt).V();
public bool RR() => fmk;
public void jU(bool value) => fmk = value;
public string Rx() => flt.LJ();
public void jW(string value) => flt.f(value);
public IS Rj() => flt.dw();
public IC RQ() => flt.dV();
public IG RU() => flt.dx();
public ZL RG() => fml;
public ZS RS() => fmm;
public ZT Rv() => fmn;
public bkZ RP() => K;
public dm RF() => fmo;
public bXL RK() => fmp;
/// <summary>
/// Fills info for one CAdES entry and, when allowed, validates its signature, chain and timestamps.
/// It resets helper state first, because results are read back from flt after validation. The
/// processor is disposed in the finally block.
/// </summary>
public void L(int index, bkm info, SBASiCContainer.TElASiCCAdESSignatureEntry entry) {
SBCertValidator.TElX509CertificateValidator validator = null;
info.fld = 1;
flt.u();
flt.q();
flt.d();
flt.X();
((Zu)flt).n();
SBCMS.TElCMSSignature signature = entry.Signature;
SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
try {
processor.TrustedCertificates = ((Zu)flt).O();
SBX509.TElX509Certificate signer = M(signature.Signer);
info.fli = Zm.oW(signature.DigestAlgorithm);
info.l = SBStrUtils.__Global.OIDToStr(signature.ContentType);
flt.V(true);
info.flp = signature.TimestampCount > 0;
info.v = sbx220k.jV.E(signature.SigningTime);
info.K = "";
int limit;
int pos;
// For the policy qualifiers, a later CPS URI or user notice overwrites an earlier one of the same
// kind.
if (signature.SignaturePolicy.Included) {
info.flj = SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
info.S = signature.SignaturePolicy.PolicyHash.HashValue;
info.s = Zm.oW(signature.SignaturePolicy.PolicyHash.HashAlgorithm);
limit = signature.SignaturePolicy.QualifierCount - 1;
pos = 0;
if (pos <= limit) {
limit++;
do {
if (signature.SignaturePolicy[pos].QualifierType == SBAdvCms.TSBSignaturePolicyQualifierType.pqCPSURI) info.x = signature.SignaturePolicy[pos].URI; else if (signature.SignaturePolicy[pos].QualifierType == SBAdvCms.TSBSignaturePolicyQualifierType.pqUserNotice) {
// fll is passed to jV.I with the notice-number count and then filled position by position.
info.fll = sbx220k.jV.I(info.fll,signature.SignaturePolicy[pos].NoticeNumberCount);
int noticeLimit;
noticeLimit = signature.SignaturePolicy[pos].NoticeNumberCount - 1;
int noticeIndex;
noticeIndex = 0;
if (noticeIndex <= noticeLimit) {
noticeLimit++;
do {
info.fll[noticeIndex] = signature.SignaturePolicy[pos][noticeIndex];
noticeIndex++;
} while (noticeIndex!=noticeLimit);
}
info.flm = signature.SignaturePolicy[pos].Organization;
info.flk = signature.SignaturePolicy[pos].ExplicitText;
}
pos++;
} while (pos!=limit);
}
}
// Tests run from the most complete form down to the simplest, and the first match sets fln. A
// signature that passes none gets 0.
if (processor.IsBaselineLTA(false)) info.fln = 12; else if (processor.IsExtendedA(false)) info.fln = 21; else if (processor.IsBaselineLT(false)) info.fln = 11; else if (processor.IsExtendedXLType2(false)) info.fln = 20; else if (processor.IsExtendedXLType1(false)) info.fln = 19; else if (processor.IsXLType2(false)) info.fln = 8; else if (processor.IsXLType1(false)) info.fln = 7; else if (processor.IsExtendedXType2(false)) info.fln = 18; else if (processor.IsExtendedXType1(false)) info.fln = 17; else if (processor.IsXType2(false)) info.fln = 6; else if (processor.IsXType1(false)) info.fln = 5; else if (processor.IsExtendedC(false)) info.fln = 16; else if (processor.IsC(false)) info.fln = 4; else if (processor.IsBaselineT()) info.fln = 10; else if (processor.IsExtendedT()) info.fln = 15; else if (processor.IsT()) info.fln = 3; else if (processor.IsExtendedEPES()) info.fln = 14; else if (processor.IsEPES()) info.fln = 2; else if (processor.IsBaselineB()) info.fln = 9; else if (processor.IsExtendedBES()) info.fln = 13; else if (processor.IsBES()) info.fln = 1; else  info.fln = 0;
bool[] validateSignatureFlag = sbx220k.jV.js(true);
bool[] validateChainFlag = sbx220k.jV.js(true);
// The hook may switch off signature or chain validation; it is told whether a signer certificate
// was found.
x(index,info.og(),info.oM(),info.od(),!(signer == null),validateSignatureFlag,validateChainFlag);
bool validateSignature = sbx220k.jV.jo(validateSignatureFlag);
bool validateChain = sbx220k.jV.jo(validateChainFlag);
if (signer != null && validateSignature) {
d(0,"CASiCProcessor.BeforeSignatureValidate.CMSSignature",signature);
d(0,"CASiCProcessor.BeforeSignatureValidate.SignatureProcessor",processor);
SBPKICommon.TSBCMSSignatureValidity validity = signature.Validate();
info.fld = L(validity);
l(index,info.og(),info.oM(),info.od(),info.fld);
if (validateChain) {
processor.ForceCompleteChainValidation = flt.dO();
processor.IgnoreChainValidationErrors = Ry();
processor.PerformRevocationCheck =   !(Rw() == 0);
processor.OfflineMode = Tl();
processor.GracePeriod = flt.dY();
if (!(SBDateUtils.__Global.IsEmptyDateTime(flt.LC()))) processor.ValidationMoment = flt.LC();
((Zu)flt).n();
// The collected certificates, CRLs and OCSP responses are handed to bqR with the helper's storages
// before the processor takes the trusted list.
bqR.y(fml,(SBCustomCertStorage.TElCustomCertStorage)((Zu)flt).I(),false);
bqR.B(fmm,flt.E(),false);
bqR.H(fmn,((Zu)flt).J(),false);
processor.TrustedCertificates = ((Zu)flt).O();
processor.OnCertValidatorPrepared+=new SBCAdES.TSBCAdESCertValidatorPreparedEvent(f);
processor.OnCertValidatorFinished+=new SBCAdES.TSBCAdESCertValidatorFinishedEvent(d);
d(0,"CAdESVerifier.BeforeChainValidate.CMSSignature",signature);
d(0,"CAdESVerifier.BeforeChainValidate.SignatureProcessor",processor);
processor.Validate();
string subject;
if (signer != null) subject = signer.SubjectRDN.SaveToDNString(); else  subject = "";
info.N = flt.dF();
info.fle = flt.dq();
info.flf = flt.dG();
H(index,subject,flt.dF(),flt.dq());
}
}
else if (signer == null && validateSignature) {
info.fld = 3;
l(index,info.og(),info.oM(),info.od(),info.fld);
}
limit = signature.TimestampCount - 1;
pos = 0;
if (pos <= limit) {
limit++;
do {
// Timestamps are checked after the signature, in three groups, each with a fixed type code passed
// to ValidateTimestamp.
ValidateTimestamp(signature.get_Timestamps(pos),12,ref validateSignatureFlag,ref validateChainFlag,ref validator,info);
pos++;
} while (pos!=limit);
}
limit = signature.ContentTimestampCount - 1;
pos = 0;
if (pos <= limit) {
limit++;
do {
ValidateTimestamp(signature.get_ContentTimestamps(pos),5,ref validateSignatureFlag,ref validateChainFlag,ref validator,info);
pos++;
} while (pos!=limit);
}
limit = signature.ValidationTimestampCount - 1;
pos = 0;
if (pos <= limit) {
limit++;
do {
ValidateTimestamp(signature.get_ValidationTimestamps(pos),0,ref validateSignatureFlag,ref validateChainFlag,ref validator,info);
pos++;
} while (pos!=limit);
}
}
finally {
object disposable = processor;
sbx220k.jV.p(ref disposable);
processor = (SBCAdES.TElCAdESSignatureProcessor)disposable;
}
}
/// <summary>
/// Fills info for one XAdES entry from the helper's verifier. It validates the signature and, when
/// allowed, the chain or the full XAdES data.
/// </summary>
public void A(int index, bkm info, SBASiCContainer.TElASiCXAdESSignatureEntry entry) {
info.fld = 1;
flt.n();
flt.p((SBXMLAdESIntf.TElXAdESVerifier)(object)entry.XAdESProcessor);
flt.k();
((Zu)flt).n();
info.fln = bVS.L(flt.LA().XAdESForm);
info.fli = Zm.oW(entry.HashAlgorithm);
d(0,"CASiCProcessor.BeforeValidateSignature.XMLVerifier",entry.Verifier);
d(0,"CASiCProcessor.BeforeValidateSignature.XAdESVerifier",entry.XAdESProcessor);
SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
SBX509.TElX509Certificate signer = null;
int limit;
// Takes the signer from the first X509 KeyInfo element that provides one: a direct certificate,
// otherwise the start of the first chain in its storage, otherwise the storage's first
// certificate.
limit = entry.Verifier.Signature.KeyInfo.Count - 1;
int pos;
pos = 0;
if (pos <= limit) {
limit++;
do {
if (entry.Verifier.Signature.KeyInfo[pos] is SBXMLSec.TElXMLKeyInfoX509Data) {
keyData = entry.Verifier.Signature.KeyInfo[pos] as SBXMLSec.TElXMLKeyInfoX509Data;
if (keyData.Certificate != null) signer = keyData.Certificate; else if (keyData.CertStorage != null && keyData.CertStorage.Count > 0) {
if (keyData.CertStorage.ChainCount > 0) signer = keyData.CertStorage[keyData.CertStorage.get_Chains(0)]; else  signer = keyData.CertStorage[0];
}
if (signer != null) {
int certLimit;
certLimit = fml.get_Count() - 1;
int certIndex;
certIndex = 0;
if (certIndex <= certLimit) {
certLimit++;
do {
if (fml.b(certIndex).H.SameCertificate(signer)) {
info.w = certIndex;
info.flh = signer.SubjectRDN.SaveToDNString();
break;
}
certIndex++;
} while (certIndex!=certLimit);
}
break;
}
}
pos++;
} while (pos!=limit);
}
info.v = flt.LO();
info.K = flt.LD();
info.flp = flt.Lh();
info.flo = flt.LM();
info.flj = flt.Lf();
info.S = flt.Lu();
info.s = flt.Lq();
info.x = flt.LX();
info.flk = flt.LI();
info.flm = flt.LP();
info.fll = flt.Ln();
bool[] validateSignatureFlag = sbx220k.jV.js(true);
bool[] validateChainFlag = sbx220k.jV.js(true);
x(index,info.og(),info.oM(),info.od(),!(signer == null),validateSignatureFlag,validateChainFlag);
bool validateSignature = sbx220k.jV.jo(validateSignatureFlag);
bool validateChain = sbx220k.jV.jo(validateChainFlag);
// When signature validation is switched off, no callback or chain check happens; the result is 3
// without a signer and 1 with one.
if (!validateSignature) {
if (signer == null) info.fld = 3; else  info.fld = 1;
return ;
}
info.fld = p(entry.Validity);
if (flt.LA() != null) {
d(0,"ASiCVerifier.AfterPrepareVerifier.XAdESVerifier",flt.LA());
// A valid result is checked again through flt.h(false, false) when Lw reports true, and falls to 2
// if that check fails.
if (info.fld == 0 && flt.Lw()) {
flt.k();
if (!(flt.h(false,false))) info.fld = 2;
}
}
l(index,info.og(),info.oM(),info.od(),info.fld);
if (info.fld == 0) {
if (flt.Lw()) {
d(0,"ASiCVerifier.BeforeVerifyXAdES.XAdESVerifier",flt.LA());
((Zu)flt).n();
// The full XAdES check takes the chain flag; otherwise only the chain is checked, using the
// KeyInfo storage when there is one.
flt.h(validateChain,true);
}
else if (validateChain) {
((Zu)flt).n();
if (keyData != null) flt.c(signer,keyData.CertStorage); else  flt.c(signer,null);
}
info.N = flt.dF();
info.fle = flt.dq();
info.flf = flt.dG();
info.K = flt.LD();
info.flp = flt.Lh();
H(index,info.flh,flt.dF(),flt.dq());
}
}
/// <summary>
/// Validates a timestamp signature. Its validity comes from the container and is mapped by p, or
/// set to 4 if Validate throws. The chain is checked at the token's own time with a validator built
/// for this call.
/// </summary>
public void n(int index, bkm info, SBASiCContainer.TElASiCTimestamp timestamp) {
// This stays cvChainUnvalidated when no signer certificate is found, and that value is what gets
// recorded.
SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
int reasons;
reasons = 0;
info.fld = 1;
flt.u();
flt.q();
flt.d();
flt.X();
((Zu)flt).n();
info.fln = 1;
info.fli = Zm.oW(timestamp.TSPInfo.HashAlgorithm);
SBX509.TElX509Certificate signer = M(timestamp.TSPInfo.GetSignerID());
bool[] validateSignatureFlag = sbx220k.jV.js(true);
bool[] validateChainFlag = sbx220k.jV.js(true);
x(index,timestamp.TSPInfo.GetSignerIssuerRDN(),timestamp.TSPInfo.GetSignerSerialNumber(),timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(),!(signer == null),validateSignatureFlag,validateChainFlag);
bool validateSignature = sbx220k.jV.jo(validateSignatureFlag);
bool validateChain = sbx220k.jV.jo(validateChainFlag);
if (validateSignature) {
try {
SBASiCContainer.TSBASiCSignatureValidity result;
result = fls.Validate((SBASiCContainer.TElASiCSignature)timestamp);
info.fld = p(result);
}
catch ( System.Exception ) {
info.fld = 4;
}
l(index,timestamp.TSPInfo.GetSignerIssuerRDN(),timestamp.TSPInfo.GetSignerSerialNumber(),timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(),info.fld);
}
if (validateChain) {
SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
try {
((Zu)flt).n();
flt.E(validator);
flt.p().E(validator);
validator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
validator.AddBlockedCertificates(((Zu)flt).M());
d(0,"ASiCVerifier.BeforeValidateTimestamp.Validator",validator);
// Without a signer from M, a second lookup runs against the helper's storage I, but only when dd
// is set.
if (signer != null) validator.Validate(signer,(SBCustomCertStorage.TElCustomCertStorage)null,flt.dO(),timestamp.TSPInfo.Time,ref validity,ref reasons); else if (flt.dd() != null) {
signer = timestamp.TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)((Zu)flt).I());
if (signer != null) validator.Validate(signer,(SBCustomCertStorage.TElCustomCertStorage)null,flt.dO(),timestamp.TSPInfo.Time,ref validity,ref reasons);
}
((Zu)flt).rr(Zm.A(validity));
((Zu)flt).rN(Zm.n(reasons));
((Zu)flt).rg(validator.InternalLogger.Log.Text);
}
finally {
// The helper's p is called with the validator before it is disposed, even when validation throws.
flt.p().p(validator);
object disposable = validator;
sbx220k.jV.p(ref disposable);
validator = (SBCertValidator.TElX509CertificateValidator)disposable;
}
info.N = flt.dF();
info.fle = flt.dq();
info.flf = flt.dG();
string subject;
if (signer != null) subject = signer.SubjectRDN.SaveToDNString(); else  subject = "";
H(index,subject,flt.dF(),flt.dq());
}
else  info.N = 3;
}
/// <summary>
/// Sets defaults and wires the helper's callbacks to this class's hooks. fmh starts true, so
/// extraction hooks stay idle unless jM or jt turn them on.
/// </summary>
public bVq(object owner, object context):base(owner,context) {
fls = null;
flu = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
flv = "";
w = null;
fly = sbx220k.jV.A();
this.C = "";
flw = null;
flz = sbx220k.jV.A();
flx = null;
fmb = "";
this.S = "";
fmf = false;
fmd = false;
fmh = true;
fme = false;
flt = new bLu();
flt.rw(new bLV(J));
flt.rH(new bLC(y));
flt.rX(new bLO(z));
flt.rE(new bLG(H));
flt.rS(new bLP(DD));
flt.rK(new bLN(r));
flt.M(new eZ(this.m));
flt.V(new dq(DT));
flt.u(new db(B));
flt.f(new dR(oQ));
flt.Y(new dL(DR));
flt.p().V(new ZW(i));
flt.p().u(new Zf(this.e));
flt.p().f(new Zk(l));
flt.p().Y(new ZV(Do));
flt.p().Z(new ZC(DT));
flt.p().rt(new ZO(B));
flt.p().rr(new ZP(oQ));
flt.p().rN(new ZA(DR));
fmc = new System.IO.MemoryStream();
fmj = true;
fmk = false;
fml = new ZL();
fmm = new ZS();
fmn = new ZT();
K = new bkZ();
fmo = new dm();
fmp = new bXL();
fmp.oD(true);
Zd.d().W();
}
/// <summary>
/// Disposes the owned helpers and lists, and the container if it is still open, before base
/// cleanup.
/// </summary>
public override void DG() {
object disposable = flu;
sbx220k.jV.p(ref disposable);
flu = (SBDiskFSAdapter.TElDiskFileSystemAdapter)disposable;
disposable = flt;
sbx220k.jV.p(ref disposable);
flt = (bLu)disposable;
disposable = fmc;
sbx220k.jV.p(ref disposable);
fmc = (System.IO.MemoryStream)disposable;
disposable = fml;
sbx220k.jV.p(ref disposable);
fml = (ZL)disposable;
disposable = fmm;
sbx220k.jV.p(ref disposable);
fmm = (ZS)disposable;
disposable = fmn;
sbx220k.jV.p(ref disposable);
fmn = (ZT)disposable;
disposable = K;
sbx220k.jV.p(ref disposable);
K = (bkZ)disposable;
disposable = fmo;
sbx220k.jV.p(ref disposable);
fmo = (dm)disposable;
disposable = fmp;
sbx220k.jV.p(ref disposable);
fmp = (bXL)disposable;
disposable = fls;
sbx220k.jV.p(ref disposable);
fls = (SBASiCContainer.TElASiCContainer)disposable;
base.DG();
}
/// <summary>
/// Starts an edit session: open, list entries, collect signatures, optionally validate, then call
/// the Tx hook. The order matters, since TU needs the opened container and TG reads the infos TU
/// built.
/// </summary>
public void RC() {
if (fmd) sbx220k.jV.n(1048579,"The component is already in edit mode");
try {
try {
flz = sbx220k.jV.A();
Tj();
TQ();
TU();
if (fmk && K.get_Count() > 0) TG();
Tx();
fmd = true;
}
catch ( jP ) {
throw ;
}
catch ( System.Exception ex ) {
Hf.b(ex,"Operation failed");
}
}
catch ( System.Exception ) {
// Anything that escapes the inner handlers closes and disposes the container before being
// rethrown, so fls is not left open.
W(false);
throw;
}
}
/// <summary>
/// Ends an edit session, optionally compressing with update mode fme first. The edit flag is
/// cleared and TS called even when closing fails.
/// </summary>
public void jp(bool saveChanges) {
if (fls == null) sbx220k.jV.n(1048579,"The document is not opened");
if (!(fmd)) sbx220k.jV.n(1048579,"The component is not in edit mode");
try {
flz = sbx220k.jV.A();
if (saveChanges) {
d(0,"ASiCSigner.BeforeSign.ASiCContainer",fls);
t(fls,fme);
}
try {
W(saveChanges);
}
finally {
fmd = false;
TS();
}
}
catch ( jP ) {
throw ;
}
catch ( System.Exception ex ) {
Hf.b(ex,"Operation failed");
}
}
/// <summary>
/// Validates one info by flat index on the open container.
/// </summary>
public void jL(int index) {
if (fls == null) sbx220k.jV.n(1048579,"The document is not opened");
E(index);
}
/// <summary>
/// Extracts one file by its archive path into fma, with the extraction hooks enabled for this call
/// only.
/// </summary>
public void jM(string path) {
if (fls == null) sbx220k.jV.n(1048579,"The document is not opened");
fmh = false;
try {
SBArcZip.TElZipArchiveDirectoryEntry entry;
entry = fls.Directory.EntryWithPath(path);
if (entry != null) {
if (entry.IsDirectory)  sbx220k.jV.n(1048583,"The archive entry is a directory"); else  fls.Extract(entry,fma);
}
else  sbx220k.jV.n(1048583,"The specified file was not found in archive");
}
finally {
fmh = true;
}
}
/// <summary>
/// Extracts the files that the chosen info refers to, meaning names for which info.fla.IndexOf
/// returns 0 or more. Directories and the entry named mimetype are skipped.
/// </summary>
public void jt(int index) {
if (fls == null) sbx220k.jV.n(1048579,"The document is not opened");
if (index < 0 || index >= K.get_Count()) sbx220k.jV.V(index,"Index out of bounds");
bkm info = RP().L(index);
fmh = false;
try {
int limit;
limit = fls.Directory.EntriesCount - 1;
int pos;
pos = 0;
if (pos <= limit) {
limit++;
do {
SBArcZip.TElZipArchiveDirectoryEntry entry = fls.Directory[pos];
if (!(entry.IsDirectory) && !SBStrUtils.__Global.StringEquals(entry.FileName,"mimetype") && info.fla.IndexOf(entry.FileName) >= 0) fls.Extract(entry,fma);
pos++;
} while (pos!=limit);
}
}
finally {
fmh = true;
}
}
[System.Runtime.CompilerServices.SpecialName]
public bool Ry() {
return TH();
}
[System.Runtime.CompilerServices.SpecialName]
public void jq(bool value) {
ji(value);
}
[System.Runtime.CompilerServices.SpecialName]
public int Rw() {
return Tm();
}
public override sbx220k.jW.CJ DS() => bVq.wd.d;
/// <summary>
/// Records one timestamp token in fmo under the owning info's flat index and marks that info as
/// having a timestamp. The signer is looked up in the pooled certificates first, then through M; a
/// signer found through M is passed to bqR.C with fml.
/// </summary>
private void RegisterTimestamp(SBTSPClient.TElClientTSPInfo tspInfo, int timestampType, int signatureIndex, bkm info, SBCustomCertStorage.TElMemoryCertStorage certs, ref SBX509.TElX509Certificate signer) {
dH timestamp;
timestamp = new dH();
timestamp.A(tspInfo);
timestamp.X(timestampType);
signer=tspInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)certs);
if (signer == null) {
signer=M(tspInfo.GetSignerID());
if (signer != null)  bqR.C(signer,fml,false);
}
if (signer != null) {
int limit;
limit = fml.get_Count() - 1;
int pos;
pos = 0;
if (pos <= limit) {
limit++;
do {
if (fml.b(pos).H.SameCertificate(signer)) {
timestamp.V(pos);
timestamp.bR(signer.SubjectRDN.SaveToDNString());
break;
}
pos++;
} while (pos!=limit);
}
}
timestamp.O(signatureIndex);
fmo.J((object)timestamp);
info.flp = true;
}
/// <summary>
/// Validates one CMS timestamp and copies the results into its fmo record, located by matching
/// token info. The position stays -1 when no record matches.
/// </summary>
private void ValidateTimestamp(SBCMS.TElCMSTimestamp timestamp, int timestampType, ref bool[] validateSignatureFlag, ref bool[] validateChainFlag, ref SBCertValidator.TElX509CertificateValidator validator, bkm info) {
SBX509.TSBCertificateValidity validity = default;
int reasons;
reasons = 0;
int timestampIndex;
timestampIndex = -1;
dH timestampInfo = null;
int limit;
limit = fmo.get_Count() - 1;
int pos;
pos = 0;
if (pos <= limit) {
limit++;
do {
if (RF().X(pos).Z(timestamp.Info)) {
timestampIndex = pos;
timestampInfo = RF().X(pos);
break;
}
pos++;
} while (pos!=limit);
}
flt.M(timestamp);
if (flt.Ly() != null) {
// The caller's flag arrays are replaced, so the hook's answer applies to this timestamp only.
validateSignatureFlag = sbx220k.jV.js(true);
validateChainFlag = sbx220k.jV.js(true);
j(timestampIndex,flt.Ly().oA(),flt.Ly().ob(),flt.Ly().on(),flt.LL() != null,validateSignatureFlag,validateChainFlag);
bool validateSignature = sbx220k.jV.jo(validateSignatureFlag);
bool validateChain = sbx220k.jV.jo(validateChainFlag);
if (validateSignature) {
// If the token's own check fails, the result is 2; otherwise the first signer's CMS validity is
// mapped through L.
if (timestamp.Validate()) flt.Ly().l_ = L(timestamp[0].Validate()); else  flt.Ly().l_ = 2;
SBX509.TElX509Certificate signer = M(timestamp.Info.GetSignerID());
if (validateChain && signer != null) {
validator = new SBCertValidator.TElX509CertificateValidator();
try {
flt.p().E(validator);
flt.E(validator);
validator.LookupCRLByNameIfDPNotPresent = true;
validator.Validate(signer,timestamp.Info.Certificates,flt.dO(),timestamp.Info.Time,ref validity,ref reasons);
flt.Ly().R = Zm.A(validity);
flt.Ly().bT(Zm.n(reasons));
flt.Ly().bW(validator.InternalLogger.Log.Text);
flt.p().p(validator);
}
finally {
object disposable = validator;
sbx220k.jV.p(ref disposable);
validator = (SBCertValidator.TElX509CertificateValidator)disposable;
}
}
else  {
flt.Ly().R = 3;
if (signer == null) flt.Ly().bT(32);
}
if (timestampInfo != null) {
timestampInfo.Y(flt.Ly().l_);
timestampInfo.W(flt.Ly().R);
timestampInfo.f(flt.Ly().oX());
timestampInfo.bW(flt.Ly().oW());
}
// A token with valid signature status whose chain is valid or was not checked updates info.K to
// the earliest such time. For example, if info.K holds a later time than this token, the token's
// time replaces it; an empty info.K simply takes the token's time.
if (flt.Ly().l_ == 0 && (!validateChain || flt.Ly().R == 0)) {
string earliest;
earliest = info.K;
int earliestLength;
if (earliest != null) earliestLength = earliest.Length; else  earliestLength = 0;
if (earliestLength > 0) {
System.DateTime current;
current = sbx220k.jV.W(info.K);
System.DateTime candidate;
candidate = sbx220k.jV.W(flt.Ly().oR());
if (SBDateUtils.__Global.DateTimeBefore(candidate,current)) info.K = sbx220k.jV.E(candidate);
}
else  info.K = flt.Ly().oR();
}
y(flt.Ly().oA(),flt.Ly().ob(),flt.Ly().on(),flt.Ly().oR(),flt.Ly().l_,flt.Ly().R,flt.Ly().oX());
}
}
}
/// <summary>
/// Factory that reports bVq as its type and creates instances; DS returns its shared instance d.
/// </summary>
public class wd: Hu.Cp {
internal static readonly bVq.wd d = new bVq.wd();
public wd() {
}
public override System.Type Dv() => typeof(bVq);
public override object i(object owner, object context) => new bVq(owner,context);
}
}
}
