/*
 * Builds and parses text-framed messages. Each starts with a 0x02 byte, an operation code
 * zero-padded to two characters, a colon, a sequence number padded to three, and a tab. Fields
 * follow as a three-character code, a colon, a value and a tab, and a two-character checksum plus
 * 0x03 closes the message. The parsing constructor checks the header delimiters and scans every
 * field once to pick up the error code (900) and error text (901). It then rewinds to the first
 * field so callers can walk the fields again with ReadFieldCode and the Read/Skip methods. A
 * response carries the request's operation code plus 50 and the same sequence number.
 */
namespace FtpClient
{
    internal class CimdMessage : ByteBuffer2
    {
        public const byte StartByte = 0x02;
        public const byte EndMarkerByte = 0x03;
        public const byte ColonByte = 0x3A;
        public const byte TerminatorByte = 0x09;

        public CimdMessage(int code, int sequence)
            : base()
        {
            operationCode = code;
            sequenceNumber = sequence;

            _WvG(StartByte);
            // StartByte and EndMarkerByte double as the pad widths 2 and 3 here; the parsing
            // constructor passes the same constants to _8Oc when reading the header back.
            WritePadded(code, StartByte);
            _WvG(ColonByte);
            WritePadded(sequence, EndMarkerByte);
            _WvG(TerminatorByte);
        }

        public CimdMessage(byte[] data)
            : base(data)
        {
            // Each delimiter mismatch throws OAuthException 627 through Expect, so a malformed
            // header stops the parse before any field is read.
            Expect(_J4F(), (int)0x02);
            operationCode = ParseInt(_8Oc(StartByte));

            Expect(_J4F(), (int)0x3a);
            sequenceNumber = ParseInt(_8Oc(EndMarkerByte));

            Expect(_J4F(), (int)0x09);

            int start;
            // The position just after the header is saved and restored at the end, so the
            // error-field scan leaves the message positioned at its first field.
            start = _LsC;

            int fieldCode;

            while (HasMoreFields())
            {
                fieldCode = ReadFieldCode();
                // Only fields 900 and 901 are kept; every other value is consumed and discarded to
                // reach the next field code, and if several 900 fields appear the last one wins.
                if (fieldCode == 900)
                    errorCode = ReadErrorCode();
                else if (fieldCode == 901)
                    errorText = ReadText();
                else
                    ReadFieldBytes();
            }

            _LsC = start;
        }

        private int operationCode;

        private int sequenceNumber;

        private string errorText;

        /// <summary>
        /// -1 marks that no 900 field was seen; HasError treats it, like 0, as no error.
        /// </summary>
        private int errorCode = -1;

        public int GetOperationCode()
        {
            return operationCode;
        }

        public string GetOperationName()
        {
            // Codes above 50 are named as responses to the code minus 50, e.g. 53 gives "Submit
            // message Response".
            if (operationCode > 50)
                return OperationName(operationCode - 50) + " Response";
            else
                return OperationName(operationCode);
        }

        public int GetSequenceNumber()
        {
            return sequenceNumber;
        }

        public int GetErrorCode()
        {
            return errorCode;
        }

        public string GetErrorText()
        {
            // Text from a 901 field wins; without it the code is looked up, and -1 or any unlisted
            // code yields an empty string.
            if (errorText != null && errorText.Length > 0)
                return errorText;
            return ErrorDescription(errorCode);
        }

