/*
 * Wraps .NET streams, lists, arrays and strings with helpers, and defines CalDAV event argument
 * types with read-only public properties over internal fields. StreamAdapter holds one shared
 * baseStream field that its subclasses read, write or replace. Its read methods report the end of
 * data as -1 where the Stream API uses 0. ReadAheadStream lets a caller call EnableBuffer, read
 * ahead, then RewindBuffer or set Position to read the same bytes again before reading goes
 * straight to the wrapped stream. PushbackStream reads the stream inside another adapter but
 * serves pushed-back bytes first. ByteSourceStream builds a read-only Stream from one
 * byte-at-a-time source method that subclasses override.
 */
using System;
using System.ComponentModel;

namespace Common
{
	#region Class ReadAheadStream

	/// <summary>
	/// While a buffer exists, it holds bytes read from the wrapped stream starting at
	/// baseStream.Position - bufferedCount. Reads and position changes are served from it, so the
	/// wrapped stream can be read ahead and still appear unread.
	/// </summary>
	internal class ReadAheadStream : System.IO.Stream
	{
		private System.IO.Stream baseStream;
		private byte[] buffer;
		/// <summary>
		/// Invariant while buffered: 0 &lt;= bufferPos &lt;= bufferedCount &lt;= buffer.Length.
		/// </summary>
		private int bufferedCount, bufferPos; // bytes buffered, bytes read so far

		public ReadAheadStream(System.IO.Stream sourceStream) { baseStream = sourceStream; }
		public override bool CanRead { get { return baseStream.CanRead; } }
		public override bool CanSeek { get { return baseStream.CanSeek; } }
		public override bool CanWrite { get { return baseStream.CanWrite; } }
		public override void Flush() { baseStream.Flush(); }
		public override long Length { get { return baseStream.Length; } }
		public override long Position
		{
			get
			{
				// The logical position is where the buffer started plus how far into it the caller
				// has read. Example: after buffering 16 bytes the wrapped stream is at 116, and
				// with bufferPos 4 this returns 100 + 4 = 104.
				return (buffer != null) ? baseStream.Position - bufferedCount + bufferPos: baseStream.Position;
			}
			set
			{
				if(buffer != null)
				{
					// The buffer window starts at start and spans buffer.Length bytes, whether or
					// not they have been read yet.
					long start = baseStream.Position - bufferedCount;
					if(value >= start && value < start + buffer.Length)
					{
						// A target inside the window but beyond the filled part needs more bytes
						// first. Filling advances the wrapped position and bufferedCount by the
						// same amount, so start stays valid. Example: start 100, 8 bytes filled,
						// capacity 16, target 105: filling may bring bufferedCount to 16, then
						// bufferPos becomes 5.
						FillBuffer();
						// If the stream ended before reaching the target, the position cannot be
						// represented in the buffer, so this throws instead of moving the wrapped
						// stream.
						if(value < start + bufferedCount) { bufferPos = (int)(value - start); return; }
						else throw new System.Exception("Cannot set position");
					}
					else buffer = null; // cancel buffered data
				}
				// A target outside the window drops the buffer, so later reads and Position go
				// straight to the wrapped stream.
				baseStream.Position = value;
			}
		}
		public override int Read(byte[] buf, int offset, int count)
		{
			if(buffer != null)
			{
				// Topping up the buffer before copying means a read never copies stale or missing
				// bytes when the buffer is only partly filled.
				FillBuffer();
				int copied = System.Math.Min(count, bufferedCount-bufferPos);
				System.Array.Copy(buffer, bufferPos, buf, offset, copied);
				bufferPos += copied; offset += copied; count -= copied;
				// The buffer is kept if the request was satisfied, or if it was never filled to
				// capacity (the source ended early), so RewindBuffer still works. Only a full,
				// fully consumed buffer is dropped.
				if(bufferedCount < buffer.Length || count == 0) return copied;
				// if we've exhausted our buffer, remove it:
				buffer = null;
				// The rest of the request comes from the wrapped stream, and its count is added to
				// the bytes already copied from the buffer.
				return baseStream.Read(buf, offset, count) + copied;
			}
			else return baseStream.Read(buf, offset, count);
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin) { return baseStream.Seek(offset, origin); }
		public override void SetLength(long length) { baseStream.SetLength(length); }
		public override void Write(byte[] buf, int offset, int count) { baseStream.Write(buf, offset, count); }

