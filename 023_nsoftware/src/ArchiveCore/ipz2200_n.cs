/*
 * Adapts byte sources and sinks between System.IO.Stream and the ByteStream wrapper, whose reads
 * report end of data as -1 where Stream reports 0, and ReadOnlyAdapter and WriteOnlyAdapter turn a
 * ByteStream back into a Stream. ByteStream subclasses add in-memory buffers, file input and
 * pushback of read bytes, ByteToCharStream lets a reader look ahead and replay bytes, and
 * FileSink2 opens files by mode strings. PathBuilder wraps StringBuilder with chainable appends
 * and end-exclusive ranges, and byte and text conversions throughout call PathUtils members.
 * AssemblyLoader finds an already loaded Windows Forms assembly once and calls static methods on
 * it by reflection, and the remaining declarations are interfaces, enums and a delegate for
 * coders, decoders and event callbacks.
 */
namespace ArchiveCore
{
using System.Text;
using System.IO;

/// <summary>
/// Wraps another stream and adds a rewindable look-ahead window: after StartPeek, bytes read from
/// the inner stream are kept in peekBuffer so that ResetPeek, or a Position set inside the window,
/// can replay them. Seek, Write, Length and the other members pass straight through.
/// </summary>
internal class ByteToCharStream : System.IO.Stream
{
	private System.IO.Stream innerStream;
	/// <summary>
	/// Look-ahead window; null when no peek is active, which makes Read and Position plain
	/// pass-throughs to the inner stream.
	/// </summary>
	private byte[] peekBuffer;
	/// <summary>
	/// Bytes actually fetched into peekBuffer, at most its length; it stays below the length once
	/// the inner stream ran dry.
	/// </summary>
	private int peekCount;
	/// <summary>
	/// Next byte of peekBuffer to hand out; kept between 0 and peekCount.
	/// </summary>
	private int peekIndex;

	public ByteToCharStream(System.IO.Stream stream)
	{
	    innerStream = stream;
	}
	
	
    public override bool CanRead
    {
    	get { return innerStream.CanRead; }
    }
	

	public override bool CanSeek
	{
		get { return innerStream.CanSeek; }
	}
	   
	
	public override bool CanWrite
	{
		get { return innerStream.CanWrite; }
	}
	
	
	public override void  Flush()
	{
	    innerStream.Flush();
	}
	
	
	public override long Length
	{
		get { return innerStream.Length; }
	}
	
	
	public override long Position
	{
		get
		{
		    if (peekBuffer != null)
		    {
				// The inner stream sits just past the fetched bytes, so the logical position is
				// the window start plus peekIndex. Example: an 8-byte window filled from offset
				// 100 leaves the inner stream at 108, and peekIndex 3 then gives 108 - 8 + 3 =
				// 103.
				return (innerStream.Position - peekCount + peekIndex);
			}
			return innerStream.Position;
		}
		set
		{
			if (peekBuffer != null)
		    {
		        // Offset where the window begins, computed before FillPeek so it stays right after
		        // that call advances the inner stream.
		        long currentPosition = innerStream.Position - peekCount;
		        // Targets inside the window's capacity are served from the buffer; any other
		        // target ends the peek and seeks the inner stream, which must then be seekable.
		        if (value >= currentPosition && value < (currentPosition + peekBuffer.Length))
		        {
		            // The target may lie beyond what has been fetched so far, so the rest of the
		            // window is read first.
		            FillPeek();
		            // A target still at or past peekCount after filling means the inner stream
		            // ended before it, so it cannot be reached inside the window and an exception
		            // is thrown.
		            if (value < (currentPosition + peekCount))
		            {
		                // Example: window start 100 and target 103 give peekIndex 3, and the next
		                // Read returns the byte at 103 again.
		                peekIndex = (int)(value - currentPosition);
		                return ;
		            }
		            else
		            	throw new System.Exception("Cannot set position");
		        }
		        // Dropping the buffer turns later reads back into direct inner reads.
		        peekBuffer = null;
	        }
	        innerStream.Position = value;
		}
	}
	
	
	public override int Read(byte[] sBuffer, int iOffset, int iCount)
	{
		if (peekBuffer != null)
	    {
	    	// Fetch as much of the window as the inner stream allows before copying from it.
	    	FillPeek();
	        // Take what remains in the window, up to the request. Example: a fully fetched 4-byte
	        // window with peekIndex 0 and a request of 6 copies 4 bytes and leaves 2 still wanted.
	        int numNeeded = System.Math.Min(iCount, peekCount - peekIndex);
	        System.Array.Copy(peekBuffer, peekIndex, sBuffer, iOffset, numNeeded);
	        peekIndex += numNeeded;
	        iOffset += numNeeded;
	        iCount -= numNeeded;
	        // Stop at the buffer when the request is met or the inner stream already ended inside
	        // the window. Otherwise the window is used up, so the peek ends and the rest is read
	        // straight from the inner stream; after that ResetPeek can no longer replay those
	        // bytes.
	        if (peekCount < peekBuffer.Length || iCount == 0)
	            return numNeeded;
	        peekBuffer = null;
	        return (innerStream.Read(sBuffer, iOffset, iCount) + numNeeded);
        }
	    return innerStream.Read(sBuffer, iOffset, iCount);
	}
	
	
	/// <summary>
	/// Goes straight to the inner stream without touching peekBuffer, unlike the Position setter.
	/// </summary>
	public override long Seek(long iOffset, System.IO.SeekOrigin sOrigin)
	{
	    return innerStream.Seek(iOffset, sOrigin);
	}
	
	
	public override void  SetLength(long iLength)
	{
	    innerStream.SetLength(iLength);
	}
	
	
	public override void  Write(byte[] sBuffer, int iOffset, int iCount)
	{
		innerStream.Write(sBuffer, iOffset, iCount);
	}
	
	
	/// <summary>
	/// Starts a new window holding iBitsToRemember bytes from the current inner position. A value
	/// of zero or less returns at once and leaves any current window as it was.
	/// </summary>
	public void  StartPeek(int iBitsToRemember)
	{
		if (iBitsToRemember <= 0)
	        return ;
	    peekBuffer = new byte[iBitsToRemember];
	    // Nothing is fetched yet; FillPeek reads lazily on the first Read or Position set.
	    peekIndex = peekCount = 0;
	}
	
	
	/// <summary>
	/// Rewinds to the start of the window so the same bytes are read again; it has an effect only
	/// while the window is still active.
	/// </summary>
	public void  ResetPeek()
	{
		peekIndex = 0;
	}
	
	
	private void  FillPeek()
	{
		// Each call reads the inner stream at most once, so a short read can leave the window
		// partly filled until a later call tops it up.
		if ((peekBuffer != null && peekCount < peekBuffer.Length))
	    {
	        int size = innerStream.Read(peekBuffer, peekCount, peekBuffer.Length - peekCount);
	        peekCount += size;
	    }
	}

