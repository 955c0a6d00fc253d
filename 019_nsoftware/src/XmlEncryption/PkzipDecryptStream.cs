/*
 * Decrypts traditional PKWARE (ZipCrypto) data as it is read: the constructor consumes the 12-byte
 * encryption header to prime the keys and test the password, then each byte is XORed with the key
 * stream and the recovered plaintext is fed back into the keys.
 */
namespace XmlEncryption {
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
internal sealed class PkzipDecryptStream : ByteStream {
internal ByteStream InnerStream;
internal ZipCryptoKeys Keys;
internal long HeaderCheck;
internal long TimeCheck;
public PkzipDecryptStream(ByteStream inner, byte[] password, long headerCheck, long timeCheck){
InnerStream=inner;
Keys=new ZipCryptoKeys(password);
HeaderCheck=headerCheck;
this.TimeCheck=timeCheck;
this.ReadEncryptionHeader();}
private void ReadEncryptionHeader() {
for(int i=0;i<12;i++) {
int value=this.InnerStream.ReadByte(); 
// The last header byte, once decrypted, must equal either the top byte of HeaderCheck or bits 8 to
// 15 of TimeCheck; matching neither is reported as a wrong password.
if(i==11) {
byte check=(byte) (value ^Keys.DecryptByte());
byte crcCheck=(byte)(this.HeaderCheck >> 24); 
byte timeCheck=(byte)(this.TimeCheck >> 8);
if(check!=crcCheck&&check!=timeCheck) throw new ArchiveException(105,"The password supplied is incorrect.");}
Keys.UpdateKeys((byte)(value ^ Keys.DecryptByte())); 
}}
public override int ReadByte() {
int value=InnerStream.ReadByte();
if(value==-1)return -1;
int plain=(value&0xFF)^Keys.DecryptByte();
Keys.UpdateKeys((byte)plain);
return plain&0xFF;}
public override int Read(byte[] buffer,int offset,int count) {
count=InnerStream.Read(buffer,offset,count);
for(int i=0;i<count;i++) {
buffer[offset+i]=(byte)((buffer[offset+i]&0xFF)^Keys.DecryptByte());
// The keys advance on the plaintext byte, so bytes must be decrypted strictly in stream order and
// none may be skipped.
Keys.UpdateKeys(buffer[offset+i]);}
return count;}
override public async Task<int> ReadAsync(byte[] buffer,int offset,int count,System.Threading.CancellationToken cancelToken){
int read=await this.InnerStream.ReadAsync(buffer,offset,count,cancelToken);
for(int i=0;i<read;i++) {
buffer[offset+i]=(byte)((buffer[offset+i]&0xFF)^Keys.DecryptByte());
Keys.UpdateKeys(buffer[offset+i]);}
return read;}
}}
