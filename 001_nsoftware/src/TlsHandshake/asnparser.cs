/*
 * Reads ASN.1 BER/DER data from a byte array by moving a forward-only position through it. Begin
 * calls read a header and push an AsnElement2 onto a linked stack. Every byte read after that is
 * added to the Consumed count of that element and its ancestors, which is how HasMoreChildren
 * knows when a definite-length element is finished; indefinite-length elements stop at a 00 00
 * pair instead. Each typed Read method consumes one whole element, while the peek helpers,
 * MeasureElement and HasCompleteElement look ahead without moving. BeginRawData/EndRawData pairs,
 * which may nest, collect a copy of every byte read between them.
 */
using System;
using System.Text;

namespace TlsHandshake
{
internal class AsnParser : CancellableBase
{
    /// <summary>
    /// Index in _data of the next byte to read.
    /// </summary>
    private int _offset;
    /// <summary>
    /// Exclusive end of readable data; Reset sets it to the array length.
    /// </summary>
    private int _end;
    private AsnElement2 _current;
    /// <summary>
    /// Start positions in _rawBuffer, one per open BeginRawData, innermost last.
    /// </summary>
    private int[] _rawMarks;
    /// <summary>
    /// Copy of the bytes read while any raw capture is open; null when none is open.
    /// </summary>
    private ByteBuffer _rawBuffer;
    private byte[] _data = LicenseChecker.Empty;

    /// <summary>
    /// A null array is replaced so that Remaining() works on empty input; reading starts at 0.
    /// </summary>
    public AsnParser(byte[] data)
    {
        if (data == null)
        {
            data = LicenseChecker.Empty;
        }
        Reset(data, 0);
    }

    public AsnParser(byte[] data, int offset)
    {
        Reset(data, offset);
    }

    /// <summary>
    /// Throws when fewer than count bytes lie between the position and the end; every peek and read
    /// goes through this check.
    /// </summary>
    private void EnsureAvailable(int count)
    {
        if (Remaining() < count)
        {
            throw new MailException(447, "CAsnParser: no more ASN.1 data to read.");
        }
    }

    private int Remaining()
    {
        return _end - _offset;
    }

    private int PeekByte()
    {
        return PeekBytes(1)[0] & 0xff;
    }

    private byte[] PeekBytes(int count)
    {
        return PeekBytesAt(0, count);
    }

    /// <summary>
    /// Returns count bytes beginning start bytes past the position, without moving the position or
    /// counting the bytes.
    /// </summary>
    private byte[] PeekBytesAt(int start, int count)
    {
        EnsureAvailable(start + count);
        return StringUtil.SubArray(_data, _offset + start, count);
    }

    /// <summary>
    /// If start is at or past the end, returns LicenseChecker.Empty; otherwise count is cut to the
    /// bytes available, so a short tail does not throw.
    /// </summary>
    private byte[] PeekUpTo(int start, int count)
    {
        if (start >= Remaining())
        {
            return LicenseChecker.Empty;
        }
        if (start + count > Remaining())
        {
            count = Remaining() - start;
        }
        return PeekBytesAt(start, count);
    }