	public override void Close()
	{
        // base.Close disposes this wrapper; the inner stream is then closed once and the reference
        // cleared, so a second Close leaves it alone.
        base.Close();
        if (innerStream != null)
        {
            innerStream.Close();
            innerStream = null;
        }
	}
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

using System.Reflection;
using System.Collections;
using System.Collections.Generic;

internal class ArrayFill
{
	/// <summary>
	/// Assigns val to every slot of arr; an empty array is left as it is.
	/// </summary>
	public static void Fill<T0>(T0[] arr, T0 val)
	{
		for (int i = 0; i < arr.Length; i++)
			arr[i] = val;
	}

	/// <summary>
	/// Half-open range: FillRange(a, 2, 5, v) sets a[2], a[3] and a[4], and a toIndex not above
	/// fromIndex changes nothing.
	/// </summary>
	internal static void FillRange<T0>(T0[] a, int fromIndex, int toIndex, T0 val)
	{
		for (int i = fromIndex; i < toIndex; i++)
		{
			a[i] = val;
		}
	}
}

internal static class ListHelper
{
	public static void RemoveSegment<T0>(System.Collections.Generic.IList<T0> list, int index, int count)
	{
		// List<T> gets its own RemoveRange, which checks the range and throws if it runs past the
		// end.
		System.Collections.Generic.List<T0> concreteList = list as System.Collections.Generic.List<T0>;
		if (concreteList != null)
		{
			concreteList.RemoveRange(index, count);
			return;
		}
		// Other IList implementations are trimmed one element at a time from the back, so removing
		// one item never shifts the indices still to be removed. The i < list.Count test skips
		// indices past the end, so an overlong count removes only the elements that exist.
		for (int i = index + count - 1; i >= index && i < list.Count; i--)
		{
			list.RemoveAt(i);
		}
	}

	/// <summary>
	/// Unlike RemoveSegment, this accepts only List&lt;T&gt; and throws on a range past the end.
	/// </summary>
	public static void RemoveListRange<T0>(System.Collections.Generic.List<T0> list, int index, int count)
	{
		list.RemoveRange(index, count);
	}
}

/// <summary>
/// Finds the Windows Forms assembly among those already loaded into the current AppDomain and
/// invokes public static methods on an assembly by reflection.
/// </summary>
public class AssemblyLoader
{
    /// <summary>
    /// Compared exactly against Assembly.FullName; an assembly matching either entry is accepted.
    /// </summary>
    public static string[] WinFormsAssemblyNames = new string[] { "System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
                                          "System.Windows.Forms, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"};
	/// <summary>
	/// Result of the single search, possibly null.
	/// </summary>
	private static System.Reflection.Assembly cachedAssembly = null;
	/// <summary>
	/// Records that the scan ran, so a null result is cached too and the scan is not repeated.
	/// </summary>
	private static bool searched = false;

    public static System.Reflection.Assembly LoadWinFormsAssembly()
    {
        // Fast path without the lock once an assembly has been found.
        if (cachedAssembly != null)
            return cachedAssembly;
        // The static name array doubles as the lock object, so only one thread scans at a time.
        lock (WinFormsAssemblyNames)
        {
            if (!searched)
            {
                if (cachedAssembly != null)
                    return cachedAssembly;
                System.Reflection.Assembly returnValue = null;
                // Only assemblies already loaded are examined and nothing is loaded here, so the
                // result is null until some code has loaded Windows Forms; the first assembly in
                // GetAssemblies order that matches wins.
                foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (string fname in WinFormsAssemblyNames)
                    {
                        if (fname == assembly.FullName)
                        {
                            returnValue = assembly;
                            break;
                        }
                    }
                    if (returnValue != null)
                        break;
                }
                cachedAssembly = returnValue;
                searched = true;
            }
            return cachedAssembly;
        }
    }

    /// <summary>
    /// Calls a public static method by name. With arguments, the overload is chosen from their
    /// runtime types, a null argument being looked up as object; with none, the method is found by
    /// name alone, and GetMethod then throws AmbiguousMatchException if several public static
    /// methods share that name.
    /// </summary>
    public static object InvokeStaticMethod(System.Reflection.Assembly assembly, string classname, string methodname, params object[] args)
    {
        System.Collections.Generic.List<System.Type> getTypeParams = null;
        if (args != null && args.Length > 0)
        {
            getTypeParams = new System.Collections.Generic.List<System.Type>();
            for (int i = 0; i < args.Length; i++)
                getTypeParams.Add(args[i] != null ? args[i].GetType() : typeof(object));
        }
        if (getTypeParams == null)
            return assembly.GetType(classname).GetMethod(methodname, BindingFlags.Static | BindingFlags.Public).
                Invoke(null, args);
        return assembly.GetType(classname).GetMethod(methodname, BindingFlags.Static | BindingFlags.Public, null, getTypeParams.ToArray(), null).
                Invoke(null, args);
    }
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

using System.Text;

/// <summary>
/// Passes both calls unchanged to PathUtils, with the label, series and input forwarded as given.
/// </summary>
internal class CipherBridge
{
    public static byte[] Encrypt(string label, string input)
    {
        return PathUtils._kZA(label, input);
    }