        public static string ErrorDescription(int code)
        {
            switch (code)
            {
                case 0:
                    return "No error";
                case 1:
                    return "Unexpected operation";
                case 2:
                    return "Syntax error";
                case 3:
                    return "Unsupported parameter error";
                case 4:
                    return "Connection to SMS Center lost";
                case 5:
                    return "No response from SMS Center";
                case 6:
                    return "General system error";
                case 7:
                    return "Cannot find information";
                case 8:
                    return "Parameter formatting error";
                case 9:
                    return "Requested operation failed";
                case 10:
                    return "Temporary congestion error";
                case 100:
                    return "Invalid login";
                case 101:
                    return "Incorrect access type";
                case 102:
                    return "Too many users with this login ID";
                case 103:
                    return "Login refused by SMS Center";
                case 104:
                    return "Invalid window size";
                case 105:
                    return "Windowing disabled";
                case 106:
                    return "Virtual SMS Center-based barring";
                case 107:
                    return "Invalid subaddr";
                case 108:
                    return "Alias account, login refused";
                case 300:
                    return "Incorrect destination address";
                case 301:
                    return "Incorrect number of destination addresses";
                case 302:
                    return "Syntax error in user data parameter";
                case 303:
                    return "Incorrect bin/head/normal user data parameter combination";
                case 304:
                    return "Incorrect dcs parameter usage";
                case 305:
                    return "Incorrect validity period parameters usage";
                case 306:
                    return "Incorrect originator address usage";
                case 307:
                    return "Incorrect PID parameter usage";
                case 308:
                    return "Incorrect first delivery parameter usage";
                case 309:
                    return "Incorrect reply path usage";
                case 310:
                    return "Incorrect status report request parameter usage";
                case 311:
                    return "Incorrect cancel enabled parameter usage";
                case 312:
                    return "Incorrect priority parameter usage";
                case 313:
                    return "Incorrect tariff class parameter usage";
                case 314:
                    return "Incorrect service description parameter usage";
                case 315:
                    return "Incorrect transport type parameter usage";
                case 316:
                    return "Incorrect message type parameter usage";
                case 318:
                    return "Incorrect MMs parameter usage";
                case 319:
                    return "Incorrect operation timer parameter usage";
                case 320:
                    return "Incorrect dialogue ID parameter usage";
                case 321:
                    return "Incorrect alpha originator address usage";
                case 322:
                    return "Invalid data for alpha numeric originator";
                case 400:
                    return "Incorrect address parameter usage";
                case 401:
                    return "Incorrect scts parameter usage";
                case 500:
                    return "Incorrect scts parameter usage";
                case 501:
                    return "Incorrect mode parameter usage";
                case 502:
                    return "Incorrect parameter combination";
                case 600:
                    return "Incorrect scts parameter usage";
                case 601:
                    return "Incorrect address parameter usage";
                case 602:
                    return "Incorrect mode parameter usage";
                case 603:
                    return "Incorrect parameter combination";
                case 800:
                    return "Changing password failed";
                case 801:
                    return "Changing password not allowed";
                case 900:
                    return "Unsupported item requested";
                default:
                    return "";
            }
        }

        public bool HasError()
        {
            return errorCode > 0;
        }

        public bool IsResponseTo(CimdMessage other)
        {
            // E.g. a request with code 3 and sequence 7 matches a reply with code 53 and sequence
            // 7; a null reply never matches.
            return other != null && other.GetOperationCode() == (GetOperationCode() + 50) && other.GetSequenceNumber() == GetSequenceNumber();
        }

        public CimdMessage CreateResponse()
        {
            // The response holds only the header; fields and the checksum are left to the caller.
            return new CimdMessage(GetOperationCode() + 50, GetSequenceNumber());
        }

        //method to read until the ETX byte or reader.length-3
        public bool HasMoreFields()
        {
            // A 0x03 at the current position ends the fields. The second test stops when _Fqg() is
            // three short of _FiG() and the byte two past it is 0x03, matching the two checksum
            // characters and the end byte that WriteChecksum appends.
            if (_iPE(_Fqg()) == 0x3)
                return false;

            //last 3 bytes are either checksum or ETX
            if (_Fqg() == (_FiG() - 3) && _iPE(_Fqg() + 2) == 0x3)
                return false;

            return true;
        }

        public int ReadFieldCode()
        {
            // The code is read with EndMarkerByte as its width argument, matching the
            // three-character codes WriteField writes.
            return ParseInt(_8Oc(EndMarkerByte));
        }

