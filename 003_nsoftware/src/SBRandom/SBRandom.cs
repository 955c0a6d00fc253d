/*
 * Implements a pool-based random generator. Callers feed entropy through Seed, which spreads
 * inputs round-robin over 32 pools; each pool keeps a running SHA-256 of what it has received. On
 * each Generate call, UpdateGenerator may fold some pool digests into the AES-256 key. Output then
 * comes from encrypting a 128-bit counter with that key, and the key is replaced after every
 * chunk. Reseed sets the key directly from a hash of a caller seed or of process and time values.
 * The constructors must run InitGenerator, then CreatePools, then Reseed, so the key and the pools
 * exist before anything uses them.
 */
using System;
using System.Diagnostics;
using System.Threading;

using SBConstants;
using SBTypes;
using SBUtils;
using SBBufferUtils;
using SBBigIntegerUtils;
using SBDateUtils;
using SBUUTypes;
using SBKeyTypes;
using SBAsymmetricKeyFactory;
using SBAES;
using SBSHA2;

namespace SBRandom {
public class Unit : __Global {}



internal class TElFortunaRandom : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// FCounterHi and FCounterLo form one 128-bit counter, which is the plaintext of each output
	/// block.
	/// </summary>
	protected internal ulong FCounterHi;
	protected internal ulong FCounterLo;
	/// <summary>
	/// The 32-byte AES-256 key. Reseed, UpdateKey and Generate each replace it.
	/// </summary>
	protected internal byte[] FKey;
	/// <summary>
	/// Tick count of the last rekey from the pools; 0 means none has happened yet, and
	/// UpdateGenerator treats that as no wait.
	/// </summary>
	protected internal UInt32 FLastUpdated;
	/// <summary>
	/// Index, from 0 to 31, of the pool that the next Seed call writes to.
	/// </summary>
	protected internal int FNextPool;
	protected internal TElFortunaPool[] FPools;
	/// <summary>
	/// Counts the rekeys from the pools. UpdateGenerator tests it against FortunaPowers to decide
	/// how many pools to drain.
	/// </summary>
	protected internal int FUpdateCounter;
	protected internal void  CreatePools()
	{
		// The counted loop below fills all 32 slots, indices 0 to 31, so Seed and UpdateGenerator
		// can index any pool without a null check.
		FPools = new TElFortunaPool[32];
		int LcvI;
		int stop;
		stop = 31;
		LcvI = 0;
		if (LcvI <= stop)
		{
			stop ++;
			do
			{
				FPools[LcvI] = new TElFortunaPool();
				LcvI ++;
			} while (!(LcvI == stop));
		}
	}

	protected internal void  DestroyPools()
	{
		int LcvI;
		TElFortunaPool LPool;
		int poolCount;
		// A null FPools yields poolCount 0, and the loop is skipped.
		if (FPools != null)
			poolCount = FPools.Length;
		else
			poolCount = 0;
		int stop;
		stop = poolCount - 1;
		LcvI = 0;
		if (LcvI <= stop)
		{
			stop ++;
			do
			{
				LPool = FPools[LcvI];
				// The slot is cleared before the pool is freed, so the array never holds a pool
				// that has been disposed.
				FPools[LcvI] = null;
				object poolObject = (object)(LPool);
				SBUtils.__Global.FreeAndNil(ref poolObject);
				LPool = (TElFortunaPool)poolObject;
				LcvI ++;
			} while (!(LcvI == stop));
		}
	}

	protected internal byte[] GenerateBlocks(int Count)
	{
		int i;
		UInt32[] Subkeys = new UInt32[0];
		UInt32 In0, In1, In2, In3;
		// Count << 4 gives 16 bytes per AES block; for example, Count 3 yields 48 bytes.
		byte[] result = SBBufferUtils.__Global.NewByteArray(Count << 4);
		// The key schedule is expanded from the current FKey for each call, so a key replaced
		// between calls takes effect right away.
		SBAES.__Global.ExpandKeyForEncryption256(FKey, out Subkeys);
		i = 0;
		int stop;
		stop = (int)(Count - 1);
		int LcvI;
		LcvI = 0;
		if (LcvI <= stop)
		{
			stop ++;
			do
			{
				// The counter is split into four 32-bit words, low word first. The counter is then
				// advanced after each block, so no two blocks encrypt the same value.
				In0 = (uint)FCounterLo;
				In1 = (uint)(FCounterLo >> 32);
				In2 = (uint)FCounterHi;
				In3 = (uint)(FCounterHi >> 32);
				SBAES.__Global.Encrypt256(ref In0, ref In1, ref In2, ref In3, Subkeys);
				__Global.WriteUInts(In0, In1, In2, In3, result, i);
				i += 16;
				IncCounter();
				LcvI ++;
			} while (!(LcvI == stop));
		}
		// The expanded subkeys are zeroed before returning.
		SBBufferUtils.__Global.ZeroBytes((Array)(Subkeys));
		return result;
	}

