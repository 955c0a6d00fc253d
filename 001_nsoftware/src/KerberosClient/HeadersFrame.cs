/*
 * Builds and parses HTTP/2 HEADERS frames and carries the HPACK header compression that the other
 * header-carrying frames reuse. Serialize encodes the connection's header list with EncodeHeaders
 * and wraps it in optional padding and priority fields. Deserialize strips those fields and hands
 * the block to DecodeHeaders. EncodeInteger, DecodeInteger and ReadString handle HPACK's prefixed
 * integers and length-prefixed strings. The encoder and decoder each update a dynamic table, the
 * encoder the one passed in and the decoder the connection's, so every block must be processed in
 * wire order for indexes to agree with the peer.
 */
using IPWorks.KeyChecks;
using System;

namespace KerberosClient
{
    internal class HeadersFrame : Http2Frame
    {
        /// <summary>
        /// Frame flags: END_STREAM closes the stream after this block.
        /// </summary>
        public const int EndStreamFlag = 1;

        public const int EndHeadersFlag = 4;

        public const int PaddedFlag = 8;

        public const int PriorityFlag = 32;

        /// <summary>
        /// IndexedFieldFlag and HuffmanFlag share 128 but test different bytes: the first byte of a
        /// field and the first byte of a string length.
        /// </summary>
        public const int IndexedFieldFlag = 128;

        public const int HuffmanFlag = 128;

        public const int LiteralIncrementalFlag = 64;

        /// <summary>
        /// TableSizeUpdateFlag tests the first byte of an HPACK field, while PriorityFlag, with the
        /// same value 32, is a frame flag.
        /// </summary>
        public const int TableSizeUpdateFlag = 32;

        public const int LiteralNoIndexFlag = 16;

        /// <summary>
        /// Masks the 4-bit index prefix of the literal forms 0000xxxx (without indexing) and
        /// 0001xxxx (never indexed).
        /// </summary>
        public const int LiteralPrefixMask = 15;

        public const int NoHeaderFlags = 0;

        /// <summary>
        /// Names and values are Huffman-coded unless SetUseHuffman(false) is called.
        /// </summary>
        private bool _useHuffman = true;

        private IPWorks.KeyChecks.ObjectList _headers = new IPWorks.KeyChecks.ObjectList();

        /// <summary>
        /// Any positive pad length makes Serialize set the PADDED flag (8) and append that many
        /// zero bytes.
        /// </summary>
        private int _padLength;

        private int _weight;

        private int _streamDependency;

        private ConnectionContext _connection;

        public void SetUseHuffman(bool value)
        {
            this._useHuffman = value;
        }

        public void SetPadLength(int value)
        {
            this._padLength = value;
        }

        public void SetWeight(int value)
        {
            this._weight = value;
        }

        public void SetStreamDependency(int value)
        {
            this._streamDependency = value;
        }

        public bool GetUseHuffman()
        {
            return this._useHuffman;
        }

        public int GetPadLength()
        {
            return this._padLength;
        }

        public int GetWeight()
        {
            return this._weight;
        }

        public int GetStreamDependency()
        {
            return this._streamDependency;
        }

        public ObjectList GetHeaders()
        {
            return this._headers;
        }

        public bool HasEndStreamFlag()
        {
            return (this._KNC() & 1) == 1;
        }

        public bool HasEndHeadersFlag()
        {
            return (this._KNC() & 4) == 4;
        }

        public bool HasPriorityFlag()
        {
            return (this._KNC() & 32) == 32;
        }

        public void SetEndStreamFlag()
        {
            this._ZnB(this._KNC() | 1);
        }

        public void SetEndHeadersFlag()
        {
            this._ZnB(this._KNC() | 4);
        }

        public void SetPriorityFlag()
        {
            this._ZnB(this._KNC() | 32);
        }

        public HeadersFrame(ConnectionContext connection)
        {
            this._connection = connection;
        }

