/*
 * Produces ASN.1 BER/DER encodings in one growing buffer, with typed writers for primitive values
 * and Begin/End pairs for nested elements. Each Begin call pushes an AsnElement2 onto a linked
 * stack. Every byte written after that is added to the Consumed count of that element and of each
 * element enclosing it. A definite-length element's length is unknown until EndElement, which then
 * inserts the encoded length right after the tag at the recorded Offset. Begin and End calls must
 * nest properly, and GetEncoded gives a complete encoding only after every element has been ended.
 */
using System;

namespace TlsHandshake
{
internal class AsnBuilder : CancellableBase
{
    /// <summary>
    /// Innermost open element, or null when none is open; following its Previous links leads out to
    /// the outermost element.
    /// </summary>
    private AsnElement2 _current;
    /// <summary>
    /// Receives all output. Lengths are spliced in later, at the innermost element's Offset, so the
    /// offsets of enclosing elements, which lie earlier, stay valid.
    /// </summary>
    private ByteBuffer _buffer = new ByteBuffer();

    /// <summary>
    /// Links a new element under the current one and makes it current; the Next and Previous links
    /// form the stack.
    /// </summary>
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

    /// <summary>
    /// Detaches and returns the innermost element, making its parent current; throws when nothing
    /// is open.
    /// </summary>
    private AsnElement2 PopElement()
    {
        if (_current == null)
        {
            throw new MailException(446, "CAsnBuilder: no more element to pop.");
        }
        var element = _current;
        _current = _current.Previous;
        if (_current != null)
        {
            _current.Next = null;
        }
        return element;
    }

    private void WriteByte(int value)
    {
        _buffer.AppendByte((byte)(value & 0xff));
        AddConsumed(1);
    }

    private void WriteBytes(byte[] bytes)
    {
        _buffer.AppendBytes(bytes);
        AddConsumed(bytes.Length);
    }

    private void InsertBytes(byte[] bytes, int offset)
    {
        _buffer.InsertBytes(bytes, offset);
        AddConsumed(bytes.Length);
    }

    /// <summary>
    /// Charges a byte count to the current element and every ancestor, because each parent's
    /// content includes its children's bytes. Bytes written while no element is open are counted
    /// nowhere.
    /// </summary>
    private void AddConsumed(int count)
    {
        for (var element = _current; element != null; element = element.Previous)
        {
            element.Consumed += count;
        }
    }

    /// <summary>
    /// Lengths below 128 use the one-byte short form. Longer lengths are written big-endian into
    /// the end of a 9-byte scratch array, preceded by 0x80 plus the number of length bytes. For
    /// example, 300 (0x012C) fills positions 8 and 7, leaves index at 6, and yields 82 01 2C.
    /// </summary>
    private byte[] EncodeLength(long length)
    {
        if (length < 128)
        {
            return
            [

                (byte)(length & 0xff)
            ];
        }
        var bytes = new byte[9];
        int index = 8;
        while (length > 0)
        {
            bytes[index] = (byte)(length & 0xff);
            length >>= 8;
            index--;
        }
        bytes[index] = (byte)(0x80 | (8 - index));
        return StringUtil.SubArray(bytes, index, 9 - index);
    }

    /// <summary>
    /// Drops all output and forgets open elements, so a new encoding can be started.
    /// </summary>
    public void Reset()
    {
        _buffer.ResetBuffer();
        _current = null;
    }

    /// <summary>
    /// The tag byte is written before the push, so it counts toward the parent, not the new
    /// element. Offset records where EndElement will insert the length, directly after the tag.
    /// </summary>
    public void BeginElement(int tag)
    {
        WriteByte(tag);
        var element = PushElement();
        element.Tag = tag;
        element.Offset = _buffer.GetLength();
    }

    /// <summary>
    /// The tag and the 0x80 indefinite-length marker are written before the push, so they are
    /// charged to the parent. Length -1 tells EndElement to close with an end-of-contents pair
    /// instead of inserting a length, so Offset is not set.
    /// </summary>
    public void BeginIndefiniteElement(int tag)
    {
        WriteBytes(
        [
            (byte)(tag & 0xff), 0x80
        ]);
        var element = PushElement();
        element.Tag = tag;
        element.Length = -1;
    }

    /// <summary>
    /// Pops first, so the trailing 00 00 or the inserted length bytes are charged to the enclosing
    /// elements, whose content includes this element's header. The popped element's Consumed is
    /// exactly its content size: a sequence holding one NULL has Consumed 2 and becomes 30 02 05
    /// 00.
    /// </summary>
    public void EndElement()
    {
        var element = PopElement();
        if (element.Length == -1)
        {
            WriteBytes(new byte[2]);
        }
        else
        {
            InsertBytes(EncodeLength(element.Consumed), element.Offset);
        }
    }

    public void BeginSequence()
    {
        BeginElement(0x30);
    }

