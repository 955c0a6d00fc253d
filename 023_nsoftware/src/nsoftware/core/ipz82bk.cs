/*
 * Base for archive handlers that keep a list kv of ipz82bg entries plus per-entry selection flags
 * kw, include masks kx, excluded attribute bits ky and an extraction root ku. z() fills the list
 * from '|'-separated names or wildcard masks, walking folders and skipping any path already seen.
 * ah() and u(String) run extraction: a7 first, then totals in t, then ProcessEntries, which calls
 * the subclass's bf for each entry that is not skipped, then a6. Mask matching is case-insensitive
 * unless ipz82b4.m is set.
 */
using System;
using System.ComponentModel;
using nsoftware.async;
namespace nsoftware.core {
internal abstract class ipz82bk : ipz82b4 {
public ipz82bk(Object owner)
     : base((Object)owner) {
// g turns on recursion into folders, both when adding files and for folder-prefixed masks in
// a(path, masks, resolvePaths).
this.n = true;
this.g = true;
}
public override void ad(String archiveFile) {
if (ai()) base.a(125, "Component is busy.");
try {
// Each entry's two position fields are reset to -1 before another archive is opened.
ab();
ak();
base.ad((String)(archiveFile));
} catch (System.IO.IOException ex) {
this.a((Exception)ex);
}
    }
protected internal bool g;
protected internal void ab() {
for (int i = 0; i < kv.a(); i++) {
((ipz82bg)kv.b(i)).c( -1L);
((ipz82bg)kv.b(i)).d( -1L);}
    }
protected internal String ku = "";
public virtual void q(String path) {
ku = ac(path);
if (!(path.Equals("")
 ? true
 : x(path))) ku = ku + "" + ipz82b4.l;
    }
public String k() {
return ku;
    }
protected internal nsoftware.core.j2cs.ipz82i kv = new nsoftware.core.j2cs.ipz82i();
public abstract void a8();
/// <summary>
/// Indexed like kv and reallocated whenever it is shorter than kv. A true value marks an entry as
/// selected.
/// </summary>
protected internal bool[] kw = new bool[0];
protected internal abstract void bf(int index);
public abstract void bd();
protected internal abstract void a7();
protected internal abstract void a6();
public void v(String masks) {
if (ai()) base.a(125, "Component is busy.");
kx = masks;
    }
protected internal String kx = "";
public String aa() {
return kx;
    }
protected internal int ky = 0;

private void SetExcludedAttributes(int attributes) {
if (ai()) base.a(125, "Component is busy.");
ky = attributes;
    }

/// <summary>
/// Numeric text is tried first. If parsing it throws, letters are read case-insensitively: H=2,
/// S=4, A=32, R=1. For example, "hr" gives 3, and ad() then turns 3 back into "HR".
/// </summary>
private void SetExcludedAttributes(String attributes) {
try {
 SetExcludedAttributes(ipz82ap.a(attributes));
return;
} catch (Exception) {
}
int flags = 0;
attributes = attributes.ToUpper();
if (attributes.IndexOf('H') != -1) flags = flags | 2;
if (attributes.IndexOf('S') != -1) flags = flags | 4;
if (attributes.IndexOf('A') != -1) flags = flags | 32;
if (attributes.IndexOf('R') != -1) flags = flags | 1;
SetExcludedAttributes(flags);
}

public String ad() {
String flags = "";
if ((ky & 2) == 2) flags += "H";
if ((ky & 4) == 4) flags += "S";
if ((ky & 32) == 32) flags += "A";
if ((ky & 1) == 1) flags += "R";
return flags;
    }
private bool extractFilesOnly = false;
public bool ae() {
return extractFilesOnly;
    }
public void d(bool value) {
extractFilesOnly = value;
    }
public void e(bool value) {
n = value;
    }
public bool ag() {
return n;
    }
public void f(bool value) {
if (ai()) base.a(125, "Component is busy.");
g = value;
    }
public bool ac() {
return g;
    }
protected internal override String be(ipz82c3 setting) {
if (setting.a("excludedattributes")) {
if (setting.b()) {
return "" + ad();
} else {
SetExcludedAttributes(setting.f());
return "";
}} else {
if (setting.a("GuiAvailable")) {
if (setting.b()) {
return "" + am();
} else {
aq(setting.h());
return "";
}} else {
if (setting.a("ExtractFilesOnly")) {
if (setting.b()) {
return "" + ae();
} else {
d(setting.h());
return "";
}} else return base.be(setting);
}}
}
/// <summary>
/// With a non-empty name and ko set, the name is prefixed with ku. If that path is an existing
/// directory, an entry ending in '/' returns true without calling b, and any other entry throws
/// error 112. An IOException from b is passed to base.a, and false is returned if control comes
/// back.
/// </summary>
protected internal bool a(String fileName, String entryName, nsoftware.core.j2cs.ipz82g stream, long modified, int attributes) {
if (!(fileName.Equals("") || !ko)) {
fileName = ku + fileName;
ah(fileName);
if (y(fileName)) {
if (!entryName.EndsWith("/")) {
throw new ipz82b(112, "Can't write file " + fileName + ": a directory of that name already exists.");
}
new nsoftware.core.j2cs.ipz82f(fileName).a(modified);
return true;
}
}
try {
 return b(fileName, entryName, stream, modified, attributes);
} catch (System.IO.IOException ex) {
base.a((Exception)ex);
}
return false;
    }
/// <summary>
/// Returns true when the entry must be left out: its attribute bits overlap ky, its full path
/// equals the archive kt, or it matches one of the masks kx. An entry with an empty name is never
/// excluded.
/// </summary>
protected internal bool e(int index) {
if (((ipz82bg)kv.b(index)).j().Equals("")) return false;
if ((ky & ((ipz82bg)kv.b(index)).n()) != 0) return true;
if (!kt.Equals("")) {
String entryPath = new nsoftware.core.j2cs.ipz82f(((ipz82bg)kv.b(index)).j()).e();
String archivePath = new nsoftware.core.j2cs.ipz82f(kt).e();
if (entryPath.Equals(archivePath)) return true;
}
return a(((ipz82bg)kv.b(index)).j(), kx, true);
    }

/// <summary>
/// Stream-backed entries must have a compressed name or error 124 is thrown. Otherwise true is
/// returned only for an empty name or a file that cannot be opened, and the latter is first
/// reported as error 111.
/// </summary>
protected internal bool a(String fileName, int index) {
if (((ipz82bg)kv.b(index)).e() != null) {
if ((((ipz82bg)kv.b(index)).f().Length == 0)) {
throw new ipz82b(124, "Must specify a compressed name when using the InputStream functionality.");
}
return false;
}
if (fileName.Equals("")) return true;
if (new nsoftware.core.j2cs.ipz82f(fileName).l()) return false;
try {
new nsoftware.core.j2cs.ipz82e(fileName).b2();
} catch (System.IO.IOException) {
a("Could not open file for read.", 111, index, fileName);
return true;
}
return false;
    }
/// <summary>
/// Totals in t only the entries that are not excluded, using the stream length for stream-backed
/// entries. Empty compressed names are filled with ab() of the file name.
/// </summary>
protected internal override bool u() {
if (ai()) base.a(125, "Component is busy.");
ak();
t = 0;
if (kw.Length < kv.a()) kw = new bool[kv.a()];
if (!base.u()) return false;
for (int i = 0; i < kv.a(); i++) {
if (((ipz82bg)kv.b(i)).f().Equals("")) ((ipz82bg)kv.b(i)).h(ab(((ipz82bg)kv.b(i)).j()));
bool excluded = e(i);
kw[i] = !excluded;
if (!excluded) {
if (((ipz82bg)kv.b(i)).e() != null) t += ((ipz82bg)kv.b(i)).e().a2(); else t += ((ipz82bg)kv.b(i)).s();
}}
return true;
    }

private void ProcessEntries(bool selectedOnly) {
this.km = 3;
for (int i = 0; i < kv.a(); i++) {
if (base.d) {
break;
}
// With selectedOnly, skip starts as the inverse of kw[i]. The callback a(i, skip) may then change
// it.
bool[] skipFlags = new bool[1]{( selectedOnly ? !kw[i] : false)};
bool[] skip = skipFlags;
this.a(i, skip);
if (skip[0]) {
continue;
}
if ((((ipz82bg)kv.b(i)).n() & ky) != 0) {
continue;
}
ae(i);
try {
 if (ae()) {
((ipz82bg)kv.b(i)).d(ab(((ipz82bg)kv.b(i)).j()));
}
bf(i);
} catch (ipz82b ex) {
// km drops to 1 while the error callback runs. Because the per-entry error is reported rather than
// rethrown, the loop goes on to the next entry.
this.km = 1;
a(ex.b(), ex.a(), i, ((ipz82bg)kv.b(i)).j());
this.km = 3;
}
g(i);
}
this.km = 1;
}
protected internal virtual void ae(int index) {
}

private void RunExtract(bool useMask, String masks) {
try {
base.d = false;
if (ai()) {
base.a(125, "Component is busy.");
}
if (this.km != 1) {
bd();
}
a7();
this.s = 0;
this.t = 0;
if (useMask) {
if (kw.Length < kv.a()) {
kw = new bool[kv.a()];
}
for (int i = 0; i < kv.a(); i++) {
// An entry is selected when its compressed name matches masks and does not match kx, with paths
// compared as written. Only selected entries add to t.
kw[i] = (this.a(((ipz82bg)kv.b(i)).f(), masks, false) ? !this.a(((ipz82bg)kv.b(i)).f(), kx, false) : false);
if (kw[i]) {
this.t = this.t + ((ipz82bg)kv.b(i)).s();
}}
} else {
for (int i = 0; i < kv.a(); i++) {
this.t = this.t + ((ipz82bg)kv.b(i)).s();
}}
this.ProcessEntries(useMask);
a6();
} catch (Exception ex) {
// After a failure the entry list is cleared before the exception is reported.
kv.Clear();
this.ak();
this.a(ex);
}
    }
public virtual void ah() {
this.RunExtract(false, "");
    }
public virtual void u(String masks) {
this.RunExtract(true, masks);
    }

/// <summary>
/// known holds full paths so no file is added twice, and the archive file itself is never added. A
/// directory becomes an entry only when it has a non-empty entry name. Children pass a null file,
/// so whether each one is a directory is read again.
/// </summary>
protected internal void a(String fileName, String entryName, nsoftware.core.j2cs.ipz82i known, nsoftware.core.j2cs.ipz82f file, bool isDirectory, bool recurse) {
if (file == null) {
file = new nsoftware.core.j2cs.ipz82f(fileName);
isDirectory = file.l();
}
String fullPath = file.e();
if (!kt.Equals("")) {
String archivePath = new nsoftware.core.j2cs.ipz82f(kt).e();
if (fullPath.Equals(archivePath)) return;
}
bool seen = known.Contains(fullPath);
if (!seen) known.Add(fullPath);
// A folder already in known is still walked when recursing.
if (seen && !(isDirectory && recurse)) {
} else {
if (!seen && (!isDirectory || entryName.Length > 0)) {
bb();
((ipz82bg)kv.b(kv.a() - 1)).h(entryName);
((ipz82bg)kv.b(kv.a() - 1)).d(fileName);
int attributes = this.a(file, isDirectory);
((ipz82bg)kv.b(kv.a() - 1)).a(new ipz82ap(attributes).a());
}
if (isDirectory && recurse) {
String[] children = file.f().g();
if (children == null) return;
for (int i = 0; i < children.Length; i++) {
String childFile = WithSeparator(fileName) + children[i];
String childEntry = WithSeparator(entryName) + children[i];
a(childFile, childEntry, known, null, false, recurse);
}}}
    }

protected internal virtual void bb() {
kv.Add(new ipz82bg());
}
/// <summary>
/// An empty path gives ipz82b3.d. Otherwise ipz82b4.l is appended unless the path already ends in
/// it or in '/'.
/// </summary>
private static String WithSeparator(String path) {
if (path.Length == 0) {
return ipz82b3.d;
}
char last = path[path.Length - 1];
if (last != ipz82b4.l && !(last == '/')) {
return path + "" + ipz82b4.l;
}
return path;
}

/// <summary>
/// An empty folder means ".". When g is set, subfolders whose names match the mask are added, and
/// every subfolder is scanned in turn. Files are added only when their names match. Entry names
/// always use '/' between folders, and base.d stops the scan.
/// </summary>
protected internal void a(String mask, String folder, String entryFolder, nsoftware.core.j2cs.ipz82i known) {
if (folder.Equals("")) folder = ".";
nsoftware.core.j2cs.ipz82f directory = new nsoftware.core.j2cs.ipz82f(folder).f();
String[] names = directory.g();
String path = "";
if (names == null) return;
for (int i = 0; i < names.Length; i++) {
if (base.d) return;
((ipz82dc)this).i(0);
path = folder;
char last = folder[folder.Length - 1];
if (last != ipz82b4.l && last != '/') path += "" + ipz82b4.l;
path = path + names[i];
nsoftware.core.j2cs.ipz82f file = new nsoftware.core.j2cs.ipz82f(path);
bool isDirectory = file.l();
if (isDirectory) {
if (g) {
if (c(names[i], mask)) this.a(path, "" + entryFolder + names[i] + '/', known, file, isDirectory, false);
this.a(mask, path, "" + entryFolder + names[i] + '/', known);
}} else {
if (c(names[i], mask)) {
a(path, "" + entryFolder + names[i] + "", known, file, isDirectory, false);
}}
}
    }
protected internal void a(String fileName, nsoftware.core.j2cs.ipz82i known) {
// Names without wildcards are added directly, recursing when g is set. Names with wildcards scan
// the folder ae(fileName) using ab(fileName) as the mask.
if (!w(fileName)) this.a(fileName, ab(fileName), known, null, false, g); else this.a(ab(fileName), ae(fileName), "", known);
}
private nsoftware.core.j2cs.ipz82i CollectFileNames() {
nsoftware.core.j2cs.ipz82i names = new nsoftware.core.j2cs.ipz82i();
for (int i = 0; i < kv.a(); i++) names.Add(new nsoftware.core.j2cs.ipz82f(((ipz82bg)kv.b(i)).j()).e());
return names;
}
public void z(String files) {
if (ai()) base.a(125, "Component is busy.");
try {
ak();
// known is first filled with the full paths of entries already listed, so names given again are
// skipped.
nsoftware.core.j2cs.ipz82i known = this.CollectFileNames();
nsoftware.core.j2cs.ipz82l tokens = new nsoftware.core.j2cs.ipz82l(files, "|");
while (tokens.c() && !base.d)
{
this.a(tokens.b().Trim(), known);
}

// An aborted add resets every setting through af().
if (base.d) af();
} catch (System.IO.IOException ex) {
this.a((Exception)ex);
}
    }

/// <summary>
/// Restores defaults: no archive, an empty list, no excluded attributes, empty masks and root, and
/// n and g true.
/// </summary>
public virtual void af() {
ad("");
kv.Clear();
SetExcludedAttributes(0);
h(false);
i(false);
v("");
q("");
e(true);
f(true);
af("");
base.d = false;
}

public override void a4(bool value) {
af();
base.a4((bool)(value));
}

/// <summary>
/// Returns true at the first non-empty mask that matches. A mask ending in '/' or '\' matches any
/// path that starts with it; for example, "docs/" matches "docs/a.txt". A mask with a folder part
/// needs an equal folder, or with g a wildcard mask whose folder prefixes the path's folder, and
/// the name part must then match. A mask with no folder needs a wildcard and is matched against
/// ab(path). A mask whose resolution throws IOException is skipped.
/// </summary>
protected internal bool a(String path, String masks, bool resolvePaths) {
nsoftware.core.j2cs.ipz82l tokens = new nsoftware.core.j2cs.ipz82l(masks, "|");
while (tokens.c())
{
String mask = tokens.b().Trim();
if (mask.Length == 0) continue;
if (resolvePaths) {
if (!ae(mask).Equals("")) {
    try {
String folder = new nsoftware.core.j2cs.ipz82f(ae(mask)).e();
if (!x(folder)) folder = folder + "" + ipz82b4.l;
mask = folder + ab(mask);
} catch (System.IO.IOException) {
continue;
}
}
if (!ae(path).Equals("")) {
    try {
String folder = new nsoftware.core.j2cs.ipz82f(ae(path)).e();
if (!x(folder)) folder = folder + "" + ipz82b4.l;
path = folder + ab(path);
} catch (System.IO.IOException) {
continue;
}
}
}
if (e(path, mask)) {
return true;
}
if (x(mask)) {
if (mask.Length <= path.Length) {
if (e(ipz82be.a(path, 0, mask.Length), mask)) {
return true;
}
} else {
if (!x(path)) {
if (e(path + @"\", mask) || e(path + "/", mask)) {
return true;
}
}
}
}
String maskName = ab(mask);
if (!maskName.Equals(mask)) {
if (e(ae(mask), ae(path)) || (g && d(ae(path), ae(mask)) && w(mask))) {
String fileName = ab(path);
if (fileName.Length > 0) {
if (c(fileName, maskName)) return true;
}
}
} else {
if (w(mask) && c(ab(path), mask)) {
return true;
}
}
}
return false;
    }
/// <summary>
/// Both sides are upper-cased unless ipz82b4.m is set, so the comparison ignores case by default.
/// </summary>
protected internal bool e(String first, String second) {
if (!ipz82b4.m) {
first = first.ToUpper();
second = second.ToUpper();
}
return first.Equals(second);
    }
protected internal bool d(String text, String prefix) {
if (!ipz82b4.m) {
text = text.ToUpper();
prefix = prefix.ToUpper();
}
return text.StartsWith(prefix);
    }
protected internal bool c(String name, String mask) {
if (!ipz82b4.m) {
name = name.ToUpper();
mask = mask.ToUpper();
}
return ipz82d9.a(name, mask);
    }
/// <summary>
/// '&lt;' counts as a wildcard along with '?' and '*'.
/// </summary>
protected internal bool w(String path) {
for (int i = 0; i < path.Length; i++) {
switch(path[i]) {
case '?':
case '*':
case '<':
return true;

}
}
return false;
    }
protected internal bool y(String path) {
return new nsoftware.core.j2cs.ipz82f(path).l();
    }
protected internal bool x(String path) {
if (path.Length == 0) return false;
char last = path[path.Length - 1];
return last == '/' || last == '\\';
    }
protected internal static int h = 256;

}
}
