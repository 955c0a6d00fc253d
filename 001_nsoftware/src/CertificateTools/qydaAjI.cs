/*
 * Turns LDAP-style filter text into DER-tagged structures, holds attribute values with optional
 * GUID/SID text conversion, runs a TCP accept loop on its own thread, and carries OAuth settings
 * and tokens for a component. FilterParser reads one parenthesised filter from a shared byte array
 * and spawns a child parser for each nested sub-filter, encoding each only when GetEncoded is
 * first called. SocketListener.SetListening creates, configures and binds a socket, then starts a
 * thread in AcceptConnections that hands each accepted socket to the subclass through HasFreeSlot
 * and HandleAccepted. StopListening clears IsListening, closes the socket and can wait until that
 * thread has cleared ListenerThread. OAuthSession copies its OAuthTokens slots into the
 * OAuthClient base before requesting a token, then forwards the base's events to its owner.
 */
using System;
using System.Threading;

namespace CertificateTools
{
    internal class FilterParser
    {
        /// <summary>
        /// ASCII codes of the filter syntax characters, compared directly against raw input bytes.
        /// </summary>
        private const byte Ampersand = 38;
        private const byte Pipe = 124;
        private const byte Exclamation = 33;
        private const byte Asterisk = 42;
        private const byte Tilde = 126;
        private const byte EqualsSign = 61;
        private const byte GreaterThan = 62;
        private const byte LessThan = 60;
        private const byte OpenParen = 40;
        private const byte CloseParen = 41;
        private const byte Backslash = 92;
        private const byte Colon = 58;

        /// <summary>
        /// Context-specific tags. 160–169 are the constructed forms 0xA0–0xA9, whose low bits give
        /// the choice number; there is no 167. TagPresent (135, 0x87) and
        /// TagInitial/TagAny/TagFinal (128–130) are primitive.
        /// </summary>
        private const int TagAnd = 160;
        private const int TagOr = 161;
        private const int TagNot = 162;
        private const int TagEqualityMatch = 163;
        private const int TagSubstrings = 164;
        private const int TagGreaterOrEqual = 165;
        private const int TagLessOrEqual = 166;
        private const int TagPresent = 135;
        private const int TagApproxMatch = 168;
        private const int TagExtensibleMatch = 169;
        private const int TagInitial = 128;
        private const int TagAny = 129;
        private const int TagFinal = 130;

        /// <summary>
        /// The whole filter text. The parent parser and all its child parsers share this one array,
        /// each with its own cursor.
        /// </summary>
        private byte[] data;
        private int position;
        /// <summary>
        /// Cache filled by Parse; it stays null until GetEncoded is first called.
        /// </summary>
        private DerWriter encoded;