    /// <summary>
    /// Refuses to close an element opened with a different tag; with nothing open, EndElement's pop
    /// throws.
    /// </summary>
    public void EndSequence()
    {
        if (_current != null && _current.Tag != 0x30)
        {
            throw new MailException(445, "CAsnBuilder: expect Sequence tag to end");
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
            throw new MailException(445, "CAsnBuilder: expect Set tag to end");
        }
        EndElement();
    }

    /// <summary>
    /// Writes a complete tag, length and value in one step; every typed writer below goes through
    /// this, and none of them opens an element.
    /// </summary>
    public void WriteElement(int tag, byte[] value)
    {
        WriteByte(tag);
        WriteBytes(EncodeLength(value.Length));
        WriteBytes(value);
    }

    public void WriteRaw(byte[] bytes)
    {
        WriteBytes(bytes);
    }

    /// <summary>
    /// Only the low 8 bits of value become the single content byte under tag 10 (ENUMERATED).
    /// </summary>
    public void WriteEnumerated(int value)
    {
        WriteElement(10,
                     [
                         (byte)(value & 0xff)
                     ]);
    }

    /// <summary>
    /// Tag 2 is INTEGER; the bytes are written as given, with no sign or minimal-form adjustment.
    /// </summary>
    public void WriteIntegerBytes(byte[] value)
    {
        WriteElement(2, value);
    }

    /// <summary>
    /// Widens the int to long and encodes it through EncodeInteger.
    /// </summary>
    public void WriteInt32(int value)
    {
        WriteElement(2, EncodeInteger(value));
    }

    public void WriteTaggedInt32(int tag, int value)
    {
        WriteElement(tag, EncodeInteger(value));
    }

    public void WriteInt64(long value)
    {
        WriteElement(2, EncodeInteger(value));
    }

    /// <summary>
    /// Writes fixed BOOLEAN encodings, tag 1 and length 1, with FF for true and 00 for false.
    /// </summary>
    public void WriteBoolean(bool value)
    {
        if (value)
        {
            WriteBytes(
            [
                0x01, 0x01, 0xff
            ]);
        }
        else
        {
            WriteBytes(
            [
                0x01, 0x01, 0x00
            ]);
        }
    }

    /// <summary>
    /// NULL is tag 5 with zero length.
    /// </summary>
    public void WriteNull()
    {
        WriteBytes(
        [
            0x05, 0x00
        ]);
    }

    public void WriteBitString(byte[] bits)
    {
        WriteTaggedBitString(3, bits);
    }

    /// <summary>
    /// Prefixes a zero unused-bits byte, so the bits always fill whole bytes; bits 0A become
    /// content 00 0A.
    /// </summary>
    public void WriteTaggedBitString(int tag, byte[] bits)
    {
        var value = new byte[bits.Length + 1];
        value[0] = 0x00;
        Array.Copy(bits, 0, value, 1, bits.Length);
        WriteElement(tag, value);
    }

    public void WriteOctetString(byte[] value)
    {
        WriteElement(4, value);
    }

    /// <summary>
    /// Tag 4 OCTET STRING, with the string's bytes as produced by StringUtil.EncodeLabel.
    /// </summary>
    public void WriteAsciiOctets(string value)
    {
        WriteElement(4, StringUtil.EncodeLabel(value));
    }

    public void WriteUtf8String(string value)
    {
        WriteElement(12, StringUtil.StringToUtf8(value));
    }

    public void WriteIa5String(string value)
    {
        WriteElement(22, StringUtil.EncodeLabel(value));
    }

    public void WriteT61String(string value)
    {
        WriteElement(20, StringUtil.EncodeLabel(value));
    }

    public void WriteVisibleString(string value)
    {
        WriteElement(26, StringUtil.EncodeLabel(value));
    }

    /// <summary>
    /// Tag 30 BMPString: each UTF-16 code unit becomes two bytes, high byte first, so "A" gives 00
    /// 41. A surrogate pair is written as its two units.
    /// </summary>
    public void WriteBmpString(string value)
    {
        var bytes = new byte[value.Length * 2];
        for (int i = 0; i < value.Length; i++)
        {
            int c = value[i] & 0xffff;
            bytes[i * 2] = (byte)((c >> 8) & 0xff);
            bytes[i * 2 + 1] = (byte)(c & 0xff);
        }
        WriteElement(30, bytes);
    }

    /// <summary>
    /// Checks the character set with IsPrintableString before writing tag 19, and throws with the
    /// offending string otherwise.
    /// </summary>
    public void WritePrintableString(string value)
    {
        if (!IsPrintableString(value))
        {
            throw new MailException(445, "CAsnBuilder: invalid printable string '" + value + "'");
        }
        WriteElement(19, StringUtil.EncodeLabel(value));
    }

    /// <summary>
    /// A 13-character value, matching the YYMMDDhhmmssZ layout, is written as UTCTime (tag 23); any
    /// other length is written as GeneralizedTime (tag 24). The content itself is not checked.
    /// </summary>
    public void WriteTime(string value)
    {
        if (value.Length == 13)
        {
            WriteUtcTime(value);
            return;
        }
        WriteGeneralizedTime(value);
    }

