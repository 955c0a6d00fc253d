/*
 * Builds, reads, appends to, deletes from and updates zip archives that live in a file, a stream
 * or a byte array, and answers the named settings that control this. Compression (CZ or MV)
 * chooses a compressor in EV and opens one writer in gux. For each selected index it runs S or v,
 * which builds and writes the entry through K or its async twin. Reading (Mq or Mb) opens P,
 * rebuilds the file list gma in LoadEntries and sets scanned, which B and SA depend on. Each
 * synchronous path has an async mirror, and both share these fields and base.E, which is set to 1
 * around scanning, to 2 around writing and to 0 afterwards.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace ipc220m {
internal sealed class WWG : WWW, WTD {
protected internal WAn P;

/// <summary>
/// Passes the buffer and count, with goo and gom, on to v; offset is not passed.
/// </summary>
public void qV(byte[] buffer, int offset, int count) {
v(buffer, count, goo, gom);
}

public void S(long value) {
startingOffset = value;
}

public long d() {
return startingOffset;
}

public bool Y() {
return inheritPermissions;
}

public void m(bool value) {
inheritPermissions = value;
}

/// <summary>
/// A null password is stored as empty. The value is also pushed to every entry already in gma, and
/// entries loaded later get it in LoadEntries.
/// </summary>
public void e(string value) {
password = value == null ? "" : value;
for (int i = 0; i < gma.Count; i++) {
((WWc)gma[i]).fP(password);
}
}

public bool t() {
return enableDeleteFileEvents;
}

public bool S() {
return closeArchiveAfterCompress;
}

public void N(bool value) {
closeArchiveAfterCompress = value;
}

public int F() {
return compressionMethod;
}

public void r(int value) {
compressionMethod = value;
}

public int X() {
return subAllocSize;
}

public void K(int value) {
subAllocSize = value;
}

public int j() {
return maximumModelOrder;
}

public void X(int value) {
maximumModelOrder = value;
}

public string K() {
return gum;
}

/// <summary>
/// Null becomes empty, so gum is never null when CZ hands it to MA.
/// </summary>
public void v(string value) {
if (value == null) value = "";
gum = value;
}

public override WJJ Cy() {
return gma;
}

protected internal override void MM() {
gma.Add(new WWr());
}

/// <summary>
/// Empty text gives an empty array. Otherwise the text is converted with gnw as an extra argument
/// when gnw is set, and without it when gnw is empty.
/// </summary>
private byte[] PasswordBytes(string text) {
if (text.Equals("")) return new byte[0];
else if (gnw.Equals("")) return WIf.fT(text);
else return WIf.fW(text, gnw);
}

public void W(bool value) {
gun = value;
}

public bool i() {
return gun;
}

public void c(bool value) {
E = value;
}

public bool z() {
return E;
}

/// <summary>
/// Besides storing V, this copies the flag into every existing entry. K later uses V only for
/// entries encrypted with the archive-wide password.
/// </summary>
public void G(bool value) {
V = value;
for (int i = 0; i < gma.Count; i++) {
((WWc)gma[i]).K(value);
}
}

public bool Ed() {
return V;
}

/// <summary>
/// Clearing archiveData makes the next Mq read from the stream f or the file goo instead of stale
/// in-memory bytes.
/// </summary>
public override void MV(string value) {
base.MV(value);
archiveData = null;
}

/// <summary>
/// Each branch matches one setting name. When setting.K() is true it returns the current value as
/// text; otherwise it applies the new value and returns "". Unmatched names go to the base class.
/// Names that start with "Files." use setting.G() as the index into gma.
/// </summary>
protected internal override async Task<string> b(WIB setting) {
if (setting.m("StartingOffset")) {
if (setting.K()) return d().ToString();
S(setting.v());
return "";
}
if (setting.m("markastext")) {
if (setting.K()) return i().ToString();
W(setting.P());
return "";
}
if (setting.m("writetoprogressevent")) {
if (setting.K()) return ((WWA)this).z().ToString();
((WWA)this).c(setting.P());
return "";
}
if (setting.m("enablestreamingencryption")) {
if (setting.K()) return z().ToString();
c(setting.P());
return "";
}
if (setting.m("aesgenerateuniquekeys")) {
if (setting.K()) return Ed().ToString();
G(setting.P());
return "";
}
if (setting.m("ignoreversion")) {
if (setting.K()) return ignoreVersion.ToString();
ignoreVersion = setting.P();
return "";
}
if (setting.m("Files.CompressionLevel")) {
// The value is read only when the index is below gma.Count. In every other case the code goes on
// to the set call for that index.
if (setting.K() && setting.G() < gma.Count) return ((WWr)gma[setting.G()]).qF().ToString();
((WWr)gma[setting.G()]).e(setting.i());
return "";
}
if (setting.m("Files.Salt")) {
if (setting.K() && setting.G() < gma.Count) {
byte[] currentSalt = ((WWr)gma[setting.G()]).hM();
return WIf.fJ(WIf.K(8, currentSalt));
}
byte[] newSalt = WIf.P(8, WIf.fA(setting.o()));
((WWr)gma[setting.G()]).fs(newSalt);
return "";
}
if (setting.m("UseFileModifiedByte")) {
if (setting.K()) return useFileModifiedByte.ToString();
useFileModifiedByte = setting.P();
return "";
}
if (setting.m("InheritPermissions")) {
if (setting.K()) return inheritPermissions.ToString();
inheritPermissions = setting.P();
return "";
}
if (setting.m("CompressionMethod")) {
if (setting.K()) return F().ToString();
r(setting.i());
return "";
}
if (setting.m("SubAllocSize")) {
if (setting.K()) return X().ToString();
K(setting.i());
return "";
}
if (setting.m("MaximumModelOrder")) {
if (setting.K()) return j().ToString();
X(setting.i());
return "";
}
if (setting.m("BlockSize")) {
if (setting.K()) return blockSize.ToString();
blockSize = setting.i();
return "";
}
if (setting.m("CloseArchiveAfterCompress")) {
if (setting.K()) return S().ToString();
N(setting.P());
return "";
}
// Read-only: a set request changes nothing and returns "".
if (setting.m("Files.FileHash")) {
if (setting.K() && setting.G() < gma.Count) return ((WWr)gma[setting.G()]).hD();
return "";
}
if (setting.m("forceZip64Format")) {
if (setting.K()) return forceZip64.ToString();
forceZip64 = setting.P();
return "";
}
if (setting.m("usePlatformCompressionApi")) {
if (setting.K()) return usePlatformCompressionApi.ToString();
usePlatformCompressionApi = setting.P();
return "";
}
if (setting.m("EnableDeleteFileEvents")) {
if (setting.K()) return enableDeleteFileEvents.ToString();
enableDeleteFileEvents = setting.P();
return "";
}
// Read-only. The index goes to SA, where a negative index checks every entry rather than one.
if (setting.m("VerifyPassword")) {
if (setting.K()) {
bool valid = await SA(setting.G());
return valid.ToString();
}
return "";
}
if (setting.m("UseIBM437AsDefaultEncoding")) {
if (setting.K()) return useIbm437AsDefaultEncoding.ToString();
useIbm437AsDefaultEncoding = setting.P();
return "";
}
return await base.b(setting);
}

/// <summary>
/// A non-empty archiveData makes Mq read from memory, and EE, F and B refuse to run.
/// </summary>
private byte[] archiveData = null;
protected internal string gum = "";
internal bool gun = false;
internal bool E = false;
internal bool V = false;
private bool ignoreVersion = false;
private bool useFileModifiedByte = false;
private bool inheritPermissions = false;
private string password = "";
private int encryptionAlgorithm = 0;
private long startingOffset = 0L;
private int compressionMethod = 0;
private int subAllocSize = 64;
private int maximumModelOrder = 16;
private int blockSize = 9;
/// <summary>
/// With the default true, each CZ or MV call finishes and closes its output. When false, state
/// stays busy and gux stays open across calls.
/// </summary>
private bool closeArchiveAfterCompress = true;
private int state = StateIdle;
private bool forceZip64 = false;
private bool useIbm437AsDefaultEncoding = true;
/// <summary>
/// Set only by LoadEntries and cleared by Mw or Mg. B refuses to run without it, and SA rescans
/// when it is false.
/// </summary>
private bool scanned = false;
private bool enableDeleteFileEvents = false;
private bool usePlatformCompressionApi = false;
internal WIO gux = null;

/// <summary>
/// goe is only set when the owner is a WTU. Otherwise o never changes a password and no prompt can
/// happen.
/// </summary>
public WWG(object owner, object settings) : base(settings) {
if (owner is WTU) {
goe = (WTU)owner;
}
}

/// <summary>
/// Reads the whole input in WWA.q-sized chunks until R returns -1 and feeds every chunk to eV. For
/// a caller's stream it counts the bytes read and moves back by that amount (IZ(-10000) after
/// 10,000 bytes), which lets K copy the same bytes afterwards. The Iy check comes after this move.
/// </summary>
private long ComputeCrc(string filePath, WJV stream) {
if (stream == null) {
WJx file = new WJx(filePath);
byte[] buffer = new byte[WWA.q];
int read = 0;
eV crc = new eV();
while ((read = file.R(buffer, 0, WWA.q)) != -1) crc.n(buffer, 0, read);
file.ID();
return crc.Ih();
} else {
long total = 0L;
byte[] buffer = new byte[WWA.q];
int read = 0;
eV crc = new eV();
while ((read = stream.R(buffer, 0, WWA.q)) != -1) {
total += read;
crc.n(buffer, 0, read);
}
stream.IZ(-total);
if (!stream.Iy()) {
throw new WIQ(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
}
return crc.Ih();
}
}

/// <summary>
/// Async twin of ComputeCrc, with the same chunking and rewind.
/// </summary>
private async Task<long> ComputeCrcAsync(string filePath, WJV stream) {
if (stream == null) {
WJx file = new WJx(filePath);
byte[] buffer = new byte[WWA.q];
int read = 0;
eV crc = new eV();
while ((read = await file.K(buffer, 0, WWA.q)) != -1) crc.n(buffer, 0, read);
file.ID();
return crc.Ih();
} else {
long total = 0L;
byte[] buffer = new byte[WWA.q];
int read = 0;
eV crc = new eV();
while ((read = await stream.K(buffer, 0, WWA.q)) != -1) {
total += read;
crc.n(buffer, 0, read);
}
stream.IZ(-total);
if (!stream.Iy()) {
throw new WIQ(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
}
return crc.Ih();
}
}

/// <summary>
/// Builds and writes one entry. The timestamp comes from the argument when a stream is given or
/// readFromFile is false, and from the file otherwise. Directories get a header and no data. Other
/// entries get a method, optional encryption and the size flag, then a header, then copied and
/// optionally hashed data. Returns null when gnx becomes set during the copy, in which case My is
/// never called.
/// </summary>
public WAK K(string entryName, string filePath, int attributes, string comment, WJV stream, long modified, WIO writer, int fileEncryptionAlgorithm, string filePassword, bool aesUniqueKeys, int compressionLevel, bool readFromFile, byte[] salt) {
bool reportProgress = writer is WIA || writer is WAz;
WAK entry = new WAK(entryName);
if (stream != null || !readFromFile) {
entry.bj(modified);
} else {
entry.bj(new WJA(filePath).P());
}
entry.bH(attributes);
entry.bd(comment);
entry.bW(i());
// Attribute bit 16 is the same bit EE sets for names ending in a slash. Such entries, like those
// whose path passes XF, are written with zero sizes and method 0.
if (XF(filePath) || (attributes & 16) == 16) {
entry.a(0);
entry.bP(10);
entry.P(0L);
entry.d(0L);
writer.Mf(entry);
} else {
// A negative level means the archive default gok. Level 0 stores the data with method 0 whatever
// compressionMethod says.
if (compressionLevel < 0) {
compressionLevel = gok;
}
entry.c(compressionLevel);
if (compressionLevel == 0) {
entry.a(0);
entry.bP(10);
} else {
switch (compressionMethod) {
case 0:
entry.a(8);
writer.ME(compressionLevel);
break;
case 1:
entry.a(98);
break;
case 2:
entry.a(12);
break;
}
}
// An archive-wide password takes priority over the per-file one. With it, the per-file algorithm
// and unique-key flag are replaced by encryptionAlgorithm and V.
if (!password.Equals("") || !filePassword.Equals("")) {
entry.z(gnw);
entry.br(password.Equals("") ? filePassword : password);
entry.e(true);
entry.i(password.Equals("") ? aesUniqueKeys : V);
entry.Y(salt);
fileEncryptionAlgorithm = password.Equals("") ? fileEncryptionAlgorithm : encryptionAlgorithm;
// For algorithm 0 the CRC is computed before the header is written, unless useFileModifiedByte is
// set, in which case W(true) is set instead.
if (fileEncryptionAlgorithm == 0) {
if (!useFileModifiedByte) {
// With no stream and nothing to read from disk there is no data yet, so 0 is used.
entry.H(stream == null && !readFromFile ? 0L : ComputeCrc(filePath, stream));
} else {
entry.W(true);
}
} else {
entry.X(fileEncryptionAlgorithm);
}
}
// Sizes above 4,200,000,000 bytes (for example a 4.3 GB stream) set the same flag as forceZip64.
// When a stream is given but is small, the size at filePath is still checked.
if (stream != null && stream.S.Length > 4200000000L) {
entry.r(true);
} else if (new WJA(filePath).o() > 4200000000L) {
entry.r(true);
}
if (forceZip64) {
entry.r(true);
}
writer.Mf(entry);
if (stream == null & readFromFile) {
stream = new WJx(filePath);
}
if (stream != null) {
HashAlgorithm hash = null;
// A hash is created from the name returned by t() unless WIf.fY rejects that name. A failure to
// create it becomes WIQ 300.
if (!WIf.fY(((WWA)this).t())) {
try {
hash = Iz.o(((WWA)this).t());
} catch (CryptographicException) {
throw new WIQ(300, "Not supported hash algorithm:" + ((WWA)this).t());
}
}
byte[] buffer = new byte[WWA.q];
int read = 0;
try {
byte[] hashOutput = new byte[WWA.q];
// The loop ends at -1 or once gnx is set. Every chunk adds to gom, may report progress through v
// with a null buffer, updates the hash and then goes to the writer.
while ((read = stream.R(buffer, 0, WWA.q)) != -1 && !gnx) {
gom += read;
if (reportProgress) {
v((byte[])null, 0, goo, gom);
}
if (read > 0 && hash != null) {
try {
hash.TransformBlock(buffer, 0, read, hashOutput, 0);
} catch (CryptographicException ex) {
throw new WIQ(301, "Error computing hash:" + WIQ.F(ex));
}
}
writer.f(buffer, 0, read);
((l)this).j(0);
}
if (hash != null) {
try {
// Finishes the digest with a zero-length final block so that hash.Hash can be stored on the entry.
hash.TransformFinalBlock(Wr.amb, 0, 0);
} catch (CryptographicException ex) {
throw new WIQ(301, "Error computing hash:" + WIQ.F(ex));
}
entry.N(hash.Hash);
}
} finally {
// The stream is closed here even when the caller supplied it.
stream.ID();
}
}
if (gnx) {
return null;
}
writer.My();
}
return entry;
}

/// <summary>
/// Async twin of K. Here the directory branch returns right after its header.
/// </summary>
public async Task<WAK> v(string entryName, string filePath, int attributes, string comment, WJV stream, long modified, WIO writer, int fileEncryptionAlgorithm, string filePassword, bool aesUniqueKeys, int compressionLevel, bool readFromFile, byte[] salt) {
bool reportProgress = writer is WIA || writer is WAz;
WAK entry = new WAK(entryName);
if (stream != null || !readFromFile) {
entry.bj(modified);
} else {
entry.bj(new WJA(filePath).P());
}
entry.bH(attributes);
entry.bd(comment);
entry.bW(i());
if (XF(filePath) || (attributes & 16) == 16) {
entry.a(0);
entry.bP(10);
entry.P(0L);
entry.d(0L);
await writer.Mn(entry);
return entry;
}
if (compressionLevel < 0) {
compressionLevel = gok;
}
entry.c(compressionLevel);
if (compressionLevel == 0) {
entry.a(0);
entry.bP(10);
} else {
switch (compressionMethod) {
case 0:
entry.a(8);
writer.ME(compressionLevel);
break;
case 1:
entry.a(98);
break;
case 2:
entry.a(12);
break;
}
}
if (!password.Equals("") || !filePassword.Equals("")) {
entry.z(gnw);
entry.br(password.Equals("") ? filePassword : password);
entry.e(true);
entry.i(password.Equals("") ? aesUniqueKeys : V);
entry.Y(salt);
fileEncryptionAlgorithm = password.Equals("") ? fileEncryptionAlgorithm : encryptionAlgorithm;
if (fileEncryptionAlgorithm == 0) {
if (!useFileModifiedByte) {
entry.H(stream == null && !readFromFile ? 0L : await ComputeCrcAsync(filePath, stream));
} else {
entry.W(true);
}
} else {
entry.X(fileEncryptionAlgorithm);
}
}
if (stream != null && stream.S.Length > 4200000000L) {
entry.r(true);
} else if (new WJA(filePath).o() > 4200000000L) {
entry.r(true);
}
if (forceZip64) {
entry.r(true);
}
await writer.Mn(entry);
if (stream == null & readFromFile) {
stream = new WJx(filePath);
}
if (stream != null) {
HashAlgorithm hash = null;
if (!WIf.fY(((WWA)this).t())) {
try {
hash = Iz.o(((WWA)this).t());
} catch (CryptographicException) {
throw new WIQ(300, "Not supported hash algorithm:" + ((WWA)this).t());
}
}
byte[] buffer = new byte[WWA.q];
int read = 0;
try {
byte[] hashOutput = new byte[WWA.q];
while ((read = await stream.K(buffer, 0, WWA.q)) != -1 && !gnx) {
gom = gom + read;
if (reportProgress) {
v((byte[])null, 0, goo, gom);
}
if (read > 0 && hash != null) {
try {
hash.TransformBlock(buffer, 0, read, hashOutput, 0);
} catch (CryptographicException ex) {
throw new WIQ(301, "Error computing hash:" + WIQ.F(ex));
}
}
await writer.qM(buffer, 0, read);
await base.V(0);
}
if (hash != null) {
try {
hash.TransformFinalBlock(Wr.amb, 0, 0);
} catch (CryptographicException ex) {
throw new WIQ(301, "Error computing hash:" + WIQ.F(ex));
}
entry.N(hash.Hash);
}
} finally {
stream.ID();
}
}
if (gnx) {
return null;
}
await writer.Mh();
return entry;
}

/// <summary>
/// Writes one gma entry. d and base.S decide through a one-element array whether to skip it. The
/// password may be replaced by the owner through o. After a write that gnx has not interrupted, the
/// values computed for the entry are copied back into the file record and v(index) is called.
/// </summary>
protected internal void S(int index, WIO writer) {
bool[] skip = new bool[] { d(((WWc)gma[index]).qi(), index) };
base.S(index, skip);
if (skip[0]) return;
WWc file = (WWc)gma[index];
// Attributes are read from disk only when the entry has no stream and its path passes XF.
if (file.hw() == null && XF(file.qi())) {
int dirAttributes = o(new WJA(file.qi()), true);
file.W(dirAttributes);
}
int attributes = file.S();
string filePassword = file.hl();
if (filePassword == null) filePassword = "";
string[] passwordHolder = new string[] { filePassword };
o(index, passwordHolder);
if (!filePassword.Equals(passwordHolder[0])) {
filePassword = passwordHolder[0];
}
WAK entry = K(file.qa(), file.qi(), attributes, file.i(), file.hw(), WJT.P(((WWc)gma.F(index)).t()), writer, file.hE(), filePassword, file.F(), file.qF(), file.a(), file.hM());
if (!gnx) {
file.Y(entry.B());
file.i(entry.v());
file.z(entry.K());
file.Q(true);
file.fW(entry.t());
v(index);
}
}

/// <summary>
/// Async twin of S(int, WIO). It calls the async v instead of K.
/// </summary>
protected internal async Task v(int index, WIO writer) {
bool[] skip = new bool[] { d(((WWc)gma[index]).qi(), index) };
base.S(index, skip);
if (skip[0]) return;
WWc file = (WWc)gma[index];
if (file.hw() == null && XF(file.qi())) {
int dirAttributes = o(new WJA(file.qi()), true);
file.W(dirAttributes);
}
int attributes = file.S();
string filePassword = file.hl();
if (filePassword == null) filePassword = "";
string[] passwordHolder = new string[] { filePassword };
o(index, passwordHolder);
if (!filePassword.Equals(passwordHolder[0])) {
filePassword = passwordHolder[0];
}
WAK entry = await v(file.qa(), file.qi(), attributes, file.i(), file.hw(), WJT.P(((WWc)gma.F(index)).t()), writer, file.hE(), filePassword, file.F(), file.qF(), file.a(), file.hM());
if (!gnx) {
file.Y(entry.B());
file.i(entry.v());
file.z(entry.K());
file.Q(true);
file.fW(entry.t());
v(index);
}
}

/// <summary>
/// Linear search with exact, case-sensitive string equality.
/// </summary>
public bool Y(string entryName) {
for (int i = 0; i < gma.Count; i++) if (((WWc)gma[i]).qa().Equals(entryName)) return true;
return false;
}

/// <summary>
/// Appends gma to the existing archive file; in-memory data, streamed archives and a missing file
/// are rejected first. Existing entries are loaded into a second instance, which shares goe and
/// copies settings, so this gma is untouched. A first pass marks each file to add, rename or
/// replace. Replaced entries are removed in a rewrite before the second pass writes the new ones.
/// </summary>
public async Task EE() {
if (((WWA)this).d()) m(125, "Component is busy.");
if (archiveData != null && archiveData.Length != 0) {
m(121, "Append not supported for in-memory archives.");
} else if (((WWA)this).f != null) {
m(121, "Append not supported for streamed archives.");
} else if (goo.Length == 0) {
m(121, "Append not supported for in-memory archives.");
} else if (!new WJA(goo).S()) {
m(119, "A valid archive filename must be specified.");
}
bool completed = false;
try {
try {
WWG existing = new WWG(goe, new object());
existing.m(Y());
existing.j(((WWW)this).S());
existing.MV(((WWA)this).Ed());
if (((WWA)this).d()) {
m(125, "Component is busy.");
}
if (base.E == 1 && !P.N()) {
P = new WAz(goo, EV(), gnw, goe);
existing.LoadEntries(P);
} else {
base.E = 1;
P = new WAz(goo, EV(), gnw, goe);
existing.LoadEntries(P);
}
bool[] toAdd = new bool[gma.Count];
bool[] toReplace = new bool[P.g];
bool replacing = false;
int addCount = 0;
gon = 0L;
gom = 0L;
for (int i = 0; i < gma.Count; i++) {
toAdd[i] = false;
if (((WWW)this).K(i)) continue;
WWc file = (WWc)gma[i];
// Entries with no path and no stream are flagged with P(false). A name ending in / or \ gets
// directory bit 16, and a zero timestamp becomes the current time.
if (!file.u() && WIf.fY(file.qi()) && file.hw() == null) {
file.P(false);
if (file.qa().EndsWith("/", StringComparison.Ordinal) || file.qa().EndsWith("\\", StringComparison.Ordinal)) {
file.W(file.S() | 16);
}
if (file.t() == 0L) {
long now = WJW.K();
now = WJT.j(now);
file.u(now);
}
} else {
file.P(true);
}
bool add = !file.a();
if (!file.u() && !d(file.qi(), i)) {
// A name clash goes to X, which may rename or allow overwrite starting from goh. If the archive
// has "a.txt" and X returns "a2.txt", the file is added under the new name and the old entry
// stays. If X keeps the name with overwrite true, the old entry is marked in toReplace.
if (!existing.Y(file.qa())) {
add = true;
} else {
string name = file.qa();
string[] newName = new string[] { name };
bool[] overwrite = new bool[] { goh };
X(newName, overwrite);
bool renamed = !name.Equals(newName[0]);
bool replace = overwrite[0];
if (replace | renamed) {
if (renamed) {
add = true;
file.m(newName[0]);
} else if (replace) {
add = true;
for (int j = 0; j < P.g; j++) {
if (name.Equals(P.P(j).j())) {
toReplace[j] = true;
break;
}
}
replacing = true;
}
}
}
// Neither renamed nor allowed to overwrite: the clash is reported with code 133 and the file is
// not added.
if (!add) {
K("File already exists in the archive.", 133, i, file.qa());
}
}
if (add) {
toAdd[i] = true;
if (file.hw() != null) gon = gon + file.hw().S.Length; else gon = gon + file.qt();
addCount++;
}
}
// P.m rewrites the archive without the marked entries. P is then closed and reopened, so the
// append works on the rewritten file.
if (replacing) {
base.E = 2;
await P.m(toReplace, existing);
EC();
P = new WAz(goo, EV(), gnw, goe);
base.E = 1;
}
if (addCount > 0) {
WAz appender = (WAz)P;
appender.MA(K());
// The size flag is set when the current size plus gon exceeds 4,200,000,000. It is also set when
// the entry count would pass 65534, for example 65,000 existing entries plus 600 new ones.
if (new WJA(goo).o() + gon > 4200000000L) {
appender.Ml(true);
}
if (P.g + gma.Count > 65534) {
appender.Ml(true);
}
base.E = 2;
for (int i = 0; i < gma.Count; i++) {
if (!toAdd[i]) continue;
// base.S can still skip a file that the first pass marked.
bool[] skip = new bool[1];
base.S(i, skip);
if (skip[0]) continue;
WWc file = (WWc)gma[i];
int attributes = file.S();
await v(file.qa(), file.qi(), attributes, "", file.hw(), WJT.P(file.t()), (WIO)appender, file.hE(), file.hl(), file.F(), file.qF(), file.a(), file.hM());
if (!gnx) {
file.Q(true);
v(i);
}
}
// When gnx is set, the appender is finished with F rather than wV.
if (gnx) {
await appender.F();
} else {
await appender.wV();
}
}
EC();
completed = true;
base.E = 0;
if (!gnx) {
await Mq();
}
gnx = false;
} catch (IOException ex) {
t(ex);
}
} finally {
// Unless a scan left E at 1 it returns to 0. If the try did not complete, P is closed, and an
// IOException from that close goes to t.
if (base.E != 1) base.E = 0;
if (!completed) {
try {
EC();
} catch (IOException ex) {
t(ex);
}
}
}
}

/// <summary>
/// Deletes the entries whose name matches mask but not gmc. The archive is rescanned first so that
/// the indexes in gma line up with P, and rescanned again afterwards unless gnx is set.
/// </summary>
public async Task F(string mask) {
if (((WWA)this).d()) {
m(125, "Component is busy.");
}
if (archiveData != null && archiveData.Length != 0) {
m(122, "Delete not supported for in-memory archives.");
}
try {
await Mq();
await P.W();
base.E = 2;
bool[] toDelete = new bool[gma.Count];
for (int i = 0; i < gma.Count; i++) toDelete[i] = v(((WWc)gma[i]).qa(), mask, false) && !v(((WWc)gma[i]).qa(), gmc, false);
await P.m(toDelete, this);
base.E = 1;
if (!gnx) {
await Mq();
}
gnx = false;
} catch (IOException ex) {
t(ex);
} finally {
if (base.E != 1) base.E = 0;
}
}

/// <summary>
/// Like F, but rewrites the matched entries through P.o. Copies of gma are taken before the rescan
/// so that properties the caller changed reach P.o. If Clone throws, the original object is used
/// instead.
/// </summary>
public async Task B(string mask) {
if (((WWA)this).d()) {
m(125, "Component is busy.");
}
if (archiveData != null && archiveData.Length != 0) {
m(122, "Delete not supported for in-memory archives.");
}
if (!scanned) {
m(116, "Please scan the archive first before updating.");
}
try {
WJJ originals = new WJJ();
for (int i = 0; i < gma.Count; i++) {
try {
originals.Add(((WWc)gma[i]).Clone());
} catch (Exception) {
originals.Add((WWc)gma[i]);
}
}
await Mq();
await P.W();
base.E = 2;
bool[] toUpdate = new bool[gma.Count];
for (int i = 0; i < gma.Count; i++) toUpdate[i] = v(((WWc)gma[i]).qa(), mask, false) && !v(((WWc)gma[i]).qa(), gmc, false);
await P.o(toUpdate, originals, this);
base.E = 1;
if (!gnx) {
await Mq();
}
gnx = false;
} catch (IOException ex) {
t(ex);
}
}

/// <summary>
/// Method 1 takes maximumModelOrder (default 16) and subAllocSize (default 64), and method 2 takes
/// blockSize (default 9). Any unknown value gets the same compressor as 0.
/// </summary>
public WWH EV() {
WWH compressor;
switch (compressionMethod) {
case 0:
compressor = new WAW();
break;
case 1:
compressor = new WTT(j(), X());
break;
case 2:
compressor = new WWU(blockSize);
break;
default:
compressor = new WAW();
break;
}
return compressor;
}

/// <summary>
/// On an idle call this opens gux. With a caller stream goc it uses WIJ, passing this as callback
/// only when gol is set. With gol and a file it uses WIJ over the file, or over null when goo is
/// empty. Otherwise it uses WIA over the file opened "rw". On a busy call it only runs base.F and
/// keeps writing to the same gux.
/// </summary>
public override async Task CZ() {
try {
if (state == StateIdle) {
if (!Ch()) return;
base.E = 2;
WJA archiveFile = goo.Equals("") ? null : new WJA(goo);
WWH compressor = EV();
if (gol && goc != null) {
gux = new WIJ(goc, compressor, gnw, this);
} else if (goc != null) {
gux = new WIJ(goc, compressor, gnw, (WTD)null);
} else if (gol && archiveFile == null) {
gux = new WIJ((WJV)null, compressor, gnw, this);
} else if (gol) {
gux = new WIJ(new WJH(archiveFile), compressor, gnw, this);
} else {
gux = new WIA(new WJO(archiveFile, "rw"), compressor, gnw);
}
gux.Ms(d());
gux.MR(true);
gux.MA(gum);
// The size flag is set when gon exceeds 4,200,000,000, when forceZip64 is set, or when gma holds
// 65534 entries or more.
if (gon > 4200000000L || forceZip64) gux.Ml(true);
if (!(gma.Count < 65534)) gux.Ml(true);
// Encrypting to a stream or with gol requires streaming encryption (E); without it, m is called
// with 106.
if (!password.Equals("") && (gol || goc != null)) {
if (!E) {
m(106, "Streaming not supported while encrypting zip files.");
}
}
if (!S()) {
state = StateBusy;
}
} else {
base.F();
}
// Only indexes flagged in gmb are written.
for (int i = 0; i < gma.Count; i++) {
if (gmb[i] && !gnx) await v(i, gux);
}
if (S()) {
if (!gnx) await gux.wV();
// The output is closed only when this class opened it (goc is null) or when gnz is set.
if (goc == null || gnz) gux.ID();
gux = null;
state = StateIdle;
}
} catch (Exception ex) {
state = StateIdle;
try {
if ((goc == null || gnz) && gux != null) gux.ID();
} catch (Exception) {
}
base.E = 0;
if (ex is IOException) {
t(ex);
} else {
if (ex is WIQ) {
throw (WIQ)ex;
}
string typeName = ex.GetType().Name;
string message = "Unknown exception type (" + typeName + "): " + WIQ.F(ex);
throw new WIQ(700, message);
}
}
base.E = 0;
// When gnx is set, v is called on the archive file with errors ignored, and Mw then clears the
// password, comment and other settings.
if (gnx) {
try {
new WJA(goo).v();
} catch (Exception) {
}
await Mw();
}
}

/// <summary>
/// Synchronous twin of CZ. It uses S(int, WIO), MZ and Mg.
/// </summary>
public override void MV() {
try {
if (state == StateIdle) {
if (!Ch()) return;
base.E = 2;
WJA archiveFile = goo.Equals("") ? null : new WJA(goo);
WWH compressor = EV();
if (gol && goc != null) {
gux = new WIJ(goc, compressor, gnw, this);
} else if (goc != null) {
gux = new WIJ(goc, compressor, gnw, (WTD)null);
} else if (gol && archiveFile == null) {
gux = new WIJ((WJV)null, compressor, gnw, this);
} else if (gol) {
gux = new WIJ(new WJH(archiveFile), compressor, gnw, this);
} else {
gux = new WIA(new WJO(archiveFile, "rw"), compressor, gnw);
}
gux.Ms(d());
gux.MR(true);
gux.MA(gum);
if (gon > 4200000000L || forceZip64) gux.Ml(true);
if (!(gma.Count < 65534)) gux.Ml(true);
if (!password.Equals("") && (gol || goc != null)) {
if (!E) {
m(106, "Streaming not supported while encrypting zip files.");
}
}
if (!S()) {
state = StateBusy;
}
} else {
base.F();
}
for (int i = 0; i < gma.Count; i++) if (gmb[i] && !gnx) S(i, gux);
if (S()) {
if (!gnx) gux.MZ();
if (goc == null || gnz) gux.ID();
gux = null;
state = StateIdle;
}
} catch (Exception ex) {
state = StateIdle;
try {
if ((goc == null || gnz) && gux != null) gux.ID();
} catch (Exception) {
}
base.E = 0;
if (ex is IOException) {
t(ex);
} else {
if (ex is WIQ) {
throw (WIQ)ex;
}
string typeName = ex.GetType().Name;
string message = "Unknown exception type (" + typeName + "): " + WIQ.F(ex);
throw new WIQ(700, message);
}
}
base.E = 0;
if (gnx) {
try {
new WJA(goo).v();
} catch (Exception) {
}
Mg();
}
}

/// <summary>
/// When WIf.fY does not reject gnw, gnw is returned. Otherwise the result is "IBM437" while
/// useIbm437AsDefaultEncoding is set (the default), or gnw when it is not.
/// </summary>
private string GetEncodingName() {
if (!WIf.fY(gnw)) {
return gnw;
} else if (useIbm437AsDefaultEncoding) {
return "IBM437";
} else return gnw;
}

/// <summary>
/// Replaces gma with one record per entry of archive, each added through MM and filled from that
/// entry. The comment goes into gum and scanned is set. EE calls this on a second instance, so only
/// that instance's list is replaced.
/// </summary>
private void LoadEntries(WAn archive) {
gma.Clear();
for (int i = 0; i < archive.g; i++) {
WAK entry = archive.P(i);
MM();
WWc file = (WWc)gma.F(i);
file.u(WJT.j(entry.oq()));
// Each U+00A0 in the names from L and G is replaced by 'á' before storing.
file.m(L(entry.j()).Replace('\u00A0', 'á'));
file.X(G(entry.j()).Replace('\u00A0', 'á'));
file.i(entry.v());
file.z(entry.K());
file.W(entry.oB());
file.r(entry.oN());
file.fP(password);
file.fQ(entry.Y());
file.Y(entry.B());
// fv gets oh() only when oo() is true, and 0 otherwise.
file.fv(entry.oo() ? entry.oh() : 0);
file.Q(true);
}
gum = archive.q;
scanned = true;
}

/// <summary>
/// Closes any earlier P, then reads from the stream f, from the file goo when archiveData is empty
/// (goo must not be empty), or from archiveData. Any failure empties gma and is passed to t.
/// </summary>
public override async Task Mq() {
if (((WWA)this).d()) m(125, "Component is busy.");
base.E = 1;
try {
if (P != null) EC();
if (((WWA)this).f != null) {
P = new WAn(((WWA)this).f, GetEncodingName(), goe, ignoreVersion);
} else if (archiveData == null || archiveData.Length == 0) {
if (goo.Equals("")) m(119, "A valid archive filename must be specified.");
P = new WAn(goo, GetEncodingName(), goe, ignoreVersion);
} else {
P = new WAn(archiveData, GetEncodingName(), goe, ignoreVersion);
}
await P.X();
P.v(usePlatformCompressionApi);
LoadEntries(P);
P.Q();
} catch (Exception ex) {
gma.Clear();
((WWA)this).j();
t(ex);
}
}

/// <summary>
/// Synchronous twin of Mq, using P.H instead of P.X.
/// </summary>
public override void Mb() {
if (((WWA)this).d()) m(125, "Component is busy.");
base.E = 1;
try {
if (P != null) EC();
if (((WWA)this).f != null) {
P = new WAn(((WWA)this).f, GetEncodingName(), goe, ignoreVersion);
} else if (archiveData == null || archiveData.Length == 0) {
if (goo.Equals("")) m(119, "A valid archive filename must be specified.");
P = new WAn(goo, GetEncodingName(), goe, ignoreVersion);
} else {
P = new WAn(archiveData, GetEncodingName(), goe, ignoreVersion);
}
P.H();
P.v(usePlatformCompressionApi);
LoadEntries(P);
P.Q();
} catch (Exception ex) {
gma.Clear();
((WWA)this).j();
t(ex);
}
}

/// <summary>
/// Only a non-empty per-entry password is converted and handed to P.
/// </summary>
protected internal override void MI(int index) {
string filePassword = ((WWc)gma[index]).hl();
if (!filePassword.Equals("")) P.K(PasswordBytes(filePassword));
}

protected internal override void MI() {
P.L();
}

protected internal override async Task Mx() {
await P.W();
}

protected internal override void MC() {
P.Q();
}

protected internal void EC() {
if (P != null) {
P.F();
}
}

/// <summary>
/// Extracts one entry. A directory entry only creates glz plus its path, when gob is set, the path
/// is non-empty and hb() is null. A file entry is written by v and then gets its attributes through
/// j. On WIQ 105 the owner is asked for a password. An empty answer rethrows; otherwise the new
/// password is stored and the extraction retried, for as long as the owner keeps giving passwords.
/// </summary>
protected internal override void Mq(int index) {
try {
WAK entry = P.P(index);
WWc file = (WWc)gma[index];
if ((entry.oB() & 16) != 0) {
if (file.qi().Length > 0 && gob && file.hb() == null) {
string directory = glz + file.qi();
if (!new WJA(directory).S()) {
bool created = new WJA(directory).e();
if (!created) m(113, "Failed to create necessary directories.");
}
}
} else {
bool extracted = v(file.qi(), file.qa(), P.B(index), P.P(index).oq(), index, file.hb());
if (file.hb() == null & extracted && !gnx && gob && !file.qi().Equals("")) j(new WJA(glz + file.qi()), file.S());
}
} catch (IOException ex) {
t(ex);
} catch (WIQ ex) {
if (ex.j() == 105) {
string[] passwordHolder = new string[] { "" };
o(index, passwordHolder);
if (passwordHolder[0].Length == 0) {
throw;
}
((WWc)gma[index]).fP(passwordHolder[0]);
MI(index);
Mq(index);
} else {
throw;
}
}
}

/// <summary>
/// Async twin of Mq(int). The WIQ is held in error and retried after the try, so the retry can be
/// awaited.
/// </summary>
protected internal override async Task Mb(int index) {
WIQ error = null;
try {
WAK entry = P.P(index);
WWc file = (WWc)gma[index];
if ((entry.oB() & 16) != 0) {
if (file.qi().Length > 0 && gob && file.hb() == null) {
string directory = glz + file.qi();
if (!new WJA(directory).S()) {
bool created = new WJA(directory).e();
if (!created) m(113, "Failed to create necessary directories.");
}
}
} else {
bool extracted = await f(file.qi(), file.qa(), P.B(index), P.P(index).oq(), index, file.hb());
if (file.hb() == null & extracted && !gnx && gob && !file.qi().Equals("")) j(new WJA(glz + file.qi()), file.S());
}
} catch (IOException ex) {
t(ex);
} catch (WIQ ex) {
error = ex;
}
if (error != null) {
if (error.j() != 105) {
throw error;
}
string[] passwordHolder = new string[] { "" };
o(index, passwordHolder);
if (passwordHolder[0].Length == 0) {
throw error;
}
((WWc)gma[index]).fP(passwordHolder[0]);
MI(index);
await Mb(index);
}
}

protected internal override void MR() {
if (P != null) EC();
}

/// <summary>
/// After the base reset, e("") also clears the password on every entry left in gma.
/// </summary>
public override async Task Mw() {
await base.Mw();
e("");
v("");
W(false);
startingOffset = 0L;
scanned = false;
usePlatformCompressionApi = false;
forceZip64 = false;
enableDeleteFileEvents = false;
state = StateIdle;
}

public override void Mg() {
base.Mg();
e("");
v("");
W(false);
startingOffset = 0L;
scanned = false;
usePlatformCompressionApi = false;
forceZip64 = false;
enableDeleteFileEvents = false;
state = StateIdle;
}

/// <summary>
/// Ensures a scan, then opens P and checks either every entry (negative index) or only the given
/// one. Each entry first gets its password through MI. For entries where Y() is true, P.B(i) is
/// tried; if it throws, valid becomes false and the loop stops. Any other exception is swallowed
/// and leaves valid true. P.Q runs in the finally block.
/// </summary>
public async Task<bool> SA(int index) {
bool valid = true;
if (!scanned) {
await Mq();
}
try {
try {
await P.W();
for (int i = 0; i < P.O.Length; i++) {
if (index >= 0 && index != i) continue;
WAK entry = P.O[i];
MI(i);
if (entry.Y()) {
WJV stream = null;
try {
try {
stream = P.B(i);
} catch (Exception) {
valid = false;
break;
}
} finally {
if (stream != null) {
try {
stream.ID();
} catch (Exception) {
}
}
}
}
}
} catch (Exception) {
}
} finally {
try {
P.Q();
} catch (Exception) {
}
}
return valid;
}

/// <summary>
/// The holder is changed only by a WTU owner, so without one the caller keeps its own password.
/// </summary>
public void o(int index, string[] passwordHolder) {
if (goe != null && goe is WTU) {
((WTU)goe).F(index, passwordHolder);
}
}

private static int StateIdle = 0;
private static int StateBusy = 1;
}
}
