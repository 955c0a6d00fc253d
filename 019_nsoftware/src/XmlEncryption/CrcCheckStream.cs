/*
 * Wraps a ByteStream, passing reads and seeks through unchanged, and when verify is on hashes
 * every byte read so that VerifyChecksum can compare the running value with the expected one after
 * the source has checked its own.
 */
namespace XmlEncryption {
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
internal sealed class CrcCheckStream : ByteStream {
internal ByteStream Source;
internal Tracker Checksum;
internal int ExpectedCrc;
/// <summary>
/// With verify false, Checksum stays null, so reads skip hashing and VerifyChecksum only delegates
/// to the source.
/// </summary>
public CrcCheckStream(ByteStream source,int expectedCrc,bool verify){
this.Source=source;
if(verify) {
Checksum=new Tracker();
ExpectedCrc=expectedCrc;}
}
public override int Length() {
throw new System.IO.IOException("Method not supported");}
public override int ReadByte() {
throw new System.IO.IOException("Method not supported");}
public override long Seek(long count) {
return Source.Seek(count);}
public override int Read(byte[] buffer,int offset,int count) {
int read=Source.Read(buffer,offset,count);
// Only the bytes actually returned are hashed, so short reads keep the checksum in step with the
// data.
if(Checksum!=null) Checksum.Update(buffer,offset,read);
return read;}
override public async Task<int> ReadAsync(byte[] buffer,int offset,int count,System.Threading.CancellationToken cancelToken){
int read=await this.Source.ReadAsync(buffer,offset,count,cancelToken);
if(Checksum!=null) Checksum.Update(buffer,offset,read);
return read;}
public override void VerifyChecksum() {
this.Source.VerifyChecksum();
if(Checksum!=null) {
if((uint)ExpectedCrc!=Checksum.GetValue()) throw new ArchiveException(127,"The CRC checksum is incorrect.");}
}}}
