/*
 * Builds a self-extracting archive. An extractor executable is copied to the archive path, its
 * text strings are written into it as Windows resources of type "ZIP", and then the inherited
 * archiving run starts with all of its output appended to the same file. The stub is an embedded
 * resource chosen by the system ANSI code page, unless a stub path was set through the
 * "extractorstub" property handled in a1. Output bytes reach disk through the e override, which
 * writes only while g holds outputStream open, and progress goes to the owner when the owner is an
 * ipz72bs.
 */
using System;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.core {
class ipz72ae : ipz72be {

[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
internal static extern IntPtr BeginUpdateResource(string pszFileName, bool bDeleteExistingResources);

[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
internal static extern bool EndUpdateResource(IntPtr hUpdate, bool fDiscard);

[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
internal static extern bool UpdateResource(IntPtr hUpdate, string lpType, int lpName, int lpLang, byte[] lpData, int cbData);

/// <summary>
/// Every text field starts from this same value, and g compares extractorStub against it to tell
/// whether a custom stub path was set.
/// </summary>
private string completeMessage = ipz72i.a(ipz72a4.d);
private string archiveFile = ipz72i.a(ipz72a4.d);
private string sourceDirectory = ipz72i.a(ipz72a4.d);
private string extractorText3 = ipz72i.a(ipz72a4.d);
private string extractorText1 = ipz72i.a(ipz72a4.d);
private string extractorText2 = ipz72i.a(ipz72a4.d);
private string extractorText4 = ipz72i.a(ipz72a4.d);
private string extractorStub = ipz72i.a(ipz72a4.d);

/// <summary>
/// Open only during g's append phase. e writes through it, and both g and v close and clear it.
/// </summary>
private FileStream outputStream = null;
private ipz72bs progressSink = null;

public ipz72ae(Object owner, Object arg) : base(owner,arg) {
SetCompleteMessage("Extraction Complete.");
// The owner receives progress only when it is an ipz72bs; otherwise progress is dropped.
if (owner is ipz72bs) progressSink = (ipz72bs)owner;
}

public void i(string value) { archiveFile = value; }
public string n() { string r = archiveFile; return r; }

public void g(string value) { sourceDirectory = value; }
public string f() { string r = sourceDirectory; return r; }

public void f(string value) { extractorText1 = value; }
public string e() { string r = extractorText1; return r; }

public void k(string value) { extractorText2 = value; }
public string c() { string r = extractorText2; return r; }

public void j(string value) { extractorText4 = value; }
public string i() { string r = extractorText4; return r; }

public void h(string value) { extractorText3 = value; }
public string h() { string r = extractorText3; return r; }

private void SetExtractorStub(string value) { extractorStub = value; }
private string GetExtractorStub() { string r = extractorStub; return r; }

private void SetCompleteMessage(string value) { completeMessage = value; }
private string GetCompleteMessage() { string r = completeMessage; return r; }

/// <summary>
/// Restores the completion text, clears the source directory and closes any open output before the
/// base resets the rest.
/// </summary>
public override void v() {
SetCompleteMessage("Extraction Complete.");
g("");
if(outputStream != null) outputStream.Close();
outputStream = null;
base.v();
}

/// <summary>
/// Handles two properties by name, with request.a() choosing between returning the stored value and
/// storing request.f(). Every other name goes to the base.
/// </summary>
protected internal override ipz72i a1(ipz72ai request) {
if (request.a(ipz72i.a("extractorstub"))) {
if (request.a()){ return ipz72i.a(GetExtractorStub()); }
else { SetExtractorStub(ipz72i.a(request.f())); return ipz72i.a(""); }
} else if (request.a(ipz72i.a("CompleteMessage"))) {
if (request.a()){ return ipz72i.a(GetCompleteMessage()); }
else { SetCompleteMessage(ipz72i.a(request.f())); return ipz72i.a(""); }
} else {
return base.a1(request);
}
}

public void d() {
g();
}

public void g() {
Stream target = null;
Stream source = null;
byte[] buffer=new byte[2048];

int count = 0;

if (extractorStub.Equals(ipz72i.a(ipz72a4.d))) {
// Code page 932 selects the Japanese variant of the embedded stub; any other code page takes the
// default one.
if (Encoding.Default.CodePage == 932) {
source = OpenResource("nsoftware.RalnoLor.ZipExtractor.exe.Japanese");
} else {
source = OpenResource("nsoftware.RalnoLor.ZipExtractor.exe");
}
} else {
source = OpenSourceFile(extractorStub);
}

target = CreateTargetFile(archiveFile);

// Copies the stub in 2048-byte chunks until Read returns 0.
while ((count = source.Read(buffer, 0, buffer.Length)) > 0) {
target.Write(buffer, 0, count);
}

source.Close();
target.Flush();
target.Close();

bool failed = false;
IntPtr hUpdate = IntPtr.Zero;
try {
// Passing false keeps the stub's existing resources, so only the entries below are added or
// replaced.
hUpdate = BeginUpdateResource(archiveFile, false);
if (hUpdate.Equals(IntPtr.Zero)) {
 	string strError = string.Format("Cannot update SFX resources.");
	throw new ipz72b0(152, ipz72i.a(strError));
}

// UpdateStringResource writes nothing for an empty value, so entry 2000 and any unset text keep
// whatever the stub already holds.
UpdateStringResource(hUpdate, "ZIP", 2000, "");
UpdateStringResource(hUpdate, "ZIP", 2001, extractorText1);
UpdateStringResource(hUpdate, "ZIP", 2002, extractorText2);
UpdateStringResource(hUpdate, "ZIP", 2003, extractorText3);
UpdateStringResource(hUpdate, "ZIP", 2004, extractorText4);
UpdateStringResource(hUpdate, "ZIP", 2005, completeMessage);

} catch {
failed = true;
throw;
} finally {
// fDiscard is true after any failure, so all queued changes are dropped and the file keeps the
// plain stub. On success the changes are committed here, before the file is reopened for
// appending.
EndUpdateResource(hUpdate, failed);
}

//Set up stream to Output file.

try{
// Append mode places the archive data after the stub bytes. At this point outputStream.Length is
// the stub size, and that value is passed to the inherited a(long) below.
outputStream = new FileStream(archiveFile,FileMode.Append,FileAccess.Write);

f(true);

// Adds everything under the source directory with a "*" pattern. For example, "C:\src" becomes
// "C:\src\*".
i(ipz72i.a(Path.Combine(f(), "*")));

a0(ipz72i.a(""));

a(outputStream.Length);

a(true);

y();

}finally {
// Closing in the finally releases the file handle even when the run throws.
if(outputStream != null) outputStream.Close();
outputStream = null;
}

}

private static Stream OpenSourceFile(String cStr) {
try {
return File.OpenRead(cStr);
} catch(IOException e) {
throw new ipz72b9(305, ipz72i.a(e.Message));
}
}

private static Stream CreateTargetFile(String cStr) {
try {
return File.Create(cStr);
} catch(IOException e) {
throw new ipz72b9(306, ipz72i.a(e.Message));
}
}

private Stream OpenResource(String pszResourceName) {
Assembly myAssembly = this.GetType().Assembly;
Stream inStream = myAssembly.GetManifestResourceStream(pszResourceName);
if(inStream == null){
 	string strError = string.Format("Cannot find resource \"{0}\".", pszResourceName);
	throw new ipz72b3(151, ipz72i.a(strError));
}

return inStream;
}

private void UpdateStringResource(IntPtr hUpdate, String lpType, int lpName, String pszValue) {

if(pszValue.Length>0){

// The string is stored in the default ANSI encoding with a trailing NUL byte. For example, "Done"
// becomes 5 bytes.
UpdateBinaryResource(hUpdate, lpType, lpName, Encoding.Default.GetBytes(pszValue + "\0"));
}
}

private void UpdateBinaryResource(IntPtr hUpdate, String lpType, int lpName, byte[] bValue) {
// Language id 0 is passed. A false return raises error 152 naming the resource type.
if(!UpdateResource(hUpdate, lpType, lpName, 0, bValue, bValue.Length)) {
 	string strError = string.Format("Cannot update SFX resource \"{0}\".", lpType);
	throw new ipz72b3(152, ipz72i.a(strError));
}
}

/// <summary>
/// Runs for each chunk of output. Nothing is written when ai() is false, no output is open or data
/// is null, and a write IOException is reported through a(...) as error 112 instead of being
/// thrown. Progress is forwarded in every case.
/// </summary>
protected internal override void e(byte[] data, ipz72i entryName, long position, int progress) {
if (ai()) {
if(outputStream != null && data != null) {
try {
outputStream.Write(data, 0, data.Length);

}catch(IOException) {
a(new ipz72b3(112, ipz72i.a("Error writing archive to disk.")));
}
}
}

if(progressSink != null) {
progressSink.a(entryName, position, progress);
}
}

}
}
