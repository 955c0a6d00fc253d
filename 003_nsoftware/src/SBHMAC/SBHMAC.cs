/*
 * Computes HMAC message authentication codes over MD5, SHA-1, SHA-224, SHA-256, SHA-384 and
 * SHA-512 as keyed, streaming operations held in caller-owned context structs passed by ref. Each
 * Initialize call normalizes the key to one hash block, builds the inner and outer pads with the
 * HMAC constants 0x36 (54) and 0x5C (92), and runs the inner pad into the hash state. Later Hash
 * calls feed message bytes into that same state, so they must come after Initialize. For the SHA-2
 * variants, the Finalize calls close the inner hash and then hash the outer pad followed by the
 * inner digest in a fresh context. The MD5 and SHA-1 paths keep their own 64-byte block buffer and
 * chaining words in the context instead of delegating buffering to a hash context.
 */
using System;

using SBTypes;

namespace SBHMAC {
public partial class __Global {

/// <summary>
/// Resets an MD5 HMAC context for Key and leaves it with the inner pad already compressed, so
/// message data can follow directly through HashMACMD5.
/// </summary>
public static void InitializeMACMD5(ref TMACMD5Context Context, byte[] Key) {
 uint i;
 TMessageDigest128 Digest128;
 uint[] Block32;
 byte[] DigestByteArray;
 // Size counts message bytes only; the 64 bytes of the inner pad compressed below are not
 // included.
 Context.Size = 0;
 // Arrays are reused when already the right length, so a context can be re-keyed without new
 // allocation; iKey and oKey are not zeroed because the loop below overwrites their first 64
 // bytes.
 if ( Context.iKey == null || ((byte[])Context.iKey).Length != 64 )  {
  Context.iKey = SBBufferUtils.__Global.NewByteArray(64);
 }
 // oKey is 80 bytes, but only its first 64 bytes are written in this method.
 if ( Context.oKey == null || ((byte[])Context.oKey).Length != 80 )  {
  Context.oKey = SBBufferUtils.__Global.NewByteArray(80);
 }
 // A reused buffer is zeroed so no partial block from an earlier message survives into the new
 // one.
 if ( Context.Buffer == null || ((byte[])Context.Buffer).Length != 64 ) {
  Context.Buffer = SBBufferUtils.__Global.NewByteArray(64);
 }
 else {
  SBBufferUtils.__Global.ZeroBytes((byte[])Context.Buffer, 0, ((byte[])Context.Buffer).Length);
 }
 Context.BufSize = 0;
 // NKey must be all zeros before the key is copied in, because HMAC pads a short key with zeros up
 // to the 64-byte block size.
 if ( Context.NKey == null || ((byte[])Context.NKey).Length != 64 )  {
  Context.NKey = SBBufferUtils.__Global.NewByteArray(64);
 }
 else {
  SBBufferUtils.__Global.ZeroBytes((byte[])Context.NKey, 0, ((byte[])Context.NKey).Length);
 }
 // A key longer than one 64-byte block is replaced by its 16-byte MD5 digest, leaving bytes 16 to
 // 63 zero; a key of exactly 64 bytes is used as is.
 if ( Key != null && ((System.Array)(object)Key).Length > 64 ) {
  Digest128 = SBMD.__Global.HashMD5(Key,(uint)(((System.Array)(object)Key).Length));
  DigestByteArray = SBBufferUtils.__Global.DigestToByteArray128(Digest128);
  SBBufferUtils.__Global.SBMove((System.Array)(object)DigestByteArray, 0, (System.Array)Context.NKey, 0, ((System.Array)(object)DigestByteArray).Length);
  SBUtils.__Global.ReleaseArray(ref DigestByteArray);
 }
 else {
  // A null key copies 0 bytes, so NKey stays all zeros and both pads become pure constant bytes.
  SBBufferUtils.__Global.SBMove(Key, 0, Context.NKey, 0, Key != null ? ((System.Array)(object)Key).Length : 0);
 }
 i = 0;
 // Runs over all 64 bytes of NKey; with a 3-byte key, bytes 3 to 63 are zero and give 54 in iKey
 // and 92 in oKey.
 if ( i <= ((System.Array)Context.NKey).Length - 1 ) {
  uint stop1 = (uint)(((System.Array)Context.NKey).Length - 1);
  do {
   Context.iKey[i] = (byte)(Context.NKey[i] ^ (byte)(54));
   Context.oKey[i] = (byte)(Context.NKey[i] ^ (byte)(92));
   i++;
  } while (!(i == stop1 + 1));
 }
 // The fixed starting chaining values of MD5, set before the first compression.
 Context.StateA = 1732584193;
 Context.StateB = 4023233417;
 Context.StateC = 2562383102;
 Context.StateD = 271733878;
 // The inner pad is exactly one 64-byte block, so a single compression absorbs it and the message
 // data starts on a block boundary.
 Block32 = SBBufferUtils.__Global.NewUInt32Array(16);
 SBBufferUtils.__Global.SBMove((System.Array)(object)Context.iKey, 0, Block32, 0, 64);
 SBMD.__Global.InternalMD5(Block32,ref Context.StateA,ref Context.StateB,ref Context.StateC,ref Context.StateD);
 SBUtils.__Global.ReleaseArray(ref Block32);
}

/// <summary>
/// Feeds Chunk into the inner MD5 hash. Whole 64-byte blocks are compressed at once, and any tail
/// of under 64 bytes waits in Buffer for the next call; a null or empty chunk changes nothing.
/// </summary>
public static void HashMACMD5(ref TMACMD5Context Context, byte[] Chunk) {
 uint i;
 uint j;
 uint Size;
 uint RealStartIndex;
 uint[] Block32;
 Size = (uint)(Chunk != null ? ((System.Array)(object)Chunk).Length : 0);
 RealStartIndex = 0;
 if ( Size == 0 ) {
  return;
 }
 // Size is added before buffering, so it counts every message byte accepted, whether compressed
 // yet or still held in Buffer.
 Context.Size = Context.Size + Size;
 Block32 = SBBufferUtils.__Global.NewUInt32Array(16);
 if ( Context.BufSize > 0 ) {
  // j is the free space in Buffer. Example: with BufSize 60 and a 10-byte chunk, j is 4, so 4
  // bytes complete the block, it is compressed, and the remaining 6 bytes go through the steps
  // below.
  j = 64 - Context.BufSize;
  // The test is strictly greater, so a chunk that exactly fills the buffer is compressed now and
  // BufSize returns to 0 rather than holding a full block.
  if ( j > Size ) {
   SBBufferUtils.__Global.SBMove(Chunk, 0, (System.Array)(object)Context.Buffer, (int)(Context.BufSize), (int)(Size));
   Context.BufSize = Context.BufSize + Size;
   return;
  }
  else {
   SBBufferUtils.__Global.SBMove(Chunk, 0, (System.Array)(object)Context.Buffer, (int)(Context.BufSize), (int)(j));
   // RealStartIndex skips the bytes already spent on completing the buffered block; later copies
   // read from Chunk at i plus this offset.
   RealStartIndex = RealStartIndex + j;
   Size = Size - j;
   SBBufferUtils.__Global.SBMove((System.Array)(object)Context.Buffer, 0, Block32, 0, 64);
   SBMD.__Global.InternalMD5(Block32,ref Context.StateA,ref Context.StateB,ref Context.StateC,ref Context.StateD);
   Context.BufSize = 0;
  }
 }
 i = 0;
 // Each full 64-byte block is read straight from Chunk, so after the buffer is flushed no copy
 // through Buffer is needed.
 while (Size >= 64) {
  SBBufferUtils.__Global.SBMove((System.Array)(object)Chunk, (int)(i + RealStartIndex), Block32, 0, 64);
  SBMD.__Global.InternalMD5(Block32,ref Context.StateA,ref Context.StateB,ref Context.StateC,ref Context.StateD);
  i = i + 64;
  Size = Size - 64;
 }
 // At most 63 bytes remain here, and they always land at Buffer index 0 because the buffer is
 // either empty or was flushed above.
 if ( Size > 0 ) {
  SBBufferUtils.__Global.SBMove(Chunk, (int)(i + RealStartIndex), (System.Array)(object)Context.Buffer, 0, (int)(Size));
  Context.BufSize = Size;
 }
}

/// <summary>
/// Copies Count bytes from Offset into a temporary array and hashes that; a Count of 0 gives an
/// empty array, which the inner overload ignores.
/// </summary>
public static void HashMACMD5(ref TMACMD5Context Context, byte[] Chunk, int Offset, int Count) {
 byte[] LocByteArray = null;
 SBUtils.__Global.SetLength(ref LocByteArray, Count);
 SBBufferUtils.__Global.SBMove(Chunk, Offset, LocByteArray, 0, Count);
 HashMACMD5(ref Context, LocByteArray);
 SBUtils.__Global.ReleaseArray(ref LocByteArray);
}

/* SHA-1 */

public static void InitializeMACSHA1(ref TMACSHA1Context Context, byte[] Key) {
 uint i;

 // Resets a SHA-1 HMAC context for Key in the same way as the MD5 version: the key is normalized
 // to 64 bytes, both pads are built, and the inner pad is passed to BlockMACSHA1 as the first
 // block.
 Context.Size = 0;
 if ( Context.Buffer == null || ((System.Array)(object)Context.Buffer).Length != 64 ) {
  Context.Buffer = SBBufferUtils.__Global.NewByteArray(64);
 }
 else {
  SBBufferUtils.__Global.ZeroBytes((byte[])Context.Buffer, 0, ((byte[])Context.Buffer).Length);
 }
 if ( Context.NKey == null || ((System.Array)(object)Context.NKey).Length != 64 ) {
  Context.NKey = SBBufferUtils.__Global.NewByteArray(64);
 }
 else {
  SBBufferUtils.__Global.ZeroBytes((byte[])Context.NKey, 0, ((byte[])Context.NKey).Length);
 }
 if ( Context.iKey == null || ((System.Array)(object)Context.iKey).Length != 64 ) {
  Context.iKey = SBBufferUtils.__Global.NewByteArray(64);
 }
 // oKey is 84 bytes, but the pad loop below writes only its first 64.
 if ( Context.oKey == null || ((System.Array)(object)Context.oKey).Length != 84 ) {
  Context.oKey = SBBufferUtils.__Global.NewByteArray(84);
 }
 Context.BufSize = 0;
 // A key over 64 bytes is replaced by its 20-byte SHA-1 digest, with the rest of NKey left zero.
 if ( Key != null && ((System.Array)(object)Key).Length > 64 ) {
  TMessageDigest160 Digest160 = SBSHA.__Global.HashSHA1(Key,(uint)(((System.Array)(object)Key).Length));
  byte[] DigestByteArray = SBBufferUtils.__Global.DigestToByteArray160(Digest160);
  SBBufferUtils.__Global.SBMove((System.Array)(object)DigestByteArray, 0, (System.Array)Context.NKey, 0, ((System.Array)(object)DigestByteArray).Length);
  SBUtils.__Global.ReleaseArray(ref DigestByteArray);
 }
 else {
  SBBufferUtils.__Global.SBMove((System.Array)(object)Key, 0, (System.Array)Context.NKey, 0, Key != null ? ((System.Array)(object)Key).Length : 0);
 }
 i = 0;
 if ( i <= ((System.Array)Context.NKey).Length - 1 ) {
  uint stop1 = (uint)(((System.Array)Context.NKey).Length - 1);
  do {
   Context.iKey[i] = (byte)(Context.NKey[i] ^ (byte)(54));
   Context.oKey[i] = (byte)(Context.NKey[i] ^ (byte)(92));
   i++;
  } while (!(i == stop1 + 1));
 }

 // Five chaining words are set, one more than MD5, because the SHA-1 state has five words.
 Context.StateA = 1732584193;
 Context.StateB = 4023233417;
 Context.StateC = 2562383102;
 Context.StateD = 271733878;
 Context.StateE = 3285377520;

 BlockMACSHA1(Context.iKey, ref Context);
}

/// <summary>
/// Feeds Size bytes of Chunk into the SHA-1 HMAC with the same buffering as HashMACMD5, but through
/// BlockMACSHA1. Size comes from the caller and is not compared with the length of Chunk.
/// </summary>
public static void HashMACSHA1(ref TMACSHA1Context Context, byte[] Chunk, uint Size) {
 uint i;
 uint j = 0;
 byte[] Block = null;

 if ( Size == 0 ) {
  return;
 }

 Context.Size = Context.Size + Size;

 if ( Context.BufSize > 0 ) {
  // i is the free space in Buffer here; the variable is reset to 0 further down and reused as the
  // offset of full blocks.
  i = 64 - Context.BufSize;
  if ( i > Size ) {
   SBBufferUtils.__Global.SBMove(Chunk, 0, (System.Array)(object)Context.Buffer, (int)(Context.BufSize), (int)(Size));
   Context.BufSize = Context.BufSize + Size;
   return;
  }
  else {
   SBBufferUtils.__Global.SBMove(Chunk, 0, (System.Array)(object)Context.Buffer, (int)(Context.BufSize), (int)(i));
   j = j + i;
   Size = Size - i;
   BlockMACSHA1(Context.Buffer, ref Context);
   Context.BufSize = 0;
  }
 }

 i = 0;
 // One 64-byte scratch block is allocated per call and reused for every full block read from
 // Chunk.
 SBUtils.__Global.SetLength(ref Block, 64);
 while (Size >= 64) {
  SBBufferUtils.__Global.SBMove(Chunk, (int)(j + i), Block, 0, 64);
  BlockMACSHA1(Block, ref Context);
  i = i + 64;
  Size = Size - 64;
 }
 SBUtils.__Global.ReleaseArray(ref Block);

 if ( Size > 0 ) {
  // Reads from j + i, where j skips the bytes used to fill the earlier buffered block and i skips
  // the full blocks already compressed.
  SBBufferUtils.__Global.SBMove(Chunk, (int)(j + i), (System.Array)(object)Context.Buffer, 0, (int)(Size));
  Context.BufSize = Size;
 }
}

/// <summary>
/// CloneArray copies Count bytes starting at Offset, and the copy's length becomes the Size passed
/// on, so a null copy hashes nothing.
/// </summary>
public static void HashMACSHA1(ref TMACSHA1Context Context, byte[] Chunk, int Offset, int Count) {
 byte[] DataChunk = null;
 DataChunk = SBBufferUtils.__Global.CloneArray(Chunk, Offset, Count);
 HashMACSHA1(ref Context, DataChunk,(uint)(DataChunk != null ? ((System.Array)(object)DataChunk).Length : 0));
 SBUtils.__Global.ReleaseArray(ref DataChunk);
}

/* SHA-256 */

public static void InitializeMACSHA256(ref TMACSHA256Context Context, byte[] Key) {
 TMessageDigest256 Digest;
 int i;
 byte[] ByteKey = new byte[64];
 byte[] pad = new byte[64];

 // Keys a SHA-256 HMAC. The inner pad goes into Context.Ctx, and only the outer pad is stored for
 // FinalizeMACSHA256; ByteKey and pad are local arrays.
 Context.Ctx.Initialize();

 if ( Context.oKey == null || ((System.Array)(object)Context.oKey).Length != 64 ) {
  Context.oKey = SBBufferUtils.__Global.NewByteArray(64);
 }

 SBBufferUtils.__Global.ZeroBytes((byte[])ByteKey, 0, ((byte[])ByteKey).Length);

 // Keys over 64 bytes become their 32-byte SHA-256 digest in the zeroed 64-byte ByteKey.
 if ( Key != null && ((System.Array)(object)Key).Length > 64 ) {
  Digest = SBSHA2.__Global.HashSHA256(Key, 0, (uint)(((System.Array)(object)Key).Length));
  byte[] DigestByteArray = SBBufferUtils.__Global.DigestToByteArray256(Digest);
  SBBufferUtils.__Global.SBMove((System.Array)(object)DigestByteArray, 0, (System.Array)(object)ByteKey, 0, ((System.Array)(object)DigestByteArray).Length);
  SBUtils.__Global.ReleaseArray(ref DigestByteArray);
 }
 else {
  SBBufferUtils.__Global.SBMove((System.Array)(object)Key, 0, (System.Array)(object)ByteKey, 0, Key != null ? ((System.Array)(object)Key).Length : 0);
 }

 for (i=0;i<=pad.Length - 1;i=i+1) {
  pad[i] = (byte)(ByteKey[i] ^ (byte)54);
  Context.oKey[i] = (byte)(ByteKey[i] ^ (byte)92);
 }

 // InitializeSHA256 resets Ctx after the Initialize call above, and the 64-byte inner pad is
 // hashed first so message data follows it.
 SBSHA2.__Global.InitializeSHA256(ref Context.Ctx);
 SBSHA2.__Global.HashSHA256(ref Context.Ctx, (byte[])pad, 0, (uint)(((System.Array)(object)pad).Length));
}

/// <summary>
/// Computes SHA256(oKey || SHA256(iKey || message)). The inner digest is finalized from
/// Context.Ctx, and a separate local context hashes the 64-byte outer pad and then the 32 digest
/// bytes.
/// </summary>
public static TMessageDigest256 FinalizeMACSHA256(ref TMACSHA256Context Context) {
 TMessageDigest256 Result;
 SBSHA2.TSHA256Context Ctx = new SBSHA2.TSHA256Context();

 Result = SBSHA2.__Global.FinalizeSHA256(ref Context.Ctx);
 SBSHA2.__Global.InitializeSHA256(ref Ctx);
 SBSHA2.__Global.HashSHA256(ref Ctx, (byte[])Context.oKey, 0, (uint)(Context.oKey != null ? ((System.Array)(object)Context.oKey).Length : 0));
 SBSHA2.__Global.HashSHA256(ref Ctx, SBBufferUtils.__Global.DigestToByteArray256(Result), 0, 32);
 TMessageDigest256 Result1 = SBSHA2.__Global.FinalizeSHA256(ref Ctx);

 return Result1;
}

/// <summary>
/// Passes the bytes straight to the SHA-256 context, which does its own block buffering, so calls
/// may use any chunk sizes before FinalizeMACSHA256.
/// </summary>
public static void HashMACSHA256(ref TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size) {
 SBSHA2.__Global.HashSHA256(ref Context.Ctx, Chunk, StartIndex, (uint)(Size));
}

/* SHA-512 */

public static void InitializeMACSHA512(ref TMACSHA512Context Context, byte[] Key) {
 // Keys a SHA-512 HMAC using 128-byte key and pad arrays, because SHA-512 works on 128-byte
 // blocks.
 TMessageDigest512 Digest;
 int i;
 byte[] ByteKey = new byte[128];
 byte[] pad = new byte[128];

 Context.Ctx.Initialize();

 if ( Context.oKey == null || ((System.Array)(object)Context.oKey).Length != 128 ) {
  Context.oKey = SBBufferUtils.__Global.NewByteArray(128);
 }

 SBBufferUtils.__Global.ZeroBytes((byte[])ByteKey, 0, ((byte[])ByteKey).Length);

 // The threshold is 128 bytes here; longer keys become their 64-byte SHA-512 digest, leaving the
 // last 64 bytes of ByteKey zero.
 if ( Key != null && ((System.Array)(object)Key).Length > 128 ) {
  Digest = SBSHA2.__Global.HashSHA512(Key, 0, (uint)(((System.Array)(object)Key).Length));
  byte[] DigestByteArray = SBBufferUtils.__Global.DigestToByteArray512(Digest);
  SBBufferUtils.__Global.SBMove((System.Array)(object)DigestByteArray, 0, (System.Array)(object)ByteKey, 0, ((System.Array)(object)DigestByteArray).Length);
  SBUtils.__Global.ReleaseArray(ref DigestByteArray);
 }
 else {
  SBBufferUtils.__Global.SBMove((System.Array)(object)Key, 0, (System.Array)(object)ByteKey, 0, Key != null ? ((System.Array)(object)Key).Length : 0);
 }
 for (i=0;i<=pad.Length - 1;i=i+1) {
  pad[i] = (byte)(ByteKey[i] ^ (byte)54);
  Context.oKey[i] = (byte)(ByteKey[i] ^ (byte)92);
 }

 SBSHA2.__Global.InitializeSHA512(ref Context.Ctx);
 SBSHA2.__Global.HashSHA512(ref Context.Ctx, (byte[])pad, 0, (uint)(((System.Array)(object)pad).Length));
}

/// <summary>
/// Finalizes the inner SHA-512 hash, then hashes the 128-byte outer pad followed by the 64-byte
/// inner digest in a new context and returns that result.
/// </summary>
public static TMessageDigest512 FinalizeMACSHA512(ref TMACSHA512Context Context) {
 TMessageDigest512 Result;
 SBSHA2.TSHA512Context Ctx = new SBSHA2.TSHA512Context();

 Result = SBSHA2.__Global.FinalizeSHA512(ref Context.Ctx);
 SBSHA2.__Global.InitializeSHA512(ref Ctx);
 SBSHA2.__Global.HashSHA512(ref Ctx, (byte[])Context.oKey, 0, (uint)(Context.oKey != null ? ((System.Array)(object)Context.oKey).Length : 0));
 SBSHA2.__Global.HashSHA512(ref Ctx, SBBufferUtils.__Global.DigestToByteArray512(Result), 0, 64);
 TMessageDigest512 Result1 = SBSHA2.__Global.FinalizeSHA512(ref Ctx);

 return Result1;
}

/// <summary>
/// Appends message bytes to the inner SHA-512 state; it is valid only after InitializeMACSHA512 has
/// hashed the inner pad.
/// </summary>
public static void HashMACSHA512(ref TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size) {
 SBSHA2.__Global.HashSHA512(ref Context.Ctx, Chunk, StartIndex,(uint)(Size));
}

/* SHA-224 */

public static void InitializeMACSHA224(ref TMACSHA256Context Context, byte[] Key) {
 // SHA-224 reuses the SHA-256 context type and 64-byte block size, and only its hash functions
 // differ.
 TMessageDigest224 Digest;
 int i;
 byte[] ByteKey = new byte[64];
 byte[] pad = new byte[64];

 Context.Ctx.Initialize();

 if ( Context.oKey == null || ((System.Array)(object)Context.oKey).Length != 64 ) {
  Context.oKey = SBBufferUtils.__Global.NewByteArray(64);
 }

 SBBufferUtils.__Global.ZeroBytes((byte[])ByteKey, 0, ((byte[])ByteKey).Length);

 // Keys over 64 bytes are reduced to their 28-byte SHA-224 digest; the remaining 36 bytes of
 // ByteKey stay zero.
 if ( Key != null && ((System.Array)(object)Key).Length > 64 ) {
  Digest = SBSHA2.__Global.HashSHA224(Key, 0, (uint)(((System.Array)(object)Key).Length));
  byte[] DigestByteArray = SBBufferUtils.__Global.DigestToByteArray224(Digest);
  SBBufferUtils.__Global.SBMove((System.Array)(object)DigestByteArray, 0, (System.Array)(object)ByteKey, 0, ((System.Array)(object)DigestByteArray).Length);
  SBUtils.__Global.ReleaseArray(ref DigestByteArray);
 }
 else {
  SBBufferUtils.__Global.SBMove((System.Array)(object)Key, 0, (System.Array)(object)ByteKey, 0, Key != null ? ((System.Array)(object)Key).Length : 0);
 }

 for (i=0;i<=pad.Length - 1;i=i+1) {
  pad[i] = (byte)(ByteKey[i] ^ (byte)54);
  Context.oKey[i] = (byte)(ByteKey[i] ^ (byte)92);
 }

 SBSHA2.__Global.InitializeSHA224(ref Context.Ctx);
 SBSHA2.__Global.HashSHA224(ref Context.Ctx, (byte[])pad, 0, (uint)(((System.Array)(object)pad).Length));
}

/// <summary>
/// The outer hash takes the 64-byte outer pad and the 28-byte inner SHA-224 digest, so the count
/// passed is 28, not 32.
/// </summary>
public static TMessageDigest224 FinalizeMACSHA224(ref TMACSHA256Context Context) {
 TMessageDigest224 Result;
 SBSHA2.TSHA256Context Ctx = new SBSHA2.TSHA256Context();

 Result = SBSHA2.__Global.FinalizeSHA224(ref Context.Ctx);
 SBSHA2.__Global.InitializeSHA224(ref Ctx);
 SBSHA2.__Global.HashSHA224(ref Ctx, (byte[])Context.oKey, 0, (uint)(Context.oKey != null ? ((System.Array)(object)Context.oKey).Length : 0));
 SBSHA2.__Global.HashSHA224(ref Ctx, SBBufferUtils.__Global.DigestToByteArray224(Result), 0, 28);
 TMessageDigest224 Result1 = SBSHA2.__Global.FinalizeSHA224(ref Ctx);

 return Result1;
}

/// <summary>
/// Message bytes go into the SHA-224 inner state set up by InitializeMACSHA224.
/// </summary>
public static void HashMACSHA224(ref TMACSHA256Context Context, byte[] Chunk, int StartIndex, int Size) {
 SBSHA2.__Global.HashSHA224(ref Context.Ctx, Chunk, StartIndex,(uint)(Size));
}

/* SHA-384 */

public static void InitializeMACSHA384(ref TMACSHA512Context Context, byte[] Key) {
 // SHA-384 reuses the SHA-512 context type and its 128-byte block size, with its own initialize,
 // hash and finalize calls.
 TMessageDigest384 Digest;
 int i;
 byte[] ByteKey = new byte[128];
 byte[] pad = new byte[128];

 Context.Ctx.Initialize();

 if ( Context.oKey == null || Context.oKey.Length != 128 ) {
  Context.oKey = SBBufferUtils.__Global.NewByteArray(128);
 }

 SBBufferUtils.__Global.ZeroBytes((byte[])ByteKey, 0, ((byte[])ByteKey).Length);

 // Keys longer than 128 bytes become their 48-byte SHA-384 digest, with the rest of the 128-byte
 // ByteKey left zero.
 if ( Key != null && ((System.Array)(object)Key).Length > 128 ) {
  Digest = SBSHA2.__Global.HashSHA384(Key, 0, (uint)(((System.Array)(object)Key).Length));
  byte[] DigestByteArray = SBBufferUtils.__Global.DigestToByteArray384(Digest);
  SBBufferUtils.__Global.SBMove((System.Array)(object)DigestByteArray, 0, (System.Array)(object)ByteKey, 0, ((System.Array)(object)DigestByteArray).Length);
  SBUtils.__Global.ReleaseArray(ref DigestByteArray);
 }
 else {
  SBBufferUtils.__Global.SBMove((System.Array)(object)Key, 0, (System.Array)(object)ByteKey, 0, Key != null ? ((System.Array)(object)Key).Length : 0);
 }

 for (i=0;i<=pad.Length - 1;i=i+1) {
  pad[i] = (byte)(ByteKey[i] ^ (byte)54);
  Context.oKey[i] = (byte)(ByteKey[i] ^ (byte)92);
 }

 SBSHA2.__Global.InitializeSHA384(ref Context.Ctx);
 SBSHA2.__Global.HashSHA384(ref Context.Ctx, (byte[])pad, 0, (uint)(((System.Array)(object)pad).Length));
}

/// <summary>
/// The outer SHA-384 hash covers the 128-byte outer pad and then the 48-byte inner digest.
/// </summary>
public static TMessageDigest384 FinalizeMACSHA384(ref TMACSHA512Context Context) {
 TMessageDigest384 Result;
 SBSHA2.TSHA512Context Ctx = new SBSHA2.TSHA512Context();

 Result = SBSHA2.__Global.FinalizeSHA384(ref Context.Ctx);
 SBSHA2.__Global.InitializeSHA384(ref Ctx);
 SBSHA2.__Global.HashSHA384(ref Ctx, (byte[])Context.oKey, 0, (uint)(Context.oKey != null ? ((System.Array)(object)Context.oKey).Length : 0));
 SBSHA2.__Global.HashSHA384(ref Ctx, SBBufferUtils.__Global.DigestToByteArray384(Result), 0, 48);
 TMessageDigest384 Result1 = SBSHA2.__Global.FinalizeSHA384(ref Ctx);

 return Result1;
}

/// <summary>
/// Appends message bytes to the inner SHA-384 state; FinalizeMACSHA384 closes it.
/// </summary>
public static void HashMACSHA384(ref TMACSHA512Context Context, byte[] Chunk, int StartIndex, int Size) {
 SBSHA2.__Global.HashSHA384(ref Context.Ctx, Chunk, StartIndex,(uint)(Size));
}

}
public struct TMACMD5Context {
 /// <summary>
 /// NKey holds the key normalized to 64 bytes, either copied and zero-padded or replaced by its MD5
 /// digest; iKey and oKey are NKey XORed with 54 and 92.
 /// </summary>
 public byte[] NKey;
 public byte[] iKey;
 public byte[] oKey;
 /// <summary>
 /// Total message bytes passed to HashMACMD5 since the last InitializeMACMD5.
 /// </summary>
 public uint Size;
 /// <summary>
 /// Buffer holds a partial block of under 64 bytes, and BufSize is its length in bytes.
 /// </summary>
 public byte[] Buffer;
 public uint BufSize;
 /// <summary>
 /// MD5 chaining words, updated in place by each compression of a 64-byte block.
 /// </summary>
 public uint StateA;
 public uint StateB;
 public uint StateC;
 public uint StateD;

 /// <summary>
 /// Allocates the four arrays at the sizes InitializeMACMD5 expects, so that method can reuse them
 /// instead of allocating again.
 /// </summary>
 public void Initialize() {
  NKey = SBBufferUtils.__Global.NewByteArray(64);
  iKey = SBBufferUtils.__Global.NewByteArray(64);
  oKey = SBBufferUtils.__Global.NewByteArray(80);
  Buffer = SBBufferUtils.__Global.NewByteArray(64);
 }
}
}
