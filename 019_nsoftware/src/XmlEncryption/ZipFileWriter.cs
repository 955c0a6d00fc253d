/*
 * Opens an existing ZIP archive for rewriting: it loads the current central directory, hands the
 * entries and a channel on the file to an EntryWriter, and forwards most calls to that engine.
 * Before the first new entry is written, the file is cut back to where the old central directory
 * began, so new data overwrites it.
 */
namespace XmlEncryption {
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
internal sealed class ZipFileWriter : ZipArchive, IEntryTarget
{
internal EntryWriter Engine;
internal FileStreamOpener Storage = null;
public ZipFileWriter(string path, EncoderBase encoder, string encodingName, IErrorHandler errorHandler):base(errorHandler)
{
archivePath = path;
textEncodingName = encodingName;
ArchiveFile file = new ArchiveFile(path);
if (!file.Exists()) throw new System.IO.IOException("File " + path + " does not exist or has been deleted.");
ArchiveStreamHandle = new ArchiveReader(path,"rw");
try {
Storage = ArchiveStreamHandle.GetChannel();
Engine = new EntryWriter(Storage, encoder, encodingName);
// The engine receives IsZip64 and entries only after ReadCentralDirectory has run.
ReadCentralDirectory();
Engine.SetDeferredFlush(IsZip64);
Engine.SetEntries(entries);
}
catch(ArchiveException ex) {
// On an ArchiveException the reader is closed, any failure while closing is ignored, and the
// original exception is rethrown.
try {ArchiveStreamHandle.Close();} catch(Exception) {;}
throw ex;
}
}
public void SetDeferredFlush(bool value) {
Engine.SetDeferredFlush(value);
}
public void SetAppendMode(bool value) {
Engine.SetAppendMode(value);
}
public override void Close() {
base.Close();
Engine.Close();
}
public void WriteEntry(ZipEntry entry)
{
// A nonzero offset means the old directory is still on disk; it is cut from both the file and the
// engine, and the offset is zeroed so later entries skip this step.
if (centralDirectoryOffset != 0L)
{
ArchiveStreamHandle.Seek(centralDirectoryOffset);
Storage.Truncate(centralDirectoryOffset);
Engine.TruncateAt(centralDirectoryOffset);
Engine.ResetDirectory();
centralDirectoryOffset = 0L;
}
Engine.WriteEntry(entry);
}
public async Task WriteEntryAsync(ZipEntry entry)
{
if (centralDirectoryOffset != 0L)
{
ArchiveStreamHandle.Seek(centralDirectoryOffset);
Storage.Truncate(centralDirectoryOffset);
Engine.TruncateAt(centralDirectoryOffset);
Engine.ResetDirectory();
centralDirectoryOffset = 0L;
}
await Engine.WriteEntryAsync(entry);
}
public async Task FinishAsync()
{
await Engine.FinishAsync();
}
public void Write(byte[] buffer, int offset, int count)
{
Engine.Write(buffer, offset, count);
}
public async Task WriteAsync(byte[] buffer, int offset, int count)
{
await Engine.WriteAsync(buffer, offset, count);
}
public void SetLength(int length)
{
Engine.SetLength(length);
}
public void SetBufferSize(int size)
{
Engine.SetBufferSize(size);
}
public void FlushBuffers()
{
Engine.FlushBuffers();
}
public async Task FlushBuffersAsync()
{
await Engine.FlushBuffersAsync();
}
public void Optimize()
{
Engine.Optimize();
}
public async Task OptimizeAsync()
{
await Engine.OptimizeAsync();
}
public void SetComment(string comment)
{
Engine.SetComment(comment);
}
public void TruncateAt(long position)
{
Engine.TruncateAt(position);
}
}}
