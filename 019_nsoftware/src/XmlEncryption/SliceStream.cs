/*
 * Presents the window of length bytes from start inside a shared ArchiveReader, and seeks the
 * reader to Position before each read, so the slice never depends on where the reader was left.
 */
namespace XmlEncryption {
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
internal sealed class SliceStream : ByteStream {
internal ArchiveReader File;
internal long Position;
internal long EndPosition;
public SliceStream(ArchiveReader file,long start,long length){
File=file;
Position=start;
EndPosition=start+length;
}
public override int Length() {
// This is the count of bytes left in the window, not its original length.
return((int)(this.EndPosition-Position));
}
public override int ReadByte() {
if(Position==this.EndPosition)return -1;
File.Seek(Position++);
return File.ReadByte() & 0xFF;
}
public override int Read(byte[] buffer,int offset,int count) {
if(count>this.EndPosition-Position) {
count=(int)(this.EndPosition-Position);
// Once the window is used up, a read returns -1 rather than 0.
if(count==0) return -1;}
File.Seek(Position);
int read=File.Read(buffer,offset,count);
// Position advances by the bytes actually read, so a short read leaves the rest for the next call.
if(read>0)Position+=read;
return read;}
override public async Task<int> ReadAsync(byte[] buffer,int offset,int count,System.Threading.CancellationToken cancelToken){
if(count>this.EndPosition-Position) {
count=(int)(this.EndPosition-Position);
if(count==0) return -1;}
File.Seek(Position);
int read=await File.ReadAsync(buffer,offset,count);
if(read>0)Position+=read;
return read;}
public override long Seek(long count) {
// Seek skips forward from Position and is clamped to the window: with start 100, length 50 and
// Position 140, Seek(20) gives count 10, Position 150 and a result of 10.
if(count<0L)return 0;
if(count>this.EndPosition-Position)count=this.EndPosition-Position;
Position+=count;
return count;}
}}
