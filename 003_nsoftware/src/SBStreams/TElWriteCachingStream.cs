/*
 * Collects written bytes in a cache of CacheSize bytes and passes them to the underlying stream in
 * blocks, with FDataInCache counting the bytes still pending. Flush writes the pending bytes and
 * then flushes the underlying stream. SetCacheSize, Seek, Close and Destroy call Flush first, and
 * SetStream writes pending bytes to the old stream, so no pending byte is lost or written at the
 * wrong position. CanRead is false and Read returns 0.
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

public class TElWriteCachingStream : Stream, IDisposable, IElDisposalTarget
{
	public override bool CanRead
	{
		get
		{
			bool result = false;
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
			bool result = true;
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
		get
		{
			// Bytes still pending in the cache are counted here.
			long result = FStream.Position + FDataInCache;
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
	protected internal System.IO.Stream FStream;
	/// <summary>
	/// Pending bytes are flushed before resizing, as the cache contents are dropped.
	/// </summary>
	protected internal void SetCacheSize(int Value)
	{
		if ( FStream != null )
		{
			Flush();
		}

		SBUtils.__Global.SetLength(ref FCache, Value);
		FCacheSize = Value;
		FDataInCache = 0;
	}
	/// <summary>
	/// Pending bytes go to the old stream, which is written but not flushed, before the switch.
	/// </summary>
	protected internal void SetStream(System.IO.Stream Stream)
	{
		if ( FStream != null && FDataInCache > 0 )
		{
			FStream.Write(FCache, 0, FDataInCache);
		}
		FStream = Stream;
		FDataInCache = 0;
	}

	public TElWriteCachingStream() : base()
	{
		FDisposalHelper = new SBBaseClasses.TElDisposalHelper();
		FStream = null;
		SBUtils.__Global.SetLength(ref FCache,  128 * 1024);
		FCacheSize = 128 * 1024;
		FDataInCache = 0;
	}
	/// <summary>
	/// Flushes pending bytes and releases the cache; the stream is not closed.
	/// </summary>
	public virtual void Destroy()
	{
		if ( FStream != null )
		{
			Flush();
		}
		SBUtils.__Global.ReleaseArray(ref FCache);
		FStream = null;
	}

	public void Dispose()
	{
		FDisposalHelper.DisposeOfMe(this as IElDisposalTarget, true);
	}

	public override void Flush()
	{
		if ( FStream == null )
		{
			throw new ESecureBlackboxError("Stream is not assigned");
		}

		if ( FDataInCache > 0 )
		{
			FStream.Write(FCache, 0, FDataInCache);
			FDataInCache = 0;
		}
		FStream.Flush();
	}
	public override void Close()
	{
		if ( FStream == null )
		{
			throw new ESecureBlackboxError("Stream is not assigned");
		}

		Flush();
		FStream.Close();
	}
	public override void SetLength(long Value)
	{
		throw new NotSupportedException();
	}
	public override void Write(byte[] buffer, int Offset, int Count)
	{
		// The strict comparison means a write that exactly fills the cache takes the else path and
		// is sent out as one full block.
		if ( Count < FCacheSize - FDataInCache )
		{
			SBBufferUtils.__Global.SBMove(buffer, Offset, FCache, FDataInCache, Count);
			FDataInCache = FDataInCache + Count;
		}
		else
		{
			// Tops the cache up to full and writes it as one block.
			int WriteFit = FCacheSize - FDataInCache;

			SBBufferUtils.__Global.SBMove(buffer, Offset, FCache, FDataInCache, WriteFit);
			FStream.Write(FCache, 0, FCacheSize);
			Offset += WriteFit;
			Count -= WriteFit;

			// A remainder larger than the cache is written directly; otherwise it stays cached.
			// Example: cache 8, 5 pending, Count 10: WriteFit is 3, 8 bytes are written, and the
			// remaining 7 stay cached.
			if ( Count > FCacheSize )
			{
				FStream.Write(buffer, Offset, Count);
				FDataInCache = 0;
			}
			else
			{
				SBBufferUtils.__Global.SBMove(buffer, Offset, FCache, 0, Count);
				FDataInCache = Count;
			}
		}
	}
	public override int Read(byte[] buffer, int Offset, int Count)
	{
		int Result = 0;
		return Result;
	}
	public override long Seek(long Offset, SeekOrigin Origin)
	{
		if ( FStream == null )
		{
			throw new ESecureBlackboxError("Stream is not assigned");
		}

		// Flushing first makes pending bytes land at the old position before the stream moves.
		Flush();

		long Result = FStream.Seek(Offset, Origin);
		return Result;
	}
}	// TElWriteCachingStream

}	// namespace SBStreams