		/// <summary>
		/// Must be called before the reads that are to be replayed. A size of zero or less leaves
		/// any earlier buffer and its counters unchanged.
		/// </summary>
		public void EnableBuffer(int bufferSize) { // create a buffer for reading-ahead
			if(bufferSize <= 0) return;
			buffer = new byte[bufferSize]; bufferPos = bufferedCount = 0;
		}
		/// <summary>
		/// Only bytes still in the buffer can be replayed. After Read drops a full buffer, this has
		/// no effect on what is read.
		/// </summary>
		public void RewindBuffer() { bufferPos = 0; } // position back to start
		/// <summary>
		/// Reads at most once per call, so a short read from the wrapped stream leaves the buffer
		/// partly filled until the next call.
		/// </summary>
		private void FillBuffer() { // fills our buffer as much as it can, but never past the end of the stream
			if(buffer != null && bufferedCount < buffer.Length)
			{
				int nread = baseStream.Read(buffer, bufferedCount, buffer.Length - bufferedCount);
				bufferedCount += nread;
			}
		}

		/// <summary>
		/// Clearing baseStream after closing makes a second Close skip the wrapped stream.
		/// </summary>
		public override void Close() { base.Close(); if(baseStream != null) { baseStream.Close(); baseStream = null; } }
	}
	#endregion // Class ReadAheadStream
	#region Class ForwardingStream

	/// <summary>
	/// Passes every Stream member through to the wrapped stream unchanged. A subclass can override
	/// members and still delegate the rest.
	/// </summary>
	internal class ForwardingStream : System.IO.Stream
	{
		private System.IO.Stream innerStream;

		public ForwardingStream(System.IO.Stream sourceStream) { innerStream = sourceStream; }
		public override bool CanRead { get { return innerStream.CanRead; } }
		public override bool CanSeek { get { return innerStream.CanSeek; } }
		public override bool CanWrite { get { return innerStream.CanWrite; } }
		public override void Flush() { innerStream.Flush(); }
		public override long Length { get { return innerStream.Length; } }
		public override long Position { get { return innerStream.Position; } set { innerStream.Position = value; } }
		public override int Read(byte[] buf, int offset, int count) { return innerStream.Read(buf, offset, count); }
		public override long Seek(long offset, System.IO.SeekOrigin origin) { return innerStream.Seek(offset, origin); }
		public override void SetLength(long length) { innerStream.SetLength(length); }
		public override void Write(byte[] buf, int offset, int count) { innerStream.Write(buf, offset, count); }
		/// <summary>
		/// Unlike ReadAheadStream, the inner reference is kept after closing, so each Close call
		/// closes the inner stream again.
		/// </summary>
		public override void Close() { base.Close(); if(innerStream != null) innerStream.Close(); }
	}
	#endregion // Class ForwardingStream
	#region Class ArrayHelper

	internal class ArrayHelper
	{
		public static bool ArrayEquals<T>(T[] a1, T[] a2)
		{
			// Two null arrays count as equal, and one null array never equals another array.
			if(a1 == null && a2 == null) return true;
			if(a1 == null || a2 == null) return false;
			if(a1.Length != a2.Length) return false;
			// object.Equals is used so that null elements compare without throwing and value types
			// compare by their own Equals.
			for(int i = 0; i < a1.Length; i++) if(!object.Equals(a1[i], a2[i])) return false;
			return true;
		}
		public static void Fill<T>(T[] a, T v) { for(int i = 0; i < a.Length; i++) a[i] = v; }
		/// <summary>
		/// from is inclusive and to is exclusive. An out-of-range index throws from the array
		/// access partway through, after earlier slots have been set.
		/// </summary>
		internal static void FillRange<T>(T[] a, int from, int to, T value)
		{
			for(int i = from; i < to; i++) a[i] = value;
		}

		public static T GetLastElement<T>(System.Collections.Generic.IList<T> list)
		{
			// An empty list gives default(T), so for a value type this cannot be told apart from a
			// stored default value.
			if(list.Count > 0) return list[list.Count - 1];
			else return default(T);
		}

		/// <summary>
		/// Same as GetLastElement, but for Asn1Support.ObjectList, returning null when empty.
		/// </summary>
		public static object GetLastObject(Asn1Support.ObjectList list)
		{
			if(list.Count > 0) return list[list.Count - 1];
			else return null;
		}
	}
	#endregion // Class ArrayHelper

	#region Class ListSorter

	internal class ListSorter
	{
		public static void SortList<T>(System.Collections.Generic.IList<T> list, System.Collections.Generic.IComparer<T> comp)
		{
			// Lists of zero or one element are already sorted, and a null list is ignored.
			if(list == null || list.Count <= 1) return;
			System.Collections.Generic.List<T> insList = list as System.Collections.Generic.List<T>;
			if(insList != null)
			{
				// A List<T> is sorted in place by List.Sort, which is not a stable sort, so equal
				// elements may change order.
				insList.Sort(comp); return;
			}
			// Other IList<T> types are copied, sorted, then written back by index, so the caller's
			// list object and type stay the same.
			System.Collections.Generic.List<T> tempList = new System.Collections.Generic.List<T>(list);
			tempList.Sort(comp);
			for(int n=0;n<list.Count;n++) list[n] = tempList[n];
		}
	}
	#endregion // Class ListSorter
	#region Class ListExtensions