    public static string Decrypt(byte[] series, string input)
    {
        return PathUtils._W3A(series, input);
    }
}

/// <summary>
/// Mutable text buffer over StringBuilder whose Append methods return the same instance, so calls
/// can be chained. Every (start, end) pair treats end as exclusive.
/// </summary>
internal class PathBuilder
{
    private System.Text.StringBuilder builder;

    public int Length
    {
        get { return builder.Length; }
        set { builder.Length = value; }
    }

    /// <summary>
    /// IndexerName sets the indexer's metadata name to Chars in place of the default Item.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Chars")]
    public char this[int index]
    {
        get { return builder[index]; }
    }

    /// <summary>
    /// The bytes are turned into text through AppendBytes.
    /// </summary>
    internal PathBuilder(byte[] buf):
        this()
    {
        AppendBytes(buf);
    }

    internal PathBuilder(string str):
        this()
    {
        AppendString(str);
    }

    internal PathBuilder()
    {
        builder = new System.Text.StringBuilder();
        return ;
    }

    internal PathBuilder(int size)
    {
        builder = new StringBuilder(size);
        return ;
    }

    internal void SetLength(int len)
    {
        Length = len;
    }

    /// <summary>
    /// StringBuilder.Append(byte) adds the number's decimal text, not a character: byte 65 appends
    /// "65", not "A".
    /// </summary>
    public virtual PathBuilder AppendByte(byte c)
    {
        builder.Append(c);
        return this;
    }

    public virtual PathBuilder AppendObject(object obj)
    {
        // ToString is called on obj, so a null argument throws here.
        return AppendString(obj.ToString());
    }

    public virtual PathBuilder AppendBuilder(PathBuilder buf)
    {
        return AppendString(buf.ToText());
    }

    public virtual PathBuilder AppendBytes(byte[] data)
    {
        return AppendByteRange(data, 0, data.Length);
    }

    public virtual PathBuilder AppendByteRange(byte[] data, int off, int len)
    {
        // Bytes become characters through the object PathUtils._dZA() returns; its GetChars(data,
        // off, len) result is appended.
        builder.Append(PathUtils._dZA().GetChars(data, off, len));
        return this;
    }

    public virtual PathBuilder AppendString(string str)
    {
        builder.Append(str);
        return this;
    }

    public virtual PathBuilder AppendChar(char c)
    {
        builder.Append(c);
        return this;
    }

    public virtual PathBuilder AppendChars(char[] str, int off, int len)
    {
        builder.Append(str, off, len);
        return this;
    }

    /// <summary>
    /// end is exclusive: RemoveRange(2, 5) on "abcdefg" removes "cde" and leaves "abfg".
    /// </summary>
    public virtual PathBuilder RemoveRange(int start, int end)
    {
        builder.Remove(start, end - start);
        return this;
    }

    public char CharAt(int index)
    {
        return builder[index];
    }

    public void SetCharAt(int index, char val)
    {
        builder[index] = val;
    }

    public virtual byte[] ToBytes()
    {
        // The current text is turned into bytes by PathUtils._XI.
        return PathUtils._XI(this.ToText());
    }

    public string ToText()
    {
        return builder.ToString();
    }

    /// <summary>
    /// end is exclusive: Substring(1, 3) on "abcd" gives "bc".
    /// </summary>
    public string Substring(int start, int end)
    {
        return builder.ToString(start, end - start);
    }

    public int IndexOf2(string pattern)
    {
        // Ordinal comparison matches exact char codes with no culture rules; each call first
        // builds the full string.
        return builder.ToString().IndexOf(pattern, System.StringComparison.Ordinal);
    }

    public int IndexOfFrom(string pattern, int start)
    {
        return builder.ToString().IndexOf(pattern, start, System.StringComparison.Ordinal);
    }

    public PathBuilder ReplaceRange(int start, int end, string str)
    {
        // An invalid or empty range leaves the text as it is instead of throwing; for example
        // ReplaceRange(3, 3, "x") inserts nothing because start must be below end.
        if (start >= 0 &&  start < end &&  end <= builder.Length )
        {
            builder.Remove(start, end - start);
            builder.Insert(start, str);
        }
        return this;
    }

    public PathBuilder InsertString(int index, string val)
    {
        // A null value is inserted as the four letters null rather than skipped.
        if (val == null)
        {
            builder.Insert(index, "null");
            return this;
        }
        builder.Insert(index, val);
        return this;
    }

    public PathBuilder InsertChars(int index, params char[] val)
    {
        builder.Insert(index, val);
        return this;
    }
}

} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;
using System.IO;

/// <summary>
/// Wraps a System.IO.Stream with reads that report end of data as -1 rather than 0. The
/// parameterless, string and byte[] constructors back it with a growable MemoryStream.
/// </summary>
internal class ByteStream
{
    /// <summary>
    /// protected internal so subclasses such as FileInputSource can assign it after construction.
    /// </summary>
    protected internal System.IO.Stream baseStream;