        /// <summary>
        /// position must point at the '(' that opens the filter this instance will parse.
        /// </summary>
        internal FilterParser(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }
        /// <summary>
        /// Finds the next balanced "(...)" group at or after the cursor and returns a parser for
        /// it. It leaves this parser's cursor just past the group's closing ')', so repeated calls
        /// walk the children of a compound filter in order.
        /// </summary>
        private FilterParser NextSubFilter()
        {
            // Skips space, tab, LF, VT, FF and CR between sub-filters.
            while (data[position] == 32 || (data[position] >= 9 && data[position] <= 13))
                position++;
            int depth, start;
            depth = 0;
            start = position;
            // A non-'(' byte, normally the ')' that closes the parent compound filter, yields
            // null. This ends the child loop in Parse.
            if (data[position] != OpenParen)
                return null;
            while (true)
            {
                byte current = data[position++];
                switch (current)
                {
                    case OpenParen:
                        depth++;
                        break;
                    case CloseParen:
                        depth--;
                        break;
                    default:
                        // A backslash also skips the byte after it, so an escaped parenthesis does
                        // not change the depth.
                        if (current == Backslash)
                            position++;
                        break;
                }
                // Depth reaches 0 only when the ')' matching the opening '(' has been consumed.
                // For "(a=1)(b=2)" the first call returns a parser at offset 0 and leaves the
                // cursor at 5.
                if (depth == 0)
                    return new FilterParser(data, start);
                // Running off the end with unbalanced parentheses is a filter error (335).
                if (position >= data.Length)
                    throw new NativeException(335, "Error in filter.");
            }
        }
        private void WriteExtensibleMatch(DerWriter writer, string attribute, string value)
        {
            int index = attribute.IndexOf(":dn", StringComparison.OrdinalIgnoreCase);
            string rule, type;
            bool dnAttributes = index >= 0;
            rule = "";
            type = "";
            if (dnAttributes)
            {
                type = StringUtil.Substring(attribute, 0, index);
                // The rule begins 4 characters after ":dn", skipping ":dn:". When ":dn" ends the
                // string there is no rule.
                rule = attribute.Length > index + 4 ? StringUtil.SubstringFrom(attribute, index + 4) : "";
            }
            else
            {
                // Without ":dn", the first ':' splits type from rule. ":rule" gives an empty type,
                // and text with no ':' is all type.
                index = attribute.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                if (index > -1)
                {
                    type = StringUtil.Substring(attribute, 0, index);
                    rule = StringUtil.SubstringFrom(attribute, index + 1);
                }
                else
                    type = attribute;
            }
            // TagAny and TagFinal are reused here as tags 1 and 2, for the matching rule and the
            // attribute type. Empty parts are omitted.
            if (rule.Length > 0)
                writer.AddTagged(StringUtil.ToUtf8Bytes(rule), TagAny);
            if (type.Length > 0)
                writer.AddTagged(StringUtil.ToUtf8Bytes(type), TagFinal);
            // The value is written as UTF-8 of the text as sliced, without processing backslash
            // escapes, tagged 131, then the dnAttributes flag tagged 132.
            writer.AddTagged(StringUtil.ToUtf8Bytes(value), 131);
            writer.AddBoolean(dnAttributes, 132);
            writer.Seal(TagExtensibleMatch);
        }
        /// <summary>
        /// There is no bounds check. A filter with no '=' ends in an index exception, which the
        /// callers' catch blocks turn into error 335.
        /// </summary>
        private void SkipToEquals()
        {
            while (data[position] != EqualsSign)
                position++;
        }
        /// <summary>
        /// Parses one simple filter "attr&lt;op&gt;value)" starting just after its '('. The byte
        /// before the first '=' picks &gt;=, &lt;=, ~= or extensible match; otherwise '*' and
        /// ordinary bytes in the value switch the tag between equality, present and substrings as
        /// they are read. The method returns at the closing ')'.
        /// </summary>
        private DerWriter ParseItem()
        {
            int start, tag;
            DerWriter item, substrings;
            byte[] attributeName;
            Asn1Support.ResettableStream buffer;
            byte current;

            start = position;
            tag = 0;
            item = new DerWriter();
            substrings = null;
            try
            {
                SkipToEquals();
                // This checks the byte just before '='. A plain "cn=x" leaves tag at 0 until the
                // value is read.
                switch (data[position - 1])
                {
                    case GreaterThan:
                        tag = TagGreaterOrEqual;
                        break;
                    case LessThan:
                        tag = TagLessOrEqual;
                        break;
                    case Tilde:
                        tag = TagApproxMatch;
                        break;
                    case Colon:
                        {
                            // The attribute text runs from the start up to, but not including, the
                            // ':' before '='.
                            string attribute = StringUtil.DecodeBytes(data, start, position - 1 - start);
                            // The value is taken from just after '=' to the end of the whole
                            // buffer. It is then cut at the first ')', but only when that ')' is
                            // not at index 0.
                            string value = StringUtil.DecodeBytes(data, position + 1, data.Length - (position + 1));
                            if (value.IndexOf(")", StringComparison.OrdinalIgnoreCase) > 0)
                                value = StringUtil.Substring(value, 0, value.IndexOf(")", StringComparison.OrdinalIgnoreCase));
                            WriteExtensibleMatch(item, attribute, value);
                            // The sealed extensible-match writer is returned as the only child of
                            // a fresh writer, and the cursor is not advanced past the value.
                            substrings = new DerWriter();
                            substrings.AddChild(item);
                            return substrings;
                        }
                }
                int end;
                // For >=, <= and ~= the operator byte before '=' is excluded from the attribute
                // name.
                end = tag == 0 ? position : position - 1;
                attributeName = new byte[end - start];
                Asn1Support.ArrayUtil.Copy(data, start, attributeName, 0, end - start);
                // The name is written first as octets. A present filter later discards this writer
                // and re-encodes the name on its own.
                item.AddOctets(attributeName);
                // Moves past '=' to the first value byte.
                position++;
                buffer = new Asn1Support.ResettableStream();
                while (true)
                {
                    current = data[position++];
                    switch (current)
                    {
                        case Asterisk:
                            {
                                byte[] chunk;

                                // Tag transitions on '*'. A star straight after '=' marks a
                                // tentative present filter. Text then a star, as in "ab*", opens
                                // substrings with "ab" as the initial part. Later stars each emit
                                // the text since the previous star.
                                switch (tag)
                                {
                                    case 0:
                                        tag = TagPresent;
                                        break;
                                    case TagPresent:
                                        tag = TagSubstrings;
                                        break;
                                    case TagEqualityMatch:
                                        tag = TagSubstrings;
                                        substrings = new DerWriter();
                                        substrings.AddTagged(buffer.CopyBytes(), TagInitial);
                                        break;
                                    // Consecutive stars give an empty chunk, which is not written.
                                    case TagSubstrings:
                                        chunk = buffer.CopyBytes();
                                        if (chunk.Length != 0)
                                            substrings.AddTagged(chunk, TagAny);
                                        break;
                                    default:
                                        // A '*' in a >=, <= or ~= value is rejected.
                                        throw new NativeException(335, "Error in filter.");
                                }
                                // The buffer restarts after each star, and continue skips writing
                                // the '*' itself into the value.
                                buffer = new Asn1Support.ResettableStream();
                                continue;
                            }
                        case CloseParen:
                            switch (tag)
                            {
                                // "(cn=*)" ends here. The result is only the attribute name,
                                // primitive-tagged 135, with no value part.
                                case TagPresent:
                                    item = new DerWriter();
                                    item.AddTagged(attributeName, tag);
                                    return item;
                                // Text after the last star becomes the final part when it is
                                // non-empty. The parts are wrapped as a sequence after the
                                // attribute name, so "(cn=ab*cd*ef)" gives initial "ab", any "cd",
                                // final "ef".
                                case TagSubstrings:
                                    {
                                        byte[] last;

                                        last = buffer.CopyBytes();
                                        if (last.Length != 0)
                                            substrings.AddTagged(last, TagFinal);
                                        substrings.WrapSequence();
                                        item.AddChild(substrings);
                                        break;
                                    }
                                case TagEqualityMatch:
                                case TagGreaterOrEqual:
                                case TagLessOrEqual:
                                case TagApproxMatch:
                                    item.AddOctets(buffer.CopyBytes());
                                    break;
                            }
                            // An empty value such as "(cn=)" never changes tag from 0, so it is
                            // sealed with 0.
                            item.Seal(tag);
                            return item;
                        default:
                            switch (tag)
                            {
                                // The first ordinary value byte makes a still-untyped filter an
                                // equality match. A byte after a leading '*' turns a tentative
                                // present filter into substrings with no initial part, as in
                                // "*ab".
                                case 0:
                                    tag = TagEqualityMatch;
                                    break;
                                case TagPresent:
                                    tag = TagSubstrings;
                                    substrings = new DerWriter();
                                    break;
                            }
                            if (current == Backslash)
                            {
                                // After a backslash, only the first following byte is tested for a
                                // hex digit. If it is one, the pair is read as a "\2a"-style
                                // escape and both characters are consumed; otherwise the next byte
                                // is taken literally.
                                if ((data[position] >= 48 && data[position] <= 57) ||
                                    (data[position] >= 'A' && data[position] <= 'F') ||
                                    (data[position] >= 'a' && data[position] <= 'f'))
                                {
                                    current = AuthBuffer.ParseHexByte(data, position);
                                    position += 2;
                                }
                                else
                                    current = data[position++];
                            }
                            break;
                    }
                    // Ordinary and unescaped bytes accumulate as the current value or substring
                    // chunk.
                    buffer.WriteByte(current);
                }
            }
            catch (Exception ex)
            {
                string message;

                message = "Error in filter: " + NativeException.GetMessage(ex);
                throw new NativeException(335, message);
            }
        }
        /// <summary>
        /// Expects '(' at the cursor. '&amp;', '|' or '!' next makes a compound filter: each
        /// balanced child group is parsed through its own parser and added, and the result is
        /// sealed with the operator tag. Anything else is parsed as a single item and added without
        /// a further seal.
        /// </summary>
        private void Parse()
        {
            int tag;

            try
            {
                if (data[position++] != OpenParen)
                    throw new NativeException(335, "Error in filter.");
                encoded = new DerWriter();
                switch (data[position])
                {
                    case Ampersand:
                        tag = TagAnd;
                        break;
                    case Pipe:
                        tag = TagOr;
                        break;
                    case Exclamation:
                        tag = TagNot;
                        break;
                    default:
                        encoded.AddChild(ParseItem());
                        return;
                }
                // Steps past the operator byte so NextSubFilter starts at the first child's '('.
                position++;
                FilterParser child;
                // Children are encoded recursively through their own GetEncoded calls. Nesting
                // depth is limited only by the call stack.
                while ((child = NextSubFilter()) != null)
                    encoded.AddChild(child.GetEncoded());
                encoded.Seal(tag);
            }
            catch (Exception ex)
            {
                string message;

                message = "Error in filter: " + NativeException.GetMessage(ex);
                throw new NativeException(335, message);
            }
        }
        /// <summary>
        /// Parses lazily on first use; later calls return the cached writer.
        /// </summary>
        internal DerWriter GetEncoded()
        {
            if (encoded == null)
                Parse();
            return encoded;
        }
    }
    /// <summary>
    /// An attribute name, its raw byte value and a modify operation. When a DirectoryClient with
    /// friendly GUID or SID output is attached, SetValue and GetDecodedValue convert between
    /// readable text and the binary form.
    /// </summary>
    internal class AttributeValue : CloneableBase
    {
        private int modOp;
        private string name;
        private byte[] value;
        private string originalString;
        private DirectoryClient client;