    /// <summary>
    /// Works out, without reading, the header, content and trailer sizes of the element that begins
    /// start bytes ahead; the int[1] arrays act as out parameters. In short form, 04 03 gives
    /// header 2 and content 3. In long form, 04 82 01 2C gives header 4 and content 300. In the
    /// indefinite case contentLength is only added to, so callers must pass it zeroed.
    /// </summary>
    private void MeasureElement(int start, int[] headerLength, int[] contentLength, int[] trailerLength)
    {
        byte[] header = PeekBytesAt(start, 2);
        int lengthByte = header[1] & 0xff;
        if (lengthByte < 128)
        {
            headerLength[0] = 2;
            trailerLength[0] = 0;
            contentLength[0] = lengthByte;
            return;
        }
        int lengthBytes = lengthByte & 0x7f;
        // Length byte 0x80 means indefinite length, and the closing 00 00 pair counts as a trailer
        // of 2.
        if (lengthBytes == 0)
        {
            headerLength[0] = 2;
            trailerLength[0] = 2;
            // Constructed: measures each child recursively and adds its full size until the next
            // two bytes are 00 00, so a 00 00 inside a child's content is not mistaken for the
            // end.
            if ((header[0] & 0x20) == 32)
            {
                var childStart = start + 2;
                var marker = PeekBytesAt(childStart, 2);
                var childHeader = new int[1];
                var childContent = new int[1];
                var childTrailer = new int[1];
                while (marker[0] != 0 || marker[1] != 0)
                {
                    childHeader[0] = 0;
                    childContent[0] = 0;
                    childTrailer[0] = 0;
                    MeasureElement(childStart, childHeader, childContent, childTrailer);
                    var childSize = childHeader[0] + childContent[0] + childTrailer[0];
                    contentLength[0] += childSize;
                    childStart += childSize;
                    marker = PeekBytesAt(childStart, 2);
                }
                return;
            }
            // Primitive: scans the content for the first 00 00 pair in windows of up to 128 bytes.
            // For content 41 00 00 the scan stops at i = 1, so the content length is 1.
            var scanStart = start + 2;
            var chunk = PeekUpTo(scanStart, 128);
            bool found = false;
            while (!found)
            {
                for (var i = 0; i < chunk.Length - 1; i++)
                {
                    if (chunk[i] == 0 && chunk[i + 1] == 0)
                    {
                        contentLength[0] += i;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    if (chunk.Length < 2)
                    {
                        throw new MailException(447, "CAsnParser: no more ASN.1 data to read.");
                    }
                    contentLength[0] += chunk.Length - 1;
                    // Advances by one less than the window so that a pair split across two windows
                    // is still found; a window shorter than 2 bytes means the data ended without a
                    // marker.
                    scanStart += chunk.Length - 1;
                    chunk = PeekUpTo(scanStart, 128);
                }
            }
            return;
        }
        // Lengths of more than 4 bytes cannot fit the int result and are refused.
        if (lengthBytes > 4)
        {
            throw new MailException(446, "CAsnParser: Element is too long.");
        }
        header = PeekBytesAt(start, 2 + lengthBytes);
        lengthByte = StringUtil.ReadBigEndian(header, 2, lengthBytes);
        headerLength[0] = 2 + lengthBytes;
        trailerLength[0] = 0;
        contentLength[0] = lengthByte;
    }

    /// <summary>
    /// Total size of the next element, including header and trailer.
    /// </summary>
    private int GetElementSize()
    {
        var headerLength = new int[1];
        var contentLength = new int[1];
        var trailerLength = new int[1];
        MeasureElement(0, headerLength, contentLength, trailerLength);
        return headerLength[0] + contentLength[0] + trailerLength[0];
    }

    private void Skip(int count)
    {
        ReadBytes(count);
    }

    private int ReadByte()
    {
        return ReadBytes(1)[0] & 0xff;
    }

    /// <summary>
    /// The only method that moves the position. It charges the bytes to every open element and
    /// copies them into the raw capture when one is open.
    /// </summary>
    private byte[] ReadBytes(int count)
    {
        EnsureAvailable(count);
        var bytes = StringUtil.SubArray(_data, _offset, count);
        _offset += count;
        AddConsumed(count);
        if (_rawBuffer != null)
        {
            _rawBuffer.AppendBytes(bytes);
        }
        return bytes;
    }

    /// <summary>
    /// Reads from the position up to the first 00 00 pair, consumes the pair as well, and returns
    /// only the bytes before it; throws if no pair appears before the end.
    /// </summary>
    private byte[] ReadUntilEndOfContents()
    {
        for (int i = _offset; i < _end - 1; i++)
        {
            if (_data[i] == 0 && _data[i + 1] == 0)
            {
                var bytes = ReadBytes(i - _offset);
                Skip(2);
                return bytes;
            }
        }
        throw new MailException(446, "CAsnParser: Can not find the 0x00, 0x00.");
    }

    /// <summary>
    /// Charges count bytes to the current element and all its ancestors; with no element open, the
    /// bytes are not counted.
    /// </summary>
    private void AddConsumed(int count)
    {
        for (var element = _current; element != null; element = element.Previous)
        {
            element.Consumed += count;
        }
    }

    private AsnElement2 PushElement()
    {
        var element = new AsnElement2();
        if (_current == null)
        {
            _current = element;
        }
        else
        {
            _current.Next = element;
            element.Previous = _current;
            _current = element;
        }
        return element;
    }

    private AsnElement2 PopElement()
    {
        if (_current == null)
        {
            throw new MailException(446, "CAsnParser: no more element to pop.");
        }
        var element = _current;
        _current = _current.Previous;
        if (_current != null)
        {
            _current.Next = null;
        }
        return element;
    }

    /// <summary>
    /// Replaces the data and position only; open elements and any raw capture are left as they
    /// were.
    /// </summary>
    public void Reset(byte[] data, int offset)
    {
        _data = data;
        _offset = offset;
        _end = data.Length;
    }

    /// <summary>
    /// Tells whether enough bytes are present to start reading the next element, treating any
    /// exception as false. A constructed tag needs only its header, since its children are read one
    /// by one; a primitive needs the whole element. When fewer than 2 bytes remain, it still
    /// returns true if the current definite-length element has no children left.
    /// </summary>
    public bool HasCompleteElement()
    {
        try
        {
            if (Remaining() >= 2)
            {
                if ((PeekTag() & 0x20) == 32)
                {
                    var header = PeekUpTo(0, 6);
                    int lengthByte = header[1] & 0xff;
                    // A long-form length whose length bytes have not all arrived: for 30 82 01,
                    // only one of the two length bytes is present, so the header is incomplete.
                    if ((lengthByte & 0x80) > 0 && (lengthByte & 0x7f) > header.Length - 2)
                    {
                        return false;
                    }
                    return true;
                }
                int size = GetElementSize();
                if (Remaining() >= size)
                {
                    return true;
                }
            }
            if (_current != null && !_current.IsIndefinite() && !HasMoreChildren())
            {
                return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }

    public int Position()
    {
        return _offset;
    }

    /// <summary>
    /// The first call creates the buffer with a mark at 0. Nested calls push a mark at the current
    /// buffer length, so each EndRawData returns only what its own pair read. Only bytes consumed
    /// by reads are captured, not peeked bytes.
    /// </summary>
    public void BeginRawData()
    {
        if (_rawBuffer == null)
        {
            _rawBuffer = new ByteBuffer();
            _rawMarks = new int[1];
            return;
        }
        var marks = new int[_rawMarks.Length + 1];
        for (int i = 0; i < _rawMarks.Length; i++)
        {
            marks[i] = _rawMarks[i];
        }
        marks[_rawMarks.Length] = _rawBuffer.GetLength();
        _rawMarks = marks;
    }

    /// <summary>
    /// Returns the bytes captured since the matching BeginRawData and pops its mark. The bytes stay
    /// in the buffer for enclosing pairs, and the buffer is dropped when the outermost pair closes.
    /// </summary>
    public byte[] EndRawData()
    {
        if (_rawBuffer == null)
        {
            throw new MailException(446, "CAsnParser: beginRawData() is missing.");
        }
        int mark = _rawMarks[_rawMarks.Length - 1];
        var raw = _rawBuffer.GetRangeFrom(mark);
        var marks = new int[_rawMarks.Length - 1];
        for (int i = 0; i < _rawMarks.Length - 1; i++)
        {
            marks[i] = _rawMarks[i];
        }
        _rawMarks = marks;
        if (_rawMarks.Length == 0)
        {
            _rawMarks = null;
            _rawBuffer = null;
        }
        return raw;
    }

    /// <summary>
    /// Peeks the tag number of a context-class or private-class tag without consuming anything;
    /// tags with the high bit clear give -1. Low five bits below 31 are the number itself. The
    /// value 31 means the number follows in up to 4 base-128 bytes: for BF 81 05, 0x81 gives 1 and
    /// continues, then 0x05 gives 1*128+5 = 133.
    /// </summary>
    public int ReadTagNumber()
    {
        if ((PeekByte() & 0x80) == 0)
        {
            return -1;
        }
        int number = PeekByte() & 0x1f;
        if (number < 31)
        {
            return number;
        }
        number = 0;
        for (int i = 0; i < 4; i++)
        {
            // PeekBytes(i + 2) returns the tag byte and i+1 following bytes, so its last byte is
            // the next number byte.
            var bytes = PeekBytes(i + 2);
            int current = bytes[bytes.Length - 1] & 0xff;
            number = number * 128 + (current & 0x7f);
            if (current < 128)
            {
                break;
            }
        }
        return number;
    }

    public int PeekTag()
    {
        return PeekByte();
    }

    public int ReadTag()
    {
        return ReadByte();
    }

    /// <summary>
    /// Returns -1 for the indefinite form (0x80). The long form takes up to 8 big-endian bytes, so
    /// 82 01 2C reads as 300.
    /// </summary>
    public long ReadLength()
    {
        long length = 0;
        int lengthByte = ReadByte();
        if ((lengthByte & 0x80) > 0)
        {
            lengthByte &= 0x7f;
            if (lengthByte == 0)
            {
                return -1;
            }
            if (lengthByte > 8)
            {
                throw new MailException(446, "CAsnParser: Invalid encoding for the element length.");
            }
            length = 0;
            var bytes = ReadBytes(lengthByte);
            for (int i = 0; i < lengthByte; i++)
            {
                length = (length << 8) | (bytes[i] & 0xff);
            }
        }
        else
        {
            length = lengthByte;
        }
        // Eight length bytes with the top bit set shift into the sign of the long, and such
        // lengths are refused.
        if (length < 0)
        {
            throw new MailException(446, "CAsnParser: Invalid encoding for the element length.");
        }
        return length;
    }

    /// <summary>
    /// Checks for a 00 00 pair at the position without consuming it.
    /// </summary>
    public bool IsEndOfContents()
    {
        return Remaining() >= 2 && _data[_offset] == 0 && _data[_offset + 1] == 0;
    }

    /// <summary>
    /// Tag and length are read before the push, so they count toward the parent's Consumed; only
    /// content bytes count toward this element. Length -1 marks an indefinite element.
    /// </summary>
    public void BeginElement(int tag)
    {
        if (PeekByte() != tag)
        {
            throw new MailException(446, "CAsnParser: expect '" + tag + "' but get '" + PeekByte() + "'");
        }
        ReadByte();
        long length = ReadLength();
        var element = PushElement();
        element.Tag = tag;
        element.Length = length;
    }

    /// <summary>
    /// For a definite-length element nothing is read here, so its content must already have been
    /// read in full or it stays ahead of the position. An indefinite element's 00 00 pair is
    /// consumed after the pop and is charged to the parent.
    /// </summary>
    public void EndElement()
    {
        if (PopElement().IsIndefinite())
        {
            ReadBytes(2);
        }
    }

    public void BeginSequence()
    {
        BeginElement(0x30);
    }

    public void EndSequence()
    {
        if (_current != null && _current.Tag != 0x30)
        {
            throw new MailException(446, "CAsnParser: expect Sequence tag to end");
        }
        EndElement();
    }

    public void BeginSet()
    {
        BeginElement(0x31);
    }

    public void EndSet()
    {
        if (_current != null && _current.Tag != 0x31)
        {
            throw new MailException(446, "CAsnParser: expect Set tag to end");
        }
        EndElement();
    }

    /// <summary>
    /// Numbers below 31 use the single-byte constructed context tag 0xA0|n, for example A3 for 3.
    /// Higher numbers use the multi-byte form. After the number is checked, the tag byte and each
    /// number byte up to the first one without the high bit are consumed, and the pushed Tag is
    /// 0xBF.
    /// </summary>
    public void BeginContextElement(int number)
    {
        if (number < 31)
        {
            BeginElement(0xa0 | number);
            return;
        }
        // The 0xBF mask requires the high bit, the constructed bit and all five low bits; bit 0x40
        // is ignored, so private-class tags pass as well as context-class ones.
        if ((PeekByte() & 0xbf) != 0xbf)
        {
            throw new MailException(446, "CAsnParser: expect '0xBF' but get '" + PeekByte() + "'");
        }
        if (ReadTagNumber() != number)
        {
            throw new MailException(446, "CAsnParser: expect '" + number + "' but get '" + ReadTagNumber() + "'");
        }
        ReadByte();
        do
        {
        }
        while (ReadByte() >= 128);
        long length = ReadLength();
        var element = PushElement();
        element.Tag = 0xbf;
        element.Length = length;
    }

    /// <summary>
    /// Accepts any open element whose tag has both bits of 0xA0 set, including the 0xBF used for
    /// multi-byte numbers.
    /// </summary>
    public void EndContextElement()
    {
        if (_current != null && (_current.Tag & 0xa0) != 0xa0)
        {
            throw new MailException(446, "CAsnParser: expect context tag to end");
        }
        EndElement();
    }

    /// <summary>
    /// Must follow a Begin call. For an indefinite element it checks for the 00 00 pair, throwing
    /// if fewer than 2 bytes remain. For a definite element it compares the bytes read since the
    /// header with the declared length, so a length-5 sequence is finished once its children have
    /// used 5 bytes.
    /// </summary>
    public bool HasMoreChildren()
    {
        if (_current == null)
        {
            throw new MailException(446, "CAsnParser: hasMoreChild() must been invoked after beginElement().");
        }
        if (_current.IsIndefinite())
        {
            var marker = PeekBytes(2);
            return marker[0] != 0 || marker[1] != 0;
        }
        return (_current.Consumed < _current.Length);
    }

    /// <summary>
    /// Consumes and returns the next element's whole encoding, header and any trailer included; the
    /// bytes are counted and captured like any other read.
    /// </summary>
    public byte[] ReadRawElement()
    {
        int size = GetElementSize();
        return ReadBytes(size);
    }

    /// <summary>
    /// Reads the tag and length and returns the content without checking the tag, so every typed
    /// reader built on this accepts whatever tag is at the position. An indefinite primitive is
    /// read up to its 00 00 pair. An indefinite constructed element is refused.
    /// </summary>
    public byte[] ReadValue()
    {
        int tag = ReadByte();
        long length = ReadLength();
        if (length == -1)
        {
            if ((tag & 0x20) != 0)
            {
                throw new MailException(446, "CAsnParser: Indefinite element contains children.");
            }
            return ReadUntilEndOfContents();
        }
        // The content length must fit an int to serve as an array count.
        if (length <= int.MaxValue)
        {
            return ReadBytes((int)length);
        }
        throw new MailException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
    }

    public int ReadEnumerated()
    {
        return ReadInt32();
    }

    /// <summary>
    /// The first content byte gives the number of unused trailing bits, 0 to 7; it is removed and
    /// not returned. A lone 00 yields an empty result.
    /// </summary>
    public byte[] ReadBitString()
    {
        var bytes = ReadValue();
        if (bytes.Length == 0 || bytes[0] > 7)
        {
            throw new MailException(446, "CAsnParser: invalid bitString.");
        }
        if (bytes.Length == 1)
        {
            return LicenseChecker.Empty;
        }
        var bits = new byte[bytes.Length - 1];
        Array.Copy(bytes, 1, bits, 0, bits.Length);
        return bits;
    }

    /// <summary>
    /// Accepts up to 4 content bytes. A shorter value with its high bit set is sign-extended by
    /// padding FF on the left, so content 80 becomes FF FF FF 80 before conversion.
    /// </summary>
    public int ReadInt32()
    {
        var bytes = ReadValue();
        if (bytes.Length > 4)
        {
            throw new MailException(446, "CAsnParser: Int32 value is too long (> 4 bytes).");
        }
        if ((bytes.Length < 4) && bytes[0] >= 128)
        {
            var padded = new byte[4];
            int i;
            for (i = 0; i < 4 - bytes.Length; i++)
            {
                padded[i] = (byte)0xff;
            }
            int target = 4 - bytes.Length;
            int source = 0;
            while (target < padded.Length)
            {
                padded[target] = bytes[source];
                target++;
                source++;
            }
            bytes = padded;
        }
        return StringUtil.ToInt32(bytes);
    }

    /// <summary>
    /// Same padding as ReadInt32 for up to 8 bytes, so content FF 7F becomes six FF bytes followed
    /// by FF 7F.
    /// </summary>
    public long ReadInt64()
    {
        var bytes = ReadValue();
        if (bytes.Length > 8)
        {
            throw new MailException(446, "CAsnParser: Int32 value is too long (> 8 bytes).");
        }
        if ((bytes.Length < 8) && bytes[0] >= 128)
        {
            var padded = new byte[8];
            int i;
            for (i = 0; i < 8 - bytes.Length; i++)
            {
                padded[i] = (byte)0xff;
            }
            int target = 8 - bytes.Length;
            int source = 0;
            while (target < padded.Length)
            {
                padded[target] = bytes[source];
                target++;
                source++;
            }
            bytes = padded;
        }
        return StringUtil.ToInt64(bytes);
    }

    /// <summary>
    /// Checks the 3-byte form by peeking first, so nothing is consumed when it throws. Only 00 and
    /// FF are accepted as values, and FF means true.
    /// </summary>
    public bool ReadBoolean()
    {
        var bytes = PeekBytes(3);
        if (bytes[0] != 1)
        {
            throw new MailException(446, "CAsnParser: Expect bool.");
        }
        if (bytes[1] != 1)
        {
            throw new MailException(446, "CAsnParser: Invalid length for bool.");
        }
        if ((bytes[2] != 0) && ((bytes[2] & 0xff) != 0xff))
        {
            throw new MailException(446, "CAsnParser: Invalid value for bool.");
        }
        Skip(3);
        return (bytes[2] & 0xff) == 0xff;
    }

    /// <summary>
    /// Also peeks first, consuming the 05 00 pair only when both bytes match.
    /// </summary>
    public void ReadNull()
    {
        var bytes = PeekBytes(2);
        if (bytes[0] != 5)
        {
            throw new MailException(446, "CAsnParser: Expect NULL.");
        }
        if (bytes[1] != 0)
        {
            throw new MailException(446, "CAsnParser: Invalid length for NULL.");
        }
        Skip(2);
    }

    /// <summary>
    /// Decodes base-128 subidentifiers into parts starting at index 1, then splits the first one
    /// into two arcs using division by 40. Content 2A 86 48 gives 42 and 6*128+72 = 840; 42 then
    /// becomes 1 and 2, so the result is "1.2.840".
    /// </summary>
    public string ReadOid()
    {
        var bytes = ReadValue();
        if (bytes.Length == 0)
        {
            throw new MailException(446, "CAsnParser: Invalid length for OID.");
        }
        var result = new StringBuilder();
        var parts = new int[0xff];
        int count = 1;
        int value = 0;
        int current = 0;
        int index = 0;
        int length = bytes.Length;
        while (index < length)
        {
            value = 0;
            while (index < length)
            {
                current = bytes[index] & 0xff;
                value = (value << 7) + (current & 0x7f);
                index++;
                if ((current & 0x80) == 0)
                {
                    break;
                }
                // Refuses a value whose top 7 bits are in use, because the next 7-bit shift would
                // overflow the int.
                if ((value & 0xFE000000L) != 0)
                {
                    throw new MailException(446, "CAsnParser: failed to parse ParseOID");
                }
            }
            parts[count] = value;
            count++;
            // The 255-slot array limits an OID to at most 253 subidentifiers.
            if (count == parts.Length)
            {
                throw new MailException(446, "CAsnParser: failed to parse ParseOID (too many OID parts)");
            }
        }
        // The first subidentifier X gives arcs X/40 and X%40; after that, parts 0 to count-1 are
        // joined with dots.
        parts[0] = parts[1] / 40;
        parts[1] = parts[1] % 40;
        for (var i = 0; i < count; i++)
        {
            if (i > 0)
            {
                result.Append(".");
            }
            result.Append(parts[i] + "");
        }
        return result + "";
    }

    public byte[] ReadOctetString()
    {
        return ReadValue();
    }

    /// <summary>
    /// The IA5, Numeric, Visible and General readers all decode through ReadAsciiString, with no
    /// character check.
    /// </summary>
    public string ReadIa5String()
    {
        return ReadAsciiString();
    }

    public string ReadNumericString()
    {
        return ReadAsciiString();
    }

    public string ReadVisibleString()
    {
        return ReadAsciiString();
    }

    public string ReadGeneralString()
    {
        return ReadAsciiString();
    }

    public string ReadAsciiString()
    {
        return StringUtil.BytesToString(ReadValue());
    }

    public byte[] ReadRawValue()
    {
        return ReadValue();
    }

    public string ReadUtf8String()
    {
        var bytes = ReadValue();
        return StringUtil.Utf8ToString(bytes);
    }

    /// <summary>
    /// Rebuilds each UTF-16 code unit from two bytes, high byte first, so 00 41 reads as "A"; an
    /// odd content length is refused.
    /// </summary>
    public string ReadBmpString()
    {
        var bytes = ReadValue();
        if (bytes.Length % 2 != 0)
        {
            throw new MailException(446, "CAsnParser: Invalid length for BMPString.");
        }
        var result = new StringBuilder();
        for (int i = 0; i < bytes.Length; i += 2)
        {
            char c = (char)(((bytes[i] & 0xff) << 8) | (bytes[i + 1] & 0xff));
            result.Append(c);
        }
        return result.ToString();
    }

    /// <summary>
    /// Chooses by the peeked tag, 23 for UTCTime or 24 for GeneralizedTime, and refuses any other
    /// tag.
    /// </summary>
    public string ReadTime()
    {
        int tag = PeekTag();
        if (tag == 23)
        {
            return ReadUtcTime();
        }
        if (tag == 24)
        {
            return ReadGeneralizedTime();
        }
        throw new MailException(446, "CAsnParser: Invalid tag for Time.");
    }

    /// <summary>
    /// Same choice as ReadTime, passing true to ParseAsn1Time only for UTCTime.
    /// </summary>
    public DateTimeValue ReadDateTime()
    {
        int tag = PeekTag();
        if (tag == 23)
        {
            return DateTimeValue.ParseAsn1Time(ReadUtcTime(), true);
        }
        if (tag == 24)
        {
            return DateTimeValue.ParseAsn1Time(ReadGeneralizedTime(), false);
        }
        throw new MailException(446, "CAsnParser: Invalid tag for Time.");
    }

    public string ReadUtcTime()
    {
        var bytes = ReadValue();
        return StringUtil.BytesToString(bytes);
    }

    public string ReadGeneralizedTime()
    {
        var bytes = ReadValue();
        return StringUtil.BytesToString(bytes);
    }

}
}