	protected internal byte[] GetDefaultSeed()
	{
		ulong stats, vars;
		int len;
		stats = GetSystemStats();
		// Ten fixed bytes: 2 for the time of day, 2 for the process id, 4 for the uptime and 2 for
		// the thread id. Each nonzero 64-bit value adds 8 bytes, so the total is 10, 18 or 26.
		len = 10;
		if (stats != 0)
		{
			len += 8;
		}
		vars = GetVariables();
		if (vars != 0)
		{
			len += 8;
		}
		byte[] result = SBBufferUtils.__Global.NewByteArray(len);
		SBBufferUtils.__Global.WriteWordToByteArrayLE(GetTimeOfDay(), result, 0);
		SBBufferUtils.__Global.WriteWordToByteArrayLE(GetProcessId(), result, 2);
		SBBufferUtils.__Global.WriteDWordToByteArrayLE(GetUptime(), result, 4);
		SBBufferUtils.__Global.WriteWordToByteArrayLE(GetThreadId(), result, 8);
		// len is reset to 10 and reused as the write offset for the optional trailing fields.
		len = 10;
		if (stats != 0)
		{
			SBBufferUtils.__Global.WriteUInt64ToByteArrayLE(stats, result, len);
			len += 8;
		}
		if (vars != 0)
		{
			SBBufferUtils.__Global.WriteUInt64ToByteArrayLE(vars, result, len);
			len += 8;
		}
		return result;
	}

	protected internal UInt16 GetProcessId()
	{
		// The cast keeps only the low 16 bits of the id.
		UInt16 result = (UInt16)(Process.GetCurrentProcess().Id);
		return result;
	}

	protected internal ulong GetSystemStats()
	{
		ulong result = __Global.GetNetStats();
		return result;
	}

	protected internal UInt16 GetThreadId()
	{
		UInt16 result = (UInt16)(Thread.CurrentThread.ManagedThreadId);
		return result;
	}

	protected internal UInt16 GetTimeOfDay()
	{
		UInt16 LYear, LMonth, LDay, LHour, LMinute, LSecond, LMilliSecond;
		UInt16 result;
		SBDateUtils.__Global.DecodeDateTime(SBDateUtils.__Global.DateTimeUtcNow(), out LYear, out LMonth, out LDay, out LHour, out LMinute, out LSecond, out LMilliSecond);
		// The milliseconds since midnight can exceed 65535, and the cast to UInt16 keeps only the
		// low 16 bits.
		result = (UInt16)(LHour * 3600000 + LMinute * 60000 + LSecond * 1000 + LMilliSecond);
		return result;
	}

	protected internal UInt32 GetUptime()
	{
		UInt32 result = SBDateUtils.__Global.GetTickCount();
		return result;
	}

	protected internal ulong GetVariables()
	{
		ulong result = 0;
		return result;
	}

	protected internal void  IncCounter()
	{
		// Carries into FCounterHi when the low half wraps, so the pair counts as one 128-bit
		// number.
		if (FCounterLo == UInt64.MaxValue)
		{
			FCounterHi ++;
			FCounterLo = 0;
		}
		else
			FCounterLo ++;
	}

	protected internal void  InitGenerator()
	{
		FCounterHi = 0;
		FCounterLo = 0;
		// The key starts as all zeros and lasts only until the constructor's Reseed replaces it.
		FKey = SBBufferUtils.__Global.NewByteArray(32);
		SBBufferUtils.__Global.ZeroBytes(FKey);
		FLastUpdated = 0;
		FUpdateCounter = 0;
	}