        /// <summary>
        /// Returns true for connection-specific fields: any name in _connectionHeaders, or "te"
        /// with any value other than "trailers", each matched with TextUtil._Ifb. The te test gives
        /// the same answer on every pass, so a name matching neither returns false after the loop.
        /// </summary>
        public static bool IsConnectionHeader(string name, string value)
        {
            for (int i = 0; i < HeadersFrame._connectionHeaders.Length; i++)
            {
                if (TextUtil._Ifb(name, HeadersFrame._connectionHeaders[i]))
                {
                    return true;
                }
                if (TextUtil._Ifb(name, "te") && !TextUtil._Ifb(value, "trailers"))
                {
                    return true;
                }
            }
            return false;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            // The pad length goes first in the payload as one byte, and setting flag 8 here means
            // callers need not set PADDED themselves.
            if (this._padLength > 0)
            {
                buffer.WriteByte(this._padLength);
                this._ZnB(this._KNC() | 8);
            }
            // Dependency and weight are written only when SetPriorityFlag was called beforehand.
            if (this.HasPriorityFlag())
            {
                buffer.WriteInt32(this._streamDependency);
                buffer.WriteByte(this._weight);
            }
            // Encodes the connection's _WKC header list, not this frame's _headers, using the
            // connection's encoder table and its comma-separated list of names that must not be
            // indexed.
            buffer.WriteBytes(HeadersFrame.EncodeHeaders(this._useHuffman, this._connection._WKC, this._connection._E1G()._onH(), this._connection._E1G()._Wgc()));
            if (this._padLength > 0)
            {
                buffer.WriteBytes(new byte[this._padLength]);
            }
            // 1 is the HEADERS frame type code.
            this._t0E(1);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            // In a padded frame the pad length is read as an unsigned byte and must be smaller
            // than the payload length, or PROTOCOL_ERROR is thrown; for example, a 10-byte payload
            // accepts pad lengths 0 to 9.
            if ((this._KNC() & 8) == 8)
            {
                this._padLength = (int)buffer.ReadByte() & 255;
                if (this._padLength >= this._kXB())
                {
                    throw new MailException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
                }
            }
            if (this.HasPriorityFlag())
            {
                this._streamDependency = buffer.ReadInt32();
                this._weight = (int)buffer.ReadByte() & 255;
            }
            // The remainder still includes the trailing padding, so DecodeHeaders is given an end
            // of block.Length - padLength to stop before it.
            byte[] block = buffer.ReadRemaining();
            this._headers = HeadersFrame.DecodeHeaders(block, 0, block.Length - this._padLength, this._connection);
        }

        /// <summary>
        /// Writes an HPACK prefixed integer into the low prefixBits of the first byte and leaves
        /// the high bits zero for the caller to OR in flags. Values below 2^prefixBits - 1 fit in
        /// one byte. Larger ones fill the prefix and go on in 7-bit groups, least significant
        /// first, with bit 128 marking that more follow. Example, prefixBits 5 and value 1337:
        /// maxPrefix 31, first byte 31, remainder 1306 gives 1306 % 128 + 128 = 154, then 1306 /
        /// 128 = 10, so the bytes are 31, 154, 10.
        /// </summary>
        public static byte[] EncodeInteger(int value, int prefixBits)
        {
            TicketBlob sink = new TicketBlob();
            int maxPrefix = (1 << prefixBits) - 1;
            if (value < maxPrefix)
            {
                sink._e7i(unchecked((byte)(value & 255)));
            }
            else
            {
                sink._e7i(unchecked((byte)(maxPrefix & 255)));
                value -= maxPrefix;
                while (value >= 128)
                {
                    sink._e7i(unchecked((byte)(value % 128 + 128 & 255)));
                    value /= 128;
                }
                sink._e7i(unchecked((byte)(value & 255)));
            }
            return sink._NZi();
        }

        /// <summary>
        /// Reverses EncodeInteger, first masking off the flag bits above the prefix. For bytes 31,
        /// 154, 10 with prefixBits 5: 31 equals maxPrefix, so 154 adds 26 (value 57) and 10 adds 10
        /// &lt;&lt; 7 = 1280, giving 1337. The loop stops because 10 lacks bit 128.
        /// </summary>
        public static int DecodeInteger(PacketBuffer buffer, int prefixBits)
        {
            int maxPrefix = (1 << prefixBits) - 1;
            int value = (int)buffer.ReadByte() & 255 & maxPrefix;
            if (value < maxPrefix)
            {
                return value;
            }
            int shift = 0;
            int next;
            do
            {
                next = (int)buffer.ReadByte() & 255;
                long increment = (long)(next & 127) << shift;
                // Rejects shifts past 28 bits and any addition that would pass int.MaxValue, so
                // oversized values or long runs of continuation bytes raise PROTOCOL_ERROR instead
                // of wrapping to a negative value.
                if (shift > 28 || increment > int.MaxValue - value)
                {
                    throw new MailException(1, "PROTOCOL_ERROR: Received header block contains an integer that exceeds the supported range");
                }
                value += (int)increment;
                shift += 7;
            }
            while ((next & 128) == 128);
            return value;
        }

