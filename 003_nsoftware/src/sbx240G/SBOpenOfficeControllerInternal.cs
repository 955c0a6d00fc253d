/*
 * Opens an Office document from a path (ecx), a stream (ecy) or the array ecz, builds one hJc
 * record per signature handler with an hJY entry per signed part, validates those signatures, and
 * gets or sets a few document properties by name. Callers bracket work with j to open and h or v
 * to close; fvi counts nested opens, so only the outermost pair opens and releases fve. Edit mode
 * (C) works on an owned copy in fvf, held in memory or in a temp file from X, that i(save) hands
 * to LE.n and then deletes; read-only mode reads the input directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
namespace sbx240G
{
public class hJz : hhY
{
/// <summary>
/// The loaded document; non-null from a successful i or g until e, U or a failed-open cleanup
/// releases it.
/// </summary>
protected SBOffice.TElOfficeDocument fve;
/// <summary>
/// Stream the document is opened on: in edit mode an owned copy, in read-only mode the LE.B stream
/// or the caller's ecy, and null when g opens ecx by path.
/// </summary>
protected System.IO.Stream fvf;
/// <summary>
/// True when fvf belongs to this object; only then is fvf passed to YF.Y on release, so a caller's
/// ecy stream is just dropped.
/// </summary>
protected bool fvg;
/// <summary>
/// Temp copy path chosen by X; empty when no temp file is used, and i(save) deletes the file only
/// when this is set.
/// </summary>
protected string fvh;
/// <summary>
/// Nesting depth of j calls: j increments it, h and v decrement it and clamp at zero, and the
/// document is opened only when it is 0 and closed only when it returns to 0.
/// </summary>
protected int fvi;
/// <summary>
/// Edit flag fixed by the outermost j; saving and nested edit requests are refused while it is
/// false.
/// </summary>
protected bool C;
/// <summary>
/// List H falls back to when no signature is selected; W and ClearState clear it.
/// </summary>
protected hJF t;
/// <summary>
/// Currently selected list, either t or the fvb of the hJc chosen in RD; returned by v.
/// </summary>
protected hJF H;
/// <summary>
/// Returns every field to the closed state; the document and an owned stream go through YF.Y, while
/// a caller-owned stream is only dropped.
/// </summary>
private void ClearState()
{
object obj;

if (fve != null)
{
obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
}
if (fvg && fvf != null)
{
obj = fvf;
YF.Y(ref obj);
fvf = (System.IO.Stream)obj;
}
fvf = null;
fvg = false;
fvh = "";
fvi = 0;
C = false;
t.Clear();
}

/// <summary>
/// Hook run after each load; an override sets cancel[0] to true to abort. The default leaves it
/// false.
/// </summary>
protected virtual void bq(bool[] cancel)
{
}

/// <summary>
/// Announces DocumentLoaded through Rw, then passes the flag to bq in a one-element array so an
/// override can change it; a true result is reported as error 1048582 through YF.A, and inside j an
/// exception from this step leads to ReleaseFailedOpen.
/// </summary>
protected void A()
{
Rw("DocumentLoaded", "");
bool cancel = false;
bool[] cancelRef = YF.Cf(cancel);
this.bq(cancelRef);
cancel = YF.CC(cancelRef);
if (cancel)
YF.A(1048582, "Cancelled by the user");
}

/// <summary>
/// Picks an unused temp path in the edd directory: the input's file name, or temp.tmp when there is
/// none, with its extension replaced by tmp, then tmp plus YF.CY(1), YF.CY(2) and so on until
/// File.Exists is false. The file is not created here; i writes it right after.
/// </summary>
protected void X()
{
string fileName;
if (!YF.f(ecx))
fileName = SBStrUtils.__Global.SBExtractFileName(ecx);
else
fileName = "temp.tmp";
fvh = SBStrUtils.__Global.PathConcatenate(edd, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
int counter = 0;
while (true)
{
if (!System.IO.File.Exists(fvh))
{
break;
}

counter++;
fvh = SBStrUtils.__Global.PathConcatenate(edd, SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + YF.CY(counter)));
}
}

/// <summary>
/// Ends an edit session. When saving, LE.n receives the working stream with eda, edb and edd, and
/// its result goes to edc; this has to happen before fvf is released. The temp file is deleted
/// last, after the stream obtained on it has been released.
/// </summary>
protected void i(bool save)
{
if (save)
edc = LE.n(fvf, eda, edb, edd);
if (fvg && fvf != null)
{
object obj = fvf;
YF.Y(ref obj);
fvf = (System.IO.Stream)obj;
}
fvf = null;
fvg = false;
if (!YF.f(fvh))
System.IO.File.Delete(fvh);
}

/// <summary>
/// Opens for editing: checks the inputs, then builds an owned working copy in fvf so the document
/// never edits ecx or ecy in place. Inputs are taken in the order ecx, then ecz when ecy is null,
/// then ecy; an empty edd gives a memory copy, a set edd gives a temp file inside it.
/// </summary>
protected void i()
{
// j calls this only when fvi is 0, so this check matters only for a direct call.
if (fvi > 0)
YF.A(1048579, "Invalid component state");
// ecz counts as provided only with at least one element; a null or empty ecz with no ecx and no
// ecy is rejected.
if (YF.f(ecx) && ecy == null && ((ecz != null ? ((System.Array)ecz).Length : 0) == 0))
YF.A(1048578, "Neither input filename nor an input stream have been provided");
if (!(YF.f(ecx)) && ecy != null)
YF.A(1048578, "Either input filename or input stream should be specified, but not both");
if (!(YF.f(ecx)) && !System.IO.File.Exists(ecx))
YF.A(24117249, "The input file does not exist");
// Output settings are checked here, before any copy, because only edit mode saves.
if (!(YF.f(eda)) && edb != null)
YF.A(1048578, "Either output filename or output stream should be specified, but not both");
fvh = "";
if (!YF.f(ecx))
if (YF.f(edd))
{
// File input without edd: the whole file is copied into memory and rewound, and the source stream
// from LE.A goes to YF.Y in the finally whether or not the copy succeeded.
System.IO.Stream input = LE.A(ecx);
try
{
fvf = new System.IO.MemoryStream();
fvg = true;
SBStreams.__Global.CopyStream(input, fvf, 0, SBStreams.__Global.StreamSize(input), false);
SBStreams.__Global.SetStreamPosition(fvf, 0);
}
finally
{
object obj = input;
YF.Y(ref obj);
input = (System.IO.Stream)obj;
}
}
else
{
// File input with edd: the file is copied over the chosen temp path, overwriting is allowed, and
// the working stream then comes from LE.j on that copy.
try
{
this.X();
System.IO.File.Copy(ecx, fvh, true);
}
catch (System.Exception ex)
{
LE.M(ex, "Failed to create a temporary file");
}
fvf = LE.j(fvh);
fvg = true;
}
else
if (ecy == null)
{
// Array input: reached only when ecx is empty and ecy is null; LE.B(ecz) supplies the stream.
fvf = LE.B(ecz);
fvg = true;
}
else
if (YF.f(edd))
{
// Stream input without edd: copied into memory and rewound so Open reads from the start.
fvf = new System.IO.MemoryStream();
fvg = true;
SBStreams.__Global.CopyStream(ecy, fvf, 0, SBStreams.__Global.StreamSize(ecy), true);
SBStreams.__Global.SetStreamPosition(fvf, 0);
}
else
{
// Stream input with edd: X picks the path, LE.L gives the stream on it, and ecy's content is
// copied in and rewound.
try
{
this.X();
}
catch (System.Exception ex)
{
LE.M(ex, "Failed to create a temporary file");
}
fvf = LE.L(fvh);
fvg = true;
SBStreams.__Global.CopyStream(ecy, fvf, 0, SBStreams.__Global.StreamSize(ecy), true);
SBStreams.__Global.SetStreamPosition(fvf, 0);
}
// If Open or the hook fails, the document is released and i(false) drops the working stream and
// any temp file without saving, so no partial state remains.
fve = new SBOffice.TElOfficeDocument();
try
{
fve.Open(fvf);
this.d(0, ecw + ".AfterOpenDocument.OfficeDocument", fve);
}
catch (System.Exception ex)
{
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
this.i(false);
LE.M(ex, "Failed to load the Office file");
}
}

/// <summary>
/// Opens read-only without copying: a path is opened directly by fve, an array through an owned
/// LE.B stream, and ecy as-is with fvg false so closing leaves the caller's stream alone. Output
/// settings are not checked because nothing is saved.
/// </summary>
protected void g()
{
if (fvi > 0)
YF.A(1048579, "Invalid component state");
if (YF.f(ecx) && ecy == null && ((ecz != null ? ((System.Array)ecz).Length : 0) == 0))
YF.A(1048578, "Neither input filename nor an input stream have been provided");
if (!(YF.f(ecx)) && ecy != null)
YF.A(1048578, "Either input filename or input stream should be specified, but not both");
if (!(YF.f(ecx)) && !System.IO.File.Exists(ecx))
YF.A(24117249, "The input file does not exist");
fve = new SBOffice.TElOfficeDocument();
try
{
if (!YF.f(ecx))
fve.Open(ecx, true);
else
{
if (ecy == null)
{
fvf = LE.B(ecz);
fvg = true;
}
else
{
fvf = ecy;
fvg = false;
}
fve.Open(fvf, false, true);
}
}
catch (System.Exception ex)
{
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
if (fvg && fvf != null)
{
obj = fvf;
YF.Y(ref obj);
fvf = (System.IO.Stream)obj;
}
fvf = null;
fvg = false;
LE.M(ex, "Failed to load the Office file");
}
}

/// <summary>
/// Closes an edit session. If Close fails, save is turned off, so the finally only releases the
/// document, stream and temp file and LE.n is not called. The output and edit-mode checks come
/// after Close, and i(save) runs in the finally after the document is released.
/// </summary>
protected void e(bool save)
{
if (fvi > 0)
YF.A(1048579, "Invalid component state");
try
{
try
{
fve.Close();
}
catch (System.Exception ex)
{
save = false;
LE.M(ex, "Failed to save the file");
}

if (save && !(YF.f(eda)) && edb != null)
YF.A(1048578, "Either output filename or output stream should be specified, but not both");
if (save && !C)
YF.A(1048579, "The component is not in edit mode");
}
finally
{
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
this.i(save);
}
}

/// <summary>
/// Closes a read-only session: closes and releases the document and an owned stream. No temp file
/// is deleted here, since g never creates one.
/// </summary>
protected void U()
{
if (fvi > 0)
YF.A(1048579, "Invalid component state");
try
{
fve.Close();
}
finally
{
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
if (fvg && fvf != null)
{
obj = fvf;
YF.Y(ref obj);
fvf = (System.IO.Stream)obj;
}
fvf = null;
fvg = false;
}
}

/// <summary>
/// Undoes an open whose later steps (W, A, T) failed: edit mode goes through i(false) to drop the
/// stream and temp file without saving, read-only mode releases only an owned stream.
/// </summary>
private void ReleaseFailedOpen()
{
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
if (C)
this.i(false);
else
{
if (fvg && fvf != null)
{
obj = fvf;
YF.Y(ref obj);
fvf = (System.IO.Stream)obj;
}
fvf = null;
fvg = false;
}
}

/// <summary>
/// Only when fvi is 0 does this open the document, load signatures through W, consult bq through A
/// and, when eft is set and ega has records, validate all signatures through T. YL errors are
/// rethrown unchanged after cleanup; other exceptions go to LE.M. fvi grows only if no exception
/// escapes.
/// </summary>
protected void j(bool edit)
{
if (fvi == 0)
{
C = edit;
if (edit)
this.i();
else
this.g();
try
{
this.W();
this.A();
if (eft && ega.get_Count() > 0)
this.T();
}
catch (YL)
{
this.ReleaseFailedOpen();
throw;
}
catch (System.Exception ex)
{
this.ReleaseFailedOpen();
LE.M(ex, "Failed to load the file");
}
}
else
if (!C && edit)
YF.A(1048579, "The component is not in edit mode");
// Example: j(false) twice leaves fvi at 2; the first h makes it 1 and closes nothing, the second
// makes it 0 and calls U.
fvi++;
}

/// <summary>
/// Closes one nesting level, and the session itself only when the count reaches 0, through e in
/// edit mode and U otherwise. A surplus call at 0 takes the count to -1, skips closing, and the
/// clamp restores 0.
/// </summary>
protected void h(bool save)
{
fvi--;
if (fvi == 0)
if (C)
e(save);
else
U();
if (fvi < 0)
fvi = 0;
}

/// <summary>
/// Like h, but a nested close in edit mode or with a save request also commits: the document is
/// closed into fvf, fvf is rewound and reopened, and signatures are reloaded so later nested work
/// sees the saved state. A save request in read-only mode is reported as not being in edit mode.
/// </summary>
protected void v(bool save)
{
fvi--;
if (fvi == 0)
if (C)
e(save);
else
{
U();
if (save && !C)
YF.A(1048579, "The component is not in edit mode");
}
else
if (fvi > 0 && (C || save))
{
if (save && !C)
YF.A(1048579, "The component is not in edit mode");
try
{
fve.Close();
}
catch (System.Exception ex)
{
// A failed intermediate Close or reopen resets the count to 0 and releases everything without
// saving, leaving the component closed rather than half-open.
fvi = 0;
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
this.i(false);
LE.M(ex, "Failed to save the file");
}
try
{
// Open has to read fvf from its start, so the position is reset first.
fvf.Position = 0;
fve.Open(fvf);
this.d(0, ecw + ".AfterOpenDocument.OfficeDocument", fve);
}
catch (System.Exception ex)
{
fvi = 0;
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
this.i(false);
LE.M(ex, "Failed to load the Office file");
}

// Signature records are rebuilt from the reopened document; unlike j, this does not run T.
try
{
this.W();
this.A();
}
catch (YL)
{
throw;
}
catch (System.Exception ex)
{
LE.M(ex, "Failed to load the file");
}

}

if (fvi < 0)
fvi = 0;
}

/// <summary>
/// Asks the handler to recompute its signature for the three XML-based handler kinds; a handler of
/// any other kind is left untouched.
/// </summary>
protected void M(SBOffice.TElOfficeCustomSignatureHandler handler)
{
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
openXmlHandler.UpdateSignature();
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
binaryXmlHandler.UpdateSignature();
}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
openOfficeHandler.UpdateSignature();
}
}

/// <summary>
/// Returns the handler's XML verifier for the three XML-based kinds and null for any other handler;
/// T skips the verifier step on null.
/// </summary>
protected SBXMLSig.TElXMLVerifier k(SBOffice.TElOfficeCustomSignatureHandler handler)
{
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
return openXmlHandler.Verifier;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
return binaryXmlHandler.Verifier;
}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
return openOfficeHandler.Verifier;
}
return null;
}

/// <summary>
/// Same dispatch as k for the XAdES processor; the cast through object throws InvalidCastException
/// if the processor has another type, while a null processor gives null.
/// </summary>
protected SBXMLAdESIntf.TElXAdESVerifier f(SBOffice.TElOfficeCustomSignatureHandler handler)
{
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
return (SBXMLAdESIntf.TElXAdESVerifier)(object)openXmlHandler.XAdESProcessor;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
return (SBXMLAdESIntf.TElXAdESVerifier)(object)binaryXmlHandler.XAdESProcessor;
}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
return (SBXMLAdESIntf.TElXAdESVerifier)(object)openOfficeHandler.XAdESProcessor;
}
return null;
}

/// <summary>
/// Builds the record for handler index and adds it to ega before filling it, so when W calls this
/// for 0, 1, 2 and so on, each record's position in ega equals its handler index. Verifier and
/// XAdES data come first, e sets format fields, then one hJY per signed part or entry is appended
/// to info.fvb in handler order, which X relies on when it writes per-part statuses by index.
/// </summary>
protected void T(int index)
{
if (index < 0 || index >= fve.SignatureHandlerCount)
YF.Q("Index out of bounds");
SBOffice.TElOfficeCustomSignatureHandler handler = fve[index];
hJc info = new hJc();
ega.e(info);
((FF)info).Y = this;
SBXMLSig.TElXMLVerifier verifier = this.k(handler);
if (verifier != null)
this.B(verifier, (hhV)info);
SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = this.f(handler);
if (xadesVerifier != null)
{
this.r(xadesVerifier);
this.f(xadesVerifier, (hhV)info);
this.d(xadesVerifier, info);
this.L(index, xadesVerifier);
}

this.e(handler, info);
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
// Covers positions 0 to SignedPartCount - 1: for a count of 3, last becomes 2, then 3, and pos
// runs 0, 1, 2; a count of 0 gives last -1 and skips the loop.
int last = openXmlHandler.SignedPartCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
hJY part = new hJY();
// If filling a part fails, the part is released and the error rethrown; the record already in ega
// keeps the parts added so far.
try
{
part.P(openXmlHandler[pos]);
}
catch (System.Exception)
{
object obj = part;
YF.Y(ref obj);
part = (hJY)obj;
throw;
}

info.fvb.e(part);
pos++;
} while (pos != last);
}
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
int last = binaryXmlHandler.SignedEntryCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
hJY part = new hJY();
try
{
part.n(binaryXmlHandler[pos]);
}
catch (System.Exception)
{
object obj = part;
YF.Y(ref obj);
part = (hJY)obj;
throw;
}

info.fvb.e(part);
pos++;
} while (pos != last);
}
}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
int last = openOfficeHandler.SignedEntryCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
hJY part = new hJY();
try
{
part.d(openOfficeHandler[pos]);
}
catch (System.Exception)
{
object obj = part;
YF.Y(ref obj);
part = (hJY)obj;
throw;
}

info.fvb.e(part);
pos++;
} while (pos != last);
}
}

}

/// <summary>
/// Reloads all signature data: resets H and ege, clears the lists, then calls T for each handler in
/// order. ega has to be empty first, or its indices would no longer match handler indices. efs ends
/// false because nothing has been validated yet.
/// </summary>
protected void W()
{
this.bN();
edt.Clear();
edw.Clear();
edz.Clear();
ega.Clear();
ege = egd;
egf.Clear();
t.Clear();
int last = fve.SignatureHandlerCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
this.T(pos);
pos++;
} while (pos != last);
}

efs = false;
Rw("SignaturesLoaded", "");
}

/// <summary>
/// Refreshes only the XAdES data of one loaded signature; a handler without a XAdES verifier is
/// left as it is.
/// </summary>
protected void A(int index)
{
if (index < 0 || index >= fve.SignatureHandlerCount)
YF.Q("Index out of bounds");
SBOffice.TElOfficeCustomSignatureHandler handler = fve[index];
SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = this.f(handler);
if (xadesVerifier != null)
{
hJc info = this.Ah().n(index);
this.f(xadesVerifier, (hhV)info);
this.d(xadesVerifier, info);
string signatureName = info.sv();
int low = 0;
// Walks egf from the last index down to 0 so RemoveAt does not shift entries not yet visited; each
// entry whose ke() equals the signature name is dropped before L and v run. For a count of 2, pos
// runs 1 then 0.
int pos = egf.get_Count() - 1;
if (pos >= low)
{
low -= 1;
do
{
if (SBStrUtils.__Global.StringEquals(egf.f(pos).ke(), signatureName))
egf.RemoveAt(pos);
pos--;
} while (pos != low);
}

this.L(index, xadesVerifier);
this.v(xadesVerifier, info);
}

}

/// <summary>
/// Copies format details from the handler into the record. Invalid handlers are tested first and
/// get egn 4, the value X assigns when validation throws, plus the handler's error text. fuu is 3
/// for OpenXML and invalid OpenXML, 4 for XPS, 1 for CryptoAPI and invalid binary, 2 for binary XML
/// and 5 for OpenOffice; a base OpenXML handler of neither subtype keeps its fuu.
/// </summary>
protected void e(SBOffice.TElOfficeCustomSignatureHandler handler, hJc info)
{
if (handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
{
info.fuu = 3;
info.egn = 4;
info.W = (handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
}
else
if (handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
{
info.fuu = 1;
info.egn = 4;
info.W = (handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
}
else
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
info.x = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
if (handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
{
info.fuu = 3;
info.fuy.Assign((handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
}
else
if (handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
{
info.fuu = 4;
info.fuw = (handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
}

// Shared by both OpenXML subtypes: digest algorithm, signed flags, signature id and part name.
info.egt = hhS.AR(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
info.N = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsCorePropertiesSigned();
info.fuv = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsDocumentSigned();
info.fuz = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureId;
info.fva = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignaturePartName;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
{
// No digest algorithm is recorded for CryptoAPI signatures, so egt keeps its earlier value.
info.fuu = 1;
info.x = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
info.fux = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
info.fuu = 2;
info.fuy.Assign((handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
info.x = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
info.egt = hhS.AR(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
info.fuu = 5;
info.x = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
info.egt = hhS.AR(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod));
info.fuv = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
info.fuz = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureId;
}

}

/// <summary>
/// Validates one signature: selects its record, points H at its part list through RD, gathers the
/// first certificate and the handler's store, lets K decide whether to go on and whether to check
/// the chain, runs the handler's Validate, and does XAdES or chain checks only while egn is 0. A
/// handler of none of the four kinds, such as an invalid one, returns before any check and keeps
/// the egn set by e.
/// </summary>
protected void X(int index)
{
SBOffice.TElOfficeCustomSignatureHandler handler = fve[index];
// The ega index equals the handler index, as W arranges.
hJc info = ((hJL)(object)ega).n(index);
ege = info;
info.sx();
this.bN();
this.RD(info.sv(), 262144);
SBX509.TElX509Certificate cert = null;
SBCustomCertStorage.TElCustomCertStorage certStorage;
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
if (openXmlHandler.Certificates.Count > 0)
cert = openXmlHandler.Certificates[0];
certStorage = openXmlHandler.Certificates;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
if (cryptoApiHandler.Certificate != null)
cert = cryptoApiHandler.Certificate;
certStorage = cryptoApiHandler.IntermediateCertificatesStorage;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
if (binaryXmlHandler.Certificates.Count > 0)
cert = binaryXmlHandler.Certificates[0];
certStorage = binaryXmlHandler.Certificates;
}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
if (openOfficeHandler.Certificates.Count > 0)
cert = openOfficeHandler.Certificates[0];
certStorage = openOfficeHandler.Certificates;
}
else
return;
// Certificates embedded in the signature are merged into info.ehb before K runs.
if (certStorage != null)
info.ehb = FL.f(info.ehb, this.L(certStorage), true);
this.X((FF)info, cert);
bool proceed = true, validateChain = true;
bool[] proceedRef = YF.Cf(proceed);
bool[] validateChainRef = YF.Cf(validateChain);
this.K(index, info.sv(), info.sL(), info.sq(), info.su(), (info.egk >= 0), proceedRef, validateChainRef);
proceed = YF.CC(proceedRef);
validateChain = YF.CC(validateChainRef);
// When K declines, egn becomes 3 for a negative egk and 1 otherwise, efs is cleared, and nothing
// is validated.
if (!proceed)
{
if (info.egk < 0)
info.egn = 3;
else
info.egn = 1;
efs = false;
return;
}

// Reset so that if Validate throws, the later X call receives null instead of the first embedded
// certificate.
cert = null;
this.d(0, ecw + ".BeforeValidateSignature.Signature", handler);
try
{
this.L();
if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
{
SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
this.h(openXmlHandler.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier);
// edq becomes the handler's certificate store before Validate; hoJ maps the returned status into
// egn.
openXmlHandler.CertStorage = edq;
SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus = openXmlHandler.Validate();
info.egn = hoJ.f(openXmlStatus);
cert = openXmlHandler.SignerCertificate;
int last = openXmlHandler.SignedPartCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
// Per-part statuses are written by position, relying on T having filled fvb in the same order.
info.fvb.Y(pos).fvd = hoJ.X(openXmlHandler[pos].ValidationStatus);
pos++;
} while (pos != last);
}

}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
cryptoApiHandler.CertStorage = edq;
SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = cryptoApiHandler.Validate();
info.egn = hoJ.A(binaryStatus);
cert = cryptoApiHandler.SignerCertificate;
}
else
if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
{
SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
this.h(binaryXmlHandler.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier);
binaryXmlHandler.CertStorage = edq;
SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = binaryXmlHandler.Validate();
info.egn = hoJ.A(binaryStatus);
cert = binaryXmlHandler.SignerCertificate;
int last = binaryXmlHandler.SignedEntryCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
info.fvb.Y(pos).fvd = hoJ.g(binaryXmlHandler[pos].ValidationStatus);
pos++;
} while (pos != last);
}

}
else
if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
{
SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
this.h(openOfficeHandler.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier);
openOfficeHandler.CertStorage = edq;
SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus = openOfficeHandler.Validate();
info.egn = hoJ.Q(openOfficeStatus);
cert = openOfficeHandler.SignerCertificate;
int last = openOfficeHandler.SignedEntryCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
info.fvb.Y(pos).fvd = hoJ.Y(openOfficeHandler[pos].ValidationStatus);
pos++;
} while (pos != last);
}

}

}
catch (System.Exception)
{
// Any exception during handler validation gives egn 4 instead of propagating.
info.egn = 4;
}

this.X((FF)info, cert);
SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = this.f(handler);
if (xadesVerifier != null)
{
this.d(0, ecw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
// XAdES checks without the chain run only when the handler check passed; a failure of c here
// changes egn to 2.
if (info.egn == 0)
{
this.f(xadesVerifier, (hhV)info);
if (FL.Y(((hhV)info).N) && !this.c(xadesVerifier, index, info, false, false))
info.egn = 2;
}

}
else
this.f(xadesVerifier, (hhV)info);
this.bN();
this.RD(info.sv(), 262144);
bool[] cancelRef = YF.Cf(false);
// b sees the outcome so far; when it sets the cancel flag, FL.f() is called.
b(index, info.sv(), info.sL(), info.sq(), info.su(), info.egn, cancelRef);
if (YF.CC(cancelRef))
FL.f();
// The chain is checked either inside c together with the XAdES data or by i with the signer
// certificate and store, never both; each path is bracketed by L and d.
if (info.egn == 0)
{
this.bN();
this.RD(info.sv(), 262144);
if (FL.Y(((hhV)info).N))
{
this.d(0, ecw + ".BeforeVerifyXAdES.Signature", handler);
this.d(0, ecw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
this.L();
try
{
this.c(xadesVerifier, index, info, validateChain, true);
}
finally
{
this.d();
}
}
else
if (validateChain)
{
this.L();
try
{
this.i(index, (hhV)info, cert, certStorage);
}
finally
{
this.d();
}
}

}

// One failed signature or a nonzero info.s is enough to clear efs.
if (info.egn != 0 || info.s != 0)
efs = false;
}

/// <summary>
/// Validates every signature in handler order with a validator that exists only for this loop; efs
/// starts true and stays true only if no X clears it. The finally unregisters and releases the
/// validator and restores ege and H even when an X throws.
/// </summary>
protected void T()
{
efs = true;
euf = new SBCertValidator.TElX509CertificateValidator();
try
{
efd.M(euf);
int last = fve.SignatureHandlerCount - 1;
int pos = 0;
if (pos <= last)
{
last += 1;
do
{
this.X(pos);
pos++;
} while (pos != last);
}
}
finally
{
ege = egd;
efd.k(euf);
object obj = euf;
YF.Y(ref obj);
euf = (SBCertValidator.TElX509CertificateValidator)obj;
this.bN();
}
}

/// <summary>
/// Creates a new hJL; k and Ah cast egc to this type.
/// </summary>
protected override FV FV()
{
return new hJL();
}

/// <summary>
/// Document format as computed by hoJ from fve; the OfficeDocumentFormat property returns this.
/// </summary>
public int o()
{
return hoJ.S(fve);
}

public string S()
{
return hoJ.k(fve);
}

public hJL k()
{
return (hJL)egc;
}

public hJF v()
{
return H;
}

/// <summary>
/// Reads named properties: names starting with SignatureLine go to hoJ, SignatureOriginPartURI
/// reads the OpenXML document, and CompressionLevel takes the first of an OpenXML zip package, an
/// XPS zip package or an OpenDocument package. Without a matching document these give an empty
/// string or 0 through FJ().Fp; other names go to the base class.
/// </summary>
protected override string RV(string name)
{
if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true))
return hoJ.f(fve, name);
else
if (YF.g(name, "SignatureOriginPartURI"))
{
if (fve != null && fve.OpenXMLDocument != null)
return FJ().Fp(fve.OpenXMLDocument.SignatureOriginPartURI);
else
return FJ().Fp("");
}
else
if (YF.g(name, "CompressionLevel"))
{
if (fve != null && fve.OpenXMLDocument != null && fve.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage)
return FJ().Fp((long)(fve.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel);
else
if (fve != null && fve.OpenXPSDocument != null && fve.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage)
return FJ().Fp((long)(fve.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel);
else
if (fve != null && fve.OpenDocument != null && fve.OpenDocument.Package != null)
return FJ().Fp((long)fve.OpenDocument.Package.CompressionLevel);
else
return FJ().Fp(0L);
}

return base.RV(name);
}

/// <summary>
/// Write side of RV; with no matching document or package the value is ignored, and SignatureLine
/// names fall through to the base class.
/// </summary>
protected override void x(string name, string value)
{
if (YF.g(name, "SignatureOriginPartURI"))
{
if (fve != null && fve.OpenXMLDocument != null)
fve.OpenXMLDocument.SignatureOriginPartURI = FJ().k(value);
}
else
if (YF.g(name, "CompressionLevel"))
{
if (fve != null && fve.OpenXMLDocument != null && fve.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage)
(fve.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel = FJ().j(value);
else
if (fve != null && fve.OpenXPSDocument != null && fve.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage)
(fve.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel = FJ().j(value);
else
if (fve != null && fve.OpenDocument != null && fve.OpenDocument.Package != null)
fve.OpenDocument.Package.CompressionLevel = FJ().j(value);
}
else
base.x(name, value);
}

/// <summary>
/// Resets the base, then drops the document and working stream.
/// </summary>
protected override void Fm()
{
base.Fm();
this.ClearState();
}

/// <summary>
/// Each base reset also reselects the shared list t.
/// </summary>
protected override void bN()
{
base.bN();
H = t;
}

/// <summary>
/// With bit 262144 set, chooses the list H shows: an empty name gives t, a name found in ega gives
/// that record's fvb, and a name equal to egd's egi gives t; any other name leads to FL.Q().
/// </summary>
protected override void RD(string name, int flags)
{
base.RD(name, flags);
if ((flags & 262144) > 0)
if (YF.f(name))
H = t;
else
{
string signatureName = FL.Q(name);
int found = ega.k(signatureName);
if (found >= 0)
{
hJc info = ((hJL)(object)ega).n(found);
H = info.fvb;
}
else
if (SBStrUtils.__Global.StringEquals(signatureName, ((hJc)(object)egd).egi))
H = t;
else
FL.Q();
}

}

/// <summary>
/// t has to exist before ClearState, which clears it; fve and fvf are nulled first so ClearState
/// has nothing to release.
/// </summary>
public hJz(object owner, object data) : base(owner, data)
{
fve = null;
t = new hJF();
H = t;
fvf = null;
fvg = false;
this.ClearState();
SBOfficeSecurity.__Global.Initialize();
}

/// <summary>
/// Releases the document and t and clears H before the base teardown.
/// </summary>
public override void Ft()
{
object obj = fve;
YF.Y(ref obj);
fve = (SBOffice.TElOfficeDocument)obj;
H = null;
obj = t;
YF.Y(ref obj);
t = (hJF)obj;
base.Ft();
}

/// <summary>
/// Revalidates one signature by name: opens read-only through j, which also runs T on all
/// signatures when eft is set and records exist, looks the name up in ega and calls X for that
/// index. The finally restores ege and calls h(false), so the open is balanced even when the lookup
/// fails.
/// </summary>
[Yw("Revalidate")]
public void d(string name)
{
try
{
edc = YF.X();
this.bN();
this.j(false);
try
{
int found = ega.k(FL.Q(name));
if (found < 0)
FL.Q();
// The index has to be valid both in ega and among the document's handlers.
if (found < 0 || found >= fve.SignatureHandlerCount)
YF.Q("Failed to load signature data");
this.X(found);
}
finally
{
ege = egd;
this.h(false);
}

}
catch (YL)
{
throw;
}
catch (System.Exception ex)
{
LE.M(ex, "Operation failed");
}

}

[YT("OfficeDocumentFormat")]
public int as_
{
get
{
return this.o();
}

}

[System.Runtime.CompilerServices.SpecialName]
public hJL Ah()
{
return this.k();
}

public override Yx.Ah FJ()
{
return hJz.Xh.f;
}

/// <summary>
/// Factory and type descriptor for hJz: Fz reports the type, s builds an instance, and f is the one
/// shared instance that FJ returns.
/// </summary>
public class Xh : hhY.Av
{
internal static readonly hJz.Xh f;
public Xh()
{
}

public override System.Type Fz()
{
return typeof(hJz);
}

/// <summary>
/// Creates f once, when the class is first used.
/// </summary>
static Xh()
{
f = new hJz.Xh();
}

public override object s(object owner, object data)
{
return new hJz(owner, data);
}

public override void bK()
{
base.bK();
}

public override void bR()
{
base.bR();
}

}

}
}