    [System.Runtime.CompilerServices.SpecialName]
    public static System.IO.Stream GetStream(ByteStream var) {
        return var == null ? null : var.baseStream;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static ByteStream Wrap(System.IO.Stream var) {
        return var != null ? new ByteStream(var) : null;
    }

	internal ByteStream(System.IO.Stream stream)
	{
	    baseStream = stream;
	}
	
	internal ByteStream():
         this(new System.IO.MemoryStream())
	{
	    return ;
	}

	internal ByteStream(string str):
         this(new System.IO.MemoryStream())
	{
	    WriteString(str);
	}

	internal ByteStream(byte[] buf):
         this(new System.IO.MemoryStream())
	{
	    WriteAllBytes(buf);
	}

    public virtual bool CanSeek()
    {
        return baseStream.CanSeek;
    }

    public virtual int Available()
    {
        // Remaining bytes from the current position, which needs a stream with Length and
        // Position. The mask keeps only the low 31 bits, so the result is never negative.
        return (int)((baseStream.Length - baseStream.Position) & 0x7FFFFFFF);
    }

    public virtual long Skip(long bytes)
    {
        long start = baseStream.Position;
        // Returns the distance Seek actually moved rather than the requested count.
        return (baseStream.Seek(bytes, SeekOrigin.Current) - start);
    }

    public virtual int ReadByte()
    {
        return baseStream.ReadByte();
    }

    public virtual int ReadBuffer(byte[] buf)
    {
        return this.ReadBytes(buf, 0, buf.Length);
    }

    public virtual int ReadBytes(byte[] buf, int offset, int len)
    {
	int myLen = baseStream.Read(buf, offset, len);
	// Any read that yields zero bytes, including a request for zero, comes back as -1.
	return (myLen == 0) ? -1 : myLen;
    }

    public virtual void WriteString(string str)
    {
        WriteAllBytes(PathUtils._XI(str));
    }

    public virtual void WriteByte(int b)
    {
        baseStream.WriteByte((byte)b);
        return ;
    }

    public virtual void WriteLong(long b)
    {
        // Only the low eight bits reach the stream: WriteLong(0x1234) writes the single byte 0x34.
        baseStream.WriteByte((byte)b);
        return ;
    }

    public virtual void WriteChar(char c)
    {
        baseStream.WriteByte((byte)c);
        return ;
    }

    public virtual void WriteBytes(byte[] buf, int offset, int len)
    {
        baseStream.Write(buf, offset, len);
	    return ;
    }

    public virtual void WriteAllBytes(byte[] buf)
    {
        WriteBytes(buf, 0, buf.Length);
        return ;
    }

    public virtual byte[] ToByteArray()
    {
        // Null unless backed by a MemoryStream; MemoryStream.ToArray copies the whole content
        // whatever the current position.
        if (!(baseStream is System.IO.MemoryStream))
            return null;
        return ((System.IO.MemoryStream)baseStream).ToArray();
    }

    public virtual void CloseStream()
    {
        if ((baseStream != null))
        {
            baseStream.Close();
        }
        return ;
    }

    public virtual void FlushStream()
    {
        baseStream.Flush();
        return ;
    }

    public virtual byte[] ReadToEnd()
    {
        // A MemoryStream yields its full content regardless of position; any other stream yields
        // only the bytes from its current position to the end, read in 16 KB chunks.
        if(baseStream is System.IO.MemoryStream)
        return ((System.IO.MemoryStream)baseStream).ToArray();

        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
        {
            byte[] buffer = new byte[16384];
            int readCount = 0;
            while ((readCount = baseStream.Read(buffer, 0, buffer.Length)) > 0)
                ms.Write(buffer, 0, readCount);

            return ms.ToArray();
        }
    }



}
} //namespace ArchiveCore
namespace ArchiveCore
{
/// <summary>
/// Reads a string's characters as bytes, keeping only the low eight bits of each char.
/// </summary>
internal class CharArrayReader
{
	
	private char[] chars;
	private int position;


	public CharArrayReader(string str)
	{
		// Null becomes an empty array, so the first read already reports end.
		chars = (str != null) ? str.ToCharArray() : new char[0];
	}
	
	
    public int Length()
	{
		return chars.Length;
	}

	
	private int ReadChars(char[] buf, int offset, int len)
	{
		// Clamps the request to what is left: with 5 chars, position 3 and len 4, it copies 2 and
		// returns 2, and the next call returns -1.
		if (position >= chars.Length)
			return -1;
		
		if (position + len > chars.Length)
		    len = chars.Length - position;
		System.Array.Copy(chars, position, buf, offset, len);
		
		position += len;
		return len;
	}

	
	public int Read(byte[] buf, int offset, int len)
	{
		// Scratch char array sized to the request, allocated on every call.
		char[] tbuf = new char[len];
		len = ReadChars(tbuf, 0, len);
		if (len == -1)
			return - 1;
		for (int i = 0; i < len; i++)
			buf[offset + i] = (byte) tbuf[i];
		return len;
	}
	
	
	public int ReadChar()
	{
		if (position < chars.Length)
			return chars[position++] & 0xFF;
		return -1;
	}
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

/// <summary>
/// MemoryStream-backed ByteStream whose entire content can be read back as text.
/// </summary>
internal class TextStream: ByteStream
{
    internal TextStream(): 
        base()
    {
        return ;
    }

    public virtual string ReadText()
    {
	// ToByteArray returns the whole buffer, not only unread bytes; the constructor's MemoryStream
	// keeps it from being null unless baseStream is replaced.
	byte[] buf = ToByteArray();
	// Decoding goes through the object PathUtils._dZA() returns, the same one PathBuilder uses to
	// turn bytes into chars.
	return PathUtils._dZA().GetString(buf, 0, buf.Length);
    }
}
} //namespace ArchiveCore
namespace ArchiveCore
{
/// <summary>
/// Declares no constructor, so the implicit one calls ByteStream's parameterless constructor and
/// the bytes land in a fresh MemoryStream.
/// </summary>
internal class ByteCollector: ByteStream
{
    public long Size()
    {
        // Total bytes held, independent of the current position.
        return (this.baseStream.Length);
    }

    public byte[] ToArray2()
    {
        return base.ToByteArray();
    }

	public void Clear()
	{
	    // Position goes back to 0 and the length to 0, so the next write starts at the beginning
	    // of an empty buffer.
	    this.baseStream.Position = 0;
	    this.baseStream.SetLength(0);
	}
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

/// <summary>
/// Reads a caller's byte array through a MemoryStream, which uses that array without copying, so
/// later changes to the array are visible and the stream cannot grow.
/// </summary>
internal class MemoryInputStream: ByteStream
{
	internal MemoryInputStream(byte[] b): 
        base(new System.IO.MemoryStream(b))
	{
	}
	
