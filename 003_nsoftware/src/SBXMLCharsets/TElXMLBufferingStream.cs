/*
 * Wraps another Stream with one 64 KiB buffer that holds either read-ahead bytes or pending write
 * bytes, never both at once. fPosition is the position callers see, and fBufferOffset is the
 * inner-stream offset of buffer byte 0. The inner stream's Position is set just before each real
 * read or write. Write clears the read-ahead, and Read flushes pending writes first. Writes over
 * 64 KiB and reads of 64 KiB or more bypass the buffer.
 */
using System;
using System.IO;
using SBUtils;
using SBBufferUtils;

namespace SBXMLCharsets
{
#pragma warning disable

    public class TElXMLBufferingStream : Stream
    {
	/// <summary>
	/// While this is null, Read and Seek return 0, Write and Flush do nothing, and Length is 0.
	/// </summary>
	protected internal Stream fStream;
	/// <summary>
	/// Can differ from fStream.Position until the next real transfer or relative seek.
	/// </summary>
	protected internal long fPosition;
	protected internal byte[] fBuffer;
	protected internal long fBufferOffset;
	/// <summary>
	/// Count of valid read-ahead bytes; it is zero whenever writes are pending.
	/// </summary>
	protected internal long fReadLen;
	/// <summary>
	/// Count of pending bytes to store at fBufferOffset, at most 65536.
	/// </summary>
	protected internal long fWriteLen;

	/// <summary>
	/// Inside the read-ahead window the answer is false without asking fStream; otherwise fPosition
	/// is compared with Length, which counts pending bytes.
	/// </summary>
	protected internal bool GetEOF()
	{
	    bool Result;
	    if ((fPosition < fBufferOffset + fReadLen))
	    {
		Result = false;
	    }
	    else
	    {
		Result = (fPosition >= Length);
	    }
	    return Result;
	}

	protected override void Dispose(bool Disposing)
	{
	    Destroy();
	    base.Dispose(Disposing);
	}

	public TElXMLBufferingStream()
	{
	    // Holds 65537 bytes, but only the first 65536 are ever filled.
	    SBUtils.__Global.SetLength(ref fBuffer, 65536 + 1);
	    fStream = null;
	    fPosition = 0;
	    fBufferOffset = 0;
	    fReadLen = 0;
	    fWriteLen = 0;
	}

	/// <summary>
	/// Flushes before releasing the buffer so pending bytes reach fStream; the inner stream is
	/// detached, not closed.
	/// </summary>
	public virtual void Destroy()
	{
	    Flush();
	    SBUtils.__Global.ReleaseArray(ref fBuffer);
	    fStream = null;
	}

	public override void Flush()
	{
	    if ((fWriteLen <= 0 || fStream == null))
	    {
		return;
	    }
	    // Other calls may have moved fStream, so it is returned to where the pending run starts.
	    fStream.Position = fBufferOffset;
	    fStream.Write(fBuffer, 0, (int)fWriteLen);
	    fWriteLen = 0;
	}

	public override void Close()
	{
	    Flush();
	}

	public override bool CanRead
	{
	    get
	    {
	    bool Result = (fStream != null);
	    return Result;
	    }
	}
	

	public override bool CanSeek
	{
	    get
	    {
	    bool Result = (fStream != null && fStream.CanSeek);
	    return Result;
	    }
	}
	

	public override bool CanWrite
	{
	    get
	    {
	    bool Result = (fStream != null);
	    return Result;
	    }
	}
	

	public override long Length
	{
	    get
	    {
	    long Result;
	    if (fStream != null)
	    {
		Result = fStream.Length;
		// Pending bytes past the stored end count toward the length: a stored length of 100,
		// offset 90 and 20 pending bytes give 110.
		if (fWriteLen > 0 && fBufferOffset + fWriteLen > Result)
		{
		    Result = fBufferOffset + fWriteLen;
		}
	    }
	    else
	    {
		Result = 0;
	    }
	    return Result;
	    }
	}
	

	public override long Position
	{
	    get
	    {
	    long Result = fPosition;
	    return Result;
	    }
	    set
	    {
	    Seek(value, SeekOrigin.Begin);
	    }
	}
	

	public override void SetLength(long Value)
	{
	    if (fStream == null)
	    {
		return;
	    }
	    if (fStream.Position > Value)
	    {
		fStream.Position = Value;
	    }
	    fStream.SetLength(Value);
	}

