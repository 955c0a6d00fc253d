/*
 * Compresses one input, either a caller stream or the file named by fileName, into an archive
 * stream or file, and extracts the entries of such an archive one at a time. Compress builds an
 * ipz82ak over the output with the current blockSize. Extraction keeps one ipz82dl reader in the
 * reader field: OpenReader creates it, e() prepares it, and f() writes the current entry through
 * ExtractEntry and closes the reader once no data remains. The km field marks the busy state that
 * the setters and entry points check.
 */
using System;
using System.ComponentModel;
using nsoftware.async;
namespace nsoftware.core {
internal class ipz82bf : ipz82b4, ipz82bu {
public ipz82bf(Object events, Object owner)
     : base((Object)owner) {
if (events is ipz82d3) {
base.k = (ipz82d3)events;
}
}
/// <summary>
/// When setting.b() is true the current value is returned as text; otherwise the value is stored
/// and an empty string is returned. Names not handled here fall through to base.be.
/// </summary>
protected internal override String be(ipz82c3 setting) {
if (setting.a("writetoprogressevent")) {
if (setting.b()) {
return "" + al();
} else {
i(setting.h());
return "";
}} else {
if (setting.a("BlockSize")) {
if (setting.b()) {
return "" + blockSize;
} else {
blockSize = setting.g();
return "";
}} else return base.be(setting);
}
}
private int entryIndex = 0;
/// <summary>
/// Passed to each new ipz82ak in Compress and changeable through the BlockSize setting.
/// </summary>
private int blockSize = 9;
/// <summary>
/// Set by e() once the reader is prepared. OpenReader clears it whenever it creates a reader, and
/// ExtractEntry clears it when it finishes, so every extraction prepares the reader again.
/// </summary>
private bool readerReady = false;
private nsoftware.core.j2cs.ipz82g inputStream = null;
private ipz82dl reader = null;
private String fileName = "";
public String h() {
return fileName;
    }
public void c(String name) {
if (km == 2) a(125, "Component is busy.");
fileName = ac(name);
    }
public void c(nsoftware.core.j2cs.ipz82g stream) {
inputStream = stream;
    }
public override void ad(String archiveFile) {
base.ad((String)(archiveFile));
bg();
    }
public void b(nsoftware.core.j2cs.ipz82g stream) {
kq = stream;
bg();
    }
public void a(nsoftware.core.j2cs.ipz82g stream) {
kp = stream;
    }
private String extractToPath = "";
public String i() {
return extractToPath;
    }
public void b(String path) {
extractToPath = ac(path);
// A separator ipz82b4.l is appended unless the path is empty or already ends in '/' or '\'. For
// example, "out" becomes "out" plus the separator, while "out/" is left unchanged.
if (!(path.Equals("")
 ? true
 : IsPathTerminated(path))) extractToPath = extractToPath + "" + ipz82b4.l;
    }
public void l() {
if (ai()) {
a(125, "Component is busy.");
}
base.d = false;
Compress(false);
    }
public void j() {
if (ai()) {
a(125, "Component is busy.");
}
base.d = false;
Compress(true);
    }
/// <summary>
/// Extracts entries for as long as g() reports more data. The loop stops early once f() has dropped
/// the reader at the end of the data, and errors raised while closing the reader afterwards are
/// ignored.
/// </summary>
public void k() {
ax();
OpenReader();
ax();
base.d = false;
while (g()) {
e();
f();
if (reader == null) break;
}
try {
 if (reader != null) {
reader.b2();
}
} catch (Exception) {
}
}
public void f() {
if (ai()) {
a(125, "Component is busy.");
}
base.d = false;
e();
ExtractEntry();
// When no data remains, the reader is closed and cleared, so the next call reopens the archive and
// entryIndex restarts at 0.
if (g()) {
this.km = 0;
} else {
this.km = 1;
if (reader != null) reader.b2();
reader = null;
}
}
protected internal override void bg() {
if (reader != null) {
try {
 reader.b2();
} catch (Exception ex) {
throw new ipz82b(ex);
}
finally {
reader = null;
}
}
}
/// <summary>
/// An ipz82b raised while opening is swallowed, so a missing archive gives false rather than an
/// exception.
/// </summary>
public bool g() {
try {
  OpenReader();
} catch (ipz82b) {
}
return reader != null ? reader.ac() : false;
    }
public void e() {
if (ai()) {
a(125, "Component is busy.");
}
if (kq == null && kt.Equals("")) {
a(119, "A valid archive filename must be specified.");
}
if (!readerReady) {
try {
 OpenReader();
if (!g()) {
reader.aa();
}
readerReady = true;
} catch (ipz82b ex) {
if (reader != null) {
if (kq == null) {
reader.b2();
}
reader = null;
}
throw ex;
}
}
}
public void a5(byte[] buffer, int offset, int length) {
a(buffer, length, kt, s);
}
/// <summary>
/// s counts the bytes read so far and t holds the input length. The callback a(0, cancel) can stop
/// the work before the target is checked or opened. While km is 2, c(String) refuses name changes.
/// </summary>
private void Compress(bool overwrite) {
this.s = 0;
nsoftware.core.j2cs.ipz82g input = inputStream;
nsoftware.core.j2cs.ipz82g output = kp;
ipz82ak compressor = null;
try {
try {
bool[] cancel;
byte[] buffer;
int count;
bool[] cancelFlag = new bool[1];
cancel = cancelFlag;
this.a(0, cancel);
if (cancel[0]) {
return;
}
this.CheckTargetFile(overwrite);
if (input == null) input = new nsoftware.core.j2cs.ipz82e(fileName);
this.t = input.a2();
this.km = 2;
// A caller stream kp takes priority. Otherwise the file kt is opened, and output is null when kt
// is empty.
if (output == null) output = (kt.Equals("") ? null : new nsoftware.core.j2cs.ipz82j(kt, overwrite));
compressor = new ipz82ak((nsoftware.core.j2cs.ipz82g)output, blockSize, (!ks)
 ? (ipz82bu)null
 : (ipz82bu)this);
buffer = new byte[ipz82b4.j];
// Reading stops at the end of the input or as soon as the abort flag base.d is set.
while ((count = input.a0(buffer, 0, ipz82b4.j)) > 0 && !(base.d)) {
this.s = this.s + count;
if (!ks) this.a((byte[])null, 0, kt, this.s);
compressor.a(buffer, 0, count);
((ipz82dc)this).i(0);
}
input.b2();
compressor.q();
// The output is left open only when it is the caller's stream kp and kn is false.
if (!(kp != null && !(kn))) if (output != null) output.b2();
if (base.d && base.e) {
new nsoftware.core.j2cs.ipz82f(kt).j();
base.d = false;
}
g(0);
((ipz82dc)this).i(0);
} catch (Exception ex) {
try {
if (input != null) input.b2();
if (output != null) output.b2();
if (compressor != null) compressor.q();
} catch (Exception) {
}
this.a(ex);
}
} finally {
km = 1;
}
}
/// <summary>
/// fileName temporarily holds the computed output name, so the callback a(entryIndex, skip) can
/// read or change it. The saved name is restored in the finally block.
/// </summary>
private void ExtractEntry() {
if (kq == null && kt.Equals("")) {
a(119, "A valid archive stream or filename must be specified.");
}
String savedName = fileName;
String outputName = this.BuildOutputName();
this.fileName = outputName;
try {
try {
this.s = 0;
OpenReader();
this.t = reader.z();
if (g()) {
reader.a(false);
}
this.km = 3;
bool[] skipFlag = new bool[1];
bool[] skip = skipFlag;
String nameBefore = fileName;
this.a(entryIndex, skip);
if (!ipz82be.c(fileName, nameBefore)) {
outputName = this.BuildOutputName();
}
bool skipped = skip[0];
// The rest of the entry is drained so the reader is left past it whenever it is skipped or b()
// declines to write it.
if (skipped) {
SkipToEnd();
} else {
System.DateTime now = System.DateTime.Now;
// The written file is stamped with the current time.
long modified = nsoftware.core.j2cs.ipz82o.b(now.Ticks);
if (!b(outputName, outputName, reader, modified, 0)) {
SkipToEnd();
}
}
if (!base.d && !(skipped)) {
g(entryIndex);
((ipz82dc)this).i(0);
}
// The index advances even for skipped entries, because it numbers the output names.
entryIndex = entryIndex + 1;
} catch (Exception ex) {
try {
if (reader != null) reader.b2();
reader = null;
} catch (Exception) {
}
this.a(ex);
}
} finally {
this.fileName = savedName;
this.km = 1;
this.readerReady = false;
}
}
private bool IsPathTerminated(String path) {
if (path.Length == 0) return false;
char last = path[path.Length - 1];
return last == '/' || last == '\\';
}
private void CheckTargetFile(bool overwrite) {
if (!kt.Equals("")) {
if (!overwrite) {
String[] names = new String[1];
names[0] = kt;
a(names, 0);
kt = names[0];
}
String targetPath = new nsoftware.core.j2cs.ipz82f(kt).e();
// When the input is a caller stream, the source path compared is ipz82b3.d.
String sourcePath = inputStream == null ? new nsoftware.core.j2cs.ipz82f(fileName).e() : ipz82b3.d;
if (targetPath.Equals(sourcePath)) {
a(112, "File cannot be compressed to itself.");
}
}
}
private void SkipToEnd() {
if (reader != null) {
while (reader.a1() != -1) {
}
}
}
/// <summary>
/// A reader is created only when none exists, either from the caller stream kq or from the file kt.
/// A new reader resets entryIndex and readerReady. An IOException is wrapped in ipz82b after any
/// partly created reader has been closed.
/// </summary>
private void OpenReader() {
if (reader == null) {
try {
if (kq != null) {
reader = new ipz82dl(kq);
} else {
if (kt.Length > 0) {
nsoftware.core.j2cs.ipz82f archive = new nsoftware.core.j2cs.ipz82f(kt);
reader = new ipz82dl((nsoftware.core.j2cs.ipz82g)new nsoftware.core.j2cs.ipz82e(kt), archive.c());
}
}
} catch (System.IO.IOException ex) {
try {
if (reader != null) reader.b2();
} catch (Exception) {
}
throw new ipz82b((Exception)ex);
}
entryIndex = 0;
readerReady = false;
}
}

/// <summary>
/// With extractToPath empty, the result is fileName unchanged. Otherwise the name comes from
/// ab(fileName) when fileName has no folder part, or from ab(kt), with a trailing ".bz2" stripped.
/// Example: with extractToPath "out/", fileName "", ab(kt) giving "data.txt.bz2" and entryIndex 1,
/// the result is "out/1_data.txt".
/// </summary>
private String BuildOutputName() {
if (extractToPath.Length == 0 && fileName.Length == 0) return "";
String result = "";
if (extractToPath.Length > 0) {
ah(extractToPath);
result = extractToPath;
}
String folder = ae(fileName);
if (extractToPath.Length == 0 && fileName.Length > 0) {
result += fileName;
} else {
bool noFolder = folder.Length == 0 && fileName.Length > 0;
String name = ab((noFolder ? fileName : kt));
if (name.ToLower().EndsWith(".bz2")) {
name = ipz82be.a(name, 0, name.Length - 4);
}
if (entryIndex > 0 && !noFolder) {
result = result + "" + "" + entryIndex + "_";
}
result = result + name;
}
// An empty result falls back to "noname".
if (result.Length == 0) result = "noname";
return result;
    }

}
}
