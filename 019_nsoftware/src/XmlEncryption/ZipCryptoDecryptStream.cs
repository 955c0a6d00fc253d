/*
 * Decrypts an AES-CBC encrypted archive entry read from a ByteStream. The constructor parses the
 * entry's encryption header and derives a master key from the SHA-1 hash of the password. It uses
 * that key to decrypt random data, hashes the IV together with that data into a file key, and
 * accepts the password only if a CRC-32 stored after the decrypted validation bytes matches. Reads
 * then pass 64 KiB ciphertext chunks through the file-key decryptor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
namespace XmlEncryption {
internal sealed class ZipCryptoDecryptStream : ByteStream {
 private ByteStream source;
 private System.Security.Cryptography.SymmetricAlgorithm cipher = null;
 private System.Security.Cryptography.ICryptoTransform decryptor = null;
 /// <summary>
 /// remaining becomes the ciphertext byte count after the header, and the chunk whose running
 /// totalRead equals it is decrypted with TransformFinalBlock.
 /// </summary>
 private long remaining = 0;
 private int bufferLength = 0, bufferPosition = 0, totalRead = 0;
 private byte[] buffer = null;
 public ZipCryptoDecryptStream(ByteStream input, byte[] password, long compressedSize, long crc, long size) {
 bool passwordValid = false;
 try {
 source = input;
 remaining = compressedSize;
 int ivSize = ReadUInt16();
 byte[] iv = null;
 // An IV size of 0 means the IV is built little-endian from the CRC and the size in a 16-byte
 // array, and only its first 12 bytes enter the file-key hash.
 if (ivSize == 0) {
 ivSize = 12;
 iv = new byte[16];
 iv[0] = (byte) (crc & 255);
 iv[1] = (byte) ((crc >> 8) & 255);
 iv[2] = (byte) ((crc >> 16) & 255);
 iv[3] = (byte) ((crc >> 24) & 255);
 iv[4] = (byte) (size & 255);
 iv[5] = (byte) ((size >> 8) & 255);
 iv[6] = (byte) ((size >> 16) & 255);
 iv[7] = (byte) ((size >> 24) & 255);
 iv[8] = (byte) ((size >> 32) & 255);
 iv[9] = (byte) ((size >> 40) & 255);
 iv[10] = (byte) ((size >> 48) & 255);
 iv[11] = (byte) ((size >> 56) & 255);
 }
 else {
 iv = new byte[ivSize];
 input.Read(iv, 0, iv.Length);
 remaining -= ivSize;
 }
 int headerSize = ReadUInt32();
 // The 6 covers the 2-byte IV-size field and the 4-byte header-size field.
 remaining -= 6 + headerSize;
 int format = ReadUInt16();
 int algorithmId = ReadUInt16();
 int bitLength = ReadUInt16();
 int flags = ReadUInt16();
 if (!((flags & 1) == 1)) {
 throw new ArchiveException(702, "Not implemented.");
 }
 int encryptedRandomSize = ReadUInt16();
 byte[] encryptedRandom = new byte[encryptedRandomSize];
 input.Read(encryptedRandom, 0, encryptedRandom.Length);
 byte[] reserved = new byte[4];
 input.Read(reserved, 0, reserved.Length);
 int validationSize = ReadUInt16();
 byte[] validation = new byte[validationSize];
 input.Read(validation, 0, validation.Length);
 cipher = CryptoHelper.c("aes");
 CryptoHelper.k(cipher, System.Security.Cryptography.CipherMode.CBC);
 System.Security.Cryptography.HashAlgorithm sha = CryptoHelper.a("SHA1");
 sha.Initialize();
 sha.TransformFinalBlock(password, 0, password.Length);
 byte[] hash = sha.Hash;
 // The key is the first bitLength/8 bytes of the 40-byte DeriveKey output, for example 32 bytes
 // when bitLength is 256.
 byte[] masterKey = StringUtils.m(DeriveKey(hash), 0, bitLength / 8);
 decryptor = cipher.CreateDecryptor(masterKey, iv);
 byte[] randomData = decryptor.TransformFinalBlock(encryptedRandom, 0, encryptedRandom.Length);
 sha.Initialize();
 sha.TransformBlock(iv, 0, ivSize, iv, 0);
 // The last 16 bytes of the decrypted random data are left out of the file-key hash.
 sha.TransformFinalBlock(randomData, 0, randomData.Length - 16);
 hash = sha.Hash;
 byte[] fileKey = StringUtils.m(DeriveKey(hash), 0, bitLength / 8);
 decryptor = cipher.CreateDecryptor(fileKey, iv);
 decryptor.TransformBlock(validation, 0, validation.Length, validation, 0);
 // The final 4 validation bytes hold a little-endian CRC-32 of the bytes before them, and shorter
 // validation data leaves passwordValid false.
 if (validation.Length >= 4) {
 int dataLength = validation.Length - 4;
 uint storedCrc = (uint) ToInt32LittleEndian(validation, dataLength, 4);
 passwordValid = storedCrc == ComputeCrc32(validation, 0, dataLength);
 }
 } catch (Exception) {
 throw new ArchiveException(199, "Error creating keys.");
 }
 if (!passwordValid) {
 throw new ArchiveException(199, "Invalid password.");
 }
 }
 /// <summary>
 /// Bitwise reflected CRC-32 with polynomial 0xEDB88320, starting from all ones and inverted at the
 /// end, so an empty range gives 0.
 /// </summary>
 private static uint ComputeCrc32(byte[] data, int offset, int count) {
 uint value = 0xFFFFFFFF;
 for (int i = offset; i < offset + count; i++) {
 value ^= data[i];
 for (int k = 0; k < 8; k++) {
 value = (value & 1) != 0 ? (value >> 1) ^ 0xEDB88320 : value >> 1;
 }
 }
 return ~value;
 }
 /// <summary>
 /// XORs the hash into 64-byte blocks filled with 0x36 and with 0x5C, hashes each block with SHA-1
 /// and concatenates the results, giving 40 bytes.
 /// </summary>
 private byte[] DeriveKey(byte[] hash) {
 byte[] result = new byte[hash.Length * 2];
 try {
 byte[] block = new byte[64];
 System.Security.Cryptography.HashAlgorithm sha;
 byte[] first, second;
 for (int i = 0; i < block.Length; i++) {
 block[i] = 54;
 if (i < hash.Length) {
 block[i] ^= hash[i];
 }
 }
 sha = CryptoHelper.a("SHA1");
 first = sha.ComputeHash(block);
 System.Array.Copy(first, 0, result, 0, first.Length);
 block = new byte[64];
 for (int i = 0; i < block.Length; i++) {
 block[i] = 92;
 if (i < hash.Length) {
 block[i] ^= hash[i];
 }
 }
 second = sha.ComputeHash(block);
 System.Array.Copy(second, 0, result, first.Length, second.Length);
 } catch (Exception) {
 throw new ArchiveException(199, "Error creating keys.");
 }
 return result;
 }
 private int ReadUInt16() {
 return ReadLittleEndian(2);
 }
 private int ReadUInt32() {
 return ReadLittleEndian(4);
 }
 private int ReadLittleEndian(int length) {
 byte[] data = new byte[length];
 for (int i = 0; i < length; i++) {
 int value = source.ReadByte();
 if (value == -1) throw new System.IO.IOException("Could not read from underlying input stream.");
 data[i] = (byte) value;
 }
 return ToInt32LittleEndian(data, 0, length);
 }
 /// <summary>
 /// Reads the bytes from last to first, so the bytes 0x34, 0x12 yield 0x1234.
 /// </summary>
 private int ToInt32LittleEndian(byte[] data, int offset, int length) {
 int result = 0;
 for (int i = length - 1; i >= 0; i--) {
 result = (result << 8) + (data[offset + i] & 255);
 }
 return result;
 }
 public override int Read(byte[] data, int offset, int count) {
 int read = 0;
 for (; read < count; read++) {
 int value = ReadByte();
 if (value == -1) {
 break;
 }
 data[offset + read] = (byte) value;
 }
 return read;
 }
 public override async Task<int> ReadAsync(byte[] data, int offset, int count, CancellationToken cancellationToken) {
 int read = 0;
 for (; read < count; read++) {
 int value = ReadByte();
 if (value == -1) {
 break;
 }
 data[offset + read] = (byte) value;
 }
 return read;
 }
 /// <summary>
 /// Refills when the buffer is used up, and a false refill result ends the stream with -1.
 /// </summary>
 public override int ReadByte() {
 if (bufferPosition >= bufferLength) {
 bufferPosition = 0;
 if (ResultChecker.H(FillBufferAsync()) == false) {
 return -1;
 }
 }
 return buffer[bufferPosition++] & 255;
 }
 private async Task<bool> FillBufferAsync() {
 byte[] chunk = new byte[65536];
 int read = await source.S(chunk, 0, chunk.Length);
 if (read < 0) {
 return false;
 }
 totalRead += read;
 if (totalRead == remaining) {
 try {
 buffer = decryptor.TransformFinalBlock(chunk, 0, read);
 }
 catch (Exception) {
 throw new ArchiveException(199, "Error decrypting data.");
 }
 bufferLength = buffer.Length;
 }
 else {
 // The buffer is 65536 plus 16 bytes, leaving room for a full chunk plus one AES block that the
 // decryptor may carry over from the previous call.
 buffer = new byte[65552];
 try {
 bufferLength = decryptor.TransformBlock(chunk, 0, read, buffer, 0);
 }
 catch (Exception) {
 throw new ArchiveException(199, "Error decrypting data.");
 }
 }
 return true;
 }
}

}