        /// <summary>
        /// Accepted modify operations; SetModOp rejects anything outside 0–2.
        /// </summary>
        public const int ModOpReplace = 0;
        public const int ModOpAdd = 1;
        public const int ModOpDelete = 2;
        public AttributeValue() : this("", "", 0) { }
        public AttributeValue(string name) : this(name, BufferDefaults.DefaultValue, 0) { }
        public AttributeValue(string name, string value) : this(name, value, 0) { }
        /// <summary>
        /// Text values are stored as bytes through StringUtil.ToBytes, and the text is kept as
        /// originalString.
        /// </summary>
        public AttributeValue(string name, string value, int modOp) : this(name, StringUtil.ToBytes(value), modOp)
        {
            originalString = value;
        }
        public AttributeValue(string name, byte[] value, int modOp) : this(null, name, value, modOp) { }
        public AttributeValue(DirectoryClient client, string name, byte[] value, int modOp)
        {
            this.client = client;
            this.modOp = modOp;
            this.name = name;
            this.value = value;
        }
        public int GetModOp()
        {
            return modOp;
        }
        public string GetName()
        {
            return name;
        }
        public byte[] GetRawValue()
        {
            return value;
        }
        /// <summary>
        /// Reads the stored raw bytes and, where a GUID/SID rule applies, returns them converted to
        /// readable text.
        /// </summary>
        public byte[] GetDecodedValue()
        {
            return DecodeValue(GetRawValue());
        }
        public string GetOriginalString()
        {
            return originalString;
        }
        // The charset of text values (the sync LDAPAttribute's Value): the client's, UTF-8 (LDAPv3) without one.
        public string GetEncodingName()
        {
            return client != null ? client.GetEncodingName() : "UTF-8";
        }
        public void SetModOp(int value)
        {
            // Only the setter checks the range; the constructors store modOp unchecked.
            if (value < 0 || value > 2)
                throw new NativeException(202, "Invalid ModOp value.");
            modOp = value;
        }
        public void SetName(string value)
        {
            name = value;
        }
        /// <summary>
        /// Storing new bytes drops originalString, since it may no longer describe the value.
        /// </summary>
        public void SetRawValue(byte[] value)
        {
            this.value = value;
            originalString = null;
        }
        /// <summary>
        /// Input is first converted from friendly text to binary where a GUID/SID rule applies,
        /// then stored raw.
        /// </summary>
        public void SetValue(byte[] value)
        {
            SetRawValue(EncodeValue(value));
        }
        public void SetValueSegment(byte[] value, int offset, int length)
        {
            SetValue(StringUtil.CopyRange(value, offset, length));
        }
        public void SetCodec(DirectoryClient value)
        {
            client = value;
        }
        /// <summary>
        /// Converts binary to readable text only when a client is attached, the name is non-empty
        /// and the value is non-empty. Any exception is swallowed, and the raw bytes come back
        /// unchanged because result is only replaced after a conversion completes.
        /// </summary>
        private byte[] DecodeValue(byte[] raw)
        {
            byte[] result = raw;
            try
            {
                if ((client != null) && (!StringUtil.IsNullOrEmpty(name)) && (raw != null) && (raw.Length != 0))
                {
                    // Attribute names ending in "GUID", in any case, are formatted with
                    // StringUtil.FormatGuid when the client asks for friendly GUIDs.
                    if ((client.GetFriendlyGuid()) && (name.EndsWith("GUID", StringComparison.OrdinalIgnoreCase)))
                    {
                        result = client.EncodeString(StringUtil.FormatGuid(raw));
                    }
                    else if ((client.GetFriendlySid()) && (name.EndsWith("Sid", StringComparison.OrdinalIgnoreCase)) && (raw.Length >= 8))
                    {
                        // SID layout: byte 0 is the revision, byte 1 the sub-authority count,
                        // bytes 2–7 a big-endian authority, then 4-byte little-endian
                        // sub-authorities. For 01 02 00 00 00 00 00 05 20 00 00 00 20 02 00 00 the
                        // result is "S-1-5-32-544".
                        int offset = 0;
                        string sid = "S";
                        sid += "-" + raw[offset++].ToString();
                        int count = raw[offset++];
                        sid += "-" + StringUtil.ReadBigEndian(raw, offset, 6).ToString();
                        offset += 6;
                        for (int i = 0; i < count; i++)
                        {
                            sid += "-" + StringUtil.ReadLittleEndian(raw, offset, 4).ToString();
                            offset += 4;
                        }
                        result = client.EncodeString(sid);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// The reverse of DecodeValue under the same client, name and non-empty conditions. Text
        /// that matches no rule, or SID text that does not start with "S" and have at least three
        /// parts, is returned as given. Exceptions are caught, and whatever result holds at that
        /// point is returned.
        /// </summary>
        private byte[] EncodeValue(byte[] input)
        {
            byte[] result = input;
            try
            {
                if ((client != null) && (!StringUtil.IsNullOrEmpty(name)) && (input != null) && (input.Length != 0))
                {
                    if ((client.GetFriendlyGuid()) && (name.EndsWith("GUID", StringComparison.OrdinalIgnoreCase)))
                    {
                        result = StringUtil.ParseGuid(client.DecodeString(input));
                    }
                    else if ((client.GetFriendlySid()) && (name.EndsWith("Sid", StringComparison.OrdinalIgnoreCase)))
                    {
                        // The client decodes the bytes to a string, which is split on '-'.
                        // "S-1-5-32-544" gives five parts: revision 1, authority 5, and two
                        // sub-authorities.
                        string[] parts = StringUtil.Split(client.DecodeString(input), "-", true, true);
                        if ((parts != null) && (parts.Length >= 3) && (parts[0].Equals("S")))
                        {
                            // Every part after the authority is a sub-authority, so the buffer is
                            // 8 bytes plus 4 per part; the example needs 16.
                            int count = parts.Length - 3;
                            result = new byte[8 + 4 * count];
                            // Only the low byte of the revision is kept.
                            result[0] = (byte)(int.Parse(parts[1]) & 0xff);
                            result[1] = (byte)count;
                            long authority = StringUtil.ParseLong(parts[2]);
                            // The authority fills bytes 2–7 big-endian, highest byte first.
                            result[2] = (byte)((authority >> 40) & 0xff);
                            result[3] = (byte)((authority >> 32) & 0xff);
                            result[4] = (byte)((authority >> 24) & 0xff);
                            result[5] = (byte)((authority >> 16) & 0xff);
                            result[6] = (byte)((authority >> 8) & 0xff);
                            result[7] = (byte)(authority & 0xff);
                            for (int i = 0; i < count; i++)
                            {
                                long subAuthority = StringUtil.ParseLong(parts[3 + i]);
                                // Each sub-authority is written least significant byte first.
                                result[8 + (i * 4)] = (byte)(subAuthority & 0xff);
                                result[8 + (i * 4) + 1] = (byte)((subAuthority >> 8) & 0xff);
                                result[8 + (i * 4) + 2] = (byte)((subAuthority >> 16) & 0xff);
                                result[8 + (i * 4) + 3] = (byte)((subAuthority >> 24) & 0xff);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        public override object Clone()
        {
            // MemberwiseClone is shallow, so a clone shares the value array and the client with
            // the source.
            return MemberwiseClone();
        }
        public override string GetDisplayName()
        {
            // Protocol version 3 or above on the attached client reports "UTF-8"; otherwise the
            // base class decides.
            return ((client != null) && (client.GetProtocolVersion() >= 3)) ? "UTF-8" : base.GetDisplayName();
        }
    }
    /// <summary>
    /// A mutable text holder whose clone copies the string reference; strings are immutable, so the
    /// copies stay independent.
    /// </summary>
    internal class TextValue : CloneableBase
    {
        private string text;
        public TextValue(string value)
        {
            text = value;
        }
        public TextValue()
        {
            text = "";
        }
        public string GetText()
        {
            return text;
        }
        public void SetText(string value)
        {
            text = value;
        }
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Base for TCP servers. SetListening resolves the local address, creates and binds the socket,
    /// then runs AcceptConnections on its own thread. Subclasses decide through HasFreeSlot and
    /// HandleAccepted whether each accepted socket is kept. Shared state is guarded by SyncRoot.
    /// </summary>
    internal abstract class SocketListener : TcpClientControl
    {
        /// <summary>
        /// Set while the accept loop runs. AcceptConnections clears it on exit, which is what a
        /// waiting StopListening polls for.
        /// </summary>
        public Thread ListenerThread;
        private System.Net.Sockets.Socket listenSocket;
        protected internal int Backlog;
        protected internal bool ReuseAddress = true;
        /// <summary>
        /// Set by the accept thread itself once it starts, and cleared by StopListening to end the
        /// loop.
        /// </summary>
        protected internal bool IsListening;
        protected internal bool UseDefaultAddress;
        protected internal bool UseLoopbackFallback;
        private bool backgroundThread;
        /// <summary>
        /// Comma-separated ports or "low-high" ranges searched by FindFreePort; empty means bind
        /// LocalPort directly.
        /// </summary>
        private string portRange = "";
        /// <summary>
        /// Last port chosen from portRange, or -1 before any search.
        /// </summary>
        private int boundPort = -1;
        /// <summary>
        /// Both are called under SyncRoot from the accept thread. When HandleAccepted returns
        /// false, the socket is shut down and closed.
        /// </summary>
        protected internal abstract bool HasFreeSlot();
        protected internal abstract bool HandleAccepted(System.Net.Sockets.Socket socket);
        internal SocketListener(object component, object owner) : base(component, owner) { }
        internal SocketListener(object owner) : this(null, owner) { }
        public void SetBackgroundThread(bool value)
        {
            backgroundThread = value;
        }
        public override void SetLocalPort(int value)
        {
            // The address cannot change while a socket is bound to it.
            lock (SyncRoot)
            {
                if (IsListening)
                    throw new NativeException(106, "Cannot change LocalPort when Listening is true.");
                base.SetLocalPort(value);
            }
        }
        public override void SetLocalHost(string value)
        {
            lock (SyncRoot)
            {
                if (IsListening)
                    throw new NativeException(107, "Cannot change LocalHost when Listening is true.");
                LocalHost = value;
                Handler.SetLocalAddress(StringUtil.EncodeHost(value));
            }
        }
        public override int GetLocalPort()
        {
            // While listening, the port is read from the live socket, so it reports the real port
            // even when 0 was requested.
            lock (SyncRoot)
                return IsListening ? ThreadWaiter.GetSocketPort(listenSocket) : base.GetLocalPort();
        }
        public override string GetLocalHost()
        {
            lock (SyncRoot)
            {
                // Priority: the live socket's address, then an explicit LocalHost, then the
                // default host if UseDefaultAddress is set, else "".
                if (IsListening)
                    return ThreadWaiter.GetSocketAddress(listenSocket);
                else if (LocalHost != null && LocalHost.Length > 0)
                    return LocalHost;
                else if (UseDefaultAddress)
                    return GetDefaultHost();
                else
                    return "";
            }
        }
        protected internal virtual string GetDefaultHost()
        {
            return ThreadWaiter.GetDefaultHost();
        }
        public void SetBacklog(int value)
        {
            // Values of 0 or less are stored as 0, which Listen later treats as a backlog of 50.
            Backlog = (value > 0) ? value : 0;
        }
        public int GetBacklog()
        {
            return Backlog;
        }
        public void SetReuseAddress(bool value)
        {
            ReuseAddress = value;
        }
        public bool GetReuseAddress()
        {
            return ReuseAddress;
        }
        public override void SetExclusiveAddressUse(bool value)
        {
            // Exclusive address use is exposed as the inverse of ReuseAddress.
            SetReuseAddress(!value);
        }
        public override bool GetExclusiveAddressUse()
        {
            return !GetReuseAddress();
        }
        public string GetPortRange()
        {
            return portRange;
        }
        public void SetPortRange(string value)
        {
            // Clearing boundPort makes the next search start from the beginning of the new range.
            boundPort = -1;
            portRange = (value == null) ? "" : value;
        }
        public int GetBoundPort()
        {
            return boundPort;
        }
        public void SetBoundPort(int value)
        {
            boundPort = value;
        }
        public bool IsRunning()
        {
            return IsListening;
        }
        /// <summary>
        /// true stops any running listener and restarts it. It then validates SSL settings, builds
        /// and configures the socket, binds with optional port-range retry, starts the accept
        /// thread and blocks until that thread reports it is listening. false only stops a running
        /// listener.
        /// </summary>
        public virtual void SetListening(bool value)
        {
            if (value)
            {
                if (IsListening)
                    Stop();
                ResolveSslStartMode();
                System.Net.IPAddress address;
                string host;
                int port;
                System.Exception error;
                int startPort;

                // Start modes 0 and 1 need a certificate and valid protocols and cipher suites
                // before any socket is created.
                if (GetSslStartMode() == 1 || GetSslStartMode() == 0)
                {
                    if (GetSslCertificate() == null)
                        throw new NativeException(NoCertificateError, "A valid certificate is required before the server can be activated.");
                    CheckSslProtocols();
                    ValidateCipherSuites(UsesInternalSecurity(), GetEnabledCipherSuites());
                }
                address = null;
                host = GetLocalHost();
                port = GetLocalPort();
                error = null;
                try
                {
                    // With no host, the socket binds to the wildcard address of the preferred
                    // family.
                    address = GetUseIPv6() ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any;
                    if (host.Length > 0)
                    {
                        System.Net.IPHostEntry hostEntry;

                        // Hosts that are not IP literals are resolved through DNS. When parsing
                        // fails, TryParse leaves address null, so a lookup with no addresses makes
                        // socket creation fail and records the error.
                        if (!System.Net.IPAddress.TryParse(host.Trim(), out address))
                            hostEntry = System.Net.Dns.GetHostEntry(host);
                        else
                            hostEntry = null;
                        if (hostEntry != null && hostEntry.AddressList.Length != 0)
                        {
                            int i;

                            // The first DNS address is the default, replaced by the first one that
                            // matches the preferred family.
                            address = hostEntry.AddressList[0];
                            for (i = 0; i < hostEntry.AddressList.Length; i++)
                            {
                                if (hostEntry.AddressList[i].AddressFamily == (GetUseIPv6() ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork))
                                {
                                    address = hostEntry.AddressList[i];
                                    break;
                                }
                            }
                        }
                    }
                    listenSocket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                }
                catch (Exception createError)
                {
                    listenSocket = null;
                    error = createError;
                }
                try
                {
                    // A loopback socket is tried only when creation failed, no host was set and
                    // UseLoopbackFallback is on.
                    if ((listenSocket == null) && ((host == null) || (host.Length == 0)) && (UseLoopbackFallback))
                    {
                        address = Asn1Support.AddressHelper.GetLoopbackAddress();
                        listenSocket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                    }
                }
                catch (Exception fallbackError)
                {
                    listenSocket = null;
                    error = fallbackError;
                }
                if (listenSocket == null)
                {
                    string message;

                    message = "Could not create server socket";
                    if (error != null)
                        message += ": " + NativeException.GetMessage(error);
                    else
                        message += ".";
                    // Socket errors keep their own code; other failures report code 0.
                    throw new NativeException((error is System.Net.Sockets.SocketException) ? NativeException.GetErrorCode(error) : 0, message);
                }
                try
                {
                    try
                    {
                        // Turning IPv6Only off lets an IPv6 socket accept IPv4 as well when
                        // GetIPVersion() returns 2. Platforms that reject the option are ignored.
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && GetIPVersion() == 2)
                            listenSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IPv6, System.Net.Sockets.SocketOptionName.IPv6Only, false);
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        // This option is skipped when the Mono runtime type is present.
                        if (System.Type.GetType("Mono.Runtime", false) == null)
                            listenSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ExclusiveAddressUse, ReuseAddress ? 1 : 0);
                    }
                    catch (TypeLoadException)
                    { }
                    if (((int)listenSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress) == 1) == ReuseAddress)
                        listenSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, ReuseAddress ? 0 : 1);
                }
                catch (Exception configError)
                {
                    listenSocket = null;
                    string message;

                    message = "Could not configure server socket: " + NativeException.GetMessage(configError);
                    throw new NativeException((configError is System.Net.Sockets.SocketException) ? NativeException.GetErrorCode(configError) : 0, message);
                }
                // With a port range, the next candidate after boundPort replaces LocalPort.
                if (portRange != null && portRange.Length > 0)
                {
                    boundPort = FindFreePort(portRange, boundPort);
                    port = boundPort;
                }
                // The first candidate is remembered so the retry loop can detect that the search
                // has come back around.
                startPort = boundPort;
                while (true)
                {
                    try
                    {
                        listenSocket.Bind(new System.Net.IPEndPoint(address, port));
                        // A backlog of 0 becomes 50.
                        listenSocket.Listen(Backlog == 0 ? 50 : Backlog);
                        boundPort = port;
                    }
                    catch (Exception bindError)
                    {
                        int errorCode;
                        string message;

                        errorCode = NativeException.GetErrorCode(bindError);
                        message = "Could not bind server socket: " + NativeException.GetMessage(bindError);
                        // After a bind failure the next port in the range is tried. For
                        // "5000-5002", 5000 fails, then 5001 and 5002; FindFreePort then returns
                        // 5000 again, which equals startPort and ends the search with the last
                        // error.
                        if (portRange != null && portRange.Length > 0)
                            boundPort = FindFreePort(portRange, boundPort);
                        if (portRange == null || portRange.Length == 0 || boundPort == -1)
                        {
                            listenSocket = null;
                            throw new NativeException(errorCode, message);
                        }
                        else if (boundPort == startPort)
                        {
                            listenSocket = null;
                            throw new NativeException(errorCode, message);
                        }
                        port = boundPort;
                        // Each skipped port is reported through FireError before the next attempt.
                        FireError(errorCode, message);
                        continue;
                    }
                    break;
                }
                try
                {
                    ListenerThread = new Thread(AcceptConnections);
                    ListenerThread.IsBackground = backgroundThread;
                    // IsBackground follows SetBackgroundThread, which decides whether the thread
                    // keeps the process alive.
                    ListenerThread.Start();

                    // AcceptConnections sets IsListening as its first step, so SetListening
                    // returns only once the loop is running.
                    while (!IsListening)
                        WaitFor(1);
                    return;
                }
                catch (NativeException ex)
                {
                    Stop();
                    throw ex;
                }
            }
            else if (IsListening)
                Stop();
        }
        /// <summary>
        /// Returns the first port in range after current. Each entry is "N" or "low-high", and
        /// "low-" means up to 65535. If current is below an entry's low end that low end is
        /// returned; if it is below the high end, current+1. Once past the end it wraps to the
        /// first low bound parsed, or -1 if none parsed. Entries that fail to parse are skipped.
        /// </summary>
        public static int FindFreePort(string range, int current)
        {
            string[] entries;
            int first = -1;
            entries = StringUtil.Tokenize(range, ",", true);

            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].Length != 0)
                {
                    if (entries[i].Trim().EndsWith("-", StringComparison.OrdinalIgnoreCase))
                        entries[i] += "65535";
                    string[] bounds;
                    int low, high;
                    bounds = StringUtil.Tokenize(entries[i], "-", true);
                    low = 0;
                    high = 0;
                    try
                    {
                        if (bounds.Length != 0)
                        {
                            low = Int32.Parse(bounds[0]);
                            if (first < 0)
                                first = low;
                            // Starting from -1 returns the first range's low end, so with
                            // "5000-5002" the first pick is 5000.
                            if (low > current)
                                return low;
                        }
                        if (bounds.Length > 1)
                        {
                            high = Int32.Parse(bounds[1]);
                            // Inside a range, the next port is current+1; 5000 becomes 5001.
                            if (current < high)
                                return current + 1;
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            return first;
        }

        protected internal void Stop()
        {
            // Stopping through Stop always waits for the accept thread to finish.
            StopListening(true);
        }
        /// <summary>
        /// Clears IsListening and closes the socket, which unblocks a pending Accept, then wakes
        /// waiters. With wait set, it polls every 20 ms until the accept thread has cleared
        /// ListenerThread.
        /// </summary>
        protected internal virtual void StopListening(bool wait)
        {
            lock (SyncRoot)
            {
                // Nothing to do when the loop is neither running nor still winding down.
                if (!IsListening && ListenerThread == null)
                    return;
                IsListening = false;
                if (listenSocket != null)
                {
                    try
                    {
                        listenSocket.Close();
                    }
                    catch (System.IO.IOException)
                    { }
                }
                ThreadWaiter.PulseAll(SyncRoot);
                if (wait)
                    while (ListenerThread != null)
                        ThreadWaiter.Wait(SyncRoot, 20);
            }
        }
        /// <summary>
        /// Runs on ListenerThread. It accepts connections until IsListening is cleared, then clears
        /// the socket and ListenerThread and wakes waiters.
        /// </summary>
        protected internal virtual void AcceptConnections()
        {
            System.Net.Sockets.Socket accepted;

            // This flag releases the wait at the end of SetListening.
            IsListening = true;
            while (IsListening)
            {
                lock (SyncRoot)
                {
                    // IsListening is rechecked under the lock, so a stop requested between
                    // iterations is seen before the next Accept.
                    if (!IsListening)
                        break;
                }
                try
                {
                    accepted = listenSocket.Accept();
                    lock (SyncRoot)
                    {
                        // With no free slot, the connection is reported and closed at once instead
                        // of handed on.
                        if (!(HasFreeSlot()))
                        {
                            FireError(0, "Out of connection slots.");
                            try
                            {
                                accepted.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                            }
                            catch (Exception)
                            { }
                            try
                            {
                                accepted.Close();
                            }
                            catch (Exception)
                            { }
                        }
                        else
                        {
                            try
                            {
                                // Shutdown and close are attempted separately, and their failures
                                // are ignored, so one failing step does not prevent the other.
                                if (!(HandleAccepted(accepted)))
                                {
                                    try
                                    {
                                        accepted.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                                    }
                                    catch (Exception)
                                    { }
                                    try
                                    {
                                        accepted.Close();
                                    }
                                    catch (Exception)
                                    { }
                                }
                                // If handling a connection stopped the listener, the loop releases
                                // the socket and thread references and exits right away.
                                if (!IsListening)
                                {
                                    listenSocket = null;
                                    ListenerThread = null;
                                    ThreadWaiter.PulseAll(SyncRoot);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A handler failure closes only that connection; it is reported
                                // through FireError and OnError, and the loop goes on.
                                try
                                {
                                    accepted.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                                }
                                catch (Exception)
                                { }
                                try
                                {
                                    accepted.Close();
                                }
                                catch (Exception)
                                { }
                                FireError(0, "Listening error: " + NativeException.GetMessage(ex));
                                OnError(ex);
                            }
                        }
                    }
                }
                catch (System.Net.Sockets.SocketException)
                { }
                catch (System.IO.IOException)
                { }
                catch (Exception ex)
                {
                    FireError(0, NativeException.GetMessage(ex));
                }
            }
            lock (SyncRoot)
            {
                listenSocket = null;
                ThreadWaiter.PulseAll(SyncRoot);
            }
            ListenerThread = null;
        }
    }
    /// <summary>
    /// Authorization, token and redirect URLs, empty by default.
    /// </summary>
    internal class OAuthEndpoints : CloneableBase
    {
        private string redirectUrl;
        private string authUrl;
        private string tokenUrl;
	    public OAuthEndpoints()
        {
            authUrl = "";
            tokenUrl = "";
            redirectUrl = "";
        }
        public OAuthEndpoints(string authUrl, string tokenUrl, string redirectUrl)
        {
            this.authUrl = authUrl;
            this.tokenUrl = tokenUrl;
            this.redirectUrl = redirectUrl;
        }
        public string GetAuthUrl()
        {
            return authUrl;
        }
        public string GetTokenUrl()
        {
            return tokenUrl;
        }
        public string GetRedirectUrl()
        {
            return redirectUrl;
        }
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Adapts the OAuthClient base to a component. Authorize pushes stored settings into the base
    /// and builds a bearer header; HandleProperty maps named settings onto base members; overridden
    /// events are forwarded with an "[OAuth] " prefix to an owner implementing IProtocolCommands.
    /// </summary>
    internal class OAuthSession : OAuthClient
    {
        /// <summary>
        /// Stays null unless the owner passed in implements IProtocolCommands, in which case events
        /// are dropped silently.
        /// </summary>
        private IProtocolCommands owner;
        internal OAuthTokens GetTokens()
        {
            return tokens;
        }
        internal bool IsAutoRefresh()
        {
            return autoRefresh;
        }
        /// <summary>
        /// Header produced by the last Authorize call, always starting with "Bearer ".
        /// </summary>
        private string authHeader;
        private bool useCachedToken;
        /// <summary>
        /// When false, OnReadToken clears the first entry of values.
        /// </summary>
        private bool autoRefresh = true;
	    private OAuthTokens tokens = new OAuthTokens();
        internal OAuthSession(object owner, object parent) : base(null, parent)
        {
            if (owner is IProtocolCommands)
                this.owner = (IProtocolCommands)owner;
        }
        public void SetUseCachedToken2(bool value)
        {
            useCachedToken = value;
        }
        public string GetAuthHeader()
        {
            return authHeader;
        }
        /// <summary>
        /// True when any of the eight token slots is non-empty.
        /// </summary>
        internal bool HasAnyToken()
        {
            return tokens.GetAccessToken().Length > 0 || tokens.GetRefreshToken().Length > 0 || tokens.GetAuthorizationCode().Length > 0 || tokens.GetClientId().Length > 0 || tokens.GetIdToken().Length > 0 || tokens.GetScope().Length > 0 || tokens.GetUserName().Length > 0 || tokens.GetState().Length > 0;
        }
        /// <summary>
        /// Restores every session-level setting to its default before resetting the base client.
        /// </summary>
        public override void Reset()
        {
            tokens.Clear();
            autoRefresh = true;
            authHeader = "";
            useCachedToken = false;
            base.Reset();
        }
        /// <summary>
        /// The names HandleProperty handles itself. OAuthAccessTokenExpiration is handled only for
        /// reads; a write falls through to the base.
        /// </summary>
        internal bool IsOAuthSetting(PropertyRequest request)
        {
            return request.IsNamed("OAuthAccessTokenExpiration") || request.IsNamed("OAuthAutomaticRefresh") || request.IsNamed("OAuthBrowserResponseTimeout") || request.IsNamed("OAuthParamCount") || request.IsNamed("OAuthParamName") || request.IsNamed("OAuthParamValue") || request.IsNamed("OAuthPKCEChallengeEncoding") || request.IsNamed("OAuthUsePKCE") || request.IsNamed("OAuthWebServerPort") || request.IsNamed("OAuthWebServerActive") || request.IsNamed("OAuthTimeout");
        }
        internal void Authorize(bool allowLaunchBrowser)
        {
            // The OAuthTokens slots are used by position, not by their names. refreshToken feeds
            // the scope, authorizationCode the client id, clientId the client secret, idToken the
            // refresh token, scope the redirect URI, userName the auth URL and state the token
            // URL.
            SetAccessToken(tokens.GetAccessToken());
            SetScope(tokens.GetRefreshToken());
            SetClientId(tokens.GetAuthorizationCode());
            SetClientSecret(tokens.GetClientId());
            SetRefreshToken(tokens.GetIdToken());
            SetRedirectUri(tokens.GetScope());
            SetServerAuthUrl(tokens.GetUserName());
            SetServerTokenUrl(tokens.GetState());
            SetAllowLaunchBrowser(allowLaunchBrowser);
            ApplyConnectionSettings();
            // useCachedToken is passed to GetOAuthToken, and a prefix is added only if the
            // returned text lacks "Bearer " in any case.
            authHeader = GetOAuthToken(useCachedToken);
            if (!authHeader.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                authHeader = "Bearer " + authHeader;
            // The new access token and refresh token are written back into the same slots they
            // were read from, the refresh token into idToken.
            tokens.SetAccessToken(GetAccessToken());
            tokens.SetIdToken(GetRefreshToken());
        }
        /// <summary>
        /// Gets return the value as text; sets return "". Names not listed here, and writes to the
        /// expiration, go to the base.
        /// </summary>
        protected internal override string HandleProperty(PropertyRequest request)
        {
            if (request.IsNamed("OAuthAccessTokenExpiration") && request.IsGet())
            {
                return GetExpiresIn().ToString();
            }
            if (request.IsNamed("OAuthAutomaticRefresh"))
            {
                if (request.IsGet())
                    return autoRefresh ? "True" : "False";
                else
                    autoRefresh = request.GetBoolValue();
            }
            else if (request.IsNamed("OAuthBrowserResponseTimeout"))
            {
                if (request.IsGet())
                    return GetWebServerTimeout().ToString();
                else
                    SetWebServerTimeout(request.GetIntValue());
            }
            else if (request.IsNamed("OAuthParamCount"))
            {
                if (request.IsGet())
                    return GetParameters().Count.ToString();
                else
                    SetParameterCount(request.GetIntValue());
            }
            else if (request.IsNamed("OAuthParamName"))
            {
                int index;
                index = request.GetIndex();

                // An index at or past the end returns "" for both get and set, so writes there are
                // ignored.
                if (index >= GetParameters().Count)
                    return "";

                if (request.IsGet())
                    return ((NameValueEntry)GetParameters()[index]).GetName();
                else
                    ((NameValueEntry)GetParameters()[index]).SetName(request.GetStringValue());
            }
            else if (request.IsNamed("OAuthParamValue"))
            {
                int index;
                index = request.GetIndex();

                if (index >= GetParameters().Count)
                    return "";

                if (request.IsGet())
                    return ((NameValueEntry)GetParameters()[index]).GetValue();
                else
                    ((NameValueEntry)GetParameters()[index]).SetValue(request.GetStringValue());
            }
            else if (request.IsNamed("OAuthPKCEChallengeEncoding"))
            {
                if (request.IsGet())
                    return GetPkceMethod().ToString();
                else
                    SetPkceMethod(request.GetIntValue());
            }
            else if (request.IsNamed("OAuthUsePKCE"))
            {
                if (request.IsGet())
                    return IsPkceEnabled() ? "True" : "False";
                else
                    SetPkceEnabled(request.GetBoolValue());
            }
            else if (request.IsNamed("OAuthWebServerPort"))
            {
                if (request.IsGet())
                    return GetWebServerPort().ToString();
                else
                    SetWebServerPort(request.GetIntValue());
            }
            else if (request.IsNamed("OAuthWebServerActive"))
            {
                if (request.IsGet())
                    return IsWebServerActive() ? "True" : "False";
                else if (request.GetBoolValue())
                    UseLocalRedirect();
                else
                    StopWebServer();
            }
            else if (request.IsNamed("OAuthTimeout"))
            {
                // OAuthTimeout is read and written through GetRetryCount and SetRetryCount.
                if (request.IsGet())
                    return GetRetryCount().ToString();
                else
                    SetRetryCount(request.GetIntValue());
            }
            else
            {
                return base.HandleProperty(request);
            }
            return "";
        }
        public override void OnReadToken(int status, string accessToken, string refreshToken, string tokenType, string scope, string idToken, string[] names, string[] values, long[] issuedAt, long[] expiresIn)
        {
            if (!autoRefresh)
                values[0] = "";
        }
        private void ApplyConnectionSettings()
        {
            // Firewall and log settings are copied only when the owner is an AuthConfig.
            if (owner is AuthConfig)
            {
                AuthConfig config;

                config = (AuthConfig)owner;
                SetFirewallSettings(config.GetFirewallSettings());
                SetLogLevel(config.GetLogLevel());
            }
        }
        private void SetParameterCount(int count)
        {
            // Negative counts are treated as 0.
            if (count < 0) count = 0;
            while (GetParameters().Count < count)
            {
                GetParameters().Add(new NameValueEntry());
            }
        }
        public override void FireSSLStatus(string message)
        {
            // Each event is passed on, prefixed with "[OAuth] ", through one owner method; SSL
            // status goes to SendText.
            if (owner != null)
                owner.SendText("[OAuth] SSLStatus: " + message);
        }
        public override void RaiseError(int code, string description)
        {
            if (owner != null)
                owner.SendCommand(code, "[OAuth] " + description);
        }
        public override void OnLog(int level, string message, string logType)
        {
            if (owner != null)
                owner.SendResponse(level, "[OAuth] " + message, logType);
        }
        public override void RaiseLaunchBrowser(string[] names, string[] values)
        {
            if (owner != null)
                owner.SendHeaders(names, values);
        }
        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            // The accept array is passed through, so whatever the owner writes into it reaches the
            // base client.
            if (owner != null)
                owner.ProcessPayload(certEncoded, certSubject, certIssuer, status, accept);
        }
    }
    /// <summary>
    /// Eight string slots, all "" by default and after Clear. OAuthSession reads and writes them by
    /// position, so a slot's name does not always match what it holds.
    /// </summary>
    internal class OAuthTokens : CloneableBase
    {
        private string accessToken = "";
        private string refreshToken = "";
        private string authorizationCode = "";
        private string clientId = "";
        private string idToken = "";
        private string scope = "";
        private string userName = "";
        private string state = "";
        public OAuthTokens() { }
        public string GetAccessToken()
        {
            return accessToken;
        }
        public string GetRefreshToken()
        {
            return refreshToken;
        }
        public string GetAuthorizationCode()
        {
            return authorizationCode;
        }
        public string GetClientId()
        {
            return clientId;
        }
        public string GetIdToken()
        {
            return idToken;
        }
        public string GetScope()
        {
            return scope;
        }
        public string GetUserName()
        {
            return userName;
        }
        public string GetState()
        {
            return state;
        }
        public void SetAccessToken(string value)
        {
            accessToken = value;
        }
        public void SetRefreshToken(string value)
        {
            refreshToken = value;
        }
        public void SetAuthorizationCode(string value)
        {
            authorizationCode = value;
        }
        public void SetClientId(string value)
        {
            clientId = value;
        }
        public void SetIdToken(string value)
        {
            idToken = value;
        }
        public void SetScope(string value)
        {
            scope = value;
        }
        public void SetUserName(string value)
        {
            userName = value;
        }
        public void SetState(string value)
        {
            state = value;
        }
        public void Clear()
        {
            accessToken = "";
            refreshToken = "";
            authorizationCode = "";
            clientId = "";
            idToken = "";
            scope = "";
            userName = "";
            state = "";
        }
        public override object Clone()
        {
            // The fields are all strings, which are immutable, so the shallow clone is independent
            // of the source.
            return MemberwiseClone();
        }
    }
}
