/*
 * Wraps an IAsyncReadable sink and feeds it a Zip AES style entry. The constructor writes the salt
 * and password verifier. Each ReadBytes call transforms whole 16-byte blocks in place with
 * CounterCipher.M, feeds the result into Hmac and passes it to the base stream's ReadBytes. The
 * finish step flushes the last partial block and appends 10 bytes of the final Hmac value.
 * BlockBuffer and BufferedCount carry a partial block between calls, so output lags input by up to
 * 15 bytes until finishing; once Finished is set, further data and Skip calls throw.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Security.Cryptography;
namespace Archiving {
internal sealed class AesEncryptStream : IAsyncReadable {
internal IAsyncReadable BaseStream = null;
internal byte[] AesKey = null;
internal byte[] MacKey = null;
internal byte[] Salt = null;
internal byte[] PasswordVerifier = null;
internal AesCtrCipher CounterCipher = null;
internal KeyedHashAlgorithm Hmac = null;
/// <summary>
/// Incremented only by the constructor and the finish step.
/// </summary>
internal int BytesWritten = 0;
internal bool Finished = false;
/// <summary>
/// Holds leftover bytes between calls; BufferedCount says how many of its leading bytes are valid,
/// and it is below 16 after each call returns normally.
/// </summary>
internal byte[] BlockBuffer = new byte[16];
internal int BufferedCount = 0;
public AesEncryptStream(IAsyncReadable baseStream, int keyStrength, byte[] password, CryptoState cryptoState) {
this.BaseStream = baseStream;
try {
InitializeCrypto(keyStrength, password, cryptoState);
}
catch (Exception ex) {
// Any failure while setting up keys, cipher or Hmac surfaces here as an IOException.
throw new System.IO.IOException(ArchiveException.M(ex));
}
// The header goes out before any data, and must follow InitializeCrypto, which is what sets Salt
// and PasswordVerifier.
baseStream.ReadBytes(Salt, 0, Salt.Length);
baseStream.ReadBytes(PasswordVerifier, 0, PasswordVerifier.Length);
BytesWritten += Salt.Length + PasswordVerifier.Length;
}
private void InitializeCrypto(int keyStrength, byte[] password, CryptoState cryptoState) {
KeyMaterialSpec spec = new KeyMaterialSpec(keyStrength);
// cryptoState.u must run first; the four arrays are read from cryptoState only after it.
cryptoState.u(password, spec);
Salt = cryptoState.s();
AesKey = cryptoState.y();
MacKey = cryptoState.c();
PasswordVerifier = cryptoState.X();
try {
CounterCipher = new AesCtrCipher(AesKey);
Hmac = CryptoHelper.u("hmacsha1");
CryptoHelper.I(Hmac, MacKey);
Hmac.Initialize();
}
catch (Exception ex) {
throw new System.IO.IOException(ArchiveException.M(ex));
}
}
public int GetBytesWritten() {
return BytesWritten;
}
public void SetAutoFlush(bool value) {
}
public void ReadBytes(byte[] buffer, int offset, int count) {
// Checked first so that no data can follow the trailer.
if (Finished) throw new System.IO.IOException("Zip AES output was already finished.");
try {
// Example: with BufferedCount 10 and count 20, toCopy is 6, the filled block is sent, and offset
// and count move on to the remaining 14 bytes; if count were under 6, the block stays partial and
// count drops to 0.
if (BufferedCount > 0) { // there's some leftover data from last write
int toCopy = 0;
toCopy = 16 - BufferedCount;
if (count < toCopy) toCopy = count;
System.Array.Copy(buffer, offset, BlockBuffer, BufferedCount, toCopy);
BufferedCount += toCopy;
if (BufferedCount == 16) { // enough data for a block - encrypt it
CounterCipher.M(BlockBuffer);
byte[] macOutput = new byte[BlockBuffer.Length];
Hmac.TransformBlock(BlockBuffer, 0, BlockBuffer.Length, macOutput, 0);
this.BaseStream.ReadBytes(BlockBuffer, 0, 16);
// The buffer is reused from index 0 after the send.
BufferedCount = 0;
}
// transfer what's left of buffer to the block buffer (if there's any)
offset += toCopy; // offset
count -= toCopy; // count
}
if (count > 0) {
// Example: count 37 gives wholeBlocks 32, sent at once, and 5 bytes kept in BlockBuffer.
int wholeBlocks = count - count % 16;
if (wholeBlocks > 0) {
byte[] chunk = ArchiveHelpers.M(buffer, offset, wholeBlocks);
CounterCipher.M(chunk);
Hmac.TransformBlock(chunk, 0, chunk.Length, chunk, 0);
this.BaseStream.ReadBytes(chunk, 0, chunk.Length);
}
// BufferedCount is 0 here, either from the start or from the block just sent, so copying to index
// 0 overwrites no kept bytes.
System.Array.Copy(buffer, offset + wholeBlocks, BlockBuffer, 0, count % 16);
BufferedCount = count % 16;
}
}
catch (Exception ex) {
throw new System.IO.IOException(ArchiveException.M(ex));
}
}
/// <summary>
/// Same steps as ReadBytes, awaiting the base stream writes instead.
/// </summary>
public async System.Threading.Tasks.Task ReadBytesAsync(byte[] buffer, int offset, int count) {
if (Finished) throw new System.IO.IOException("Zip AES output was already finished.");
try {
if (BufferedCount > 0)
{ // there's some leftover data from last write
  int toCopy = 0;
  toCopy = 16 - BufferedCount;
  if (count < toCopy) toCopy = count;
  System.Array.Copy(buffer, offset, BlockBuffer, BufferedCount, toCopy);
  BufferedCount += toCopy;
  if (BufferedCount == 16)
  { // enough data for a block - encrypt it
      CounterCipher.M(BlockBuffer);
      byte[] macOutput = new byte[BlockBuffer.Length];
      Hmac.TransformBlock(BlockBuffer, 0, BlockBuffer.Length, macOutput, 0);
      await this.BaseStream.ReadBytesAsync(BlockBuffer, 0, 16);
      BufferedCount = 0;
  }
  // transfer what's left of buffer to the block buffer (if there's any)
  offset += toCopy; // offset
  count -= toCopy; // count
}
if (count > 0)
{
  int wholeBlocks = count - count % 16;
  if (wholeBlocks > 0)
  {
      byte[] chunk = ArchiveHelpers.M(buffer, offset, wholeBlocks);
      CounterCipher.M(chunk);
      Hmac.TransformBlock(chunk, 0, chunk.Length, chunk, 0);
      await this.BaseStream.ReadBytesAsync(chunk, 0, chunk.Length);
 
  }
  System.Array.Copy(buffer, offset + wholeBlocks, BlockBuffer, 0, count % 16);
  BufferedCount = count % 16;
}
}
catch (Exception ex) {
throw new System.IO.IOException(ArchiveException.M(ex));
}
}
public void SetTimeout(int value) {
// value is cut to its low byte and sent as one data byte through ReadBytes, so it is buffered,
// transformed and hashed like any other data.
byte[] single = new byte[1];
single[0] = (byte) value;
this.ReadBytes(single, 0, 1);
}
public IAsyncReadable FinishAndGetBaseStream() {
// Finishing happens at most once; repeated calls just return BaseStream.
if (!Finished) FinishEncryption();
return this.BaseStream;
}
public async System.Threading.Tasks.Task<IAsyncReadable> FinishAndGetBaseStreamAsync() {
if (!Finished)
await FinishEncryptionAsync();
return this.BaseStream;
}
private void FinishEncryption() {
try {
if (BufferedCount > 0) { // final block is less than 16 bytes
// The whole 16-byte buffer is transformed, but only its first BufferedCount bytes go into Hmac and
// the base stream.
CounterCipher.M(BlockBuffer);
Hmac.TransformBlock(BlockBuffer, 0, BufferedCount, BlockBuffer, 0);
this.BaseStream.ReadBytes(BlockBuffer, 0, BufferedCount);
}
// Finalizing with zero bytes closes the Hmac; its value from CryptoHelper.K is then cut to its
// first 10 bytes.
Hmac.TransformFinalBlock(EmptyBytes.qb, 0, 0);
byte[] mac = CryptoHelper.K(Hmac);
this.BaseStream.ReadBytes(mac, 0, 10);
BytesWritten += 10;
Finished = true;
}
catch (Exception ex) {
throw new System.IO.IOException(ArchiveException.M(ex));
}
}
private async System.Threading.Tasks.Task FinishEncryptionAsync() {
try {
if (BufferedCount > 0)
{
    CounterCipher.M(BlockBuffer);
    Hmac.TransformBlock(BlockBuffer, 0, BufferedCount, BlockBuffer, 0);
    await this.BaseStream.ReadBytesAsync(BlockBuffer, 0, BufferedCount);
}
Hmac.TransformFinalBlock(EmptyBytes.qb, 0, 0);
byte[] mac = CryptoHelper.K(Hmac);
await this.BaseStream.ReadBytesAsync(mac, 0, 10);
BytesWritten += 10;
Finished = true;
}
catch (Exception ex) {
throw new System.IO.IOException(ArchiveException.M(ex));
}
}
public void Skip() {
// Unlike FinishAndGetBaseStream, a second call throws instead of doing nothing.
if (!Finished) FinishEncryption();
else throw new System.IO.IOException("Zip AES output was already finished.");
}
public async System.Threading.Tasks.Task SkipAsync() {
if (!Finished)
await FinishEncryptionAsync();
else throw new System.IO.IOException("Zip AES output was already finished.");
}
/// <summary>
/// Only the base stream is rewound; the buffer, cipher and Hmac state stay as they are.
/// </summary>
public void Rewind() {
this.BaseStream.Rewind();
}
public void SetPassword(string value) {
throw new System.IO.IOException("Not supported.");
}
public bool TryOpen(string value) {
throw new System.IO.IOException("Not supported.");
}
public void ResetState() {
throw new System.IO.IOException("Not supported.");
}
/// <summary>
/// Always false, so callers never see an end from this wrapper.
/// </summary>
public bool IsEndOfStream() {
return false;
}
}
}
