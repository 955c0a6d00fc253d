/*
 * A growable byte store that keeps a backing array plus a logical length, where only the first
 * length bytes count as content. Appends, inserts and replacements route through EnsureCapacity,
 * which grows the array by a quarter or by doubling and can force a garbage collection. Static
 * search and compare helpers work on plain arrays, and the instance search methods apply them to
 * the live range. Text is read and written through encodingName, which WithEncoding sets and which
 * starts as the platform default encoding's web name.
 */
using System;

namespace TlsHandshake {
  internal partial class ByteBuffer {
    public void SetCollectOnGrow(bool enabled)
    {
      collectOnGrow = enabled;
    }
    public void SetGrowByDoubling(bool enabled)
    {
      growByDoubling = enabled;
    }
    /// <summary>
    /// When set, EnsureCapacity grows by repeated doubling of the current size instead of adding a
    /// quarter of the needed size.
    /// </summary>
    private bool growByDoubling;
    /// <summary>
    /// Charset name used by SetText, AppendText, GetStringRange and ToStringWithEncoding;
    /// ToStringDefault ignores it.
    /// </summary>
    private string encodingName = StringUtil.GetDefaultEncoding().WebName;
    /// <summary>
    /// Bytes at index length and beyond are left over from earlier content and have no meaning.
    /// </summary>
    private byte[] buffer;
    private int length;
    /// <summary>
    /// Size that ResetBuffer and SetCapacity restore the array to.
    /// </summary>
    private int initialCapacity;
    /// <summary>
    /// When set, every growth of the array is followed by GC.Collect.
    /// </summary>
    private bool collectOnGrow;
    internal ByteBuffer() : this(256)
    {
    }
    internal ByteBuffer(string text) : this(StringUtil.EncodeDefault(text))
    {
    }
    internal ByteBuffer(byte[] data) : this(data, 0, data.Length)
    {
    }
    /// <summary>
    /// Starts with a 256-byte array; SetContent then copies into it or replaces it if count does
    /// not fit.
    /// </summary>
    internal ByteBuffer(byte[] data, int offset, int count) : this(256)
    {
      SetContent(data, offset, count);
    }
    internal ByteBuffer(int capacity)
    {
      buffer = new byte[capacity];
      initialCapacity = capacity;
    }
    public ByteBuffer WithEncoding(string name)
    {
      encodingName = name;
      return this;
    }
    /// <summary>
    /// Empties the content and reallocates only when the array has grown or shrunk away from
    /// initialCapacity.
    /// </summary>
    public void ResetBuffer()
    {
      length = 0;
      if (buffer.Length != initialCapacity)
        buffer = new byte[initialCapacity];
    }
    /// <summary>
    /// Empties the content but keeps the current array and its size.
    /// </summary>
    public void ResetLength()
    {
      length = 0;
    }
    public void SetCapacity(int capacity)
    {
      initialCapacity = capacity;
      ResetBuffer();
    }
    /// <summary>
    /// Copies into the existing array only when it is strictly larger than count; otherwise the
    /// array is replaced by the one CopyRange returns. The length is set to count either way.
    /// </summary>
    public ByteBuffer SetContent(byte[] data, int offset, int count)
    {
      if (buffer.Length > count)
        Buffer.BlockCopy(data, offset, buffer, 0, count);
      else
        buffer = StringUtil.CopyRange(data, offset, count);
      length = count;
      return this;
    }
    public ByteBuffer SetContentBytes(byte[] data, int count)
    {
      return SetContent(data, 0, count);
    }
    public ByteBuffer SetAllContent(byte[] data)
    {
      return SetContentBytes(data, data.Length);
    }
    public ByteBuffer SetText(string text)
    {
      return SetAllContent(StringUtil.EncodeInCharset(text, encodingName));
    }
    /// <summary>
    /// Takes the caller's array as the store without copying, so later in-place writes are visible
    /// to the caller. A null array gives length 0.
    /// </summary>
    public ByteBuffer AttachBuffer(byte[] data)
    {
      buffer = data;
      length = (data == null) ? 0 :  data.Length;
      return this;
    }
    public ByteBuffer SetOrAppend(byte[] data)
    {
      if (length != 0)
        return AppendBytes(data);
      return SetAllContent(data);
    }
    /// <summary>
    /// AppendRange takes an exclusive end index rather than a count, so offset + count is passed.
    /// </summary>
    public ByteBuffer SetOrAppendRange(byte[] data, int offset, int count)
    {
      if (length != 0)
        return AppendRange(data, offset, offset + count);
      return SetContent(data, offset, count);
    }
    public ByteBuffer AppendBuffer(ByteBuffer other)
    {
      AppendBytes(other.ToArray());
      return this;
    }
    public ByteBuffer AppendText(string text)
    {
      return AppendBytes(StringUtil.EncodeInCharset(text, encodingName));
    }
    public ByteBuffer AppendBytes(byte[] data)
    {
      return AppendRange(data, 0, data.Length);
    }
    /// <summary>
    /// end is exclusive. A null data array is ignored, and the buffer is returned unchanged.
    /// </summary>
    public ByteBuffer AppendRange(byte[] data, int start, int end)
    {
      if (data != null)
      {
        int count = end - start;
        EnsureCapacity(count);
        Buffer.BlockCopy(data, start, buffer, length, count);
        length += count;
      }
      return this;
    }
    public ByteBuffer AppendInt32(int value)
    {
      return AppendBytes(StringUtil.Int32ToBytes(value));
    }
    public ByteBuffer AppendNumber(int value, int size)
    {
      return AppendBytes(StringUtil.NumberToBytes(value, size));
    }
    public ByteBuffer AppendInt64(long value)
    {
      return AppendBytes(StringUtil.Int64ToBytes(value, 8));
    }
    public ByteBuffer AppendByte(byte value)
    {
      EnsureCapacity(1);
      buffer[length++] = value;
      return this;
    }
    /// <summary>
    /// Removes [start, end) by shifting the tail left. For example, with length 10, RemoveRange(2,
    /// 5) moves bytes 5..9 to 2..6 and leaves length 7. Empty or out-of-range spans are ignored.
    /// </summary>
    public ByteBuffer RemoveRange(int start, int end)
    {
      if (0 <= start && start < end && end <= length)
      {
        Buffer.BlockCopy(buffer, end, buffer, start, length - end);
        length -= (end - start);
      }
      return this;
    }
    /// <summary>
    /// Appends first so that the array grows and the length covers the new bytes, then moves the
    /// old tail right and writes data at position. For "abcd" with "XY" at 1, the steps give
    /// "abcdXY", then "abcbcd", then "aXYbcd". A position outside the new length leaves data
    /// appended at the end.
    /// </summary>
    public ByteBuffer InsertBytes(byte[] data, int position)
    {
      int oldLength = length;
      AppendBytes(data);
      if (0 <= position && position < length)
      {
        Buffer.BlockCopy(buffer, position, buffer, position + data.Length, oldLength - position);
        Buffer.BlockCopy(data, 0, buffer, position, data.Length);
      }
      return this;
    }
    public ByteBuffer RemoveFrom(int start)
    {
      return RemoveRange(start, length);
    }
    /// <summary>
    /// Each search resumes after the inserted replacement, so a replacement that contains find is
    /// not matched again. EnsureCapacity is given a negative delta when the replacement is shorter,
    /// and then it does not grow. A start outside [0, length) or an empty find leaves the content
    /// unchanged.
    /// </summary>
    public ByteBuffer ReplaceAllFrom(byte[] find, byte[] replacement, int start)
    {
      if (0 <= start && start < length)
      {
        int found;
        while ((found = IndexOfFrom(find, start)) != -1)
        {
          int oldEnd = found + find.Length;
          int newEnd = found + replacement.Length;
          int delta = newEnd - oldEnd;
          EnsureCapacity(delta);
          Buffer.BlockCopy(buffer, oldEnd, buffer, newEnd, length - oldEnd);
          Buffer.BlockCopy(replacement, 0, buffer, found, replacement.Length);
          // Replacing "ab" with "xyz" in "abab" gives delta 1: the first pass yields "xyzab" and
          // the next search starts at 3.
          start = found + replacement.Length;
          length += delta;
        }
      }
      return this;
    }
    public ByteBuffer ReplaceAll(byte[] find, byte[] replacement)
    {
      return ReplaceAllFrom(find, replacement, 0);
    }
    /// <summary>
    /// With extra 20 at length 250, needed is 270, and the default growth allocates 270 + 67 = 337.
    /// Doubling from 256 gives 512 instead. An empty array starts doubling from needed.
    /// </summary>
    private void EnsureCapacity(int extra)
    {
      int needed = length + extra;
      if (buffer.Length < needed)
      {
        int newSize = needed + (needed/4);
        if (growByDoubling)
        {
          newSize = buffer.Length > 0 ? buffer.Length : needed;
          while (newSize < needed)
            newSize *= 2;
        }
        byte[] grown = new byte[newSize];
        Buffer.BlockCopy(buffer, 0, grown, 0, length);
         buffer = grown;
        if (collectOnGrow)
          GC.Collect();
      }
    }
    public bool StartsWith(byte[] prefix)
    {
      if (length < prefix.Length)
        return false;
      for (int i = 0; i < prefix.Length; i++)
        if (buffer[i] != prefix[i])
          return false;
      return true;
    }