	/// <summary>
	/// Exposes only length bytes starting at start; stream position 0 is b[start].
	/// </summary>
	internal MemoryInputStream(byte[] b, int start, int length): 
        base(new System.IO.MemoryStream(b, start, length))
	{
	}
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

/// <summary>
/// Reads the same underlying Stream as the ByteStream it is given, and lets bytes be pushed back so
/// they are read again before any new data.
/// </summary>
internal class PushbackStream: ByteStream
{
	/// <summary>
	/// Holds pushed-back bytes from bufferStart for bufferedCount bytes; its capacity is fixed at
	/// construction, 1024 by default.
	/// </summary>
	private byte[] pushbackBuffer;

	// front position of extra bytes (internally read ahead)
	private int bufferStart;
	// # of extra bytes
	private int bufferedCount;

	internal PushbackStream(ByteStream source):
         this(source, 1024)
	{
	    return ;
	}

	internal PushbackStream(ByteStream source, int size):
         base(ByteStream.GetStream(source))
	{
		pushbackBuffer = new byte[size];
		bufferStart = 0;
		bufferedCount = 0;
	}

    public override int ReadByte()
    {
        if (bufferedCount > 0)
        {
            return this.ReadBuffered();
        }
        return base.ReadByte();
    }

    public override int ReadBytes(byte[] buf, int offset, int len)
    {
        // While pushed-back bytes remain, a read returns only those, possibly fewer than len,
        // without touching the stream; the following call reads the stream.
        if (bufferedCount > 0)
        {
            // fill up buffer with extra bytes
	    return this.ReadBufferedBytes(buf, offset, len);
        }
        return base.ReadBytes(buf, offset, len);
    }

    public override int Available()
    {
        // Pushed-back bytes count as available in addition to what the stream still holds.
        return bufferedCount + base.Available();
    }

    private int ReadBuffered()
    {
        bufferedCount--;
        // The byte widens to int, so values come out as 0..255.
        return (pushbackBuffer[bufferStart++]);
    }

    private int ReadBufferedBytes(byte[] buf, int offset, int len)
    {
        // fill up buffer with extra bytes
	len = System.Math.Min(bufferedCount, len);
	System.Array.Copy(pushbackBuffer, bufferStart, buf, offset, len);
	bufferStart += len;
	bufferedCount -= len;
	return len;
    }

    public int UnreadByte(int value)
    {
	    UnreadBytes(new byte[] { (byte)value });
        // Returns the value passed in, so the call can be used inline.
        return value;
    }

    public int UnreadBytes(byte[] buf)
    {
        return PushBytes(buf, 0, buf.Length);
    }

    /// <summary>
    /// Pushed bytes go in front of any still-buffered bytes, so the latest push is read first.
    /// Example: after AB is read from a pushed ABCD, start is 2 and count 2; UnreadByte(B) moves CD
    /// to indices 1 and 2 and puts B at 0, so reads give B, C, D. Array.Copy handles the
    /// overlapping shift correctly, and bufferedCount plus len must fit in the buffer or it throws.
    /// </summary>
    public int PushBytes(byte[] buf, int offset, int len)
    {
        //Move the buffered bytes up and put the new bytes at the front of the array.
        System.Array.Copy(pushbackBuffer, bufferStart, pushbackBuffer, len, bufferedCount);
        // Buffered bytes now begin at index 0, with the new ones first.
        bufferStart = 0;
        System.Array.Copy(buf, offset, pushbackBuffer, 0, len);
        bufferedCount += len;
        return len;
    }
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

using System.Text;
using System.IO;

internal class FileInputSource: ByteStream
{
    internal FileInputSource(FilePath fn):
	    this(fn._YJ())
	{
	    return ;
	}
	
	internal FileInputSource(string fn)
	{

        try
        {
            // Opened for reading with FileShare.ReadWrite, so other handles may read and write the
            // same file while it is open here.
            baseStream = FilePath._6B(fn, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
        }
        catch (IOException)
        {
            // An IOException passes through unchanged and any other failure is wrapped below with
            // the original kept as InnerException, so callers need to catch only IOException.
            throw;
        }
        catch(System.Exception ex)
        {
            throw new System.IO.IOException(ex.Message, ex);
        }
	}
}
} //namespace ArchiveCore
namespace ArchiveCore
{
/// <summary>
/// Read-only, non-seekable Stream over a byte-at-a-time source: the virtual ReadRaw supplies the
/// next byte or -1 at end, and SourceLength supplies Length. The base ReadRaw returns 0 every time
/// and never -1.
/// </summary>
internal class ByteSourceStream: System.IO.Stream
{
    public override bool CanRead
    {
    	get { return true; }
    }
	

	public override bool CanSeek
	{
		get { return false; }
	}
	   
	
	public override bool CanWrite
	{
		get { return false; }
	}
	
	
	public override void  Flush()
	{
	    return ;
	}


	public override long Length
	{
	    get { return SourceLength(); }
	}


	public override long Position
	{
		get { throw new System.NotSupportedException(); }
		set { throw new System.NotSupportedException(); }
	}


	public override int Read(byte[] buffer, int offset, int count)
	{
		if (buffer == null)
			throw new System.NullReferenceException();

		// count may run to the end of buffer but not past it: with a 10-byte buffer and offset 6,
		// count can be at most 4.
		if (offset < 0 || count < 0 || count > buffer.Length - offset)
		    throw new System.IndexOutOfRangeException();
		if (count == 0)
		    return 0;
		// The first byte is read outside the try, so an IOException before any data propagates;
		// end of data here returns 0, the Stream end signal.
		int byteVal = ReadRaw();
		if (byteVal == -1)
		    return 0;
		buffer[offset] = (byte)byteVal;
		int cnt = 1;
		// Once at least one byte is stored, an IOException only ends the loop and the bytes so far
		// are returned. Example: count 4 with ReadRaw yielding 7, 8, then -1 stores 7 and 8 and
		// returns 2.
		try
		{
		    for (; cnt < count; ++cnt)
		    {
				byteVal = ReadRaw();
				if (byteVal == -1) break;
                buffer[offset + cnt] = (byte)byteVal;
		    }
		}
		catch (System.IO.IOException)
		{
		}
		return cnt;
	}


