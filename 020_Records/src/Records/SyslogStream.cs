/*
 * Wraps a System.IO.Stream with reads that report end of stream as -1, a byte-by-byte line reader,
 * and a resize that tolerates an exception when the length is already right. It also supplies the
 * cipher and HMAC operations for CryptoBase. DES and triple DES go through TransformCbc, which
 * takes both the cipher key and the IV material from one key array. AES-CFB goes through
 * TransformCfb, or through CngAesCipher when PlatformInfo.A() returns a FipsPlatform. Cipher
 * failures surface as TlsException.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Records {
internal sealed class StreamAdapter {
private System.IO.Stream stream;
internal StreamAdapter()
: base() {
}
public void CloseStream()
{
this.stream.Close();
}
internal long Length
{
get { return stream.Length; }
}
public int Read(byte[] buffer)
{
return this.ReadBytes(buffer, 0, buffer.Length);
}
/// <summary>
/// A count of 0 returns 0 without touching the stream. A 0 from Stream.Read means end of stream and
/// becomes -1, so callers test for a negative result rather than zero.
/// </summary>
public int ReadBytes(byte[] buffer, int offset, int count)
{
if (count == 0) {
return 0;
}
int read = stream.Read(buffer, offset, count);
return (read == 0 ? -1 : read);
}
public string ReadLine()
{
ConnectionSettings line = new ConnectionSettings();
int current;
int count = 0;
while ((current = stream.ReadByte()) != -1) {
// CR, LF and CRLF each end a line. After a CR the next byte is read ahead, and if it is neither LF
// nor end of stream, Position is moved back one. So for the bytes a, CR, b this returns "a" and
// the next call starts at b. This step needs a seekable stream.
if (current == 13) {
int next = stream.ReadByte();
if ((next != 10) && (next != -1)) {
this.stream.Position--;
}
break;
}
if (current == 10) {
break;
}
line.l((byte)current);
count++;
}
// The terminator bytes are never added. End of stream with nothing read returns null, so it can be
// told apart from an empty line.
if ((current == -1) && (count == 0)) {
return null;
}
return TextHelper.Uy(line.i());
}
public void SeekTo(long position)
{
this.stream.Seek(position, System.IO.SeekOrigin.Begin);
}
/// <summary>
/// If the resize throws but the stream already has the requested length, the exception is dropped.
/// Any other failure is rethrown.
/// </summary>
public void SetLength(long length)
{
try {
this.stream.SetLength(length);
} catch (Exception e) {
if (this.stream.Length == length) {
return;
}
throw e;
}
}
public void Write(byte[] buffer)
{
this.WriteRange(buffer, 0, buffer.Length);
}
public void WriteRange(byte[] buffer, int offset, int count)
{
this.stream.Write(buffer, offset, count);
}

public async System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count)
{
if (count == 0) {
return 0;
}
int read = await stream.ReadAsync(buffer, offset, count);
return (read == 0 ? -1 : read);
}
}
internal sealed class CipherProvider
: CryptoBase
{
internal CipherProvider()
{
}
/// <summary>
/// Maps v to an HMAC name: 1 MD5, 2 SHA-1, 3 SHA-256, 4 SHA-512. Any other value leaves the name
/// empty. The name, F() and the data then go to HmacHelper.M.
/// </summary>
internal override byte[] ComputeHmac(byte[] data)
{
string algorithm = "";
if (this.v == 1) {
algorithm = "HMACMD5";
}
else {
if (this.v == 2) {
algorithm = "HMACSHA1";
}
else {
if (this.v == 3) {
algorithm = "HMACSHA256";
}
else {
if (this.v == 4) {
algorithm = "HMACSHA512";
}
}
}
}
return HmacHelper.M(algorithm, this.F(), data);
}
/// <summary>
/// No padding is set here because TransformCbc forces PaddingMode.None. The 8 and 8 are the DES key
/// and IV lengths in bytes.
/// </summary>
internal override byte[] DesEncrypt(byte[] data, byte[] salt, byte[] key)
{
System.Security.Cryptography.SymmetricAlgorithm algorithm = CryptoFactory.S("des");
algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
return this.TransformCbc(algorithm, data, salt, key, true, 8, 8);
}
internal override byte[] DesDecrypt(byte[] data, byte[] salt, byte[] key)
{
System.Security.Cryptography.SymmetricAlgorithm algorithm = CryptoFactory.S("des");
algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
return this.TransformCbc(algorithm, data, salt, key, false, 8, 8);
}
/// <summary>
/// keyBits becomes bytes, so 256 gives a 32-byte key. A 128-bit feedback size equals the AES block,
/// so each step feeds back a whole 16-byte block. On a FIPS platform any failure is rewrapped as a
/// TlsException with code 0.
/// </summary>
internal override byte[] AesCfbEncrypt(byte[] data, byte[] iv, byte[] key, int keyBits)
{
System.Security.Cryptography.SymmetricAlgorithm algorithm;
if (PlatformInfo.A() is FipsPlatform) {
try {
return CngAesCipher.CngAesCfb(key, (keyBits / 8), iv, 128, data, true);
} catch (Exception e) {
throw new TlsException(0, "Windows 8 or later is required when using FIPS-compliant AES-CFB: " + e.Message);
}
}
else {
algorithm = CryptoFactory.S("aes");
algorithm.Mode = System.Security.Cryptography.CipherMode.CFB;
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
algorithm.FeedbackSize = 128;
return this.TransformCfb(algorithm, data, iv, key, true, keyBits / 8, 16);
}
}
internal override byte[] AesCfbDecrypt(byte[] data, byte[] iv, byte[] key, int keyBits)
{
System.Security.Cryptography.SymmetricAlgorithm algorithm;
if (PlatformInfo.A() is FipsPlatform) {
try {
return CngAesCipher.CngAesCfb(key, (keyBits / 8), iv, 128, data, false);
} catch (Exception e) {
throw new TlsException(0, "Windows 8 or later is required when using FIPS-compliant AES-CFB: " + e.Message);
}
}
else {
algorithm = CryptoFactory.S("aes");
algorithm.Mode = System.Security.Cryptography.CipherMode.CFB;
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
algorithm.FeedbackSize = 128;
return this.TransformCfb(algorithm, data, iv, key, false, keyBits / 8, 16);
}
}
internal override byte[] TripleDesEncrypt(byte[] data, byte[] salt, byte[] key)
{
System.Security.Cryptography.SymmetricAlgorithm algorithm = CryptoFactory.S("3des");
algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
return this.TransformCbc(algorithm, data, salt, key, true, 24, 8);
}
internal override byte[] TripleDesDecrypt(byte[] data, byte[] salt, byte[] key)
{
System.Security.Cryptography.SymmetricAlgorithm algorithm = CryptoFactory.S("3des");
algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
return this.TransformCbc(algorithm, data, salt, key, false, 24, 8);
}
/// <summary>
/// The first keyLength bytes of key are the cipher key, and the IV is the next ivLength bytes XORed
/// with salt. For DES, iv[i] = key[8+i] ^ salt[i] for i from 0 to 7, so key needs 16 bytes; for
/// triple DES it needs 32. Input that is not a whole number of blocks is zero-filled up to one, so
/// 13 bytes become 16, and the result keeps the padded length.
/// </summary>
private byte[] TransformCbc(System.Security.Cryptography.SymmetricAlgorithm algorithm, byte[] data, byte[] salt, byte[] key, bool encrypt, int keyLength, int ivLength)
{
try {
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
byte[] cipherKey = new byte[keyLength];
System.Array.Copy(key, 0, cipherKey, 0, cipherKey.Length);
byte[] iv = new byte[ivLength];
for (int index = 0; index < iv.Length; index++) {
iv[index] = (byte)(key[keyLength + index] ^ salt[index]);
}
System.Security.Cryptography.ICryptoTransform transform = (encrypt ? algorithm.CreateEncryptor(cipherKey, iv) : algorithm.CreateDecryptor(cipherKey, iv));
int remainder = (data.Length % transform.InputBlockSize);
if (remainder > 0) {
byte[] original = TextHelper.Q(data);
data = new byte[data.Length + transform.InputBlockSize - remainder];
System.Array.Copy(original, 0, data, 0, original.Length);
}
byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
return result;
} catch (Exception e) {
throw new TlsException(e);
}
}
/// <summary>
/// Unlike TransformCbc, the IV arrives separately and data is passed on as is, with no zero-fill.
/// </summary>
private byte[] TransformCfb(System.Security.Cryptography.SymmetricAlgorithm algorithm, byte[] data, byte[] iv, byte[] key, bool encrypt, int keyLength, int ivLength)
{
try {
algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
byte[] cipherKey = new byte[keyLength];
System.Array.Copy(key, 0, cipherKey, 0, cipherKey.Length);
byte[] cipherIv = new byte[ivLength];
System.Array.Copy(iv, 0, cipherIv, 0, iv.Length);
System.Security.Cryptography.ICryptoTransform transform = (encrypt ? algorithm.CreateEncryptor(cipherKey, cipherIv) : algorithm.CreateDecryptor(cipherKey, cipherIv));
byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
return result;
} catch (Exception e) {
throw new TlsException(e);
}
}
}
internal sealed class CngAesCipher {
public static byte[] CngAesCfb(byte[] key, int keyLength, byte[] iv, int feedbackBits, byte[] data, bool encrypt)
{
System.IntPtr algorithm = System.IntPtr.Zero;
System.IntPtr keyHandle = System.IntPtr.Zero;
int status = 0;
byte[] output;
// The native calls get a clone of the IV rather than the caller's array.
byte[] ivCopy = (byte[])iv.Clone();
try {
if ((status = CngNative.Q(out algorithm, "AES", null, 0)) != 0) {
throw new Exception("Cannot open AES algorithm provider.");
}
byte[] mode = System.Text.Encoding.Unicode.GetBytes("ChainingModeCFB");
if ((status = CngNative.H(algorithm, "ChainingMode", mode, mode.Length, 0)) != 0) {
throw new Exception("Cannot set cipher mode.");
}
// The feedback size is given in bytes as a four-byte little-endian value, so 128 bits gives {16,
// 0, 0, 0}.
byte[] blockLength = { (byte)((feedbackBits / 8)), 0, 0, 0 };
if ((status = CngNative.H(algorithm, "MessageBlockLength", blockLength, blockLength.Length, 0)) != 0) {
throw new Exception("Cannot set feed back size.");
}
if ((status = CngNative.K(algorithm, out keyHandle, null, 0, key, keyLength, 0)) != 0) {
throw new Exception("Cannot creates the key object.");
}
int written;
int blockSize = 16;
if (encrypt) {
int remainder = (data.Length % blockSize);
if (remainder > 0) {
// Output is rounded up to a whole block, so 20 bytes of input give a 32-byte buffer, then cut back
// to 20. The last argument asks for padding only when the length is not already aligned.
output = new byte[data.Length + blockSize - remainder];
} else {
output = new byte[data.Length];
}
if ((status = CngNative.l(keyHandle, data, data.Length, System.IntPtr.Zero, ivCopy, ((ivCopy != null) ? ivCopy.Length : 0), output, output.Length, out written, ((remainder > 0) ? 1 : 0))) != 0) {
throw new Exception("Failed to encrypt.");
}
if (data.Length < output.Length) {
byte[] trimmed = new byte[data.Length];
System.Array.Copy(output, trimmed, trimmed.Length);
output = trimmed;
}
} else {
// For decryption the input is zero-filled to a whole 16-byte block and 0 is passed as the last
// argument, then the output is cut back. So 20 bytes of ciphertext are processed as 32 and 20 are
// returned.
int remainder = (data.Length % blockSize);
byte[] input = data;
if (remainder > 0) {
input = new byte[data.Length + blockSize - remainder];
System.Array.Copy(data, input, data.Length);
}
output = new byte[input.Length];
if ((status = CngNative.w(keyHandle, input, input.Length, System.IntPtr.Zero, ivCopy, ((ivCopy != null) ? ivCopy.Length : 0), output, output.Length, out written, 0)) != 0) {
throw new Exception("Failed to decrypt data.");
}
if (data.Length < output.Length) {
byte[] trimmed = new byte[data.Length];
System.Array.Copy(output, trimmed, trimmed.Length);
output = trimmed;
}
}
} finally {
// q and c run only for handles that were set, so a failure before a handle exists skips its call.
if (algorithm != System.IntPtr.Zero) {
CngNative.q(algorithm, 0);
}
if (keyHandle != System.IntPtr.Zero) {
CngNative.c(keyHandle);
}
}
return output;
}
}
}