    public static bool HasPrefix(byte[] data, byte[] prefix)
    {
      if (data.Length < prefix.Length)
        return false;
      for (int i = 0; i < prefix.Length; i++)
        if (data[i] != prefix[i])
          return false;
      return true;
    }
    /// <summary>
    /// Compares from the last byte backwards; i counts positions from the end.
    /// </summary>
    public static bool HasSuffix(byte[] data, byte[] suffix)
    {
      if (data.Length < suffix.Length)
        return false;
      for (int i = 1; i <= suffix.Length; i++)
        if (data[data.Length - i] != suffix[suffix.Length - i])
          return false;
      return true;
    }

    public static int FindIndex(byte[] data, byte[] pattern, int start)
    {
      return IndexOfInRange(data, pattern, start, data.Length);
    }
    /// <summary>
    /// end is exclusive, and limit is the first start index too late for a full match. For end 10
    /// and a 3-byte pattern, starts 0..7 are tried. An empty pattern always gives -1.
    /// </summary>
    public static int IndexOfInRange(byte[] data, byte[] pattern, int start, int end)
    {
      int limit = end - pattern.Length + 1;
      if (pattern.Length == 0 || limit < 0)
        return -1;
      byte first = pattern[0];
      for (int i = start; i < limit; i++)
        if (data[i] == first)
        {
          int j = 1;
          for (; j < pattern.Length; j++)
            if (data[i + j] != pattern[j])
              break;
          if (j == pattern.Length)
            return i;
        }
      return -1;
    }
    public static int IndexOf(byte[] data, byte[] pattern)
    {
      return IndexOfInRange(data, pattern, 0, data.Length);
    }
    public int IndexOfFrom(byte[] pattern, int start)
    {
      return IndexOfInRange(buffer, pattern, start, length);
    }
    public int IndexOfInSpan(byte[] pattern, int start, int end)
    {
      return IndexOfInRange(buffer, pattern, start, end);
    }
    public int IndexOfInBuffer(byte[] pattern)
    {
      return IndexOfInRange(buffer, pattern, 0, length);
    }
    /// <summary>
    /// start is the last index a match may reach; it is moved back by pattern.Length - 1 to become
    /// the last candidate start. stop is exclusive, so -1 lets index 0 match.
    /// </summary>
    public static int LastIndexOfRange(byte[] data, byte[] pattern, int start, int stop)
    {
      start -= (pattern.Length - 1);
      if (start < 0)
        return -1;
      byte first = pattern[0];
      for (int i = start ; i > stop; i--)
        if (data[i] == first)
        {
          int j = 1;
          for (; j < pattern.Length; j++)
            if (data[i + j] != pattern[j])
              break;
          if (j == pattern.Length)
            return i;
        }
      return -1;
    }
    public static int LastIndexOf(byte[] data, byte[] pattern)
    {
      return LastIndexOfRange(data, pattern, data.Length - 1, -1);
    }
    public int LastIndexOfFrom(byte[] pattern, int start)
    {
      return LastIndexOfRange(buffer, pattern, start, -1);
    }
    public int LastIndexOfInBuffer(byte[] pattern)
    {
      return LastIndexOfRange(buffer, pattern, length - 1, -1);
    }
    /// <summary>
    /// Writes the most significant byte first, so 0x01020304 becomes 01 02 03 04. It writes in
    /// place and neither grows the array nor changes length.
    /// </summary>
    public void WriteInt32BigEndian(int offset, int value)
    {
      buffer[offset + 3] = (byte) (value & 0xff);
      buffer[offset + 2] = (byte) ((value >> 8) & 0xff);
      buffer[offset + 1] = (byte) ((value >> 16) & 0xff);
      buffer[offset] = (byte) ((value >> 24) & 0xff);
    }
    /// <summary>
    /// Assembles the four bytes most significant first in a long, then narrows back to int, so the
    /// high bit of the first byte sets the sign.
    /// </summary>
    public int ReadInt32BigEndian(int offset)
    {
      return (int) (((((long)
        (buffer[offset] & 0xff) << 8 |
        (long) (buffer[offset + 1] & 0xff)) << 8 |
        (long) (buffer[offset + 2] & 0xff)) << 8) |
        (long) (buffer[offset + 3] & 0xff));
    }
    public byte ByteAt(int index)
    {
      return buffer[index];
    }
    /// <summary>
    /// Returns a copy of exactly the content, unlike GetBuffer, which exposes the backing array
    /// including the stale bytes past length.
    /// </summary>
    public byte[] ToArray()
    {
      byte[] result = new byte[length];
      Buffer.BlockCopy(buffer, 0, result, 0, length);
      return result;
    }
    public byte[] GetRange(int start, int end)
    {
      byte[] result = new byte[end - start];
      Buffer.BlockCopy(buffer, start, result, 0, end - start);
      return result;
    }
    public byte[] GetRangeFrom(int start)
    {
      return GetRange(start, length);
    }
    public int GetLength()
    {
      return length;
    }
    public byte[] GetBuffer()
    {
      return buffer;
    }
    public static bool ArrayEquals(byte[] first, byte[] second)
    {
      if (first == null || second == null || first.Length != second.Length)
        return false;
      for (int i = 0; i < first.Length; i++)
        if (first[i] != second[i])
          return false;
      return true;
    }