	internal static class ListExtensions
	{
		/// <summary>
		/// For a List&lt;T&gt; this uses RemoveRange. Any other list loses the span from its highest
		/// index down, so lower indices do not shift during the loop. If the span runs past Count,
		/// the loop condition fails at once and nothing is removed.
		/// </summary>
		public static void RemoveSpan<T>(this System.Collections.Generic.IList<T> collection, int index, int count)
		{
			if(collection is System.Collections.Generic.List<T>) (collection as System.Collections.Generic.List<T>).RemoveRange(index, count);
			else for(int i = index + count-1; i >= index && i < collection.Count; i--) collection.RemoveAt(i);
		}
		/// <summary>
		/// Unlike RemoveSpan, this throws for a span past Count, following List.RemoveRange.
		/// </summary>
		public static void RemoveListRange<T>(System.Collections.Generic.List<T> collection, int index, int count)
		{
			collection.RemoveRange(index, count);
		}
	}
	#endregion // Class ListExtensions
	#region Class OnceInvoker

	public class OnceInvoker
	{
		/// <summary>
		/// One lock object is shared by all double-checked blocks in this class.
		/// </summary>
		static private object syncRoot = new object();

		static private System.Reflection.MethodInfo targetMethod = null;
		static private volatile int initCount = 0;
		static private volatile int completedState = 0;

		static public bool IsCompleted {
			get {
				if (completedState == 0) {
					// The state is checked again inside the lock so that only one thread changes
					// it after the unlocked check.
					lock (syncRoot) {
						if (completedState == 0) {
							try {
							} finally {
								if (completedState == 0) System.Threading.Interlocked.Decrement (ref completedState);
							}
						}
					}
				}

				if (completedState > 0)
					return true;
				return false;
			}
		}

		static public void RunOnce() {
			// initCount is checked both outside and inside the lock so that only one thread
			// increments it.
			if ((targetMethod == null) && (initCount == 0)) {
				lock (syncRoot) {
					if ((targetMethod == null) && (initCount == 0)) {
						try {
						} finally {
							System.Threading.Interlocked.Increment (ref initCount);
						}
					}
				}
			}

			// The method is invoked as a static method with no arguments.
			if (targetMethod != null) {
				targetMethod.Invoke (null, null);
			}
		}
	}
	#endregion // OnceInvoker
	#region Class PlatformInfo

	public static class PlatformInfo {

		public enum PlatformKind { Windows, macOS, iOS, Android, Linux, NotSureLinuxOrAndroid }

		static private PlatformInfo.PlatformKind platform;
		static private bool isMacCatalyst;