	public override void Write(byte[] buffer, int Offset, int Count)
	{
	    if (fStream == null)
	    {
		return;
	    }
	    fReadLen = 0;
	    // The buffer holds one contiguous run, so it is flushed when full or when the new data
	    // would not directly follow the pending bytes.
	    if ((fWriteLen > 0 && (fWriteLen == 65536 || fPosition < fBufferOffset || fPosition != fBufferOffset + fWriteLen)))
	    {
		Flush();
	    }
	    int Ind;
	    if (fWriteLen > 0)
	    {
		if (fWriteLen + Count <= 65536)
		{
		    if (Count > 1)
		    {
			SBBufferUtils.__Global.SBMove(buffer, Offset, fBuffer, (int)fWriteLen, Count);
		    }
		    else
		    {
			fBuffer[(int)fWriteLen] = buffer[Offset];
		    }
		    fWriteLen = fWriteLen + Count;
		    fPosition = fPosition + Count;
		    return;
		}
		// Fills the free space, then flushes. With 65000 pending and Count 1000, Ind is 536, the
		// full buffer is written, and 464 bytes remain.
		Ind = (int)(65536 - fWriteLen);
		SBBufferUtils.__Global.SBMove(buffer, Offset, fBuffer, (int)fWriteLen, Ind);
		fWriteLen = fWriteLen + Ind;
		fPosition = fPosition + Ind;
		Count = Count - Ind;
		Flush();
	    }
	    else
	    {
		Ind = 0;
	    }
	    // A remainder over 64 KiB goes straight to fStream; otherwise it starts a new buffered run
	    // at fPosition.
	    if (Count > 65536)
	    {
		fStream.Position = fPosition;
		fStream.Write(buffer, Offset + Ind, Count);
		fPosition = fStream.Position;
	    }
	    else
	    {
		fBufferOffset = fPosition;
		SBBufferUtils.__Global.SBMove(buffer, Offset + Ind, fBuffer, (int)fWriteLen, Count);
		fWriteLen = Count;
		fPosition = fPosition + Count;
	    }
	}

	public override int Read(byte[] buffer, int Offset, int Count)
	{
	    if (fStream == null || Count <= 0)
	    {
		int Result = 0;
		return Result;
	    }
	    if (fWriteLen > 0)
	    {
		Flush();
	    }
	    int Ind;
	    // The offset of fPosition inside the read-ahead; a negative value or one at or past
	    // fReadLen is a miss.
	    long llen = fPosition - fBufferOffset;
	    int Result_1 = 0;
	    if ((llen >= 0 && llen < fReadLen))
	    {
		if (fReadLen - llen >= Count)
		{
		    if (Count > 1)
		    {
			SBBufferUtils.__Global.SBMove(fBuffer, (int)llen, buffer, Offset, Count);
		    }
		    else
		    {
			buffer[Offset] = fBuffer[llen];
		    }
		    fPosition = fPosition + Count;
		    Result_1 = Count;
		    return Result_1;
		}
		// A partial hit: with fReadLen 100, llen 90 and Count 30, 10 buffered bytes are copied and
		// 20 are left for the refill.
		Ind = (int)(fReadLen - llen);
		SBBufferUtils.__Global.SBMove(fBuffer, (int)llen, buffer, Offset, Ind);
		fPosition = fPosition + Ind;
		Result_1 = Ind;
		Count = Count - Ind;
	    }
	    else
	    {
		Ind = 0;
		Result_1 = 0;
	    }
	    if (Count >= 65536)
	    {
		fStream.Position = fPosition;
		Result_1 = Result_1 + fStream.Read(buffer, Offset + Ind, Count);
		fPosition = fStream.Position;
	    }
	    else
	    {
		fBufferOffset = fPosition;
		fStream.Position = fPosition;
		// Refills a whole block from fPosition and hands back at most Count bytes; fewer means
		// fStream returned a short read.
		fReadLen = fStream.Read(fBuffer, 0, 65536);
		if (fReadLen >= Count)
		{
		    llen = Count;
		}
		else
		{
		    llen = fReadLen;
		}
		SBBufferUtils.__Global.SBMove(fBuffer, 0, buffer, Offset + Ind, (int)llen);
		fPosition = fPosition + llen;
		Result_1 = Result_1 + (int)llen;
	    }
	    return Result_1;
	}

	public override System.Int64 Seek(System.Int64 Offset, SeekOrigin Origin)
	{
	    long Result;
	    if (fStream == null)
	    {
		Result = 0;
		return Result;
	    }
	    if (Origin == SeekOrigin.Current && Offset == 0)
	    {
		Result = fPosition;
		return Result;
	    }
	    // Begin only records the target, and fStream is moved at the next transfer.
	    if (Origin == SeekOrigin.Begin)
	    {
		fPosition = Offset;
		Result = Offset;
	    }
	    else
	    {
		if (Origin == SeekOrigin.Current)
		{
		    // Current offsets are relative to fPosition, so fStream is aligned first; End flushes
		    // so the end it finds includes pending bytes.
		    fStream.Position = fPosition;
		}
		if (Origin == SeekOrigin.End)
		{
		    Flush();
		}
		Result = fStream.Seek(Offset, Origin);
		fPosition = Result;
	    }
	    return Result;
	}

	public System.IO.Stream Stream
	{
	    get
	    {
	    System.IO.Stream Result = fStream;
	    return Result;
	    }
	    set
	    {
	    fStream = value;
	    }
	}
	
	public bool EndOfFile
	{
	    get
	    {
	    #pragma warning disable 219
	    TElXMLBufferingStream fd_p0 = this;
	    return fd_p0.GetEOF();
	    #pragma warning restore 219
	    }
	}
    }
}
