/*
 * Wraps a readable stream and answers reads from a byte cache that is refilled in blocks of
 * CacheSize bytes, so small reads make few calls on the underlying stream. FDataInCache counts the
 * bytes held in the cache and FNextDataInCache is the index of the next unread one. Read, Seek,
 * SetCacheSize, SetStream and Close all either advance this pair or reset it. Writing, flushing
 * and length changes throw NotSupportedException, and Read, Seek and Close throw until a stream is
 * assigned through Stream.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBBufferUtils;
using SBUtils;
using SBConstants;
using SBStreams;

namespace SBStreams
{

public class TElReadCachingStream : Stream, IDisposable, IElDisposalTarget
{
	public override bool CanRead
	{
		get
		{
			bool result = true;
			return result;
		}
	}
	public override bool CanSeek
	{
		get
		{
			bool result = FStream.CanSeek;
			return result;
		}
	}
	public override bool CanWrite
	{
		get
		{
			bool result = false;
			return result;
		}
	}
	public override long Length
	{
		get
		{
			long result = FStream.Length;
			return result;
		}
	}
	public override long Position
	{
		// Example: after one 128 KiB refill at the start of the stream with 10 bytes consumed, the
		// result is 131072 - (131072 - 10) = 10.
		get
		{
			// The underlying stream's position runs ahead of the logical position by the unread
			// cached bytes (FDataInCache - FNextDataInCache), so those are subtracted.
			long result = FStream.Position - (FDataInCache - FNextDataInCache);
			return result;
		}
		set
		{
			Seek(value, SeekOrigin.Begin);
		}
	}
	public System.IO.Stream Stream
	{
		get
		{
			return FStream;
		}
		set
		{
			SetStream(value);
		}
	}
	public int CacheSize
	{
		get
		{
			return FCacheSize;
		}
		set
		{
			SetCacheSize(value);
		}
	}
	protected internal SBBaseClasses.TElDisposalHelper FDisposalHelper;	// element disposal helper
	protected internal byte[] FCache;
	protected internal int FCacheSize;
	protected internal int FDataInCache;
	protected internal int FNextDataInCache;
	protected internal System.IO.Stream FStream;
	/// <summary>
	/// Before the buffer is replaced, the underlying stream is moved back by the unread cached
	/// bytes, so the next read resumes at the logical position instead of skipping them.
	/// </summary>
	protected internal void SetCacheSize(int Value)
	{
		if ( FDataInCache > 0 )
		{
			FStream.Seek((long)(-(FDataInCache - FNextDataInCache)), SeekOrigin.Current);
		}
		SBUtils.__Global.SetLength(ref FCache, Value);
		FCacheSize = Value;
		FDataInCache = 0;
		FNextDataInCache = 0;
	}
	/// <summary>
	/// Cached bytes belong to the previous stream, so they are dropped without any seek.
	/// </summary>
	protected internal void SetStream(System.IO.Stream Stream)
	{
		FStream = Stream;
		FDataInCache = 0;
		FNextDataInCache = 0;
	}

	/// <summary>
	/// Starts with a 128 KiB cache and no stream assigned.
	/// </summary>
	public TElReadCachingStream() : base()
	{
		FDisposalHelper = new SBBaseClasses.TElDisposalHelper();
		FStream = null;
		SBUtils.__Global.SetLength(ref FCache,  128 * 1024);
		FCacheSize = 128 * 1024;
		FDataInCache = 0;
		FNextDataInCache = 0;
	}
	/// <summary>
	/// Releases the cache and forgets the stream without closing it.
	/// </summary>
	public virtual void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FCache);
		FStream = null;
	}

	public void Dispose()
	{
		FDisposalHelper.DisposeOfMe(this as IElDisposalTarget, true);
	}

	public override void Close()
	{
		if ( FStream == null )
		{
			throw new ESecureBlackboxError("Stream is not assigned");
		}
		FStream.Close();
		FDataInCache = 0;
		FNextDataInCache = 0;
	}
	public override void Flush()
	{
		throw new NotSupportedException();
	}
	public override void SetLength(long Value)
	{
		throw new NotSupportedException();
	}
	public override void Write(byte[] buffer, int Offset, int Count)
	{
		throw new NotSupportedException();
	}
	public override int Read(byte[] buffer, int Offset, int Count)
	{
		if ( FStream == null )
		{
			throw new ESecureBlackboxError("Stream is not assigned");
		}

		int Result;
		// Fast path: the whole request is served from unread cached bytes.
		if ( Count <= FDataInCache - FNextDataInCache )
		{
			SBBufferUtils.__Global.SBMove(FCache, FNextDataInCache, buffer, Offset, Count);
			Result = Count;
			FNextDataInCache += Count;
		}
		else
		{
			// NextToRead is the index in buffer where the next bytes go.
			int NextToRead = Offset;
			if ( FNextDataInCache < FDataInCache )
			{
				SBBufferUtils.__Global.SBMove(FCache, FNextDataInCache, buffer, Offset, FDataInCache - FNextDataInCache);
				Result = FDataInCache - FNextDataInCache;
				Count = Count - Result;
				NextToRead = NextToRead + Result;
			}
			else
			{
				Result = 0;
			}
			// Requests larger than the cache bypass it and read straight into buffer, leaving the
			// cache empty.
			if ( Count > FCacheSize )
			{
				Result = Result + FStream.Read(buffer, NextToRead, Count);
				FDataInCache = 0;
				FNextDataInCache = 0;
			}
			else
			{
				// Refills the whole cache and copies out only what was asked for, or fewer bytes
				// near the end of the stream. Example: 5 bytes left, Count 20: 5 are copied, Count
				// becomes 15, the cache is refilled, 15 more are copied, FNextDataInCache is 15
				// and Result is 20.
				FDataInCache = FStream.Read(FCache, 0, FCacheSize);
				if ( FDataInCache < Count )
				{
					Count = FDataInCache;
				}
				SBBufferUtils.__Global.SBMove(FCache, 0, buffer, NextToRead, Count);
				FNextDataInCache = Count;
				Result = Result + Count;
			}
		}

		return Result;
	}
	public override long Seek(long Offset, SeekOrigin Origin)
	{
		if ( FStream == null )
		{
			throw new ESecureBlackboxError("Stream is not assigned");
		}

		long Result;
		if ( Origin == System.IO.SeekOrigin.Current )
		{
			// A forward move that stays inside the cached data only advances the index; landing
			// exactly at FDataInCache falls through to the underlying seek.
			if ( Offset >= 0
				&& FNextDataInCache + Offset < FDataInCache )
			{
				FNextDataInCache = FNextDataInCache + (int)Offset;
				Result = FStream.Position - (FDataInCache - FNextDataInCache);
			}
			else if ( Offset < 0
				&& Offset + FNextDataInCache >= 0 )
			{
				FNextDataInCache = (int)(FNextDataInCache + Offset);
				Result = FStream.Position - (FDataInCache - FNextDataInCache);
			}
			else
			{
				// Targets outside the cache are sent on with the relative offset reduced by the
				// unread bytes already taken from the underlying stream.
				Result = FStream.Seek(Offset - (FDataInCache - FNextDataInCache), Origin);
				FNextDataInCache = 0;
				FDataInCache = 0;
			}
		}
		else
		{
			// Begin and End seeks go straight to the underlying stream, and the cache is
			// discarded.
			Result = FStream.Seek(Offset, Origin);
			FDataInCache = 0;
			FNextDataInCache = 0;
		}

		return Result;
	}
}	// TElReadCachingStream

}	// namespace SBStreams