	public override long Seek(long offset, System.IO.SeekOrigin origin)
	{
	    throw new System.NotSupportedException();
	}


	public override void SetLength(long value)
	{
	    throw new System.NotSupportedException();
	}


	public override void Write(byte[] buffer, int offset, int count)
	{
	    throw new System.NotSupportedException();
	}


	public virtual int SourceLength()
	{
		return 0;
	}
	

	public virtual int ReadRaw()
	{
		return 0;
	}

    public override int ReadByte()
    {
        // Passes ReadRaw straight through, so -1 marks end.
        return ReadRaw();
    }
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

/// <summary>
/// File access chosen by a mode string, with reads that report end as -1 plus helpers for lines,
/// seeking, length and skipping.
/// </summary>
internal class FileSink2
{
    private System.IO.Stream stream = null;

    /// <summary>
    /// Leaves stream null; the other members need a stream and fail without one.
    /// </summary>
    internal FileSink2()
    {
        return ;
    }

    internal FileSink2(FilePath fileName, string mode):
        this(fileName._n1A(), mode)
    {
        return ;
    }

    internal FileSink2 (string fileName, string mode)
    {
        OpenFile(fileName, mode);
    }

    internal FileSink2(System.IO.FileStream fs)
    {
        // Wraps an already open FileStream; CloseFile closes it.
        stream = fs;
    }

    private void OpenFile(string fileName, string mode)
    {
        try 
        {
            // r opens an existing file read-only and lets others read and write it; w uses
            // File.OpenWrite, which creates a missing file and does not truncate an existing one,
            // so bytes beyond those written remain; rw opens or creates with read and write
            // access. Any other mode throws IOException.
            if (mode.Equals("r")) 
            {
                stream = System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            } 
            else if (mode.Equals("w")) 
            {
                stream = System.IO.File.OpenWrite(fileName);        
            } 
            else if (mode.Equals("rw")) 
            {
                stream = System.IO.File.Open(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            } 
            else 
            {
                throw new System.IO.IOException("Invalid argument to RandomAccessFile constructor.");
            }
        }
        catch (System.UnauthorizedAccessException ex)
        {
            // Access denial becomes an IOException carrying only the message.
            throw new System.IO.IOException(ex.Message);
        }
    }

    public virtual void CloseFile()
    {
        stream.Close();
    }

    public long GetPosition()
    {
        return stream.Position;
    }

    internal virtual long Length
    {
    	get { return stream.Length; }
	}

    public int ReadByte()
    {
        return stream.ReadByte();
    }

    public virtual int Read(byte[] buf)
    {
        return this.ReadBytes(buf, 0, buf.Length);
    }

    public virtual int ReadBytes(byte[] buf, int offset, int len)
    {
	    // A zero-length request returns 0 here, so -1 can only mean end of file.
	    if (len == 0)
			return 0;
	    int myLen = stream.Read(buf, offset, len);
	    return (myLen == 0) ? -1 : myLen;
    }

    /// <summary>
    /// Gathers bytes up to LF, CR or CRLF, leaving out the terminator, and converts them with
    /// PathUtils._HFb. A CR followed by another byte steps the position back one so that byte
    /// starts the next line, which needs a seekable stream. Example: "ab\rc" returns the text for
    /// "ab" and leaves the position on c.
    /// </summary>
    public virtual string ReadLine()
    {
        ByteBuffer buf = new ByteBuffer();
	    int c = -1;
	    while ((c = stream.ReadByte()) != -1)
	    {
			if (c == '\r')
			{
			    int lastByte = stream.ReadByte();
			    c = lastByte;
			    if (lastByte == '\n' || c == -1)
					break;
			    stream.Position--;
			    break;
			} else if (c == '\n')
			    break;
			buf._rnb((byte)c);
	    }
	    return PathUtils._HFb(buf._1f());
    }

    public byte ReadByteOrThrow()
    {
        // Throws IOException at end instead of returning -1, and returns the byte unsigned.
        int buf = stream.ReadByte();
        if (buf == -1)
            throw new System.IO.IOException("EOF");
        else
        return (byte)buf;
    }

    public virtual void Seek(long p)
    {
        // p is absolute, counted from the start of the file.
        stream.Seek(p, System.IO.SeekOrigin.Begin);
        return ;
    }

    public virtual void SetLength(long newLength)
    {
        // setLength throws an exception even though the operation
        // is successful.
        try 
        {
            stream.SetLength(newLength);
        }
        catch (System.Exception ex)
        {
            // The exception is ignored only when the length already matches the request; otherwise
            // it is rethrown.
            if (stream.Length == newLength)
                return;
            else
                throw ex;
        }
    }

    public void WriteByte(int b)
    {
        stream.WriteByte((byte)b);
        return ;
    }

    public virtual void Write(byte[] buf)
    {
        this.WriteBytes(buf, 0, buf.Length);
        return ;
    }

    public void WriteBytes(byte[] buf, int offset, int len)
    {
        stream.Write(buf, offset, len);
        return ;
    }

	public int SkipBytes(int count)
	{
		// Zero or negative counts skip nothing.
		if (count < 1)
			return 0;

        // A seekable stream moves by count, even past end of file, and returns the distance moved.
        // Otherwise a single read of up to count bytes goes into a scratch array, so fewer may be
        // skipped, and end of file gives 0 rather than -1.
        if (stream.CanSeek)
        {
            long start = stream.Position;
            return (int)(stream.Seek(count, System.IO.SeekOrigin.Current) - start);
        }
        else
        {
            byte[] tmp = new byte[count];
            int read = this.ReadBytes(tmp, 0, count);
            return (read > 0) ? read : 0;
        }

	}
}
} //namespace ArchiveCore
namespace ArchiveCore
{
using Archive.Coders;

using System.Text;
using System.IO;

/// <summary>
/// Presents a ByteStream as a forward-only, read-only System.IO.Stream; length, position, seeking
/// and writing throw NotSupportedException.
/// </summary>
internal class ReadOnlyAdapter: System.IO.Stream
{
    internal ByteStream source;