		/// <summary>
		/// The checks run once per process, in the type's static constructor. Windows and OSX are
		/// tested first. isMacCatalyst is only computed in the else branch and stays false on those
		/// two platforms.
		/// </summary>
		static PlatformInfo() {
			if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) {
				platform = PlatformKind.Windows;
			}
			else if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) {
				platform = PlatformKind.macOS;
			}
			else {
				isMacCatalyst = System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Create("MACCATALYST"));
				// Android is tested before OSX, Mac Catalyst, iOS and Linux within this branch.
				if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Create("ANDROID"))) {
					platform = PlatformKind.Android;
				}
				else if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX) || isMacCatalyst) {
					platform = PlatformKind.macOS;
				}
				else if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Create("IOS"))) {
					platform = PlatformKind.iOS;
				}
				else if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux)) {
					platform = PlatformKind.Linux;
				}
			}
		}

		public static bool IsUnknownPlatform() {
			return platform == PlatformKind.NotSureLinuxOrAndroid;
		}

		public static bool IsWindows() {
			return platform == PlatformKind.Windows;
		}

		public static bool IsMacOS() {
			return platform == PlatformKind.macOS;
		}

		public static bool IsMacCatalyst() {
			return isMacCatalyst;
		}

		public static bool IsIOS() {
			return platform == PlatformKind.iOS;
		}

		public static bool IsAndroid() {
			return platform == PlatformKind.Android;
		}

		public static bool IsLinux() {
			return platform == PlatformKind.Linux;
		}

	}
	#endregion
	#region Class SyncExtensions

	internal static class SyncExtensions
	{
		public static void RemoveItems<T>(this System.Collections.Generic.IList<T> collection, int index, int count)
		{
			// Removes at the same index each time, because each removal shifts the following items
			// down. Example: [a,b,c,d] with index 1 and count 2 removes b, then c, leaving [a,d].
			// The loop stops early once the index passes the end of the list.
			for(int i = 0; i < count; i++)
			{
				int removeIndex = index;
				if(removeIndex >= collection.Count) break;
				collection.RemoveAt(removeIndex);
			}
		}

		public static void WaitSync(this System.Threading.Tasks.Task task)
		{
			// Blocks the calling thread until the task ends. GetResult rethrows the task's own
			// exception rather than wrapping it in an AggregateException.
			task.ConfigureAwait(false).GetAwaiter().GetResult();
		}

		public static T WaitSyncResult<T>(this System.Threading.Tasks.Task<T> task)
		{
			return task.ConfigureAwait(false).GetAwaiter().GetResult();
		}

	}
	#endregion // SyncExtensions

	#region Class TextCodec
	/// <summary>
	/// Converts between strings and bytes through TlsHandshake.StringUtil, passing the encoding
	/// name through.
	/// </summary>
	internal class TextCodec
	{
		public static byte[] EncodeText(string source, string encname) { return TlsHandshake.StringUtil._3hh(source, encname); }
		/// <summary>
		/// A null array decodes to an empty string rather than being passed on.
		/// </summary>
		public static string DecodeText(byte[] bytes, string encname) { return (bytes == null) ? "" : TlsHandshake.StringUtil._wf(bytes, encname); }
	}
	#endregion
	#region Class TextBuilder

	/// <summary>
	/// String-type that provides various methods requiring conversion in all host frameworks.
	/// </summary>
	internal class TextBuilder
	{
		/// <summary>
		/// Every operation works on this single StringBuilder, and each Append and Insert method
		/// returns this so calls can be chained.
		/// </summary>
		private System.Text.StringBuilder builder;

		public int Length { // length
			get { return builder.Length; }
			set { builder.Length = value; } // truncates if shorter, pads with '\0' if it's longer than before
		}
		[System.Runtime.CompilerServices.IndexerName("Chars")] public char this[int i] { get { return builder[i]; } }

		internal TextBuilder(byte[] b) : this() { AppendBytes(b); }
		internal TextBuilder(string str) : this() { AppendString(str); }
		internal TextBuilder() { builder = new System.Text.StringBuilder(); }
		internal TextBuilder(int capacity) { builder = new System.Text.StringBuilder(capacity); }

		internal void SetLength(int pLen) { Length = pLen; }
		/// <summary>
		/// StringBuilder.Append(byte) appends the decimal text of the value, so 65 adds "65", not
		/// the character 'A'.
		/// </summary>
		public virtual TextBuilder AppendByte(byte b) { builder.Append(b); return this; }
		/// <summary>
		/// A null object throws, because ToString is called on it directly.
		/// </summary>
		public virtual TextBuilder AppendObject(object o) { return AppendString(o.ToString()); }
		public virtual TextBuilder AppendBuilder(TextBuilder other) { return AppendString(other.ToText()); }
		public virtual TextBuilder AppendBytes(byte[] b) { return AppendByteRange(b, 0, b.Length); }
		/// <summary>
		/// Bytes are turned into characters with the encoding returned by
		/// TlsHandshake.StringUtil._FjH, not appended as numbers.
		/// </summary>
		public virtual TextBuilder AppendByteRange(byte[] bytes, int ind, int count) { builder.Append(TlsHandshake.StringUtil._FjH().GetChars(bytes, ind, count)); return this; }
		public virtual TextBuilder AppendString(string param_str) { builder.Append(param_str); return this; }
		public virtual TextBuilder AppendChar(char c) { builder.Append(c); return this; }
		public virtual TextBuilder AppendChars(char[] c, int start, int count) { builder.Append(c, start, count); return this; }
		/// <summary>
		/// end is exclusive and is turned into a count. Example: RemoveText(2, 5) removes the
		/// characters at 2, 3 and 4.
		/// </summary>
		public virtual TextBuilder RemoveText(int start, int end) { builder.Remove(start, end - start); return this; }
		public char CharAt(int index) { return builder[index]; }
		public void SetCharAt(int index, char value) { builder[index] = value; }

		public virtual byte[] ToBytes() { return TlsHandshake.StringUtil._1wG(ToText()); }
		public string ToText() { return builder.ToString(); }
		public string Substring(int ind, int count) { return builder.ToString(ind, count); }
		/// <summary>
		/// Builds the full string on every call and searches it ordinally, so the result does not
		/// depend on culture.
		/// </summary>
		public int IndexOf2(string value) { return builder.ToString().IndexOf(value, System.StringComparison.Ordinal); }
		public int IndexOfFrom(string value, int startIndex) { return builder.ToString().IndexOf(value, startIndex, System.StringComparison.Ordinal); }
		public TextBuilder ReplaceRange(int startIndex, int endIndex, string replace)
		{
			// An invalid or empty range (startIndex == endIndex) changes nothing, so this cannot
			// be used for a pure insert. Example: ReplaceRange(1, 3, "xy") on "abcd" gives "axyd".
			if(startIndex >= 0 && startIndex < endIndex && endIndex <= builder.Length)
			{
				builder.Remove(startIndex, endIndex - startIndex);
				builder.Insert(startIndex, replace);
			}
			return this;
		}
		public TextBuilder InsertText(int index, string value)
		{
			// A null value inserts the four characters "null" instead of nothing.
			if(value==null) builder.Insert(index, "null");
			else builder.Insert(index, value);
			return this;
		}
		public TextBuilder InsertChars(int index, params char[] value) { builder.Insert(index, value); return this; }
	}
	#endregion // TextBuilder
	#region Class StreamAdapter

	internal class StreamAdapter
	{
		/// <summary>
		/// Shared with subclasses, which may replace it in their constructors. The file adapters do
		/// this after the parameterless base constructor has already set up a MemoryStream.
		/// </summary>
		protected internal System.IO.Stream baseStream;

		internal StreamAdapter(System.IO.Stream stream) { baseStream = stream; }
		internal StreamAdapter() : this(new System.IO.MemoryStream()) { }
		internal StreamAdapter(string str) : this(new System.IO.MemoryStream()) { WriteString(str); }
		internal StreamAdapter(byte[] bytes) : this(new System.IO.MemoryStream()) { WriteBuffer(bytes); }
		/// <summary>
		/// Null-tolerant in both directions: a null adapter gives a null stream, and a null stream
		/// gives a null adapter.
		/// </summary>
		public static System.IO.Stream GetStream(StreamAdapter adapter) { return (adapter==null) ? null : adapter.baseStream; }
		public static StreamAdapter Wrap(System.IO.Stream stream) { return (stream == null) ? null : new StreamAdapter(stream); }

		public virtual bool IsSeekable() { return baseStream.CanSeek; }
		/// <summary>
		/// The remaining length is cut to its low 31 bits so the int is never negative. Example:
		/// 0x100000005 bytes left gives 5.
		/// </summary>
		public virtual int Available() { return (int)((baseStream.Length - baseStream.Position) & 0x7FFFFFFF); }
		public virtual long RemainingLength() { return baseStream.Length - baseStream.Position; }
		/// <summary>
		/// The distance actually moved is measured from the positions before and after, so it can
		/// be less than requested if Seek clamps.
		/// </summary>
		public virtual long SkipBytes(long distance) { long pos = baseStream.Position; return baseStream.Seek(distance, System.IO.SeekOrigin.Current) - pos; }
		public virtual int ReadByte() { return baseStream.ReadByte(); }
		public virtual int ReadBuffer(byte[] buf) { return ReadInto(buf, 0, buf.Length); }
		public virtual int ReadInto(byte[] buf, int offset, int count)
		{
			int nRead = baseStream.Read(buf, offset, count);
			// End of data is reported as -1. A request for zero bytes also returns -1, because the
			// stream's 0 cannot be told apart from end of data.
			return (nRead == 0) ? -1 : nRead;
		}
		public virtual long GetPosition() { return baseStream.Position; }
		public virtual void SetPosition(long pos) { baseStream.Position = pos; }
		public virtual long GetLength() { return baseStream.Length; }
		public virtual System.Threading.Tasks.Task<int> ReadAsync(byte[] buf) { return ReadAsyncRange(buf, 0, buf.Length); }
		public System.Threading.Tasks.Task<int> ReadAsyncRange(byte[] buf, int offset, int count) { return ReadAsyncCore(buf, offset, count, System.Threading.CancellationToken.None); }
		public virtual async System.Threading.Tasks.Task<int> ReadAsyncCore(byte[] buf, int offset, int count, System.Threading.CancellationToken cancelToken)
		{
			int result = await baseStream.ReadAsync(buf, offset, count, cancelToken);
			// Follows the same -1 end-of-data rule as ReadInto.
			return result == 0 ? -1 : result;
		}
		public System.Threading.Tasks.Task WriteAsync(byte[] buf, int offset, int count) { return WriteAsyncCore(buf, offset, count, System.Threading.CancellationToken.None); }
		public virtual System.Threading.Tasks.Task WriteAsyncCore(byte[] buf, int offset, int count, System.Threading.CancellationToken cancelToken) { return baseStream.WriteAsync(buf, offset, count, cancelToken); }
		public System.Threading.Tasks.Task FlushAsync() { return FlushAsyncCore(System.Threading.CancellationToken.None); }
		public virtual System.Threading.Tasks.Task FlushAsyncCore(System.Threading.CancellationToken cancelToken) { return baseStream.FlushAsync(cancelToken); }
		/// <summary>
		/// The string is encoded with TlsHandshake.StringUtil._1wG before its bytes are written.
		/// </summary>
		public virtual void WriteString(string str) { WriteBuffer(TlsHandshake.StringUtil._1wG(str)); }
		public virtual void WriteByte(int b) { baseStream.WriteByte((byte)b); }
		/// <summary>
		/// Only the low 8 bits are written. Example: 0x1234 writes 0x34. WriteChar truncates the
		/// same way.
		/// </summary>
		public virtual void WriteLong(long b) { baseStream.WriteByte((byte)b); }
		public virtual void WriteChar(char c) { baseStream.WriteByte((byte)c); }
		public virtual void WriteBytes(byte[] buf, int offset, int count) { baseStream.Write(buf, offset, count); }
		public virtual void WriteBuffer(byte[] buf) { WriteBytes(buf, 0, buf.Length); }
		/// <summary>
		/// Only a MemoryStream can return its contents; any other stream gives null.
		/// </summary>
		public virtual byte[] ToArray2() { return (baseStream is System.IO.MemoryStream) ? ((System.IO.MemoryStream)baseStream).ToArray() : null; }
		public virtual void Close() { if (baseStream != null) baseStream.Close(); }
		public virtual void Flush() { baseStream.Flush(); }
		public virtual byte[] ReadAllBytes() { // read all bytes of a stream into a byte array
			// A MemoryStream returns its whole content whatever its position. Other streams are
			// read from the current position to the end in 16 KB chunks.
			if(baseStream is System.IO.MemoryStream) return ((System.IO.MemoryStream)baseStream).ToArray();
			using(System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				byte[] buffer = new byte[16384]; int len;
				while((len = baseStream.Read(buffer, 0, buffer.Length)) > 0) ms.Write(buffer, 0, len);
				return ms.ToArray();
			}
		}
	}
	#endregion // Class StreamAdapter
	#region Class StringCharReader
	internal class StringCharReader
	{
		private char[] chars; // the string to be read, as a char array
		private int position; // the current position in the string

		/// <summary>
		/// A null string is read as empty.
		/// </summary>
		public StringCharReader(string s) { chars = s != null ? s.ToCharArray() : (new char[0]); }
		public int GetLength() { return chars.Length; }
		private int ReadChars(char[] c, int i, int i2) // read from string to char array, return how many were read
		{
			// Returns -1 only when nothing is left. A request of 0 before the end returns 0.
			if(position >= chars.Length) return -1; // no more chars to read
			// Clips the count to the characters left. Example: 10 chars, position 8, request 5:
			// copies 2.
			if(position + i2 > chars.Length) i2 = chars.Length - position; // only copy the chars that exist
			System.Array.Copy(chars, position, c, i, i2);
			position += i2; return i2;
		}
		public int ReadBytes(byte[] b, int i, int i2) // read from string to byte array, converting chars to bytes, return how many were read
		{
			char[] readChars = new char[i2];
			i2 = ReadChars(readChars, 0, i2);
			if (i2 == -1) return -1; // no more chars to read
			// Each char keeps only its low 8 bits, so characters above 255 lose their high byte.
			for (int n = 0; n < i2; n++) b[i + n] = (byte)readChars[n];
			return i2;
		}
		public int ReadChar() // read one char from the string as a byte (if any)
		{
			// Masks to 0-255, giving the same truncation as ReadBytes.
			if(position < chars.Length) return chars[position++] & 0xFF; // increment the count immediately
			else return -1;
		}
	}
	#endregion
	#region Class TextStreamAdapter
	internal class TextStreamAdapter : StreamAdapter
	{
		/// <summary>
		/// The parameterless base constructor makes the store a MemoryStream, so ToArray2 never
		/// returns null here.
		/// </summary>
		internal TextStreamAdapter() : base() {}
		public override string ToString() {
			byte[] buf = ToArray2();
			// Decodes all written bytes with the encoding from _FjH, regardless of the stream's
			// position.
			return TlsHandshake.StringUtil._FjH().GetString(buf, 0, buf.Length);
		}
	}
	#endregion // Class TextStreamAdapter
	#region Class ResettableStream

	/// <summary>
	/// With no constructor of its own, it uses StreamAdapter's parameterless constructor, so the
	/// data lives in a MemoryStream.
	/// </summary>
	internal class ResettableStream : StreamAdapter
	{
		public long GetStoredLength() {
			return baseStream.Length;
		}
		public byte[] GetData() {
			return ToArray2();
		}
		public void Reset() {
			// Position is set to 0 before the length is cut to 0, so the store is empty and later
			// writes start at offset 0.
			baseStream.Position = 0; baseStream.SetLength(0);
		}
	}
	#endregion // Class ResettableStream
	#region Class ByteArrayStream

	/// <summary>
	/// Memory stream that takes a byte array (or array slice) to initialize its buffer
	/// </summary>
	internal class ByteArrayStream : StreamAdapter
	{
		/// <summary>
		/// A MemoryStream built over a given array uses that array as its storage and cannot grow
		/// beyond it.
		/// </summary>
		internal ByteArrayStream(byte[] bytes) : base(new System.IO.MemoryStream(bytes)) { }
		internal ByteArrayStream(byte[] bytes, int start, int count) : base(new System.IO.MemoryStream(bytes, start, count)) { }
	}
	#endregion
	#region Class PushbackStream

	/// <summary>
	/// Provides a "push back" implementation of another stream, such that pushed data is
	/// delivered before any further data from the wrapped stream.
	/// </summary>
	/// <remarks>
	/// The wrapped stream will only be read from when no bytes have been pushed.
	/// </remarks>
	internal class PushbackStream : StreamAdapter
	{
		/// <summary>
		/// Pushed bytes occupy pushBuffer[pushStart .. pushStart + pushCount). Pushing more than
		/// the buffer can hold throws from Array.Copy.
		/// </summary>
		private byte[] pushBuffer; // internal buffer holding pushed data
		private int pushStart; // start offset of pushed bytes in pushBuffer
		private int pushCount; // count of pushed bytes in pushBuffer (which start at pushStart)

		internal PushbackStream(StreamAdapter stream) : this(stream, 1024) { }
		/// <summary>
		/// Takes the raw stream out of the given adapter, so overrides on that adapter are not used
		/// when reading through this one.
		/// </summary>
		internal PushbackStream(StreamAdapter stream, int bufCap) : base(StreamAdapter.GetStream(stream))
		{
			pushBuffer = new byte[bufCap];
			pushStart = 0; pushCount = 0;
		}
		public override int ReadByte()
		{
			return (pushCount > 0) ? ReadPushedByte() : base.ReadByte();
		}
		public override int ReadInto(byte[] buf, int offset, int count)
		{
			// A read while bytes are pushed returns only pushed bytes, even if fewer than
			// requested. The wrapped stream is read on the next call.
			return (pushCount > 0) ? ReadPushed(buf, offset, count) : base.ReadInto(buf, offset, count);
		}
		public override async System.Threading.Tasks.Task<int> ReadAsyncCore(byte[] buf, int offset, int count, System.Threading.CancellationToken cancelToken)
		{
			// Pushed bytes are returned synchronously without awaiting, using the same rule as
			// ReadInto.
			if(pushCount > 0) return ReadPushed(buf, offset, count);
			return await base.ReadAsyncCore(buf, offset, count, cancelToken);
		}
		public override int Available()
		{
			return pushCount + base.Available();
		}

		private int ReadPushedByte()
		{
			pushCount--;
			// The byte is returned as 0-255, so it cannot be confused with -1 for end of data.
			return pushBuffer[pushStart++];
		}
		private int ReadPushed(byte[] dest, int dOff, int count)
		{
			count = System.Math.Min(pushCount, count);
			System.Array.Copy(pushBuffer, pushStart, dest, dOff, count);
			pushStart += count; pushCount -= count;
			return count;
		}

		public int UnreadByte(int b) // "Unget" - push data back onto the front of the stream
		{
			// Returns the value passed in, not the number of bytes pushed.
			Unread(new byte[] { (byte)b });
			return b;
		}
		public int Unread(byte[] buf)
		{
			return UnreadRange(buf, 0, buf.Length);
		}
		public int UnreadRange(byte[] buf, int offset, int count)
		{
			// purge read portion of buf if necessary
			System.Array.Copy(pushBuffer, pushStart, pushBuffer, 0, pushCount); pushStart = 0;
			// New bytes are appended after bytes already pushed, so they are read after them.
			// Example: pushing [1,2], then [3], reads 1, 2, 3.
			System.Array.Copy(buf, offset, pushBuffer, pushCount, count);
			pushCount += count;
			return count;
		}
	}
	#endregion // Class PushbackStream

	#region Class FileReadAdapter

	/// <summary>
	/// A FileStream that always opens for reading. Its constructors wrap any FileStream exceptions in an IOException.
	/// </summary>
	internal class FileReadAdapter : StreamAdapter
	{
		/// <summary>
		/// Converts the LocalFile to a path with _Maf, then opens it.
		/// </summary>
		internal FileReadAdapter(LocalFile path) : this(path._Maf()) {}

		internal FileReadAdapter(string path)
		{
			try {
				// Opens an existing file for reading, with FileShare.ReadWrite so other handles
				// may read or write it. IOExceptions pass through unchanged. Any other exception
				// becomes an IOException that keeps its message and inner exception.
				baseStream = LocalFile._Rzc(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			} catch(System.IO.IOException) { throw; } catch(System.Exception ex) { throw new System.IO.IOException(ex.Message, ex); }
		}
	}
	#endregion // Class FileReadAdapter
	#region Class FileWriteAdapter

	/// <summary>
	/// A FileStream that always opens for writing. Its constructors wrap any exceptions in an IOException.
	/// </summary>
	internal class FileWriteAdapter : StreamAdapter
	{
		/// <summary>
		/// This overload gets its path from _1XF, while the append overload below uses _Maf.
		/// </summary>
		internal FileWriteAdapter(LocalFile path) : this(path._1XF(), false) { }
		internal FileWriteAdapter(LocalFile path, bool append) : this(path._Maf(), append) { }
		internal FileWriteAdapter(string path) : this(path, false) { }
		/// <summary>
		/// By default the file is opened with FileShare.None, so no other handle can open it while
		/// it is written.
		/// </summary>
		internal FileWriteAdapter(string path, bool append) : this(path, append, System.IO.FileShare.None) { }
		internal FileWriteAdapter(string path, bool append, System.IO.FileShare share)
		{
			try {
				// Append adds to the end of the file. Otherwise Create truncates an existing file
				// or makes a new one. Here every exception is wrapped, IOException included.
				baseStream = LocalFile._Rzc(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch (System.Exception ex) { throw new System.IO.IOException(ex.Message, ex); }
		}
	}
	#endregion // Class FileWriteAdapter

	#region Class ByteSourceStream

	/// <summary>
	/// A basic read-only implementation of Stream that reads through a single-byte source method.
	/// </summary>
	/// <remarks>
	/// Seeking, positioning and writing are not implemented.
	/// </remarks>
	internal class ByteSourceStream : System.IO.Stream
	{
		/// <summary>
		/// Only reading is supported; Position, Seek, SetLength and Write throw
		/// NotImplementedException.
		/// </summary>
		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }

		public override void Flush() { }
		public override long Length { get { return GetSourceLength(); } }
		public override long Position { get { throw new System.NotImplementedException(); } set { throw new System.NotImplementedException(); } }
		/// <summary>
		/// An empty request returns 0. If the source ends on the very first byte, this returns 0.
		/// Once at least one byte has been stored, reaching the end of the source or an IOException
		/// ends the loop and returns the count so far. An IOException on the first byte still
		/// reaches the caller.
		/// </summary>
		public override int Read(byte[] buf, int offset, int count)
		{
			// Argument checks run before any byte is taken from the source, so bad arguments
			// consume nothing.
			if(buf == null) throw new System.NullReferenceException();
			if(offset < 0 || count < 0 || count > buf.Length - offset)
				throw new System.IndexOutOfRangeException();
			if(count == 0) return 0;

			int n = ReadSourceByte();
			// End of data on the first byte gives 0, the Stream convention, not -1.
			if(n == -1) return 0;
			buf[offset] = (byte)n;

			int i = 1;
			try {
				for(; i < count; i++) {
					n = ReadSourceByte();
					if(n == -1) break;
					buf[offset + i] = (byte)n;
				}
			}
			catch(System.IO.IOException) { }

			return i;
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new System.NotImplementedException(); }
		public override void SetLength(long length) { throw new System.NotImplementedException(); }
		public override void Write(byte[] buf, int offset, int count) { throw new System.NotImplementedException(); }

		/// <summary>
		/// Subclasses override these. The defaults report length 0 and yield byte 0 forever, never
		/// -1.
		/// </summary>
		public virtual int GetSourceLength() { return 0; }
		public virtual int ReadSourceByte() { return 0; }
		public override int ReadByte() { return ReadSourceByte(); }
	}
	#endregion // ByteSourceStream
}

namespace nsoftware.IPWorks
{
	#region CalDAV Event Args

	/// <summary>
	/// Public properties are read-only. The underscore fields and Charset are internal, so code in
	/// the same assembly fills them before raising the event.
	/// </summary>
	public class CalDAVConnectedEventArgs : System.EventArgs {
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode;
		public string Description { get { return _Description; } }
		internal string _Description;
		internal string Charset; // application charset

		public 
	CalDAVConnectedEventArgs() {}
	}

	public class CalDAVConnectionStatusEventArgs : System.EventArgs {
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		internal string _ConnectionEvent;
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode;
		public string Description { get { return _Description; } }
		internal string _Description;
		internal string Charset; // application charset

		public 
	CalDAVConnectionStatusEventArgs() {}
	}

	public class CalDAVDisconnectedEventArgs : System.EventArgs {
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode;
		public string Description { get { return _Description; } }
		internal string _Description;
		internal string Charset; // application charset

		public 
	CalDAVDisconnectedEventArgs() {}
	}

	public class CalDAVEndTransferEventArgs : System.EventArgs {
		/// <summary>
		/// Exposes the internal _Direction value as it was set.
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;
		internal string Charset; // application charset

		public 
	CalDAVEndTransferEventArgs() {}
	}
	#endregion
}