	protected internal void  UpdateGenerator()
	{
		// Rekeys only when pool 0 has taken in at least 64 bytes and at least 1000 ticks have
		// passed since the last rekey. The tick test is skipped when no rekey has happened yet.
		if (FPools[0].Processed < 64 || (FLastUpdated != 0 && SBDateUtils.__Global.TickDiff(FLastUpdated, SBDateUtils.__Global.GetTickCount()) < 1000))
		{
			return;
		}
		// 1024 bytes hold one 32-byte digest from each of the 32 pools.
		byte[] seed = SBBufferUtils.__Global.NewByteArray(1024);
		byte[] b;
		int offset;
		int stop;
		offset = 0;
		stop = (int)(31);
		int LcvI;
		LcvI = 0;
		if (LcvI <= stop)
		{
			stop ++;
			do
			{
				// Pool i joins only while FUpdateCounter is divisible by FortunaPowers[i]. At the
				// first pool that fails the test the loop stops, so only an unbroken run from pool
				// 0 is drained.
				if ((uint)FUpdateCounter % __Global.FortunaPowers[LcvI] != 0)
				{
					break;
				}
				// Reading Value finalizes the pool's digest and resets the pool, so each drained
				// pool starts collecting again from empty.
				b = FPools[LcvI].Value;
				SBBufferUtils.__Global.SBMove(b, 0, seed, offset, 32);
				SBUtils.__Global.ReleaseArray(ref b);
				offset += 32;
				LcvI ++;
			} while (!(LcvI == stop));
		}
		// offset is 32 times the number of pools drained. If none was drained, only the old key is
		// hashed.
		UpdateKey(seed, offset);
		SBUtils.__Global.ReleaseArray(ref seed);
	}

	protected internal void  UpdateKey(byte[] Seed, int Size)
	{
		// The new key is SHA-256 of the old key followed by the first Size bytes of Seed, which
		// chains each key to the one before it.
		byte[] keyInput = SBBufferUtils.__Global.NewByteArray(32 + Size);
		SBBufferUtils.__Global.SBMove(FKey, 0, keyInput, 0, 32);
		SBBufferUtils.__Global.SBMove(Seed, 0, keyInput, 32, Size);
		SBUtils.__Global.ReleaseArray(ref FKey);
		FKey = SBBufferUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(keyInput, 0, (uint)(32 + Size)));
		SBUtils.__Global.ReleaseArray(ref keyInput);
		FLastUpdated = SBDateUtils.__Global.GetTickCount();
		// Advancing this counter changes which pools pass the divisibility test next time.
		FUpdateCounter ++;
	}

	public TElFortunaRandom()
	{
		InitGenerator();
		CreatePools();
		Reseed();
	}

	public TElFortunaRandom(byte[] Seed)
	{
		InitGenerator();
		CreatePools();
		Reseed(Seed);
	}

	public override void Destroy()
	{
		// The key is released before the pools, and base.Destroy runs last.
		SBUtils.__Global.ReleaseArray(ref FKey, true);
		DestroyPools();
		base.Destroy();
	}

	public byte[] Generate(int Count)
	{
		byte[] result = SBBufferUtils.__Global.NewByteArray(Count);
		Generate(result);
		return result;
	}

	/// <summary>
	/// Fills Buffer in place. A null or empty buffer returns before any rekey, so the pools are
	/// left untouched.
	/// </summary>
	public void  Generate(byte[] Buffer)
	{
		byte[] b;
		int x;
		int bufferLength;
		if (Buffer != null)
			bufferLength = Buffer.Length;
		else
			bufferLength = 0;
		int len = bufferLength;
		if (len == 0)
		{
			return ;
		}
		UpdateGenerator();
		int offset;
		offset = 0;
		while (len > 0)
		{
			// Output comes in chunks of at most 1048576 bytes. DivAndCeil(x, 16) blocks must cover
			// at least x bytes, because x bytes are copied out of them.
			x = (int)(SBUtils.__Global.Min((long)len, 1048576L));
			b = GenerateBlocks(__Global.DivAndCeil(x, 16));
			SBBufferUtils.__Global.SBMove(b, 0, Buffer, offset, x);
			SBUtils.__Global.ReleaseArray(ref b);
			offset += x;
			len -= x;
			// After each chunk, two more blocks (32 bytes) become the new key, so later calls
			// cannot recompute bytes already returned.
			b = GenerateBlocks(2);
			SBBufferUtils.__Global.SBMove(b, 0, FKey, 0, 32);
			SBUtils.__Global.ReleaseArray(ref b);
		}
	}

	public void  Reseed()
	{
		byte[] seed = GetDefaultSeed();
		Reseed(seed);
		SBUtils.__Global.ReleaseArray(ref seed);
	}

	/// <summary>
	/// The new key is only the SHA-256 of the seed, and the old key is not mixed in. A null or
	/// empty seed falls back to GetDefaultSeed.
	/// </summary>
	public void  Reseed(byte[] Seed)
	{
		byte[] b;
		int seedLength;
		TMessageDigest256 key;
		if (Seed != null)
			seedLength = Seed.Length;
		else
			seedLength = 0;
		if (seedLength != 0)
			key = SBSHA2.__Global.HashSHA256(Seed, 0, (uint)((Seed != null ? (uint)Seed.Length : (uint)0)));
		else
		{
			b = GetDefaultSeed();
			key = SBSHA2.__Global.HashSHA256(b, 0, (uint)((b != null ? (uint)b.Length : (uint)0)));
			SBUtils.__Global.ReleaseArray(ref b);
		}
		SBUtils.__Global.ReleaseArray(ref FKey, true);
		FKey = SBBufferUtils.__Global.DigestToByteArray256(key);
		// Advancing the counter here means the first block after a reseed is never encrypted from
		// counter 0.
		IncCounter();
	}

	public void  Seed(byte[] Buffer)
	{
		byte id;
		DateTime LDateTime = SBDateUtils.__Global.DateTimeUtcNow();
		UInt16 min = (UInt16)(LDateTime.Minute);
		UInt16 sec = (UInt16)(LDateTime.Second);
		// The source id is minute times second modulo 256. For example, 12:07:30 gives 7 * 30 =
		// 210.
		id = (byte)(min * sec % 256);
		Seed(id, Buffer);
	}

	public void  Seed(byte SourceId, byte[] Buffer)
	{
		// Pools are filled round-robin: after pool 31 the index wraps back to 0.
		FPools[FNextPool].ProcessData(SourceId, Buffer);
		FNextPool ++;
		if (FNextPool == 32)
		{
			FNextPool = 0;
		}
	}
}