    internal ReadOnlyAdapter(ByteStream stream)
	{
	    source = stream;
	}

    public override bool CanRead
    {
        get { return true; }
    }

    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get { return false; }
    }

    public override long Length
    {
        get { throw new System.NotSupportedException("Length property not supported."); }
    }

    public override long Position
    {
        get { throw new System.NotSupportedException("Position property not supported."); }
        set { throw new System.NotSupportedException("Length property not supported."); }
    }

    public override void Close()
    {
        // Closes the wrapped ByteStream's underlying stream, so the source cannot be read
        // afterwards.
        source.CloseStream();
    }

    public override void Flush()
    {
        source.FlushStream();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int res = this.source.ReadBytes(buffer, offset, count);
        // ByteStream signals end with -1, but Stream callers expect 0, so the value is translated
        // here.
        return (res == -1) ? 0 : res;
    }

    public override int ReadByte()
    {
        // ByteStream.ReadByte already returns -1 at end, matching Stream.ReadByte, so nothing is
        // translated.
        return source.ReadByte();
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        throw new System.NotSupportedException("Seeking not supported.");
    }

    public override void SetLength(long value)
    {
        throw new System.NotSupportedException("SetLength not supported.");
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new System.NotSupportedException("Write not supported.");
    }

    public override void WriteByte(byte value)
    {
        throw new System.NotSupportedException("Write not supported.");
    }
}



/// <summary>
/// Write-side counterpart of ReadOnlyAdapter: Write and WriteByte forward to the ByteStream, Flush
/// and Close reach its underlying stream, and the rest throws NotSupportedException.
/// </summary>
internal class WriteOnlyAdapter: Stream
{
    internal ByteStream target;

    internal WriteOnlyAdapter(ByteStream stream)
    {
        target = stream;
    }

    public override bool CanRead
    {
        get { return false; }
    }

    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get { return true; }
    }

    public override long Length
    {
        get { throw new System.NotSupportedException("Length property not supported."); }
    }

    public override long Position
    {
        get { throw new System.NotSupportedException("Position property not supported."); }
        set { throw new System.NotSupportedException("Length property not supported."); }
    }

    public override void Close()
    {
        target.CloseStream();
    }

    public override void Flush()
    {
        target.FlushStream();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        throw new System.NotSupportedException("Reading not supported.");
    }

    public override int ReadByte()
    {
        throw new System.NotSupportedException("Reading not supported.");
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        throw new System.NotSupportedException("Seeking not supported.");
    }

    public override void SetLength(long value)
    {
        throw new System.NotSupportedException("SetLength not supported.");
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        target.WriteBytes(buffer, offset, count);
    }