        private byte[] ReadFieldBytes()
        {
            ByteCollector collector;
            collector = new ByteCollector();

            byte current;
            // The first byte after the code is normally the colon and is dropped; any other byte
            // except a tab is kept as the start of the value. Reading then stops at the next tab,
            // which is consumed but not returned, so a field written as code, colon, tab yields an
            // empty array.
            current = _J4F();

            if (current != ColonByte && current != TerminatorByte)
                collector._egc(current);

            while ((current = _J4F()) != TerminatorByte)
            {
                collector._egc(current);
            }

            return collector._ddF();
        }

        public int ReadErrorCode()
        {
            // An empty value parses as 0 through ParseInt.
            return ParseInt(ReadFieldBytes());
        }

        public string ReadText()
        {
            return StringUtil._9wE(ReadFieldBytes());
        }

        public byte[] ReadBytesField()
        {
            return StringUtil._JJH(8, ReadFieldBytes());
        }

        public void SkipField()
        {
            ReadFieldBytes();
        }

        private void WritePadded(int value, int width)
        {
            BodyBuilder builder;
            builder = new BodyBuilder();
            builder._wue(value);
            // missing is the width minus the builder length: value 3 at width 2 leaves 1, so the
            // builder is cleared and refilled as one '0' then the value. A longer value passes its
            // excess to _sDH instead, e.g. 12345 at width 3 passes 2, and an exact fit is written
            // as is.
            int missing = width - builder._hrb();

            if (missing > 0)
            {
                builder._V3h();
                builder._piE(missing, '0');
                builder._wue(value);
            }
            else if (missing < 0)
                builder._sDH(-missing);
            _Ri(builder._7CD());
        }

        public void WriteRaw(byte[] data)
        {
            _Ri(data);
        }

        public void WriteField(int field, byte[] value)
        {
            // Field 901 becomes the three characters 901, then the colon, the value bytes
            // unchanged, and a closing tab.
            WritePadded(field, (int)EndMarkerByte);
            _WvG(ColonByte);
            _Ri(value);
            _WvG(TerminatorByte);
        }

        public void WriteTextField(int field, string text)
        {
            // Recording 901 text here, and 900 codes in WriteNumericField, lets GetErrorText and
            // HasError answer for a message built locally as well as for one parsed.
            if (field == 901)
                errorText = text;
            WriteField(field, StringUtil._1Xg(text));
        }

        public void WriteNumericField(int field, int value)
        {
            if (field == 900)
                errorCode = value;
            WriteTextField(field, value.ToString());
        }

        public void WriteChecksum()
        {
            byte[] data;
            // The sum covers every byte written so far, so this must be the last write before the
            // end byte; byte addition wraps modulo 256, e.g. bytes totalling 0x10A give 0x0A.
            data = _uyA();

            byte sum;
            sum = 0x00;

            for (int i = 0; i < data.Length; i++)
            {
                sum += data[i];
                sum = (byte)(sum & 0xff);
            }

            string hex;
            hex = "";

            // Sums below 16 get a leading 0 so the checksum keeps two characters, which
            // HasMoreFields relies on when it looks three bytes from the end.
            if (sum < 16)
                hex = "0";

            hex += StringUtil._MUC((int)sum);
            _Ri(StringUtil._1Xg(hex));
            _WvG(EndMarkerByte);
        }

        private static string OperationName(int code)
        {
            switch (code)
            {
                case 1:
                    return "Login";
                case 2:
                    return "Logout";
                case 3:
                    return "Submit message";
                case 4:
                    return "Enquire message status";
                case 5:
                    return "Delivery request";
                case 6:
                    return "Cancel message";
                case 20:
                    return "Deliver message";
                case 23:
                    return "Deliver status report";
                case 8:
                    return "Set";
                case 9:
                    return "Get";
                case 40:
                    return "Alive";
                case 98:
                    return "General error response";
                case 99:
                    return "Nack";
                default:
                    return "Unknown";
            }
        }

        private void Expect(byte actual, byte expected)
        {
            if (actual != expected)
                throw new OAuthException(627, "Invalid CIMD message.");
        }

        private int ParseInt(byte[] digits)
        {
            // Null or empty digits give 0, so an absent number reads as zero rather than failing.
            if (digits == null || digits.Length == 0)
                return 0;

            return StringUtil._sV(StringUtil._9wE(digits));
        }
    }
}
