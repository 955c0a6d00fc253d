/*
 * Converts outgoing message text into byte payloads, splits long messages into numbered parts with
 * a six-byte header, and decodes incoming delivery PDUs into fields that are handed to the
 * message-in event. Text goes through GetMessageBytes, which picks packed seven-bit, token-mapped,
 * UTF-16BE or default conversion from session flags. BuildMessageParts then either cuts those
 * bytes into fixed-size chunks or, when isListening is set, re-encodes the text part by part
 * through AddSegmentsPacked, with NextSequenceNumber supplying the per-message reference under a
 * lock. The remaining code packs and unpacks bit fields of command and flag bytes, writes address
 * and priority fields, masks bytes before tracing, forwards events to eventSink when one is set,
 * and maps numeric error codes to text.
 */
using System;
using FtpLogging;
namespace FtpClient
{
    partial class CimdClient : SessionBase
    {
        /// <summary>
        /// Packs seven-bit values into consecutive bytes, low bits first, after bitOffset fill bits
        /// in the first byte, and stops before the first value that no longer fits in maxBytes.
        /// count[0] receives the number of values packed, not counting values equal to 27. A
        /// maxBytes of zero or less removes the limit. Example with bitOffset 0: eight values give
        /// seven bytes, because each byte after the first takes the low bits of a new value above
        /// the leftover high bits of the previous one.
        /// </summary>
        private static byte[] PackSeptets(byte[] septets, int bitOffset, int maxBytes, int[] count)
        {
            byte[] packed = new byte[septets.Length];
            int length = 0;
            count[0] = 0;
            // Budget in bits once the leading fill bits are taken off. With maxBytes 2 and
            // bitOffset 0 it is 16, so the third value sees 16 - 8 - 6 = 2 bits left, and the loop
            // stops after two values and two bytes.
            int bitLimit = maxBytes * 8 - bitOffset;
            if (maxBytes <= 0)
            {
                bitLimit = int.MaxValue;
            }
            int bitsUsed = 0;
            int shift = bitOffset;
            byte carry = 0;
            // Number of bits of earlier values held in carry and not yet written. They count
            // against the budget so the trailing byte written after the loop still fits.
            int pending = 0;
            for (int i = 0; i < septets.Length; i++)
            {
                byte value = septets[i];
                // Each packed value raises bitsUsed plus pending by exactly seven, so this is the
                // free space in bits before the current value.
                int remaining = bitLimit - bitsUsed - pending;
                // A value of 27 is only packed when at least 14 bits remain, so a following non-27
                // value always has room as well. It is not added to count[0].
                if (value == 27)
                {
                    if (remaining < 14)
                    {
                        break;
                    }
                }
                else
                {
                    if (remaining < 7)
                    {
                        break;
                    }
                    count[0]++;
                }
                // shift 0 marks a byte boundary: the value is only held in carry with all seven
                // bits pending, and shift restarts at 7.
                if (shift == 0)
                {
                    carry = value;
                    shift = 7;
                    pending = 7;
                }
                else
                {
                    // The low 8 - shift bits of the value fill the top of the byte above the
                    // carried bits, and its high bits become the new carry. Example: with shift 7,
                    // bit 0 of the value lands in bit 7, and carry becomes value >> 1 with six
                    // bits pending.
                    int bits = shift;
                    byte packedByte = (byte)(((byte)(value << bits & 255) | carry) & 255);
                    packed[length] = packedByte;
                    length++;
                    carry = (byte)(value >> 8 - bits & 255);
                    pending = bits - 1;
                    shift--;
                    // The first byte holds only 8 - bitOffset bits of data because its lowest
                    // bitOffset bits are fill, so only those bits are charged to the budget.
                    if (i == 0)
                    {
                        bitsUsed += 8 - bitOffset;
                    }
                    else
                    {
                        bitsUsed += 8;
                    }
                }
            }
            // Leftover carried bits go into one final byte, with its unused high bits zero.
            if (pending > 0)
            {
                byte lastByte = (byte)((0 | carry) & 255);
                packed[length] = lastByte;
                length++;
            }
            // Only the first length bytes of the buffer are passed to StringUtil._U8H to form the
            // result.
            return StringUtil._U8H(packed, 0, length);
        }
        /// <summary>
        /// Builds bytes for text[start..end) one character at a time. Each code point listed in the
        /// switch is replaced by a fixed token string appended with _Xud, and every other character
        /// is appended as itself with _WbD. The cases include values above 255, such as 916 and
        /// 8364, so the match is on the full UTF-16 code unit. An empty range returns whatever the
        /// untouched builder yields.
        /// </summary>
        private byte[] EncodeGsmString(string text, int start, int end)
        {
            BodyBuilder builder = new BodyBuilder();
            for (int i = start; i < end; i++)
            {
                char ch = text[i];
                int code = (int)ch;
                switch (code)
                {
                    case 64:
                        {
                            builder._Xud("_Oa");
                            break;
                        }
                    case 163:
                        {
                            builder._Xud("_L-");
                            break;
                        }
                    case 165:
                        {
                            builder._Xud("_Y-");
                            break;
                        }
                    case 232:
                        {
                            builder._Xud("_e`");
                            break;
                        }
                    case 233:
                        {
                            builder._Xud("_e'");
                            break;
                        }
                    case 249:
                        {
                            builder._Xud("_u`");
                            break;
                        }
                    case 236:
                        {
                            builder._Xud("_i`");
                            break;
                        }
                    case 242:
                        {
                            builder._Xud("_o`");
                            break;
                        }
                    case 199:
                        {
                            builder._Xud("_C,");
                            break;
                        }
                    case 216:
                        {
                            builder._Xud("_O/");
                            break;
                        }
                    case 248:
                        {
                            builder._Xud("_o/");
                            break;
                        }
                    case 197:
                        {
                            builder._Xud("_A*");
                            break;
                        }
                    case 229:
                        {
                            builder._Xud("_a*");
                            break;
                        }
                    case 916:
                        {
                            builder._Xud("_gd");
                            break;
                        }
                    case 95:
                        {
                            builder._Xud("_--");
                            break;
                        }
                    case 934:
                        {
                            builder._Xud("_gf");
                            break;
                        }
                    case 915:
                        {
                            builder._Xud("_gg");
                            break;
                        }
                    case 923:
                        {
                            builder._Xud("_gl");
                            break;
                        }
                    case 937:
                        {
                            builder._Xud("_go");
                            break;
                        }
                    case 928:
                        {
                            builder._Xud("_gp");
                            break;
                        }
                    case 936:
                        {
                            builder._Xud("_gi");
                            break;
                        }
                    case 931:
                        {
                            builder._Xud("_gs");
                            break;
                        }
                    case 920:
                        {
                            builder._Xud("_gt");
                            break;
                        }
                    case 926:
                        {
                            builder._Xud("_gx");
                            break;
                        }
                    case 27:
                        {
                            builder._Xud("_XX");
                            break;
                        }
                    case 198:
                        {
                            builder._Xud("_AE");
                            break;
                        }
                    case 230:
                        {
                            builder._Xud("_ae");
                            break;
                        }
                    case 223:
                        {
                            builder._Xud("_ss");
                            break;
                        }
                    case 201:
                        {
                            builder._Xud("_E'");
                            break;
                        }
                    case 34:
                        {
                            builder._Xud("_qq");
                            break;
                        }
                    case 164:
                        {
                            builder._Xud("_ox");
                            break;
                        }
                    case 161:
                        {
                            builder._Xud("_!!");
                            break;
                        }
                    case 196:
                        {
                            builder._Xud("_A\"");
                            break;
                        }
                    case 214:
                        {
                            builder._Xud("_O\"");
                            break;
                        }
                    case 209:
                        {
                            builder._Xud("_N~");
                            break;
                        }
                    case 220:
                        {
                            builder._Xud("_U\"");
                            break;
                        }
                    case 167:
                        {
                            builder._Xud("_so");
                            break;
                        }
                    case 191:
                        {
                            builder._Xud("_??");
                            break;
                        }
                    case 228:
                        {
                            builder._Xud("_a\"");
                            break;
                        }
                    case 246:
                        {
                            builder._Xud("_o\"");
                            break;
                        }
                    case 241:
                        {
                            builder._Xud("_n~");
                            break;
                        }
                    case 252:
                        {
                            builder._Xud("_u\"");
                            break;
                        }
                    case 224:
                        {
                            builder._Xud("_a`");
                            break;
                        }
                    // The tokens from here to the end of the switch all start with the token
                    // written for code point 27. The tokens for 94 and 124 continue with the
                    // tokens written for 923 and 161.
                    case 94:
                        {
                            builder._Xud("_XX_gl");
                            break;
                        }
                    case 123:
                        {
                            builder._Xud("_XX(");
                            break;
                        }
                    case 124:
                        {
                            builder._Xud("_XX_!!");
                            break;
                        }
                    case 125:
                        {
                            builder._Xud("_XX)");
                            break;
                        }
                    case 92:
                        {
                            builder._Xud("_XX/");
                            break;
                        }
                    case 91:
                        {
                            builder._Xud("_XX<");
                            break;
                        }
                    case 126:
                        {
                            builder._Xud("_XX=");
                            break;
                        }
                    case 93:
                        {
                            builder._Xud("_XX>");
                            break;
                        }
                    case 8364:
                        {
                            builder._Xud("_XXe");
                            break;
                        }
                    // Characters not listed are appended unchanged, including any other value
                    // above 127.
                    default:
                        {
                            builder._WbD((char)ch);
                            break;
                        }
                }
            }
            return builder._7CD();
        }
        /// <summary>
        /// Picks the byte encoding for outgoing text. The checks run in order, so isListening wins
        /// over protocol 1. raw only matters under protocol 1, where it skips token mapping in
        /// favour of the encodingMode checks.
        /// </summary>
        private byte[] GetMessageBytes(bool raw, string text)
        {
            if (isListening)
            {
                int[] count = new int[1];
                // Passes start 0, the full length, bitOffset 0 and a zero fifth argument where
                // AddSegmentsPacked passes a byte limit. The consumed count is discarded.
                return EncodeGsm7Bit(text, 0, text.Length, 0, 0, count, useDefaultAlphabet);
            }
            if (protocolVersion == 1 && !raw)
            {
                return EncodeGsmString(text, 0, text.Length);
            }
            // encodingMode 8 selects big-endian UTF-16, so each character becomes two bytes. Any
            // other mode falls through to StringUtil._UtH.
            if (encodingMode == 8)
            {
                return StringUtil._qmG(text, "UTF-16BE");
            }
            return StringUtil._UtH(text);
        }
        /// <summary>
        /// Returns "" when the encoded text fits in one part. Otherwise it builds the parts and
        /// joins them as "header,body" pairs separated by ";". The size limit is maxShortPartSize
        /// under protocol 1 and maxPartSize otherwise. The reference is taken only after the size
        /// check, so every multi-part message draws one new value, and all its parts share it.
        /// </summary>
        private string BuildMessageParts(string text)
        {
            byte[] data = GetMessageBytes(false, text);
            int partSize = (protocolVersion == 1 ? maxShortPartSize : maxPartSize);
            // A length exactly equal to partSize still counts as fitting and produces no parts.
            if (data.Length <= partSize)
            {
                return "";
            }
            byte reference = (byte)NextSequenceNumber();
            ObjectList parts = new ObjectList();
            // The six-byte header is added under protocol 1 or when concatMode is 0. Otherwise
            // parts carry only payload and headerLength stays 0.
            bool withHeader = (protocolVersion == 1 || concatMode == 0);
            int headerLength = (withHeader ? 6 : 0);
            BodyBuilder builder;
            // In this mode the text, not data, is re-encoded part by part with a byte budget per
            // part; data only serves the size check above.
            if (isListening)
            {
                AddSegmentsPacked(text, partSize, reference, withHeader, useDefaultAlphabet, parts);
            }
            else
            {
                int payloadSize = partSize - headerLength;
                // Example: 300 bytes, with partSize 140 and a header, give a 134-byte payload.
                // partCount is then ceil(300/134) = 3, with chunks of 134, 134 and 32 bytes.
                int partCount = (int)System.Math.Ceiling((double)data.Length / payloadSize);
                // The count has to fit the single header byte at index 4, hence the limit of 255
                // parts.
                if (partCount > 255)
                {
                    throw new OAuthException(ErrorPartCount, "Message part count cannot be longer than 0x0FF.");
                }
                int offset = 0;
                for (int i = 0; i < partCount; i++)
                {
                    int chunkLength = System.Math.Min(data.Length - offset, partSize - headerLength);
                    byte[] part = new byte[headerLength + chunkLength];
                    if (headerLength > 0)
                    {
                        // Header layout: 5, 0, 3, then the shared reference, the total part count,
                        // and the 1-based index of this part.
                        part[0] = 5;
                        part[1] = 0;
                        part[2] = 3;
                        part[3] = reference;
                        part[4] = (byte)partCount;
                        part[5] = (byte)(i + 1);
                    }
                    System.Array.Copy(data, offset, part, headerLength, chunkLength);
                    offset += chunkLength;
                    parts.Add(part);
                }
            }
            // Both branches leave parts holding byte arrays whose first headerLength bytes are the
            // header. AddSegmentsPacked applies the same 6-or-0 rule, so the split below lines up
            // with its output.
            builder = new BodyBuilder();
            for (int i = 0; i < parts.Count; i++)
            {
                byte[] part = (byte[])parts[i];
                // Header and body are each converted through StringUtil._NXA and StringUtil._9wE
                // and written as "header,body". A semicolon follows every part except the last,
                // e.g. "h1,b1;h2,b2".
                string header = StringUtil._9wE(StringUtil._NXA(8, part, 0, headerLength));
                string body = StringUtil._9wE(StringUtil._NXA(8, part, headerLength, part.Length - headerLength));
                builder._Xud(header + "," + body);
                if (i != parts.Count - 1)
                {
                    builder._Xud(";");
                }
            }
            return builder._B2i();
        }
        /// <summary>
        /// Encodes the text into parts by asking EncodeGsm7Bit each time for as much text as fits
        /// in partSize minus the header. position advances by the count it reports in consumed[0].
        /// The total-count byte is written as 0 at first, because the total is only known once
        /// every part is encoded; the loop after the while fills it in. A 256th part throws as soon
        /// as it is added.
        /// </summary>
        private static void AddSegmentsPacked(string text, int partSize, byte reference, bool withHeader, bool defaultAlphabet, ObjectList parts)
        {
            int headerLength = (withHeader ? 6 : 0);
            // A 6-byte header covers 48 bits, and 48 % 7 = 6, so bitOffset is 7 - 6 = 1 fill bit.
            // That makes header plus fill 49 bits, a multiple of seven, before the first value.
            int bitOffset = (withHeader ? 7 - headerLength * 8 % 7 : 0);
            int position = 0;
            int partNumber = 1;
            while (position < text.Length)
            {
                int[] consumed = new int[1];
                byte[] encoded = EncodeGsm7Bit(text, position, text.Length - position, bitOffset, partSize - headerLength, consumed, defaultAlphabet);
                position += consumed[0];
                byte[] part = new byte[headerLength + encoded.Length];
                if (headerLength > 0)
                {
                    part[0] = 5;
                    part[1] = 0;
                    part[2] = 3;
                    part[3] = reference;
                    part[4] = 0;
                    part[5] = (byte)partNumber;
                }
                partNumber++;
                System.Array.Copy(encoded, 0, part, headerLength, encoded.Length);
                parts.Add(part);
                if (parts.Count > 255)
                {
                    throw new OAuthException(ErrorPartCount, "Message part count cannot be longer than 0x0FF.");
                }
            }
            // Back-fills byte 4 of every header with the final number of parts.
            if (withHeader)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    ((byte[])parts[i])[4] = (byte)(parts.Count & 255);
                }
            }
        }
        /// <summary>
        /// Returns a value from 0 to 255, shared by all callers. The increment comes before the
        /// return, so starting from 0 the first value is 1, and 255 is followed by 0. The lock
        /// keeps two concurrent callers from reading the same value.
        /// </summary>
        private int NextSequenceNumber()
        {
            lock (_tFf)
            {
                sequenceNumber++;
                if (sequenceNumber > 255)
                {
                    sequenceNumber = 0;
                }
                return sequenceNumber;
            }
        }
        /// <summary>
        /// Puts the session back to its defaults through the calls below, and clears queued output
        /// and recipients. Unlike ResetState it also sets isConnected to true and clears
        /// charsetName, which ParseDeliverPdu reads to force 8-bit or UCS-2 decoding.
        /// </summary>
        private void ResetSession()
        {
            _4S(Defaults.Standard);
            _TWi(10);
            _7yA("");
            _wvB(2775);
            _TWi(TimeoutSeconds);
            outQueue.Clear();
            isListening = false;
            useDefaultAlphabet = true;
            isConnected = true;
            recipients.Clear();
            charsetName = "";
        }
        /// <summary>
        /// Clears queued output and recipients and restores the listening and alphabet flags.
        /// isConnected and charsetName are left as they are.
        /// </summary>
        private void ResetState()
        {
            _CcE(null);
            _PTG();
            outQueue.Clear();
            isListening = false;
            useDefaultAlphabet = true;
            recipients.Clear();
        }
        /// <summary>
        /// Reads a delivery PDU field by field in a fixed order, each read advancing the packet, so
        /// the order of these reads must match the incoming layout. It then decodes the body,
        /// applies optional tagged fields, raises OnMessageIn, and returns whatever status[0] holds
        /// after the handlers run.
        /// </summary>
        private int ParseDeliverPdu(byte[] pdu)
        {
            CimdPacket packet = new CimdPacket(pdu);
            serviceType = packet._dLc();
            sourceTon = packet._J4F();
            sourceNpi = packet._J4F();
            destinationAddress = packet._dLc();
            destTon = packet._J4F();
            destNpi = packet._J4F();
            destinationAddress2 = packet._dLc();
            esmClass = packet._J4F();
            protocolId = packet._J4F();
            priorityFlag = packet._J4F();
            scheduledTime = packet._dLc();
            validityPeriod = packet._dLc();
            registeredDeliveryFlag = packet._J4F();
            replaceFlag = packet._kFb();
            dataCodingScheme = packet._J4F();
            smDefaultMsgId = packet._J4F();
            // bit 0x04 or charsetName "8bit" selects 8-bit, and bit 0x08 or "ucs2" selects
            // UTF-16BE. 8-bit is tested first, so 0x0C decodes as 8-bit. compressed needs bit 0x20
            // with bit 7 clear and only reaches DecodeGsm7Bit: for 0x24, both is8Bit and
            // compressed are true, and 8-bit wins.
            bool is8Bit = (4 & dataCodingScheme) == 4 || StringUtil.EqualsIgnoreCase(charsetName, "8bit");
            bool isUcs2 = (8 & dataCodingScheme) == 8 || StringUtil.EqualsIgnoreCase(charsetName, "ucs2");
            bool compressed = (32 & dataCodingScheme) == 32 && dataCodingScheme >> 7 == 0;
            // Has to run before the sessionMode test below, since it sets sessionMode from bits 6
            // and 7 of esmClass; esmClass 0x40 gives sessionMode 1.
            ApplyCommandByte(esmClass);
            int partNumber = 0;
            int partCount = 0;
            int reference = 0;
            byte[] body = packet.ReadBytes();
            if (sessionMode == 1)
            {
                shortMessage = "";
                // In mode 1 the body must begin with the six-byte part header 5, 0, 3, reference,
                // count, number. Without it shortMessage stays empty, which lets a tag 1060 field
                // below supply the text.
                if (body != null && body.Length >= 6 && body[0] == 5 && body[1] == 0 && body[2] == 3)
                {
                    reference = body[3];
                    partCount = body[4];
                    partNumber = body[5];
                    if (is8Bit)
                    {
                        shortMessage = StringUtil._XwC(body, 6, body.Length - 6);
                    }
                    else if (isUcs2)
                    {
                        shortMessage = StringUtil._33i(body, 6, body.Length - 6, "UTF-16BE");
                    }
                    else
                    {
                        shortMessage = DecodeGsm7Bit(body, 6, body.Length - 6, 0, compressed);
                    }
                }
            }
            else if (is8Bit)
            {
                shortMessage = StringUtil._XwC(body, 0, body.Length);
            }
            else if (isUcs2)
            {
                shortMessage = StringUtil._33i(body, 0, body.Length, "UTF-16BE");
            }
            else
            {
                shortMessage = DecodeGsm7Bit(body, 0, body.Length, 0, compressed);
            }
            messageId = "";
            int[] status;
            // The remaining data is read as tag, length, value entries. Values found here
            // overwrite reference, partNumber and partCount taken from the body header. Unknown
            // tags are skipped by their length so later entries stay aligned.
            while (packet.HasUnreadData())
            {
                short tag = packet._ccC();
                short length = packet._ccC();
                // Tag 1060 only supplies the text when the body gave none, so body text takes
                // priority.
                if (shortMessage.Length == 0 && tag == 1060)
                {
                    shortMessage = StringUtil._dQC(packet._8Oc((int)length));
                }
                else if (tag == AddressTag)
                {
                    messageId = StringUtil._dQC(packet._8Oc((int)length));
                }
                else if (tag == 524)
                {
                    reference = packet._ccC();
                }
                else if (tag == 527)
                {
                    partNumber = packet._J4F();
                }
                else if (tag == 526)
                {
                    partCount = packet._J4F();
                }
                else
                {
                    packet.SkipBytes((int)length);
                }
            }
            status = new int[1];
            // status[0] starts at 0, or at DeliveryFailureStatus when _eHI is set. The array is
            // passed to the message-in handlers, so they can change the value this method returns.
            if (_eHI != null) status[0] = DeliveryFailureStatus;
            OnMessageIn(destinationAddress, scheduledTime, validityPeriod, shortMessage, partNumber, partCount, reference, destinationAddress2, status);
            return status[0];
        }
        /// <summary>
        /// The detail argument is not passed on to eventSink.
        /// </summary>
        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
        {
            if (eventSink != null) eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
        }
        public override void OnError(int errorCode, string description)
        {
            if (eventSink != null) eventSink.FireError(errorCode, description);
        }
        /// <summary>
        /// With trailFormat 1 or 2, the data is rewritten through a BodyBuilder (_U7B or _NBA)
        /// before it is raised. Any other nonzero value adds nothing to the builder before its
        /// output replaces data. length is forwarded as given and is not recomputed from the
        /// rewritten data.
        /// </summary>
        public virtual void OnTrail(int direction, byte[] data, int length, int commandId, string label, string detail, int sequence)
        {
            if (eventSink != null)
            {
                if (trailFormat != 0)
                {
                    BodyBuilder builder = new BodyBuilder();
                    if (trailFormat == 1)
                    {
                        builder._U7B(data);
                    }
                    else if (trailFormat == 2)
                    {
                        builder._NBA(data);
                    }
                    data = builder._7CD();
                }
                eventSink.FirePITrail(direction, data, length, commandId, label, detail, sequence);
            }
        }
        /// <summary>
        /// ParseDeliverPdu returns status[0] after this call, so handlers set the returned status
        /// by writing into the array.
        /// </summary>
        public virtual void OnMessageIn(string address, string scheduled, string validity, string text, int partNumber, int partCount, int reference, string address2, int[] status)
        {
            if (eventSink != null) eventSink.FireMessageIn(address, scheduled, validity, text, partNumber, partCount, reference, address2, status);
        }
        public virtual void OnMessageStatus(string id, int status, int errorCode, string description)
        {
            if (eventSink != null) eventSink.FireMessageStatus(id, status, errorCode, description);
        }
        /// <summary>
        /// _Wbi() runs first on every call, before either check. A null response throws; with
        /// checkError set, a response with an error throws with "code: text". Both cases use
        /// ErrorNoResponse.
        /// </summary>
        private void CheckResponse(CimdMessage response, bool checkError)
        {
            _Wbi();
            if (response == null)
            {
                throw new OAuthException(ErrorNoResponse, "No response from server.");
            }
            if (checkError && response.HasError())
            {
                throw new OAuthException(ErrorNoResponse, response.GetErrorCode().ToString() + ": " + response.GetErrorText());
            }
        }
        /// <summary>
        /// Writes the destination address. Addresses of up to three characters go in field 53 and
        /// longer ones in field 54, e.g. "123" uses 53 and "1234" uses 54. Null or empty writes
        /// nothing.
        /// </summary>
        private void AddMessagePayload(CimdMessage message)
        {
            if (GetDestinationAddress() == null || GetDestinationAddress().Length <= 0)
            {
                return;
            }
            if (GetDestinationAddress().Length <= 3)
            {
                message.WriteTextField(53, GetDestinationAddress());
                return;
            }
            message.WriteTextField(54, GetDestinationAddress());
        }
        /// <summary>
        /// Same rule for the source address: up to three characters go in field 50, longer ones in
        /// field 51, and null or empty writes nothing.
        /// </summary>
        private void AddOptionalText(CimdMessage message)
        {
            if (GetSourceAddress() == null || GetSourceAddress().Length <= 0)
            {
                return;
            }
            if (GetSourceAddress().Length <= 3)
            {
                message.WriteTextField(50, GetSourceAddress());
                return;
            }
            message.WriteTextField(51, GetSourceAddress());
        }
        /// <summary>
        /// Maps priority to field 67: 0 writes 9, 2 writes 3 and 3 writes 1. Any other priority,
        /// including 1, writes no field.
        /// </summary>
        private void AddEsmClass(CimdMessage message)
        {
            switch (GetMessagePriority())
            {
                case 0:
                    {
                        message.WriteNumericField(67, 9);
                        break;
                    }
                case 2:
                    {
                        message.WriteNumericField(67, 3);
                        break;
                    }
                case 3:
                    {
                        message.WriteNumericField(67, 1);
                        break;
                    }
            }
        }
        /// <summary>
        /// Runs when headerInfo reports more than one entry through _Wpi and the first is not 2.
        /// Everything before the first 2, or all entries if there is none, is traced as "Other
        /// Data" in direction 1 and then removed with _Crh. Example: entries 7, 7, 2 give end 2, so
        /// two entries are traced and removed and the buffer then starts at the 2. A single entry
        /// is never flushed here.
        /// </summary>
        private void FlushOtherData()
        {
            if (headerInfo._Wpi() > 1 && headerInfo._sRd(0) != 2)
            {
                int end = 0;
                for (; end < headerInfo._Wpi(); end++)
                {
                    if (headerInfo._sRd(end) == 2)
                    {
                        break;
                    }
                }
                OnTrail(1, headerInfo._jBc(0, end), end, -1, "Other Data", "", -1);
                headerInfo._Crh(0, end);
            }
        }
        /// <summary>
        /// Returns a copy, so the caller's array is left as it was. After the first field is
        /// skipped with _dLc, the byte one below _Fqg() is overwritten with 42 after each nonzero
        /// read. Reading stops at the first 0, which is kept.
        /// </summary>
        private byte[] MaskBytes(byte[] data)
        {
            byte[] masked = new byte[data.Length];
            System.Array.Copy(data, 0, masked, 0, masked.Length);
            CimdPacket packet = new CimdPacket(masked);
            packet._dLc();
            while (packet._J4F() != 0)
            {
                masked[packet._Fqg() - 1] = 42;
            }
            return masked;
        }
        /// <summary>
        /// Same masking for a message body. After ReadText and _gBD(3), bytes are only overwritten
        /// if the next value read is 58, and then until a 9 is read; the 9 is kept. Any other value
        /// returns the copy unchanged.
        /// </summary>
        private byte[] MaskBytesBody(byte[] data)
        {
            byte[] masked = new byte[data.Length];
            System.Array.Copy(data, 0, masked, 0, masked.Length);
            CimdMessage message = new CimdMessage(masked);
            message.ReadText();
            message._gBD(3);
            if (message._J4F() == 58)
            {
                while (message._J4F() != 9)
                {
                    masked[message._Fqg() - 1] = 42;
                }
            }
            return masked;
        }
        /// <summary>
        /// Yields the odd numbers 1, 3, ..., 255 in turn: nextSlot is kept in 1..128 and mapped to
        /// 2n - 1. For example, 128 gives 255 and leaves nextSlot at 129, which the next call
        /// resets to 1.
        /// </summary>
        private int GetNextSlot()
        {
            if (nextSlot > 128 || nextSlot < 1)
            {
                nextSlot = 1;
            }
            return nextSlot++ * 2 - 1;
        }
        /// <summary>
        /// Valid protocol versions are -1, 0 and 1. A required value of -1 accepts any of them; any
        /// other value must equal protocolVersion.
        /// </summary>
        private void CheckProtocol(int required)
        {
            if (protocolVersion < -1 || protocolVersion >= 2)
            {
                throw new OAuthException(ErrorProtocol, "Invalid protocol.");
            }
            if (required == -1)
            {
                return;
            }
            if (protocolVersion != required)
            {
                throw new OAuthException(ErrorProtocol, "This feature is not supported for current protocol.");
            }
        }
        private int GetCommandByte()
        {
            return BuildCommandByte(0);
        }
        /// <summary>
        /// ORs encodingBits, the SpeedTable entry for messageType, deliveryMode shifted to bit 3
        /// and the mode shifted to bit 6. A mode above 0 overrides sessionMode, so passing 0, as
        /// GetCommandByte does, uses the stored mode.
        /// </summary>
        private int BuildCommandByte(int mode)
        {
            int effectiveMode = (mode > 0 ? mode : sessionMode);
            return encodingBits | SpeedTable[messageType] | deliveryMode << 3 | effectiveMode << 6;
        }
        /// <summary>
        /// Reverses BuildCommandByte: bits 6-7 give sessionMode, bits 3-4 deliveryMode and bits 0-1
        /// encodingBits, while bits 2 and 5 (mask 36) are looked up in SpeedTable. Example: 77
        /// gives sessionMode 1, deliveryMode 1, speed 4 and encodingBits 1. If no SpeedTable entry
        /// matches, messageType keeps its previous value.
        /// </summary>
        private void ApplyCommandByte(int value)
        {
            sessionMode = (value & 192) >> 6;
            deliveryMode = (value & 24) >> 3;
            int speed = value & 36;
            for (int i = 0; i < SpeedTable.Length; i++)
            {
                if (speed == SpeedTable[i])
                {
                    messageType = i;
                    break;
                }
            }
            encodingBits = value & 3;
        }
        /// <summary>
        /// Puts priority in bits 0-1, registeredDelivery in bits 2-3 and replaceIfPresent in bit 4.
        /// For example, priority 2, registeredDelivery 1 and replace set give 2 | 4 | 16 = 22.
        /// </summary>
        private byte GetFlagsByte()
        {
            return (byte)((byte)(priority & 3) | (byte)((registeredDelivery & 3) << 2) | (byte)((replaceIfPresent ? 1 : 0) << 4));
        }
        /// <summary>
        /// Codes not listed, such as 9 or 16, get the default text. Codes 12 and 99 map to the same
        /// message.
        /// </summary>
        private string GetErrorDescription(int code)
        {
            switch (code)
            {
                case 0:
                    {
                        return "no error";
                    }
                case 1:
                    {
                        return "message length is invalid";
                    }
                case 2:
                    {
                        return "command length is invalid";
                    }
                case 3:
                    {
                        return "command id is invalid";
                    }
                case 4:
                    {
                        return "invalid bind status";
                    }
                case 5:
                    {
                        return "already bound";
                    }
                case 6:
                    {
                        return "invalid priority value";
                    }
                case 7:
                    {
                        return "invalid registered delivery value";
                    }
                case 8:
                    {
                        return "MC error (system unavailable)";
                    }
                case 10:
                    {
                        return "invalid source address";
                    }
                case 11:
                    {
                        return "invalid destination address";
                    }
                case 12:
                    {
                        return "invalid message id";
                    }
                case 13:
                    {
                        return "bind operation failed";
                    }
                case 14:
                    {
                        return "invalid password";
                    }
                case 15:
                    {
                        return "invalid user id";
                    }
                case 17:
                    {
                        return "cancel operation failed";
                    }
                case 19:
                    {
                        return "replace operation failed";
                    }
                case 20:
                    {
                        return "message queue full";
                    }
                case 21:
                    {
                        return "invalid service type";
                    }
                case 51:
                    {
                        return "invalid number of recipients";
                    }
                case 52:
                    {
                        return "invalid distribution list name";
                    }
                case 64:
                    {
                        return "invalid recipient type";
                    }
                case 66:
                    {
                        return "submit with replace option invalid";
                    }
                case 67:
                    {
                        return "invalid esm class";
                    }
                case 68:
                    {
                        return "cannot submit to distribution list";
                    }
                case 69:
                    {
                        return "submit operation failed";
                    }
                case 72:
                    {
                        return "invalid source TON (Type Of Number)";
                    }
                case 73:
                    {
                        return "invalid source NPI (Numbering Plan Indicator)";
                    }
                case 80:
                    {
                        return "invalid destination TON (Type Of Number)";
                    }
                case 81:
                    {
                        return "invalid destination NPI (Numbering Plan Indicator)";
                    }
                case 83:
                    {
                        return "invalid system type";
                    }
                case 84:
                    {
                        return "invalid replace if present value";
                    }
                case 85:
                    {
                        return "invalid number of messages";
                    }
                case 88:
                    {
                        return "message throttled (exceeded message limit)";
                    }
                case 97:
                    {
                        return "invalid scheduled delivery value";
                    }
                case 98:
                    {
                        return "invalid expiration date";
                    }
                case 99:
                    {
                        return "invalid message id";
                    }
                case 100:
                    {
                        return "receiver temporary application error (retry message)";
                    }
                case 101:
                    {
                        return "receiver permanent application error (do not retry message)";
                    }
                case 102:
                    {
                        return "receiver reject error (message rejected)";
                    }
                case 103:
                    {
                        return "query operation failed";
                    }
                case 192:
                    {
                        return "error in TLV options";
                    }
                case 193:
                    {
                        return "TLV not allowed for this PDU";
                    }
                case 194:
                    {
                        return "invalid TLV length";
                    }
                case 195:
                    {
                        return "missing an expected TLV";
                    }
                case 196:
                    {
                        return "invalid TLV value";
                    }
                case 254:
                    {
                        return "delivery failure";
                    }
                case 255:
                    {
                        return "unknown error";
                    }
                case 256:
                    {
                        return "unauthorized use of service type";
                    }
                case 257:
                    {
                        return "operation prohibited due to use";
                    }
                case 258:
                    {
                        return "service type unavailable";
                    }
                case 259:
                    {
                        return "service type denied due to use";
                    }
                case 260:
                    {
                        return "invalid data coding scheme";
                    }
                case 261:
                    {
                        return "invalid source address sub unit";
                    }
                case 262:
                    {
                        return "invalid destination address sub unit";
                    }
                case 263:
                    {
                        return "invalid broadcast frequency interval";
                    }
                case 264:
                    {
                        return "invalid broadcast alias name";
                    }
                case 265:
                    {
                        return "invalid broadcast area format";
                    }
                case 266:
                    {
                        return "invalid number of broadcast areas";
                    }
                case 267:
                    {
                        return "invalid broadcast content type";
                    }
                case 268:
                    {
                        return "invalid broadcast message class";
                    }
                case 269:
                    {
                        return "broadcast operation failed";
                    }
                case 270:
                    {
                        return "query broadcast operation failed";
                    }
                case 271:
                    {
                        return "cancel broadcast operation failed";
                    }
                default:
                    {
                        return "no error description available";
                    }
            }
        }
    }
}