    public override void WriteByte(byte value)
    {
        // The byte widens to int here and ByteStream.WriteByte narrows it back, so the value
        // reaches the stream unchanged.
        target.WriteByte(value);
    }
}

internal interface IPathMatcher
{
    bool Matches(FilePath path, string pattern);
}

internal interface IEntryPredicate
{
    bool Accepts(FilePath path);
}
} //namespace ArchiveCore
namespace Archive.Coders
{
using ArchiveCore;

/// <summary>
/// Callbacks raised while entries are processed. Array parameters such as filename, overwrite,
/// ignore and skip are references, so a handler can store values in them that the caller reads
/// afterwards.
/// </summary>
public interface ISaxEvents
{
    void FireProgress(byte[] data, string filename, long bytesProcessed, int percentProcessed);
    void FireOverwrite(string[] filename, bool[] overwrite);
    void FireError(string description, int errorCode, int index, string filename, bool[] ignore);
    void FireBeginFile(int index, bool[] skip);
    void FireEndFile(int index);
}

public interface IZipEvents: ISaxEvents
{
    /// <summary>
    /// The password array lets a handler hand a password back to the caller.
    /// </summary>
    void FirePassword(int index, string[] password);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IBufferSource
{
    void FillBuffer(byte[] buffer, int offset, int count);
    byte[] GetBuffer();
    long GetBufferLength();
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IOutputStream
{
    int ReadPacket(byte[] buf, int offset, int len);
    long GetPacketCount();
    void Rewind();
    long GetPacketPosition();
    ByteStream OpenPacket();
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

/// <summary>
/// Extends IExtractCallback, so implementers also supply GetName, SetEntry and GetEntry.
/// </summary>
internal interface IPropertyStore: IExtractCallback
{
    ByteStream OpenEntry(int index, bool create);
    void WriteEntry(int index, byte[] buffer, int offset, int count);
    void TruncateEntry(int index, int length);
    void SetEntryFlag(int index, bool value);
    bool IsEntryValid(int index);
}
} //namespace Archive.Coders
namespace Archive.Coders
{


internal interface IStreamWriter
{
	void SetFlag(bool value);
	void WriteChunk(byte[] buffer, int offset, int count);
	void SetLevel(int level);
	void BeginWrite();
	void EndWrite();
	void SetName(string name);
	bool HasName(string name);
	void Flush();
	bool IsComplete();
}
} //namespace Archive.Coders
namespace Archive.Decoders
{
internal interface IDecoder
{
    void SetInput(System.IO.Stream input);
    void Init();
    void Release();
    byte GetByte(int distance);
    uint Decode(int count, uint low, uint range);
    uint ReadStatus();
}
} //namespace Archive.Decoders
namespace Archive.Decoders
{
internal interface IAdvancedDecoder : IDecoder
{
    void SetDictionary(uint first, uint second, uint third, uint fourth);
    uint ProcessArray(uint[] values);
    void SetProperty(uint value);
}
} //namespace Archive.Decoders
namespace Checksums
{
using System.IO;

internal interface ICoderProperties
{
    void SetProperties(EncoderPropId[] propIds, object[] values);
}

/// <summary>
/// Each value is set explicitly, so members keep their numbers if the list is reordered;
/// DefaultProp, 0, is also default(EncoderPropId).
/// </summary>
internal enum EncoderPropId
{
    DefaultProp             = 0,
    DictionarySize          = 1,
    UsedMemorySize          = 2,
    Order                   = 3,
    BlockSize               = 4,
    PosStateBits            = 5,
    LitContextBits          = 6,
    LitPosBits              = 7,
    NumFastBytes            = 8,
    MatchFinder             = 9,
    MatchFinderCycles       = 10,
    NumPasses               = 11,
    Algorithm               = 12,
    NumThreads              = 13,
    EndMarker               = 14
}

internal interface ICoder
{
    void Code(Stream input, Stream output, long inSize, long outSize, IProgressReporter progress);
}

internal interface IProgressReporter
{
    void Report(long inSize, long outSize);
}

internal interface IStreamReceiver
{
    void SetStream(Stream stream);
}

internal interface IBytesConsumer
{
    void Consume(byte[] data);
}
} //namespace Checksums
namespace Archive.Coders
{
using ArchiveCore;

internal interface IExtractCallback
{
    string GetName(int index);
    void SetEntry(string name, byte[] data);
    byte[] GetEntry(string name);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

using System.Security.Cryptography;

public interface IKeyedTransform : ICryptoTransform, System.IDisposable
{
    byte[] GetKey();
    void SetKey(byte[] key);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

using System.Security.Cryptography;

/// <summary>
/// Numbering starts at 1, so default(BlockCipherMode), value 0, matches no named mode.
/// </summary>
public enum BlockCipherMode
{
	CBC = 1,
	ECB = 2,
	OFB = 3,
	CFB = 4,
	CTS = 5,
	CTR = 6,
	XTS = 7
}
} //namespace Archive.Coders
namespace Archive.Coders
{
/// <summary>
/// Combines entry events with markup parsing events such as elements, prefix mappings, comments and
/// processing instructions. FireEvalEntity gets a string array, so a handler can hand the entity's
/// value back through it.
/// </summary>
public interface IPackageEventListener
{
    void FireProgress(byte[] data, string filename, long bytesProcessed, int percentProcessed);
    void FireOverwrite(string[] filename, bool[] overwrite);
    void FireBeginFile(int index, bool[] skip);
    void FireEndFile(int index);
    void FireError(int errorCode, string description);
    void FireCharacters(string text);
    void FireComment(string text);
    void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
    void FireEndPrefixMapping(string prefix);
	void FireEvalEntity(string entity, string[] value);
    void FireIgnorableWhitespace(string text);
    void FireMeta(string text);
    void FirePI(string text);
    void FireSpecialSection(string sectionId, string text);
    void FireStartElement(string nameSpace, string element, string QName, bool isEmpty);
    void FireStartPrefixMapping(string prefix, string URI);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
public interface IErrorNotifier
{
    void NotifyError(int code, string description);
    void NotifySkip(int index);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

public interface IExtractionEvents
{
    void NotifyOverwrite(string name, int index, int count, string path, bool[] overwrite);
    void NotifyProgress(string name, long bytesProcessed, int percentProcessed);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IStreamFactory: IExtractCallback
{
    int ReadSize(int index);
    bool IsOpen();
    bool CanRewind();
    bool IsEnd();
    void ReadInto(byte[] buffer, int offset, int count);
    void WriteFrom(byte[] buffer, int offset, int count);
    ByteStream OpenSubStream(int index);
    bool HasFlag(int flag);
    int ReadIndex(int index);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

/// <summary>
/// Put is inherited from IArchive; SetNext supplies the IArchive this sink is chained to.
/// </summary>
internal interface IChainedSink: IArchive
{
    void SetNext(IArchive next);
}

internal interface IArchive
{
    void Put(byte[] buffer, int offset, int count);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IChunkProcessor
{
    void Reset();
    int Process(byte[] data, int length, bool final);
    byte[] Finish();
    void Feed(byte[] data);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface ISeekWriter
{
    void WriteSeek(long offset, int origin);
}
} //namespace Archive.Coders
namespace Archive.Coders
{


internal interface ISizeProvider
{
    long GetSize();
}


} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IChunkSource
{
    long GetOffset(int index);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IEncoderOutput
{
    void SetCount(int count);
    void SetEnabled(bool enabled);
    void SetSink(_0m sink);
    void StartBlock();
    void SetFinal(bool final);
    void WriteBytes(byte[] buffer, int offset, int count);
    void WriteByte(int value);
    void EndBlock();
    void CloseOutput();
    void WriteName(string name);
    void WriteLength(long length);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IPositionWriter
{
    void WriteAt(long position, int value);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
public interface IStreamDataEvents
{
    void FireCompressedData(byte[] data);
    void FireDecompressedData(byte[] data);
    void FireError(int errorCode, string description);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
public interface IErrorEvents
{
    void AddFile(string path);
    void AddDirectory(string path);
    void AddEntry(string name, string path, string target, bool flag);
    void DeleteEntry(string name);
    void RenameEntry(int index, string name);
    void AddFiles(string directory, string[] files);
    void ExtractEntry(string name);
    void ValidateEntry(string name);
    void ReadEntryInfo(string name);
    void MoveEntry(string source, string target);
    void UpdateEntry(string name, string path, string target, bool flag);
    void CopyEntry(string source, string target);
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

public interface IDescriptiveProperties
{
    System.String[] GetDescriptiveProps();
    bool GetShouldSerialize();
}
} //namespace Archive.Coders
namespace Archive.Coders
{
using ArchiveCore;

internal interface IInputStream
{
    void WriteStream(byte[] buffer, int offset, int count);
    void Truncate();
    long GetLength();
    void SetPosition(long position);
    ByteStream OpenReader();
    int ReadStreamByte();
    long GetPosition();
    void Close();
}

/// <summary>
/// Maps one object to another, with the conversion supplied by whoever creates the delegate.
/// </summary>
internal delegate object ValueProducer(object o);
} //namespace Archive.Coders