        /// <summary>
        /// Emits one HPACK representation per field, cheapest first. A full name-and-value match in
        /// the table becomes a single indexed field, a name-only match becomes a literal that
        /// references that index, and anything else writes the name as a literal string.
        /// noIndexNames is a comma-separated list of names never added to the table; it must not be
        /// null, and an empty string means none.
        /// </summary>
        public static byte[] EncodeHeaders(bool useHuffman, ObjectList headers, DynamicTable table, string noIndexNames)
        {
            string[] sensitiveNames = ((noIndexNames.Length > 0) ? TextUtil._lCG(noIndexNames, ",", true) : new string[0]);
            PacketBuffer buffer = new PacketBuffer();
            for (int i = 0; i < headers.Count; i++)
            {
                bool sensitive = false;
                // Names are lowercased with the invariant culture before lookup, matching and
                // encoding, so the header case a caller uses does not matter.
                string name = ((HeaderField2)headers[i])._H0e().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                string value = ((HeaderField2)headers[i])._KTf();
                for (int j = 0; j < sensitiveNames.Length; j++)
                {
                    if (TextUtil._Ifb(name, sensitiveNames[j]))
                    {
                        sensitive = true;
                        break;
                    }
                }
                // _xsE and _J9 return -1 when nothing matches.
                int index = table._xsE(new HeaderField2(name, value));
                if (index != -1)
                {
                    byte[] encoded = HeadersFrame.EncodeInteger(index, 7);
                    // Sets the indexed-field bit above the 7-bit index prefix.
                    encoded[0] |= 128;
                    buffer.WriteBytes(encoded);
                    continue;
                }
                index = table._J9(name);
                if (index != -1)
                {
                    byte[] prefix = null;
                    if (sensitive)
                    {
                        // Sensitive fields use the 4-bit prefix with the top nibble cleared, so
                        // the peer does not add them to its table.
                        prefix = HeadersFrame.EncodeInteger(index, 4);
                        prefix[0] &= HeadersFrame.LiteralPrefixMask;
                    }
                    else
                    {
                        // Other fields use literal with incremental indexing (6-bit prefix plus
                        // 64), so both sides add the field.
                        prefix = HeadersFrame.EncodeInteger(index, 6);
                        prefix[0] |= HeadersFrame.LiteralIncrementalFlag;
                    }
                    buffer.WriteBytes(prefix);
                }
                else
                {
                    // A zero index in the first byte means the name follows as a string.
                    if (sensitive)
                    {
                        buffer.WriteSingleByte(0);
                    }
                    else
                    {
                        buffer.WriteSingleByte(HeadersFrame.LiteralIncrementalFlag);
                    }
                    if (useHuffman)
                    {
                        byte[] huffmanName = HuffmanCodec._TRH(name);
                        int nameLength = huffmanName.Length;
                        // The length counts Huffman-coded bytes, and bit 128 on its first byte
                        // tells the decoder that the string is Huffman-coded.
                        byte[] lengthBytes = HeadersFrame.EncodeInteger(nameLength, 7);
                        lengthBytes[0] |= 128;
                        buffer.WriteBytes(lengthBytes);
                        buffer.WriteBytesRange(huffmanName, 0, nameLength);
                    }
                    else
                    {
                        byte[] nameLengthBytes = HeadersFrame.EncodeInteger(name.Length, 7);
                        buffer.WriteBytes(nameLengthBytes);
                        buffer.WriteBytes(TextUtil._lW(name));
                    }
                }
                if (useHuffman)
                {
                    byte[] huffmanValue = HuffmanCodec._TRH(value);
                    int valueLength = huffmanValue.Length;
                    byte[] valueLengthBytes = HeadersFrame.EncodeInteger(valueLength, 7);
                    valueLengthBytes[0] |= 128;
                    buffer.WriteBytes(valueLengthBytes);
                    buffer.WriteBytesRange(huffmanValue, 0, valueLength);
                }
                else
                {
                    byte[] plainValueLengthBytes = HeadersFrame.EncodeInteger(value.Length, 7);
                    buffer.WriteBytes(plainValueLengthBytes);
                    buffer.WriteBytes(TextUtil._lW(value));
                }
                // Only fields sent with incremental indexing are added to the encoder table, which
                // keeps it in step with what the peer adds when decoding; 4096 is then passed to
                // _ycd.
                if (!sensitive)
                {
                    table._4ni(name, value);
                    table._ycd(4096);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Reads an HPACK string. The Huffman bit is peeked before DecodeInteger consumes the
        /// length byte, and the length must not exceed the bytes left after the length itself, or
        /// PROTOCOL_ERROR is thrown.
        /// </summary>
        private static string ReadString(PacketBuffer buffer)
        {
            bool huffman = (buffer.GetByte(buffer.GetPosition()) & 128) == 128;
            int length = HeadersFrame.DecodeInteger(buffer, 7);
            if (length > buffer.GetRemaining())
            {
                throw new MailException(1, "PROTOCOL_ERROR: Received header block has string length greater than remaining data");
            }
            if (huffman)
            {
                return HuffmanCodec._XuE(buffer.ReadBytes(length));
            }
            return TextUtil._duH(buffer.ReadBytes(length));
        }

        /// <summary>
        /// Decodes fields until the buffer position plus offset reaches end, choosing by the first
        /// byte: 1xxxxxxx indexed, 01xxxxxx literal with incremental indexing, 0001xxxx never
        /// indexed, 0000xxxx without indexing, and 001xxxxx a dynamic table size update. A zero
        /// index part means a literal name follows, so that lone byte is skipped before the name is
        /// read. Only incremental literals change the table, and size updates add no field.
        /// </summary>
        public static ObjectList DecodeHeaders(byte[] data, int offset, int end, ConnectionContext context)
        {
            DynamicTable table = context._E1G()._CR();
            ObjectList result = new ObjectList();
            PacketBuffer buffer = new PacketBuffer(data);
            while (buffer.GetPosition() + offset < end)
            {
                int index = 0;
                string name = "";
                string value = "";
                int first = buffer.GetByte(buffer.GetPosition());
                if ((first & 128) == 128)
                {
                    index = HeadersFrame.DecodeInteger(buffer, 7);
                    name = table._Iag(index)._H0e();
                    value = table._Iag(index)._KTf();
                }
                else if ((first & HeadersFrame.LiteralIncrementalFlag) == HeadersFrame.LiteralIncrementalFlag)
                {
                    // For example, first byte 0x42 names table entry 2, while exactly 0x40 means
                    // the name is a literal string.
                    if (first != HeadersFrame.LiteralIncrementalFlag)
                    {
                        index = HeadersFrame.DecodeInteger(buffer, 6);
                        name = table._Iag(index)._H0e();
                    }
                    else
                    {
                        buffer.ReadByte();
                        name = HeadersFrame.ReadString(buffer);
                    }
                    value = HeadersFrame.ReadString(buffer);
                    table._4ni(name, value);
                    // After the entry is added, _ycd receives _YUE() from the connection, the same
                    // call a size update makes below.
                    table._ycd(context._E1G()._YUE());
                }
                else if ((first & ~HeadersFrame.LiteralPrefixMask) == HeadersFrame.LiteralNoIndexFlag)
                {
                    if (first != HeadersFrame.LiteralNoIndexFlag)
                    {
                        index = HeadersFrame.DecodeInteger(buffer, 4);
                        name = table._Iag(index)._H0e();
                    }
                    else
                    {
                        buffer.ReadByte();
                        name = HeadersFrame.ReadString(buffer);
                    }
                    value = HeadersFrame.ReadString(buffer);
                }
                else if ((first & HeadersFrame.LiteralPrefixMask) == first)
                {
                    if (first != 0)
                    {
                        index = HeadersFrame.DecodeInteger(buffer, 4);
                        name = table._Iag(index)._H0e();
                    }
                    else
                    {
                        buffer.ReadByte();
                        name = HeadersFrame.ReadString(buffer);
                    }
                    value = HeadersFrame.ReadString(buffer);
                }
                else
                {
                    if ((first & 32) != 32)
                    {
                        continue;
                    }
                    // A size update carries a 5-bit prefixed size, which is stored on the
                    // connection, applied to the table and logged before moving to the next field.
                    int tableSize = HeadersFrame.DecodeInteger(buffer, 5);
                    context._E1G()._7rc(tableSize);
                    table._ycd(tableSize);
                    context._E1G()._oIC("HTTP/2 Headers frame received. SETTINGS_HEADER_TABLE_SIZE : " + tableSize.ToString() + ".", "Info");
                    continue;
                }
                result.Add(new HeaderField2(name, value));
            }
            return result;
        }

        private static string[] _connectionHeaders = new string[] { "connection", "keep-alive", "proxy-connection", "transfer-encoding", "upgrade" };
    }
}