    /// <summary>
    /// Negative offsets are clamped to 0. Returns false if either array lacks count bytes after its
    /// offset.
    /// </summary>
    public static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
    {
      if (first == null || second == null)
        return false;
      if (firstOffset < 0) firstOffset = 0;
      if (secondOffset < 0) secondOffset = 0;
      if (first.Length - firstOffset < count || second.Length - secondOffset < count)
        return false;
      for (int i = 0; i < count; i++)
        if (first[firstOffset + i] != second[secondOffset + i])
          return false;
      return true;
    }

    /// <summary>
    /// Returns the index of the first candidate that is byte-for-byte equal to data. Null
    /// candidates never match.
    /// </summary>
    public static int FindMatchingIndex(byte[] data, byte[][] candidates)
    {
      for (int i = 0; i < candidates.Length; i++)
        if (ArrayEquals(data, candidates[i]))
          return i;
      return -1;
    }
    public string ToStringDefault()
    {
      return StringUtil.DecodeDefaultRange(buffer, 0, length);
    }
    public string GetStringRange(int start, int end)
    {
      return StringUtil.DecodeRangeInCharset(buffer, start, end - start, encodingName);
    }
    public string ToStringWithEncoding()
    {
      return StringUtil.DecodeRangeInCharset(buffer, 0, length, encodingName);
    }
  }
}