    public void WriteUtcTime(string value)
    {
        WriteElement(23, StringUtil.EncodeLabel(value));
    }

    public void WriteGeneralizedTime(string value)
    {
        WriteElement(24, StringUtil.EncodeLabel(value));
    }

    /// <summary>
    /// Always writes GeneralizedTime, formatted by FormatAsn1Time(false).
    /// </summary>
    public void WriteDateTime(DateTimeValue value)
    {
        var text = value.FormatAsn1Time(false);
        WriteGeneralizedTime(text);
    }

    public void WriteOid(string oid)
    {
        WriteTaggedOid(6, oid);
    }

    /// <summary>
    /// Parses dotted decimal and encodes per X.690: the first two arcs share one value,
    /// first*40+second, and each later arc is written in base 128 with the high bit set on every
    /// byte except the last. For "1.2.840" the first byte is 42 (0x2A) and 840 becomes 86 48,
    /// giving content 2A 86 48. Any part that fails to parse throws.
    /// </summary>
    public void WriteTaggedOid(int tag, string oid)
    {
        var parts = StringUtil.Split(oid, ".", true);
        var numbers = new long[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            try
            {
                numbers[i] = StringUtil.ParseLong(parts[i]);
            }
            catch (Exception)
            {
                throw new MailException(445, "CAsnBuilder: invalid OID string \"" + oid + "\"");
            }
        }
        var encoded = new ByteBuffer();
        encoded.AppendByte((byte)(numbers[0] * 40 + numbers[1] & 0xff));
        for (int index = 2; index < numbers.Length; index++)
        {
            long remaining = numbers[index];
            long divisor = 1;
            // Finds the largest power of 128 not above the arc. For 840 the loop stops at 128, so
            // two bytes follow: 6 with the high bit set, then 72.
            while (divisor * 128 <= remaining)
            {
                divisor *= 128;
            }
            while (divisor > 1)
            {
                long digit = remaining / divisor;
                encoded.AppendByte((byte)(digit | 128));
                remaining -= digit * divisor;
                divisor /= 128;
            }
            encoded.AppendByte((byte)(remaining & 0xff));
        }
        var value = encoded.ToArray();
        WriteElement(tag, value);
    }

    public byte[] GetEncoded()
    {
        return _buffer.ToArray();
    }

    /// <summary>
    /// Accepts the characters allowed by IsPrintableChar plus '*', '&amp;', '@' and '_'; an empty
    /// string passes.
    /// </summary>
    public static bool IsPrintableString(string value)
    {
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (!IsPrintableChar(c) && c != '*' && c != '&' && c != '@' && c != '_')
            {
                return false;
            }
        }
        return true;
    }

    private static bool IsPrintableChar(char c)
    {
        if (!(('a' <= c && c <= 'z') ||
              ('A' <= c && c <= 'Z') ||
              ('0' <= c && c <= '9') ||
              c == ' ' ||
              c == '\'' ||
              c == '(' ||
              c == ')' ||
              c == '+' ||
              c == ',' ||
              c == '.' ||
              c == '/' ||
              c == ':' ||
              c == '=' ||
              c == '?' ||
              c == '-'))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Produces minimal big-endian two's-complement content for INTEGER. Negative values start from
    /// all 8 bytes and drop leading FF bytes while the next byte still carries the sign bit: -129
    /// is FF..FF 7F and shrinks to FF 7F, and -1 becomes FF. Values 0 to 127 take one byte. Larger
    /// positive values are written big-endian from position 8 downward, with a 00 added when the
    /// top byte's high bit is set, so 128 becomes 00 80 and 256 becomes 01 00.
    /// </summary>
    private static byte[] EncodeInteger(long value)
    {
        var bytes = new byte[16];
        int skip, i, j;
        if (value < 0)
        {
            for (i = 0; i < 8; i++)
            {
                bytes[i] = (byte)((value >> ((8 - i - 1) * 8)) & 0xff);
            }
            skip = 0;
            // At most 7 bytes are dropped, so at least one byte always remains.
            for (j = 0; j < 7; j++)
            {
                if ((bytes[j] != (byte)0xff) || ((bytes[j + 1] & 0x80) != 0x80))
                {
                    break;
                }
                skip++;
            }
            return StringUtil.SubArray(bytes, skip, 8 - skip);
        }
        if (value < 128)
        {
            return
            [
                (byte)(value & 0xff)
            ];
        }
        int index = 0x08;
        while (value > 0)
        {
            bytes[index] = (byte)(value & 0xff);
            value >>= 8;
            index--;
        }
        if ((bytes[index + 1] & 0x80) != 0)
        {
            bytes[index] = 0;
            index--;
        }
        return StringUtil.SubArray(bytes, index + 1, 8 - index);
    }
}
}