internal class TElFortunaPool : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// A running SHA-256 state that collects every input given to this pool since its last read.
	/// </summary>
	private SBSHA2.TSHA256Context FContext;
	/// <summary>
	/// Number of data bytes hashed since the last read. The two-byte header is not counted, and
	/// UpdateGenerator compares this number with 64.
	/// </summary>
	private int FProcessed;
	/// <summary>
	/// A read is destructive: it returns the digest of all input so far, then clears the count and
	/// restarts the hash.
	/// </summary>
	internal byte[] GetValue()
	{
		byte[] result = SBBufferUtils.__Global.DigestToByteArray256(SBSHA2.__Global.FinalizeSHA256(ref FContext));
		FProcessed = 0;
		SBSHA2.__Global.InitializeSHA256(ref FContext);
		return result;
	}

	public TElFortunaPool()
	{
		FProcessed = 0;
		SBSHA2.__Global.InitializeSHA256(ref FContext);
	}

	public void  ProcessData(byte SourceID, byte[] Data)
	{
		byte[] tmpBuf, b;
		byte len;
		int dataLength;
		if (Data != null)
			dataLength = Data.Length;
		else
			dataLength = 0;
		if (dataLength == 0)
		{
			return ;
		}
		// Inputs of up to 32 bytes are hashed as given. Longer inputs are first reduced to their
		// 32-byte SHA-256, so len always fits in a byte.
		if (dataLength <= 32)
		{
			tmpBuf = Data;
			len = (byte)(dataLength);
		}
		else
		{
			tmpBuf = SBBufferUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Data, 0, (uint)(dataLength)));
			if (tmpBuf != null)
				dataLength = tmpBuf.Length;
			else
				dataLength = 0;
			len = (byte)(dataLength);
		}
		b = SBBufferUtils.__Global.NewByteArray(2);
		// Each entry is prefixed with the source id and the length. For example, 40 bytes from
		// source 5 add the header 05 20, then 32 digest bytes.
		b[0] = SourceID;
		b[1] = len;
		SBSHA2.__Global.HashSHA256(ref FContext, b, 0, 2);
		SBSHA2.__Global.HashSHA256(ref FContext, tmpBuf, 0, len);
		SBUtils.__Global.ReleaseArray(ref b);
		FProcessed += len;
		// Only the temporary digest is released; the caller's array is left alone.
		if (tmpBuf != Data)
		{
			SBUtils.__Global.ReleaseArray(ref tmpBuf);
		}
	}

	public int Processed
	{
		get
		{
			return FProcessed;
		}
	}

	/// <summary>
	/// Every read calls GetValue, which resets the pool, so reading this property twice gives two
	/// different results.
	/// </summary>
	public byte[] Value
	{
		get
		{
			byte[] result = GetValue();
			return result;
		}
	}
}

}
