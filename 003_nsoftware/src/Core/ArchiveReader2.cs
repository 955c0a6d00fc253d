using System;
using System.IO;

namespace Core {
[TypeInfoAttribute("ArchiveReader", 8707, "")]
public class ArchiveReader2 : ProviderSettings
{
/// <summary>
/// Delegate fields backing the public events declared at the end of the class; each add/remove
/// accessor combines or removes handlers here, while the extraction callbacks in this class notify
/// through Listener.
/// </summary>
protected internal FileTransferEventHandler BeforeExtractFileCallbacks;
protected internal FileInfoEvent AfterExtractFileCallbacks;
protected internal OverallProgressEventHandler ProgressCallbacks;
protected internal RecipientFoundEvent RecipientFoundCallbacks;
protected internal PasswordNeededEventHandler DecryptionPasswordCallbacks;
protected internal SignatureValidationEvent SignatureFoundCallbacks;
/// <summary>
/// Set by the constructor only when the owner implements IArchiveEvents2. Every callback checks it
/// for null, and when it is null extraction goes ahead with the stored settings and nothing is
/// notified.
/// </summary>
protected internal IArchiveEvents2 Listener;
/// <summary>
/// The concrete zip, tar, gzip or bzip2 reader. Null means no archive is open: the Open methods
/// refuse a non-null reader, and Extract2 and ExtractAll refuse a null one.
/// </summary>
protected internal SBArcBase.TElBaseArchive FArchive;
/// <summary>
/// Archive kind as CreateArchiveReader uses it: 1 zip, 2 gzip, 3 bzip2, and 4, 5 and 6 for tar with
/// no compression, gzip compression and bzip2 compression.
/// </summary>
protected internal int ArchiveKind;
/// <summary>
/// Memory stream wrapping the array given to OpenBytes. It stays alive while the archive is open,
/// because the reader reads from it, and Close disposes it.
/// </summary>
protected internal Stream ArchiveBytesStream;
/// <summary>
/// Per-entry buffer created by an extraction-start callback when the target is 2. The matching
/// extraction-finished callback (or Close) drains and disposes it.
/// </summary>
protected internal Stream MemoryOutputStream;
/// <summary>
/// Where the current entry goes: 1 to OutputStream, 2 to OutputBytes, and any other value to a file
/// on disk. A listener may change it per entry; without a listener it keeps its last value, which
/// is 0 after ResetState.
/// </summary>
protected internal int ExtractTarget;
/// <summary>
/// Flat list of every entry loaded at open time. The extraction callbacks look entries up here by
/// FullPath to find their DiskPath, ActionType and DataSource.
/// </summary>
protected internal ArchivedFileList2 Items;
protected internal Stream OutputStream;
protected internal byte[] OutputBytes;
protected internal string TempPath;
protected internal bool OverwriteExisting;
/// <summary>
/// Output root given to Extract2 or ExtractAll. The start callbacks build each derived target path
/// beneath it and check the result against it with IsPathUnderRoot.
/// </summary>
protected internal string ExtractRootPath;
/// <summary>
/// Path of the directory entry chosen in Extract2. It is empty for a single file or ExtractAll, and
/// it selects the relative-path branch in the start callbacks.
/// </summary>
protected internal string ExtractDirectoryPath;
protected internal bool UseEntryPaths;
protected internal string Password;
protected internal CertificateList2 RecipientCertificates;
/// <summary>
/// Points either at the owned RecipientCertificates list or at null after
/// SetRecipientCertificates(null). The getter returns this field, not the backing list.
/// </summary>
protected internal CertificateList2 ActiveRecipientCertificates;
protected internal CertificateList2 SignerCertificates;
protected internal CertificateList2 ActiveSignerCertificates;
/// <summary>
/// Certificate of the last signature validated in the zip finished callback. It is disposed and set
/// to null before each signature is processed.
/// </summary>
protected internal CertificateEntry SignatureCertificate;
protected internal string SignatureAlgorithm;
/// <summary>
/// Result for the last signature processed: 0 valid, 2 invalid, 4 validation threw, and 1 as the
/// reset value before any check.
/// </summary>
protected internal int SignatureStatus;
/// <summary>
/// Filename charset from SetConfig, kept so that readers created later by CreateArchiveReader get
/// it; it is applied only when non-empty.
/// </summary>
protected internal string FilenameCharsetName;
/// <summary>
/// Returns every setting to its default. The constructor calls it after creating the lists, because
/// it calls Clear on them.
/// </summary>
internal void ResetState()
{
// An open archive is closed first, so its reader, streams and items are released before the fields
// they depend on are reset.
if ( FArchive != null ) Close();
RecipientCertificates.Clear();
SignerCertificates.Clear();
// DisposeAndNull takes an object by reference, so the field is round-tripped through an object
// local and cast back.
object tmpRefCertificate = SignatureCertificate; ValueUtilities.DisposeAndNull(ref tmpRefCertificate); SignatureCertificate = (CertificateEntry)tmpRefCertificate;
OutputStream = null;
ArchiveKind = 1;
ExtractTarget = 0;
SignatureStatus = 1;
Password = "";
SignatureAlgorithm = "";
TempPath = "";
// An empty array rather than null, so GetOutputBytes gives callers an array before any memory
// extraction.
OutputBytes = SBUtils.__Global.EmptyArray();
OverwriteExisting = false;
FilenameCharsetName = "";
}
/// <summary>
/// Decides whether path resolves inside root after both are made absolute, with an empty root or
/// path meaning the current directory.
/// </summary>
private static bool IsPathUnderRoot(string root, string path)
{
string basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
// The trailing separator stops a sibling with the same prefix from passing. For root "/out", the
// path "/outside/a" fails because it does not start with "/out/". The root itself also fails,
// since "/out" lacks the separator.
if ( !basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()) ) basePath = basePath + Path.DirectorySeparatorChar;
// On platforms whose separator is a backslash the comparison ignores case; elsewhere it is ordinal
// and case-sensitive.
StringComparison comparison = ( Path.DirectorySeparatorChar == '\\' ) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
// "..'" segments are already collapsed by GetFullPath. Root "/out" with path "/out/../etc/x"
// becomes "/etc/x", which fails the prefix test.
return fullPath.StartsWith(basePath, comparison);
}
/// <summary>
/// Builds the reader for the requested kind and wires its callbacks to this class. The reader's own
/// events drive extraction, and these handlers pick targets and report to Listener.
/// </summary>
protected internal void CreateArchiveReader(int kind)
{
// ArchiveKind reads 0 until a reader has been built; an unsupported kind reaches the default
// branch before the assignment at the end.
ArchiveKind = 0;
switch(kind)
{
case 1:
// The zip reader gets the current Password up front. RestoreAttributes starts false here, so a
// value set earlier through SetConfig does not carry over to a new reader.
FArchive = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
((object)FArchive as SBArcZip.TElZipReader).Password = Password;
((object)FArchive as SBArcZip.TElZipReader).OnExtractionStart += tsbZipExtractionStartEventCallback;
((object)FArchive as SBArcZip.TElZipReader).OnExtractionFinished += tsbZipExtractionFinishedEventCallback;
((object)FArchive as SBArcZip.TElZipReader).OnProgress += HandleZipProgress;
((object)FArchive as SBArcZip.TElZipReader).OnPasswordNeeded += HandleZipPasswordNeeded;
((object)FArchive as SBArcZip.TElZipReader).OnPrivateKeyNeeded += tsbZipPrivateKeyNeededEventCallback;
((object)FArchive as SBArcZip.TElZipReader).OnUserActionNeeded += tsbZipUserActionNeededEventCallback;
((object)FArchive as SBArcZip.TElZipReader).RestoreAttributes = false;
// The charset is applied only when one was configured, so an empty name leaves the reader's own
// default in place.
if ( ( (FilenameCharsetName != null) ? FilenameCharsetName.Length : (int)0 ) > 0 )
{
((object)FArchive as SBArcZip.TElZipReader).FilenamesCharset = FilenameCharsetName;
}
break;
case 4:
// Kinds 4, 5 and 6 share the tar callbacks and differ only in CompressionMethod: none here, gzip
// for kind 5 and bzip2 for kind 6.
FArchive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
((object)FArchive as SBArcTar.TElTarReader).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
((object)FArchive as SBArcTar.TElTarReader).OnExtractionStart += tsbTarExtractionStartEventCallback;
((object)FArchive as SBArcTar.TElTarReader).OnExtractionFinished += tsbTarExtractionFinishedEventCallback;
((object)FArchive as SBArcTar.TElTarReader).OnProgress += HandleTarProgress;
((object)FArchive as SBArcTar.TElTarReader).OnUserActionNeeded += HandleTarUserAction;
if ( ( (FilenameCharsetName != null) ? FilenameCharsetName.Length : (int)0 ) > 0 )
{
((object)FArchive as SBArcTar.TElTarReader).FilenamesCharset = FilenameCharsetName;
}
break;
case 5:
FArchive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
((object)FArchive as SBArcTar.TElTarReader).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
((object)FArchive as SBArcTar.TElTarReader).OnExtractionStart += tsbTarExtractionStartEventCallback;
((object)FArchive as SBArcTar.TElTarReader).OnExtractionFinished += tsbTarExtractionFinishedEventCallback;
((object)FArchive as SBArcTar.TElTarReader).OnProgress += HandleTarProgress;
((object)FArchive as SBArcTar.TElTarReader).OnUserActionNeeded += HandleTarUserAction;
if ( ( (FilenameCharsetName != null) ? FilenameCharsetName.Length : (int)0 ) > 0 )
{
((object)FArchive as SBArcTar.TElTarReader).FilenamesCharset = FilenameCharsetName;
}
break;
case 6:
FArchive = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
((object)FArchive as SBArcTar.TElTarReader).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
((object)FArchive as SBArcTar.TElTarReader).OnExtractionStart += tsbTarExtractionStartEventCallback;
((object)FArchive as SBArcTar.TElTarReader).OnExtractionFinished += tsbTarExtractionFinishedEventCallback;
((object)FArchive as SBArcTar.TElTarReader).OnProgress += HandleTarProgress;
((object)FArchive as SBArcTar.TElTarReader).OnUserActionNeeded += HandleTarUserAction;
if ( ( (FilenameCharsetName != null) ? FilenameCharsetName.Length : (int)0 ) > 0 )
{
((object)FArchive as SBArcTar.TElTarReader).FilenamesCharset = FilenameCharsetName;
}
break;
case 2:
// The gzip reader gets no extraction start or finish handlers. ExtractGZipItem drives its single
// stream directly.
FArchive = new SBArcGZip.TElGZipReader((SBBaseClasses.TSBComponentBase)null);
((object)FArchive as SBArcGZip.TElGZipReader).OnProgress += HandleGZipProgress;
((object)FArchive as SBArcGZip.TElGZipReader).OnUserActionNeeded += HandleGZipUserAction;
if ( ( (FilenameCharsetName != null) ? FilenameCharsetName.Length : (int)0 ) > 0 )
{
((object)FArchive as SBArcGZip.TElGZipReader).FilenamesCharset = FilenameCharsetName;
}
break;
case 3:
// The bzip2 reader takes no filename charset, and ExtractBZip2Item drives its single stream.
FArchive = new SBArcBZip2.TElBZip2Reader((SBBaseClasses.TSBComponentBase)null);
((object)FArchive as SBArcBZip2.TElBZip2Reader).OnProgress += HandleBzip2Progress;
((object)FArchive as SBArcBZip2.TElBZip2Reader).OnUserActionNeeded += HandleBzip2UserAction;
break;
default:
ValueUtilities.ThrowWithCode(40894467, "Unsupported archive type");
break;
}
// The kind is recorded only once a reader exists; the Open methods switch on it to choose the
// matching item loader.
ArchiveKind = kind;
// Every write to Items in this class is bracketed by ForceWrite = true and a finally that restores
// false, so the flag is reset even if Clear throws.
Items.ForceWrite = true;
try
{
Items.Clear();
}
finally
{
Items.ForceWrite = false;
}
}
/// <summary>
/// Walks a zip directory depth-first and adds each entry before its children, so "a/" is followed
/// by "a/x" and then "b".
/// </summary>
protected internal void LoadFilesFromArchive(SBArcZip.TElZipArchiveDirectoryEntry RootEntry)
{
int i;
ArchivedFile2 file;
int lastIndex;
lastIndex = RootEntry.EntriesCount-1;
i = 0;
// The guarded do-while runs zero times for an empty directory, where lastIndex is -1.
if ( i <= lastIndex ) do
{
file = new ArchivedFile2();
try
{
file.AssignFile(RootEntry[i]);
// ActionType 4 is the value the extraction code turns into a "do not skip" flag for listeners; all
// loaded items start with it.
file.ActionType = 4;
file.ActionRulesEnabled = true;
Items.Add(file);
}
finally
{
// The local item is disposed in the finally whether or not Add succeeded.
object tmpRefFile = file; ValueUtilities.DisposeAndNull(ref tmpRefFile); file = (ArchivedFile2)tmpRefFile;
}
// Directories recurse after being added, which gives the pre-order listing.
if ( RootEntry[i].IsDirectory )
{
LoadFilesFromArchive(RootEntry[i]);
}
i = i+1;
} while (i != lastIndex+1);
}
protected internal void LoadFilesFromArchive(SBArcTar.TElTarArchiveDirectoryEntry RootEntry)
{
int i;
ArchivedFile2 file;
int lastIndex;
lastIndex = RootEntry.EntriesCount-1;
i = 0;
if ( i <= lastIndex ) do
{
file = new ArchivedFile2();
try
{
file.AssignFile(RootEntry[i]);
file.ActionType = 4;
file.ActionRulesEnabled = true;
Items.Add(file);
}
finally
{
object tmpRefFile = file; ValueUtilities.DisposeAndNull(ref tmpRefFile); file = (ArchivedFile2)tmpRefFile;
}
if ( RootEntry[i].IsDirectory )
{
LoadFilesFromArchive(RootEntry[i]);
}
i = i+1;
} while (i != lastIndex+1);
}
/// <summary>
/// A gzip stream holds one member, so exactly one item is built from its header attributes.
/// </summary>
protected internal void LoadFilesFromArchive(SBArcGZip.TElGZipReader Archive)
{
ArchivedFile2 file;
// A missing header is reported as an invalid archive instead of adding an empty item.
if ( Archive.Attributes != null )
{
file = new ArchivedFile2();
try
{
file.AssignFile(Archive.Attributes);
file.ActionType = 4;
file.ActionRulesEnabled = true;
Items.Add(file);
}
finally
{
object tmpRefFile = file; ValueUtilities.DisposeAndNull(ref tmpRefFile); file = (ArchivedFile2)tmpRefFile;
}
}
else
{
ValueUtilities.ThrowWithCode(40894477, "Invalid archive");
}
}
/// <summary>
/// A bzip2 stream stores no entry name, so the item is named after the last component of the
/// archive file name. OpenStream and OpenBytes pass an empty name.
/// </summary>
protected internal void LoadFilesFromArchive(SBArcBZip2.TElBZip2Reader Archive, string ArchiveName)
{
ArchivedFile2 file = new ArchivedFile2();
try
{
file.AssignFile(Archive, SBStrUtils.__Global.PathLastComponent(ArchiveName));
file.ActionType = 4;
file.ActionRulesEnabled = true;
Items.Add(file);
}
finally
{
object tmpRefFile = file; ValueUtilities.DisposeAndNull(ref tmpRefFile); file = (ArchivedFile2)tmpRefFile;
}
}
/// <summary>
/// Extracts the single gzip member. The listener may change the target kind, change the path or
/// skip; AfterExtractFile fires only when extraction actually ran.
/// </summary>
protected internal void ExtractGZipItem(ArchivedFile2 file, string defaultPath)
{
string targetPath;
bool[] skipFlag;
int[] targetKind;
string[] pathRef;
bool doExtract;
// An item's own DiskPath takes priority over the default path built by the caller.
if ( SBStrUtils.__Global.StringIsEmpty(file.DiskPath) ) targetPath = defaultPath;
else targetPath = file.DiskPath;
if ( Listener != null )
{
if ( file.ActionType == 4 ) skipFlag = ValueUtilities.PackBool(false);
else skipFlag = ValueUtilities.PackBool(true);
// One-element arrays act as by-reference slots; the listener edits them and the values are read
// back right after the call.
targetKind = ValueUtilities.PackInt(file.DataSource);
pathRef = ValueUtilities.PackString(targetPath);
Listener.FireBeforeExtractFile(file.FullPath, file.Size, targetKind, pathRef, skipFlag);
ExtractTarget = ValueUtilities.UnpackInt(targetKind);
targetPath = ValueUtilities.UnpackString(pathRef);
// The listener's skip flag starts true for any item whose ActionType is not 4.
doExtract = ( !(ValueUtilities.UnpackBool(skipFlag)) );
}
else doExtract = true;
if ( doExtract )
{
// Target 1 needs OutputStream to be set beforehand. Target 2 extracts into a temporary memory
// stream and copies it into OutputBytes.
switch (ExtractTarget)
{
case 1:
if ( OutputStream == null ) ValueUtilities.ThrowWithCode(1048578, "Neither output filename nor output stream have been provided");
((object)FArchive as SBArcGZip.TElGZipReader).Extract(OutputStream);
break;
case 2:
{
Stream memStream = new MemoryStream();
try
{
((object)FArchive as SBArcGZip.TElGZipReader).Extract(memStream);
OutputBytes = SBStreams.__Global.StreamReadAll(memStream);
}
finally
{
object tmpRefStream = memStream; ValueUtilities.DisposeAndNull(ref tmpRefStream); memStream = (Stream)tmpRefStream;
}
}
break;
// Disk extraction splits the target into directory and file name, so "/out/data.txt" goes into
// "/out" as "data.txt".
default:
((object)FArchive as SBArcGZip.TElGZipReader).Extract(SBStrUtils.__Global.PathCutLastComponent(targetPath), SBStrUtils.__Global.PathLastComponent(targetPath));
break;
}
if ( Listener != null )
{
Listener.FireAfterExtractFile(file.FullPath, file.Size, ExtractTarget);
}
}
}
/// <summary>
/// Same flow as ExtractGZipItem, except that the bzip2 reader takes the full target path for disk
/// output.
/// </summary>
protected internal void ExtractBZip2Item(ArchivedFile2 file, string defaultPath)
{
string targetPath;
bool[] skipFlag;
int[] targetKind;
string[] pathRef;
bool doExtract;
if ( SBStrUtils.__Global.StringIsEmpty(file.DiskPath) ) targetPath = defaultPath;
else targetPath = file.DiskPath;
if ( Listener != null )
{
if ( file.ActionType == 4 ) skipFlag = ValueUtilities.PackBool(false);
else skipFlag = ValueUtilities.PackBool(true);
targetKind = ValueUtilities.PackInt(file.DataSource);
pathRef = ValueUtilities.PackString(targetPath);
Listener.FireBeforeExtractFile(file.FullPath, file.Size, targetKind, pathRef, skipFlag);
ExtractTarget = ValueUtilities.UnpackInt(targetKind);
targetPath = ValueUtilities.UnpackString(pathRef);
doExtract = ( !(ValueUtilities.UnpackBool(skipFlag)) );
}
else doExtract = true;
if ( doExtract )
{
switch (ExtractTarget)
{
case 1:
if ( OutputStream == null ) ValueUtilities.ThrowWithCode(1048578, "Neither output filename nor output stream have been provided");
((object)FArchive as SBArcBZip2.TElBZip2Reader).Extract(OutputStream);
break;
case 2:
{
Stream memStream = new MemoryStream();
try
{
((object)FArchive as SBArcBZip2.TElBZip2Reader).Extract(memStream);
OutputBytes = SBStreams.__Global.StreamReadAll(memStream);
}
finally
{
object tmpRefStream = memStream; ValueUtilities.DisposeAndNull(ref tmpRefStream); memStream = (Stream)tmpRefStream;
}
}
break;
default:
((object)FArchive as SBArcBZip2.TElBZip2Reader).Extract(targetPath);
break;
}
if ( Listener != null )
{
Listener.FireAfterExtractFile(file.FullPath, file.Size, ExtractTarget);
}
}
}
/// <summary>
/// Runs before each zip entry is written. It finds the entry's item, derives the target, lets the
/// listener adjust it, prepares directories or buffers, and then assigns exactly one of
/// ExtractionPath or ExtractionStream.
/// </summary>
protected internal void tsbZipExtractionStartEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry, ref bool Extract)
{
int i;
ArchivedFile2 item = null;
string targetPath;
bool[] skipFlag;
int[] targetKind;
string[] pathRef;
SBDiskFSAdapter.TElDiskFileSystemAdapter DirManager;
Extract = true;
// Directory entries are left to the reader with Extract true; only files get a target here.
if ( Entry.IsDirectory ) return;
int lastIndex;
lastIndex = Items.Count-1;
i = 0;
// Linear search of Items by FullPath. An entry with no matching item is skipped.
if ( i <= lastIndex ) do
{
if ( SBStrUtils.__Global.StringEquals(Items.GetItem3(i).FullPath, Entry.Path, true) )
{
item = Items.GetItem3(i);
break;
}
i = i+1;
} while (i != lastIndex+1);
if ( item == null )
{
Extract = false;
return;
}
// Only paths derived from entry names go through the root check below; an item's own DiskPath is
// used as given.
if ( SBStrUtils.__Global.StringIsEmpty(item.DiskPath) )
{
// With entry paths kept, root "out" and entry "docs/a.txt" give "out/docs/a.txt". Without a chosen
// directory only the last component is kept, giving "out/a.txt".
if ( UseEntryPaths ) targetPath = SBStrUtils.__Global.PathConcatenate(ExtractRootPath, Entry.Path);
else if ( SBStrUtils.__Global.StringIsEmpty(ExtractDirectoryPath) ) targetPath = SBStrUtils.__Global.PathConcatenate(ExtractRootPath, SBStrUtils.__Global.ZipPathLastComponent(Entry.Path));
else
{
// When a directory was chosen, the leading characters of the entry path are removed up to the
// length of this prefix. A 5-character prefix turns "docs/sub/a.txt" into "sub/a.txt".
string cutPath = SBStrUtils.__Global.ZipPathCutLastComponent(ExtractDirectoryPath);
targetPath = SBStrUtils.__Global.PathConcatenate(ExtractRootPath, SBStrUtils.__Global.StringRemove(Entry.Path, 0, ( (cutPath != null) ? cutPath.Length : (int)0 )));
}
// A derived path that escapes ExtractRootPath, for example through ".." segments in an entry name,
// is silently skipped.
if ( !IsPathUnderRoot(ExtractRootPath, targetPath) )
{
Extract = false;
return;
}
}
else targetPath = item.DiskPath;
// The listener sees the path computed above and may replace it, change the target kind, or skip
// the entry.
if ( Listener != null )
{
if ( item.ActionType == 4 ) skipFlag = ValueUtilities.PackBool(false);
else skipFlag = ValueUtilities.PackBool(true);
targetKind = ValueUtilities.PackInt(item.DataSource);
pathRef = ValueUtilities.PackString(targetPath);
Listener.FireBeforeExtractFile(item.FullPath, item.Size, targetKind, pathRef, skipFlag);
ExtractTarget = ValueUtilities.UnpackInt(targetKind);
targetPath = ValueUtilities.UnpackString(pathRef);
Extract = !ValueUtilities.UnpackBool(skipFlag);
}
if ( Extract )
{
// Disk handling (overwrite and directory creation) applies only to target 0; stream and memory
// targets skip it.
if ( ExtractTarget == 0 )
{
// An existing file is deleted when overwriting is enabled; otherwise the entry is skipped.
if ( System.IO.File.Exists(targetPath) )
{
if ( OverwriteExisting )
{
System.IO.File.Delete(targetPath);
}
else
{
Extract = false;
return;
}
}
DirManager = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
try
{
string dir = SBStrUtils.__Global.PathCutLastComponent(targetPath);
if ( !DirManager.DirectoryExists(dir) )
{
// When the parent directory is created here, the reader has RestoreAttributes on, and the entry
// has a parent directory entry, that parent's attributes are copied onto the new folder.
if ( ( DirManager.DirectoryMake(dir) == 0 && Entry.Parent != null && Entry.Parent.IsDirectory ) && ((object)FArchive as SBArcZip.TElZipReader).RestoreAttributes) ((object)FArchive as SBArcZip.TElZipReader).SetEntryAttributes(Entry.Parent, dir);
}
}
finally
{
object tmpRefDirManager = DirManager; ValueUtilities.DisposeAndNull(ref tmpRefDirManager); DirManager = (SBDiskFSAdapter.TElDiskFileSystemAdapter)tmpRefDirManager;
}
}
// Both targets are cleared first so that values left from an earlier extraction cannot leak into
// this entry.
Entry.ExtractionPath = "";
Entry.ExtractionStream = null;
switch (ExtractTarget)
{
case 1:
if ( OutputStream == null ) ValueUtilities.ThrowWithCode(1048578, "Neither output filename nor output stream have been provided");
Entry.ExtractionStream = OutputStream;
break;
case 2:
// A fresh buffer is created per entry; the finished callback turns it into OutputBytes.
// OutputBytes therefore holds only the last entry extracted to memory.
MemoryOutputStream = new System.IO.MemoryStream();
Entry.ExtractionStream = MemoryOutputStream;
break;
default:
Entry.ExtractionPath = targetPath;
break;
}
}
}
/// <summary>
/// Runs after each zip entry. It collects memory output, validates any signatures, and reports
/// AfterExtractFile for the matching item.
/// </summary>
protected internal void tsbZipExtractionFinishedEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry)
{
int i;
SBArcZip.TElZipStrongEncryptionSignatureInfo signature = null;
bool validate;
bool[] validateFlag;
bool[] extraFlag;
bool isValid;
Stream oldStream = null;
if ( Entry.IsDirectory ) return;
// The buffer is read into OutputBytes, disposed and set to null, so the next entry starts without
// one.
if ( MemoryOutputStream != null )
{
OutputBytes = SBStreams.__Global.StreamReadAll(MemoryOutputStream);
oldStream = MemoryOutputStream;
object tmpRefStream = oldStream; ValueUtilities.DisposeAndNull(ref tmpRefStream); oldStream = (Stream)tmpRefStream;
MemoryOutputStream = null;
}
// Each signature is handled in turn, so SignatureStatus, SignatureAlgorithm and
// SignatureCertificate end up describing the last one.
if ( Entry.Signed )
{
int lastIndex;
lastIndex = Entry.SignatureCount-1;
i = 0;
if ( i <= lastIndex ) do
{
// Status and certificate are reset per signature, so a skipped validation leaves status 1 and no
// certificate.
SignatureStatus = 1;
object tmpRefCertificate = SignatureCertificate; ValueUtilities.DisposeAndNull(ref tmpRefCertificate); SignatureCertificate = (CertificateEntry)tmpRefCertificate;
signature = Entry.get_Signatures(i);
SignatureAlgorithm = CryptoHelpers.GetHashAlgorithmName((int)signature.HashAlgorithm);
validate = true;
if ( Listener != null )
{
validateFlag = ValueUtilities.PackBool(true);
extraFlag = ValueUtilities.PackBool(true);
// The listener receives the issuer DN, the serial number, an empty byte array and whether a
// signing certificate is present; clearing the first flag skips validation.
Listener.FireSignatureFound((signature.Issuer.SaveToDNString()), signature.SerialNumber, ValueUtilities.EmptyBytes(), (signature.SigningCertificate != null), validateFlag, extraFlag);
validate = ValueUtilities.UnpackBool(validateFlag);
}
// The reader's signing certificates are copied into SignerCertificates on every pass, including
// when validation is skipped.
StorageCopier.CopyCertificates(SignerCertificates, ((object)FArchive as SBArcZip.TElZipReader).SigningCertificates, true);
if ( validate )
{
try
{
isValid = ((object)FArchive as SBArcZip.TElZipReader).ValidateSignature(Entry, i);
if ( isValid ) SignatureStatus = 0;
else SignatureStatus = 2;
if ( signature.SigningCertificate != null )
{
SignatureCertificate = new CertificateEntry();
signature.SigningCertificate.Clone((SBX509.TElX509Certificate)SignatureCertificate.NativeCertificate, false);
}
}
catch (Exception)
{
// Any exception during validation or certificate cloning is turned into status 4 instead of
// propagating to the reader.
SignatureStatus = 4;
}
}
i = i+1;
} while (i != lastIndex+1);
}
// AfterExtractFile fires once, with the size of the first item whose FullPath matches the entry
// path.
if ( Listener != null )
{
int lastIndex;
lastIndex = Items.Count-1;
i = 0;
if ( i <= lastIndex ) do
{
if ( SBStrUtils.__Global.StringEquals(Items.GetItem3(i).FullPath, Entry.Path, true) )
{
Listener.FireAfterExtractFile(Entry.Path, Items.GetItem3(i).Size, ExtractTarget);
break;
}
i = i+1;
} while (i != lastIndex+1);
}
}
/// <summary>
/// Forwards progress to the listener and returns its stop flag. Without a listener, Stop is left as
/// the reader set it.
/// </summary>
protected internal void HandleZipProgress(object Sender, long processed, long total, long overallProcessed, long overallTotal, ref bool Stop)
{
bool[] stopFlag;
if ( Listener != null )
{
stopFlag = ValueUtilities.PackBool(Stop);
Listener.FireProgress(processed, total, overallProcessed, overallTotal, stopFlag);
Stop = ValueUtilities.UnpackBool(stopFlag);
}
}
/// <summary>
/// Asks the listener for a password, giving the entry path when the parameter is a zip entry and an
/// empty string otherwise.
/// </summary>
protected internal void HandleZipPasswordNeeded(object Sender, object Param, ref string NewPassword, ref bool Cancel)
{
string entryPath;
bool[] cancelFlag;
if ( Listener != null )
{
if ( Param is SBArcZip.TElZipArchiveDirectoryEntry ) entryPath = (Param as SBArcZip.TElZipArchiveDirectoryEntry).Path;
else entryPath = "";
cancelFlag = ValueUtilities.PackBool(Cancel);
Listener.FireDecryptionPasswordNeeded(entryPath, cancelFlag);
// Password is read after the listener call, so a handler that sets a new password through
// SetPassword supplies it here.
NewPassword = Password;
Cancel = ValueUtilities.UnpackBool(cancelFlag);
}
}
/// <summary>
/// Finds a recipient certificate whose zip identifier matches one of the hashes the archive was
/// encrypted for, and copies it into Certificate for decryption.
/// </summary>
protected internal void tsbZipPrivateKeyNeededEventCallback(object Sender, object Param, SBLists.TElByteArrayList RecipientHashes, SBX509.TElX509Certificate Certificate)
{
int i;
int n;
if ( Listener != null )
{
int lastHash;
lastHash = RecipientHashes.Count-1;
i = 0;
// For each hash, the listener is told whether any recipient certificate matches, and the first
// match is then cloned.
if ( i <= lastHash ) do
{
bool HasMatch = false;
int lastCert;
lastCert = RecipientCertificates.Count-1;
n = 0;
if ( n <= lastCert ) do
{
if ( SBBufferUtils.__Global.CompareMem(RecipientCertificates.GetItem2(n).NativeCertificate.GetZIPCertIdentifier(), RecipientHashes[i]) )
{
HasMatch = true;
break;
}
n = n+1;
} while (n != lastCert+1);
Listener.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(RecipientHashes[i]), HasMatch);
lastCert = RecipientCertificates.Count-1;
n = 0;
if ( n <= lastCert ) do
{
if ( SBBufferUtils.__Global.CompareMem(RecipientCertificates.GetItem2(n).NativeCertificate.GetZIPCertIdentifier(), RecipientHashes[i]) )
{
RecipientCertificates.GetItem2(n).NativeCertificate.Clone(Certificate, true);
// Returning on the first clone ends the outer loop as well. With hashes [h1, h2] and a certificate
// for h1, only h1 is reported and h2 never is.
return;
}
n = n+1;
} while (n != lastCert+1);
i = i+1;
} while (i != lastHash+1);
}
}
/// <summary>
/// Asks the listener what to do about a conflict, starting from the overwrite setting, and maps its
/// answer back into the zip reader's code with MapOpenMode.
/// </summary>
protected internal void tsbZipUserActionNeededEventCallback(object Sender, int ForEvent, string Description, SBArcZip.TElZipArchiveDirectoryEntry Param, string Path, ref int UserAction)
{
int[] actionRef;
if ( Listener != null )
{
actionRef = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(OverwriteExisting));
string entryPath;
if ( Param != null ) entryPath = Param.Path;
else entryPath = "";
Listener.FireActionNeeded(ForEvent, entryPath, Path, Description, actionRef);
UserAction = AlgorithmConverter.MapOpenMode(ValueUtilities.UnpackInt(actionRef));
}
}
/// <summary>
/// Tar counterpart of the zip start callback, with the same lookup, path derivation, root check and
/// listener call.
/// </summary>
protected internal void tsbTarExtractionStartEventCallback(object Sender, SBArcTar.TElTarArchiveDirectoryEntry Entry, ref bool Extract)
{
int i;
ArchivedFile2 item = null;
string targetPath;
bool[] skipFlag;
int[] targetKind;
string[] pathRef;
SBDiskFSAdapter.TElDiskFileSystemAdapter DirManager;
Extract = true;
// Directory entries return with Extract true and get no target.
if ( Entry.IsDirectory ) return;
int lastIndex;
lastIndex = Items.Count-1;
i = 0;
if ( i <= lastIndex ) do
{
if ( SBStrUtils.__Global.StringEquals(Items.GetItem3(i).FullPath, Entry.Path, true) )
{
item = Items.GetItem3(i);
break;
}
i = i+1;
} while (i != lastIndex+1);
if ( item == null )
{
Extract = false;
return;
}
// Path derivation matches the zip callback: entry paths kept, file name only, or relative to the
// chosen directory.
if ( SBStrUtils.__Global.StringIsEmpty(item.DiskPath) )
{
if ( UseEntryPaths ) targetPath = SBStrUtils.__Global.PathConcatenate(ExtractRootPath, Entry.Path);
else if ( SBStrUtils.__Global.StringIsEmpty(ExtractDirectoryPath) ) targetPath = SBStrUtils.__Global.PathConcatenate(ExtractRootPath, SBStrUtils.__Global.ZipPathLastComponent(Entry.Path));
else
{
string cutPath = SBStrUtils.__Global.ZipPathCutLastComponent(ExtractDirectoryPath);
targetPath = SBStrUtils.__Global.PathConcatenate(ExtractRootPath, SBStrUtils.__Global.StringRemove(Entry.Path, 0, ( (cutPath != null) ? cutPath.Length : (int)0 )));
}
if ( !IsPathUnderRoot(ExtractRootPath, targetPath) )
{
Extract = false;
return;
}
}
else targetPath = item.DiskPath;
if ( Listener != null )
{
if ( item.ActionType == 4 ) skipFlag = ValueUtilities.PackBool(false);
else skipFlag = ValueUtilities.PackBool(true);
targetKind = ValueUtilities.PackInt(item.DataSource);
pathRef = ValueUtilities.PackString(targetPath);
Listener.FireBeforeExtractFile(item.FullPath, item.Size, targetKind, pathRef, skipFlag);
ExtractTarget = ValueUtilities.UnpackInt(targetKind);
targetPath = ValueUtilities.UnpackString(pathRef);
Extract = !ValueUtilities.UnpackBool(skipFlag);
}
if ( Extract )
{
if ( ExtractTarget == 0 )
{
// An existing file with overwriting off returns before any target is assigned. With overwriting
// on, the file is not deleted here.
if ( System.IO.File.Exists(targetPath) && !OverwriteExisting )
{
return;
}
DirManager = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
try
{
// The parent directory is created when missing; no attributes are restored for tar.
if ( !DirManager.DirectoryExists(SBStrUtils.__Global.PathCutLastComponent(targetPath)) ) DirManager.DirectoryMake(SBStrUtils.__Global.PathCutLastComponent(targetPath));
}
finally
{
object tmpRefDirManager = DirManager; ValueUtilities.DisposeAndNull(ref tmpRefDirManager); DirManager = (SBDiskFSAdapter.TElDiskFileSystemAdapter)tmpRefDirManager;
}
}
Entry.ExtractionPath = "";
Entry.ExtractionStream = null;
switch (ExtractTarget)
{
case 1:
if ( OutputStream == null ) ValueUtilities.ThrowWithCode(1048578, "Neither output filename nor output stream have been provided");
Entry.ExtractionStream = OutputStream;
break;
case 2:
MemoryOutputStream = new System.IO.MemoryStream();
Entry.ExtractionStream = MemoryOutputStream;
break;
default:
Entry.ExtractionPath = targetPath;
break;
}
}
}
/// <summary>
/// Tar counterpart of the finished callback, without signature handling: it drains memory output
/// and reports AfterExtractFile.
/// </summary>
protected internal void tsbTarExtractionFinishedEventCallback(object Sender, SBArcTar.TElTarArchiveDirectoryEntry Entry)
{
int i;
Stream oldStream = null;
// Directory entries have no buffer or item report.
if ( Entry.IsDirectory ) return;
if ( MemoryOutputStream != null )
{
OutputBytes = SBStreams.__Global.StreamReadAll(MemoryOutputStream);
oldStream = MemoryOutputStream;
object tmpRefStream = oldStream; ValueUtilities.DisposeAndNull(ref tmpRefStream); oldStream = (Stream)tmpRefStream;
MemoryOutputStream = null;
}
if ( Listener != null )
{
int lastIndex;
lastIndex = Items.Count-1;
i = 0;
if ( i <= lastIndex ) do
{
if ( SBStrUtils.__Global.StringEquals(Items.GetItem3(i).FullPath, Entry.Path, true) )
{
Listener.FireAfterExtractFile(Entry.Path, Items.GetItem3(i).Size, ExtractTarget);
break;
}
i = i+1;
} while (i != lastIndex+1);
}
}
/// <summary>
/// Tar progress is forwarded exactly like zip progress.
/// </summary>
protected internal void HandleTarProgress(object Sender, long processed, long total, long overallProcessed, long overallTotal, ref bool Stop)
{
bool[] stopFlag;
if ( Listener != null )
{
stopFlag = ValueUtilities.PackBool(Stop);
Listener.FireProgress(processed, total, overallProcessed, overallTotal, stopFlag);
Stop = ValueUtilities.UnpackBool(stopFlag);
}
}
/// <summary>
/// The tar entry path is passed only when the parameter is a tar entry. The answer is mapped
/// through MapExtractMode, unlike zip's MapOpenMode.
/// </summary>
protected internal void HandleTarUserAction(object Sender, int ForEvent, string Description, object Param, string Path, ref int UserAction)
{
int[] actionRef;
if ( Listener != null )
{
actionRef = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(OverwriteExisting));
string entryPath;
if ( Param is SBArcTar.TElTarArchiveDirectoryEntry ) entryPath = (Param as SBArcTar.TElTarArchiveDirectoryEntry).Path;
else entryPath = "";
Listener.FireActionNeeded(ForEvent, entryPath, Path, Description, actionRef);
UserAction = AlgorithmConverter.MapExtractMode(ValueUtilities.UnpackInt(actionRef));
}
}
/// <summary>
/// A gzip stream has one member, so per-file and overall progress are passed as the same pair of
/// values.
/// </summary>
protected internal void HandleGZipProgress(object Sender, long processed, long total, ref bool Stop)
{
bool[] stopFlag;
if ( Listener != null )
{
stopFlag = ValueUtilities.PackBool(Stop);
// For 40 of 100 bytes the listener receives (40, 100, 40, 100).
Listener.FireProgress(processed, total, processed, total, stopFlag);
Stop = ValueUtilities.UnpackBool(stopFlag);
}
}
/// <summary>
/// No entry path exists for gzip, so an empty string is passed; the answer is mapped with
/// MapAppendMode.
/// </summary>
protected internal void HandleGZipUserAction(object Sender, int ForEvent, string Description, string Path, ref int UserAction)
{
int[] actionRef;
if ( Listener != null )
{
actionRef = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(OverwriteExisting));
Listener.FireActionNeeded(ForEvent, "", Path, Description, actionRef);
UserAction = AlgorithmConverter.MapAppendMode(ValueUtilities.UnpackInt(actionRef));
}
}
/// <summary>
/// Same single-stream progress forwarding as gzip.
/// </summary>
protected internal void HandleBzip2Progress(object Sender, long processed, long total, ref bool Stop)
{
bool[] stopFlag;
if ( Listener != null )
{
stopFlag = ValueUtilities.PackBool(Stop);
Listener.FireProgress(processed, total, processed, total, stopFlag);
Stop = ValueUtilities.UnpackBool(stopFlag);
}
}
/// <summary>
/// The bzip2 answer is mapped with MapCreateMode.
/// </summary>
protected internal void HandleBzip2UserAction(object Sender, int ForEvent, string Description, string Path, ref int UserAction)
{
int[] actionRef;
if ( Listener != null )
{
actionRef = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(OverwriteExisting));
Listener.FireActionNeeded(ForEvent, "", Path, Description, actionRef);
UserAction = AlgorithmConverter.MapCreateMode(ValueUtilities.UnpackInt(actionRef));
}
}
public int GetArchiveKind()
{
return ArchiveKind;
}
/// <summary>
/// Each reader type exposes its own Opened flag, so the check dispatches on the concrete type. A
/// null reader reports false.
/// </summary>
public bool IsOpen()
{
bool opened = false;
if ( FArchive != null )
{
if ( (object)FArchive is SBArcZip.TElZipReader ) opened = ((object)FArchive as SBArcZip.TElZipReader).Opened;
else
{
if ( (object)FArchive is SBArcTar.TElTarReader ) opened = ((object)FArchive as SBArcTar.TElTarReader).Opened;
else
{
if ( (object)FArchive is SBArcBZip2.TElBZip2Reader ) opened = ((object)FArchive as SBArcBZip2.TElBZip2Reader).Opened;
else
{
if ( (object)FArchive is SBArcGZip.TElGZipReader ) opened = ((object)FArchive as SBArcGZip.TElGZipReader).Opened;
}
}
}
}
return opened;
}
public ArchivedFileList2 GetItems()
{
return Items;
}
public Stream GetOutputStream()
{
return OutputStream;
}
public void SetOutputStream(Stream value)
{
OutputStream = value;
}
public byte[] GetOutputBytes()
{
return OutputBytes;
}
/// <summary>
/// The setter stores a clone of the given array rather than the array itself.
/// </summary>
public void SetOutputBytes(byte[] value)
{
OutputBytes = SBBufferUtils.__Global.CloneArray(value);
}
public bool GetOverwriteExisting()
{
return OverwriteExisting;
}
public void SetOverwriteExisting(bool value)
{
OverwriteExisting = value;
}
public string GetPassword()
{
return Password;
}
public void SetPassword(string value)
{
Password = value;
}
public CertificateList2 GetRecipientCertificates()
{
return ActiveRecipientCertificates;
}
/// <summary>
/// Copies the given certificates into the owned list instead of keeping the caller's list.
/// </summary>
public void SetRecipientCertificates(CertificateList2 value)
{
// Passing the active or backing list itself is ignored, which avoids copying a list into itself.
if ( ((object)value != (object)ActiveRecipientCertificates) && ((object)value != (object)RecipientCertificates) )
{
if ( StreamUtils.IsNotNull(value) )
{
RecipientCertificates.CopyFrom((ObjectCollection)value);
ActiveRecipientCertificates = RecipientCertificates;
}
else
{
// Null clears the owned list and makes GetRecipientCertificates return null until a list is set
// again.
RecipientCertificates.Clear();
ActiveRecipientCertificates = null;
}
}
}
public CertificateList2 GetSignerCertificates()
{
return ActiveSignerCertificates;
}
/// <summary>
/// Same copy-into-owned-list rule as SetRecipientCertificates, but only the active list is compared
/// against.
/// </summary>
public void SetSignerCertificates(CertificateList2 value)
{
if ( (object)value != (object)ActiveSignerCertificates )
{
if ( StreamUtils.IsNotNull(value) )
{
SignerCertificates.CopyFrom((ObjectCollection)value);
ActiveSignerCertificates = SignerCertificates;
}
else
{
SignerCertificates.Clear();
ActiveSignerCertificates = null;
}
}
}
public CertificateEntry GetSignatureCertificate()
{
return SignatureCertificate;
}
public string GetSignatureAlgorithm()
{
return SignatureAlgorithm;
}
public int GetSignatureStatus()
{
return SignatureStatus;
}
/// <summary>
/// Handles TempPath, RestoreAttributes and FilenamesCharset here and passes every other name to the
/// base class.
/// </summary>
protected internal override string GetConfig(string name)
{
string Result;
if ( ValueUtilities.EqualsIgnoreCase(name, "TempPath") ) Result = GetConverter().FormatString(TempPath);
else
{
if ( ValueUtilities.EqualsIgnoreCase(name, "RestoreAttributes") )
{
// RestoreAttributes reads false whenever the open reader is not a zip reader, including when no
// archive is open.
if ( (object)FArchive is SBArcZip.TElZipReader ) Result = GetConverter().FormatBool(((object)FArchive as SBArcZip.TElZipReader).RestoreAttributes);
else Result = GetConverter().FormatBool(false);
}
else
{
// The charset comes from the open reader when it has one; otherwise the stored name is returned.
if ( ValueUtilities.EqualsIgnoreCase(name, "FilenamesCharset") )
{
if ( (object)FArchive is SBArcZip.TElZipReader ) Result = ((object)FArchive as SBArcZip.TElZipReader).FilenamesCharset;
else if ( (object)FArchive is SBArcTar.TElTarReader ) Result = ((object)FArchive as SBArcTar.TElTarReader).FilenamesCharset;
else if ( (object)FArchive is SBArcGZip.TElGZipReader ) Result = ((object)FArchive as SBArcGZip.TElGZipReader).FilenamesCharset;
else Result = GetConverter().FormatString(FilenameCharsetName);
}
else Result = base.GetConfig(name);
}
}
return Result;
}
/// <summary>
/// Setting names are compared ignoring case, and unknown names go to the base class.
/// </summary>
protected internal override void SetConfig(string name, string value)
{
if ( ValueUtilities.EqualsIgnoreCase(name, "TempPath") ) TempPath = GetConverter().FormatRaw(value);
else
{
if ( ValueUtilities.EqualsIgnoreCase(name, "RestoreAttributes") )
{
// RestoreAttributes applies only to a zip reader that is already open; set before opening, it is
// dropped, and CreateArchiveReader starts it at false.
if ( (object)FArchive is SBArcZip.TElZipReader ) ((object)FArchive as SBArcZip.TElZipReader).RestoreAttributes = GetConverter().ParseBoolValue(value);
}
else
{
if ( ValueUtilities.EqualsIgnoreCase(name, "FilenamesCharset") )
{
// The charset is stored for readers created later and also applied to the current reader.
FilenameCharsetName = GetConverter().FormatRaw(value);
if ( (object)FArchive is SBArcZip.TElZipReader ) ((object)FArchive as SBArcZip.TElZipReader).FilenamesCharset = GetConverter().FormatRaw(value);
else if ( (object)FArchive is SBArcTar.TElTarReader ) ((object)FArchive as SBArcTar.TElTarReader).FilenamesCharset = GetConverter().FormatRaw(value);
else if ( (object)FArchive is SBArcGZip.TElGZipReader ) ((object)FArchive as SBArcGZip.TElGZipReader).FilenamesCharset = GetConverter().FormatRaw(value);
}
else base.SetConfig(name, value);
}
}
}
/// <summary>
/// Base state is cleared first, then this class's fields through ResetState.
/// </summary>
protected internal override void ClearState()
{
base.ClearState();
ResetState();
}
/// <summary>
/// Sets up the owned lists before ResetState, because ResetState clears them.
/// </summary>
public ArchiveReader2(object owner, object context):
base(owner, context)
{
// The owner doubles as the event sink when it implements IArchiveEvents2.
if ( owner is IArchiveEvents2 ) Listener = (IArchiveEvents2)owner;
FArchive = null;
Items = new ArchivedFileList2();
Items.UnicodeNames = true;
RecipientCertificates = new CertificateList2();
ActiveRecipientCertificates = RecipientCertificates;
SignerCertificates = new CertificateList2();
ActiveSignerCertificates = SignerCertificates;
SignatureCertificate = null;
ResetState();
}
/// <summary>
/// Close runs first because it clears Items and releases the reader and streams; the lists and
/// certificate are disposed afterwards.
/// </summary>
public override void DisposeManaged()
{
if ( FArchive != null ) Close();
object tmpRefItems = Items; ValueUtilities.DisposeAndNull(ref tmpRefItems); Items = (ArchivedFileList2)tmpRefItems;
object tmpRefRecipients = RecipientCertificates; ValueUtilities.DisposeAndNull(ref tmpRefRecipients); RecipientCertificates = (CertificateList2)tmpRefRecipients;
object tmpRefSigners = SignerCertificates; ValueUtilities.DisposeAndNull(ref tmpRefSigners); SignerCertificates = (CertificateList2)tmpRefSigners;
object tmpRefCertificate = SignatureCertificate; ValueUtilities.DisposeAndNull(ref tmpRefCertificate); SignatureCertificate = (CertificateEntry)tmpRefCertificate;
base.DisposeManaged();
}
public static void Register()
{
RegisterComponent(ArchiveReaderDescriptor.Instance31);
}
public static void Unregister()
{
UnregisterComponent(ArchiveReaderDescriptor.Instance31);
}
/// <summary>
/// Opens an archive file of the given kind and loads its entry list. Failures during open or
/// loading are rethrown with a common message.
/// </summary>
[MethodInfoAttribute("Open")]
public void Open(int kind, string fileName)
{
if ( FArchive != null )
{
ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
}
// The existence check and CreateArchiveReader run outside the try, so their errors are not wrapped
// with the open-failure message.
if ( !(System.IO.File.Exists(fileName)) )
{
ValueUtilities.ThrowWithCode(40894465, "The archive file does not exist");
}
CreateArchiveReader(kind);
try
{
// Items are filled only after the reader has opened the file, inside the ForceWrite bracket.
FArchive.Open(fileName, true);
Items.ForceWrite = true;
try
{
switch (ArchiveKind)
{
case 1:
LoadFilesFromArchive(((object)FArchive as SBArcZip.TElZipReader).Directory);
break;
case 4:
case 5:
case 6:
LoadFilesFromArchive(((object)FArchive as SBArcTar.TElTarReader).Directory);
break;
case 2:
LoadFilesFromArchive((object)FArchive as SBArcGZip.TElGZipReader);
break;
case 3:
LoadFilesFromArchive((object)FArchive as SBArcBZip2.TElBZip2Reader, fileName);
break;
}
}
finally
{
Items.ForceWrite = false;
}
}
catch (Exception e)
{
StreamUtils.ThrowWithMessage(e, "Failed to open the archive");
}
}
/// <summary>
/// Opens from a caller's stream. Close disposes only ArchiveBytesStream, never this stream.
/// </summary>
[MethodInfoAttribute("OpenStream")]
public void OpenStream(int kind, Stream stream)
{
if ( FArchive != null )
{
ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
}
CreateArchiveReader(kind);
try
{
FArchive.Open(stream);
Items.ForceWrite = true;
try
{
switch (ArchiveKind)
{
case 1:
LoadFilesFromArchive(((object)FArchive as SBArcZip.TElZipReader).Directory);
break;
case 4:
case 5:
case 6:
LoadFilesFromArchive(((object)FArchive as SBArcTar.TElTarReader).Directory);
break;
case 2:
LoadFilesFromArchive((object)FArchive as SBArcGZip.TElGZipReader);
break;
case 3:
LoadFilesFromArchive((object)FArchive as SBArcBZip2.TElBZip2Reader, "");
break;
}
}
finally
{
Items.ForceWrite = false;
}
}
catch (Exception e)
{
StreamUtils.ThrowWithMessage(e, "Failed to open the archive");
}
}
/// <summary>
/// Opens from a byte array wrapped in a memory stream that the reader uses until Close.
/// </summary>
[MethodInfoAttribute("OpenBytes")]
public void OpenBytes(int kind, byte[] data)
{
if ( FArchive != null )
{
ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
}
CreateArchiveReader(kind);
ArchiveBytesStream = StreamUtils.CreateMemoryStream(data);
try
{
FArchive.Open(ArchiveBytesStream);
Items.ForceWrite = true;
try
{
switch (ArchiveKind)
{
case 1:
LoadFilesFromArchive(((object)FArchive as SBArcZip.TElZipReader).Directory);
break;
case 4:
case 5:
case 6:
LoadFilesFromArchive(((object)FArchive as SBArcTar.TElTarReader).Directory);
break;
case 2:
LoadFilesFromArchive((object)FArchive as SBArcGZip.TElGZipReader);
break;
case 3:
LoadFilesFromArchive((object)FArchive as SBArcBZip2.TElBZip2Reader, "");
break;
}
}
finally
{
Items.ForceWrite = false;
}
}
catch (Exception e)
{
StreamUtils.ThrowWithMessage(e, "Failed to open the archive");
}
}
/// <summary>
/// Extracts one entry, or one directory with its contents. Zip and tar output is placed by the
/// start callbacks; gzip and bzip2 go straight to their item extractors.
/// </summary>
[MethodInfoAttribute("Extract")]
public void Extract2(string path, string outputPath, bool keepPaths)
{
SBArcZip.TElZipArchiveDirectoryEntry zipEntry = null;
SBArcTar.TElTarArchiveDirectoryEntry tarEntry = null;
if ( FArchive == null )
{
ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
}
// These three fields feed path derivation in the start callbacks and must be set before the reader
// starts extracting.
ExtractRootPath = outputPath;
ExtractDirectoryPath = "";
UseEntryPaths = keepPaths;
switch (ArchiveKind)
{
case 1:
zipEntry = ((object)FArchive as SBArcZip.TElZipReader).Directory.EntryWithPath(path);
if ( zipEntry == null )
{
ValueUtilities.ThrowWithCode(1048579, "Invalid path");
}
// A chosen directory makes its descendants land relative to it rather than under their full entry
// paths.
if ( zipEntry.IsDirectory ) ExtractDirectoryPath = zipEntry.Path;
// Clearing the entry's targets makes the reader fire the start callback, which assigns them per
// file.
zipEntry.ExtractionPath = "";
zipEntry.ExtractionStream = null;
((object)FArchive as SBArcZip.TElZipReader).Extract(zipEntry, "");
break;
case 4:
case 5:
case 6:
tarEntry = ((object)FArchive as SBArcTar.TElTarReader).Directory.EntryWithPath(path);
if ( tarEntry == null )
{
ValueUtilities.ThrowWithCode(1048579, "Invalid path");
}
if ( tarEntry.IsDirectory ) ExtractDirectoryPath = tarEntry.Path;
tarEntry.ExtractionPath = "";
tarEntry.ExtractionStream = null;
((object)FArchive as SBArcTar.TElTarReader).Extract(tarEntry, "");
break;
case 2:
// For gzip and bzip2 the single item is used whatever the path, and the path is joined to
// outputPath to form the default file name.
ExtractGZipItem(Items.GetItem3(0), SBStrUtils.__Global.PathConcatenate(outputPath, path));
break;
case 3:
ExtractBZip2Item(Items.GetItem3(0), SBStrUtils.__Global.PathConcatenate(outputPath, path));
break;
}
}
/// <summary>
/// Extracts everything, keeping entry paths under outputPath.
/// </summary>
[MethodInfoAttribute("ExtractAll")]
public void ExtractAll(string outputPath)
{
if ( FArchive == null )
{
ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
}
ExtractRootPath = outputPath;
ExtractDirectoryPath = "";
// Keeping entry paths means each file lands at root plus its full entry path, after the root
// check.
UseEntryPaths = true;
switch (ArchiveKind)
{
case 1:
((object)FArchive as SBArcZip.TElZipReader).Directory.ExtractionPath = "";
((object)FArchive as SBArcZip.TElZipReader).Directory.ExtractionStream = null;
((object)FArchive as SBArcZip.TElZipReader).Extract(((object)FArchive as SBArcZip.TElZipReader).Directory, "");
break;
case 4:
case 5:
case 6:
((object)FArchive as SBArcTar.TElTarReader).Directory.ExtractionPath = "";
((object)FArchive as SBArcTar.TElTarReader).Directory.ExtractionStream = null;
((object)FArchive as SBArcTar.TElTarReader).Extract(((object)FArchive as SBArcTar.TElTarReader).Directory, "");
break;
case 2:
{
// The gzip target comes from the name stored in the header, so it is checked against outputPath
// before extracting.
string gzipPath = SBStrUtils.__Global.PathConcatenate(outputPath, Items.GetItem3(0).FullPath);
if ( !IsPathUnderRoot(outputPath, gzipPath) )
{
ValueUtilities.ThrowWithCode(1048579, "Invalid path");
}
ExtractGZipItem(Items.GetItem3(0), gzipPath);
}
break;
case 3:
// The bzip2 target uses the name taken from the archive file name at open time.
ExtractBZip2Item(Items.GetItem3(0), SBStrUtils.__Global.PathConcatenate(outputPath, Items.GetItem3(0).FullPath));
break;
}
}
/// <summary>
/// Releases everything tied to the open archive. The caller must ensure FArchive is non-null, as
/// ResetState and DisposeManaged do.
/// </summary>
[MethodInfoAttribute("Close")]
public void Close()
{
Items.ForceWrite = true;
try
{
Items.Clear();
}
finally
{
Items.ForceWrite = false;
}
// Only the stream created by OpenBytes is disposed here.
if ( ArchiveBytesStream != null )
{
object tmpRefBytesStream = ArchiveBytesStream; ValueUtilities.DisposeAndNull(ref tmpRefBytesStream); ArchiveBytesStream = (Stream)tmpRefBytesStream;
ArchiveBytesStream = null;
}
// A buffer left over from an extraction interrupted before its finished callback is disposed here.
if ( MemoryOutputStream != null )
{
object tmpRefMemoryStream = MemoryOutputStream; ValueUtilities.DisposeAndNull(ref tmpRefMemoryStream); MemoryOutputStream = (Stream)tmpRefMemoryStream;
MemoryOutputStream = null;
}
// The reader is closed before being disposed; setting it to null marks the archive as closed for
// the Open and Extract checks.
FArchive.Close();
object tmpRefArchive = FArchive; ValueUtilities.DisposeAndNull(ref tmpRefArchive); FArchive = (SBArcBase.TElBaseArchive)tmpRefArchive;
FArchive = null;
}
/// <summary>
/// The event accessors store handlers in the matching delegate fields declared at the top of the
/// class.
/// </summary>
[EventInfoAttribute("BeforeExtractFile")]
public event FileTransferEventHandler BeforeExtractFile
{
add
{
BeforeExtractFileCallbacks = (FileTransferEventHandler)( Delegate.Combine(BeforeExtractFileCallbacks, value) );
}
remove
{
BeforeExtractFileCallbacks = (FileTransferEventHandler)( Delegate.Remove(BeforeExtractFileCallbacks, value) );
}
}
[EventInfoAttribute("AfterExtractFile")]
public event FileInfoEvent AfterExtractFile
{
add
{
AfterExtractFileCallbacks = (FileInfoEvent)( Delegate.Combine(AfterExtractFileCallbacks, value) );
}
remove
{
AfterExtractFileCallbacks = (FileInfoEvent)( Delegate.Remove(AfterExtractFileCallbacks, value) );
}
}
[EventInfoAttribute("Progress")]
public event OverallProgressEventHandler Progress
{
add
{
ProgressCallbacks = (OverallProgressEventHandler)( Delegate.Combine(ProgressCallbacks, value) );
}
remove
{
ProgressCallbacks = (OverallProgressEventHandler)( Delegate.Remove(ProgressCallbacks, value) );
}
}
[EventInfoAttribute("RecipientFound")]
public event RecipientFoundEvent RecipientFound
{
add
{
RecipientFoundCallbacks = (RecipientFoundEvent)( Delegate.Combine(RecipientFoundCallbacks, value) );
}
remove
{
RecipientFoundCallbacks = (RecipientFoundEvent)( Delegate.Remove(RecipientFoundCallbacks, value) );
}
}
[EventInfoAttribute("DecryptionPasswordNeeded")]
public event PasswordNeededEventHandler DecryptionPasswordNeeded
{
add
{
DecryptionPasswordCallbacks = (PasswordNeededEventHandler)( Delegate.Combine(DecryptionPasswordCallbacks, value) );
}
remove
{
DecryptionPasswordCallbacks = (PasswordNeededEventHandler)( Delegate.Remove(DecryptionPasswordCallbacks, value) );
}
}
[EventInfoAttribute("SignatureFound")]
public event SignatureValidationEvent SignatureFound
{
add
{
SignatureFoundCallbacks = (SignatureValidationEvent)( Delegate.Combine(SignatureFoundCallbacks, value) );
}
remove
{
SignatureFoundCallbacks = (SignatureValidationEvent)( Delegate.Remove(SignatureFoundCallbacks, value) );
}
}
/// <summary>
/// Factory and value converter for this component; one shared instance serves both roles.
/// </summary>
public class ArchiveReaderDescriptor : ProviderSettings.ProviderFactory
{
/// <summary>
/// Created once by the static constructor; GetConverter, Register and Unregister all use this
/// instance.
/// </summary>
public static readonly ArchiveReaderDescriptor Instance31;
protected internal ArchiveReaderDescriptor()
{
}
static ArchiveReaderDescriptor() {
Instance31 = new ArchiveReaderDescriptor();
}
public override Type GetComponentType()
{
return typeof(ArchiveReader2);
}
/// <summary>
/// Creates a reader whose owner becomes its Listener when it implements IArchiveEvents2.
/// </summary>
public override object CreateComponent(object owner, object context)
{
return new ArchiveReader2(owner, context);
}
public override void Open2()
{
ArchiveReader2.RegisterComponent(this);
}
public override void Close2()
{
ArchiveReader2.UnregisterComponent(this);
}
}
/// <summary>
/// Config values are formatted and parsed through the shared descriptor instance.
/// </summary>
public override ComponentBase.ValueConverter GetConverter()
{
return ArchiveReaderDescriptor.Instance31;
}
/// <summary>
/// Calls Open2 on the shared ProviderFactory.Instance; UnregisterComponent calls Close2 on it in
/// the same way.
/// </summary>
public static void RegisterComponent(ComponentBase.ValueConverter converter)
{
ProviderSettings.ProviderFactory.Instance.Open2();
}
public static void UnregisterComponent(ComponentBase.ValueConverter converter)
{
ProviderSettings.ProviderFactory.Instance.Close2();
}
}
}
